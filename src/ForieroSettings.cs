using WelraNo.Settings;

/// <summary>
/// Framework settings asset: the debug switch the gameplay classes log under.
/// </summary>
[SettingsManager]
public class ForieroSettings : Settings<ForieroSettings>, ISettingsProvider
{
    public bool debug;

    /// <summary>
    /// A pointer hand that the framework shows and hides over the UI.
    /// </summary>
    public interface IForieroHand
    {
    }
}
