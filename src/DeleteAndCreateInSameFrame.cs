/*
 * Loops forever creating pool instances: it destroys one by name after two seconds, instantiates a
 * replacement in the same frame, then destroys every pool two seconds later.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;
using System.Collections.Generic;

public class DeleteAndCreateInSameFrame : MonoBehaviour {
	public SpawnPool poolPrefab;

	// Use this for initialization
	void Start () {
		StartCoroutine(DoIt());
	}
	
	IEnumerator DoIt () {
		while (true) {
			SpawnPool pool = Instantiate(poolPrefab) as SpawnPool;
			yield return new WaitForSeconds(2);
			PoolManager.Pools.Destroy(pool.poolName);
			pool = Instantiate(poolPrefab) as SpawnPool;
			yield return new WaitForSeconds(2);
			PoolManager.Pools.DestroyAll();
		}
	}
}
