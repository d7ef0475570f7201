/*
 * Lets an enemy unit block the player by dropping a barrel on the tile next to it, on the side
 * facing the player. CheckIfCanSeePlayer and Attack scan up to ten tiles in each of the four
 * directions. Walls and the grid edge block sight, but among units only those flagged isObstacle
 * do. Attack then checks that the adjacent tile toward the player is a free normal tile; if the
 * player is not seen or that tile is unusable, it falls back to ai.CoMoveTo(gc.player). Otherwise
 * CoObstruct plays the attack, waits half a second, spawns and registers a pooled Unit as a barrel
 * on that tile, and clears the busy flags.
 */
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using DG.Tweening;

public class ObstructorBehavior : MonoBehaviour {
	private Unit unit;
	private AI ai;
	private GameController gc;

	private void Awake() {
		unit = GetComponent<Unit>();
		ai = GetComponent<AI>();
		gc = GameController.Instance.GetComponent<GameController>();
	}

	private void OnDespawned() {
		// Removes this behavior when the pooled object is despawned.
		Destroy(gameObject.GetComponent<ObstructorBehavior>());
	}

	/// <summary>
	/// Returns true if the player sits on any of the four lines within ten tiles before a wall, an
	/// obstacle unit or the grid edge.
	/// </summary>
	public bool CheckIfCanSeePlayer() {
		var canSee = false;
		var canAddPower = true;
		for (var p = 1; p < 11; p++) {
			if (unit.x + p < gc.gridWidth && canAddPower) {
				if (gc.grid[unit.x + p, unit.y].type != Tile.Type.wall) {
					if (gc.grid[unit.x + p, unit.y].unit == null) {
					} else if (gc.grid[unit.x + p, unit.y].unit == gc.player) {
						canSee = true;
					} else if (gc.grid[unit.x + p, unit.y].unit.isObstacle) {
						canAddPower = false;
					}
				} else {
					canAddPower = false;
				}
			} else {
				canAddPower = false;
			}
		}

		// Reset for each direction; the left, up and down scans below follow the same rules.
		canAddPower = true;
		for (var p = 1; p < 11; p++) {
			if (unit.x - p >= 0 && canAddPower) {
				if (gc.grid[unit.x - p, unit.y].type != Tile.Type.wall) {
					if (gc.grid[unit.x - p, unit.y].unit == null) {
					} else if (gc.grid[unit.x - p, unit.y].unit == gc.player) {
						canSee = true;
					} else if (gc.grid[unit.x - p, unit.y].unit.isObstacle) {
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
						canSee = true;
					} else if (gc.grid[unit.x, unit.y - p].unit.isObstacle) {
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
						canSee = true;
					} else if (gc.grid[unit.x, unit.y + p].unit.isObstacle) {
						canAddPower = false;
					}
				} else {
					canAddPower = false;
				}
			} else {
				canAddPower = false;
			}
		}

		return canSee;
	}

	/// <summary>
	/// Runs the same scans as CheckIfCanSeePlayer while recording in dir the line where the player
	/// was seen. Scans run right, left, up, down, and a later hit overwrites an earlier one. dir
	/// defaults to down, which only matters if canSee stays false, and then the unit moves instead.
	/// </summary>
	public void Attack() {
		var canSee = false;
		var canAddPower = true;
		var dir = Unit.MoveDir.down;
		for (var p = 1; p < 11; p++) {
			if (unit.x + p < gc.gridWidth && canAddPower) {
				if (gc.grid[unit.x + p, unit.y].type != Tile.Type.wall) {
					if (gc.grid[unit.x + p, unit.y].unit == null) {
					} else if (gc.grid[unit.x + p, unit.y].unit == gc.player) {
						canSee = true;
						dir = Unit.MoveDir.right;
					} else if (gc.grid[unit.x + p, unit.y].unit.isObstacle) {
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
						canSee = true;
						dir = Unit.MoveDir.left;
					} else if (gc.grid[unit.x - p, unit.y].unit.isObstacle) {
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
						canSee = true;
						dir = Unit.MoveDir.up;
					} else if (gc.grid[unit.x, unit.y - p].unit.isObstacle) {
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
						canSee = true;
						dir = Unit.MoveDir.down;
					} else if (gc.grid[unit.x, unit.y + p].unit.isObstacle) {
						canAddPower = false;
					}
				} else {
					canAddPower = false;
				}
			} else {
				canAddPower = false;
			}
		}

		// The barrel tile is the one directly next to the unit toward the player; it must be
		// inside the grid, of type normal and empty. Example: with the player seen up and the unit
		// at (4, 0), y - 1 is -1, so canObstruct stays false and the unit moves toward the player.
		var canObstruct = false;
		switch (dir) {
			case Unit.MoveDir.up:
				if (unit.y - 1 >= 0 && gc.grid[unit.x, unit.y - 1].type == Tile.Type.normal && gc.grid[unit.x, unit.y - 1].unit == null) {
					canObstruct = true;
				}

				break;
			case Unit.MoveDir.down:
				if (unit.y + 1 < gc.gridHeight && gc.grid[unit.x, unit.y + 1].type == Tile.Type.normal && gc.grid[unit.x, unit.y + 1].unit == null) {
					canObstruct = true;
				}

				break;
			case Unit.MoveDir.left:
				if (unit.x - 1 >= 0 && gc.grid[unit.x - 1, unit.y].type == Tile.Type.normal && gc.grid[unit.x - 1, unit.y].unit == null) {
					canObstruct = true;
				}

				break;
			case Unit.MoveDir.right:
				if (unit.x + 1 < gc.gridWidth && gc.grid[unit.x + 1, unit.y].type == Tile.Type.normal && gc.grid[unit.x + 1, unit.y].unit == null) {
					canObstruct = true;
				}

				break;
		}

		// Both fallbacks start the AI move toward the player as a coroutine on this component.
		if (!canSee) {
			print("can't see");
			StartCoroutine(ai.CoMoveTo(gc.player));
		} else if (!canObstruct) {
			print("can't obstruct");
			StartCoroutine(ai.CoMoveTo(gc.player));
		} else {
			StartCoroutine(CoObstruct(dir));
		}
	}

