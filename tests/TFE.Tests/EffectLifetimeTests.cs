/*
 * Builds bare GameObjects whose ParticleSystem has a known duration and gives each one
 * auto-destruct or pool-despawn component. Frames of 0.1 s are then stepped to see when each
 * component destroys, deactivates or despawns its object. PoolManager pools are found by the name
 * the components carry, so the pool must be created under that name before spawning.
 */
using PathologicalGames;
using UnityEngine;
using Xunit;

namespace TFE.Tests
{
    // Effects end with their particles, destroyed or given back to their pool.
    public class EffectLifetimeTests : EngineTest
    {
        static ParticleSystem Particles(GameObject go, float duration, bool loop = false)
        {
            var ps = go.AddComponent<ParticleSystem>();
            var main = ps.main;
            main.duration = duration;
            main.loop = loop;
            return ps;
        }

        [Fact]
        public void AutoDestroyersEndWhenTheirParticlesDie()
        {
            var shuriken = new GameObject("Shuriken");
            Particles(shuriken, 1);
            shuriken.AddComponent<CFX_AutoDestructShuriken>();
            var pooled = new GameObject("Pooled");
            Particles(pooled, 1);
            pooled.AddComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = true;
            var burst = new GameObject("Burst");
            Particles(burst, 1);
            var child = new GameObject("Sparks");
            child.transform.SetParent(burst.transform);
            Particles(child, 2);
            burst.AddComponent<ParticleSystemAutoDestroy>();

            // At 1.5 s the 1 s systems are done: the plain one is destroyed and the OnlyDeactivate
            // one is only hidden, while the burst still waits for its 2 s child.
            Frames(15, 0.1f);
            Assert.True(shuriken == null);
            Assert.True(pooled != null);
            Assert.False(pooled.activeSelf);
            Assert.True(burst != null);

            // At 2.2 s the child has ended too, so ParticleSystemAutoDestroy destroys the whole
            // burst.
            Frames(7, 0.1f);
            Assert.True(burst == null);
        }

        [Fact]
        public void PooledEffectsGoBackToTheirPool()
        {
            var pool = PoolManager.Pools.Create("FX");
            var explosion = EngineHost.Prefab(() =>
            {
                var go = new GameObject("Explosion");
                Particles(go, 1);
                go.AddComponent<PoolAutoDespawn>().poolName = "FX";
                return go;
            });
            var smoke = EngineHost.Prefab(() =>
            {
                var go = new GameObject("Smoke");
                Particles(go, 1, loop: true);
                var despawn = go.AddComponent<DespawnParticleSystem>();
                despawn.poolName = "FX";
                despawn.prefab = go.transform;
                // The smoke loops forever, so only this 0.5 s duration ends it.
                despawn.duration = 0.5f;
                return go;
            });
            var e = pool.Spawn(explosion);
            var s = pool.Spawn(smoke);

            // At 0.7 s the 1 s explosion is still out, while the smoke was stopped and despawned
            // at 0.5 s.
            Frames(7, 0.1f);
            Assert.True(pool.IsSpawned(e));
            Assert.False(pool.IsSpawned(s));
            Assert.False(s.GetComponent<ParticleSystem>().isPlaying);

            // At 1.2 s the explosion's particles have ended, and PoolAutoDespawn has returned it
            // to FX inactive.
            Frames(5, 0.1f);
            Assert.False(pool.IsSpawned(e));
            Assert.False(e.gameObject.activeSelf);

            // Spawned again, the same object plays its particles again before it goes back.
            Assert.Same(e, pool.Spawn(explosion));
            Frames(7, 0.1f);
            Assert.True(pool.IsSpawned(e));
            Frames(5, 0.1f);
            Assert.False(pool.IsSpawned(e));
        }
    }
}
