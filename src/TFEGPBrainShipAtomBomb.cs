/*
 * Handles a bomb power-up that shortens every eligible on-screen word and then runs a cooldown.
 * SetPowerUpEffects copies the cooldown and bomb power for the current level; StartCooldownTimer
 * calls it and starts the UI timer when charges remain. StartCooldownTimer must run before
 * Explode, because the coroutine uses the powerUpItem it sets. Explode runs SetPowerUpEffectsCO,
 * which trims or finishes words, plays the nuke feedback, counts the cooldown down while the game
 * is unpaused, clears the item's active flag, and re-enables the UI button if charges are left.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WelraNo.Settings;
using UnityEngine;

public class TFEGPBrainShipAtomBomb : MonoBehaviour, TFE.IPowerUp
{
    public float cooldown;
    public float remainingCooldown;
    private List<TFEGPWord> words;
    private int bombPower;
    private bool affectProtectedWords;
    private TFE.PowerUpsItem powerUpItem;

    public void StartCooldownTimer()
    {
        SetPowerUpEffects(TFE.PowerUpTypes.AtomBomb);

        if (powerUpItem.count > 0) //powerups amount
        {
            // The UI timer runs 3.5 seconds longer than the cooldown itself.
            TFEGPUI.Instance.uiLeft.SetAtombBombTimerState(TFEGPUILeft.PowerUpState.START_TIMER, cooldown + 3.5f);
        }
    }

    public void Init()
    {
    }

    public void SetPowerUpEffects(TFE.PowerUpTypes powerUpType)
    {
        powerUpItem = TFE.gamePlay.PowerUps[powerUpType];

        switch (powerUpItem.level)
        {
            case TFE.PowerUpLevel.One:
                cooldown = 15;
                bombPower = 1;
                affectProtectedWords = false;
                break;
            // Only level One assigns affectProtectedWords; the other levels keep its previous
            // value.
            case TFE.PowerUpLevel.Two:
                cooldown = 14;
                bombPower = 2;
                break;
            case TFE.PowerUpLevel.Three:
                cooldown = 13;
                bombPower = 3;
                break;
            case TFE.PowerUpLevel.Four:
                cooldown = 12;
                bombPower = 4;
                break;
            case TFE.PowerUpLevel.Five:
                cooldown = 11;
                bombPower = 5;
                break;
            case TFE.PowerUpLevel.Six:
                cooldown = 10;
                bombPower = 6;
                break;
            case TFE.PowerUpLevel.Seven:
                cooldown = 10;
                bombPower = 20;
                break;
        }

        remainingCooldown = cooldown;
    }

    public void Explode()
    {
        // At game level zero or below the bomb gets full power 20, which overrides the level value
        // until SetPowerUpEffects runs again.
        if (TFE.gamePlay.level <= 0)
        {
            bombPower = 20;
        }

        StartCoroutine(SetPowerUpEffectsCO());
    }

    IEnumerator SetPowerUpEffectsCO()
    {
        //get receptive words
        if (affectProtectedWords)
        {
            words = TFE.Words.words;
        }
        else
        {
            // Without the flag, only Active and Rewrite words are hit.
            words = TFE.Words.words.Where(word => word.state == TFE.WordState.Active || word.state==TFE.WordState.Rewrite).ToList();
        }

        // Inactive word objects are dropped whichever branch was taken.
        words = words.Where(word => word.gameObject.activeSelf).ToList();

        for (int i = 0; i < words.Count; i++)
        {
            if (Settings<ForieroSettings>.instance.debug)
            {
                Debug.Log("Current state: " + words[i].state);
            }

            // Example: with bombPower 3, a 3-letter word is destroyed and a 7-letter word is cut
            // to 4 letters.
            if (words[i].wordLength <= bombPower)
            {
                words[i].destroyed = true;
                words[i].state = TFE.WordState.Done;
            }
            else
            {
                words[i].SetWord(words[i].wordLength - bombPower);
            }
        }

        TFEGPVfx.Instance.AnimateNukeExplosionFeedback();
        remainingCooldown = cooldown;
        // Counts down by frame time and waits out pauses, so paused time is not counted.
        while (remainingCooldown > 0)
        {
            remainingCooldown -= Time.deltaTime;
            yield return new WaitUntil(() => !TFEGP.Instance.paused);
        }

        remainingCooldown = 0;
        powerUpItem.SetActive(false);

        // The button is re-enabled only while charges remain.
        if (powerUpItem.count > 0)
        {
            TFEGPUI.Instance.uiLeft.SetAtomBombState(TFEGPUILeft.ActivePowerUpState.ACTIVATE);
        }
    }
}
