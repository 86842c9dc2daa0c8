/*
 * Stops Spine animation on one track or on every active track by setting or queueing an empty
 * animation, which mixes the track out. OnEnter resolves the target, Init gets its animation-state
 * interface and subscribes its events, and Fire either walks all tracks or uses the given one,
 * calling DoStopAnimation for each. Delay handling mirrors the play action: the delay is passed to
 * queued empties and OnUpdate counts it down as a fallback guarded by fired. OnExit drops the
 * event subscription.
 */
using WelraNo.Spine;
using UnityEngine;
using Spine.Unity;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Spine")]
    [Tooltip("")]
    public class SpineAnimationStopAction : FsmStateAction
    {
        public enum AnimationCommand
        {
            None,
            Add,
            Set
        }

        [RequiredField]
        [Tooltip("")]
        [CheckForComponent(typeof(IAnimationStateComponent))]
        public FsmOwnerDefault gameObject;

        [Tooltip("")]
        public AnimationCommand animationCommand;

        [Tooltip("")]
        public FsmFloat delay;

        [Tooltip("")]
        public SpineDelayType delayType;

        [Tooltip("")]
        [HasFloatSlider(0f, 1f)]
        public FsmFloat mix;

        [Tooltip("")]
        public FsmInt track;

        [Tooltip("")]
        [HasFloatSlider(0f, 1f)]
        public FsmFloat trackAlpha;

        [Tooltip("0 - events that are in the mixed time zone will be ignored. 1 - events in mixed time zone will be triggered.")]
        [HasFloatSlider(0f, 1f)]
        public FsmFloat eventThreshold;

        private GameObject go;
        private GameObject lastGo;
        private IAnimationStateComponent iAnimationState;

        private Spine.TrackEntry trackEntry;

        /// <summary>
        /// Seconds left before OnUpdate may call Fire; starts from delay.Value.
        /// </summary>
        private float delayCountdown = 0;
        /// <summary>
        /// Set at the top of Fire so OnUpdate does not stop the tracks twice.
        /// </summary>
        private bool fired;

        private void Init()
        {
            if (!go && lastGo != go) return;
            // Only the animation-state interface is kept; the other two outputs are discarded.
            go.GetSpineInterfaces(out iAnimationState, out _, out _);
            iAnimationState?.SubscribeEvents();
            lastGo = go;
        }

        public override void Reset()
        {
            animationCommand = AnimationCommand.None;
            // Defaults: no delay, 0.2 s mix, track 0, full alpha and event threshold 0, all
            // variable-bound.
            delay = new FsmFloat { UseVariable = true, Value = 0 };
            mix = new FsmFloat { UseVariable = true, Value = 0.2f };
            track = new FsmInt { UseVariable = true, Value = 0 };
            trackAlpha = new FsmFloat { UseVariable = true, Value = 1f };
            eventThreshold = new FsmFloat { UseVariable = true, Value = 0 };
            delayType = SpineDelayType.SinceLastQueuedAnimationStartTime;
        }

        public override void OnEnter()
        {
            go = Fsm.GetOwnerDefaultTarget(gameObject);

            if (!go)
            {
                Finish();
                return;
            }

            Init();

            if (delay.IsNone)
            {
                Fire();
            }
            else
            {
                delayCountdown = delay.Value;
                Fire(delayCountdown);
            }
        }

        public override void OnUpdate()
        {
            delayCountdown -= Time.deltaTime;

            if (delayCountdown <= 0 && !fired)
            {
                Fire();
            }
        }

        public override void OnExit()
        {
            iAnimationState?.UnsubscribeEvents();
        }

        private void Fire(float defaultDelay = 0)
        {
            fired = true;

            // With track None, each non-null slot in Tracks is stopped by its own TrackIndex, and
            // null slots are skipped.
            if (track.IsNone && iAnimationState != null)
            {
                foreach (Spine.TrackEntry entry in iAnimationState.AnimationState.Tracks)
                {
                    if (entry != null) DoStopAnimation(entry.TrackIndex, defaultDelay);
                }
            }
            else
            {
                // Also reached when the interface is missing; DoStopAnimation then does nothing
                // because of its null check.
                DoStopAnimation(track.Value, defaultDelay);
            }

            Finish();
        }

        private void DoStopAnimation(int trackId, float defaultDelay = 0)
        {
            if (iAnimationState != null)
            {
                // Uses the skeleton data's default mix when mix is None; for example a mix of 0.2
                // fades the track out over 0.2 seconds.
                float mixValue = mix.IsNone ? iAnimationState.AnimationState.Data.DefaultMix : mix.Value;

                // For None no empty animation is issued, and trackEntry keeps whatever an earlier
                // call stored.
                switch (animationCommand)
                {
                    case AnimationCommand.Add:
                        // Queues the mix-out behind the track's current entries, starting after
                        // defaultDelay measured per delayType.
                        trackEntry = iAnimationState.AnimationState.AddEmptyAnimation(trackId, mixValue, defaultDelay, delayType);
                        break;
                    case AnimationCommand.Set:
                        // Starts the mix-out at once and ignores the delay.
                        trackEntry = iAnimationState.AnimationState.SetEmptyAnimation(trackId, mixValue);
                        break;
                }

                // Each override applies only when its field is not None; unlike the play action
                // there is no time scale here.
                if (trackEntry != null)
                {
                    trackEntry.MixDuration = mix.IsNone ? trackEntry.MixDuration : mix.Value;
                    trackEntry.Alpha = trackAlpha.IsNone ? trackEntry.Alpha : trackAlpha.Value;
                    trackEntry.EventThreshold = eventThreshold.IsNone ? trackEntry.EventThreshold : eventThreshold.Value;
                }
            }
        }
    }
}
