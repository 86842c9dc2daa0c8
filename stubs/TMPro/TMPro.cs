// Stand-in for TextMeshPro (TMPro): TMP_Text, TextMeshPro, TextMeshProUGUI, TMP_InputField and TMP_Dropdown.
// Text components hold text, colour and size and measure text plainly (half an em a character, one em a line,
// rich-text tags left out); input field and dropdown raise onValueChanged when their value is set.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        public string text = "";
        public float fontSize = 36f;

        private string[] Lines() { return Regex.Replace(text ?? "", "<[^>]*>", "").Split('\n'); }

        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (var line in Lines()) longest = Mathf.Max(longest, line.Length);
                return longest * fontSize * 0.5f;
            }
        }

        public float preferredHeight { get { return Lines().Length * fontSize; } }
    }

    public class TextMeshPro : TMP_Text
    {
        public int sortingLayerID;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        [System.Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [System.Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onSubmit = new SubmitEvent();
        private string current = "";

        // A new text raises onValueChanged; onSubmit is raised by whoever presses Enter.
        public string text
        {
            get { return current; }
            set
            {
                string v = value ?? "";
                if (current == v) return;
                current = v;
                onValueChanged.Invoke(current);
            }
        }
    }

    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;

            public OptionData(string text) { this.text = text; }
        }

        [System.Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        private int current;

        // Kept within the options when there are any; a change raises onValueChanged.
        public int value
        {
            get { return current; }
            set
            {
                int v = options.Count > 0 ? Mathf.Clamp(value, 0, options.Count - 1) : value;
                if (current == v) return;
                current = v;
                onValueChanged.Invoke(current);
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (var o in options) this.options.Add(new OptionData(o));
        }
    }
}
