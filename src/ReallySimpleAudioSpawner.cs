using UnityEngine;
using System.Collections;
using PathologicalGames;

/// <summary>
/// This was built quickly, in a few minutes of coding. It's a good example
/// of how to build a simple, focused class for spawning a sound. For more 
/// robust and nuanced control of sounds, like volume envelopes, 
/// directionality, 3D spatial effects, and delay, you will probably want 
/// to make a more comprehensive script.
/// </summary>
public class ReallySimpleAudioSpawner : MonoBehaviour
{	
	public AudioSource prefab;
	public AudioSource musicPrefab;
	public float spawnInterval = 2;
	SpawnPool pool;
	
	void Start()
	{
		// SpawnPool must be on this same GameObject.
		pool = GetComponent<SpawnPool>();
		StartCoroutine(Spawner());
		
		// The music sequence runs only when musicPrefab is assigned.
		if (musicPrefab != null)
		{
			StartCoroutine(MusicSpawner());
		}
	}
	
	/// <summary>
	/// The timeline is: play 2 s, despawn, pause 1 s, play 2 s, stop, pause 1 s, play 2 s, stop.
	/// That is 8 seconds in all.
	/// </summary>
	IEnumerator MusicSpawner()
	{
		/* This shows how you can start and stop a sound */
		AudioSource music = pool.Spawn(musicPrefab);
		
		yield return new WaitForSeconds(2);
		
		/* Despawning will also stop the sound. */
		pool.Despawn(music.transform);
		
		yield return new WaitForSeconds(1);
		
		music = pool.Spawn(musicPrefab);
		
		yield return new WaitForSeconds(2);
		
		/* Stop the music, but don't despawn, we'll want to restart it later */
		music.Stop();
		
		yield return new WaitForSeconds(1);
		
		/* Restart the stopped instance */
		music.Play();
		
		yield return new WaitForSeconds(2);
		
		/* Stop the music */
		music.Stop();
	}
	
	/// <summary>
	/// Plays a sound every spawnInterval seconds at this transform, with pitch between 0.7 and 1.4.
	/// Nothing here despawns them.
	/// </summary>
	IEnumerator Spawner()
	{
		while (true) 
		{
			/* The simplest way to play a sound. Easy to build in to 
			 * components or use within events. */
			AudioSource soundInst = pool.Spawn(
				prefab, 
				transform.position,
				transform.rotation
			);
			
			/* You can set some basic parameters on the AudioSource, like pitch and volume */
			soundInst.pitch = Random.Range(0.7f, 1.4f);
			
			yield return new WaitForSeconds(spawnInterval);
		}
	}
}
