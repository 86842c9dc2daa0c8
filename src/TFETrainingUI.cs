/*
 * Empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;


public class TFETrainingUI : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {
        
    }
}
