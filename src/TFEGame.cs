/*
 * A MonoBehaviour whose Start and Update are empty, so it adds no behavior.
 */
using JetBrains.Annotations;
using UnityEngine;

[UsedImplicitly]
public class TFEGame : MonoBehaviour
{

    
    void Start()
    {

    }
    
    void Update()
    {
        
    }
}
