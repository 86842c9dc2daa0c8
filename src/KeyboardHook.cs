/// <summary>
/// The keyboard hook's text view; the debug panel flips whether it is shown.
/// </summary>
public static class KeyboardHook
{
    public static bool visible;
}
