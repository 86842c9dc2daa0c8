/*
 * Plays one of several clips when this object is touched. A touch-down that picks this object
 * while no press is pending marks it pressed and plays a random clip, and the next touch-up
 * anywhere clears the press. The EasyTouch handlers are attached while the component is enabled
 * and removed on disable and on destroy.
 */
using UnityEngine;
using System;

using HedgehogTeam.EasyTouch;

using WelraNo;

using WelraNo.Extensions;


using System.Linq.Expressions;



[RequireComponent(typeof(AudioSource))]

public class RandomAudioOnClick : MonoBehaviour
{

    public SM.Provider provider= SM.Provider.Undefined;
    [System.Serializable]
    public class AudioClipContainer
    {
        public AudioClip audioClip;
        [Range(0, 1)]
        public float volume = 1;
    }

    public AudioClipContainer[] clips;
    private AudioClipContainer lastClickedClip;
    private AudioSource audioSource;

    public bool allowRandomRepeating = true;

    bool isDown;

    void SubscribeEvents()
    {
        EasyTouch.On_TouchDown += EasyTouch_On_TouchDown;
        EasyTouch.On_TouchUp += EasyTouch_On_TouchUp;
    }

    void UnsubscribeEvents()
    {
        EasyTouch.On_TouchDown -= EasyTouch_On_TouchDown;
        EasyTouch.On_TouchUp -= EasyTouch_On_TouchUp;
    }

    void EasyTouch_On_TouchUp(Gesture gesture)
    {
        // A touch-up anywhere clears the press, as the finger may leave the object before it lifts.
        if (!isDown) return;
        isDown = false;


    }

    void EasyTouch_On_TouchDown(Gesture gesture)
    {
        if (gesture.pickedObject != this.gameObject || isDown) return;
        isDown = true;
        PlayRandomClip();
    }

    public void PlayRandomClip()
    {
        if (clips.Length == 0)
        {
            Debug.LogWarning("No random animations. You need to have at least one idle animation set.");
            return;
        }

        int rnd = 0;
        AudioClipContainer aClip = null;


        // With repeats disallowed, a roll equal to the last clip is drawn again. For three clips
        // with index 1 played last, rolling 1 repeats the draw and rolling 0 is kept. A single
        // clip skips this, since no other clip exists.
        if (allowRandomRepeating || clips.Length == 1)
        {
            rnd = UnityEngine.Random.Range(0, clips.Length);
            aClip = clips[rnd];
        }
        else
        {
            do
            {
                rnd = UnityEngine.Random.Range(0, clips.Length);
                aClip = clips[rnd];
            }
            while (lastClickedClip == aClip && clips.Length > 1);
        }

        lastClickedClip = aClip;

        if (aClip != null)
        {
            // Default hands the clip's name to SM.PlayFX and ignores the container volume.
            // Undefined plays the clip on this object's AudioSource at that volume. Any other
            // provider plays nothing.
            switch (provider)
            {
                case SM.Provider.Default: SM.PlayFX(aClip.audioClip.name); break;
                case SM.Provider.Undefined: audioSource.PlayOneShot(aClip.audioClip, aClip.volume); break;
            }
        }
    }

    void OnEnable()
    {
        SubscribeEvents();
        audioSource = GetComponent<AudioSource>();
    }

    void OnDisable()
    {
        UnsubscribeEvents();
        // Clearing the press here keeps a touch-up missed while disabled from blocking the next
        // touch.
        isDown = false;
    }

    void OnDestroy()
    {
        UnsubscribeEvents();
    }
}
