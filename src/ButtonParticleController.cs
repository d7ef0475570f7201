/*
 * Destroys its own game object 1.2 seconds after the object starts.
 */
using System.Collections;
using UnityEngine;

public class ButtonParticleController : MonoBehaviour
{
	private void Start ()
	{
		StartCoroutine(CoRemove());
	}

	private IEnumerator CoRemove()
	{
		yield return new WaitForSeconds(1.2f);

		Destroy(gameObject);
	}
}
