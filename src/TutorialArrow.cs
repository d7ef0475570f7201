using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using PathologicalGames;

public class TutorialArrow : MonoBehaviour {
	public tk2dSprite sprite;

	private IEnumerator pointRoutine;

	public bool canPoint;

	private void Awake() {
		// One enumerator is created per instance and reused by every PointTo.
		pointRoutine = CoPoint();
	}

	public void PointTo() {
		canPoint = true;
		StartCoroutine(pointRoutine);
		sprite.SortingOrder = GameController.Instance.layerManager.GetNextHighestSortingLayer();
	}

	private void OnDespawned() {
		canPoint = false;
		StopCoroutine(pointRoutine);
	}

	public IEnumerator CoPoint() {
		// canPoint is checked once per up-and-down cycle. Each 0.5 s tween is followed by a 0.25 s
		// rest.
		while (canPoint) {
			transform.DOMoveY(transform.position.y + 50f, 0.5f).SetEase(Ease.InSine);
			yield return new WaitForSeconds(0.75f);
			transform.DOMoveY(transform.position.y - 50f, 0.5f).SetEase(Ease.OutSine);
			yield return new WaitForSeconds(0.75f);
		}
	}
}
