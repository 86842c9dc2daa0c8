using UnityEngine;

/// <summary>
/// The status line: one message at a time, logged when shown and held for its duration in
/// unscaled seconds; a negative duration holds it until the next message.
/// </summary>
public static class UIStatusMessage {
    public enum MessageEnum {
        Normal,
        Warning,
        Error,
        Success
    }

    private static string text = "";
    private static float hideTime;

    public static MessageEnum messageType { get; private set; }

    /// <summary>
    /// The message on show, or empty once its time is over.
    /// </summary>
    public static string message => Time.unscaledTime < hideTime ? text : "";

    public static void ShowMessage ( string message, float duration, MessageEnum type ) {
        text = message;
        messageType = type;
        hideTime = duration < 0 ? float.MaxValue : Time.unscaledTime + duration;
        Debug.Log ( "Status (" + type + "): " + message );
    }
}
