/*
 * Shows a sized, fading speech bubble at a world position and later returns it to the pool.
 * CreateTextBubble hides all three sprites, sets and measures the text, and sizes the background
 * and shadow around it before tweening the bubble in. CoRemove fades and lifts the bubble, then
 * despawns it once the tweens end.
 */
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using DG.Tweening;
using Holoville.HOTween;

public class TextBubble : MonoBehaviour {
	public tk2dSlicedSprite bg;
	public tk2dSlicedSprite shadow;
	public tk2dTextMesh text;

	public void CreateTextBubble(string bubbleText, Color32 bubbleColor, Vector3 bubblePos) {
		// Alpha starts at zero so the HOTween fades below start from invisible.
		bg.color = new Color(bg.color.r, bg.color.g, bg.color.b, 0f);
		shadow.color = new Color(shadow.color.r, shadow.color.g, shadow.color.b, 0f);
		text.color = new Color(text.color.r, text.color.g, text.color.b, 0f);

		// Bounds are estimated from the string itself, so they are known before the mesh is
		// committed.
		var textSize = text.GetEstimatedMeshBoundsForString(bubbleText);
		text.text = bubbleText;
		text.Commit();

		// Text, background and shadow take three consecutive orders, putting the text on top and
		// the shadow beneath.
		var sortingLayer = GameController.Instance.layerManager.GetNextHighestSortingLayer();
		text.SortingOrder = sortingLayer + 1;
		bg.SortingOrder = sortingLayer;
		shadow.SortingOrder = sortingLayer - 1;

		// The background is padded by 120 in width and 200 in height; for example, extents of 150
		// by 40 give 420 by 280.
		bg.dimensions = new Vector2(textSize.extents.x * 2 + 120, textSize.extents.y * 2 + 200);
		shadow.dimensions = new Vector2(textSize.extents.x * 2 + 120, textSize.extents.y * 2 + 200);
		// The text is shifted left by half its width and raised by 30.
		text.transform.localPosition = new Vector3(-1 * textSize.extents.x, 30f, text.transform.localPosition.z);

		gameObject.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		gameObject.transform.position = bubblePos;
		HOTween.To(transform, 0.5f, "localScale", Vector3.one, false, EaseType.EaseOutBounce, 0);
		HOTween.To(text, 0.3f, new TweenParms().Prop("color", new Color(text.color.r, text.color.g, text.color.b, 1f)));
		HOTween.To(bg, 0.3f, new TweenParms().Prop("color", new Color(bg.color.r, bg.color.g, bg.color.b, 1f)));
		// The shadow fades in only to half opacity.
		HOTween.To(shadow, 0.3f, new TweenParms().Prop("color", new Color(shadow.color.r, shadow.color.g, shadow.color.b, 0.5f)));
	}

	public IEnumerator CoRemove() {
		HOTween.To(text, 0.3f, new TweenParms().Prop("color", new Color(text.color.r, text.color.g, text.color.b, 0f)));
		HOTween.To(bg, 0.3f, new TweenParms().Prop("color", new Color(bg.color.r, bg.color.g, bg.color.b, 0f)));
		HOTween.To(shadow, 0.3f, new TweenParms().Prop("color", new Color(shadow.color.r, shadow.color.g, shadow.color.b, 0f)));
		HOTween.To(transform, 0.5f, "localPosition", new Vector3(transform.localPosition.x, transform.localPosition.y + 25f, transform.localPosition.z), false, EaseType.EaseOutBounce, 0);

		// 0.6 seconds covers the 0.5-second bounce and the 0.3-second fades before despawning.
		yield return new WaitForSeconds(0.6f);

		PoolManager.Pools["Pool"].Despawn(transform, PoolManager.Pools["Pool"].transform);
	}
}
