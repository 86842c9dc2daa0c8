using static TFE;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Command is chosen in the editor; entering this state does nothing.
    /// </summary>
    [ActionCategory("TFE")]
    public class TFEUIMedailsMissionsAction : FsmStateAction
    {
        public Command command;
        public override void Reset()
        {
            command = Command.On;
        }
        public override void OnEnter()
        {

        }
        public override void OnUpdate()
        {

        }
        public override void OnExit()
        {

        }

        public enum Command
        {
            On,
            Add,
        }
    }
}
