/*
 * Shows the player's mission medals on three medal FSMs, one per medal type. When the state is
 * entered, it plays an appear event for the medal of the mission just finished, waits until
 * currentMedalReady becomes true, then turns on every other mission's medal with onEvent. Each
 * event is preceded by setting the target FSM's missionNumber variable. The work runs as a
 * coroutine, so the action finishes only after the wait and the loop are done.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static TFE;
using static TFE.Medails;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("TFE")]
    public class TFEUIMissionMedalsAction : FsmStateAction
    {
        public PlayMakerFSM goldMedalFSM;
        public PlayMakerFSM silverMedalFSM;
        public PlayMakerFSM bronzeMedalFSM;

        public string appearsEvent;
        public string onEvent;
        public string offEvent;
        /// <summary>
        /// The coroutine waits on this public flag; nothing in this class sets it, so other code
        /// must make it true before the other medals appear.
        /// </summary>
        public bool currentMedalReady;

        private int currentMission;
        private List<Medail> medails;
        public override void OnEnter()
        {
            // The mission just finished: Mission has already moved on by one, as
            // TFEUIMedailsMissions.GiveMissionShip reads it.
            currentMission = player.Mission - 1;
            StartCoroutine(OnEnterCo());
        }
        private IEnumerator OnEnterCo()
        {
            // The player's saved medals, which hold mission m at index m (index 0 unused), from
            // mission 1 on: one entry per mission, indexed by mission number minus one; Undefined
            // entries match no case and show no medal.
            medails = player.Medails.Skip(1).ToList();

            // Example: player.Mission 4 gives currentMission 3, and medails[2] is
            // player.Medails[3], that mission's medal.
            switch (medails[currentMission - 1])
            {
                case Medail.Gold:
                    goldMedalFSM.FsmVariables.GetFsmInt("missionNumber").Value = currentMission;
                    goldMedalFSM.SendEvent(appearsEvent);
                    break;

                case Medail.Silver:
                    silverMedalFSM.FsmVariables.GetFsmInt("missionNumber").Value = currentMission;
                    silverMedalFSM.SendEvent(appearsEvent);
                    break;

                case Medail.Bronze:
                    bronzeMedalFSM.FsmVariables.GetFsmInt("missionNumber").Value = currentMission;
                    bronzeMedalFSM.SendEvent(appearsEvent);
                    break;
            }

            yield return new WaitUntil(() => currentMedalReady);

            for (int i = 0; i < medails.Count; i++)
            {
                // Skips the mission already shown with appearsEvent; i + 1 turns the list index
                // back into a mission number.
                if (i != currentMission - 1)
                {
                    switch (medails[i])
                    {
                        case Medail.Gold:
                            goldMedalFSM.FsmVariables.GetFsmInt("missionNumber").Value = i + 1;
                            goldMedalFSM.SendEvent(onEvent);
                            break;

                        case Medail.Silver:
                            silverMedalFSM.FsmVariables.GetFsmInt("missionNumber").Value = i + 1;
                            silverMedalFSM.SendEvent(onEvent);
                            break;

                        case Medail.Bronze:
                            bronzeMedalFSM.FsmVariables.GetFsmInt("missionNumber").Value = i + 1;
                            bronzeMedalFSM.SendEvent(onEvent);
                            break;
                    }
                }
            }

            Finish();
        }
    }
}
