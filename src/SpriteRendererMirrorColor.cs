/*
 * Each frame copies the color of the assigned SpriteRenderer onto this object's own
 * SpriteRenderer, keeping both tinted alike.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteRendererMirrorColor : MonoBehaviour {
    public SpriteRenderer mirroredSpriteRenderer;
    
    private SpriteRenderer spriteRenderer;

    private void Start() {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void Update() {
        // Unity's object-to-bool check skips copying while no mirror is assigned or it was
        // destroyed.
        if (mirroredSpriteRenderer) {
            spriteRenderer.color = mirroredSpriteRenderer.color;
        }
    }
}
