using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

/// <summary>
/// Unity still calls the empty Start and Update on each instance of this component, even though
/// they do nothing.
/// </summary>
public class TFEVfxAction : MonoBehaviour {

    void Start() {


    }


    void Update() {

    }
}
