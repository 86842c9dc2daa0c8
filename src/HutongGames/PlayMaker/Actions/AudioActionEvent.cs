/*
 * Waits until the owner's AudioSource has played past a given time, then sends exitEvent and
 * finishes. OnEnter only caches the source, and finishes at once if the owner or the source is
 * missing. OnUpdate compares the playback position each frame.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Foriero")]
    [Tooltip("Wait for audio time.")]
    public class AudioActionEvent : FsmStateAction
    {
        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmOwnerDefault gameObject;

        [RequiredField]
        public FsmFloat exitTime;

        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmEvent exitEvent;

        private GameObject go;
        private AudioSource audioSource;

        public override void Reset()
        {
            gameObject = null;

            exitTime = new FsmFloat { UseVariable = true };

            exitEvent = null;
        }

        public override void OnEnter()
        {
            go = Fsm.GetOwnerDefaultTarget(gameObject);

            audioSource = go ? go.GetComponent<AudioSource>() : null;

            if (!go || !audioSource)
            {
                Finish();
                return;
            }
        }

        public override void OnUpdate()
        {
            // time is the playback position in seconds. With exitTime 2.5, the event fires on the
            // first frame where time reaches 2.5 or more.
            if (audioSource.time >= exitTime.Value)
            {
                if (exitEvent != null)
                {
                    Fsm.Event(exitEvent);
                }

                Finish();
            }
        }
    }
}
