/*
 * Holds dictionary source settings: a server base URL, a Resources path, and flags for using
 * Resources and forcing a download.
 */
using UnityEngine;
using WelraNo.Settings;

[SettingsManager]
public class TFEDictionarySettings : Settings<TFEDictionarySettings>, ISettingsProvider {
    [Header("Server")]
    public string url = "https://backend.example/unity/tfe/dictionaries/";
    [Header("Resources")]
    public bool useResources = true;
    public string resourcesPath = "TFE/Dictionaries/";
    public bool forceDownload = false;
}
