/*
 * A destroyable piece of a TFEGPObject, driven by its TFEGPWord. A finished word disables the part
 * and spawns a projectile from it; a destroyed word disables and destroys the part. DestroyPart
 * spawns an explosion chosen by the parent's exact type. One frame later it notifies the owning
 * layer, marks the part destroyed and raises the parent's and its own events. Propagated EventA
 * and EventB calls set the part's state and word protection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using SRF;
using SRF.Components;
using UnityEngine.Events;

public class TFEGPObjectPart : MonoBehaviour, TFEPropagator.ITFEPropagator<TFEGPObjectPart> {
    public TFEGPObject parentObject;
    public Vector2 partPosition;
    public Vector2 wordPosition;
    [HideInInspector]
    public float wordDirectionAngle;
    [HideInInspector]
    public TFEGPWord.LineStartingPointAlignment alignment;
    public int layer;
    public bool isShield;

    public bool isFinalLayer;

    public UnityEvent OnDestroyedUE;
    /// <summary>
    /// Set by Layer.Initialize to the layer's PartDestroyed; assignment replaces any earlier
    /// handler.
    /// </summary>
    public System.Action<TFEGPObjectPart> OnDestroyed;

    [ReadOnlyAttribute]
    public bool active;
    public bool destroyed;

    public TFEGPWord word;

    //Vfx
    public TFESpineAnimation spineAnimation;
    public TFE.EnemyState partState;

    /// <summary>
    /// Hooks the word's callbacks here, so word must be assigned before Awake runs.
    /// </summary>
    public virtual void Awake() {
        word.OnDone = OnWordDone;
        word.OnDestroyed = OnWordDestroyed;
    }

    public virtual void OnWordDone() {
        Enable(false);
        TFEGPSpawningManager.Instance.SpawnBSProjectile(parentObject, this);
    }

    public virtual void OnWordDestroyed() {
        Enable(false);
        DestroyPart();
    }

    public virtual void OnProjectileCollision() {
        DestroyPart();
    }


    /// <summary>
    /// Resets destroyed and looks up the parent on every enable, so a re-enabled part starts fresh.
    /// </summary>
    void OnEnable() {
        destroyed = false;
        parentObject = GetComponentInParent<TFEGPObject>();
    }

    /// <summary>
    /// Starts a new check coroutine on every call, including when disabling.
    /// </summary>
    public void Enable(bool enable) {
        active = enable;
        word.gameObject.SetActive(enable);
        StartCoroutine(WordStateValidatorCO());
    }

    /// <summary>
    /// One second later, re-shows the word if the part is still active but its word is hidden.
    /// </summary>
    IEnumerator WordStateValidatorCO() {

        yield return new WaitForSeconds(1);
        if (active && !word.gameObject.activeSelf) {
            if (TFEDebugSettings.debug) {
                Debug.Log("BUG CATCHED: part active but word inactive, activating...");
            }
            word.gameObject.SetActive(true);
        }
    }

    void Update() {
        // Fixes the word's world rotation at (90, 0, 0) every frame, whatever the parent's
        // rotation.
        word.transform.eulerAngles = new Vector3(90, 0, 0);
    }

    public void DestroyPart() {
        // An inactive part cannot start the coroutine below, so the call is ignored.
        if (!gameObject.activeSelf) {
            return;
        }

        if (WelraNo.Settings.Settings<ForieroSettings>.instance.debug) {
            Debug.Log(name);
        }

        // Matches by exact type, so subclasses of these three types take the default explosion;
        // the velocity branches pass a third of the parent's velocity.
        if (parentObject.GetType() == typeof(TFEGPProjectile)) {
            TFEGPProjectile projectile = (TFEGPProjectile)parentObject;
            TFEGPVfx.Instance.SpawnExplosionAt(word.partPositionT.position, projectile.previousPosition, transform.position);
        } else if (parentObject.GetType() == typeof(TFEGPShip)) {
            TFEGPShip ship = (TFEGPShip)parentObject;
            TFEGPVfx.Instance.SpawnExplosionAt(word.partPositionT.position, ship.navMeshAgent.velocity / 3f);
        } else if (parentObject.GetType() == typeof(TFEGPAsteroid)) {
            TFEGPAsteroid asteroid = (TFEGPAsteroid)parentObject;
            TFEGPVfx.Instance.SpawnExplosionAt(transform.position, asteroid.rb.velocity / 3f);
        } else {
            TFEGPVfx.Instance.SpawnExplosionAt(transform.position);
        }

        StartCoroutine(DestroyPartCO());
    }

    /// <summary>
    /// Runs one frame after DestroyPart; OnDestroyed fires before destroyed is set, which lets
    /// PlayAnimation still accept the Destroy animation.
    /// </summary>
    IEnumerator DestroyPartCO() {
        yield return null;
        partState = TFE.EnemyState.Destroyed;

        OnDestroyed?.Invoke(this);
        destroyed = true;
        parentObject._OnPartDestroyed?.Invoke();
        OnDestroyedUE.Invoke();
        yield break;
    }

    /// <summary>
    /// Does nothing without a spine animation or once the part is destroyed.
    /// </summary>
    public void PlayAnimation(TFESpineAnimation.AnimationState animation) {
        if (spineAnimation == null) {
            return;
        }

        if (destroyed) {
            return;
        }

        spineAnimation.PlayAnimation(animation, TFESpineAnimation.SpineCommand.Set);
    }

    public void EventA() {
        word.gameObject.SetActive(false);
    }

    /// <summary>
    /// Casts the int back to TFE.EnemyState; TFEGPObject propagates TFE.EnemyState.Active this way.
    /// </summary>
    public void EventA(int arg) {
        partState = (TFE.EnemyState)arg;
    }

    public void EventB() {
    }

    /// <summary>
    /// Parts under a TFEGPProjectile ignore it. A shield part is re-enabled on argument 1; any
    /// other active part gets a Protected word on 1 and an Active word otherwise.
    /// </summary>
    public void EventB(int arg) {
        if (GetComponentInParent<TFEGPProjectile>() != null) {
            return;
        }

        if (isShield) {
            if (arg == 1) {
                Enable(true);
            }
        } else if (active) {
            if (arg == 1) {
                word.state = TFE.WordState.Protected;
            } else {
                word.state = TFE.WordState.Active;
            }
        }
    }
}
