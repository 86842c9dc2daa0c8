using System;
using WelraNo.Extensions;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof(AudioSource))]
public class PlayRandomAudio : MonoBehaviour {
    [Serializable]
    public class AudioClipContainer {
        public AudioClip audioClip;

        [Range(0f, 1f)] public float volume = 1f;
    }

    public bool allowRepeating;
    public AudioClipContainer[] clips;
    public float gapMIN = 1f;
    public float gapMAX = 5f;

    private int index = -1;
    private AudioSource audioSource;
    private bool fired;

    private void Awake() {
        audioSource = GetComponent<AudioSource>();
    }

    void Update() {
        if (!audioSource.isPlaying && !fired) {
            PlayNext();
        }
    }

    private void PlayNext() {
        // Stays true until the callback starts the clip, so Update doesn't queue another delayed
        // play on every frame of the gap.
        fired = true;
        this.FireAction(UnityEngine.Random.Range(gapMIN, gapMAX), () => {
            // Integer Range excludes the max, so index stays within clips; clips must not be
            // empty.
            // Without allowRepeating, the last clip drawn again is drawn anew while there are others.
            int last = index;
            index = Random.Range(0, clips.Length);
            while (!allowRepeating && clips.Length > 1 && index == last)
                index = Random.Range(0, clips.Length);
            audioSource.clip = clips[index].audioClip;
            audioSource.volume = clips[index].volume;
            audioSource.Play();
            fired = false;
        });
    }
}
