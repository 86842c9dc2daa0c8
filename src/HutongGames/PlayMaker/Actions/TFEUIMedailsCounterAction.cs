/*
 * Animates a number in a TextMeshPro text upward from fromInt in fixed time steps, tracking
 * elapsed time in OnUpdate. OnEnter sets the start value and a per-step increment; each step adds
 * the increment, clamps to the cap fromInt + addInt * multiplier, and shows the result. On
 * reaching the cap it stores the value, sends finished and finishes.
 */
using static TFE;
using TMPro;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("TFE")]
    public class TFEUIMedailsCounterAction : FsmStateAction
    {
        [RequiredField]
        public TextMeshProUGUI tmp;
        [RequiredField]
        public FsmInt fromInt;
        [RequiredField]
        public FsmInt addInt;
        [RequiredField]
        public FsmInt multiplier;
        [RequiredField]
        public FsmFloat countTime;
        [RequiredField]
        public FsmFloat countTimeSteps;
        [UIHint(UIHint.Variable)]
        public FsmInt storeValue;
        public FsmEvent finished;

        int countDiff;
        float timeToNextStep;
        int currentValue;
        public override void Reset()
        {
            tmp = null;
            fromInt = null;
            addInt = null;
            multiplier = 1;
            countTime = null;
            countTimeSteps = null;
            storeValue = new FsmInt { UseVariable = true };
            finished = null;
            countDiff = 0;
            timeToNextStep = 0f;
            currentValue = 0;
        }
        public override void OnEnter()
        {
            currentValue = fromInt.Value;
            timeToNextStep = countTimeSteps.Value;
            // Gives the number of steps over the whole count time; for example, 2 seconds at
            // 0.1-second steps gives 20.
            float counts = countTime.Value / countTimeSteps.Value;
            // Step per tick, at least 1; e.g. addInt 100 over 2 seconds in 20 ticks gives floor(100
            // / 20) = 5.
            countDiff = Mathf.Clamp(Mathf.FloorToInt((float)addInt.Value / counts), 1, int.MaxValue);
        }
        public override void OnUpdate()
        {
            timeToNextStep -= Time.deltaTime;
            // This is a loop, not an if, so a long frame can run several steps and catch up;
            // leftover time carries into the next step.
            while (timeToNextStep <= 0f)
            {
                currentValue += countDiff;
                // Clamping lands the last step exactly on the cap even when countDiff overshoots
                // it.
                currentValue = Mathf.Clamp(currentValue, fromInt.Value, fromInt.Value + (addInt.Value * multiplier.Value));
                timeToNextStep += countTimeSteps.Value;
                tmp.text = currentValue.ToString();
                // Finishes once the value reaches that cap.
                if (currentValue >= fromInt.Value + (addInt.Value * multiplier.Value))
                {
                    if (!storeValue.IsNone)
                    {
                        storeValue.Value = currentValue;
                    }
                    Fsm.Event(finished);
                    Finish();
                    break;
                }
            }
        }
        public override void OnExit()
        {
        }
    }
}
