// Stand-in for PathologicalGames' SpawnPool: reuses despawned instances of its prefabs, broadcasts OnSpawned/OnDespawned.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";

        Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();
        Dictionary<Transform, List<Transform>> despawned = new Dictionary<Transform, List<Transform>>();
        Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
        List<Transform> spawned = new List<Transform>();

        void Awake()
        {
            if (poolName == "") poolName = gameObject.name.Replace("(Clone)", "");
            PoolManager.Pools.Add(this);
        }

        void OnDestroy()
        {
            PoolManager.Pools.Remove(this);
        }

        public void AddPrefab(Transform prefab)
        {
            prefabs[prefab.name] = prefab;
        }

        public Transform Spawn(string prefabName)
        {
            Transform prefab;
            if (!prefabs.TryGetValue(prefabName, out prefab))
                throw new KeyNotFoundException("SpawnPool " + poolName + ": no prefab named '" + prefabName + "'.");
            return Spawn(prefab);
        }

        public Transform Spawn(Transform prefab)
        {
            return Spawn(prefab, Vector3.zero, Quaternion.identity, transform);
        }

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
        {
            return Spawn(prefab, pos, rot, transform);
        }

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot, Transform parent)
        {
            List<Transform> free;
            if (!despawned.TryGetValue(prefab, out free)) despawned[prefab] = free = new List<Transform>();
            Transform inst = null;
            while (inst == null && free.Count > 0)
            {
                inst = free[free.Count - 1];
                free.RemoveAt(free.Count - 1);
            }
            if (inst == null)
            {
                inst = Instantiate(prefab.gameObject).transform;
                inst.name = prefab.name;
                prefabOf[inst] = prefab;
            }
            inst.position = pos;
            inst.rotation = rot;
            inst.parent = parent != null ? parent : transform;
            inst.gameObject.SetActive(true);
            spawned.Add(inst);
            inst.gameObject.BroadcastMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
            return inst;
        }

        public ParticleSystem Spawn(ParticleSystem prefab, Vector3 pos, Quaternion rot)
        {
            ParticleSystem inst = Spawn(prefab.transform, pos, rot).GetComponent<ParticleSystem>();
            StartCoroutine(ListenForEmitDespawn(inst));
            return inst;
        }

        public AudioSource Spawn(AudioSource prefab)
        {
            return Spawn(prefab, Vector3.zero, Quaternion.identity);
        }

        public AudioSource Spawn(AudioSource prefab, Vector3 pos, Quaternion rot)
        {
            AudioSource inst = Spawn(prefab.transform, pos, rot).GetComponent<AudioSource>();
            inst.Play();
            StartCoroutine(ListenForAudioStop(inst));
            return inst;
        }

        public bool IsSpawned(Transform instance)
        {
            return spawned.Contains(instance);
        }

        public void Despawn(Transform instance)
        {
            Despawn(instance, transform);
        }

        public void Despawn(Transform instance, Transform parent)
        {
            if (!spawned.Remove(instance))
            {
                Debug.LogWarning("SpawnPool " + poolName + ": " + instance.name + " is not spawned from this pool.");
                return;
            }
            instance.gameObject.BroadcastMessage("OnDespawned", this, SendMessageOptions.DontRequireReceiver);
            instance.gameObject.SetActive(false);
            instance.parent = parent;
            despawned[prefabOf[instance]].Add(instance);
        }

        public void Despawn(Transform instance, float seconds)
        {
            StartCoroutine(DespawnAfterSeconds(instance, seconds));
        }

        IEnumerator DespawnAfterSeconds(Transform instance, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            if (IsSpawned(instance)) Despawn(instance);
        }

        IEnumerator ListenForEmitDespawn(ParticleSystem emitter)
        {
            yield return new WaitForSeconds(0.25f);
            while (emitter != null && IsSpawned(emitter.transform) && emitter.IsAlive(true)) yield return null;
            if (emitter != null && IsSpawned(emitter.transform)) Despawn(emitter.transform);
        }

        IEnumerator ListenForAudioStop(AudioSource src)
        {
            yield return null;
            while (src != null && IsSpawned(src.transform) && src.isPlaying) yield return null;
            if (src != null && IsSpawned(src.transform)) Despawn(src.transform);
        }
    }
}
