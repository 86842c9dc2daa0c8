/*
 * Animates a 2D arrow sprite. It is turned toward a target and grown to scale. It then bobs up and
 * back along world up for as long as it exists, spawning a particle effect at the start of each
 * downward stroke. On request it shrinks to zero and destroys itself. The loop is a chain of
 * DOTween OnComplete callbacks: EffectIn leads to EffectPointIn, which leads to EffectPointOut,
 * which leads back to EffectPointIn.
 */
using DG.Tweening;
using WelraNo.Extensions;
using UnityEngine;

public class ArrowScript2D : MonoBehaviour
{

    public Color color = Color.white;
    public Vector3 offset = Vector3.zero;
    public Vector3 scale = Vector3.one;

    public GameObject particleEffectPerspectivePrefab;
    public GameObject particleEffectOrthographicsPrefab;

    public float moveInTime = 1.0f;
    public float moveOutTime = 1.0f;
    public float effectInTime = 0.3f;
    public float effectOutTime = 0.3f;
    public float move = 1.0f;

    public Ease easeMoveIn = Ease.InOutSine;
    public Ease easeMoveOut = Ease.InOutSine;
    public Ease easeEffectIn = Ease.InOutSine;
    public Ease easeEffectOut = Ease.InOutSine;

    public bool playAudio = true;
    public string audioName = "Popup";
    public float audioVolume = 1.0f;

    public bool isOrthographics = true;

    public SpriteRenderer spriteRenderer;
    public Vector3 targetPosition = Vector3.zero;

    private void Awake()
    {
        if (playAudio)
        {
            SM.PlayFX(audioName, audioVolume, "", 0f);
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Holds only the most recently spawned effect, and OnDestroy removes just that one; earlier
    /// instances are not tracked here.
    /// </summary>
    GameObject particleEffect;

    bool destroyed = false;
    bool disabled = false;

    private void OnDestroy()
    {
        destroyed = true;
        Destroy(particleEffect);
    }

    private void OnEnable()
    {
        disabled = false;
    }

    private void OnDisable()
    {
        disabled = true;
    }

    public void SetColor(Color aColor)
    {
        spriteRenderer.color = aColor;
    }

    public void LookAt(Transform target)
    {
        Vector3 dir = target.position - gameObject.transform.position;
        // Subtracting 90 degrees makes the sprite's local up axis face the target: for a target
        // straight to the right, dir is (1,0), atan2 gives 0, and the -90 rotation turns up (0,1)
        // into (1,0).
        float ang = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
        gameObject.transform.rotation = Quaternion.AngleAxis(ang, Vector3.forward);
        targetPosition = target.position;
    }

    public void LookAt(Vector3 target)
    {
        Vector3 dir = target - gameObject.transform.position;
        float ang = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
        gameObject.transform.rotation = Quaternion.AngleAxis(ang, Vector3.forward);
        targetPosition = target;
    }

    public void EffectIn()
    {
        // Tweens from whatever scale the object has now to scale; the bob loop starts only once
        // this tween completes.
        gameObject.transform.DOScale(scale, effectInTime).SetEase(easeEffectIn).OnComplete(() => { EffectPoint(); });
    }

    public void EffectOut()
    {
        // Keeps a scale-out tween from being started on an arrow that is disabled or already
        // destroyed.
        if (disabled || destroyed)
        {
            return;
        }
        // Destroying the object runs OnDestroy, which also removes the last spawned particle
        // effect.
        gameObject.transform.DOScale(Vector3.zero, effectOutTime).SetEase(easeEffectOut).OnComplete(() => { Destroy(this.gameObject); });
    }

    public void EffectPoint()
    {
        EffectPointIn();
    }

    void EffectPointIn()
    {
        Vector3 startLocalPosition = transform.localPosition;
        // Translates in world space and reads back localPosition, turning a world-up offset of
        // move into local coordinates for DOLocalMove; the position is restored before the tween.
        // E.g. move 1 under a parent scaled 2 gives a local offset of 0.5.
        transform.Translate(new Vector3(0, (move), 0), Space.World);
        Vector3 targetLocalPosition = transform.localPosition;
        transform.localPosition = startLocalPosition;
        transform.DOLocalMove(targetLocalPosition, moveInTime).SetEase(easeMoveIn).OnComplete(() => { EffectPointOut(); });
    }

    void EffectPointOut()
    {
        Vector3 startLocalPosition = transform.localPosition;
        // Same conversion with the offset negated, so the arrow returns to where EffectPointIn
        // started.
        transform.Translate(new Vector3(0, (move), 0) * -1, Space.World);
        Vector3 targetLocalPosition = transform.localPosition;
        transform.localPosition = startLocalPosition;
        // Starting the next upward stroke here keeps the loop running until the object is
        // destroyed.
        transform.DOLocalMove(targetLocalPosition, moveOutTime).SetEase(easeMoveOut).OnComplete(() => { EffectPointIn(); });
        // isOrthographics picks which prefab is used; a null prefab spawns nothing, and the effect
        // appears at the current, raised position.
        if (isOrthographics)
        {
            if (particleEffectOrthographicsPrefab != null)
            {
                particleEffect = Instantiate(particleEffectOrthographicsPrefab);
                particleEffect.ChangeLayersRecursively(gameObject.layer);
                particleEffect.transform.position = transform.position;
            }
        }
        else
        {
            if (particleEffectPerspectivePrefab != null)
            {
                particleEffect = Instantiate(particleEffectPerspectivePrefab);
                particleEffect.ChangeLayersRecursively(gameObject.layer);
                particleEffect.transform.position = transform.position;
            }
        }
    }
}
