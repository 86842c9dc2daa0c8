/*
 * Central game tuning asset. It holds ship speed, zone ratios, three difficulty presets, line
 * textures, text tween eases and colors, hull and asteroid palettes, and text-input background
 * colors. Two sorting layer IDs are looked up by name on first read and then cached on this
 * instance, so later reads skip the lookup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using DG.Tweening;
using static Lang;
using WelraNo.Settings;

[SettingsManager]
public class TFESettings : Settings<TFESettings>, ISettingsProvider {
    public AudioMixer audioMixer;

    public float shipsBaseSpeed;
    [Range(0f, 1f)]
    public float[] zoneRatios;
    public float wordDistanceFromParts;

    public TFEDifficultySettings easy;
    public TFEDifficultySettings medium;
    public TFEDifficultySettings hard;

    [Header("Lines")]
    public Texture2D lineTex;
    public Texture2D frontTex;
    public Texture2D backTex;

    [Header("Font")]
    public float fontSize = 0.35f;

    [Header("Text")]
    public Ease textEaseIn = Ease.OutBack;
    public Ease textEaseOut = Ease.InBack;
    public Color textColor = Color.white;
    public Color textActiveColor = Color.blue;
    public Color textDoneColor = Color.red;

    [Header("Text Background")]
    public Ease textBackgroundEaseIn = Ease.OutBack;
    public Ease textBackgroundEaseOut = Ease.InBack;
    public Vector2 textBackgroundPadding = new Vector2(0.3f, 0.1f);

    [Header("Hull colors")]
    public List<Color> hullColors;
    [Header("Asteroids colors")]
    public List<Color> asteroidsColors;

    /// <summary>
    /// A separate flag records whether the lookup has run, so the cached ID's own value never has
    /// to double as a not-yet-set marker.
    /// </summary>
    private bool textNormalSortingLayerIdSet = false;
    private int _textNormalSortingLayerId;
    public int textNormalSortingLayerId
    {
	get {
	    if (!textNormalSortingLayerIdSet) {
		_textNormalSortingLayerId = SortingLayer.NameToID("Default");
		textNormalSortingLayerIdSet = true;
	    }
	    return _textNormalSortingLayerId;
	}
    }

    private bool textFocusedSortingLayerIdSet = false;
    private int _textFocusedSortingLayerId;
    public int textFocusedSortingLayerId
    {
	get {
	    if (!textFocusedSortingLayerIdSet) {
		// This names a real layer only if a sorting layer called FocusedWords is defined in the
		// project.
		_textFocusedSortingLayerId = SortingLayer.NameToID("FocusedWords");
		textFocusedSortingLayerIdSet = true;
	    }
	    return _textFocusedSortingLayerId;
	}
    }

    [Header("Text Input")]
    public bool toUpperCase = true;
    public Color textProtectedBgColor;
    public Color textActiveBgColor;
    public Color textRewriteBgColor;
    public Color textDoneBgColor;
}
