/*
 * Pauses or resumes the wave manager singleton according to the pauseState chosen in the
 * inspector, then finishes at once.
 */
namespace HutongGames.PlayMaker.Actions {
    using UnityEngine;
    using SRF.Components;

    [ActionCategory("TFE")]
    public class TFEGPUIResumeGPAction : FsmStateAction {

        public enum PauseState {
            Resume,
            Pause
        }

        public PauseState pauseState;

        public override void OnEnter() {

            switch (pauseState) {
                case PauseState.Resume:

                    // Resume passes false to Pause, and Pause passes true.
                    SRSingleton<TFEGPWaveManager>.Instance.Pause(false);

                    break;
                case PauseState.Pause:

							SRSingleton<TFEGPWaveManager>.Instance.Pause(true);

                    break;
            }

            Finish();

        }


    }
}
