// Stand-in for the pool manager's SpawnPool (PathologicalGames): spawns clones of a prefab under the pool's
// object, despawning deactivates an instance and keeps it for the next spawn of the same prefab; instances'
// components get OnSpawned / OnDespawned where they define them.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace PathologicalGames
{
    public sealed class SpawnPool : MonoBehaviour
    {
        /// <summary>The name in PoolManager.Pools; the GameObject's name when left empty.</summary>
        public string poolName = "";

        readonly List<Transform> spawned = new List<Transform>();
        readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
        readonly Dictionary<Transform, Queue<Transform>> despawned = new Dictionary<Transform, Queue<Transform>>();

        public Transform group { get { return transform; } }

        void Awake()
        {
            if (string.IsNullOrEmpty(poolName)) poolName = name;
            PoolManager.Pools.Add(this);
        }

        void OnDestroy() { PoolManager.Pools.Remove(this); }

        public Transform Spawn(GameObject prefab) { return Spawn(prefab.transform); }

        public Transform Spawn(Transform prefab) { return Spawn(prefab, prefab.position, prefab.rotation); }

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
        {
            Transform instance = null;
            if (despawned.TryGetValue(prefab, out var free))
                while (instance == null && free.Count > 0) instance = free.Dequeue();
            if (instance == null)
            {
                instance = Instantiate(prefab, pos, rot, group);
                prefabOf[instance] = prefab;
            }
            instance.position = pos;
            instance.rotation = rot;
            instance.gameObject.SetActive(true);
            spawned.Add(instance);
            Notify(instance, "OnSpawned");
            return instance;
        }

        public bool IsSpawned(Transform instance) { return spawned.Contains(instance); }

        public void Despawn(Transform instance)
        {
            if (!spawned.Remove(instance))
            {
                Debug.LogWarning(poolName + ": " + (instance ? instance.name : "null") + " was not spawned by this pool");
                return;
            }
            Notify(instance, "OnDespawned");
            instance.gameObject.SetActive(false);
            if (instance.parent != group) instance.SetParent(group, false);
            var prefab = prefabOf[instance];
            if (!despawned.TryGetValue(prefab, out var free)) despawned[prefab] = free = new Queue<Transform>();
            free.Enqueue(instance);
        }

        static void Notify(Transform instance, string message)
        {
            foreach (var c in instance.GetComponentsInChildren<MonoBehaviour>(true))
            {
                // Only parameterless OnSpawned and OnDespawned methods are found and called here,
                // on inactive children too. PoolManager itself broadcasts these messages with the
                // SpawnPool as argument, so a handler taking the pool is never called in this
                // stub.
                var m = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
                if (m != null) m.Invoke(c, null);
            }
        }
    }
}
