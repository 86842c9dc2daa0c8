using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Sound manager: effects and music played through AudioSources on one object that lives across
/// scenes. Effect clips load from Resources/Audio/FX/id, music from Resources/Audio/Music/group/id;
/// each music group has one source, so new music in a group replaces the old. A cache holds the
/// clips of a Resources folder under an alias, played by name with fades.
/// </summary>
public static class SM
{
    public enum Provider
    {
        Undefined,
        Default
    }

    private static GameObject go;
    private static readonly List<AudioSource> fxSources = new List<AudioSource>();
    private static readonly Dictionary<string, AudioSource> musicSources = new Dictionary<string, AudioSource>();
    private static readonly Dictionary<string, AudioClip[]> caches = new Dictionary<string, AudioClip[]>();

    private static GameObject root
    {
        get
        {
            if (go == null)
            {
                go = new GameObject("SM");
                Object.DontDestroyOnLoad(go);
                fxSources.Clear();
                musicSources.Clear();
            }

            return go;
        }
    }

    public static void PlayFX(string id, float volume = 1f, string group = "", float pan = 0f)
    {
        var clip = Resources.Load<AudioClip>("Audio/FX/" + id);
        if (clip == null)
        {
            Debug.LogWarning("SM | FX not found : " + id);
            return;
        }

        PlayFX(clip, volume, pan);
    }

    public static void InitCache(string alias, string folder)
    {
        caches[alias] = Resources.LoadAll<AudioClip>(folder);
    }

    // Fades in from silence over fadeIn seconds, and out to silence over the clip's last fadeOut seconds.
    public static void PlayFromCache(string alias, string id, float volume, float fadeIn, float fadeOut, float pan)
    {
        AudioClip[] clips;
        var clip = caches.TryGetValue(alias, out clips) ? clips.FirstOrDefault(c => c.name == id) : null;
        if (clip == null)
        {
            Debug.LogWarning("SM | Cached audio not found : " + alias + "/" + id);
            return;
        }

        var source = PlayFX(clip, fadeIn > 0f ? 0f : volume, pan);
        if (fadeIn > 0f) DOTween.To(() => source.volume, v => source.volume = v, volume, fadeIn).SetTarget(source);
        if (fadeOut > 0f) DOTween.To(() => source.volume, v => source.volume = v, 0f, fadeOut).SetDelay(clip.length - fadeOut).SetTarget(source);
    }

    private static AudioSource PlayFX(AudioClip clip, float volume, float pan)
    {
        var source = fxSources.Find(s => !s.isPlaying);
        if (source == null)
        {
            source = root.AddComponent<AudioSource>();
            fxSources.Add(source);
        }

        source.DOKill();
        source.clip = clip;
        source.volume = volume;
        source.panStereo = pan;
        source.loop = false;
        source.Play();
        return source;
    }

    public static void PlayMusic(string group, string id, bool loop)
    {
        var clip = Resources.Load<AudioClip>("Audio/Music/" + group + "/" + id);
        if (clip == null)
        {
            Debug.LogWarning("SM | Music not found : " + group + "/" + id);
            return;
        }

        AudioSource source;
        if (!musicSources.TryGetValue(group, out source) || source == null)
        {
            source = root.AddComponent<AudioSource>();
            musicSources[group] = source;
        }

        source.clip = clip;
        source.loop = loop;
        source.Play();
    }

    public static void StopAllMusic()
    {
        foreach (var source in musicSources.Values)
        {
            if (source != null) source.Stop();
        }
    }
}
