/*
 * Keeps the list of charset assets and finds the one whose language code matches the currently
 * selected language.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using static Lang;
using WelraNo.Settings;

[SettingsManager]
public class TFELanguageSettings : Settings<TFELanguageSettings>, ISettingsProvider
{
    public List<TFECharsetSettings> charsets = new List<TFECharsetSettings>();

    public static TFECharsetSettings GetCharset()
    {
        // The linear scan returns the first match, so duplicate language codes leave later entries
        // unused. With no match it logs an error and returns null.
        foreach (var charset in instance.charsets) {
            if (charset.langCode == Lang.selectedLanguage) {
                return charset;
            }
        }
        Debug.LogError("TFE | GetCharset() : NULL!!!");
        return null;
    }
}
