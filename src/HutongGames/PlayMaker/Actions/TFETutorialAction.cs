/*
 * Drives tutorial steps from a PlayMaker state, with the selected Action choosing one operation in
 * OnEnter. Most actions call a game singleton once and finish at once. GetData with everyFrame and
 * WaitPowerUpUsage stay active, and OnUpdate carries on their work. For WaitPowerUpUsage, OnEnter
 * stores a charge snapshot in powerUpCharges and sets the waiting flag on TFEGP. OnUpdate then
 * compares the live count against that snapshot each frame and sends onPowerUpUsed when it drops.
 */
namespace HutongGames.PlayMaker.Actions {
    using UnityEngine;

    [ActionCategory("TFE")]
    public class TFETutorialAction : FsmStateAction {
        /// <summary>
        /// Only GetData with everyFrame and WaitPowerUpUsage leave the state running after OnEnter;
        /// every other value calls Finish there.
        /// </summary>
        public enum Action {
            SpawnTutorialObject,
            TutorialContinue,
            GetData,
            Pause,
            GivePowerUpCharge,
            WaitPowerUpUsage,
            BlockPowerUps,
            TutorialCompleted,
            EndMission
        }

        [RequiredField]
        [Tooltip("")]
        public FsmOwnerDefault gameObject;

        public Action action;

        private GameObject go;

        /// <summary>
        /// Read only by GetData, in both OnEnter and OnUpdate.
        /// </summary>
        public bool everyFrame;

        /// <summary>
        /// Output variables that GetData writes from the TFEGP singleton.
        /// </summary>
        public FsmInt totalShipsDestroyed;
        public FsmInt currentActiveShips;

        /// <summary>
        /// Used only by the Pause action, where it is passed straight to PauseGame.
        /// </summary>
        public bool pause;
        public FsmFloat pauseAnimationDuration;

        /// <summary>
        /// Shared by GivePowerUpCharge and WaitPowerUpUsage; any value other than AtomBomb or Laser
        /// is handled as TimeStop in both.
        /// </summary>
        public global::TFE.PowerUpTypes powerUpType;
        public FsmEvent onPowerUpUsed;
        /// <summary>
        /// Charge count from the previous check, written in OnEnter and again each frame in
        /// OnUpdate for WaitPowerUpUsage.
        /// </summary>
        private int powerUpCharges;

        /// <summary>
        /// Written as is by BlockPowerUps, so leaving it false clears the block.
        /// </summary>
        public bool blockPowerUps;

        public override void OnEnter() {

            switch (action) {
                case Action.SpawnTutorialObject:

                    SRF.Components.SRSingleton<TFEGPSpawningManager>.Instance.SpawnTutorialObject();

                    Finish();

                    break;
                case Action.TutorialContinue:

                    // Moves the tutorial TV panel to its CONTINUE state.
                    SRF.Components.SRSingleton<TFEGPUI>.Instance.uiTV.SetTVState(TFEGPUITV.TVState.CONTINUE);

                    Finish();
                    break;

                case Action.GetData:

                    totalShipsDestroyed.Value = SRF.Components.SRSingleton<TFEGP>.Instance.totalShipsDestroyed;
                    // The active count is the size of the TFEGP activeShips collection at this
                    // moment.
                    currentActiveShips.Value = SRF.Components.SRSingleton<TFEGP>.Instance.activeShips.Count;

                    // Without everyFrame the counts are read once and the state finishes.
                    if (!everyFrame) {
                        Finish();
                        return;
                    }

                    // No Finish here, so the state stays active and OnUpdate keeps the two outputs
                    // current.
                    break;

                case Action.Pause:

                    // An unset duration defaults to 1 second. The pause flag is passed through to
                    // choose pausing or resuming.
                    SRF.Components.SRSingleton<TFEGP>.Instance.PauseGame(pauseAnimationDuration.IsNone ? 1f : pauseAnimationDuration.Value, pause);
                    Finish();
                    break;

                case Action.GivePowerUpCharge:


                    // Each type adds one charge, updates its own UI slot and shows a floating "+1"
                    // text at the brain ship. Any type other than AtomBomb and Laser goes to
                    // TimeStop.
                    switch (powerUpType) {
                        case global::TFE.PowerUpTypes.AtomBomb:

                            // The charge is added straight to the shared gameplay data before the
                            // UI is told, so the slot shows the new count.
                            global::TFE.gamePlay.PowerUps[global::TFE.PowerUpTypes.AtomBomb].count++;

                            SRF.Components.SRSingleton<TFEGPUI>.Instance.uiLeft.SetAtomBombState(TFEGPUILeft.ActivePowerUpState.NEW_CHARGE);
                            // The icon code is joined with " +1" to form the floating text.
                            SRF.Components.SRSingleton<TFEGPSpawningManager>.Instance.SpawnGPText(global::TFE.gamePlay.atomBombIconCode + " +1", Color.green, SRF.Components.SRSingleton<TFEGPBrainShip>.Instance.transform.position, 135f, 2f, 2f);

                            break;
                        case global::TFE.PowerUpTypes.Laser:

                            global::TFE.gamePlay.PowerUps[global::TFE.PowerUpTypes.Laser].count++;

                            SRF.Components.SRSingleton<TFEGPUI>.Instance.uiLeft.SetLaserState(TFEGPUILeft.ActivePowerUpState.NEW_CHARGE);
                            SRF.Components.SRSingleton<TFEGPSpawningManager>.Instance.SpawnGPText(global::TFE.gamePlay.laserIconCode + " +1", Color.green, SRF.Components.SRSingleton<TFEGPBrainShip>.Instance.transform.position, 135f, 2f, 2f);
                            break;
                        default:

                            global::TFE.gamePlay.PowerUps[global::TFE.PowerUpTypes.TimeStop].count++;

                            SRF.Components.SRSingleton<TFEGPUI>.Instance.uiLeft.SetTimeStopState(TFEGPUILeft.ActivePowerUpState.NEW_CHARGE);
                            SRF.Components.SRSingleton<TFEGPSpawningManager>.Instance.SpawnGPText(global::TFE.gamePlay.timeStopIconCode + " +1", Color.green, SRF.Components.SRSingleton<TFEGPBrainShip>.Instance.transform.position, 135f, 2f, 2f);

                            break;
                    }
                    Finish();
                    break;

                case Action.WaitPowerUpUsage:

                    // The snapshot must be taken here, because OnUpdate compares against it on the
                    // first frame.
                    switch (powerUpType) {
                        case global::TFE.PowerUpTypes.AtomBomb:

                            // Snapshot of the current charges. A later drop below this value
                            // counts as a use.
                            powerUpCharges = global::TFE.gamePlay.PowerUps[global::TFE.PowerUpTypes.AtomBomb].count;

                            break;
                        case global::TFE.PowerUpTypes.Laser:

                            powerUpCharges = global::TFE.gamePlay.PowerUps[global::TFE.PowerUpTypes.Laser].count;


                            break;
                        default:

                            // Types other than AtomBomb and Laser read the TimeStop count.
                            powerUpCharges = global::TFE.gamePlay.PowerUps[global::TFE.PowerUpTypes.TimeStop].count;

                            break;
                    }

                    // The flag stays set until OnUpdate sees a use.
                    SRF.Components.SRSingleton<TFEGP>.Instance.waitingForPlayerPowerUp = true;

                    // WaitPowerUpUsage never calls Finish, so the state ends only when the FSM
                    // reacts to onPowerUpUsed or leaves by another route.
                    break;

                case Action.BlockPowerUps:

                    // Only sets the TFEGP flag; nothing here lifts the block later.
                    SRF.Components.SRSingleton<TFEGP>.Instance.powerUpsBlockedByTutorial = blockPowerUps;

                    Finish();
                    break;
                case Action.TutorialCompleted:

                    // Only changes the mission status display; ending the mission is the separate
                    // EndMission action.
                    SRF.Components.SRSingleton<TFEGPUI>.Instance.uiDisplay.SetMissionStatusState(TFEGPUIDisplay.MissionStatusState.MISSION_SUCCESS);

                    Finish();
                    break;
                case Action.EndMission:

                    // Hands over to TFEGP for mission completion; this action does nothing more.
                    SRF.Components.SRSingleton<TFEGP>.Instance.MissionCompleted();

                    Finish();
                    break;
            }
        }

