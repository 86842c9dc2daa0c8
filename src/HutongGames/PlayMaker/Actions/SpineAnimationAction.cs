/*
 * Plays, queues or restarts a Spine animation on one track of the target object when the state is
 * entered, then tunes the track entry it gets back. OnEnter resolves the owner object, Init
 * fetches its animation-state interface and subscribes its events, and Fire issues the command
 * chosen by animationCommand. A set delay is passed to Fire as the queue delay, and OnUpdate
 * counts it down as a fallback that calls Fire only while fired is still false. OnExit drops the
 * event subscription taken in Init.
 */
using WelraNo.Spine;
using UnityEngine;
using Spine.Unity;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Spine")]
    [Tooltip("")]
    public class SpineAnimationAction : FsmStateAction
    {
        public enum AnimationCommand
        {
            None,
            Add,
            Set,
            Reset
        }

        [RequiredField]
        [Tooltip("")]
        [CheckForComponent(typeof(IAnimationStateComponent))]
        public FsmOwnerDefault gameObject;

        [Tooltip("")]
        public AnimationCommand animationCommand;

        [Tooltip("")]
        public string animationName;

        [RequiredField]
        [Tooltip("")]
        public FsmBool loop;

        [Tooltip("")]
        [HasFloatSlider(0f, 5f)]
        public FsmFloat delay;

        [Tooltip("")]
        public SpineDelayType delayType;

        [Tooltip("")]
        [HasFloatSlider(0f, 10f)]
        public FsmFloat timeScale;

        [Tooltip("")]
        [HasFloatSlider(0f, 1f)]
        public FsmFloat mix;

        [Tooltip("")]
        [HasIntSlider(0, 100)]
        public FsmInt track;

        [Tooltip("")]
        [HasFloatSlider(0f, 1f)]
        public FsmFloat trackAlpha;

        [Tooltip("0 - events that are in the mixed time zone will be ignored. 1 - events in mixed time zone will be triggered.")]
        [HasFloatSlider(0f, 1f)]
        public FsmFloat eventThreshold;

        private GameObject go;
        /// <summary>
        /// Remembers the object Init last resolved its interface from.
        /// </summary>
        private GameObject lastGo;
        private IAnimationStateComponent iAnimationState;

        private Spine.TrackEntry trackEntry;

        /// <summary>
        /// Seconds left before OnUpdate may call Fire; starts from delay.Value.
        /// </summary>
        private float delayCountdown = 0;
        /// <summary>
        /// Set at the top of Fire so OnUpdate does not issue the command a second time.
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
            animationName = "";
            // loop is left null, so it has to be assigned in the inspector before Fire reads
            // loop.Value.
            loop = null;
            // Defaults: no delay, speed 1, 0.2 s mix, track 0, full alpha and event threshold 0,
            // all variable-bound.
            delay = new FsmFloat { UseVariable = true, Value = 0 };
            timeScale = new FsmFloat { UseVariable = true, Value = 1 };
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

            // With no delay the command goes out with zero delay; otherwise the delay value is
            // handed to Fire, where only the Add calls use it.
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

            if (iAnimationState != null)
            {
                // Falls back to the skeleton data's default mix when mix is None; only the
                // empty-animation calls take this value.
                float mixValue = mix.IsNone ? iAnimationState.AnimationState.Data.DefaultMix : mix.Value;

                switch (animationCommand)
                {
                    // Add queues behind what the track already holds; an empty name queues an
                    // empty animation that mixes the track out over mixValue seconds, after
                    // defaultDelay measured per delayType.
                    case AnimationCommand.Add:
                        if (string.IsNullOrEmpty(animationName))
                        {
                            // A None track means track 0 here and in the calls below.
                            trackEntry = iAnimationState.AnimationState.AddEmptyAnimation(track.IsNone ? 0 : track.Value, mixValue, defaultDelay, delayType);
                        }
                        else
                        {
                            trackEntry = iAnimationState.AnimationState.AddAnimation(track.IsNone ? 0 : track.Value, animationName, loop.Value, defaultDelay, delayType);
                        }
                        break;
                    // Set replaces the track's current entry at once and ignores the delay.
                    case AnimationCommand.Set:
                        if (string.IsNullOrEmpty(animationName))
                        {
                            trackEntry = iAnimationState.AnimationState.SetEmptyAnimation(track.IsNone ? 0 : track.Value, mixValue);
                        }
                        else
                        {
                            trackEntry = iAnimationState.AnimationState.SetAnimation(track.IsNone ? 0 : track.Value, animationName, loop.Value);
                        }
                        break;
                    // Reset sets the animation and then calls Update(0), so the new entry takes
                    // effect without advancing time.
                    case AnimationCommand.Reset:
                        trackEntry = iAnimationState.AnimationState.SetAnimation(track.IsNone ? 0 : track.Value, animationName, loop.Value);
                        iAnimationState.AnimationState.Update(0);
                        break;
                }

                // Each override applies only when its field is not None and otherwise keeps the
                // entry's own value; for example timeScale 2 plays just this entry at double
                // speed.
                if (trackEntry != null)
                {
                    trackEntry.TimeScale = timeScale.IsNone ? trackEntry.TimeScale : timeScale.Value;
                    trackEntry.MixDuration = mix.IsNone ? trackEntry.MixDuration : mix.Value;
                    trackEntry.Alpha = trackAlpha.IsNone ? trackEntry.Alpha : trackAlpha.Value;
                    trackEntry.EventThreshold = eventThreshold.IsNone ? trackEntry.EventThreshold : eventThreshold.Value;
                }
                Finish();
            }
            else
            {
                Finish();
            }
        }
    }
}
