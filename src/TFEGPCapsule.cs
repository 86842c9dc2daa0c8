/*
 * Drives a pickup capsule. Init picks a type the player can still use, moves the capsule along
 * negative z and tells its state machine which look to show. A player pickup adds energy and
 * applies the reward. Any destruction removes the capsule from TFEGP.activeCapsules and returns it
 * to the Collectables pool after a delay. lastSpeed holds the base velocity, so the pause and time
 * stop multipliers in SetSpeed never compound.
 */
using WelraNo.Settings;
using SRF.Components;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using DG.Tweening;
using UnityEngine;

public class TFEGPCapsule : TFEGPObject
{
    public enum CapsuleType { UNDEFINED, HULL, SHIELD, WEAPONS }

    Rigidbody rb;
    public float speedClosed;
    public float speedOpened;
    /// <summary>
    /// Base z velocity, negative, set only by Init and OpenCapsule. SetSpeed multiplies this rather
    /// than the current velocity, so pausing to 0 and resuming at 0.7 gives 0.7 of the base.
    /// </summary>
    float lastSpeed;
    public CapsuleType capsuleType;

    /// <summary>
    /// Reused across pooled uses and cleared on each Init.
    /// </summary>
    List<CapsuleType> possibleCapsuleTypes;

    public void Init()
    {
        active = true;

        if (rb == null)
        {
            rb = GetComponent<Rigidbody>();
        }
        rb.velocity = new Vector3(0, 0, -speedClosed);
        lastSpeed = rb.velocity.z;

        if (possibleCapsuleTypes == null) possibleCapsuleTypes = new List<CapsuleType>();
        possibleCapsuleTypes.Clear();

        // WEAPONS is offered only while the three power-ups hold fewer than 9 charges in total;
        // with each item capped at 3 by ConsumeCapsule, all three full makes 9.
        if ((TFE.gamePlay.PowerUps[TFE.PowerUpTypes.AtomBomb].count + TFE.gamePlay.PowerUps[TFE.PowerUpTypes.Laser].count + TFE.gamePlay.PowerUps[TFE.PowerUpTypes.TimeStop].count) < 9)
        {
            possibleCapsuleTypes.Add(CapsuleType.WEAPONS);
        }

        if (TFE.gamePlay.shields < 6)
        {
            possibleCapsuleTypes.Add(CapsuleType.SHIELD);
        }

        if (TFE.gamePlay.lives < TFE.gamePlay.maxLives)
        {
            possibleCapsuleTypes.Add(CapsuleType.HULL);
        }

        // With nothing useful to give, the capsule still shows the hull look but stays UNDEFINED,
        // which doubles the score on pickup and gives no reward in ConsumeCapsule.
        if (possibleCapsuleTypes.Count == 0)
        {
            capsuleType = CapsuleType.UNDEFINED;
            fsm.SendEvent(CapsuleType.HULL.ToString());
        }
        else
        {
            // Each candidate has an equal chance; the int Range excludes Count.
            capsuleType = possibleCapsuleTypes[UnityEngine.Random.Range(0, possibleCapsuleTypes.Count)];
            fsm.SendEvent(capsuleType.ToString());
        }
    }

    /// <summary>
    /// Forces the given type and skips the needs check.
    /// </summary>
    public void Init(CapsuleType cType)
    {
        active = true;

        if (rb == null)
        {
            rb = GetComponent<Rigidbody>();
        }
        rb.velocity = new Vector3(0, 0, -speedClosed);
        lastSpeed = rb.velocity.z;
        capsuleType = cType;
        fsm.SendEvent(capsuleType.ToString());
    }

    public override void DestroyObject(bool explodeProjectile = false, bool byPlayer = true)
    {
        initializeLayersManually = false;
        layersInitialized = false;
        inArea1 = false;
        if (byPlayer)
        {
            // For example, a score of 50 gives 50 energy, or 100 for an UNDEFINED capsule.
            TFE.gamePlay.data.energy += capsuleType == CapsuleType.UNDEFINED ? score * 2 : score;
            TFEGPSpawningManager.Instance.SpawnGPText(TFE.gamePlay.scoreIconCode + " +" + (capsuleType == CapsuleType.UNDEFINED ? score * 2 : score).ToString(), Color.white, transform.position, directionAngle: 45, strength: 1);
            ConsumeCapsule();
        }
        // Removal happens on any destruction, so PauseGame stops rescaling this capsule.
        TFEGP.Instance.activeCapsules.Remove(this);
        StartCoroutine(DestroyCapsuleCO(explodeProjectile));
    }

