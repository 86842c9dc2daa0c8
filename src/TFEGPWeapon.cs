/*
 * Connects a weapon to the turret above it in the hierarchy. Initialize routes the turret's
 * projectile hits, battery events and destruction to this component, and subclasses can override
 * Activate, ProjectileCollides and OnDestroyed.
 */
using UnityEngine;
using WelraNo;
using UnityEngine.Events;

public class TFEGPWeapon : MonoBehaviour, TFEPropagator.ITFEPropagator<TFEGPWeapon> {

    [ReadOnly] public TFEGPObjectTurret objectTurret;
    [ReadOnly] public TFEGPShip ship;

    public TFESpineSkeleton skeleton;
    public UnityEvent OnActivateUE;
    public UnityEvent OnDestroyedUE;

    public PlayMakerFSM shildFSM;

    /// <summary>
    /// Expects a TFEGPObjectTurret on this object or a parent. If shield batteries are already
    /// present, the shield FSM is switched on at once.
    /// </summary>
    public virtual void Initialize() {

        objectTurret = GetComponentInParent<TFEGPObjectTurret>();
        ship = GetComponentInParent<TFEGPShip>();

        objectTurret.ProjectileCollides = ProjectileCollides;

        objectTurret.OnBatteriesUpdated = BatteriesUpdated;
        objectTurret.OnDestroyedUE.AddListener(OnDestroyed);

        if (objectTurret.shieldBatteries > 0 && shildFSM != null) {
            BatteriesUpdated("TURN_ON");
        }
    }

    public virtual void Activate() {

    }

    public virtual void ProjectileCollides() {
        objectTurret.GunReceivesDamage();
    }

    public void BatteriesUpdated(string ev) {
        if (shildFSM != null) {
            shildFSM.SendEvent(ev);
        }
    }

    public virtual void OnDestroyed() {
        OnDestroyedUE.Invoke();
        // Unsubscribes so a later destruction event from the same turret isn't handled again.
        objectTurret.OnDestroyedUE.RemoveListener(OnDestroyed);
    }

    public void EventA() {
        Activate();
    }

    public void EventA(int arg) {
    }

    public void EventB() {
    }

    public void EventB(int arg) {
    }
}
