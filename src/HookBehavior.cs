/*
 * Decides whether and in which direction an enemy unit can hook the player, then runs the hook.
 * CheckIfCanHookPlayer and Attack use the same four straight-line scans over gc.grid from the
 * unit's tile, up to ten tiles each way, ending at walls, other units or the grid edge. Attack
 * picks a direction from those scans and starts CoHookTarget. CoHookTarget highlights the tiles up
 * to the player and clears the highlights after half a second. It then marks the unit busy and
 * passes the distance to the player's hookUnit.CoHook.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PathologicalGames;
using DG.Tweening;

public class HookBehavior : MonoBehaviour {
	private Unit unit;
	private GameController gc;

	private void Awake() {
		unit = GetComponent<Unit>();
		gc = GameController.Instance.GetComponent<GameController>();
	}

	private void OnDespawned() {
		// Removes this behavior when the pooled object is despawned, so a reused unit does not
		// keep it.
		Destroy(gameObject.GetComponent<HookBehavior>());
	}

	/// <summary>
	/// Returns true if any of the four lines reaches the player within ten tiles before a wall,
	/// another unit or the grid edge. A scan keeps going past the player's tile, which does not
	/// change the result.
	/// </summary>
	public bool CheckIfCanHookPlayer() {
		var canHook = false;
		var canAddPower = true;
		// Scans right with p from 1 to 10. canAddPower turns false at the first wall, non-player
		// unit or out-of-bounds tile, and every later step is skipped.
		for (var p = 1; p < 11; p++) {
			if (unit.x + p < gc.gridWidth && canAddPower) {
				if (gc.grid[unit.x + p, unit.y].type != Tile.Type.wall) {
					if (gc.grid[unit.x + p, unit.y].unit == null) {
					} else if (gc.grid[unit.x + p, unit.y].unit == gc.player) {
						canHook = true;
					} else if (gc.grid[unit.x + p, unit.y].unit != null) {
						canAddPower = false;
					}
				} else {
					canAddPower = false;
				}
			} else {
				canAddPower = false;
			}
		}

		// canAddPower is reset before each direction so a block on one side does not end the next
		// scan. The left, up (y - p) and down (y + p) scans below follow the same rules.
		canAddPower = true;
		for (var p = 1; p < 11; p++) {
			if (unit.x - p >= 0 && canAddPower) {
				if (gc.grid[unit.x - p, unit.y].type != Tile.Type.wall) {
					if (gc.grid[unit.x - p, unit.y].unit == null) {
					} else if (gc.grid[unit.x - p, unit.y].unit == gc.player) {
						canHook = true;
					} else if (gc.grid[unit.x - p, unit.y].unit != null) {
						canAddPower = false;
					}
				} else {
					canAddPower = false;
				}
			} else {
				canAddPower = false;
			}
		}

		canAddPower = true;
		for (var p = 1; p < 11; p++) {
			if (unit.y - p >= 0 && canAddPower) {
				if (gc.grid[unit.x, unit.y - p].type != Tile.Type.wall) {
					if (gc.grid[unit.x, unit.y - p].unit == null) {
					} else if (gc.grid[unit.x, unit.y - p].unit == gc.player) {
						canHook = true;
					} else if (gc.grid[unit.x, unit.y - p].unit != null) {
						canAddPower = false;
					}
				} else {
					canAddPower = false;
				}
			} else {
				canAddPower = false;
			}
		}

		canAddPower = true;
		for (var p = 1; p < 11; p++) {
			if (unit.y + p < gc.gridHeight && canAddPower) {
				if (gc.grid[unit.x, unit.y + p].type != Tile.Type.wall) {
					if (gc.grid[unit.x, unit.y + p].unit == null) {
					} else if (gc.grid[unit.x, unit.y + p].unit == gc.player) {
						canHook = true;
					} else if (gc.grid[unit.x, unit.y + p].unit != null) {
						canAddPower = false;
					}
				} else {
					canAddPower = false;
				}
			} else {
				canAddPower = false;
			}
		}

		return canHook;
	}

	/// <summary>
	/// Repeats the four scans of CheckIfCanHookPlayer but records a direction instead of a flag.
	/// Scans run right, left, up, down, and each hit overwrites dir, so the last scan to reach the
	/// player wins.
	/// </summary>
	public void Attack() {
		var canAddPower = true;
		// dir starts as down and stays down when no scan reaches the player.
		var dir = Unit.MoveDir.down;
		for (var p = 1; p < 11; p++) {
			if (unit.x + p < gc.gridWidth && canAddPower) {
				if (gc.grid[unit.x + p, unit.y].type != Tile.Type.wall) {
					if (gc.grid[unit.x + p, unit.y].unit == null) {
					} else if (gc.grid[unit.x + p, unit.y].unit == gc.player) {
						dir = Unit.MoveDir.right;
					} else if (gc.grid[unit.x + p, unit.y].unit != null) {
						canAddPower = false;
					}
				} else {
					canAddPower = false;
				}
			} else {
				canAddPower = false;
			}
		}

		canAddPower = true;
		for (var p = 1; p < 11; p++) {
			if (unit.x - p >= 0 && canAddPower) {
				if (gc.grid[unit.x - p, unit.y].type != Tile.Type.wall) {
					if (gc.grid[unit.x - p, unit.y].unit == null) {
					} else if (gc.grid[unit.x - p, unit.y].unit == gc.player) {
						dir = Unit.MoveDir.left;
					} else if (gc.grid[unit.x - p, unit.y].unit != null) {
						canAddPower = false;
					}
				} else {
					canAddPower = false;
				}
			} else {
				canAddPower = false;
			}
		}

		canAddPower = true;
		for (var p = 1; p < 11; p++) {
			if (unit.y - p >= 0 && canAddPower) {
				if (gc.grid[unit.x, unit.y - p].type != Tile.Type.wall) {
					if (gc.grid[unit.x, unit.y - p].unit == null) {
					} else if (gc.grid[unit.x, unit.y - p].unit == gc.player) {
						dir = Unit.MoveDir.up;
					} else if (gc.grid[unit.x, unit.y - p].unit != null) {
						canAddPower = false;
					}
				} else {
					canAddPower = false;
				}
			} else {
				canAddPower = false;
			}
		}

		canAddPower = true;
		for (var p = 1; p < 11; p++) {
			if (unit.y + p < gc.gridHeight && canAddPower) {
				if (gc.grid[unit.x, unit.y + p].type != Tile.Type.wall) {
					if (gc.grid[unit.x, unit.y + p].unit == null) {
					} else if (gc.grid[unit.x, unit.y + p].unit == gc.player) {
						dir = Unit.MoveDir.down;
					} else if (gc.grid[unit.x, unit.y + p].unit != null) {
						canAddPower = false;
					}
				} else {
					canAddPower = false;
				}
			} else {
				canAddPower = false;
			}
		}

		StartCoroutine(CoHookTarget(dir));
	}

	/// <summary>
	/// Horizontal hooks turn the unit to face the hook side; up and down hooks keep the current
	/// facing.
	/// </summary>
	private IEnumerator CoHookTarget(Unit.MoveDir hookDir) {
		if (hookDir == Unit.MoveDir.left || hookDir == Unit.MoveDir.right) {
			unit.Turn(hookDir.ToString());
		}

		var canAddPower = true;
		var x = 0;
		var y = 0;
		// power is the distance being tested, starting at the adjacent tile.
		var power = 1;

		while (canAddPower) {
			switch (hookDir) {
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

			// Unlike the scans, this walk checks only the grid bounds and whether the tile holds
			// the player, not walls or other units. Each passed tile is highlighted and power
			// grows by one. Example: with the player three tiles to the right, the tiles at power
			// 1 and 2 are highlighted and the walk stops at power 3.
			if (unit.x + (x * power) < gc.gridWidth && unit.x + (x * power) >= 0 && unit.y + (y * power) < gc.gridHeight && unit.y + (y * power) >= 0 && gc.grid[unit.x + (x * power), unit.y + (y * power)].unit != gc.player) {
				gc.grid[unit.x + (x * power), unit.y + (y * power)].ToggleSelectionSprite(true, true, Tile.SelectionType.hook);
				power++;
			} else {
				// The stopping tile is highlighted too and shown for half a second. Then every
				// highlighted tile on the grid is cleared.
				gc.grid[unit.x + (x * power), unit.y + (y * power)].ToggleSelectionSprite(true, true, Tile.SelectionType.hook);
				yield return new WaitForSeconds(0.5f);
				foreach (var highlightedTile in from Tile tile in gc.grid where tile.isHighlighted select tile) {
					highlightedTile.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
				}

				canAddPower = false;
				// The unit is marked busy before the player's hook coroutine starts. CoHook
				// receives the direction, the final power (the player's distance, 3 in the
				// example) and this unit, and it runs on this component.
				unit.isBusy = true;

				StartCoroutine(gc.player.hookUnit.CoHook(hookDir, power, unit));
			}
		}
	}
}
