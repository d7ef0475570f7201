/*
 * Bobs a tutorial arrow up and down while canPoint is true and draws it above other sprites when
 * PointTo is called. Despawning stops the loop and kills its tweens.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using PathologicalGames;

public class TutorialArrow : MonoBehaviour {
	public tk2dSprite sprite;

	/// <summary>
	/// Holds the running enumerator so StopCoroutine can stop that instance; Awake fills it so the
	/// first stop has one.
	/// </summary>
	private IEnumerator pointRoutine;

	public bool canPoint;

	private void Awake() {
		pointRoutine = CoPoint();
	}

	// Each PointTo stops the last bounce and starts a new one from its first cycle.
	public void PointTo() {
		canPoint = true;
		StopCoroutine(pointRoutine);
		pointRoutine = CoPoint();
		StartCoroutine(pointRoutine);
		sprite.SortingOrder = GameController.Instance.layerManager.GetNextHighestSortingLayer();
	}

	private void OnDespawned() {
		canPoint = false;
		StopCoroutine(pointRoutine);
		// Kills the DOTween tweens on the transform so a half-finished bob does not move the
		// pooled arrow.
		transform.DOKill();
	}

	public IEnumerator CoPoint() {
		while (canPoint) {
			// Each half cycle tweens 50 units over 0.5 seconds, then waits 0.75, so each tween
			// ends before the next one reads the position.
			transform.DOMoveY(transform.position.y + 50f, 0.5f).SetEase(Ease.InSine);
			yield return new WaitForSeconds(0.75f);
			transform.DOMoveY(transform.position.y - 50f, 0.5f).SetEase(Ease.OutSine);
			yield return new WaitForSeconds(0.75f);
		}
	}
}
