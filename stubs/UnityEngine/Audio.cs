// Stand-in for the engine's audio: AudioClip, AudioSource, and UnityEngine.Audio's AudioMixer and AudioMixerGroup.
// Nothing is heard: a clip "plays" for its length in game time; one-shots play beside the main clip; the mixer
// keeps its exposed values by name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        // No sample data is held, so there is nothing to free.
        public bool UnloadAudioData() { return true; }

        // A silent clip of lengthSamples / frequency seconds.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float panStereo;
        public bool loop;
        public bool playOnAwake = true;
        public Audio.AudioMixerGroup outputAudioMixerGroup;

        [System.NonSerialized] private bool playing, paused;
        [System.NonSerialized] private float startTime, pausedAt, oneShotsEnd = float.NegativeInfinity;

        // Seconds into the clip; it stands still while paused.
        public float time
        {
            get
            {
                if (!playing || clip == null) return 0f;
                float t = (paused ? pausedAt : Time.time) - startTime;
                return loop && clip.length > 0f ? t % clip.length : Mathf.Min(t, clip.length);
            }
        }

        public bool isPlaying
        {
            get
            {
                if (paused) return false;
                bool main = playing && clip != null && (loop || Time.time - startTime < clip.length);
                return main || Time.time < oneShotsEnd;
            }
        }

        public void Play()
        {
            playing = true;
            paused = false;
            startTime = Time.time;
        }

        public void Stop()
        {
            playing = paused = false;
            oneShotsEnd = float.NegativeInfinity;
        }

        public void Pause()
        {
            if (!playing || paused) return;
            paused = true;
            pausedAt = Time.time;
        }

        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            startTime += Time.time - pausedAt;
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null) oneShotsEnd = Mathf.Max(oneShotsEnd, Time.time + clip.length);
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }

    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return values.TryGetValue(name, out value);
        }
    }
}