	/// <summary>
	/// For horizontal directions the unit is turned with the opposite side string: left gives
	/// "right" and right gives "left".
	/// </summary>
	private IEnumerator CoObstruct(Unit.MoveDir dir) {
		if (dir == Unit.MoveDir.left) {
			unit.Turn("right");
		} else if (dir == Unit.MoveDir.right) {
			unit.Turn("left");
		}

		// x and y become the one-tile offset toward dir. The particle, the barrel and the rune
		// check all use unit.x + x, unit.y + y.
		var x = 0;
		var y = 0;
		switch (dir) {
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

		// Mimic units skip the attack animation change.
		if (unit.unitType != Unit.UnitType.enemyMimic) {
			StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.attack));
		}

		// CoIdle runs alongside and returns the animation to idle 0.9 seconds from here, about 0.4
		// seconds after the barrel appears.
		StartCoroutine(CoIdle());

		yield return new WaitForSeconds(0.5f); // Delay leap

		// The leap particle is parented to the tile anchor at the barrel tile and drawn 25 sorting
		// orders above the next highest layer.
		var leapParticle = PoolManager.Pools["Pool"].Spawn("leapParticle").GetComponent<SortingLayerExposed>();
		leapParticle.transform.parent = gc.tileAnchor.transform;
		leapParticle.transform.localPosition = gc.grid[unit.x + x, unit.y + y].transform.localPosition;
		leapParticle.order = gc.layerManager.GetNextHighestSortingLayer() + 25;
		leapParticle.UpdateOrder();
		AudioController.Play("jumpImpact");

		// The barrel is a pooled "Unit" object placed at the grid coordinates, lifted by
		// unitTileOffset and sorted two orders above its tile's sprite.
		var barrelUnit = PoolManager.Pools["Pool"].Spawn("Unit").GetComponent<Unit>();
		barrelUnit.transform.parent = gc.unitAnchor;
		barrelUnit.transform.localPosition = new Vector3(gc.gridXPos[unit.x + x], gc.gridYPos[unit.y + y] + gc.unitTileOffset, 0);
		barrelUnit.sprite.SetSprite("barell");
		barrelUnit.sprite.color = new Color(1f, 1f, 1f, 1f);
		barrelUnit.sprite.scale = new Vector3(1f, 1f, 1f);
		barrelUnit.sprite.SortingOrder = gc.grid[unit.x + x, unit.y + y].sprite.SortingOrder + 2;
		// Setting the tile's unit lets grid scans find the barrel. isObstacle makes it end this
		// class's sight scans.
		gc.grid[unit.x + x, unit.y + y].unit = barrelUnit;
		barrelUnit.ID = gc.GetID();
		barrelUnit.x = unit.x + x;
		barrelUnit.y = unit.y + y;
		barrelUnit.canBeStunned = false;
		barrelUnit.isObstacle = true;
		barrelUnit.name = "Barell / " + barrelUnit.ID;
		// A barrel landing on a rune tile starts that tile's CoSwitch on this component.
		if (gc.grid[barrelUnit.x, barrelUnit.y].hasRune) {
			StartCoroutine(gc.grid[barrelUnit.x, barrelUnit.y].GetComponent<RuneTile>().CoSwitch());
		}

		// The pooled object gets fresh MoveUnit, StunUnit, PushUnit and HookUnit components; only
		// MoveUnit and HookUnit have their unit field set here.
		barrelUnit.moveUnit = barrelUnit.gameObject.AddComponent<MoveUnit>();
		barrelUnit.moveUnit.unit = barrelUnit;
		barrelUnit.stunUnit = barrelUnit.gameObject.AddComponent<StunUnit>();
		barrelUnit.pushUnit = barrelUnit.gameObject.AddComponent<PushUnit>();
		barrelUnit.hookUnit = barrelUnit.gameObject.AddComponent<HookUnit>();
		barrelUnit.hookUnit.unit = barrelUnit;
		barrelUnit.unitType = Unit.UnitType.barell;
		// The barrel joins gc.units. Both busy flags are cleared last, so the obstructor stays
		// busy until the barrel is fully registered.
		gc.units.Add(barrelUnit);
		barrelUnit.isBusy = false;
		unit.isBusy = false;
	}

	/// <summary>
	/// Waits 0.9 seconds, then switches the unit back to the idle enemy animation.
	/// </summary>
	private IEnumerator CoIdle() {
		yield return new WaitForSeconds(0.9f);
		StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.idle));
	}
}
