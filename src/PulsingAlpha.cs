/*
 * Makes a sprite's color fade back and forth without end through DOTween. Start picks a random
 * starting phase, then DoLow and DoHigh each tween toward a random target over a random duration
 * and start the other on completion. The latest tween is kept in tweener so that OnDestroy can
 * kill it.
 */
using DG.Tweening;
using WelraNo.Extensions;
using System;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class PulsingAlpha : MonoBehaviour
{
    public float alphaLOWMIN;
    public float alphaLOWMAX = .1f;
    public float alphaHIGHMIN = .8f;
    public float alphaHIGHMAX = 1f;
    public float durationMIN = 1f;
    public float durationMAX = 2f;

    SpriteRenderer sr;
    Tweener tweener;

    void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
    }

    void Start()
    {
        // The int overload excludes its upper bound, so this yields 0 or 1: an even chance of
        // starting on the low or high side.
        switch (UnityEngine.Random.Range(0, 2))
        {
            case 0: sr.color = sr.color.Alfa(UnityEngine.Random.Range(alphaLOWMIN, alphaLOWMAX)); DoHigh(); break;
            case 1: sr.color = sr.color.Alfa(UnityEngine.Random.Range(alphaHIGHMIN, alphaHIGHMAX)); DoLow(); break;
        }
    }

    void OnDestroy()
    {
        // Stops the running tween so that the chain of OnComplete callbacks ends with this object.
        if (tweener != null) tweener.Kill();
    }

    void DoLow()
    {
        var duration = UnityEngine.Random.Range(durationMIN, durationMAX);
        var alpha = UnityEngine.Random.Range(alphaLOWMIN, alphaLOWMAX);

        tweener = sr.DOColor(sr.color.Alfa(alpha), duration).SetEase(Ease.InOutSine).OnComplete(() => DoHigh());
    }

    void DoHigh()
    {
        var duration = UnityEngine.Random.Range(durationMIN, durationMAX);
        var alpha = UnityEngine.Random.Range(alphaHIGHMIN, alphaHIGHMAX);

        tweener = sr.DOColor(sr.color.Alfa(alpha), duration).SetEase(Ease.InOutSine).OnComplete(() => DoLow());
    }
}
