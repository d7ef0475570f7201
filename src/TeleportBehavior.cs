/*
 * Lets a unit swap places with the player when they share a row or column.
 * CheckIfCanTeleportPlayer and Attack run the same four scans of up to ten tiles. In each scan,
 * empty tiles and non-obstacle units are passed, while a wall, the grid edge or an obstacle unit
 * ends that direction. Once the player is found the remaining directions are skipped, so Attack
 * starts CoTeleport at most once per call. CoTeleport swaps the two units' transforms, grid cells
 * and coordinates, then redoes sorting, effects and rune switches at the new tiles, handles lava
 * under the player, and clears the unit's busy flag at the end.
 */
using System.Collections;
using UnityEngine;
using PathologicalGames;

public class TeleportBehavior : MonoBehaviour {

	private Unit unit;

	private GameController gc;

	void Awake() {
		unit = GetComponent<Unit> ();
		gc = GameController.Instance.GetComponent<GameController> ();
	}

	/// <summary>
	/// Drops this component when the pooled object is despawned.
	/// </summary>
	void OnDespawned() {
		Destroy (gameObject.GetComponent<TeleportBehavior> ());
	}

	/// <summary>
	/// Unlike the ram scan, lava does not stop a line here; only walls, the edge and units whose
	/// isObstacle is set do. Example: a unit at x=1, with an empty tile at x=2, a non-obstacle unit
	/// at x=3 and the player at x=5, returns true, but an obstacle at x=3 ends that direction
	/// without sight.
	/// </summary>
	public bool CheckIfCanTeleportPlayer() {
		bool playerInSight = false;
		bool validLine = true;



		for (int i = 1; i < 11; i++)
		if (unit.x + i < gc.gridWidth && validLine == true) {

				if (gc.grid [unit.x + i, unit.y].type != Tile.Type.wall) {

					// For an empty tile the continue skips the remaining checks and leaves
					// validLine untouched, so the scan goes on.
					if (gc.grid [unit.x + i, unit.y].unit == null)
						continue;

					
						if (gc.grid [unit.x + i, unit.y].unit == gc.player) {
					
							playerInSight = true;
							validLine = false;
						} else if (gc.grid [unit.x + i, unit.y].unit.isObstacle == true)
							validLine = false;

				} else {
					validLine = false;

				}

		} else {
			validLine = false;

		}


		// Reset for each direction. From the second loop on, the playerInSight test stops further
		// scanning once the player is found.
		validLine = true;

		for (int i = 1; i < 11; i++) {
			if (unit.x - i >= 0 && validLine == true && playerInSight == false) {

				if (gc.grid [unit.x - i, unit.y].type != Tile.Type.wall) {

					if (gc.grid [unit.x - i, unit.y].unit == null)
						continue;

					if (gc.grid [unit.x - i, unit.y].unit == gc.player) {

						playerInSight = true;
						validLine = false;
					} else if (gc.grid [unit.x - i, unit.y].unit.isObstacle == true)
						validLine = false;

				} else {
					validLine = false;

				}

			} else {
				validLine = false;

			}
		}



		validLine = true;

		for (int i = 1; i < 11; i++)
		if (unit.y - i >= 0 && validLine == true && playerInSight == false) {

				if (gc.grid [unit.x, unit.y - i].type != Tile.Type.wall) {

					if (gc.grid [unit.x, unit.y - i].unit == null)
						continue;

					if (gc.grid [unit.x, unit.y - i].unit == gc.player) {

						playerInSight = true;
						validLine = false;
					} else if (gc.grid [unit.x, unit.y - i].unit.isObstacle == true)
						validLine = false;

				} else {
					validLine = false;

				}

		} else {
			validLine = false;

		}

		validLine = true;


		for (int i = 1; i < 11; i++)
		if (unit.y + i < gc.gridHeight && validLine == true && playerInSight == false) {

				if (gc.grid [unit.x, unit.y + i].type != Tile.Type.wall) {

					if (gc.grid [unit.x, unit.y + i].unit == null)
						continue;

					if (gc.grid [unit.x, unit.y + i].unit == gc.player) {

						playerInSight = true;
						validLine = false;
					} else if (gc.grid [unit.x, unit.y + i].unit.isObstacle == true)
						validLine = false;

				} else {
					validLine = false;

				}

		} else {
			validLine = false;

		}


		return playerInSight;
	}


