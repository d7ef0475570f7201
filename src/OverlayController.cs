/*
 * Puts coloured overlay sprites in front of the scene at z = -3 on a chosen sorting order.
 * DisplayOverlay creates an overlay that fades in over 0.3 s and stays. CoHideOverlay creates its
 * own opaque overlay, fades it out over 2 s and destroys it. Each call instantiates a separate
 * overlay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using Holoville.HOTween;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class OverlayController : MonoBehaviour {
	public GameObject OverlayPrefab;
	
	public void DisplayOverlay (int layer, Color32 overlayColor) {
		tk2dSlicedSprite overlay = GameObject.Instantiate (OverlayPrefab).GetComponent<tk2dSlicedSprite> ();
		overlay.transform.position = new Vector3 (0, 0, -3);
		overlay.color = overlayColor;
		// Keeps the RGB of the given colour but starts fully transparent, so the tween only raises
		// alpha.
		overlay.color = new Color(overlay.color.r, overlay.color.g, overlay.color.b, 0);
		overlay.SortingOrder = layer;
		
		HOTween.To(overlay, 0.3f, "color", new Color(overlay.color.r, overlay.color.g, overlay.color.b, 1), false, EaseType.EaseInSine, 0f);
	}
	
	public IEnumerator CoHideOverlay (int layer, Color32 overlayColor) {
		tk2dSlicedSprite overlay = GameObject.Instantiate (OverlayPrefab).GetComponent<tk2dSlicedSprite> ();
		overlay.transform.position = new Vector3 (0, 0, -3);
		overlay.color = overlayColor;
		overlay.SortingOrder = layer;
		
		HOTween.To(overlay, 2.0f, "color", new Color(overlay.color.r, overlay.color.g, overlay.color.b, 0), false, EaseType.EaseOutSine, 0f);
		
		// Waits for the whole 2 s fade before destroying the overlay.
		yield return new WaitForSeconds (2.0f);
		
		Destroy (overlay.gameObject);
	}
	
}
