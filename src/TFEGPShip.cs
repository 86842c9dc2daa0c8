using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime;
using DG.Tweening;
using PathologicalGames;
using SRF.Components;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// An enemy ship: a TFEGPObject that flies on a NavMeshAgent steered by its behaviour tree, carries
/// turrets and an optional shield, and goes back to the "Ships" pool 1.2 seconds after it is
/// destroyed.
/// </summary>
public class TFEGPShip : TFEGPObject
{
    [ReadOnly] public TFE.EnemyType shipType;
    [ReadOnly] public TFE.EnemySubType shipSubType;

    public NavMeshAgent navMeshAgent;
    [ReadOnly] public BehaviorTree behaviorTree;
    [ReadOnly] public ExternalBehaviorTree ebt;

    public List<TFEGPObjectTurret> turrets;
    [ReadOnly] public TFEGPObjectPart shieldPart;
    [ReadOnly] public bool isShieldOn;

    [ReadOnly] public bool spawnCrystal;
    [ReadOnly] public bool isFormationLeader;
    [ReadOnly] public int formationId;
    [ReadOnly] public bool targetsPlayer;
    [ReadOnly] public bool isTarget;
    [ReadOnly] public bool destroyedByPlayer;

    /// <summary>
    /// Raised when the ship goes back to the pool; handlers stay on the pooled ship until they
    /// remove themselves.
    /// </summary>
    public System.Action<TFEGPShip> OnShipDespawned;
    /// <summary>
    /// Raised on every DestroyObject, by the player or not; destroyedByPlayer tells which.
    /// </summary>
    public System.Action<TFEGPShip> OnShipDestroyed;

    /// <summary>
    /// Speed without pause or time-stop scaling; the multiplier overload scales from it, so
    /// repeated calls do not compound.
    /// </summary>
    float speed;

    public override void OnEnable()
    {
        base.OnEnable();
        active = true;
        destroyedByPlayer = false;
        OnShipDestroyed = null;
    }

    /// <summary>
    /// Moves the ship along z from the spawning point to the point where its movement starts. The
    /// agent is off meanwhile, so the tween alone moves the ship, and steers it from there on.
    /// </summary>
    public void EnterScreen(float zMovementStartingPoint, float enteringScreenTime)
    {
        navMeshAgent.enabled = false;
        transform.DOMove(new Vector3(transform.position.x, transform.position.y, zMovementStartingPoint), enteringScreenTime)
            .OnComplete(() => navMeshAgent.enabled = true);
    }

    /// <summary>
    /// Starts a ship launched from another ship: it seeks the player and counts as active from now
    /// on.
    /// </summary>
    public void ActivateMovement()
    {
        navMeshAgent.enabled = true;
        TFEGPSpawningManager.Instance.ActivateMovement(this, TFE.EnemyMovement.Seek);

        if (!SRSingleton<TFEGP>.Instance.activeShips.Contains(this))
        {
            SRSingleton<TFEGP>.Instance.activeShips.Add(this);
        }
    }

    public void SetSpeed(float speed, float multiplier)
    {
        this.speed = speed;
        SetSpeed(multiplier);
    }

    /// <summary>
    /// Multiplier 0 stops the ship and 1 gives back its full speed; animate eases there over
    /// animationDuration.
    /// </summary>
    public void SetSpeed(float multiplier, bool animate = false, float animationDuration = 1)
    {
        if (!animate)
        {
            ApplySpeed(speed * multiplier);
        }
        else
        {
            float currentSpeed = navMeshAgent.speed;
            DOTween.To(() => currentSpeed, x => currentSpeed = x, speed * multiplier, animationDuration).OnUpdate(() => ApplySpeed(currentSpeed));
        }
    }

    /// <summary>
    /// The behaviour tree's movement tasks read "Speed", and the agent moves at its own speed.
    /// </summary>
    void ApplySpeed(float value)
    {
        navMeshAgent.speed = value;
        if (behaviorTree != null)
        {
            behaviorTree.SetVariableValue("Speed", value);
        }
    }

