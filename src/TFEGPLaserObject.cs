/*
 * On each trigger entry, tests whether the other collider carries the Player tag.
 */
using UnityEngine;

public class TFEGPLaserObject : MonoBehaviour {
     
    void OnTriggerEnter(Collider other) {
        if (other.CompareTag("Player")) {
            
        }
    }

}
