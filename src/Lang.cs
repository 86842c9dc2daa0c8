/*
 * Resolves which language to show and looks up localized texts and voice assets for it. The
 * language is resolved on first read and cached, and assigning it saves it and fires
 * OnLanguageChange. GetText goes through GetDictionary, which caches one LangDictionary per name.
 * That dictionary loads a language's JSON only on the first lookup in that language. Phonemes
 * turns a clip's phoneme text into timed entries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Selected language and text dictionaries. The choice is kept in PlayerPrefs; until one is made
/// the OS language is used, and English when the OS language has no code here. A dictionary's
/// texts per language are a JSON object of id to text at Resources/Lang/name/code.
/// </summary>
public static partial class Lang
{
    public enum LanguageCode
    {
        Unassigned,
        EN
    }

    public static bool debug = false;

    public static event Action OnLanguageChange;

    /// <summary>
    /// Null means not resolved yet; once set, PlayerPrefs is not read again in this run.
    /// </summary>
    private static LanguageCode? _selectedLanguage = null;
    private static readonly Dictionary<string, LangDictionary> dictionaries = new Dictionary<string, LangDictionary>();

    public static LanguageCode selectedLanguage
    {
        get
        {
            if (_selectedLanguage == null)
            {
                LanguageCode saved;
                // Parsing is case-sensitive, which matches what the setter writes. The OS fallback
                // is cached but not saved, so the key stays unset until something assigns a
                // language.
                _selectedLanguage = Enum.TryParse(WelraNo.PlayerPrefs.GetString("LANGUAGE", ""), out saved) ? saved : GetOSLanguageCode();
            }

            return _selectedLanguage.Value;
        }
        set
        {
            // Assigning the current value writes nothing and fires no event. The first assignment
            // before any read always saves, since the cache is still null.
            if (_selectedLanguage == value) return;
            _selectedLanguage = value;
            WelraNo.PlayerPrefs.SetString("LANGUAGE", value.ToString());
            OnLanguageChange?.Invoke();
        }
    }

    public static LanguageCode GetOSLanguageCode()
    {
        LanguageCode code;
        // A UI culture of en-GB gives "en", which parses to EN when case is ignored; "fr" matches
        // no member here and falls back to EN.
        if (Enum.TryParse(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, true, out code) && code != LanguageCode.Unassigned)
        {
            return code;
        }

        return LanguageCode.EN;
    }

    public static LangDictionary GetDictionary(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;

        LangDictionary langDictionary;
        if (!dictionaries.TryGetValue(name, out langDictionary))
        {
            langDictionary = new LangDictionary(name);
            dictionaries[name] = langDictionary;
        }

        return langDictionary;
    }

    /// <summary>
    /// Gives the text of id in the selected language, or defaultValue when the dictionary or id is
    /// missing. removeActorTag drops a leading "[ACTOR]" tag.
    /// </summary>
    public static string GetText(string dictionary, string id, string defaultValue = "", bool removeActorTag = false, bool logMissing = false)
    {
        var langDictionary = GetDictionary(dictionary);
        string text;

        // An empty or null id is rejected before the lookup, which would throw on a null key.
        // Reading selectedLanguage here also resolves the language if it has not been resolved
        // yet.
        if (langDictionary == null || string.IsNullOrEmpty(id) || !langDictionary.TryGetText(selectedLanguage, id, out text))
        {
            if (logMissing || debug) Debug.LogWarning("Lang | Missing text : " + dictionary + " : " + id);
            return defaultValue;
        }

        // Strips leading blanks, the first bracketed tag whatever its contents, and the blanks
        // after it, so "  [Bob] Hi [x]" becomes "Hi [x]".
        return removeActorTag ? Regex.Replace(text, @"^\s*\[[^\]]*\]\s*", "") : text;
    }

    public static void GetLangResourceItemAsync(Action<LangResourceItem> result, string dictionary, string id, LanguageCode languageCode)
    {
        // For example, dictionary "Voice", EN and id "a1" give "Lang/Voice/en/a1", with phonemes
        // at "Lang/Voice/en/a1_phonemes". Result runs before this method returns, with null fields
        // for absent assets.
        var path = "Lang/" + dictionary + "/" + languageCode.ToString().ToLower() + "/" + id;
        result?.Invoke(new LangResourceItem
        {
            clip = Resources.Load<AudioClip>(path),
            phonemes = Resources.Load<TextAsset>(path + "_phonemes")
        });
    }

    public class LangDictionary
    {
        public readonly string name;
        public readonly Dictionary<LanguageCode, Dictionary<string, string>> dictionary = new Dictionary<LanguageCode, Dictionary<string, string>>();

        public LangDictionary(string name)
        {
            this.name = name;
        }

        public bool Initialized(LanguageCode languageCode)
        {
            return dictionary.ContainsKey(languageCode);
        }

        public void InitDictionary(LanguageCode languageCode)
        {
            var asset = Resources.Load<TextAsset>("Lang/" + name + "/" + languageCode.ToString().ToLower());
            // A missing asset or a JSON null still stores an empty map, so the language counts as
            // loaded and is not retried. Malformed JSON throws and leaves the language unloaded.
            dictionary[languageCode] = (asset ? JsonConvert.DeserializeObject<Dictionary<string, string>>(asset.text) : null) ?? new Dictionary<string, string>();
        }

        public bool TryGetText(LanguageCode languageCode, string id, out string text)
        {
            if (!Initialized(languageCode)) InitDictionary(languageCode);
            return dictionary[languageCode].TryGetValue(id, out text);
        }
    }

    public class LangResourceItem
    {
        public AudioClip clip;
        public TextAsset phonemes;
    }

    /// <summary>
    /// Timed mouth shapes for a voice clip, one "seconds phoneme" pair a line.
    /// </summary>
    public class Phonemes
    {
        public class Phoneme
        {
            public float time;
            public PhonemeEnum phoneme;
            public bool fired;
        }

        public List<Phoneme> phonemes = new List<Phoneme>();

        public void Init(string text)
        {
            // Clearing first means each call replaces the entries rather than adding to them.
            phonemes.Clear();
            foreach (var line in text.Split('\n'))
            {
                // Trimming drops the trailing \r of CRLF text. Lines are skipped unless they have
                // exactly two fields: an invariant-culture number and a PhonemeEnum name in any
                // case.
                var parts = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                float time;
                PhonemeEnum phoneme;
                if (parts.Length == 2 && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out time) && Enum.TryParse(parts[1], true, out phoneme))
                {
                    phonemes.Add(new Phoneme { time = time, phoneme = phoneme });
                }
            }
        }
    }
}
