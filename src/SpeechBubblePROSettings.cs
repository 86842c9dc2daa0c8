/*
 * Editor-created asset that gathers the bubble configuration in one place. It holds visibility,
 * the prefab, placement offsets, display duration, preload count and line options. It also
 * references separate style, animation and sound assets, and adds audio mixer, volume and pitch
 * values.
 */
using UnityEngine;
using UnityEngine.Audio;

[CreateAssetMenu(menuName = "Scriptable Objects/SpeechBubblePRO/Settings")]
public class SpeechBubblePROSettings: ScriptableObject
{
    [Tooltip("Show bubbles!")] public bool show = true;
    [Tooltip("Bubble prefab")] public GameObject prefab;
    public Vector3 offsetVector = Vector3.zero;
    public bool removeActorTag = true;

    public float duration = 3f;
    public int preloadAmount;
    public int lineCharsCount = 30;
    
    /// <summary>
    /// These three asset references have no default, so each stays null until assigned in the
    /// inspector.
    /// </summary>
    public SpeechBubblePROStyle style;
    public SpeechBubblePROAnimation animation;
    public SpeechBubblePROSound sound;
    
    public float offset;
    public bool lineWrapping;

    [Header("Audio")] 
    public AudioMixerGroup audioMixerGroup;
    public bool audioVolumeMultiply;
    public float audioVolume = 1f;
    public float audioPitch = 1f;
}
