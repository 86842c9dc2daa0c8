/*
 * Damages the player's ship. On entry, the DamagePlayer case passes the damage FSM integer to the
 * ship singleton's DoDamage and finishes at once, so the action lasts a single frame.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using SRF.Components;

namespace HutongGames.PlayMaker.Actions {
	/// <summary>
	/// Game action.
	/// </summary>
	[ActionCategory("TFE")]
	public class TFEBSShipAction : FsmStateAction {

		[RequiredField]
		[Tooltip("")]
		public FsmOwnerDefault gameObject;
		public Action action;

		private GameObject go;
		public FsmInt damage;

		public enum Action {
			DamagePlayer
		}

		public override void OnEnter()
		{
			switch (action) {
			case Action.DamagePlayer: 
				go = Fsm.GetOwnerDefaultTarget(gameObject);
				SRSingleton<TFEGPBrainShip>.Instance.DoDamage(damage.Value);
				Finish();
				break;
			default:
				break;
			}
		}
	
	}
}
