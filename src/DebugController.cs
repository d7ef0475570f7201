/*
 * Declares a float array field and an empty Start method, so it has no runtime behaviour.
 */
using UnityEngine;

public class DebugController : MonoBehaviour {
	private float[] noiseValues;

	void Start () {
		
	}		
}
