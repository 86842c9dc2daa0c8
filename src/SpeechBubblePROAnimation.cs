/*
 * Editor-created asset that describes how a speech bubble animates. Four flags switch the scale
 * and color tweens on or off for showing and hiding. Each enabled tween uses its own from/to
 * value, duration and DOTween ease.
 */
using DG.Tweening;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Objects/SpeechBubblePRO/Animation")]
public class SpeechBubblePROAnimation: ScriptableObject
{
    public bool doScaleIn;
    public bool doScaleOut;
    public bool doColorIn;
    public bool doColorOut;
    /// <summary>
    /// Both scale ends default to Vector3.one, and both colors to white, so an enabled tween
    /// changes nothing until the asset is edited.
    /// </summary>
    public Vector3 scaleFrom = Vector3.one;
    public Vector3 scaleTo = Vector3.one;
    public float scaleEaseInTime = 0.3f;
    public Ease scaleInEase = Ease.InOutSine;
    public float scaleEaseOutTime = 0.3f;
    public Ease scaleOutEase = Ease.InOutSine;
    public Color colorFrom = Color.white;
    public Color colorTo = Color.white;
    public float colorEaseInTime = 0.3f;
    public Ease colorInEase = Ease.InOutSine;
    public float colorEaseOutTime = 0.3f;
    public Ease colorOutEase = Ease.InOutSine;
}
