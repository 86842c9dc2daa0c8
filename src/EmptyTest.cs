using UnityEngine;

public class EmptyTest : MonoBehaviour
{
    /// <summary>
    /// Both callbacks are empty, so this component has no effect.
    /// </summary>
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
