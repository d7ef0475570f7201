/*
 * On each spawn, sets the particle start colour to one fixed colour, or to grey when the game's
 * depth equals its maximum depth.
 */
using UnityEngine;
using PathologicalGames; // Don't forget this!!!!!!

public class ParticleColor : MonoBehaviour {
	ParticleSystem ps;

	void Awake () {
		ps = GetComponent<ParticleSystem>();
	}

	void OnSpawned () {
		ps.startColor = new Color32(248,204,149,255);
		if(GameController.Instance.depth == GameController.Instance.maxDepth){
			ps.startColor = new Color32(125,125,125,255);	
		}
	}
}
