/*
 * Listens to Spine events on the same object and reacts only to those that IsMidiEvent accepts.
 * When log is set, it writes either the event's string parameter or the event name, depending on
 * where IsMidiEventInStringParam says the MIDI data is.
 */
using System.Collections;
using WelraNo.Spine;
using Spine;
using Spine.Unity;
using UnityEngine;

public class SpineMidiEvents : MonoBehaviour
{
    public bool log;
    [Range(-12,12)]
    public int transpose;
    [Range(-8,8)]
    public int octaveShift;
    
    [Range(0,1)]
    public float volume = 1f;
    [Range(0,1)]
    public float percussionVolume = 1f;
    private ISkeletonAnimation iSkeletonAnimation;
    private IAnimationStateComponent iAnimationState;

    void Awake()
    {
        this.GetSpineInterfaces(out iAnimationState, out iSkeletonAnimation, out var iSkeletonComponent);
    }

    IEnumerator Start()
    {
        // Only the event handler is passed; the start slot is null.
        yield return iAnimationState.SubscribeEvents(null, OnEvent);
    }

    void OnDestroy()
    {
        // Mirrors the subscription in Start so the handler is detached when this component is
        // destroyed.
        iAnimationState.UnsubscribeEvents(null, OnEvent);
    }
    
    void OnEvent(TrackEntry trackEntry, Spine.Event e)
    {
        if (!e.IsMidiEvent())
        {
            return;
        }

        // MIDI data may sit in the string parameter or in the event name, so the log shows
        // whichever one holds it.
        if (e.IsMidiEventInStringParam())
        {
            if (log)
            {
                Debug.Log(e.String);
            }
        }
        else
        {
            if (log)
            {
                Debug.Log(e.Data.Name);
            }
        }
    }
}
