/*
 * Logs GUI events for debugging and shows them on screen. For each key-down event it builds one
 * line from the enabled fields and logs it as a warning. Any other event, except Layout and
 * Repaint, logs only its type. Each logged line is prepended to a history that is drawn over most
 * of the screen.
 */
using UnityEngine;
using WelraNo.Extensions;

using TMPro;

#pragma warning disable 0618

public class KeyCodeLog : MonoBehaviour
{
    public bool log = true;
    public bool logKeyCode = true;
    public bool logChar = true;
    public bool logCharCode = true;
    public bool logCharCodeHex = true;
    public bool logCharUnicode = true;
    public bool logCharType = true;
    public bool logOSLanguage = true;
    public bool logAPPLanguage = true;

    private string logText = "";
    string history = "";

    void OnGUI()
    {
        if (Event.current != null && log)
        {
            // This is cleared for every event, so Layout and Repaint, which log nothing, leave it
            // empty and add nothing to the history.
            logText = "";

            // Key-up events fail this test and fall through to the else branch, which logs them by
            // event type.
            if (Event.current.isKey && Event.current.type == EventType.KeyDown)
            {
                if (logKeyCode) logText = logText + "KEYCODE ONGUI : " + Event.current.keyCode.ToString() + " | ";
                if (logChar) logText = logText + "CHAR : " + Event.current.character.ToString() + " | ";
                // For 'A' the three code fields read 65, 41 and U+0041; the Unicode form is
                // lowercase hex padded to four digits.
                if (logCharCode) logText = logText + "CHAR CODE : " + ((int)Event.current.character).ToString() + " | ";
                if (logCharCodeHex) logText = logText + "CHAR HEX : " + ((int)Event.current.character).ToString("X") + " | ";
                if (logCharUnicode) logText = logText + "CHAR UNICODE : " + string.Format("U+{0:x4}",(int)Event.current.character) + " | ";
                if (logCharType) logText = logText + "CHAR TYPE : " + Event.current.character.DumpCharType() + " | ";
                if (logOSLanguage) logText = logText + "OS Language : " + Lang.GetOSLanguageCode().ToString() + " | ";
                if (logAPPLanguage) logText = logText + "APP Language : " + Lang.selectedLanguage.ToString() + " | ";

                Debug.LogWarning(logText);
			
            }
            else if (Event.current.type != EventType.Layout && Event.current.type != EventType.Repaint)
            {
                logText = "EventType : " + Event.current.type.ToString();
                Debug.Log(logText);
            }

            if (!string.IsNullOrEmpty(logText))
            {
                // The newest entry goes first, so the latest event shows at the top of the text
                // area.
                history = logText + System.Environment.NewLine + history;
            }

            // This is drawn on every event pass and leaves the bottom 100 pixels of the screen
            // uncovered.
            GUI.TextArea(new Rect(0, 0, Screen.width, Screen.height-100), history);
        }
    }
}
