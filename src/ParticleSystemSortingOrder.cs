/*
 * Copies the inspector sortingOrder to the particle system's renderer in Awake, so later changes
 * to the field have no effect.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleSystemSortingOrder : MonoBehaviour
{
    public int sortingOrder = 0;

    void Awake()
    {
        GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = sortingOrder;
    }
}
