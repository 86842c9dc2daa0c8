/*
 * Runs a passive power-up that applies an antiradar effect to an eligible enemy ship or mine and
 * then blocks itself for a cooldown. SetPowerUpEffects reads the power-up's level from the shared
 * power-up table and sets the letter limit, the cooldown and whether mines count; Init calls it
 * with AntiRadar. One EvaluateAntiradar overload checks a single given object. The other scans
 * active mines and fighters in Zone3 and picks the one nearest the brain ship. Both pass the
 * target to ApplyAntiradarEffectCO, which keeps the item active through the cooldown and, when the
 * cooldown ends, rescans by calling the scanning overload again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SRF;
using UnityEngine;

public class TFEGPBrainShipAntiradar : MonoBehaviour, TFE.IPowerUp
{
    /// <summary>
    /// Largest word length a target may have to be eligible, set per level; for example, level
    /// Three allows words of up to 4 letters.
    /// </summary>
    [ReadOnlyAttribute] public int lettersAmount;
    public float cooldown;
    public float remainingCooldown;
    private TFE.PowerUpsItem powerUpItem;
    /// <summary>
    /// True only from level Five up; when it is false, the single-object overload rejects mines.
    /// </summary>
    private bool targetMines;

    public void Init()
    {
        SetPowerUpEffects(TFE.PowerUpTypes.AntiRadar);
    }

    public void SetPowerUpEffects(TFE.PowerUpTypes powerUpType)
    {
        powerUpItem = TFE.gamePlay.PowerUps[powerUpType];

        // A level outside One to Seven leaves the earlier values in place.
        switch (powerUpItem.level)
        {
            case TFE.PowerUpLevel.One:
                lettersAmount = 2;
                cooldown = 14;
                targetMines = false;
                break;
            case TFE.PowerUpLevel.Two:
                lettersAmount = 3;
                cooldown = 13;
                targetMines = false;
                break;
            case TFE.PowerUpLevel.Three:
                lettersAmount = 4;
                cooldown = 12;
                targetMines = false;
                break;
            case TFE.PowerUpLevel.Four:
                lettersAmount = 5;
                cooldown = 11;
                targetMines = false;
                break;
            case TFE.PowerUpLevel.Five:
                lettersAmount = 6;
                cooldown = 10;
                targetMines = true;
                break;
            case TFE.PowerUpLevel.Six:
                lettersAmount = 7;
                cooldown = 9;
                targetMines = true;
                break;
            case TFE.PowerUpLevel.Seven:
                lettersAmount = 20;
                cooldown = 8;
                targetMines = true;
                break;
        }

        // Refilled so that the countdown starts full at the new level's cooldown.
        remainingCooldown = cooldown;
    }

    public void EvaluateAntiradar(TFEGPObject targetObject, bool isMine = false)
    {
        // powerUpItem.active turns true as soon as ApplyAntiradarEffectCO starts and stays true
        // until its cooldown ends, which blocks a second effect during that time.
        if (!powerUpItem.available) return;
        if (powerUpItem.active) return;
        if (isMine && !targetMines) return;
        // Example: with lettersAmount 4, a target whose wordsLength is 5 is skipped.
        if (targetObject.wordsLength > lettersAmount) return;
        // This is an exact type check: only objects whose runtime type is TFEGPShip itself are
        // tested for targetsPlayer, and other types pass this guard.
        if (targetObject.GetType() == typeof(TFEGPShip) && !((TFEGPShip)targetObject).targetsPlayer) return;

        StartCoroutine(ApplyAntiradarEffectCO(targetObject));
    }

    public void EvaluateAntiradar()
    {
        if (powerUpItem.active) return;

        // Candidates are mines that are not yet affected, are in Zone3 and are short enough to be
        // covered.
        var availableProjectiles = TFEGP.Instance.activeProjectiles.Where(
            projectile =>
                !projectile.affectedByAntiradar &&
                projectile.projectileType == TFE.EnemyProjectile.Mine &&
                projectile.currentZone == TFEZone.Zones.Zone3 &&
                projectile.wordsLength <= lettersAmount).ToList();

        var availableShips = TFEGP.Instance.activeShips.Where(
            ship =>
                !ship.affectedByAntiradar &&
                ship.shipSubType == TFE.EnemySubType.Fighter &&
                ship.currentZone == TFEZone.Zones.Zone3 &&
                ship.wordsLength <= lettersAmount &&
                ship.targetsPlayer).ToList();

        if (availableProjectiles.Count == 0 && availableShips.Count == 0) return;

        var bsTransform = TFEGP.Instance.BS.transform;
        TFEGPObject targetObject = null;
        // Any real distance under 10000 replaces this start value. Mines are scanned first, and a
        // ship replaces a mine only if it is strictly closer, so a tie goes to the mine.
        var targetDistance = 10000f;

        for (int i = 0; i < availableProjectiles.Count; i++)
        {
            var distance = Vector3.Distance(availableProjectiles[i].transform.position, bsTransform.position);
            if (distance < targetDistance)
            {
                targetDistance = distance;
                targetObject = availableProjectiles[i];
            }
        }

        for (int i = 0; i < availableShips.Count; i++)
        {
            var distance = Vector3.Distance(availableShips[i].transform.position, bsTransform.position);
            if (distance < targetDistance)
            {
                targetDistance = distance;
                targetObject = availableShips[i];
            }
        }

        StartCoroutine(ApplyAntiradarEffectCO(targetObject));
    }

    IEnumerator ApplyAntiradarEffectCO(TFEGPObject targetObject)
    {
        TFEGP.Instance.ui.uiRight.SetAntiRadarState(TFEGPUIRight.PasivePowerUpState.USE);
        targetObject.AntiradarEffect();
        powerUpItem.SetActive(true);
        TFEGP.Instance.BS.SetAntiRadarState(TFEGPBrainShip.AntiRadarState.FIRE);
        TFEGPUI.Instance.uiRight.SetAntiradarTimerState(TFEGPUILeft.PowerUpState.START_TIMER, cooldown);
        remainingCooldown = cooldown;
        // Each pass subtracts one frame's time and then waits until the game is not paused, so
        // paused time does not count toward the cooldown.
        while (remainingCooldown > 0)
        {
            remainingCooldown -= Time.deltaTime;
            yield return new WaitUntil(() => !TFEGP.Instance.paused);
        }

        remainingCooldown = 0;
        TFEGP.Instance.ui.uiRight.SetAntiRadarState(TFEGPUIRight.PasivePowerUpState.ACTIVE);
        TFEGP.Instance.BS.SetAntiRadarState(TFEGPBrainShip.AntiRadarState.ACTIVATE);
        powerUpItem.SetActive(false);
        // Rescans at once, so a target that arrived during the cooldown is hit without waiting for
        // another call.
        EvaluateAntiradar();
    }
}
