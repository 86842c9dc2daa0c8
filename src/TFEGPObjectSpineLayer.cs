using UnityEngine;

/// <summary>
/// Holds data only: a layer index plus shield and final-layer flags.
/// </summary>
public class TFEGPObjectSpineLayer : MonoBehaviour {
    public int layer;
    public bool isShield;

    public bool isFinalLayer;
}
