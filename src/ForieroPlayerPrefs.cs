/// <summary>
/// Where a preference lives: the device-wide WelraNo.PlayerPrefs or the selected game profile.
/// </summary>
public static class ForieroPlayerPrefs
{
    public enum ScopeEnum
    {
        PlayePrefs,
        Player
    }
}
