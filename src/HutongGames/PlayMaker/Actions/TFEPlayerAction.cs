/*
 * Sets or reports the global TFE.loggedIn flag: an assigned login value is written first, then the
 * flag is copied out to loggedIn and at most one of logInEvent or logOutEvent is sent, matching
 * the flag.
 */
using WelraNo.Settings;
using static TFE;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("TFE")]
    public class TFEPlayerAction : FsmStateAction
    {
        [UIHint(UIHint.Variable)]
        public FsmBool loggedIn;
        public FsmBool login;
        public FsmEvent logInEvent;
        public FsmEvent logOutEvent;
        public override void Reset()
        {
            loggedIn = false;
            login = new FsmBool { UseVariable = true };
            logInEvent = null;
            logOutEvent = null;
        }
        public override void OnEnter()
        {
            // Writing before reading means loggedIn and the events reflect the new value, not the
            // old one.
            if (!login.IsNone)
            {
                TFE.loggedIn = login.Value;
            }
            if (!loggedIn.IsNone)
            {
                loggedIn.Value = TFE.loggedIn;
            }
            if (TFE.loggedIn && logInEvent != null)
            {
                Fsm.Event(logInEvent);
            }
            if (!TFE.loggedIn && logOutEvent != null)
            {
                Fsm.Event(logOutEvent);
            }

            Finish();
        }
    }
}
