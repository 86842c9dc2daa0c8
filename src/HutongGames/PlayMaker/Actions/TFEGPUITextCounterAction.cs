/*
 * Counts a displayed integer up toward targetValue at a set rate per second and writes it as
 * zero-padded text into valueString. OnEnter sets the first value, and OnUpdate advances it each
 * frame and fires OnTargetReached when it arrives. The count only climbs: a target below the
 * current value leaves the text unchanged, and the action never finishes on its own.
 */
namespace HutongGames.PlayMaker.Actions {
    using UnityEngine;

    [ActionCategory("TFE")]
    public class TFEGPUITextCounterAction : FsmStateAction {

        public FsmInt startingValue;
        public FsmInt targetValue;

        public FsmFloat valueCatchUpPerSecond;

        public FsmInt numberOfCharacters;
        public FsmString valueString;

        private float currentValue;

        public FsmEvent OnTargetReached;

        public override void Reset() {
            startingValue = null;
            targetValue = null;
            valueCatchUpPerSecond = null;
            numberOfCharacters = null;
            valueString = null;
            // OnEnter always overwrites this value before OnUpdate uses it.
            currentValue = 1f;
            OnTargetReached = null;
        }

        public override void OnEnter() {

            // With no starting value the counter begins at the target and so has nothing to count.
            if (startingValue.IsNone) {

                currentValue = targetValue.Value;

            } else {

                currentValue = startingValue.Value;
            }

            SetText((int)currentValue);

        }

        public override void OnUpdate() {

            if (currentValue < targetValue.Value) {

                // Mathf.Min clamps the step so the value never passes the target; at 100 per
                // second and 0.02 s per frame, each frame adds 2.
                currentValue = Mathf.Min(currentValue + valueCatchUpPerSecond.Value * Time.deltaTime, targetValue.Value);

                // The cast drops the fraction, so 41.9 is shown as 41.
                SetText((int)currentValue);

                // After the value reaches the target, the outer check fails on later frames, so
                // this event fires only once.
                if (currentValue == targetValue.Value) {
                    Fsm.Event(OnTargetReached);
                }

            }

        }

        void SetText(int value) {

            // Returns when no FsmString is assigned.
            if (Equals(valueString, null)) return;

            string result = "";

            int stringLength = value.ToString().Length;

            // Pads on the left: value 42 with 5 characters gives "00042". A value that is already
            // longer is left uncut.
            if (stringLength < numberOfCharacters.Value) {
                int numberOfAdditionalZeroes = numberOfCharacters.Value - stringLength;

                for (int i = 0; i < numberOfAdditionalZeroes; i++) {

                    result += "0";

                }

            }

            result += value.ToString();

            if (!valueString.IsNone) {
                valueString.Value = result;
            }
        }

    }
}
