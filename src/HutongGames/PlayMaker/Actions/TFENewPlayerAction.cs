/*
 * Creates a named player from FSM values when the state is entered: it registers the name with
 * PlayerManager, starts a fresh TFE.player, sets its difficulty and mode from the two enum
 * variables, saves, and finishes in the same frame.
 */
using WelraNo.Settings;
using static TFE;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("TFE")]
    public class TFENewPlayerAction : FsmStateAction
    {
        [UIHint(UIHint.Variable)]
        public FsmString playerName;
        [UIHint(UIHint.Variable), ObjectType(typeof(TFE.Difficulty))]
        public FsmEnum difficulty;
        [UIHint(UIHint.Variable), ObjectType(typeof(TFE.Mode))]
        public FsmEnum mode;
        public override void Reset()
        {
            // The defaults are an empty name, Easy difficulty and ARC mode, set through implicit
            // conversions to the Fsm types.
            playerName = "";
            difficulty = TFE.Difficulty.Easy;
            mode = TFE.Mode.ARC;
        }
        public override void OnEnter()
        {
            // The player is added and TFE.player replaced, as TFE.NewGame does, so these
            // assignments go to the new player.
            PlayerManager.AddPlayer(playerName.Value);
            TFE.player = new TFE.Player();
            TFE.player.Difficulty = (TFE.Difficulty)difficulty.Value;
            TFE.player.Mode = (TFE.Mode)mode.Value;
            PlayerManager.Save();
            Finish();
        }
        public override void OnExit()
        {

        }
    }
}
