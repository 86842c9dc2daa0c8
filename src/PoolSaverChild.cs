/*
 * Reparents this object under poolTransform, so destroying its old parent spares it.
 */
using UnityEngine;

public class PoolSaverChild : MonoBehaviour
{
    public Transform poolTransform;
	
    public void OnParentAboutToBeDestroyed()
    {
        transform.parent = poolTransform;
    }
}
