/*
 * Runs the time stop power-up. A coroutine spends a charge, picks the cooldown, speed multiplier
 * and duration from the item level, and slows active ships, the background and the wave manager. A
 * second coroutine then counts down the effect and the cooldown, freezing while the game is
 * paused. When the effect ends, speeds return to 1; when the cooldown ends, the item is made
 * inactive again. TFEGP.timeStoped is shared state, so unpausing elsewhere restores the slowed
 * speed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using SRF.Components;
using DG.Tweening;
using WelraNo.Settings;
using SRF;
using UnityEngine.Events;

public class TFEGPBrainShipTimeStop : MonoBehaviour, TFE.IPowerUp
{
    public float cooldown;
    /// <summary>
    /// Counts down from effectDuration plus cooldown to 0; the effect lasts while the value is
    /// above cooldown.
    /// </summary>
    public float remainingCooldown;
    public float multiplier; //0.1 == *0.1 (ship moving at 0.1 the speed)
    public float effectDuration; //number of seconds between start of timestop and the start of the cooldown
    public UnityEvent OnTimeStopStart;
    public UnityEvent OnTimeStopEnd;

    TFE.PowerUpsItem _powerUpItem;
    /// <summary>
    /// Cached on first read from the gameplay power-up table.
    /// </summary>
    public TFE.PowerUpsItem powerUpItem
    {
        get
        {
            if (_powerUpItem != null)
            {
                return _powerUpItem;
            }
            else
            {
                _powerUpItem = TFE.gamePlay.PowerUps[TFE.PowerUpTypes.TimeStop];
                return _powerUpItem;
            }
        }
    }

    public void Init()
    {
    }

    public void SetPowerUpEffects(TFE.PowerUpTypes powerUpType)
    {
        StartCoroutine(SetPowerUpEffectsCO(powerUpType));
    }

    IEnumerator SetPowerUpEffectsCO(TFE.PowerUpTypes powerUpType)
    {
        // The charge is spent before the delay, so the count is already lower while the coroutine
        // waits.
        powerUpItem.count--;
        // Levels at or below 0 wait half a second before the effect starts.
        yield return new WaitForSeconds(TFE.gamePlay.level <= 0 ? 0.5f : 0.0f);
        // A level outside One to Seven leaves the values from the previous use or the inspector.
        switch (powerUpItem.level)
        {
            case TFE.PowerUpLevel.One:
                cooldown = 15;
                multiplier = 0.7f;
                effectDuration = 4;
                break;
            case TFE.PowerUpLevel.Two:
                cooldown = 14;
                multiplier = 0.65f;
                effectDuration = 5;
                break;
            case TFE.PowerUpLevel.Three:
                cooldown = 13;
                multiplier = 0.6f;
                effectDuration = 6;
                break;
            case TFE.PowerUpLevel.Four:
                cooldown = 12;
                multiplier = 0.55f;
                effectDuration = 7;
                break;
            case TFE.PowerUpLevel.Five:
                cooldown = 11;
                multiplier = 0.5f;
                effectDuration = 8;
                break;
            case TFE.PowerUpLevel.Six:
                cooldown = 10;
                multiplier = 0.45f;
                effectDuration = 9;
                break;
            case TFE.PowerUpLevel.Seven:
                cooldown = 10;
                multiplier = 0.35f;
                effectDuration = 10;
                break;
        }
        // Levels at or below 0 override the table: a 10 second cooldown, a 10 second effect and
        // ships at 0.1 speed.
        if (TFE.gamePlay.level <= 0)
        {
            cooldown = 10;
            multiplier = 0.1f;
            effectDuration = 10;
        }

        // Marking the item active stops TFEGP input from firing it again until DeactivateCO clears
        // it.
        powerUpItem.SetActive(true);

        for (int i = 0; i < TFEGP.Instance.activeShips.Count; i++)
        {
            TFEGP.Instance.activeShips[i].SetSpeed(multiplier, true, 0.5f);
        }
        TFEGPBackground.Instance.SetSpeed(multiplier, animationDuration: 0.5f);
        TFEGP.Instance.timeStoped = true;

        TFEGP.Instance.BS.SetCoreState(TFEGPBrainShip.CoreState.ACTIVATE);
        // The wave manager may be absent, so it is checked before its timeMultiplier is set.
        if (TFEGPWaveManager.Instance != null)
        {
            TFEGPWaveManager.Instance.timeMultiplier = multiplier;
        }
        OnTimeStopStart?.Invoke();
        StartCoroutine(DeactivateCO());
    }

    IEnumerator DeactivateCO()
    {
        if (powerUpItem.count > 0)
        {
            // The UI timer shows the full effect plus cooldown, for example 19 seconds at level
            // One, and appears only when another charge remains.
            TFEGPUI.Instance.uiLeft.SetTimeStopTimerState(TFEGPUILeft.PowerUpState.START_TIMER, effectDuration + cooldown);
        }
        TFEGPBrainShip.Instance.OnTimeStopOn?.Invoke();
        TFEGPVfx.Instance.AnimateTimeStopFeedback(true);

        remainingCooldown = cooldown + effectDuration;
        // Each resumed frame removes Time.deltaTime, and the WaitUntil holds the countdown while
        // the game is paused. At level One the effect phase runs from 19 down to 15, which takes
        // about 4 seconds of unpaused play.
        while (remainingCooldown > cooldown)
        {
            remainingCooldown -= Time.deltaTime;
            yield return new WaitUntil(() => !TFEGP.Instance.paused);
        }
        OnTimeStopEnd?.Invoke();
        TFEGPBrainShip.Instance.OnTimeStopOff?.Invoke();
        for (int i = 0; i < TFEGP.Instance.activeShips.Count; i++)
        {
            TFEGP.Instance.activeShips[i].SetSpeed(1, true, 0.5f);
        }
        TFEGPBackground.Instance.SetSpeed(1, animationDuration: 0.5f);
        TFEGP.Instance.timeStoped = false;

        TFEGPVfx.Instance.AnimateTimeStopFeedback(false);
        TFEGP.Instance.BS.SetCoreState(TFEGPBrainShip.CoreState.DEACTIVATE);
        if (TFEGPWaveManager.Instance != null)
        {
            TFEGPWaveManager.Instance.timeMultiplier = 1;
        }
        // The cooldown phase counts the rest down to 0, again frozen during pause, and then the
        // overshoot below 0 is clamped.
        while (remainingCooldown > 0)
        {
            remainingCooldown -= Time.deltaTime;
            yield return new WaitUntil(() => !TFEGP.Instance.paused);
        }
        remainingCooldown = 0;

        // Only from this point can the power-up be fired again.
        powerUpItem.SetActive(false);
        if (powerUpItem.count > 0)
        {
            TFEGPUI.Instance.uiLeft.SetTimeStopState(TFEGPUILeft.ActivePowerUpState.ACTIVATE);
        }
    }
}
