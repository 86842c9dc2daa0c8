/*
 * Copies the two global debug flags of TFEDebugSettings into FSM variables when the state is
 * entered, sends an event for each flag that is set, and finishes at once.
 */
using static TFE;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("TFE")]
    public class TFEDebugAction : FsmStateAction
    {
        [UIHint(UIHint.Variable)]
        public FsmBool debug;
        [UIHint(UIHint.Variable)]
        public FsmBool test;
        public FsmEvent isDebugEvent;
        public FsmEvent isTestEvent;
        public override void Reset()
        {
            debug = new FsmBool { UseVariable = true };
            test = new FsmBool { UseVariable = true };
            isDebugEvent = null;
            isTestEvent = null;
        }
        public override void OnEnter()
        {
            if (!debug.IsNone)
            {
                debug.Value = TFEDebugSettings.debug;
            }
            if (!test.IsNone)
            {
                test.Value = TFEDebugSettings.test;
            }
            // Events are checked in order, debug before test, and each fires only when its flag is
            // true and an event is assigned; with both flags set, both are sent.
            if (TFEDebugSettings.debug && isDebugEvent != null)
            {
                Fsm.Event(isDebugEvent);
            }

            if (TFEDebugSettings.test && isTestEvent != null)
            {
                Fsm.Event(isTestEvent);
            }
            Finish();
        }
    }
}
