/*
 * Draws a two-point line from the brain ship's position at assignment time to a target transform,
 * moving the end point every frame while a target is set.
 */
using UnityEngine;

public class TFEGPTargetLine : MonoBehaviour
{
    private Transform targetWord;
    public LineRenderer lineRenderer;

    public void SetTargetLine(Transform targetWord)
    {
        this.targetWord = targetWord;
        // The start point is set only here, so later ship movement doesn't move it.
        lineRenderer.SetPosition(0, TFEGPBrainShip.Instance.transform.position);
        UpdateLine();
    }

    private void Update()
    {
        // Before a target is assigned, or once it is destroyed, the line keeps its last positions.
        if (targetWord == null)
            return;
        
        UpdateLine();
    }
    private void UpdateLine()
    {
        if (WelraNo.Settings.Settings<TFEDebugSettings>.instance.Debug)
        {
            Debug.LogFormat("#WordTargetLine# target position: ({0},{1})", targetWord.position.x, targetWord.position.z);
        }
        lineRenderer.SetPosition(1, targetWord.position);
    }
}
