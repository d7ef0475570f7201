// Stand-in for PathologicalGames' PoolManager: the static registry of SpawnPools by name.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict
    {
        public delegate void OnCreatedDelegate(SpawnPool pool);

        Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();
        Dictionary<string, OnCreatedDelegate> onCreated = new Dictionary<string, OnCreatedDelegate>();

        public SpawnPool this[string poolName]
        {
            get
            {
                SpawnPool pool;
                if (!pools.TryGetValue(poolName, out pool) || pool == null)
                    throw new KeyNotFoundException("A SpawnPool with the name '" + poolName + "' not found.");
                return pool;
            }
        }

        public void AddOnCreatedDelegate(string poolName, OnCreatedDelegate createdDelegate)
        {
            OnCreatedDelegate d;
            onCreated.TryGetValue(poolName, out d);
            onCreated[poolName] = d + createdDelegate;
        }

        public bool Destroy(string poolName)
        {
            SpawnPool pool;
            if (!pools.TryGetValue(poolName, out pool)) return false;
            pools.Remove(poolName);
            if (pool != null) Object.Destroy(pool.gameObject);
            return true;
        }

        public void DestroyAll()
        {
            foreach (SpawnPool pool in pools.Values)
                if (pool != null) Object.Destroy(pool.gameObject);
            pools.Clear();
        }

        internal void Add(SpawnPool pool)
        {
            SpawnPool old;
            if (pools.TryGetValue(pool.poolName, out old) && old != null)
            {
                Debug.LogError("A pool with the name '" + pool.poolName + "' already exists.");
                return;
            }
            pools[pool.poolName] = pool;
            OnCreatedDelegate d;
            if (onCreated.TryGetValue(pool.poolName, out d) && d != null) d(pool);
        }

        internal void Remove(SpawnPool pool)
        {
            SpawnPool current;
            if (pools.TryGetValue(pool.poolName, out current) && ReferenceEquals(current, pool)) pools.Remove(pool.poolName);
        }
    }
}
