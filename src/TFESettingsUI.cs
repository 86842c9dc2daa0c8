/*
 * Binds four volume sliders and a quality dropdown to TFE.settings. Start copies the current
 * settings into the controls and then attaches listeners that write every later change back.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class TFESettingsUI : MonoBehaviour
{
    public TMP_Dropdown qualityDropdown;
    public Slider sfxSlider, musicSlider, voiceSlider, uiSlider;

    private void Start()
    {
        // Values are loaded before any listener exists, so these assignments do not write back
        // into settings.
        sfxSlider.value = TFE.settings.SFXVolume;
        musicSlider.value = TFE.settings.MusicVolume;
        voiceSlider.value = TFE.settings.VoiceVolume;
        uiSlider.value = TFE.settings.UIVolume;
        qualityDropdown.value = TFE.settings.Quality;

        sfxSlider.onValueChanged.AddListener(
            delegate (float f) {
                // Reads the slider's value, which matches the f passed to the listener.
                TFE.settings.SFXVolume = sfxSlider.value;
            });

        musicSlider.onValueChanged.AddListener(
            delegate (float f) {
                TFE.settings.MusicVolume = musicSlider.value;
            });

        voiceSlider.onValueChanged.AddListener(
            delegate (float f) {
                TFE.settings.VoiceVolume = voiceSlider.value;
            });

        uiSlider.onValueChanged.AddListener(
            delegate (float f) {
                TFE.settings.UIVolume = uiSlider.value;
            });

        qualityDropdown.onValueChanged.AddListener(
            delegate (int i) {
                TFE.settings.Quality = i;
            });
    }
}
