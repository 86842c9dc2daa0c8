/*
 * Plays a named clip from an SM cache alias, either at once on entering or after a delay counted
 * down each frame. The _created flag records that the single attempt was made, so the countdown
 * stops afterwards even when an empty name leaves the action unfinished.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Foriero")]
    [Tooltip("Add Star?")]
    public class PlayAudioFromCache : FsmStateAction
    {
        public FsmString cacheAliasName;
        public FsmString audioName;
        public FsmFloat delay;
        [HasFloatSlider(0, 1)]
        public FsmFloat volume;
        public FsmFloat fadeInTime;
        public FsmFloat fadeOutTime;
        [HasFloatSlider(-1, 1)]
        public FsmFloat pan;

        /// <summary>
        /// Seconds still to wait. With a delay of 0.25, the clip plays on the first frame where the
        /// summed frame times go past 0.25.
        /// </summary>
        private float _delay;
        private bool _created;

        public override void Reset()
        {
            cacheAliasName = new FsmString() { UseVariable = true };
            audioName = new FsmString() { UseVariable = true };
            delay = new FsmFloat() { UseVariable = true };
            volume = new FsmFloat() { UseVariable = true };
            fadeInTime = new FsmFloat() { UseVariable = true };
            fadeOutTime = new FsmFloat() { UseVariable = true };
            pan = new FsmFloat() { UseVariable = true };

            // Reset also clears the runtime counters, so a reset action has no pending play.
            ResetInternalVars();
        }

        void ResetInternalVars()
        {
            _delay = 0f;
            _created = false;
        }

        void InternalFinish()
        {
            Finish();
        }

        public override void OnExit()
        {
        }

        public override void OnEnter()
        {
            // Clearing these on each entry lets a re-entered state wait the full delay and play
            // again. Otherwise _created would stay true from the last run and OnUpdate would never
            // play.
            ResetInternalVars();

            if(delay.IsNone)
            {
                PlayAudio();

                return;
            }

            _delay = delay.Value;
        }

        public override void OnUpdate()
        {
            // _created stops PlayAudio from running again on later frames once the delay has
            // passed.
            if(!delay.IsNone && !_created)
            {
                _delay -= Time.deltaTime;

                // The test is a strict less-than, so a delay of exactly 0 waits one frame.
                if(_delay < 0f)
                {
                    PlayAudio();
                }
            }
        }

        void PlayAudio()
        {
            _created = true;

            // An empty alias or audio name returns without calling Finish, so the state stays in
            // this action.
            if(cacheAliasName.IsNone || string.IsNullOrEmpty(cacheAliasName.Value))
            {
                return;
            }

            if(audioName.IsNone || string.IsNullOrEmpty(audioName.Value))
            {
                return;
            }

            // Volume falls back to full when unset. Fade times and pan are passed with no IsNone
            // check.
            SM.PlayFromCache(cacheAliasName.Value, audioName.Value, volume.IsNone ? 1f : volume.Value, fadeInTime.Value, fadeOutTime.Value, pan.Value);
            Finish();
        }
    }
}
