/*
 * Moves a fired projectile from an origin to a moving target along an iTween path and returns it
 * to the BSProjectiles pool on arrival. SetTarget must be called first: it stores both ends,
 * builds a two-point path for a laser or a four-point curve for a rocket, resets progress and sets
 * the speed multiplier. Every frame, Update re-aims the path's end at the target, advances the
 * distance travelled and places the object at the matching fraction of the path length. When that
 * fraction reaches collisionDistance, DestroyProjectileCO fires the collision and destroyed
 * callbacks, waits despawnDelay and despawns the projectile.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class TFEGPBrainShipProjectile : MonoBehaviour, TFE.IPowerUp
{
    public enum ProjectileType { Laser, Rocket }
    public ProjectileType projectileType;
    public float baseSpeed;
    [ReadOnlyAttribute] public float multiplier;
    public float despawnDelay;
    public AnimationCurve speedCurve;
    /// <summary>
    /// Fraction of the path, from 0 to 1, at which the projectile counts as a hit.
    /// </summary>
    public float collisionDistance = 0.95f;
    public UnityEvent onFired;
    public UnityEvent onDestroyed;
    [ReadOnlyAttribute] public Transform originT;
    [ReadOnlyAttribute] public Transform targetT;
    Vector3[] path;
    float distanceTravelled;
    float pathLength;
    float normalizedPosition;
    public Action onCollision;
    /// <summary>
    /// Set by SetTarget and cleared on collision, so the destroy coroutine starts only once per
    /// shot.
    /// </summary>
    bool active;

    bool IsRocket()
    {
        return projectileType == ProjectileType.Rocket;
    }

    public void SetTarget(Transform origin, Transform target, bool isFourthShoot)
    {
        active = true;
        originT = origin;
        targetT = target;

        switch (projectileType)
        {
            case ProjectileType.Laser:
                path = new Vector3[2];
                path[0] = originT.position;
                transform.position = originT.position;
                break;
            case ProjectileType.Rocket:
                path = new Vector3[4];
                path[0] = originT.position;
                path[3] = targetT.position;

                var distanceX = path[3].x - path[0].x;
                var distanceZ = path[3].z - path[0].z;

                // Control points: the second point moves 20% of the z gap only, and the third
                // reaches half the x gap and 80% of the z gap at the origin's height. Example:
                // origin (0,0,0) and target (10,0,20) give (0,0,4) and (5,0,16).
                path[1] = path[0] + new Vector3(0, 0, distanceZ * 0.2f);
                path[2] = new Vector3(path[0].x + distanceX * 0.5f, path[0].y, path[0].z + distanceZ * 0.8f);
                break;
        }

        distanceTravelled = 0;
        normalizedPosition = 0;

        // A fourth shot takes its multiplier from the Cannon level and also heals shields; every
        // other shot uses 1.
        if (isFourthShoot)
        {
            SetPowerUpEffects(TFE.PowerUpTypes.Cannon);
        }
        else
        {
            multiplier = 1;
        }

        onFired?.Invoke();
    }

    public void SetPowerUpEffects(TFE.PowerUpTypes powerUpType)
    {
        switch (TFE.gamePlay.PowerUps[powerUpType].level)
        {
            case TFE.PowerUpLevel.One:
                // Each level heals shields by a set amount; some levels also pass HealPlayerShip
                // and others pass null.
                TFE.gamePlay.HealPlayerShield(1, TFE.gamePlay.HealPlayerShip);
                multiplier = 1;
                break;
            case TFE.PowerUpLevel.Two:
                TFE.gamePlay.HealPlayerShield(1, null);
                multiplier = 1.25f;
                break;
            case TFE.PowerUpLevel.Three:
                TFE.gamePlay.HealPlayerShield(1, null);
                multiplier = 1.5f;
                break;
            case TFE.PowerUpLevel.Four:
                TFE.gamePlay.HealPlayerShield(2, null);
                multiplier = 1.75f;
                break;
            case TFE.PowerUpLevel.Five:
                TFE.gamePlay.HealPlayerShield(1, TFE.gamePlay.HealPlayerShip);
                multiplier = 2;
                break;
            case TFE.PowerUpLevel.Six:
                TFE.gamePlay.HealPlayerShield(1, TFE.gamePlay.HealPlayerShip);
                multiplier = 2.25f;
                break;
            case TFE.PowerUpLevel.Seven:
                TFE.gamePlay.HealPlayerShield(2, TFE.gamePlay.HealPlayerShip);
                multiplier = 2.75f;
                break;
        }
    }

    void Update()
    {
        if (targetT == null)
        {
            return;
        }

        if (!active)
        {
            return;
        }

        switch (projectileType)
        {
            case ProjectileType.Laser:
                // Advances baseSpeed times multiplier units per second; for example, 10 and 1.5
                // cover 15 units a second.
                distanceTravelled += baseSpeed * multiplier * Time.deltaTime;
                path[1] = targetT.position;
                pathLength = iTween.PathLength(path);
                // The clamp keeps the fraction within 0 to 1 even when a moving target shortens
                // the path.
                normalizedPosition = Mathf.Clamp01(distanceTravelled / pathLength);
                iTween.PutOnPath(transform, path, normalizedPosition);
                break;
            case ProjectileType.Rocket:
                // Rocket speed is further scaled by the curve sampled at the current path
                // fraction.
                distanceTravelled += baseSpeed * multiplier * Time.deltaTime * speedCurve.Evaluate(normalizedPosition);
                path[3] = targetT.position;
                var distanceX = path[3].x - path[0].x;
                var distanceZ = path[3].z - path[0].z;
                path[1] = path[0] + new Vector3(0, 0, distanceZ * 0.2f);
                path[2] = new Vector3(path[0].x + distanceX * 0.5f, path[0].y, path[0].z + distanceZ * 0.8f);

                for (int i = 0; i < path.Length; i++)
                {
                    // Every point is flattened to height 0.5, unlike the laser path.
                    path[i].y = 0.5f;
                }

                pathLength = iTween.PathLength(path);
                normalizedPosition = Mathf.Clamp01(distanceTravelled / pathLength);
                iTween.PutOnPath(transform, path, normalizedPosition);
                // Faces a point one frame's travel ahead, computed without the curve factor.
                transform.LookAt(iTween.PointOnPath(path, (distanceTravelled + baseSpeed * multiplier * Time.deltaTime) / pathLength));
                break;
        }

        if (normalizedPosition >= collisionDistance)
        {
            StartCoroutine(DestroyProjectileCO());
        }
    }

    IEnumerator DestroyProjectileCO()
    {
        active = false;
        onCollision?.Invoke();
        onDestroyed?.Invoke();
        yield return new WaitForSeconds(despawnDelay);
        // Pooled rather than destroyed, so SetTarget resets all per-shot state when the object is
        // reused.
        PathologicalGames.PoolManager.Pools["BSProjectiles"].Despawn(transform);
    }

    public void Init()
    {
    }
}
