/*
 * Contains only an empty Awake, so adding it to an object changes nothing.
 */
using UnityEngine;
using PathologicalGames;

public class RandomParticle : MonoBehaviour {
	
	void Awake () {}
}
