// Stand-in for the engine's UnityEngine.Input: keys, typed characters and mouse as the host fed them this frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressing = new HashSet<KeyCode>(), releasing = new HashSet<KeyCode>(), typedLast = new HashSet<KeyCode>();
        static string typing = "";
        static Vector3 nextMouse;
        static bool nextButton;
        static float scroll, nextScroll;
        static Vector3 mouseDelta;

        public static string inputString { get; private set; } = "";
        public static Vector3 mousePosition { get; private set; }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }
        // The mouse axes as the engine's default input settings give them: motion this frame times 0.1.
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse X": return mouseDelta.x * 0.1f;
                case "Mouse Y": return mouseDelta.y * 0.1f;
                case "Mouse ScrollWheel": return scroll;
                // Any other axis name gives 0 here, including Unity's default axes such as
                // Horizontal, whereas Unity throws an ArgumentException for an axis that is not
                // set up.
                default: return 0f;
            }
        }

        internal static void Reset()
        {
            held.Clear(); down.Clear(); up.Clear(); pressing.Clear(); releasing.Clear(); typedLast.Clear();
            typing = inputString = "";
            mousePosition = nextMouse = mouseDelta = Vector3.zero;
            scroll = nextScroll = 0f;
            nextButton = false;
        }

        internal static void Press(KeyCode key) { pressing.Add(key); releasing.Remove(key); }
        internal static void Release(KeyCode key) { releasing.Add(key); }
        internal static void Type(string characters) { typing += characters; }
        internal static void Scroll(float delta) { nextScroll += delta; }
        internal static void Mouse(Vector3 position, bool button)
        {
            nextMouse = position;
            nextButton = button;
        }

        // Start of a frame: what the host fed since the last frame becomes this frame's state.
        internal static void BeginFrame()
        {
            down.Clear(); up.Clear();
            foreach (KeyCode k in typedLast) if (!pressing.Contains(k) && held.Remove(k)) up.Add(k);
            typedLast.Clear();
            bool wasButton = held.Contains(KeyCode.Mouse0);
            if (nextButton && !wasButton) pressing.Add(KeyCode.Mouse0);
            if (!nextButton && wasButton) releasing.Add(KeyCode.Mouse0);
            // A key pressed and released since the last frame is down in this one and up in the next.
            var later = releasing.Where(pressing.Contains).ToList();
            foreach (KeyCode k in releasing.Except(later)) if (held.Remove(k)) up.Add(k);
            foreach (KeyCode k in pressing) if (held.Add(k)) down.Add(k);
            pressing.Clear(); releasing.Clear();
            releasing.UnionWith(later);
            foreach (KeyCode k in typing.Select(KeyOf).Where(k => k != KeyCode.None))
                if (typedLast.Add(k)) { held.Add(k); down.Add(k); up.Remove(k); }
            inputString = typing;
            typing = "";
            mouseDelta = nextMouse - mousePosition;
            mousePosition = nextMouse;
            scroll = nextScroll;
            nextScroll = 0f;
        }

        // This frame's key and mouse events, in the order the engine's GUI hands them to OnGUI.
        internal static System.Collections.Generic.List<Event> Events()
        {
            var events = new System.Collections.Generic.List<Event>();
            var gui = new Vector2(mousePosition.x, Screen.height - mousePosition.y);
            foreach (char c in inputString) events.Add(new Event { type = EventType.KeyDown, keyCode = KeyOf(c), character = c, mousePosition = gui });
            foreach (KeyCode k in down.Where(k => k < KeyCode.Mouse0 && !typedLast.Contains(k)))
                events.Add(new Event { type = EventType.KeyDown, keyCode = k, mousePosition = gui });
            foreach (KeyCode k in up.Where(k => k < KeyCode.Mouse0)) events.Add(new Event { type = EventType.KeyUp, keyCode = k, mousePosition = gui });
            if (down.Contains(KeyCode.Mouse0)) events.Add(new Event { type = EventType.MouseDown, mousePosition = gui });
            if (up.Contains(KeyCode.Mouse0)) events.Add(new Event { type = EventType.MouseUp, mousePosition = gui });
            if (scroll != 0f) events.Add(new Event { type = EventType.ScrollWheel, mousePosition = gui });
            return events;
        }

        internal static KeyCode KeyOf(char c)
        {
            if (c >= 'A' && c <= 'Z') c = char.ToLowerInvariant(c);
            if (c == '\n' || c == '\r') return KeyCode.Return;
            if (c < 128 && System.Enum.IsDefined(typeof(KeyCode), (int)c)) return (KeyCode)c;
            return KeyCode.None;
        }
    }
}
