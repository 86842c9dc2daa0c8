/*
 * Empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;


public class TFEHeadquartersUI : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {
        
    }
}
