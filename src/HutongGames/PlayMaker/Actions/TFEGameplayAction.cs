/*
 * Lets an FSM state pause the game, allow or disallow pausing, report mission success to the UI,
 * or wait until the game is unpaused. Each case runs once in OnEnter and then finishes, except
 * ContinueWhenNotPaused. That case stays active, and OnUpdate polls the game singleton's paused
 * flag until it is false.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using SRF.Components;

namespace HutongGames.PlayMaker.Actions {
	/// <summary>
	/// Game action.
	/// </summary>
	[ActionCategory ("TFE")]
	public class TFEGameplayAction : FsmStateAction {

		[RequiredField]
		[Tooltip ("")]
		public FsmOwnerDefault gameObject;
		public Action action;

		private GameObject go;
		public FsmBool pause;
		public FsmBool disablePause;
		public enum Action {
			ContinueWhenNotPaused,
			Pause,
			SetAndContinue,
			DisablePause,
			SendMissionSuccess
		}

		public override void Reset ()
		{
			gameObject = null;
		}

		public override void OnEnter() {
			go = Fsm.GetOwnerDefaultTarget(gameObject);
			// The owner object is only checked here: with none, the action finishes before any
			// case runs.
			if (!go) {
				Finish ();
				return;
			}
			switch (action) {
			case Action.ContinueWhenNotPaused:
				break;
			case Action.Pause:
				SRSingleton<TFEGP>.Instance.PauseGameUI (pause.Value);
				Finish ();
				break;
			// Makes the same call as Pause with the same pause value.
			case Action.SetAndContinue:
				SRSingleton<TFEGP>.Instance.PauseGameUI (pause.Value);
				Finish ();
				break;
			case Action.DisablePause:
				SRSingleton<TFEGP>.Instance.DisablePause (disablePause.Value);
				Finish ();
				break;
			case Action.SendMissionSuccess:
				SRSingleton<TFEGPUI>.Instance.uiDisplay.SetMissionStatusState (TFEGPUIDisplay.MissionStatusState.MISSION_SUCCESS);
				Finish ();
				break;
			default:
				break;
			}
		}

		public override void OnUpdate()
		{
			if (action == Action.ContinueWhenNotPaused) {
				if (!SRSingleton<TFEGP>.Instance.paused) {
					Finish ();
				}
				
			}
		}
	}
}
