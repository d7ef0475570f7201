/*
 * Each time the object is spawned, waits timeToDespawn seconds, returns it to the "Pool" pool
 * under the pool's transform, and then clears its particles.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames; // Don't forget this!!!!!!

public class DespawnParticleAfterTime : MonoBehaviour {

	public ParticleSystem ps;
	public float timeToDespawn = 1f;

	void OnSpawned () {
		StartCoroutine(CoDespawn());
	}

	IEnumerator CoDespawn () {
		yield return new WaitForSeconds(timeToDespawn);
		PoolManager.Pools["Pool"].Despawn(transform, PoolManager.Pools["Pool"].transform);	
		ps.Clear();
	}
}
