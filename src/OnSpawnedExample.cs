/*
 * Logs this object's name and its pool's name each time a SpawnPool sends the OnSpawned or
 * OnDespawned message for it.
 */
using UnityEngine;
using PathologicalGames;

public class OnSpawnedExample : MonoBehaviour 
{
	void OnSpawned(SpawnPool pool) 
    {
		Debug.Log(string.Format("OnSpawnedExample | OnSpawned running for '{0}' in pool '{1}'.", name, pool.poolName));
	}
	
	void OnDespawned(SpawnPool pool)
    {
		Debug.Log(string.Format("OnSpawnedExample | OnDespawned unning for '{0}' in pool '{1}'.", name, pool.poolName));
	}
}
