namespace WelraNo.Settings
{
    /// <summary>
    /// Tags a class as a settings asset that Settings&lt;T&gt; provides.
    /// </summary>
    public interface ISettingsProvider
    {
    }
}
