/*
 * Plays the menu sound each time the object is spawned from the pool, then despawns it back to
 * "Pool" 1.2 seconds later.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames; // Don't forget this!!!!!!

public class MenuParticleController : MonoBehaviour {

	void OnSpawned () {
		StartCoroutine(CoRemove());
		AudioController.Play("menuAppear");
	}
	
	IEnumerator CoRemove () {
		yield return new WaitForSeconds(1.2f);
		PoolManager.Pools["Pool"].Despawn(transform, PoolManager.Pools["Pool"].transform);
	}
}
