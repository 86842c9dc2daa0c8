/*
 * Plays one pooled AA laser shot: Shoot stores the target and starts a coroutine that disables the
 * target's parts, anchors both beams at the origin and plays the shot effects. While firing is
 * set, Update keeps the beam ends on the moving target. After 0.33 s the target is destroyed and
 * the explosion plays; tracking then stops, and a second later the object returns to the VFX pool.
 */
using BehaviorDesigner.Runtime;
using PathologicalGames;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TFEGPBrainShipAADefendLaser : MonoBehaviour
{
    public LineRenderer laserBGLineRenderer;
    public LineRenderer laserLineRenderer;
    public ParticleSystem shootPS;
    public ParticleSystem explosionPS;
    public Animator animator;

    public UnityEvent onExplosionUE;

    TFEGPProjectile target;

    bool firing;

    public void Shoot(Transform originT, TFEGPProjectile target)
    {
        this.target = target;

        StartCoroutine(ShootCO(originT));
    }


    IEnumerator ShootCO( Transform originT)
    {
        firing = true;

        foreach (TFEGPObjectPart part in target.GetComponentsInChildren<TFEGPObjectPart>())
        {
            part.Enable(false);
        }

        laserBGLineRenderer.SetPosition(0, originT.position);
        laserLineRenderer.SetPosition(0, originT.position);

        shootPS.transform.position = originT.position;
        shootPS.Play();
        animator.SetTrigger("Shoot");

        yield return new WaitForSeconds(.33f);

        target.DestroyObject(false, true);

        explosionPS.transform.position = target.transform.position;
        explosionPS.Play();

        onExplosionUE?.Invoke();

        // Cleared right after the target is destroyed, so Update stops reading its position.
        firing = false;

        yield return new WaitForSeconds(1f);

        PoolManager.Pools["VFX"].Despawn(transform);
    }

    private void Update()
    {
        if (!firing)
        {
            return;
        }

        laserBGLineRenderer.SetPosition(1, target.transform.position);
        laserLineRenderer.SetPosition(1, target.transform.position);
    }
}
