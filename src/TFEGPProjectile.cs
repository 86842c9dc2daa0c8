/*
 * Drives a pooled enemy projectile whose word parts must all report ready. OnEnable resets a
 * counter and hooks each first-level part's word callback to NewPartReady. Once every part has
 * reported, NewPartReady sets the FSM WordReady flag and raises OnWordReady. DestroyObject removes
 * the projectile from TFEGP's active list and counts player kills by kind. It then starts a
 * coroutine that notifies child parts, raises OnDestroyed, optionally spawns an explosion, flags
 * the FSM and despawns the projectile after 1.2 seconds. ZoneChanged and AdjustDifficulty pass the
 * zone and the level on to the FSM and the words.
 */
using System;
using System.Collections;
using SRF;
using PathologicalGames;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;



public class TFEGPProjectile : TFEGPObject
{
	public enum ProjectileState
	{
		INIT,
		FIRE
	}

    public class FiringAnimationData
    {
        public Transform shooterT;

        public float startingFiringDistance;
        public float startingScale;
        public float normalizedPointToNormalScale;
    }

    public TFE.EnemyProjectile projectileType;

    public float speed;

    public FiringAnimationData firingAnimationData;

    public Action<TFEGPProjectile> OnDespawned;

    private List<TFEGPObjectPart> firstLevelParts;
    private int partsReady = 0;

    public Vector3 previousPosition;

    /// <summary>
    /// Returns the squared distance to the BS object, which avoids a square root. Compare it with
    /// squared thresholds: objects 3 units apart read 9.
    /// </summary>
    public float distanceFromBS
    {
        get
        {
            return Vector3.SqrMagnitude(SRF.Components.SRSingleton<TFEGP>.Instance.BS.transform.position - transform.position);
        }
    }

    public override void Awake()
    {
        base.Awake();
    }

    public override void OnEnable()
    {
        base.OnEnable();
        active = true;

        // Pooled projectiles are re-enabled, so the counter is reset and callbacks are assigned
        // with = rather than +=. Each reuse therefore starts fresh without stacking handlers.
        partsReady = 0;
		firstLevelParts = layers.GetFirstLevelParts();
		for (int i = 0; i < firstLevelParts.Count; i++)
		{
			firstLevelParts[i].word.OnWordReady = NewPartReady;
		}
    }

    void NewPartReady()
    {
        partsReady++;
        // The equality check fires once, when the last first-level part reports; with three parts,
        // the third call sets WordReady.
        if (partsReady == firstLevelParts.Count)
        {
            fsm.FsmVariables.GetFsmBool("WordReady").Value = true;
            OnWordReady.Invoke();
        }
    }

    public UnityEvent OnWordReady;

    public override void DestroyObject(bool explodeProjectile = false, bool byPlayer = true)
    {
        base.DestroyObject(explodeProjectile, byPlayer);

        active = false;

        SRF.Components.SRSingleton<TFEGP>.Instance.RemoveActiveProjectile(this);

        //accuracy
        if (byPlayer)
        {
            SRF.Components.SRSingleton<TFEGP>.Instance.totalProjectilesDestroyed++;
            switch (projectileType)
            {
                case TFE.EnemyProjectile.Bullet:
                    TFE.gamePlay.data.bullets++;
                    break;
                case TFE.EnemyProjectile.Rocket:
                    TFE.gamePlay.data.rockets++;
                    break;
                case TFE.EnemyProjectile.Mine:
                    TFE.gamePlay.data.mines++;
                    break;
                default:
                    break;
            }
        }

        StartCoroutine(DestroyProjectileCO(explodeProjectile));
    }

    IEnumerator DestroyProjectileCO(bool explodeProjectile)
    {
        TFEPropagator.Propagate<TFEGPObjectPart>(gameObject, TFEPropagator.PropagationType.Children, TFEPropagator.Events.A);

        OnDestroyed.Invoke();

        if (explodeProjectile)
        {
            SRF.Components.SRSingleton<TFEGPVfx>.Instance.SpawnExplosionAt(transform.position, 0.25f);
        }

        // The FSM gets 1.2 seconds to play its destroyed state before the object goes back to the
        // Projectiles pool.
        fsm.FsmVariables.GetFsmBool("Destroyed").Value = true;
        yield return new WaitForSeconds(1.2f);
        PoolManager.Pools["Projectiles"].Despawn(transform);
    }

    public void SetState(ProjectileState state)
    {
        // The FSM event name is the enum member name, INIT or FIRE, so the FSM's events must use
        // exactly those names.
        fsm.SendEvent(state.ToString());
    }


    public override void ZoneChanged(TFEZone.Zones zone)
    {
        base.ZoneChanged(zone);

        switch (zone)
        {
            case TFEZone.Zones.Zone1:
                fsm.FsmVariables.GetFsmInt("CurrentZone").Value = 1;
                break;

            case TFEZone.Zones.Zone2:
                SRF.Components.SRSingleton<TFEGP>.Instance.BS.aadefendPowerUp.EvaluateAADefend();

                fsm.FsmVariables.GetFsmInt("CurrentZone").Value = 2;
                break;

            case TFEZone.Zones.Zone3:
                fsm.FsmVariables.GetFsmInt("CurrentZone").Value = 3;

                if (projectileType == TFE.EnemyProjectile.Mine)
                {
                    SRF.Components.SRSingleton<TFEGP>.Instance.BS.antiradarPowerUp.EvaluateAntiradar(this, true);
                }
                break;

            default:
                break;
        }

    }

    public override void AdjustDifficulty()
    {
        TFEGPWord.Mode mode = TFEGPWord.Mode.Precise;
        int length = 0;
        int maxLength = 0;

        // Below level 7, words use Precise mode with length 1. Levels 7–10 use Range mode with
        // lengths 1 to 2, and from level 11 on it is Precise with length 2. The upper bound of
        // lengthRange stays 0 outside Range mode.
        if (TFE.gamePlay.level < 7)
        {
            length = 1;
        }
        else if (TFE.gamePlay.level < 11)
        {
            mode = TFEGPWord.Mode.Range;
            length = 1;
            maxLength = 2;
        }
        else
        {
            length = 2;
        }

        // Passing true includes inactive children, so disabled word parts get the same settings.
        var parts = GetComponentsInChildren<TFEGPWord>(true);
        for (int i = 0; i < parts.Length; i++)
        {
            parts[i].mode = mode;
            parts[i].length = length;
            parts[i].lengthRange = new Vector2Int(length, maxLength);
        }
    }
}
