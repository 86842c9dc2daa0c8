/*
 * Spawns an explosion effect at a game object's position after a delay, then finishes. OnEnter
 * stores the delay and zeroes the timer, and OnUpdate adds frame time until the timer reaches the
 * delay.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using SRF.Components;

namespace HutongGames.PlayMaker.Actions {
	/// <summary>
	/// Runs explosion.
	/// </summary>
	[ActionCategory("TFE")]
	public class TFEExplosionAction : FsmStateAction {

		public FsmGameObject explosionPosition;
		public FsmFloat explosionScale;
		public FsmFloat delay;
		private float explosionTime;
		private float currentTime;

		public override void OnEnter()
		{
			explosionTime = delay.Value;
			currentTime = 0f;
		}
		public override void OnUpdate()
		{
			currentTime += Time.deltaTime;
			// A delay of zero or less spawns the explosion on the first update.
			if (currentTime >= explosionTime) {
				SpawnExplosion();
			}
		}


		private void SpawnExplosion()
		{
			if (!explosionPosition.IsNone) {
				// When no scale is set, the explosion is spawned at scale 1.
				if (!explosionScale.IsNone) {
						SRSingleton<TFEGPVfx>.Instance.SpawnExplosionAt(explosionPosition.Value.transform.position, explosionScale.Value);
				} else {
					SRSingleton<TFEGPVfx>.Instance.SpawnExplosionAt(explosionPosition.Value.transform.position, 1f);
				}
			}
			// Runs even when no position is set, so the action ends without spawning anything.
			Finish ();
		}

	}
}
