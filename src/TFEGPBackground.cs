/*
 * Scrolls a background material: Update adds speed times frame time to a running total and writes
 * it to the shader's time property, SetSpeed sets or eases that speed, and SetBackground sets two
 * textures and their blend amount.
 */
using DG.Tweening;
using WelraNo.Settings;
using SRF.Components;
using UnityEngine;

/// <summary>
/// Scrolls the background shader by accumulating time, so speed changes never make it jump.
/// </summary>
public class TFEGPBackground : SRSingleton<TFEGPBackground>
{
    public float speed;
    float scrollTime = 0;

    string timeName = "_time";
    string currentBackgroundName = "_currentBackground";
    string nextBackgroundName = "_nextBackground";
    string nextBackgroundAmountName = "_nextBackgroundAmount";

    Material material;
    int timeId;

    protected override void Awake()
    {
        // Reading material gives this renderer its own material instance, so later property
        // changes affect only this background.
        material = GetComponent<MeshRenderer>().material;
        // Only the time property ID is cached, because Update writes it every frame.
        timeId = Shader.PropertyToID(timeName);
    }

    private void Update()
    {
        scrollTime += speed * Time.deltaTime;
        material.SetFloat(timeId, scrollTime);
    }

    public void SetSpeed(float multiplier, float animationDuration = 0)
    { 
        if(animationDuration == 0)
        {
            // Base scroll rate is 0.1, so multiplier 0.5 gives 0.05 units per second.
            speed = 0.1f * multiplier;
        }
        else
        {
            // The tween eases from the current speed to 0.1 times multiplier, so pausing over 0.5
            // s brings it to 0 by then.
            float currentSpeed = speed;
            DOTween.To(() => currentSpeed, x => currentSpeed = x, 0.1f * multiplier, animationDuration).OnUpdate(() => speed = currentSpeed);
        }
    }

    public void SetBackground(Texture currentBackground, Texture nextBackground, float nextBackgroundAmount)
    {
        material.SetTexture(currentBackgroundName, currentBackground);
        material.SetTexture(nextBackgroundName, nextBackground);
        material.SetFloat(nextBackgroundAmountName, nextBackgroundAmount);
    }
}
