/*
 * Empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;


public class TFEShopUI : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {
        
    }
}