	public void Attack() {
		bool playerInSight = false;
		bool validLine = true;



		for (int i = 1; i < 11; i++)
			if (unit.x + i < gc.gridWidth && validLine == true) {

				if (gc.grid [unit.x + i, unit.y].type != Tile.Type.wall) {

					if (gc.grid [unit.x + i, unit.y].unit == null)
						continue;


					if (gc.grid [unit.x + i, unit.y].unit == gc.player) {

						playerInSight = true;
						validLine = false;
						// Starting the coroutine here and clearing validLine ends this direction,
						// and playerInSight bars the later ones, so only one swap starts.
						StartCoroutine (CoTeleport (gc.player));
					} else if (gc.grid [unit.x + i, unit.y].unit.isObstacle == true)
						validLine = false;

				} else {
					validLine = false;

				}

			} else {
				validLine = false;

			}


		validLine = true;

		for (int i = 1; i < 11; i++) {
			if (unit.x - i >= 0 && validLine == true && playerInSight == false) {

				if (gc.grid [unit.x - i, unit.y].type != Tile.Type.wall) {

					if (gc.grid [unit.x - i, unit.y].unit == null)
						continue;

					if (gc.grid [unit.x - i, unit.y].unit == gc.player) {

						playerInSight = true;
						validLine = false;
						StartCoroutine (CoTeleport (gc.player));
					} else if (gc.grid [unit.x - i, unit.y].unit.isObstacle == true)
						validLine = false;

				} else {
					validLine = false;

				}

			} else {
				validLine = false;

			}
		}


		validLine = true;

		for (int i = 1; i < 11; i++)
			if (unit.y - i >= 0 && validLine == true && playerInSight == false) {

				if (gc.grid [unit.x, unit.y - i].type != Tile.Type.wall) {

					if (gc.grid [unit.x, unit.y - i].unit == null)
						continue;

					if (gc.grid [unit.x, unit.y - i].unit == gc.player) {

						playerInSight = true;
						validLine = false;
						StartCoroutine (CoTeleport (gc.player));
					} else if (gc.grid [unit.x, unit.y - i].unit.isObstacle == true)
						validLine = false;

				} else {
					validLine = false;

				}

			} else {
				validLine = false;

			}

		validLine = true;


		for (int i = 1; i < 11; i++)
			if (unit.y + i < gc.gridHeight && validLine == true && playerInSight == false) {

				if (gc.grid [unit.x, unit.y + i].type != Tile.Type.wall) {

					if (gc.grid [unit.x, unit.y + i].unit == null)
						continue;

					if (gc.grid [unit.x, unit.y + i].unit == gc.player) {

						playerInSight = true;
						validLine = false;
						StartCoroutine (CoTeleport (gc.player));
					} else if (gc.grid [unit.x, unit.y + i].unit.isObstacle == true)
						validLine = false;

				} else {
					validLine = false;

				}

			} else {
				validLine = false;

			}



	}

