// Stand-in for the engine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIStyleState, Event, EventType),
// and the text settings (Font, FontStyle, TextAnchor, HorizontalWrapMode, VerticalWrapMode).
// They keep the values set on them and draw nothing; a button is pressed when the mouse button comes up
// over it. Event.current is the event the host hands to OnGUI.
namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }
    public enum EventType { MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, KeyUp, ScrollWheel, Repaint, Layout }

    public class Font : Object { }

    public partial class Event
    {
        public static Event current { get; set; }

        public EventType type;
        public KeyCode keyCode;
        public char character;
        public bool alt;
        public Vector2 mousePosition;

        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
    }

    public class GUIStyleState
    {
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static Color color = Color.white;
        public static Color backgroundColor = Color.white;
        public static int depth;

        public static void Box(Rect position, string text) { }
        public static void Box(Rect position, string text, GUIStyle style) { }
        public static void Label(Rect position, string text) { }
        public static bool Button(Rect position, string text)
        {
            return Event.current != null && Event.current.type == EventType.MouseUp && position.Contains(Event.current.mousePosition);
        }
        public static void DrawTexture(Rect position, Texture image) { }
        public static string TextArea(Rect position, string text) { return text; }
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { return clientRect; }
        public static void DragWindow(Rect position) { }
    }

    public static class GUILayout
    {
        public static void Box(string text) { }
        public static void Label(string text) { }
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
    }

}
