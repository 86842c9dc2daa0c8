/*
 * Sizes and places an object so it covers a given pixel size in the main camera's view at the
 * object's depth. InitPixelPerfect runs from Awake. It measures how many world units one screen
 * pixel spans at that depth, scales the object from the pixel size, and then places it at the
 * screen origin by the anchor. GetWorldPosition and SetWorldPosition reuse the depth and pixel
 * size stored there, so InitPixelPerfect must run before them.
 */
using UnityEngine;

public class PixelPerfect : MonoBehaviour
{
    public TextAnchor anchor = TextAnchor.MiddleCenter;
    public Vector2 pixelPosition = Vector2.zero;
    public int pixelWidth = 300;
    public int pixelHeight = 100;
    public Vector2 pixelOverFlow = Vector2.zero;
    public bool fitToScreen = false;
    public bool fitHeightOnly = false;

    public bool initialized = false;
    public float worldUnitsPerScreenPixel;

    Camera c;
    float dist;
    Plane nearPlane;

    void Awake ()
    {
        InitPixelPerfect ();
    }

    public void InitPixelPerfect ()
    {
        c = Camera.main;
        nearPlane = new Plane (c.transform.forward, c.transform.position);
        dist = nearPlane.GetDistanceToPoint (transform.position);
        // This is the world distance between two screen points one pixel apart at depth dist. With
        // a perspective camera it grows with depth.
        worldUnitsPerScreenPixel = Vector3.Distance (c.ScreenToWorldPoint (new Vector3 (1, 0, dist)), c.ScreenToWorldPoint (new Vector3 (0, 0, dist)));

        if (fitToScreen)
        {
            // The overflow lets the object extend past the screen; a 1920x1080 screen with
            // overflow (20, 0) gives 1940x1080 pixels.
            pixelWidth = Screen.width + (int)pixelOverFlow.x;
            pixelHeight = Screen.height + (int)pixelOverFlow.y;
        }

        if (fitHeightOnly)
        {
            // s is the ratio of the new Y scale to the old one. For example, pixelHeight 100 at
            // 0.01 units per pixel with an old Y scale of 0.5 gives a target of 0.1, so s is 0.2
            // and X shrinks by the same factor.
            float s = pixelHeight / 10f * worldUnitsPerScreenPixel / transform.localScale.y;
            transform.localScale = new Vector3 (transform.localScale.x * s, pixelHeight / 10f * worldUnitsPerScreenPixel, pixelHeight / 10f * worldUnitsPerScreenPixel);
        }
        else
        {
            // In both branches Z takes the same value as Y.
            transform.localScale = new Vector3 (pixelWidth / 10f * worldUnitsPerScreenPixel, pixelHeight / 10f * worldUnitsPerScreenPixel, pixelHeight / 10f * worldUnitsPerScreenPixel);
        }

        // Pixel positions here count y down from the top, so zero is the top-left corner, and the
        // anchor decides how the object is offset from it.
        SetWorldPosition (Vector2.zero, anchor);

        initialized = true;
    }

    public void SetWorldPosition (Vector2 aScreenPixelPosition, TextAnchor anAnchor)
    {
        transform.position = GetWorldPosition (aScreenPixelPosition, anAnchor); 
        Vector3 screenPoint = Camera.main.WorldToScreenPoint (transform.position);
        // This reads the transform's position back in the same top-down convention, so it differs
        // from the requested point whenever the anchor adds an offset.
        pixelPosition = new Vector2 (screenPoint.x, Screen.height - screenPoint.y);
    }

    public Vector3 GetWorldPosition (Vector2 aScreenPixelPosition, TextAnchor anAnchor)
    {
        // The y value is flipped because input counts from the top while ScreenToWorldPoint counts
        // from the bottom. Depth dist keeps the point on the object's plane, and z then comes from
        // the current position.
        Vector3 v = Camera.main.ScreenToWorldPoint (new Vector3 (aScreenPixelPosition.x, Screen.height - aScreenPixelPosition.y, dist));
        Vector3 pos = new Vector3 (v.x, v.y, transform.position.z);

        // Each case shifts by half the pixel size in world units along x and y, so 300 px wide at
        // 0.01 units per pixel moves 1.5 units. MiddleCenter adds nothing.
        switch (anAnchor)
        {
            case TextAnchor.UpperCenter:
                pos += new Vector3 (0, pixelHeight / 2f * worldUnitsPerScreenPixel, 0);
                break;
            case TextAnchor.UpperLeft:
                pos += new Vector3 (pixelWidth / 2f * worldUnitsPerScreenPixel, pixelHeight / 2f * worldUnitsPerScreenPixel, 0);
                break;
            case TextAnchor.UpperRight:
                pos += new Vector3 (-pixelWidth / 2f * worldUnitsPerScreenPixel, pixelHeight / 2f * worldUnitsPerScreenPixel, 0);
                break;

            case TextAnchor.MiddleCenter:

                break;
            case TextAnchor.MiddleLeft:
                pos += new Vector3 (pixelWidth / 2f * worldUnitsPerScreenPixel, 0, 0);
                break;
            case TextAnchor.MiddleRight:
                pos += new Vector3 (-pixelWidth / 2f * worldUnitsPerScreenPixel, 0, 0);
                break;

            case TextAnchor.LowerCenter:
                pos += new Vector3 (0, -pixelHeight / 2f * worldUnitsPerScreenPixel, 0);
                break;
            case TextAnchor.LowerLeft:
                pos += new Vector3 (pixelWidth / 2f * worldUnitsPerScreenPixel, -pixelHeight / 2f * worldUnitsPerScreenPixel, 0);
                break;
            case TextAnchor.LowerRight:
                pos += new Vector3 (-pixelWidth / 2f * worldUnitsPerScreenPixel, -pixelHeight / 2f * worldUnitsPerScreenPixel, 0);
                break;            
        }

        return pos;
    }
}
