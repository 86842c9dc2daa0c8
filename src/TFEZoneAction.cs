using UnityEngine;
using BehaviorDesigner.Runtime;

/// <summary>
/// Unity still calls the empty Start and Update on each instance of this component, even though
/// they do nothing.
/// </summary>
public class TFEZoneAction : MonoBehaviour {

    void Start() {

    }


    void Update() {

    }
}
