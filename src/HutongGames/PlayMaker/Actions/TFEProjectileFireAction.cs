/*
 * Moves an enemy projectile along an iTween path every frame. OnEnter detaches the projectile and
 * builds the path: a line to the ship for bullets, a four-point curve from the shooter for
 * rockets, and a line along Z for mines. OnUpdate adds speed times frame time, scaled by the
 * time-stop multiplier or the game's time scale, to a travelled distance. That distance is divided
 * by the path length to place the projectile, and the action finishes once the FSM's Destroyed
 * flag is set.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using SRF.Components;
using static TFE;

namespace HutongGames.PlayMaker.Actions {
	/// <summary>
	/// Moves an enemy projectile along its path.
	/// </summary>
	[ActionCategory("TFE")]
	public class TFEProjectileFireAction : FsmStateAction {

		[RequiredField]
		[Tooltip("")]
		[CheckForComponent(typeof(TFEGPProjectile))]
		public FsmOwnerDefault gameObject;

		private GameObject go;
		private TFEGPProjectile projectile;
		private Vector3[] path;
		private float pathLength;
		private float pathPosition;
		public FsmAnimationCurve accelerationCurve;
		public float preaccelerationTime;
		public float accelerationTime;
		private float preaccelerationCurrentTime;
		private float accelerationCurrentTime;
		/// <summary>
		/// Tracks the FSM's CurrentZone so that a mine retargets only once, when it first enters
		/// zone 3.
		/// </summary>
		private int lastZone;
		private int currentZone;
		private bool onZone3;
		private bool affectedByAntiradar;
		private TFEGPBrainShipTimeStop timeStopPowerUp;
		private float timeMultiplier;

		public override void Reset()
		{
		}

		public override void OnEnter()
		{
			go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (!go) {
				Finish ();
				return;
			}
			projectile = go.GetComponent<TFEGPProjectile>();

			// After unparenting, the shooter's later movement no longer carries the projectile,
			// and all path points are in world space.
			projectile.transform.parent = null;
			pathPosition = 0f;
			accelerationCurrentTime = 0f;
			preaccelerationCurrentTime = 0f;
			currentZone = 0;
			lastZone = 0;
			onZone3 = false;
			affectedByAntiradar = false;
			switch (projectile.projectileType) {
			case EnemyProjectile.Bullet:
				path = new Vector3[2];
				path[0] = go.transform.position;
				path[1] = SRSingleton<TFEGP>.Instance.BS.transform.position;
				break;
			case EnemyProjectile.Rocket:
				
				path = new Vector3[4];
				path[0] = projectile.firingAnimationData.shooterT.position;
				path[1] = projectile.firingAnimationData.shooterT.position + 
					new Vector3(Mathf.Cos(GetRealAngle(projectile.firingAnimationData.shooterT.eulerAngles.y) * Mathf.Deg2Rad) * projectile.firingAnimationData.startingFiringDistance, 
						0f,
						Mathf.Sin(GetRealAngle(projectile.firingAnimationData.shooterT.eulerAngles.y) * Mathf.Deg2Rad) * projectile.firingAnimationData.startingFiringDistance);
				path[3] = SRSingleton<TFEGP>.Instance.BS.transform.position;
				// Because discreteSide is 1, the else branch runs. The third point sits 30% of the
				// X gap and 70% of the Z gap from shooter to ship, which bends the curve.
				float discreteSide = 1;
				float diffX = (path[3].x - path[0].x);
				float diffZ = (path[3].z - path[0].z);
				if (discreteSide <= .5f) {
					path[2] = new Vector3(path[0].x + (diffX) * 0.7f, path[0].y, path[0].z + (diffZ) * 0.3f);
				} else {
					path[2] = new Vector3(path[0].x + (diffX) * 0.3f, path[0].y, path[0].z + (diffZ) * 0.7f);
				}
				break;
			case EnemyProjectile.Mine:
				path = new Vector3[2];
				path[0] = go.transform.position;
				path[1] = new Vector3(go.transform.position.x, go.transform.position.y, SRSingleton<TFEGP>.Instance.BS.transform.position.z);
				break;
			default:
				break;
			}
			// Turns distance into iTween's path fraction. For example, a pathPosition of 5 on a
			// path of length 20 puts the projectile at 0.25.
			pathLength = iTween.PathLength(path);
		}

		/// <summary>
		/// Converts Unity's clockwise yaw, where 0 faces +Z, into a counterclockwise angle from +X
		/// for cos and sin. Yaw 0 gives 450, whose cos 0 and sin 1 point along +Z. Yaw 90 gives
		/// 360, which points along +X.
		/// </summary>
		private float GetRealAngle(float unityAngle)
		{
			return 360f - unityAngle + 90f;
		}
		
		public override void OnUpdate()
		{
			if (Fsm.Variables.GetFsmBool("Destroyed").Value) {
				Finish ();
				return;
			}
			if (timeStopPowerUp == null) {
				timeStopPowerUp = SRSingleton<TFEGP>.Instance.BS.timeStopPowerUp;
			}
			timeMultiplier = timeStopPowerUp.powerUpItem.active ? timeStopPowerUp.multiplier : SRSingleton<TFEGP>.Instance.timeScale;
			projectile.previousPosition = projectile.transform.position;
			switch (projectile.projectileType) {
			case EnemyProjectile.Bullet:
				
				pathPosition += projectile.speed * Time.deltaTime * timeMultiplier;
				iTween.PutOnPath(projectile.transform, path, (pathPosition / pathLength));
				projectile.transform.LookAt(iTween.PointOnPath(path, (pathPosition + projectile.speed * Time.deltaTime * timeMultiplier) / pathLength));
				break;
			case EnemyProjectile.Rocket:
				accelerationCurrentTime += Time.deltaTime * timeMultiplier;
				// Samples the curve at the elapsed fraction of accelerationTime, held at 1 once
				// that time has passed.
				float realSpeed = projectile.speed * accelerationCurve.curve.Evaluate(Mathf.Min(accelerationCurrentTime / accelerationTime, 1f));
				pathPosition += realSpeed * Time.deltaTime * timeMultiplier;
				float tParam = (pathPosition / pathLength);
				// Until the rocket is halfway along, the first two points follow the shooter, so
				// the launch section tracks a moving or turning shooter. The length and fraction
				// are then recomputed for the changed path.
				if (tParam <= 0.5f) {
					path[0] = projectile.firingAnimationData.shooterT.position;
					path[1] = projectile.firingAnimationData.shooterT.position + 
						new Vector3(Mathf.Cos(GetRealAngle(projectile.firingAnimationData.shooterT.eulerAngles.y) * Mathf.Deg2Rad) * projectile.firingAnimationData.startingFiringDistance, 
							0f,
							Mathf.Sin(GetRealAngle(projectile.firingAnimationData.shooterT.eulerAngles.y) * Mathf.Deg2Rad) * projectile.firingAnimationData.startingFiringDistance);
				}
				pathLength = iTween.PathLength(path);
				tParam = (pathPosition / pathLength);
				// Scale grows from startingScale to 1 as tParam reaches
				// normalizedPointToNormalScale, and a setting of 0 is treated as 1. With a setting
				// of 0.25 and tParam at 0.125, the scale is halfway between the two.
				projectile.transform.localScale = Vector3.Lerp(Vector3.one * projectile.firingAnimationData.startingScale, Vector3.one, 
					Mathf.Clamp01(tParam / (projectile.firingAnimationData.normalizedPointToNormalScale == 0f ? 1f : projectile.firingAnimationData.normalizedPointToNormalScale)));
				iTween.PutOnPath(projectile.transform, path, Mathf.Min(tParam, 1f));
				projectile.transform.LookAt(iTween.PointOnPath(path, (pathPosition + realSpeed * Time.deltaTime * timeMultiplier) / pathLength));
				break;
			case EnemyProjectile.Mine:
                // When antiradar affects a mine, its path is rebuilt once, toward the antiradar
                // point on the mine's side of X: positive X picks the right point.
                if (projectile.affectedByAntiradar) {
                    if (!affectedByAntiradar) {
                        pathPosition = 0f;
                        path = new Vector3[2];
                        path[0] = go.transform.position;
                        path[1] = go.transform.position.x > 0f ? SRSingleton<WalkableAreaHandler>.Instance.rightAntiradarT.position : SRSingleton<WalkableAreaHandler>.Instance.leftAntiradarT.position;
                        pathLength = iTween.PathLength(path);
                        affectedByAntiradar = true;
                    }
                } else if (currentZone != 3) {
					currentZone = Fsm.Variables.GetFsmInt("CurrentZone").Value;
					// On entering zone 3, the path restarts from the mine's current position
					// straight to the ship, and the mine switches to the zone 3 speed rule.
					if (currentZone == 3 && currentZone != lastZone) {
						pathPosition = 0f;
						path = new Vector3[2];
						path[0] = go.transform.position;
						path[1] = SRSingleton<TFEGP>.Instance.BS.transform.position;
						pathLength = iTween.PathLength(path);
						onZone3 = true;
						lastZone = currentZone;
					}
				}
				float currentSpeed = 0f;
				if (onZone3) {
					accelerationCurrentTime += Time.deltaTime * timeMultiplier;
					// In zone 3, speed ramps linearly from a quarter of full speed to full speed
					// over accelerationTime, and Mathf.Lerp clamps it at full afterwards. Before
					// zone 3, the same ramp follows accelerationCurve over preaccelerationTime.
					currentSpeed = Mathf.Lerp(projectile.speed * .25f, projectile.speed, (accelerationCurrentTime / accelerationTime));
				} else {
					preaccelerationCurrentTime += Time.deltaTime * timeMultiplier;
					currentSpeed = Mathf.Lerp(projectile.speed * .25f, projectile.speed, 
						accelerationCurve.curve.Evaluate(Mathf.Clamp01(preaccelerationCurrentTime / preaccelerationTime)));
				}
				pathPosition += currentSpeed * Time.deltaTime * timeMultiplier;
				iTween.PutOnPath(projectile.transform, path, (pathPosition / pathLength));
				break;
			default:
				break;
			}
		}

		public override void OnExit()
		{
			Finish ();
		}
		private void OnDrawGizmos()
		{
			Gizmos.color = Color.white;
			Gizmos.DrawSphere (Vector3.zero, 1f);
		}
	
	}
}