	private IEnumerator CoTeleport(Unit target) {

		// Only flying enemies play the attack animation and wait before the swap; other types swap
		// at once.
		if (unit.unitType == Unit.UnitType.enemyFlying) {
			StartCoroutine (unit.animationController.CoChangeEnemyAnimation (AnimationController.EnemyAnimation.attack, 99));

			yield return new WaitForSeconds (0.3f);
		}

		// Both transforms and the two grid cells below use the old coordinates, so they must run
		// before x and y are exchanged. Example: with the unit at (2,5) and the player at (6,5),
		// the player goes on grid[2,5] and the unit on grid[6,5], then player.x becomes 2 and
		// unit.x becomes 6.
		target.transform.localPosition = new Vector3 (gc.gridXPos [unit.x] , gc.gridYPos [unit.y] + gc.unitTileOffset, 0);
		transform.localPosition = new Vector3 (gc.gridXPos [target.x], gc.gridYPos [target.y] + gc.unitTileOffset, 0);


		gc.grid [unit.x, unit.y].unit = target;
		gc.grid [target.x, target.y].unit = unit;


		int targetX = target.x;
		int targetY = target.y;

		target.x = unit.x;
		target.y = unit.y;

		unit.x = targetX;
		unit.y = targetY;

		// Sorting orders sit two above the new tile's sprite, the same value used for the SWF
		// renderers further down.
		target.sprite.SortingOrder = gc.grid [target.x, target.y].sprite.SortingOrder + 2;
		unit.sprite.SortingOrder = gc.grid [unit.x, unit.y].sprite.SortingOrder + 2;


		SortingLayerExposed teleportParticle = PoolManager.Pools ["Pool"].Spawn ("teleportParticle").GetComponent<SortingLayerExposed>();
		teleportParticle.transform.parent = gc.unitAnchor.transform;
		// Both transforms have already moved, so the first particle marks the player's new tile
		// and the second marks this unit's new tile.
		teleportParticle.transform.position = target.transform.position;
		teleportParticle.order = gc.grid [target.x, target.y].sprite.SortingOrder + 10;
		teleportParticle.UpdateOrder (0);

		teleportParticle = PoolManager.Pools ["Pool"].Spawn ("teleportParticle").GetComponent<SortingLayerExposed>();
		teleportParticle.transform.parent = gc.unitAnchor.transform;
		teleportParticle.transform.position = gameObject.transform.position;
		teleportParticle.order = gc.grid [unit.x, unit.y].sprite.SortingOrder + 10;
		teleportParticle.UpdateOrder (0);



		gc.Shake (10, 0.2f);

		AudioController.Play ("teleport");


		if(unit.unitType == Unit.UnitType.enemyFlying)
			StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.idle, 99));

		// The rune test reads each tile's occupant after the swap, so only a non-flying unit
		// landing on a rune switches it.
		if (gc.grid [target.x, target.y].hasRune && gc.grid [target.x, target.y].unit.isFlying == false)
			StartCoroutine (gc.grid [target.x, target.y].GetComponent<RuneTile> ().CoSwitch ());

		if (gc.grid [unit.x, unit.y].hasRune && gc.grid [unit.x, unit.y].unit.isFlying == false)
			StartCoroutine (gc.grid [unit.x, unit.y].GetComponent<RuneTile> ().CoSwitch ());


		if (target.SWF) {
			Renderer[] renderers = target.SWF.GetComponentsInChildren<Renderer> ();

			foreach (Renderer r in renderers) {
				r.sortingOrder = gc.grid[target.x, target.y].sprite.SortingOrder + 2;
			}
			
		}

		if (unit.SWF) {
			Renderer[] renderers = unit.SWF.GetComponentsInChildren<Renderer> ();

			foreach (Renderer r in renderers) {
				r.sortingOrder = gc.grid[unit.x, unit.y].sprite.SortingOrder + 2;
			}

		}


		// Setting isBusy makes the wait loop below hold for as long as the player stays busy.
		if (gc.grid [target.x, target.y].type == Tile.Type.lava) {
			target.isBusy = true;
			StartCoroutine (gc.CoKillUnit (target, Unit.DeathType.lava));

		}



		// Polls once per frame, so this unit stays busy until the player is free. If the player is
		// not busy, the loop ends at once.
		while(target.isBusy) {
			yield return null;
		}




		unit.isBusy = false;

		yield return null;
	}

}
