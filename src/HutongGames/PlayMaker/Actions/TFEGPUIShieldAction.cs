/*
 * Mirrors the gameplay shield count onto a PlayMaker FSM. It sends one increase or decrease event
 * per shield gained or lost, and sends an activation event when shields rise from zero. It polls
 * every frame and never calls Finish.
 */
namespace HutongGames.PlayMaker.Actions {
    using UnityEngine;

    [ActionCategory("TFE")]
    public class TFEGPUIShieldAction : FsmStateAction {

        public PlayMakerFSM shieldsFSM;
        
        public string shieldsActiveEvent;
        
        public string shieldsIncreasesEvent;
        public string shieldsDecreasesEvent;

        /// <summary>
        /// This is public but is overwritten in both OnEnter and OnUpdate, so a value set in the
        /// inspector does not last.
        /// </summary>
        public int currentShields;
        int shieldsDifferenceAmount;

        public override void OnEnter() {

            currentShields = global::TFE.gamePlay.shields;
            
            // The display is treated as starting empty, so 3 shields send 3 increase events.
            for (int i = 0; i < currentShields; i++) {
                shieldsFSM.SendEvent(shieldsIncreasesEvent);
            }
        }

        public override void OnUpdate() {

            int shields = global::TFE.gamePlay.shields;

            if (shields != currentShields) {

                shieldsDifferenceAmount = shields - currentShields;

                if (shieldsDifferenceAmount < 0) {
                    shieldsDifferenceAmount = Mathf.Abs(shieldsDifferenceAmount);

                    for (int i = 0; i < shieldsDifferenceAmount; i++) {
                        shieldsFSM.SendEvent(shieldsDecreasesEvent);
                    }

                } else {
                    // Rising from zero sends the active event before the increases, so going from
                    // 0 to 2 sends active, increase, increase.
                    if (currentShields == 0) {
                        shieldsFSM.SendEvent(shieldsActiveEvent);
                    }

                    for (int i = 0; i < shieldsDifferenceAmount; i++) {
                        shieldsFSM.SendEvent(shieldsIncreasesEvent);
                    }
                }
            }

            // This is updated every frame, so each change is sent only once.
            currentShields = shields;

        }

    }
}
