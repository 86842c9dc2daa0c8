/*
 * Runs the AA defend power-up: Init turns the power-up level into a letter limit, a cooldown and a
 * set of target projectile types. EvaluateAADefend keeps active projectiles in zone 2 or 3 whose
 * word fits the limit and whose type is targeted, then starts a coroutine that shoots them
 * farthest first from the turret on the matching side of x = 0. Afterwards the power-up stays
 * active through a cooldown that only counts while the game is unpaused, re-arms both turrets and
 * evaluates again, so volleys chain while targets remain.
 */
using PathologicalGames;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static TFE;
using UnityEngine;

public class TFEGPBrainShipAADefend : MonoBehaviour, IPowerUp
{
    [ReadOnly] public List<EnemyProjectile> projectileTargetTypes;
    [ReadOnly] public int lettersAmount;
    public float cooldown;
    public float remainingCooldown;
    public float shootingDuration;
    public Transform leftLaserT;
    public Transform rightLaserT;

    PowerUpsItem powerUpItem;

    List<TFEGPProjectile> projectiles;

    public void Init()
    {
        SetPowerUpEffects(PowerUpTypes.AADefend);
    }


    /// <summary>
    /// Bullets are always targeted, rockets from level One and mines from level Six. A level
    /// missing from the switch keeps the previous letter limit and cooldown.
    /// </summary>
    public void SetPowerUpEffects(PowerUpTypes powerUpType)
    {
        projectileTargetTypes = new List<EnemyProjectile>();
        projectileTargetTypes.Add(EnemyProjectile.Bullet);

        powerUpItem = TFE.gamePlay.PowerUps[powerUpType];

        switch (powerUpItem.level)
        {
            case PowerUpLevel.One:
                lettersAmount = 2;
                cooldown = 14;
                projectileTargetTypes.Add(EnemyProjectile.Rocket);
                break;
            case PowerUpLevel.Two:
                lettersAmount = 3;
                cooldown = 10;
                projectileTargetTypes.Add(EnemyProjectile.Rocket);
                break;
            case PowerUpLevel.Three:
                lettersAmount = 4;
                cooldown = 10;
                projectileTargetTypes.Add(EnemyProjectile.Rocket);
                break;
            case PowerUpLevel.Four:
                lettersAmount = 5;
                cooldown = 10;
                projectileTargetTypes.Add(EnemyProjectile.Rocket);
                break;
            case PowerUpLevel.Five:
                lettersAmount = 6;
                cooldown = 10;
                projectileTargetTypes.Add(EnemyProjectile.Rocket);
                break;
            case PowerUpLevel.Six:
                lettersAmount = 7;
                cooldown = 10;
                projectileTargetTypes.Add(EnemyProjectile.Rocket);
                projectileTargetTypes.Add(EnemyProjectile.Mine);
                break;
            case PowerUpLevel.Seven:
                lettersAmount = 20;
                cooldown = 10;
                projectileTargetTypes.Add(EnemyProjectile.Rocket);
                projectileTargetTypes.Add(EnemyProjectile.Mine);
                break;
        }

        remainingCooldown = cooldown;
    }

    /// <summary>
    /// The early return on active keeps a second coroutine from starting during a volley or its
    /// cooldown.
    /// </summary>
    public void EvaluateAADefend()
    {
        if (!powerUpItem.available)
        {
            return;
        }

        if (powerUpItem.active)
        {
            return;
        }

        if (TFEGP.Instance.activeProjectiles.Count == 0)
        {
            return;
        }

        // At level Two the limit is 3, so a rocket in zone 2 with a three-letter word is kept and
        // one with four letters is skipped.
        projectiles = (from projectile in TFEGP.Instance.activeProjectiles
         where projectile.currentZone == TFEZone.Zones.Zone2 || projectile.currentZone == TFEZone.Zones.Zone3
         where projectile.wordsLength <= lettersAmount
         where projectileTargetTypes.Contains(projectile.projectileType) select projectile).ToList();

        if (projectiles.Count == 0)
        {
            return;
        }

        StartCoroutine(DestroyProjectilesCO());
    }

    IEnumerator DestroyProjectilesCO()
    {
        if (TFEDebugSettings.debug)
        {
            Debug.Log("AADEFEND USE");
        }

        TFEGP.Instance.ui.uiRight.SetAADefenseState(TFEGPUIRight.PasivePowerUpState.USE);

        //sort projectiles
        projectiles = projectiles.OrderByDescending(projectile => projectile.distanceFromBS).ToList();


        // Marking the item active before the first yield blocks re-entry from EvaluateAADefend for
        // the whole volley and cooldown.
        powerUpItem.SetActive(true);
        for (int i = 0; i < projectiles.Count; i++)
        {
            if (projectiles[i].transform.position.x > 0)
            {
                 TFEGPSpawningManager.Instance.SpawnAADefendLaser(rightLaserT, projectiles[i]);
                TFEGP.Instance.BS.SetAADefendRightState(TFEGPBrainShip.AADefendRightState.FIRE);
            }
            else
            {
                 TFEGPSpawningManager.Instance.SpawnAADefendLaser(leftLaserT, projectiles[i]);
                TFEGP.Instance.BS.SetAADefendLeftState(TFEGPBrainShip.AADefendLeftState.FIRE);
            }

            // The volley spreads evenly over shootingDuration; with 1 second and 4 targets, shots
            // are 0.25 s apart.
            yield return new WaitForSeconds(shootingDuration / projectiles.Count);
        }


        TFEGP.Instance.BS.SetAADefendLeftState(TFEGPBrainShip.AADefendLeftState.DEACTIVATE);
        TFEGP.Instance.BS.SetAADefendRightState(TFEGPBrainShip.AADefendRightState.DEACTIVATE);

        TFEGPUI.Instance.uiRight.SetAADefendTimerState(TFEGPUILeft.PowerUpState.START_TIMER, cooldown);
        remainingCooldown = cooldown;

        // Each resume subtracts one frame's deltaTime, and the WaitUntil holds the loop while the
        // game is paused, so paused time is not counted.
        while (remainingCooldown > 0)
        {
            remainingCooldown -= Time.deltaTime;
            yield return new WaitUntil(delegate () { return !TFEGP.Instance.paused; });
        }

        remainingCooldown = 0;

        if (WelraNo.Settings.Settings<ForieroSettings>.instance.debug)
        {
            Debug.Log("AADEFEND ACTIVE");
        }

        TFEGP.Instance.ui.uiRight.SetAADefenseState(TFEGPUIRight.PasivePowerUpState.ACTIVE);

        TFEGP.Instance.BS.SetAADefendLeftState(TFEGPBrainShip.AADefendLeftState.ACTIVATE);
        TFEGP.Instance.BS.SetAADefendRightState(TFEGPBrainShip.AADefendRightState.ACTIVATE);

        powerUpItem.SetActive(false);

        // Checks again at once, so targets that arrived during the cooldown are fired on without
        // waiting for another caller.
        EvaluateAADefend();
    }
}
