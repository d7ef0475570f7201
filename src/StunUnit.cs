/*
 * Applies or lifts a stun on a given unit. Starting a stun also plays a shake, a sound, a particle
 * and animations. Callers start CoToggleStun on the target's own StunUnit, as the player's throw
 * and leap do.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;

public class StunUnit : MonoBehaviour {

	void OnDespawned () {
		Destroy(gameObject.GetComponent<StunUnit>());
	}

	public IEnumerator CoToggleStun (Unit unitToStun, bool stunned) {
		if (unitToStun.canBeStunned) {
			if (stunned) {
				// Stunning an already stunned unit does nothing; a unit that can fly is grounded
				// while stunned.
				if (!unitToStun.isStunned) {
					GameController.Instance.Shake (8f, .2f);
					AudioController.Play("stunImpact");
					SortingLayerExposed stunParticle = PoolManager.Pools["Pool"].Spawn("stunParticle").GetComponent<SortingLayerExposed>();
					stunParticle.transform.parent = GameController.Instance.unitAnchor.transform;
					stunParticle.transform.localPosition = unitToStun.transform.localPosition;
					stunParticle.order = GameController.Instance.layerManager.GetNextHighestSortingLayer() + 25;
					stunParticle.UpdateOrder ();
					unitToStun.isStunned = true;
					if (unitToStun.canFly) {
						unitToStun.isFlying = false;
					}
					if (unitToStun.unitType == Unit.UnitType.player) {
						GameController.Instance.RemoveChainMeter(true);
						GameController.Instance.activeAction = GameController.ActiveAction.idle;
						GameController.Instance.uiController.ToggleActiveButton();
						StartCoroutine(unitToStun.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.stun, 99));
					}
					if (unitToStun.SWF) {
						StartCoroutine(unitToStun.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.stun, 99));
					}
				}
			} else {
				// Lifting a stun does not check whether the unit was stunned, and restores flying
				// and idle animations each time.
				unitToStun.isStunned = false;
				if (unitToStun.canFly) {
					unitToStun.isFlying = true;
				}
				if (unitToStun.unitType == Unit.UnitType.player) {
					StartCoroutine(unitToStun.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.idle, 99));
				}								
				if (unitToStun.SWF) {
					StartCoroutine(unitToStun.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.idle, 99));
				}								
			}			
		}
		// This sits outside the canBeStunned check, so any toggle on a barell, stun or release,
		// kills it with the bomb death type.
		if (unitToStun.unitType == Unit.UnitType.barell) {
			GameController.Instance.StartCoroutine(GameController.Instance.CoKillUnit (unitToStun, Unit.DeathType.bomb));
		}
		// The only yield comes last, so every effect applies as soon as StartCoroutine is called.
		yield return null;
	}
	
}
