using System;

namespace WelraNo.Settings
{
    /// <summary>
    /// Marks a settings type whose asset lives in Resources/Settings/ under the type's name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SettingsManagerAttribute : Attribute
    {
    }
}
