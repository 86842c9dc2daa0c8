/*
 * Plays a sound effect through SM after a delay. Play is tried in OnEnter and again on each
 * OnUpdate, so with a delay of 0.5 it plays on the first frame where the elapsed time reaches 0.5.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Foriero")]
    [Tooltip("Sound Manager Action?")]
    public class SoundManagerAction : FsmStateAction
    {
        public FsmString audioName;
        public FsmFloat delay;
        public FsmFloat volume;

        public override void Reset()
        {
            audioName = new FsmString() { UseVariable = true };
            delay = new FsmFloat() { UseVariable = true };
            volume = new FsmFloat() { UseVariable = true };
        }

        private float time;

        public override void OnEnter()
        {
            // The timer restarts on each entry, so a re-entered state waits the full delay again.
            time = 0f;
            Play();
        }

        public override void OnUpdate()
        {
            // The frame time is added before Play checks it, so the time covers every frame so
            // far.
            time += Time.deltaTime;
            Play();
        }

        // Plays audioName through SM once delay has passed (at once without one), at volume (full
        // when unset), then finishes.
        void Play()
        {
            if (time < delay.Value) return;
            SM.PlayFX(audioName.Value, volume.IsNone ? 1f : volume.Value);
            Finish();
        }
    }
}
