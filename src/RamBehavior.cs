/*
 * Lets a unit charge in a straight line at the player. CheckIfCanRamPlayer and Attack run the same
 * four row and column scans of up to ten tiles from the unit. Each scan stops at the grid edge, a
 * wall, or lava for a non-flying unit. The check returns whether the player lies on any open line,
 * and Attack uses the same scans to pick a direction. Attack then starts
 * CoCheckWithHowMuchPowerUnitCanRam, which highlights the tiles ahead, plays the charge effects
 * and moves the unit by the number of highlighted tiles. With no player in line, Attack falls back
 * to charging down.
 */
using System.Collections;
using UnityEngine;
using PathologicalGames;

public class RamBehavior : MonoBehaviour {

	private Unit unit;

	private GameController gc;


	void Awake() {
		unit = GetComponent<Unit> ();
		gc = GameController.Instance.GetComponent<GameController> ();
	}

	/// <summary>
	/// Removes this component when the pooled object is despawned, so the object comes back from
	/// the pool without ram behaviour.
	/// </summary>
	void OnDespawned() {
		Destroy (gameObject.GetComponent<RamBehavior> ());
	}

	/// <summary>
	/// Each direction's loop keeps running after validRoute turns false but does nothing more, so
	/// one blocking tile ends that direction. Units other than the player neither block nor count,
	/// and lava blocks only when isFlying is false. Example: with the unit at x=2, lava at x=4 and
	/// the player at x=6, a walker gets no sight to the right but a flyer does.
	/// </summary>
	public bool CheckIfCanRamPlayer() {
		bool playerInSight = false;

		bool validRoute = true;

		for (int i = 1; i < 11; i++) {
			if (unit.x + i < gc.gridWidth && validRoute == true) {
				if (gc.grid [unit.x + i, unit.y].type != Tile.Type.wall) {
					
						if (gc.grid [unit.x + i, unit.y].type == Tile.Type.lava && unit.isFlying == false) {
							validRoute = false;
						} else {
							if (gc.grid [unit.x + i, unit.y].unit != null && gc.grid [unit.x + i, unit.y].unit == gc.player)
								playerInSight = true;

					
					
						}
					
				} else {
					validRoute = false;
				
				}
			} else {
				validRoute = false;
			
			}
		}

		// Reset before each new direction, since the previous scan may have ended false.
		validRoute = true;

		for (int i = 1; i < 11; i++) {
			if (unit.x - i >= 0 && validRoute == true) {
				if (gc.grid [unit.x - i, unit.y].type != Tile.Type.wall) {
					
						if (gc.grid [unit.x - i, unit.y].type == Tile.Type.lava && unit.isFlying == false) {
							validRoute = false;
						} else {
							if (gc.grid [unit.x - i, unit.y].unit != null && gc.grid [unit.x - i, unit.y].unit == gc.player)
								playerInSight = true;

					
					
						}
					
				} else {
					validRoute = false;
				
				}
			} else {
				validRoute = false;
			
			}
		}


		validRoute = true;

		for (int i = 1; i < 11; i++) {
			if (unit.y - i >= 0 && validRoute == true) {
				if (gc.grid [unit.x, unit.y - i].type != Tile.Type.wall) {
					
						if (gc.grid [unit.x, unit.y - i].type == Tile.Type.lava && unit.isFlying == false) {
							validRoute = false;
						} else {
							if (gc.grid [unit.x, unit.y - i].unit != null && gc.grid [unit.x, unit.y - i].unit == gc.player)
								playerInSight = true;

							
						}
					
				} else {
					validRoute = false;
				
				}
			} else {
				validRoute = false;
			
			}
		}

		validRoute = true;

		for (int i = 1; i < 11; i++) {
			if (unit.y + i < gc.gridHeight && validRoute == true) {
				if (gc.grid [unit.x, unit.y + i].type != Tile.Type.wall) {
					
						if (gc.grid [unit.x, unit.y + i].type == Tile.Type.lava && unit.isFlying == false) {
							validRoute = false;
						} else {
							if (gc.grid [unit.x, unit.y + i].unit != null && gc.grid [unit.x, unit.y + i].unit == gc.player)
								playerInSight = true;

					
					
						}
					
				} else {
					validRoute = false;
				
				}
			} else {
				validRoute = false;
			
			}
		}

		return playerInSight;
	}


