/*
 * From Start onward, every spawnInterval seconds, looks up the pool named poolName afresh and
 * spawns prefab from it at this object's current position and rotation.
 */
using UnityEngine;
using System.Collections;

public class ReallySimpleParticleSpawner : MonoBehaviour
{	
	public string poolName;
	public ParticleSystem prefab;
	public float spawnInterval = 1;
	
	void Start () {
		StartCoroutine(ParticleSpawner());
	}
	
	IEnumerator ParticleSpawner()
	{
		while (true) 
		{
			PathologicalGames.PoolManager.Pools[poolName].Spawn(
				prefab, 
				transform.position,
				transform.rotation
			);
			
			yield return new WaitForSeconds(spawnInterval);
		}
	}
}
