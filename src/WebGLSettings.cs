/*
 * Settings class with a single fullScreen flag and a static hook that Unity calls before the first
 * scene loads.
 */
using WelraNo.Settings;
using UnityEngine;

[SettingsManager]
public class WebGLSettings : Settings<WebGLSettings>, ISettingsProvider
{
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void Init()
    {
    }

    public bool fullScreen;
}
