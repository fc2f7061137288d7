// Stand-in for the PathologicalGames spawn-pool package: pools register by name, spawn copies of
// their prefabs (reusing despawned ones) and send OnSpawned / OnDespawned.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();
        public SpawnPool this[string poolName] { get { return pools[poolName]; } }
        public bool ContainsKey(string poolName) { return pools.ContainsKey(poolName); }
        internal void Add(SpawnPool pool) { pools[pool.poolName] = pool; }
        internal void Remove(SpawnPool pool) { if (pools.TryGetValue(pool.poolName, out var p) && p == pool) pools.Remove(pool.poolName); }
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        /// <summary>The prefabs, inactive objects that are copied on spawn.</summary>
        public GameObject[] prefabs;
        readonly List<Transform> spawned = new List<Transform>();
        readonly List<Transform> despawned = new List<Transform>();

        void Awake() { PoolManager.Pools.Add(this); }
        void OnDestroy() { PoolManager.Pools.Remove(this); }

        public Transform Spawn(string prefabName, Vector3 position, Quaternion rotation)
        {
            var instance = despawned.FirstOrDefault(t => t != null && t.gameObject.name == prefabName);
            if (instance != null) despawned.Remove(instance);
            else
            {
                var prefab = prefabs.First(p => p.name == prefabName);
                instance = Instantiate(prefab, transform).transform;
            }
            instance.position = position;
            instance.rotation = rotation;
            spawned.Add(instance);
            instance.gameObject.SetActive(true);
            Host.SendToObject(instance.gameObject, "OnSpawned");
            return instance;
        }

        public void Despawn(Transform instance)
        {
            if (!spawned.Remove(instance)) return;
            Host.SendToObject(instance.gameObject, "OnDespawned");
            instance.gameObject.SetActive(false);
            despawned.Add(instance);
        }
    }
}
