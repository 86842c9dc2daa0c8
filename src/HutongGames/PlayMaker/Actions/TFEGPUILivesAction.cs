/*
 * Mirrors the gameplay life count onto a PlayMaker FSM by sending it one event per life lost or
 * gained. OnEnter treats the display as starting at 25 lives, and OnUpdate then compares each
 * frame against the count it last saw. The action never calls Finish, so it keeps polling while
 * its state is active.
 */
namespace HutongGames.PlayMaker.Actions {
    using UnityEngine;

    [ActionCategory("TFE")]
    public class TFEGPUILivesAction : FsmStateAction {

        public PlayMakerFSM livesFSM;

        public string livesIncreasesEvent;
        public string livesDecreasesEvent;

        int currentLives;
        int livesDifferenceAmount;

        public override void OnEnter() {

            currentLives = global::TFE.gamePlay.lives;
            // If lives is 22, this loop sends 3 decrease events; with more than 25 lives the
            // difference is negative and the loop sends nothing.
            livesDifferenceAmount = 25 - currentLives;
            for (int i = 0; i < livesDifferenceAmount; i++) {
                livesFSM.SendEvent(livesDecreasesEvent);
            }
        }

        public override void OnUpdate() {

            int lives = global::TFE.gamePlay.lives;

            if (lives != currentLives) {

                // The sign of the difference picks the event: going from 20 to 23 sends 3
                // increases, and going from 23 to 20 sends 3 decreases.
                livesDifferenceAmount = lives - currentLives;

                if (livesDifferenceAmount < 0) {
                    livesDifferenceAmount = Mathf.Abs(livesDifferenceAmount);

                    for (int i = 0; i < livesDifferenceAmount; i++) {
                        livesFSM.SendEvent(livesDecreasesEvent);
                    }

                } else {
                    for (int i = 0; i < livesDifferenceAmount; i++) {
                        livesFSM.SendEvent(livesIncreasesEvent);
                    }
                }
            }

            // This is stored every frame, so each change is reported only once.
            currentLives = lives;

        }

    }
}
