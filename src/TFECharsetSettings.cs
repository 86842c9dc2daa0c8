/*
 * Holds per-language letter sets and punctuation strings. GetCharset returns the arcade set in ARC
 * mode, or the mission-indexed droids or UFOs entry in EDU mode; otherwise it logs an error and
 * returns null.
 */
using System.Collections.Generic;
using UnityEngine;

public class TFECharsetSettings : ScriptableObject
{
	public Lang.LanguageCode langCode;
	public string arcadeSet = "qwertyuiopasdfghjklzxcvbnm";
	public string apostroph = "'";
	public string doubleQuotes = "\"";
	public string exclamationMark = "!";
	public string questionMark = "?";

    [Header("Droids")]
    public List<string> droids = new List<string>();
    [Header("UFOs")]
    public List<string> ufos = new List<string>();

	public string GetCharset()
	{
		switch (TFE.player.Mode) {
		case TFE.Mode.ARC:
			return arcadeSet;
		case TFE.Mode.EDU:
			switch (TFE.player.Universe) {
			case TFE.Universe.Droids:
				// Mission is used directly as the list index, so each list needs an entry for
				// every mission number.
				return droids[TFE.player.Mission];
			case TFE.Universe.UFOs:
				return ufos[TFE.player.Mission];
			}

			break;
		}

		Debug.LogError("TFE | GetCharset() : NULL!!!");
		return null;
	}
}
