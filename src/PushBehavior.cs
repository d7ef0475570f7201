/*
 * Lets an enemy unit ram the player when standing orthogonally next to it. CheckIfCanPushPlayer
 * tests only the four adjacent tiles for the player, and Attack starts
 * CoCheckWithHowMuchPowerUnitCanPush for each adjacent side holding the player. That coroutine
 * counts and highlights the passable tiles in the ram direction and plays the leap effect at the
 * player's tile. It then clears the highlights and moves this unit with moveUnit.CoMove by the
 * counted distance. It waits on isBusy before setting the idle or idleStun animation.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PathologicalGames;

public class PushBehavior : MonoBehaviour {
	private Unit unit;
	private GameController gc;

	private void Awake() {
		unit = GetComponent<Unit>();
		gc = GameController.Instance.GetComponent<GameController>();
	}

	private void OnDespawned() {
		// Removes this behavior when the pooled object is despawned.
		Destroy(gameObject.GetComponent<PushBehavior>());
	}

	/// <summary>
	/// True when the player is on any of the four adjacent tiles; there is no range beyond one
	/// tile.
	/// </summary>
	public bool CheckIfCanPushPlayer() {
		var canPush = false;

		if (unit.x + 1 < gc.gridWidth && gc.grid[unit.x + 1, unit.y].unit != null && gc.grid[unit.x + 1, unit.y].unit == gc.player) {
			canPush = true;
		}

		if (unit.x - 1 >= 0 && gc.grid[unit.x - 1, unit.y].unit != null && gc.grid[unit.x - 1, unit.y].unit == gc.player) {
			canPush = true;
		}

		if (unit.y - 1 >= 0 && gc.grid[unit.x, unit.y - 1].unit != null && gc.grid[unit.x, unit.y - 1].unit == gc.player) {
			canPush = true;
		}

		if (unit.y + 1 < gc.gridHeight && gc.grid[unit.x, unit.y + 1].unit != null && gc.grid[unit.x, unit.y + 1].unit == gc.player) {
			canPush = true;
		}

		return canPush;
	}

	public void Attack() {
		if (unit.x + 1 < gc.gridWidth && gc.grid[unit.x + 1, unit.y].unit != null && gc.grid[unit.x + 1, unit.y].unit == gc.player) {
			StartCoroutine(CoCheckWithHowMuchPowerUnitCanPush(Unit.MoveDir.right));
		}

		if (unit.x - 1 >= 0 && gc.grid[unit.x - 1, unit.y].unit != null && gc.grid[unit.x - 1, unit.y].unit == gc.player) {
			StartCoroutine(CoCheckWithHowMuchPowerUnitCanPush(Unit.MoveDir.left));
		}

		if (unit.y - 1 >= 0 && gc.grid[unit.x, unit.y - 1].unit != null && gc.grid[unit.x, unit.y - 1].unit == gc.player) {
			StartCoroutine(CoCheckWithHowMuchPowerUnitCanPush(Unit.MoveDir.up));
		}

		if (unit.y + 1 < gc.gridHeight && gc.grid[unit.x, unit.y + 1].unit != null && gc.grid[unit.x, unit.y + 1].unit == gc.player) {
			StartCoroutine(CoCheckWithHowMuchPowerUnitCanPush(Unit.MoveDir.down));
		}
	}

	/// <summary>
	/// Horizontal rams turn the unit with the opposite side string; up and down keep its facing.
	/// </summary>
	public IEnumerator CoCheckWithHowMuchPowerUnitCanPush(Unit.MoveDir ramDir) {
		if (ramDir == Unit.MoveDir.left) {
			unit.Turn("right");
		} else if (ramDir == Unit.MoveDir.right) {
			unit.Turn("left");
		}

		var canAddPower = true;
		var x = 0;
		var y = 0;
		var power = 1;

		while (canAddPower) {
			switch (ramDir) {
				case Unit.MoveDir.up:
					y = -1;
					break;
				case Unit.MoveDir.down:
					y = 1;
					break;
				case Unit.MoveDir.left:
					x = -1;
					break;
				case Unit.MoveDir.right:
					x = 1;
					break;
			}

			// A tile counts as passable when it is inside the grid and normal, or lava while the
			// unit is flying. Units on the tile are not checked, so the player's own tile at power
			// 1 counts like any other. Example: with the player to the right and three normal
			// tiles before a wall, power stops at 4.
			if (unit.x + (x * power) < gc.gridWidth && unit.x + (x * power) >= 0 && unit.y + (y * power) < gc.gridHeight && unit.y + (y * power) >= 0 && (gc.grid[unit.x + (x * power), unit.y + (y * power)].type == Tile.Type.normal || gc.grid[unit.x + (x * power), unit.y + (y * power)].type == Tile.Type.lava && unit.isFlying)) {
				gc.grid[unit.x + (x * power), unit.y + (y * power)].ToggleSelectionSprite(true, true, Tile.SelectionType.push);
				power++;
			} else {
				yield return new WaitForSeconds(0.5f); // Delay leap

				canAddPower = false;
				unit.isBusy = true;

				if (unit.unitType != Unit.UnitType.enemyMimic) {
					StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.attack));
				}

				var leapParticle = PoolManager.Pools["Pool"].Spawn("leapParticle").GetComponent<SortingLayerExposed>();
				leapParticle.transform.parent = gc.tileAnchor.transform;
				leapParticle.transform.localPosition = gc.grid[gc.player.x, gc.player.y].transform.localPosition;
				leapParticle.order = gc.layerManager.GetNextHighestSortingLayer() + 25;
				leapParticle.UpdateOrder();
				AudioController.Play("jumpImpact");

				yield return new WaitForSeconds(0.1f); // Add small delay in the end of the leap

				foreach (var highlightedTile in from Tile tile in gc.grid where tile.isHighlighted select tile) {
					highlightedTile.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
				}

				unit.isBusy = true;

				// The move distance is power - 1, the number of passable tiles: 3 in the example,
				// 0 when even the player's tile fails the test. isBusy is set just before, and the
				// loop waits frame by frame until it is cleared.
				StartCoroutine(unit.moveUnit.CoMove(ramDir, power - 1));
				while (unit.isBusy) {
					yield return null;
				}

				// The final animation coroutine runs on the animation controller: idleStun when
				// canCrackAfterLeap is set, idle otherwise.
				if (unit.canCrackAfterLeap) {
					unit.animationController.StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.idleStun));
				} else {
					unit.animationController.StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.idle));
				}
			}
		}
	}
}
