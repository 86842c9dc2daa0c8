using UnityEngine;

/// <summary>
/// Keeps the object under the pointer, at the depth it stands at, seen through the main camera.
/// </summary>
public class MouseFollow2D : MonoBehaviour
{
    /// <summary>
    /// Moves the object to where the pointer is now.
    /// </summary>
    public void SetCurrentPosition()
    {
        Camera cam = Camera.main;
        Vector3 p = cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, transform.position.z - cam.transform.position.z));
        transform.position = new Vector3(p.x, p.y, transform.position.z);
    }

    void Update()
    {
        SetCurrentPosition();
    }
}
