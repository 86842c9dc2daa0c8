/*
 * Plays a clip through the owner's AudioSource and can wait for playback to end. In one-shot mode
 * the action finishes at once. Otherwise the clip becomes the source's clip, and when
 * finishedEvent is assigned, OnUpdate polls the source each frame and sends the event once it
 * stops playing. A missing owner or AudioSource ends the action without playing anything.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Foriero")]
    [Tooltip("Add Star?")]
    public class AudioAction : FsmStateAction
    {
        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmOwnerDefault gameObject;

        [ObjectType(typeof(AudioClip))]
        public FsmObject audioClip;

        public bool playOneShot;

        public FsmFloat volume;

        public FsmEvent finishedEvent;

        private GameObject go;

        public override void Reset()
        {
            gameObject = null;
            audioClip = null;
            playOneShot = false;
            volume = new FsmFloat { UseVariable = true };
            finishedEvent = null;
        }

        public override void OnEnter()
        {
            go = Fsm.GetOwnerDefaultTarget(gameObject);
            if(go == null || go.GetComponent<AudioSource>() == null)
            {
                Finish();
                return;
            }

            // With no clip assigned, the source's current clip is replayed. An object that is not
            // an AudioClip casts to null, and nothing is played.
            var clip = audioClip.IsNone ? go.GetComponent<AudioSource>().clip : audioClip.Value as AudioClip;

            if(clip != null)
            {
                if(playOneShot)
                {
                    go.GetComponent<AudioSource>().PlayOneShot(clip, volume.IsNone ? 1f : volume.Value);
                    Finish();
                }
                else
                {
                    // An unset volume means 1, both here and for the one-shot call.
                    go.GetComponent<AudioSource>().volume = volume.IsNone ? 1f : volume.Value;
                    go.GetComponent<AudioSource>().clip = clip;
                    go.GetComponent<AudioSource>().Play();
                }
            }

            // With no event to send there is nothing to wait for, so the action finishes even
            // while the clip still plays.
            if(finishedEvent == null)
                Finish();
        }

        public override void OnUpdate()
        {
            if(!go.GetComponent<AudioSource>().isPlaying)
            {
                if(finishedEvent != null)
                    Fsm.Event(finishedEvent);

                Finish();
            }
        }
    }
}
