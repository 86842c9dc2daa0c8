/*
 * Empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;


public class TFEMedailsUI : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {
        
    }
}
