/*
 * Pops a pooled sprite in from zero scale while it rises 100 units, holds, then rises another 100
 * while fading, and despawns it back to the "Pool" pool 1.2 seconds after Display starts the
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Holoville.HOTween;
using PathologicalGames;
using UnityEngine;

public class BloodFloaterController : MonoBehaviour
{
  public tk2dSprite sprite;

  public void Display()
  {
    StartCoroutine(CoRemove());
  }

  IEnumerator CoRemove()
  {
    // Resets alpha, which the fade during the previous use of this pooled object left at 0.
    sprite.SortingOrder = 99;
    sprite.color = new Color(1f, 1f, 1f, 1f);

    transform.localScale = Vector3.zero;

    transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f).SetEase(Ease.OutBack);
    transform.DOMoveY(transform.position.y + 100f, 0.3f).SetEase(Ease.InSine);
    yield return new WaitForSeconds(0.6f);

    transform.DOMoveY(transform.position.y + 100f, 0.5f).SetEase(Ease.InSine);
    HOTween.To(sprite, 0.3f, new TweenParms().Prop("color", new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f)));
    yield return new WaitForSeconds(0.6f);

    PoolManager.Pools["Pool"].Despawn(this.transform, PoolManager.Pools["Pool"].transform);
  }
}
