/*
 * Animates a single-colored mesh arrow; Awake tints the material and the vertex colors. EffectIn
 * spawns an optional particle effect that matches the camera mode and eases the scale up to scale.
 * The callback given to that ease starts an endless back-and-forth along the arrow's local Z axis,
 * with EffectPointIn and EffectPointOut each starting the other. EffectOut eases the scale to zero
 * and then destroys the object, unless the arrow is already disabled or destroyed.
 */
using UnityEngine;

using WelraNo.Extensions;

public class ArrowScript : MonoBehaviour
{
    public Color color = Color.white;
    public Vector3 offset = Vector3.zero;
    public Vector3 scale = Vector3.one;
    public float moveInTime = 1.0f;
    public float moveOutTime = 1.0f;
    public float effectInTime = 0.3f;
    public float effectOutTime = 0.3f;
    public float move = 1.0f;

    public UnityExtensions.EaseType easeMoveIn = UnityExtensions.EaseType.easeInOutSine;
    public UnityExtensions.EaseType easeMoveOut = UnityExtensions.EaseType.easeInOutSine;
    public UnityExtensions.EaseType easeEffectIn = UnityExtensions.EaseType.easeOutBack;
    public UnityExtensions.EaseType easeEffectOut = UnityExtensions.EaseType.easeInBack;
    public bool playAudio = true;
    public string audioName = "Popup";
    public float audioVolume = 1.0f;

    public GameObject particleEffectPerspectivePrefab;
    public GameObject particleEffectOrthographicsPrefab;
    public bool isOrthoGraphic;
    
    private Mesh mesh;
    private Color[] colors;

    private GameObject particleEffect;
    private bool destroyed;
    private bool disabled;

    void Awake()
    {
        // The vertex colors live in one array sized to the mesh's vertex count. SetColor refills
        // that same array and reassigns it, so it needs Awake to have run first.
        mesh = GetComponent<MeshFilter>().mesh;
        colors = new Color[mesh.vertices.Length];
        GetComponent<Renderer>().material.color = color;
        colors = colors.Populate(color);
        mesh.colors = colors;

        if (playAudio) SM.PlayFX(audioName, audioVolume);
    }

    void Start()
    {
    }

    void OnDestroy()
    {
        // The particle effect is instantiated without a parent, so destroying the arrow does not
        // remove it; it is destroyed here explicitly.
        destroyed = true;
        Destroy(particleEffect);
    }

    void OnEnable()
    {
        disabled = false;
    }

    void OnDisable()
    {
        disabled = true;
    }

    public void SetColor(Color aColor)
    {
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = aColor;
        }
        mesh.colors = colors;
    }
    
#region EASE
    public void EffectIn() {
        if ( isOrthoGraphic ) {
            if ( particleEffectOrthographicsPrefab != null ) {
                particleEffect = Instantiate ( particleEffectOrthographicsPrefab );
                particleEffect.transform.position = transform.position;
                particleEffect.gameObject.layer = gameObject.layer;
                particleEffect.GetComponent<ParticleSystem> ().Play ();
            }
        }
        else {
            if ( particleEffectPerspectivePrefab != null ) {
                particleEffect = Instantiate ( particleEffectPerspectivePrefab );
                particleEffect.transform.position = transform.position;
                particleEffect.gameObject.layer = gameObject.layer;
                particleEffect.GetComponent<ParticleSystem> ().Play ();
            }
        }

        StartCoroutine ( UnityExtensions.EaseScale ( transform, effectInTime, 0, scale, UnityExtensions.GetEasingFunction ( easeEffectIn ), null, () => {
            EffectPoint ();
        }, UnityExtensions.LoopType.None, false, "EffectIn", "EffectIn" ) );
    }

    public void EffectOut() {
        // Coroutines cannot be started on an inactive object, so a disabled or destroyed arrow
        // skips the shrink entirely.
        if ( disabled || destroyed ) return;

        StartCoroutine ( UnityExtensions.EaseScale ( transform, effectOutTime, 0, Vector3.zero, UnityExtensions.GetEasingFunction ( easeEffectOut ), null, () => {
            Destroy ( gameObject );
        }, UnityExtensions.LoopType.None, false, "EffectOut", "EffectOut" ) );
    }

    public void EffectPoint()
    {
        EffectPointIn ();
    }

    void EffectPointIn () {

        // Finds the target by moving the transform move units along its own Z axis, reading the
        // resulting localPosition and restoring the start, so Unity handles rotation and parent
        // space. Example: with no rotation, an identity parent and move = 1, a start of (0,0,0)
        // gives a target of (0,0,1).
        var startLocalPosition = transform.localPosition;

        transform.Translate ( new Vector3 ( 0, 0, move ), Space.Self );
        var targetLocalPosition = transform.localPosition;

        transform.localPosition = startLocalPosition;

        StartCoroutine ( UnityExtensions.EasePosition ( transform, moveInTime, 0, targetLocalPosition, Space.Self, UnityExtensions.GetEasingFunction ( easeMoveIn ), null, () => {
            EffectPointOut ();
        }, UnityExtensions.LoopType.None, false, "EffectPoint", "EffectPoint" ) );
    }

    void EffectPointOut () {

        var startLocalPosition = transform.localPosition;

        // Steps back by the same distance, so in the example above the target returns to (0,0,0).
        // The two methods alternate with no end, each with its own time and ease.
        transform.Translate ( new Vector3 ( 0, 0, move ) * -1.0f, Space.Self );
        var targetLocalPosition = transform.localPosition;

        transform.localPosition = startLocalPosition;

        StartCoroutine ( UnityExtensions.EasePosition ( transform, moveOutTime, 0, targetLocalPosition, Space.Self, UnityExtensions.GetEasingFunction ( easeMoveOut ), null, () => {
            EffectPointIn ();
        }, UnityExtensions.LoopType.None, false, "EffectPoint", "EffectPoint" ) );
    }
#endregion

}