        public override void OnUpdate() {
            // Only GetData and WaitPowerUpUsage do work here; other actions fall through the
            // switch.
            switch (action) {
                case Action.GetData:

                    // Without everyFrame the values from OnEnter are kept and nothing is
                    // refreshed.
                    if (!everyFrame) {
                        return;
                    }

                    // Same reads as in OnEnter, repeated every frame while everyFrame is set.
                    totalShipsDestroyed.Value = SRF.Components.SRSingleton<TFEGP>.Instance.totalShipsDestroyed;
                    currentActiveShips.Value = SRF.Components.SRSingleton<TFEGP>.Instance.activeShips.Count;

                    break;

                case Action.WaitPowerUpUsage:

                    switch (powerUpType) {
                        case global::TFE.PowerUpTypes.AtomBomb:

                            // A count lower than last frame's means a charge was spent, so the
                            // event fires and the flag clears.
                            if(global::TFE.gamePlay.PowerUps[global::TFE.PowerUpTypes.AtomBomb].count < powerUpCharges) {
                                // The flag is cleared before the event is sent, so it is already
                                // false when the FSM handles onPowerUpUsed.
                                SRF.Components.SRSingleton<TFEGP>.Instance.waitingForPlayerPowerUp = false;

                                Fsm.Event(onPowerUpUsed);
                            }

                            // The baseline is updated every frame, so a gained charge raises it
                            // without firing. For example, 2 -> 3 -> 2 fires on the drop to 2.
                            powerUpCharges = global::TFE.gamePlay.PowerUps[global::TFE.PowerUpTypes.AtomBomb].count;

                            break;
                        case global::TFE.PowerUpTypes.Laser:

                            // Laser follows the same drop check and baseline refresh as AtomBomb.
                            if(global::TFE.gamePlay.PowerUps[global::TFE.PowerUpTypes.Laser].count < powerUpCharges) {
                                SRF.Components.SRSingleton<TFEGP>.Instance.waitingForPlayerPowerUp = false;

                                Fsm.Event(onPowerUpUsed);
                            }

                            powerUpCharges = global::TFE.gamePlay.PowerUps[global::TFE.PowerUpTypes.Laser].count;

                            break;
                        default:

                            // TimeStop, the fallback for any other type, uses the same check on
                            // its own count.
                            if(global::TFE.gamePlay.PowerUps[global::TFE.PowerUpTypes.TimeStop].count < powerUpCharges) {
                                SRF.Components.SRSingleton<TFEGP>.Instance.waitingForPlayerPowerUp = false;

                                Fsm.Event(onPowerUpUsed);
                            }

                            // Refreshing the baseline after the check means a single use fires
                            // once, not on every later frame.
                            powerUpCharges = global::TFE.gamePlay.PowerUps[global::TFE.PowerUpTypes.TimeStop].count;

                            break;
                    }

                    break;
            } 
        }
    }
}
