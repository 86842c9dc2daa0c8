/*
 * Editor-created asset that holds the clips played when a bubble appears and disappears, each with
 * its own volume, plus a mixer group.
 */
using UnityEngine;
using UnityEngine.Audio;

[CreateAssetMenu(menuName = "Scriptable Objects/SpeechBubblePRO/Sound")]
public class SpeechBubblePROSound : ScriptableObject
{
    public AudioMixerGroup audioMixerGroup;

    public AudioClip soundIn;
    public AudioClip soundOut;
    
    public float soundInVolume = 1f;
    public float soundOutVolume = 1f;
}
