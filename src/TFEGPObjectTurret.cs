/*
 * A part variant for turrets that never destroys itself on a word or projectile hit and raises
 * ProjectileCollides instead. GunReceivesDamage applies hits: while shieldBatteries is above zero,
 * each hit hides the word, spawns an explosion, reports a battery event and restores the word a
 * second later with one battery fewer. A hit at zero batteries disables and destroys the part. A
 * finished word behaves as in the base class.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SRF;

public class TFEGPObjectTurret : TFEGPObjectPart {
    public System.Action ProjectileCollides;

    public TFE.EnemyTurretType turretType;
    public bool isSuper;
    public int id;
    public Transform turretPositionT;
    public bool overrideLayerOrder;
    public int layerOrder;
    public bool keepInternalOrder;
    public bool overrideTurretType;
    public TFE.EnemyType turretTypeOverride;
    public bool overrideTurretScale;
    public Vector3 scaleOverride;

    public bool protectedByShieldBatteries;
    public System.Action<string> OnBatteriesUpdated;
    PlayMakerFSM _fsm;

    /// <summary>
    /// Looks up PlayMakerFSM once and caches it; it stays null if the component is absent.
    /// </summary>
    PlayMakerFSM fsm
    {
        get
        {
            if (_fsm == null)
            {
                _fsm = GetComponent<PlayMakerFSM>();
            }
            return _fsm;
        }
    }

    public int shieldBatteries;

    public override void Awake() {
        base.Awake();
    }

    public override void OnWordDone() {
        Enable(false);
        TFEGPSpawningManager.Instance.SpawnBSProjectile(parentObject, this);
    }

    public override void OnWordDestroyed() {
        ProjectileCollides?.Invoke();
    }

    public override void OnProjectileCollision() {
        ProjectileCollides?.Invoke();
    }

    /// <summary>
    /// With 2 batteries: the first hit sends BATERRY_CONSUMED_2 and leaves 1, the second sends
    /// BATERRY_CONSUMED_1 and leaves 0, and the third destroys the part. The decrement runs
    /// synchronously when the coroutine starts.
    /// </summary>
    public void GunReceivesDamage()
    {
        if (shieldBatteries == 0)
        {
            Enable(false);
            DestroyPart();
            return;
        }
        else
        {
            word.gameObject.SetActive(false);
            TFEGPVfx.Instance.SpawnExplosionAt(transform.position);

            BatteryConsumed("BATERRY_CONSUMED_" + shieldBatteries.ToString());

            StartCoroutine(RechargeShieldsCO());
        }

    }

    /// <summary>
    /// Sends the event to the FSM if one exists, then passes the same string to OnBatteriesUpdated
    /// listeners.
    /// </summary>
    void BatteryConsumed(string ev)
    {
        if (fsm != null)
        {
            fsm.SendEvent(ev);
        }

        OnBatteriesUpdated?.Invoke(ev);
    }

    IEnumerator RechargeShieldsCO()
    {
        shieldBatteries--;
        yield return new WaitForSeconds(1f);

        word.gameObject.SetActive(true);
    }
}