	public void Attack() {
		bool validRoute = true;
		// Defaults to down. Each later scan that sees the player overwrites the choice, in the
		// order right, left, up, down.
		Unit.MoveDir ramDir = Unit.MoveDir.down;

		for (int i = 1; i < 11; i++) {
			if (unit.x + i < gc.gridWidth && validRoute == true) {
				if (gc.grid [unit.x + i, unit.y].type != Tile.Type.wall) {
					
					if (gc.grid [unit.x + i, unit.y].type == Tile.Type.lava && unit.isFlying == false) {
						validRoute = false;
					} else {
						if (gc.grid [unit.x + i, unit.y].unit != null && gc.grid [unit.x + i, unit.y].unit == gc.player)
							ramDir = Unit.MoveDir.right;

						
						
					}
					
				} else {
					validRoute = false;
					
				}
			} else {
				validRoute = false;
				
			}
		}

		validRoute = true;

		for (int i = 1; i < 11; i++) {
			if (unit.x - i >= 0 && validRoute == true) {
				if (gc.grid [unit.x - i, unit.y].type != Tile.Type.wall) {
					
					if (gc.grid [unit.x - i, unit.y].type == Tile.Type.lava && unit.isFlying == false) {
						validRoute = false;
					} else {
						if (gc.grid [unit.x - i, unit.y].unit != null && gc.grid [unit.x - i, unit.y].unit == gc.player)
							ramDir = Unit.MoveDir.left;

						
						
					}
					
				} else {
					validRoute = false;
					
				}
			} else {
				validRoute = false;
				
			}
		}


		validRoute = true;

		for (int i = 1; i < 11; i++) {
			if (unit.y - i >= 0 && validRoute == true) {
				if (gc.grid [unit.x, unit.y - i].type != Tile.Type.wall) {
					
					if (gc.grid [unit.x, unit.y - i].type == Tile.Type.lava && unit.isFlying == false) {
						validRoute = false;
					} else {
						if (gc.grid [unit.x, unit.y - i].unit != null && gc.grid [unit.x, unit.y - i].unit == gc.player)
							ramDir = Unit.MoveDir.up;

						
					}
					
				} else {
					validRoute = false;
					
				}
			} else {
				validRoute = false;
				
			}
		}

		validRoute = true;

		for (int i = 1; i < 11; i++) {
			if (unit.y + i < gc.gridHeight && validRoute == true) {
				if (gc.grid [unit.x, unit.y + i].type != Tile.Type.wall) {
					
					if (gc.grid [unit.x, unit.y + i].type == Tile.Type.lava && unit.isFlying == false) {
						validRoute = false;
					} else {
						if (gc.grid [unit.x, unit.y + i].unit != null && gc.grid [unit.x, unit.y + i].unit == gc.player)
							ramDir = Unit.MoveDir.down;

						
						
					}
					
				} else {
					validRoute = false;
					
				}
			} else {
				validRoute = false;
				
			}
		}

		// The charge length is worked out later from tile types alone, not from these scans.
		StartCoroutine (CoCheckWithHowMuchPowerUnitCanRam (ramDir));
	}


	private IEnumerator CoCheckWithHowMuchPowerUnitCanRam(Unit.MoveDir ramDir) {

		// Only horizontal charges turn the unit; up and down keep its facing.
		if (ramDir == Unit.MoveDir.left || ramDir == Unit.MoveDir.right)
			unit.Turn (ramDir.ToString ());

		bool canAddPower = true;



		int x = 0;
		int y = 0;

		int power = 1;

		// Each pass tests the tile that lies power steps away. The whole highlight run happens in
		// one frame, since that branch never yields. Example: a unit at x=3 charging right, with
		// normal tiles at 4 and 5 and a wall at 6, highlights two tiles, leaves power at 3 and
		// moves 3 - 1 = 2 tiles.
		while(canAddPower) {
			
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

			default:
				break;
			}

			// Only normal tiles, or lava when the unit flies, extend the charge; operator
			// precedence groups the lava test with isFlying. Occupants are not checked here, so
			// the player's tile counts as a step.
			if (unit.x + (x * power) < gc.gridWidth && unit.x + (x * power) >= 0 && unit.y + (y * power) < gc.gridHeight && unit.y + (y * power) >= 0
				&& (gc.grid [unit.x + (x * power), unit.y + (y * power)].type == Tile.Type.normal || gc.grid [unit.x + (x * power), unit.y + (y * power)].type == Tile.Type.lava && unit.isFlying == true)) {
					gc.grid [unit.x + (x * power), unit.y + (y * power)].ToggleSelectionSprite (true, true, Tile.SelectionType.push);
					power++;
			} else {
				yield return new WaitForSeconds (0.5f);

				canAddPower = false;

				unit.isBusy = true;
				if (unit.unitType != Unit.UnitType.enemyMimic)
					StartCoroutine (unit.animationController.CoChangeEnemyAnimation (AnimationController.EnemyAnimation.attack, 99));

				yield return new WaitForSeconds (0.2f);

				SortingLayerExposed leapParticle = PoolManager.Pools ["Pool"].Spawn ("leapParticle").GetComponent<SortingLayerExposed>();
				leapParticle.transform.parent = gc.tileAnchor.transform;
				leapParticle.transform.localPosition = gc.grid [unit.x, unit.y].transform.localPosition;
				// Draws the particle above everything the layer manager currently holds.
				leapParticle.order = gc.layerManager.GetNextHighestSortingLayer () + 25;
				leapParticle.UpdateOrder (0);

				AudioController.Play ("jumpImpact");

				yield return new WaitForSeconds (0.1f);

				// Clears every highlighted tile on the grid, not only the tiles this charge
				// marked.
				foreach (Tile t in gc.grid) {
					if (t.isHighlighted == true)
						t.ToggleSelectionSprite (false, false, Tile.SelectionType.empty);
				}

				// power started at 1 and rose once per highlighted tile, so power - 1 is the
				// number of tiles to move.
				StartCoroutine (unit.moveUnit.CoMove (ramDir, (power - 1), 99));
			}									
		}
	}
}
