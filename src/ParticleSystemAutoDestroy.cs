/*
 * Destroys its GameObject once all of its particle systems have finished. It gathers the systems
 * on the object and its direct children (not deeper) once in Awake, then checks them every frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleSystemAutoDestroy : MonoBehaviour
{
    private readonly List<ParticleSystem> particleSystems = new List<ParticleSystem>();
    public void Awake()
    {
        var ps = GetComponent<ParticleSystem>();

        if (ps)
        {
            particleSystems.Add(ps);
        }
        foreach (Transform t in transform)
        {
            ps = t.GetComponent<ParticleSystem>();

            if (ps)
            {
                particleSystems.Add(ps);
            }

        }
    }

    public void Update()
    {
        var allDead = true;

        foreach (var ps in particleSystems)
        {
            if (ps.IsAlive())
            {
                allDead = false;
            }
        }

        // With no particle systems found, the list is empty, allDead stays true, and the object is
        // destroyed on its first Update.
        if (allDead)
        {
            Destroy(gameObject);
        }
    }
}
