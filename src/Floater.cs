/*
 * Shows a short-lived floating text label and then returns it to the pool. CoDisplay sets the
 * text, pops the label in with an overshooting scale, lifts it, then lifts it further while fading
 * its alpha, and finally despawns it. It must be run as a coroutine.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;
using Holoville.HOTween;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class Floater : MonoBehaviour {
	public tk2dTextMesh text;

	public IEnumerator CoDisplay (string floaterText) {
		text.SetText (floaterText);
		text.color = new Color(1, 1, 1, 1);
		text.SortingOrder = 99;
		// Shifts the label 100 units up in local space before any tween starts. The later DOMoveY
		// calls work in world space from this raised point.
		transform.localPosition = new Vector3 (transform.localPosition.x, transform.localPosition.y + 100, transform.localPosition.z);
		// Starts from zero scale so the next DOScale grows the label from nothing.
		transform.localScale = Vector3.zero;

		transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.3f).SetEase (Ease.OutBack);

		transform.DOMoveY(transform.position.y + 20, 0.3f).SetEase (Ease.InSine);

		// This 0.6 s covers the 0.3 s pop-in plus about 0.3 s of hold.
		yield return new WaitForSeconds (0.6f);

		transform.DOMoveY(transform.position.y + 100, 0.5f).SetEase (Ease.InSine);

		transform.DOScale(new Vector3(1, 1, 1), 0.3f).SetEase (Ease.InSine);

		HOTween.To (text, 0.3f, new TweenParms().Prop("color", new Color(text.color.r, text.color.g, text.color.b, 0)));

		// The fade takes 0.3 s and the rise takes 0.5 s, so both have finished before the despawn.
		yield return new WaitForSeconds (0.6f);

		PoolManager.Pools["Pool"].Despawn(transform, PoolManager.Pools["Pool"].transform);
	}
}
