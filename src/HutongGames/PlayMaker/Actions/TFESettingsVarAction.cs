/*
 * Picks a random asteroid color from the list in TFESettings into an FSM color variable when the
 * state is entered, then finishes.
 */
using WelraNo.Settings;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("TFE")]
    public class TFESettingsVarAction : FsmStateAction
    {
        [UIHint(UIHint.Variable)]
        public FsmColor randomAsteroidColor;
        public override void Reset()
        {
            randomAsteroidColor = null;
        }
        public override void OnEnter()
        {
            if (!randomAsteroidColor.IsNone)
            {
                // Random.Range with integers excludes the upper bound, so any index from 0 to
                // Count - 1 can come out.
                randomAsteroidColor.Value = TFESettings.instance.asteroidsColors[Random.Range(0, TFESettings.instance.asteroidsColors.Count)];
            }
            Finish();
        }
        public override void OnExit()
        {

        }
    }
}
