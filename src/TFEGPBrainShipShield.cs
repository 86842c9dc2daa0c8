/*
 * Absorbs hits on the brain ship from tagged objects whose remaining letters fit under the level's
 * limit, and refills the shields after a quiet period. SetPowerUpEffects sets the cover limit and
 * recharge time from the shield level; Init calls it and shows the shield. OnTriggerEnter takes
 * one shield point for each covered hit and shows the shield destroyed at zero. Each covered hit,
 * and each touch by a tutorial object, restarts the recharge timer, which Update advances until it
 * reaches cooldown and then resets the shields.
 */
using WelraNo.Settings;
using UnityEngine;

public class TFEGPBrainShipShield : MonoBehaviour, TFE.IPowerUp
{
    /// <summary>
    /// Most remaining letters a hitting object may have for the shield to take the hit; for
    /// example, level Three covers 4.
    /// </summary>
    [ReadOnlyAttribute] public int damageCovering;
    [ReadOnlyAttribute] public float cooldown;
    bool rechargingShield;
    float currentRechargingTime;
    private TFE.PowerUpsItem powerUpItem;

    public void Init()
    {
        SetPowerUpEffects(TFE.PowerUpTypes.Shield);
        TFEGPBrainShip.Instance.SetShieldState(TFEGPBrainShip.ShieldState.ACTIVATE);
    }

    public void SetPowerUpEffects(TFE.PowerUpTypes powerUpType)
    {
        powerUpItem = TFE.gamePlay.PowerUps[powerUpType];

        switch (powerUpItem.level)
        {
            case TFE.PowerUpLevel.One:
                damageCovering = 2;
                cooldown = 30;
                break;
            case TFE.PowerUpLevel.Two:
                damageCovering = 3;
                cooldown = 27;
                break;
            case TFE.PowerUpLevel.Three:
                damageCovering = 4;
                cooldown = 25;
                break;
            case TFE.PowerUpLevel.Four:
                damageCovering = 5;
                cooldown = 22;
                break;
            case TFE.PowerUpLevel.Five:
                damageCovering = 6;
                cooldown = 19;
                break;
            case TFE.PowerUpLevel.Six:
                damageCovering = 7;
                cooldown = 16;
                break;
            case TFE.PowerUpLevel.Seven:
                damageCovering = 20;
                cooldown = 10;
                break;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Destroyable"))
        {
            // Hits that arrive when no shields are left are ignored here.
            if (TFE.gamePlay.shields > 0)
            {
                var tfegpObject = other.GetComponent<TFEGPObject>();
                // CoveredByShield also restarts the recharge timer when it returns true.
                if (CoveredByShield(tfegpObject.GetTotalCharactersLeft()))
                {
                    TFEGPBrainShip.Instance.DoDamage(tfegpObject, TFE.gamePlay.DamagePlayerShields);
                    // The popup text angle is 135 for objects left of x 0 and 45 otherwise.
                    TFEGPSpawningManager.Instance.SpawnGPText(
                        TFE.gamePlay.shieldIconCode + " -1",
                        Color.red,
                        other.transform.position,
                        other.transform.position.x < 0 ? 135 : 45,
                        1,
                        1.5f);
                }

                // Checked after the hit, so the hit that uses the last shield shows the destroy
                // state.
                if (TFE.gamePlay.shields == 0)
                {
                    TFEGPBrainShip.Instance.SetShieldState(TFEGPBrainShip.ShieldState.DESTROY);
                }
            }
        }
        else if (other.CompareTag("TutorialObject"))
        {
            RechargeShield();
        }
    }

    /// <summary>
    /// A true result has a side effect: it restarts recharging.
    /// </summary>
    public bool CoveredByShield(int damage)
    {
        if (damage <= damageCovering)
        {
            RechargeShield();
            return true;
        }
        return false;
    }

    void RechargeShield()
    {
        currentRechargingTime = 0;
        rechargingShield = true;
        if (Settings<ForieroSettings>.instance.debug)
        {
            Debug.Log("#Shield# shield recharging restarted");
        }
    }

    private void Update()
    {
        if (rechargingShield)
        {
            currentRechargingTime += Time.deltaTime;
            // Each covered hit resets the timer to 0, so shields recharge only after cooldown
            // seconds pass with no covered hit.
            if (currentRechargingTime >= cooldown)
            {
                if (Settings<ForieroSettings>.instance.debug)
                {
                    Debug.Log("#Shield# shield RECHARGED");
                }

                // The shield returns to the active state only if it was fully spent, but
                // ResetShield runs in either case.
                if (TFE.gamePlay.shields == 0)
                {
                    TFEGPBrainShip.Instance.SetShieldState(TFEGPBrainShip.ShieldState.ACTIVATE);
                }

                TFE.gamePlay.ResetShield();
                rechargingShield = false;
            }
        }
    }
}
