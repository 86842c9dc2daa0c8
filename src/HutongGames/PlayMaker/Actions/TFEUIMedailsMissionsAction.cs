using static TFE;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Command is chosen in the editor; entering this state runs it on the scene's
    /// TFEUIMedailsMissions (Add gives the finished mission's ship, On shows the saved missions'
    /// ships) and finishes.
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
            var missions = Object.FindObjectOfType<TFEUIMedailsMissions>();
            if (command == Command.Add) missions.GiveMissionShip();
            else missions.SetupMissionShips();
            Finish();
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
