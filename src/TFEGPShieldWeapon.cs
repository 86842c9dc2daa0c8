/*
 * A weapon that shields its ship with a number of batteries. Activate refills activeBatteries and
 * turns the shield on through the ship. Each ProjectileCollides hides the turret word and drops
 * the shield. While batteries remain, it discharges and restores both after rechargeTime; at zero
 * it sends DESTROYED and destroys the turret part.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SRF;

public class TFEGPShieldWeapon : TFEGPWeapon {
    [Range(0, 4)]
    public int batteries;
    private PlayMakerFSM fsm;
    public List<PlayMakerFSM> bateriesFSMs;
    public int activeBatteries;
    public float rechargeTime;

    /// <summary>
    /// Marks the turret as a shield so its EventB(1) re-enables it.
    /// </summary>
    public override void Initialize() {
        base.Initialize();
        objectTurret.isShield = true;
        fsm = GetComponent<PlayMakerFSM>();
        Debug.Log("Shield initialized");
    }

    public override void Activate() {
        activeBatteries = batteries;
        ship.ShieldInteract(true);
    }

    public override void ProjectileCollides() {
        objectTurret.word.gameObject.SetActive(false);
        ship.ShieldInteract(false);

        if (activeBatteries > 0) {
            TFEGPVfx.Instance.SpawnExplosionAt(transform.position);
            fsm.SendEvent("DISCHARGED");
            StartCoroutine(RechargeShieldsCO());
        } else {
            fsm.SendEvent("DESTROYED");
            objectTurret.Enable(false);
            objectTurret.DestroyPart();
        }
    }

    /// <summary>
    /// Decrements first and captures the index: 2 batteries give index 1 on the first hit and 0 on
    /// the second. bateriesFSMs needs at least as many entries as batteries.
    /// </summary>
    IEnumerator RechargeShieldsCO() {
        activeBatteries--;
        int battery = activeBatteries;
        yield return new WaitForSeconds(rechargeTime);

        objectTurret.word.gameObject.SetActive(true);
        ship.ShieldInteract(true);

        bateriesFSMs[battery].SendEvent("RECHARGE");

        yield return new WaitForSeconds(1f);

        bateriesFSMs[battery].SendEvent("DESTROYED");
    }
}
