/*
 * On destroy, hands each PoolSaverChild child to its pool transform, copying the child list first
 * because reparenting changes it.
 */
using System.Linq;
using UnityEngine;

public class PoolSaverParent : MonoBehaviour
{
    void OnDestroy()
    {
        foreach (Transform t in transform.Cast<Transform>().ToArray())
        {
            PoolSaverChild p = t.GetComponent<PoolSaverChild>();

            if (p != null)
            {
                p.OnParentAboutToBeDestroyed();
            }
        }
    }
}
