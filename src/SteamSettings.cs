using WelraNo.Settings;

/// <summary>
/// The Steam edition's app id, checked against the account's licence.
/// </summary>
[SettingsManager]
public class SteamSettings : Settings<SteamSettings>, ISettingsProvider
{
    public uint appId;

    public static uint SteamAppId
    {
        get { return instance.appId; }
    }
}