    IEnumerator DestroyCapsuleCO(bool explodeProjectile)
    {
        if (explodeProjectile) TFEGPVfx.Instance.SpawnExplosionAt(transform.position, 0.25f);
        yield return new WaitForSeconds(1.2f);
        PoolManager.Pools["Collectables"].Despawn(transform);
        // Unlike the asteroid, active is cleared only after the despawn.
        active = false;
    }

    public void OpenCapsule()
    {
        rb.velocity = new Vector3(0, 0, -speedOpened);
        lastSpeed = rb.velocity.z;
    }

    void ConsumeCapsule()
    {
        switch (capsuleType)
        {
            case CapsuleType.HULL:
                TFE.gamePlay.HealPlayerShip(5);
                break;

            case CapsuleType.SHIELD:
                TFE.gamePlay.HealPlayerShield(2, null);
                break;

            case CapsuleType.WEAPONS:
                // x picks one of three roughly equal bands, but a full item falls through. For
                // example, x 0.2 with 3 atom bombs gives a laser if lasers are under 3, else a
                // time stop if those are under 3, else nothing.
                float x = UnityEngine.Random.value;

                if (x <= 0.33f && TFE.gamePlay.PowerUps[TFE.PowerUpTypes.AtomBomb].count < 3)
                {
                    TFE.gamePlay.PowerUps[TFE.PowerUpTypes.AtomBomb].count++;
                    TFEGPUI.Instance.uiLeft.SetAtomBombState(TFEGPUILeft.ActivePowerUpState.NEW_CHARGE);
                    TFEGPSpawningManager.Instance.SpawnGPText(TFE.gamePlay.atomBombIconCode + " +1", Color.green, transform.position, directionAngle: 135, strength: 1.5f);
                }
                else if (x <= 0.66f && TFE.gamePlay.PowerUps[TFE.PowerUpTypes.Laser].count < 3)
                {
                    TFE.gamePlay.PowerUps[TFE.PowerUpTypes.Laser].count++;
                    TFEGPUI.Instance.uiLeft.SetLaserState(TFEGPUILeft.ActivePowerUpState.NEW_CHARGE);
                    TFEGPSpawningManager.Instance.SpawnGPText(TFE.gamePlay.laserIconCode + " +1", Color.green, transform.position, directionAngle: 135, strength: 1.5f);
                }
                else if (TFE.gamePlay.PowerUps[TFE.PowerUpTypes.TimeStop].count < 3)
                {
                    TFE.gamePlay.PowerUps[TFE.PowerUpTypes.TimeStop].count++;
                    TFEGPUI.Instance.uiLeft.SetTimeStopState(TFEGPUILeft.ActivePowerUpState.NEW_CHARGE);
                    TFEGPSpawningManager.Instance.SpawnGPText(TFE.gamePlay.timeStopIconCode + " +1", Color.green, transform.position, directionAngle: 135, strength: 1.5f);
                }
                break;
        }
    }

    internal void SetSpeed(float multiplier, bool animate = false, float animationDuration = 1)
    {
        // Without animation, the velocity jumps to lastSpeed times multiplier. With animation, the
        // z velocity is tweened from its current value to that target, for example from 0 to -2.8
        // with lastSpeed -4 and multiplier 0.7.
        if(!animate)
        {
            rb.velocity = new Vector3(0, 0, lastSpeed * multiplier);
        }
        else
        {
            float currentSpeed = rb.velocity.z;
            DOTween.To(() => currentSpeed, x => currentSpeed = x, lastSpeed * multiplier, animationDuration).OnUpdate(() => rb.velocity = new Vector3(0, 0, currentSpeed));
        }
    }
}
