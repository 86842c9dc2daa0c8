/*
 * Destroys any object tagged Destroyable that enters this trigger, passing byPlayer false so the
 * player gets no pickup reward or crystal.
 */
using WelraNo.Settings;
using UnityEngine;

public class TFEGPBoundaries : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag ("Destroyable"))
        {
            if (Settings<ForieroSettings>.instance.debug)
            {
                Debug.LogFormat("#Boundaries# {0} destroyed on boundary", other.name);
            }
            other.GetComponent<TFEGPObject>().DestroyObject(byPlayer:false);
        }
    }
}
