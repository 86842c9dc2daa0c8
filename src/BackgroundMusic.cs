/*
 * Keeps one music object: the first instance to start becomes the shared singleton, and later ones
 * destroy their own GameObject.
 */
using UnityEngine;

public class BackgroundMusic : MonoBehaviour
{

    public static BackgroundMusic singleton;
    public bool dontDestroyOnLoad = true;
    void Start()
    {
        if (singleton != null)
        {
            Destroy(gameObject);
            return;
        }
        if (dontDestroyOnLoad)
        {
            DontDestroyOnLoad(gameObject);
        }
        singleton = this;
    }


    void OnDestroy()
    {
        // Only the registered instance clears the reference, so destroying a duplicate leaves it
        // set.
        if (singleton == this)
        {
            singleton = null;
        }
    }
}
