/*
 * Returns a pooled effect to its pool once every particle system on the object and its direct
 * children has stopped being alive. After that it reparents the object through PoolSaverChild, if
 * one is attached.
 */
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;


public class PoolAutoDespawn : MonoBehaviour
{
    public string poolName;
    private List<ParticleSystem> particleSystems = new List<ParticleSystem>();
    /// <summary>
    /// This is set on each enable and cleared on despawn, so each spawn despawns only once.
    /// </summary>
    private bool spawned = false;

    void Start()
    {
        // The list is collected only once and kept across re-spawns, and only direct children are
        // searched.
        if (particleSystems.Count == 0) 
        {
            ParticleSystem p = GetComponent<ParticleSystem>();

            if (p)
            {
                particleSystems.Add(p);
            }

            foreach (Transform t in transform)
            {
                p = t.GetComponent<ParticleSystem>();

                if (p)
                {
                    particleSystems.Add(p);
                }
            }
        }
    }

    void OnEnable()
    {
        spawned = true;
    }

    public void Update()
    {
        if (!spawned)
        {
            return;
        }

        // If no particle systems were found, this stays true and the object despawns on its first
        // Update.
        bool allDead = true;

        foreach (ParticleSystem ps in particleSystems)
        {
            if (ps.IsAlive())
            {
                allDead = false;
            }
        }

        if (allDead)
        {
            spawned = false;
            PoolManager.Pools[poolName].Despawn(transform);
            PoolSaverChild saver = GetComponent<PoolSaverChild>();
            if (saver) saver.OnParentAboutToBeDestroyed();
        }
    }
}
