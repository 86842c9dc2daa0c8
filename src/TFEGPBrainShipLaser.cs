/*
 * Fires a one-shot laser that destroys the first enemy fighter whose words are short enough, then
 * counts down a cooldown. SetPowerUpEffects does the whole selection. It sums the word lengths of
 * each active fighter and sets the character limit and cooldown from the level, or uses fixed
 * values at game level zero or below. It then picks the first ship in list order that fits the
 * limit and starts DestroyTargetedShipCO. That coroutine spends a charge, disables the ship's
 * parts, fires from the side matching the ship's x position, destroys the ship after 0.66 seconds
 * and then waits out the cooldown. While firing is true, Update keeps the beam's end on the ship.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WelraNo.Settings;
using UnityEngine;
using UnityEngine.Events;

public class TFEGPBrainShipLaser : MonoBehaviour, TFE.IPowerUp
{
    public float cooldown;
    public float remainingCooldown;
    public Animator laserAnimator;
    public Transform leftLaserT;
    public Transform rightLaserT;
    public LineRenderer laserBGLineRenderer;
    public LineRenderer laserLineRenderer;
    public ParticleSystem chargingPS;
    public ParticleSystem explosionPS;
    public UnityEvent onExplosionUE;
    private TFEGPShip targetedShip;
    private List<TFEGPShip> availableShips;
    private List<int> shipsNumberOfCharacters;
    private int numberOfCharacters;
    private bool firing;
    private TFE.PowerUpsItem _powerUpItem;

    /// <summary>
    /// Looked up from the shared power-up table on first read and cached afterwards.
    /// </summary>
    public TFE.PowerUpsItem powerUpItem
    {
        get
        {
            if (_powerUpItem != null)
            {
                return _powerUpItem;
            }

            _powerUpItem = TFE.gamePlay.PowerUps[TFE.PowerUpTypes.Laser];

            return _powerUpItem;
        }
    }

    public void SetPowerUpEffects(TFE.PowerUpTypes powerUpType)
    {
        targetedShip = null;
        // The target is reset on every call, so a failed search leaves no target.
        availableShips = TFEGP.Instance.activeShips.Where(ship => ship.shipSubType == TFE.EnemySubType.Fighter).ToList();

        if (availableShips.Count == 0)
        {
            return;
        }

        shipsNumberOfCharacters = new List<int>();

        for (int i = 0; i < availableShips.Count; i++)
        {
            var shipWords = availableShips[i].GetComponentsInChildren<TFEGPWord>();
            // Index i in this list matches index i in availableShips.
            shipsNumberOfCharacters.Add(0);

            for (int j = 0; j < shipWords.Length; j++)
            {
                // Example: a fighter carrying words of 3 and 4 letters sums to 7.
                shipsNumberOfCharacters[i] += shipWords[j].wordLength;
            }
        }

        // At game level zero or below, the limit and cooldown ignore the power-up level.
        if (TFE.gamePlay.level <= 0)
        {
            numberOfCharacters = 20;
            cooldown = 10;
        }
        else
        {
            switch (powerUpItem.level)
            {
                case TFE.PowerUpLevel.One:
                    cooldown = 15;
                    numberOfCharacters = 4;
                    break;
                case TFE.PowerUpLevel.Two:
                    cooldown = 14;
                    numberOfCharacters = 5;
                    break;
                case TFE.PowerUpLevel.Three:
                    cooldown = 13;
                    numberOfCharacters = 6;
                    break;
                case TFE.PowerUpLevel.Four:
                    cooldown = 12;
                    numberOfCharacters = 7;
                    break;
                case TFE.PowerUpLevel.Five:
                    cooldown = 11;
                    numberOfCharacters = 8;
                    break;
                case TFE.PowerUpLevel.Six:
                    cooldown = 10;
                    numberOfCharacters = 10;
                    break;
                case TFE.PowerUpLevel.Seven:
                    cooldown = 10;
                    numberOfCharacters = 14;
                    break;
            }
        }

        for (int i = 0; i < shipsNumberOfCharacters.Count; i++)
        {
            // Ships with no letters left are skipped, and the first match in list order wins
            // rather than the shortest. Example: with limit 6 and sums 0, 9, 5, 2, the ship
            // summing 5 is chosen.
            if (shipsNumberOfCharacters[i] != 0 && shipsNumberOfCharacters[i] <= numberOfCharacters)
            {
                targetedShip = availableShips[i];
                break;
            }
        }

        // When nothing fits, no charge is spent and no coroutine starts.
        if (targetedShip == null)
        {
            return;
        }

        remainingCooldown = cooldown;

        if (Settings<ForieroSettings>.instance.debug)
        {
            Debug.Log("#PowerUp# Activating laser");
        }
        StartCoroutine(DestroyTargetedShipCO());
    }

    IEnumerator DestroyTargetedShipCO()
    {
        TFEGPUI.Instance.uiLeft.SetLaserState(TFEGPUILeft.ActivePowerUpState.USE_CHARGE);
        powerUpItem.count--;
        powerUpItem.SetActive(true);

        firing = true;

        var shipObjectParts = targetedShip.GetComponentsInChildren<TFEGPObjectPart>();

        for (int i = 0; i < shipObjectParts.Length; i++)
        {
            // Parts are disabled at once, before the 0.66-second charge-up.
            shipObjectParts[i].Enable(false);
        }

        laserAnimator.SetTrigger("Shoot");

        // Ships at x 0 or more are shot from the right emitter and the rest from the left; the
        // unused emitter is deactivated.
        if (targetedShip.transform.position.x >= 0)
        {
            laserBGLineRenderer.SetPosition(0, rightLaserT.position);
            laserLineRenderer.SetPosition(0, rightLaserT.position);
            TFEGP.Instance.BS.SetLaserRightState(TFEGPBrainShip.LaserRightState.FIRE);
            TFEGP.Instance.BS.SetLaserLeftState(TFEGPBrainShip.LaserLeftState.DEACTIVATE);
            chargingPS.transform.position = rightLaserT.position;
            chargingPS.Play();
        }
        else
        {
            laserBGLineRenderer.SetPosition(0, leftLaserT.position);
            laserLineRenderer.SetPosition(0, leftLaserT.position);
            TFEGP.Instance.BS.SetLaserLeftState(TFEGPBrainShip.LaserLeftState.FIRE);
            TFEGP.Instance.BS.SetLaserRightState(TFEGPBrainShip.LaserRightState.DEACTIVATE);
            chargingPS.transform.position = leftLaserT.position;
            chargingPS.Play();
        }

        // The UI timer starts only if a charge remains after the one just spent.
        if (powerUpItem.count > 0)
        {
            TFEGPUI.Instance.uiLeft.SetLaserTimerState(TFEGPUILeft.PowerUpState.START_TIMER, cooldown);
        }

        // Charge-up delay; it is real time and is not held by the pause check.
        yield return new WaitForSeconds(0.66f);

        // The explosion is placed at the ship's position as read after DestroyObject.
        targetedShip.DestroyObject(false, true);
        explosionPS.transform.position = targetedShip.transform.position;
        explosionPS.Play();
        onExplosionUE?.Invoke();

        remainingCooldown = cooldown;
        while (remainingCooldown > 0)
        {
            remainingCooldown -= Time.deltaTime;
            // Paused time is not counted toward the cooldown.
            yield return new WaitUntil(() => !TFEGP.Instance.paused);
        }

        remainingCooldown = 0;

        if (powerUpItem.count > 0)
        {
            TFEGPUI.Instance.uiLeft.SetLaserState(TFEGPUILeft.ActivePowerUpState.ACTIVATE);
        }

        TFEGP.Instance.BS.SetLaserLeftState(TFEGPBrainShip.LaserLeftState.ACTIVATE);
        TFEGP.Instance.BS.SetLaserRightState(TFEGPBrainShip.LaserRightState.ACTIVATE);

        firing = false;
        powerUpItem.SetActive(false);
    }

    private void Update()
    {
        if (!firing)
        {
            return;
        }

        // Index 1 is the beam's end, which follows the ship; index 0 was set to the emitter when
        // firing began.
        laserBGLineRenderer.SetPosition(1, targetedShip.transform.position);
        laserLineRenderer.SetPosition(1, targetedShip.transform.position);
    }

    private void Shake()
    {
        onExplosionUE?.Invoke();
    }

    public void Init()
    {
    }
}
