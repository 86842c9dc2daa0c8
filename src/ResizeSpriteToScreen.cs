/*
 * Scales the sprite once at Start, in edit mode too, stretching each axis on its own so it covers
 * the main orthographic camera's view.
 */
using UnityEngine;

[ExecuteInEditMode]

public class ResizeSpriteToScreen : MonoBehaviour
{
    void Start()
    {
        Resize();
    }   

    void Update()
    {
    }

    private void Resize()
    {
        SpriteRenderer sr = GetComponent<SpriteRenderer>();

        if (sr == null)
        {
            return;
        }

        transform.localScale = Vector3.one;

        float width = sr.sprite.bounds.size.x;
        float height = sr.sprite.bounds.size.y;

        // Using 2.01 rather than twice the half-height makes the sprite overshoot the view
        // slightly.
        float worldScreenHeight = Camera.main.orthographicSize * 2.01f;
        float worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;

        transform.localScale = new Vector2(worldScreenWidth / width, worldScreenHeight / height);
    }
}