    /// <summary>
    /// While the ship is alive, puts its agent back on the nearest NavMesh point whenever it has
    /// left the mesh, so the behaviour tree can keep steering it.
    /// </summary>
    public IEnumerator NavMeshValidatorCO()
    {
        while (active)
        {
            yield return new WaitForSeconds(1);

            if (active && navMeshAgent.enabled && !navMeshAgent.isOnNavMesh && NavMesh.SamplePosition(transform.position, out NavMeshHit closestHit, 100f, -1))
            {
                navMeshAgent.Warp(closestHit.position);
            }
        }
    }

    public void ShootProjectile(TFE.Universe universe, TFE.EnemyProjectile projectileType, TFEGPProjectile.FiringAnimationData firingAnimationData, string projectileID = null, int orderInLayer = -10, Transform startingPositionT = null)
    {
        TFEGPSpawningManager.Instance.SpawnProjectile(universe, projectileType, firingAnimationData, projectileID, orderInLayer, startingPositionT);
    }

    public void SetTargetMark()
    {
        TFEGPSpawningManager.Instance.SpawnTargetMark(this);
    }

    public void TurnOnShield()
    {
        ShieldInteract(true);
    }

    /// <summary>
    /// While the shield is on, every word but the shield part's own is Protected; turning it off
    /// makes them Active again. Parts get this through EventB (1 on, 0 off).
    /// </summary>
    public void ShieldInteract(bool on)
    {
        isShieldOn = on;
        shieldPart = GetComponentsInChildren<TFEGPObjectPart>(true).FirstOrDefault(part => part.isShield);
        TFEPropagator.Propagate<TFEGPObjectPart>(gameObject, TFEPropagator.PropagationType.Children, TFEPropagator.Events.B, on ? 1 : 0);
    }

    /// <summary>
    /// Fighters that reach Zone3 are offered to the antiradar power-up.
    /// </summary>
    public override void ZoneChanged(TFEZone.Zones zone)
    {
        base.ZoneChanged(zone);

        if (zone == TFEZone.Zones.Zone3 && shipSubType == TFE.EnemySubType.Fighter)
        {
            SRSingleton<TFEGP>.Instance.BS.antiradarPowerUp.EvaluateAntiradar(this);
        }
    }

    /// <summary>
    /// Runs once per life. Kills by the player count for the mission stats and drop the crystal;
    /// every kill leaves the active lists and raises OnShipDestroyed.
    /// </summary>
    public override void DestroyObject(bool explodeShip = false, bool byPlayer = true)
    {
        if (!active)
        {
            return;
        }

        base.DestroyObject(explodeShip, byPlayer);

        active = false;
        destroyedByPlayer = byPlayer;

        if (behaviorTree != null)
        {
            behaviorTree.DisableBehavior();
        }

        if (byPlayer)
        {
            SRSingleton<TFEGP>.Instance.totalShipsDestroyed++;
            TFE.gamePlay.data.ships++;

            if (spawnCrystal)
            {
                TFEGPSpawningManager.Instance.SpawnCrystal(transform.position, false);
                spawnCrystal = false;
            }
        }

        SRSingleton<TFEGP>.Instance.activeShips.Remove(this);
        SRSingleton<TFEGP>.Instance.timeRestrainedShips.Remove(this);

        OnShipDestroyed?.Invoke(this);

        StartCoroutine(DestroyShipCO(explodeShip));
    }

    IEnumerator DestroyShipCO(bool explodeShip)
    {
        TFEPropagator.Propagate<TFEGPObjectPart>(gameObject, TFEPropagator.PropagationType.Children, TFEPropagator.Events.A);

        OnDestroyed.Invoke();

        if (explodeShip)
        {
            TFEGPVfx.Instance.SpawnExplosionAt(transform.position, 0.25f);
        }

        yield return new WaitForSeconds(1.2f);

        // The turret guns came from their own pool, so they go back there before the ship does.
        foreach (var weapon in GetComponentsInChildren<TFEGPWeapon>(true))
        {
            PoolManager.Pools["Turrets"].Despawn(weapon.transform);
        }

        OnShipDespawned?.Invoke(this);
        PoolManager.Pools["Ships"].Despawn(transform);
    }
}
