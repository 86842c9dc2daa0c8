/*
 * Copies one power-up's cooldown from the ship singleton into an FSM integer and sends an event
 * once that value reads zero. OnEnter seeds the variable with the power-up's full cooldown. Each
 * OnUpdate first tests the value written on the previous frame and only then copies the current
 * remaining cooldown. As a result, the event fires on the frame after the remaining cooldown drops
 * below one.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using SRF.Components;

namespace HutongGames.PlayMaker.Actions {
	/// <summary>
	/// Game action.
	/// </summary>
	[ActionCategory("TFE")]
	public class TFEBSPowerupCooldownAction : FsmStateAction {
	
		/// <summary>
		/// Selects which of the ship's power-up objects both OnEnter and OnUpdate read.
		/// </summary>
		public PowerUp powerUp;
		public FsmInt currentCooldown;
		public FsmEvent onCooldownReached;

		public enum PowerUp {
			AtomBomb,
			TimeStop,
			Laser,
			Antiradar,
			AADefend
		}

		public override void Reset()
		{
		}

		public override void OnEnter() {
			switch (powerUp) {
				case PowerUp.AtomBomb: 
					// The cast truncates the float cooldown toward zero, so 4.9 is stored as 4.
					currentCooldown.Value = (int) SRSingleton<TFEGPBrainShip>.Instance.atomBombPowerUp.cooldown;
					break;
				case PowerUp.TimeStop: 
					currentCooldown.Value = (int) SRSingleton<TFEGPBrainShip>.Instance.timeStopPowerUp.cooldown;
					break;
				case PowerUp.Laser: 
					currentCooldown.Value = (int) SRSingleton<TFEGPBrainShip>.Instance.laserPowerUp.cooldown;
					break;
				case PowerUp.Antiradar: 
					currentCooldown.Value = (int) SRSingleton<TFEGPBrainShip>.Instance.antiradarPowerUp.cooldown;
					break;
				case PowerUp.AADefend: 
					currentCooldown.Value = (int) SRSingleton<TFEGPBrainShip>.Instance.aadefendPowerUp.cooldown;
					break;
				default:
					break;
			}
		}

		public override void OnUpdate()
		{
			// This tests last frame's value, before the refresh below. A remaining cooldown of 0.4
			// is cast to 0 and so counts as reached.
			if (currentCooldown.Value == 0) {
				Fsm.Event(onCooldownReached);
				Finish();
			}
			switch (powerUp) {
			case PowerUp.AtomBomb: 
				currentCooldown.Value = (int) SRSingleton<TFEGPBrainShip>.Instance.atomBombPowerUp.remainingCooldown;
				break;
			case PowerUp.TimeStop: 
				currentCooldown.Value = (int) SRSingleton<TFEGPBrainShip>.Instance.timeStopPowerUp.remainingCooldown;
				break;
			case PowerUp.Laser: 
				currentCooldown.Value = (int) SRSingleton<TFEGPBrainShip>.Instance.laserPowerUp.remainingCooldown;
				break;
			case PowerUp.Antiradar: 
				currentCooldown.Value = (int) SRSingleton<TFEGPBrainShip>.Instance.antiradarPowerUp.remainingCooldown;
				break;
			case PowerUp.AADefend: 
				currentCooldown.Value = (int) SRSingleton<TFEGPBrainShip>.Instance.aadefendPowerUp.remainingCooldown;
				break;
			default:
				break;
			}
		}
	}
}
