/*
 * Drives one enemy unit's turn on the tile grid held by GameController. Move starts a coroutine
 * that picks a destination, updates grid occupancy and clears unit.isBusy when it finishes.
 * CheckIfUnitCanAttack and Attack pass the turn to the attack behaviour component for the unit's
 * type, or for a mimic's current nextAbilityType. Walkers path toward the player with the grid
 * solver when within hearing range and otherwise step greedily or at random; bomb users retreat
 * from their thrown bomb while they cannot throw. Leapers jump two tiles, alternating plain leaps
 * with ones that crack the landing tile and stun neighbours. Awake must run first, since every
 * grid query goes through the cached unit and gc.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using PathologicalGames;

public class AI : MonoBehaviour
{
	/// <summary>
	/// Unit component on the same GameObject, cached in Awake; its x and y are the grid coordinates
	/// every neighbour check starts from.
	/// </summary>
	public Unit unit;
	/// <summary>
	/// GameController that owns the grid, its width and height, and the player; fetched in Awake.
	/// </summary>
	private GameController gc;
	
	/// <summary>
	/// Ability a mimic uses for its next check and attack; UpdateMimicAbilityType swaps it between
	/// the first two abilityTypes entries.
	/// </summary>
	public Unit.AbilityType nextAbilityType;
	/// <summary>
	/// Counts UpdateMimicAbilityType calls since the last swap; reset to 0 on each swap.
	/// </summary>
	private int abilityCounter = 0;

	/// <summary>
	/// When the pooled object is despawned, the AI component is removed; Destroy on a component
	/// takes effect at the end of the frame, not at once.
	/// </summary>
	private void OnDespawned() {
		Destroy(gameObject.GetComponent<AI>());
	}

	float Distance(float start, float end)
	{
		return start - end;
	}

	/// <summary>
	/// Finds the first step of a solver path from this unit to target. A tile is open if it is
	/// floor, or lava for a flying unit, and is either empty or holds gc.player; every other tile
	/// is a wall. The node after the unit's own tile, index 1, is returned. With no path at all it
	/// falls back to the greedy GetNextTileToMoveTo.
	/// </summary>
	public Location GetPathToUnit(Unit target)
    {
        MyPathNode[,] nodes = new MyPathNode[gc.gridWidth, gc.gridHeight];

        for (int y = 0; y < gc.gridHeight; y++)
        {
            for (int x = 0; x < gc.gridWidth; x++)
            {
                bool isWall = true;

                if (gc.grid[x, y].type == Tile.Type.floor || (gc.grid[x, y].type == Tile.Type.lava && unit.isFlying))
                {
                    // Occupied tiles block the path except the player's, so a path to the player
                    // can end on the player's tile.
                    if(gc.grid[x, y].unit == null || (gc.grid[x, y].unit != null && gc.grid[x, y].unit == gc.player))
                    {
                        isWall = false;
                    }
                }

                nodes[x, y] = new MyPathNode()
                {
                    IsWall = isWall,
                    X = x,
                    Y = y
                };
            }
        }

        MySolver<MyPathNode, object> pathfinder = new MySolver<MyPathNode, object>(nodes);

        LinkedList<MyPathNode> solution = pathfinder.Search(new Vector2(unit.x, unit.y), new Vector2(target.x, target.y), null);

        if(solution != null)
        {
            List<MyPathNode> path = new List<MyPathNode>();

            foreach (MyPathNode node in solution)
            {
                path.Add(node);
            }
            Location loc = new Location();
            loc.x = path[1].X;
            loc.y = path[1].Y;
            // Only the player's tile can be occupied here, as other occupied tiles were walls;
            // when the player is adjacent the step is refused and a random free neighbour is
            // returned instead.
            if (gc.grid[loc.x, loc.y].unit != null)
            {
                return GetRandomDirection();
            }
            else
            {
                return loc;
            }
        }
        else
        {
            return GetNextTileToMoveTo(target);
        }
    }

	/// <summary>
	/// Picks uniformly among the orthogonal neighbours (x+1, x-1, y-1, y+1) that lie inside the
	/// grid, are floor or, for a flying unit, lava, and are empty. With none free it returns the
	/// unit's own tile, which callers treat as staying in place. Example: at x 0 the x-1 neighbour
	/// fails the bounds check and only three can qualify.
	/// </summary>
	public Location GetRandomDirection()
	{
		Location returnWith = new Location();
		List<Tile> tilesToCheck = new List<Tile> ();

		if (unit.x + 1 < gc.gridWidth) 
		{
			if (gc.grid [unit.x + 1, unit.y].type == Tile.Type.floor || (gc.grid [unit.x + 1, unit.y].type == Tile.Type.lava && unit.isFlying)) 
			{
				if (gc.grid [unit.x + 1, unit.y].unit == null) 
				{
					tilesToCheck.Add (gc.grid [unit.x + 1, unit.y]);
				}
			}
		}

		if (unit.x - 1 >= 0) 
		{
			if (gc.grid [unit.x - 1, unit.y].type == Tile.Type.floor || (gc.grid [unit.x - 1, unit.y].type == Tile.Type.lava && unit.isFlying)) 
			{
				if (gc.grid [unit.x - 1, unit.y].unit == null) 
				{
					tilesToCheck.Add (gc.grid [unit.x - 1, unit.y]);
				}
			}
		}

		if (unit.y - 1 >= 0) 
		{
			if (gc.grid [unit.x, unit.y - 1].type == Tile.Type.floor || (gc.grid [unit.x, unit.y - 1].type == Tile.Type.lava && unit.isFlying)) 
			{
				if (gc.grid [unit.x, unit.y - 1].unit == null) 
				{
					tilesToCheck.Add (gc.grid [unit.x, unit.y - 1]);
				}
			}
		}

		if (unit.y + 1 < gc.gridHeight) 
		{
			if (gc.grid [unit.x, unit.y + 1].type == Tile.Type.floor || (gc.grid [unit.x, unit.y + 1].type == Tile.Type.lava && unit.isFlying)) 
			{
				if (gc.grid [unit.x, unit.y + 1].unit == null) 
				{
					tilesToCheck.Add (gc.grid [unit.x, unit.y + 1]);
				}
			}
		}

		if (tilesToCheck.Count > 0) 
		{
			// Random.Range with int arguments excludes the upper bound, so the index runs from 0
			// to Count-1.
			Tile randomTile = tilesToCheck [Random.Range (0, tilesToCheck.Count)];
			returnWith.x = randomTile.x;
			returnWith.y = randomTile.y;
		} 
		else 
		{
			returnWith.x = unit.x;
			returnWith.y = unit.y;
		}

		return returnWith;
	}
    


	/// <summary>
	/// Uses the same candidate neighbours as GetRandomDirection but returns the one whose transform
	/// is farthest from target in local space, or the unit's own tile when none is free.
	/// </summary>
	public Location MoveAwayFrom(Unit target)
	{
		Location loc = new Location();

		List<Tile> tilesToCheck = new List<Tile> ();

		if (unit.x + 1 < gc.gridWidth) 
		{
			if (gc.grid [unit.x + 1, unit.y].type == Tile.Type.floor || (gc.grid [unit.x + 1, unit.y].type == Tile.Type.lava && unit.isFlying)) 
			{
				if (gc.grid [unit.x + 1, unit.y].unit == null) 
				{
					tilesToCheck.Add (gc.grid [unit.x + 1, unit.y]);
				}
			}
		}

		if (unit.x - 1 >= 0) 
		{
			if (gc.grid [unit.x - 1, unit.y].type == Tile.Type.floor || (gc.grid [unit.x - 1, unit.y].type == Tile.Type.lava && unit.isFlying)) 
			{
				if (gc.grid [unit.x - 1, unit.y].unit == null) 
				{
					tilesToCheck.Add (gc.grid [unit.x - 1, unit.y]);
				}
			}
		}

		if (unit.y - 1 >= 0) 
		{
			if (gc.grid [unit.x, unit.y - 1].type == Tile.Type.floor || (gc.grid [unit.x, unit.y - 1].type == Tile.Type.lava && unit.isFlying)) 
			{
				if (gc.grid [unit.x, unit.y - 1].unit == null) 
				{
					tilesToCheck.Add (gc.grid [unit.x, unit.y - 1]);
				}
			}
		}

		if (unit.y + 1 < gc.gridHeight) 
		{
			if (gc.grid [unit.x, unit.y + 1].type == Tile.Type.floor || (gc.grid [unit.x, unit.y + 1].type == Tile.Type.lava && unit.isFlying)) 
			{
				if (gc.grid [unit.x, unit.y + 1].unit == null) 
				{
					tilesToCheck.Add (gc.grid [unit.x, unit.y + 1]);
				}
			}
		}

		if (tilesToCheck.Count > 0) 
		{
			Tile farthest = null;
			float length = 0;
			foreach (Tile tile in tilesToCheck) 
			{
				// A length of 0 marks that no tile has been measured yet, so the first candidate
				// seeds the running maximum.
				if (length == 0) 
				{
					length = Vector3.Distance (tile.transform.localPosition, target.transform.localPosition);
					farthest = tile;
				} 
				else 
				{
					// Strict greater-than keeps the earlier tile on a tie, so equal distances are
					// settled by the order x+1, x-1, y-1, y+1.
					if (Vector3.Distance (tile.transform.localPosition, target.transform.localPosition) > length) 
					{
						length = Vector3.Distance (tile.transform.localPosition, target.transform.localPosition);
						farthest = tile;
					}
				}
			}

			loc.x = farthest.x;
			loc.y = farthest.y;
		} 
		else 
		{
			loc.x = unit.x;
			loc.y = unit.y;
		}

		return loc;
	}

	/// <summary>
	/// Greedy one-step move toward target: same candidate neighbours, keeping the one nearest
	/// target's localPosition. Example with evenly spaced tiles: unit at (3,3), target at (5,3);
	/// (4,3) is one tile away from it, against three for (2,3) and about 2.24 for (3,2) and (3,4),
	/// so (4,3) is returned.
	/// </summary>
	public Location GetNextTileToMoveTo(Unit target)
	{
		Location loc = new Location ();

		List<Tile> tilesToCheck = new List<Tile> ();

		if (unit.x + 1 < gc.gridWidth) 
		{
			if (gc.grid [unit.x + 1, unit.y].type == Tile.Type.floor || (gc.grid [unit.x + 1, unit.y].type == Tile.Type.lava && unit.isFlying))
			{
				if (gc.grid [unit.x + 1, unit.y].unit == null) 
				{
					tilesToCheck.Add (gc.grid [unit.x + 1, unit.y]);
				}
			}
		}

		if (unit.x - 1 >= 0) 
		{
			if (gc.grid [unit.x - 1, unit.y].type == Tile.Type.floor || (gc.grid [unit.x - 1, unit.y].type == Tile.Type.lava && unit.isFlying)) 
			{
				if (gc.grid [unit.x - 1, unit.y].unit == null) 
				{
					tilesToCheck.Add (gc.grid [unit.x - 1, unit.y]);
				}
			}
		}

		if (unit.y - 1 >= 0) 
		{
			if (gc.grid [unit.x, unit.y - 1].type == Tile.Type.floor || (gc.grid [unit.x, unit.y - 1].type == Tile.Type.lava && unit.isFlying)) 
			{
				if (gc.grid [unit.x, unit.y - 1].unit == null) 
				{
					tilesToCheck.Add (gc.grid [unit.x, unit.y - 1]);
				}
			}
		}

		if (unit.y + 1 < gc.gridHeight) 
		{
			if (gc.grid [unit.x, unit.y + 1].type == Tile.Type.floor || (gc.grid [unit.x, unit.y + 1].type == Tile.Type.lava && unit.isFlying)) 
			{
				if (gc.grid [unit.x, unit.y + 1].unit == null) 
				{
					tilesToCheck.Add (gc.grid [unit.x, unit.y + 1]);
				}
			}
		}

		if (tilesToCheck.Count > 0) 
		{
			Tile closest = null;
			float length = 0;
			foreach (Tile tile in tilesToCheck) 
			{
				if (length == 0) 
				{
					length = Vector3.Distance (tile.transform.localPosition, target.transform.localPosition);
					closest = tile;
				} 
				else 
				{
					// Strict less-than keeps the first-checked tile on ties.
					if (Vector3.Distance (tile.transform.localPosition, target.transform.localPosition) < length) 
					{
						length = Vector3.Distance (tile.transform.localPosition, target.transform.localPosition);
						closest = tile;
					}
				}
			}

			loc.x = closest.x;
			loc.y = closest.y;
		} 
		else 
		{
			loc.x = unit.x;
			loc.y = unit.y;
		}

		return loc;
	}

    

	/// <summary>
	/// Chooses and makes one step for a walking enemy. The hearing range of 650 is compared with
	/// the distance between the unit's and player's local positions: within it the unit paths
	/// toward unitToMoveTo, beyond it the unit wanders at random.
	/// </summary>
	public IEnumerator CoMoveTo(Unit unitToMoveTo)
	{
		int hearingDistance = 650;
		float distanceToPlayer = Vector2.Distance (new Vector2 (unit.transform.localPosition.x, unit.transform.localPosition.y),
			new Vector2 (GameController.Instance.player.transform.localPosition.x, GameController.Instance.player.transform.localPosition.y));

		Location moveTo = null;

		// A mimic counts as a bomb user only while it carries a ThrowBombBehavior; bomb users
		// chase only while canThrowBomb is set and otherwise step away from unit.bombThrown.
		if (unit.unitType == Unit.UnitType.enemyBomb || (unit.unitType == Unit.UnitType.enemyMimic && GetComponent<ThrowBombBehavior>())) 
		{
			if (unit.canThrowBomb) 
			{
				if (distanceToPlayer <= hearingDistance) 
				{
					moveTo = GetPathToUnit (unitToMoveTo);
				} 
				else 
				{
					moveTo = GetRandomDirection ();
				}
			} 
			else 
			{
				moveTo = MoveAwayFrom (unit.bombThrown);
			}
		} 
		else 
		{
			if (distanceToPlayer <= hearingDistance) 
			{
				moveTo = GetPathToUnit (unitToMoveTo);
			} 
			else 
			{
				moveTo = GetRandomDirection ();
			}
		}

		// The move animation runs on the GameController, while the grid and coordinates below are
		// updated at once, so grid queries made during the animation already see the unit on its
		// destination.
		gc.StartCoroutine (gc.CoMoveTo (unit, moveTo.x, moveTo.y));

		// Clearing the old tile before filling the new one matters when moveTo is the unit's own
		// tile: the reverse order would leave that tile marked empty.
		gc.grid [unit.x, unit.y].unit = null;
		gc.grid [moveTo.x, moveTo.y].unit = unit;

		unit.x = moveTo.x;
		unit.y = moveTo.y;

		// Only non-flying units trigger a rune tile's switch.
		if (gc.grid [unit.x, unit.y].hasRune && !unit.isFlying) 
		{
			StartCoroutine (gc.grid [unit.x, unit.y].GetComponent<RuneTile> ().CoSwitch ());
		}

		// isBusy, set by Move, stays true for this fixed 0.21 s; the gc.CoMoveTo animation itself
		// is not awaited.
		yield return new WaitForSeconds (0.21f);

		unit.isBusy = false;
	}


	/// <summary>
	/// Leaper turn: collects free landing tiles two steps away, picks the one nearest the player
	/// when within the 650 hearing range or a random one otherwise, then runs a telegraph, jump and
	/// landing sequence. canCrackAfterLeap alternates leaps: a plain leap sets it, and the next one
	/// cracks its landing tile, calls gc.Shake, bumps and stuns orthogonal neighbours, kills
	/// grounded ones on lava and clears it. With no candidate the unit stays and only the final
	/// wait runs.
	/// </summary>
	public IEnumerator CoLeapTo(Unit unitToMoveTo)
	{
		int hearingDistance = 650;
		float distanceToPlayer = Vector2.Distance (new Vector2 (unit.transform.localPosition.x, unit.transform.localPosition.y),
			new Vector2 (GameController.Instance.player.transform.localPosition.x, GameController.Instance.player.transform.localPosition.y));

		List<Tile> tilesToLeapTo = new List<Tile> ();

		// Each pass of the outer loop places a row or column of three tiles two steps away (i 0
		// and 1 are two rows above and below, with x from -1 to +1; i 2 and 3 are two columns
		// right and left, with y from -1 to +1). That gives twelve candidates in a ring around the
		// unit, without its corners.
		int xOffset = 0;
		int yOffset = 0;

		for(int i = 0; i < 4; i += 1) 
		{
			switch(i) 
			{
			case 0:
				yOffset = -2;
				xOffset = -1;
				break;
			case 1:
				yOffset = 2;
				xOffset = -1;
				break;
			case 2:
				yOffset = -1;
				xOffset = 2;
				break;
			case 3:
				yOffset = -1;
				xOffset = -2;
				break;
			}

			for (int j = 0; j < 3; j += 1) 
			{
				if (unit.y + yOffset >= 0 && unit.y + yOffset < gc.gridHeight && unit.x + xOffset >= 0 && unit.x + xOffset < gc.gridWidth) 
				{
					// Unlike a walk, landing needs plain floor even for a flying unit, and cracked
					// floor is excluded.
					if (gc.grid [unit.x + xOffset, unit.y + yOffset].type == Tile.Type.floor && gc.grid [unit.x + xOffset, unit.y + yOffset].unit == null && !gc.grid [unit.x + xOffset, unit.y + yOffset].isCracked) 
					{
						tilesToLeapTo.Add (gc.grid [unit.x + xOffset, unit.y + yOffset]);
					}
				}
				switch(i) 
				{
				case 0:
					xOffset += 1;
					break;
				case 1:
					xOffset += 1;
					break;
				case 2:
					yOffset += 1;
					break;
				case 3:
					yOffset += 1;
					break;
				}
			}
		}

		if (tilesToLeapTo.Count > 0) 
		{
			// This random pick is replaced in both branches below.
			Tile tileToLeapTo = tilesToLeapTo [Random.Range (0, tilesToLeapTo.Count)];

			if (distanceToPlayer <= hearingDistance) 
			{
				// 99999 is a starting value above any expected distance, so the first measured
				// candidate becomes the current nearest.
				float length = 99999;

				for (int i = 0; i < tilesToLeapTo.Count; i += 1) 
				{
					float distance = Vector2.Distance (new Vector2 (gc.player.transform.localPosition.x, gc.player.transform.localPosition.y),
						new Vector2 (tilesToLeapTo [i].transform.localPosition.x, tilesToLeapTo [i].transform.localPosition.y));
					if (distance < length) 
					{
						length = distance;
						tileToLeapTo = tilesToLeapTo [i];
					}
				}
			} 
			else 
			{
				tileToLeapTo = tilesToLeapTo [Random.Range (0, tilesToLeapTo.Count)];
			}

			// The selection sprite marks the landing tile for 0.5 s before the jump, with its own
			// look when the landing will crack.
			if (unit.canCrackAfterLeap) 
			{
				tileToLeapTo.ToggleSelectionSprite (true, true, Tile.SelectionType.leapStun);
			} 
			else 
			{
				tileToLeapTo.ToggleSelectionSprite (true, true, Tile.SelectionType.leap);
			}

			yield return new WaitForSeconds (0.5f);

			if (unit.canCrackAfterLeap) 
			{
				unit.animationController.StartCoroutine (unit.animationController.CoChangeEnemyAnimation (AnimationController.EnemyAnimation.leapStunUp, 99));
			} 
			else 
			{
				unit.animationController.StartCoroutine (unit.animationController.CoChangeEnemyAnimation (AnimationController.EnemyAnimation.leapUp, 99));
			}

            AudioController.Play("jumpSwoosh");

            yield return new WaitForSeconds (0.4f);

			// The sprite jumps straight to the target tile while the leapUp animation hides it.
			// unitTileOffset lifts it so it stands on the tile rather than at the tile's centre.
			unit.transform.localPosition = new Vector3 (gc.gridXPos[tileToLeapTo.x], gc.gridYPos[tileToLeapTo.y] + gc.unitTileOffset, 0f);

			// Child renderers of the SWF object get the landing tile's sorting order plus two so
			// the unit draws over that tile.
			if (unit.SWF) 
			{
				Renderer[] renderers = unit.SWF.GetComponentsInChildren<Renderer> ();

				for (int i = 0; i < renderers.Length; i += 1) 
				{
					renderers [i].sortingOrder = gc.grid [tileToLeapTo.x, tileToLeapTo.y].sprite.SortingOrder + 2;
				}
			}

			if (unit.canCrackAfterLeap) 
			{
				unit.animationController.StartCoroutine (unit.animationController.CoChangeEnemyAnimation (AnimationController.EnemyAnimation.leapStunDown, 99));
			} 
			else 
			{
				unit.animationController.StartCoroutine (unit.animationController.CoChangeEnemyAnimation (AnimationController.EnemyAnimation.leapDown, 99));
			}

			yield return new WaitForSeconds (0.3f);

            

            // Grid occupancy changes only here, after the 0.5, 0.4 and 0.3 s waits, so for 1.2 s
            // gc.grid still shows the unit on its old tile.
            unit.sprite.SortingOrder = gc.grid [tileToLeapTo.x, tileToLeapTo.y].sprite.SortingOrder + 2;
			gc.grid [unit.x, unit.y].unit = null;
			gc.grid [tileToLeapTo.x, tileToLeapTo.y].unit = unit;

			unit.x = tileToLeapTo.x;
			unit.y = tileToLeapTo.y;

			if (gc.grid [unit.x, unit.y].hasRune && !unit.isFlying) 
			{
				StartCoroutine (gc.grid [unit.x, unit.y].GetComponent<RuneTile> ().CoSwitch ());
			}

            AudioController.Play("jumpImpact");

            if (unit.canCrackAfterLeap) 
			{
                tileToLeapTo.Crack ();
                unit.canCrackAfterLeap = false;

                gc.Shake (10f, 0.15f);
				
				xOffset = 0;
				yOffset = 0;
				List<Unit> unitsInvolvedInJump = new List<Unit> ();

				// The four passes visit the landing tile's orthogonal neighbours at offsets
				// (0,-1), (1,0), (0,1) and (-1,0).
				for(int i = 0; i < 4; i += 1) 
				{
					switch(i) 
					{
					case 0:
						xOffset = 0;
						yOffset = -1;
						break;
					case 1:
						xOffset = 1;
						yOffset = 0;
						break;
					case 2:
						xOffset = 0;
						yOffset = 1;
						break;
					case 3:
						xOffset = -1;
						yOffset = 0;
						break;
					}

					if (unit.y + yOffset >= 0 && unit.y + yOffset < gc.gridHeight && unit.x + xOffset >= 0 && unit.x + xOffset < gc.gridWidth) 
					{
						// Bump: the sprite is lifted by yLift and DOTween eases it back over 1.5
						// s. The tween target is read after the lift, so subtracting yLift gives
						// the start height: y 100 is set to 125, then tweened back to 100.
						float yLift = 25;
						gc.grid [unit.x + xOffset, unit.y + yOffset].sprite.transform.localPosition = new Vector3 (gc.grid [unit.x + xOffset, unit.y + yOffset].sprite.transform.localPosition.x, 
							gc.grid [unit.x + xOffset, unit.y + yOffset].sprite.transform.localPosition.y + yLift, 0);
						gc.grid [unit.x + xOffset, unit.y + yOffset].sprite.transform.DOLocalMove (new Vector3 (gc.grid [unit.x + xOffset, unit.y + yOffset].sprite.transform.localPosition.x, 
							gc.grid [unit.x + xOffset, unit.y + yOffset].sprite.transform.localPosition.y - yLift, 0), 1.5f).SetEase (Ease.OutExpo);
                        // Dust appears only on floor neighbours; other tile types get the bump
                        // alone.
                        if (gc.grid[unit.x + xOffset, unit.y + yOffset].type == Tile.Type.floor) 
						{
							SortingLayerExposed leapParticle = PoolManager.Pools ["Pool"].Spawn ("leapParticle").GetComponent<SortingLayerExposed>();
							leapParticle.transform.parent = gc.tileAnchor.transform;
							leapParticle.transform.localPosition = gc.grid [unit.x + xOffset, unit.y + yOffset].transform.localPosition;

							leapParticle.order = gc.layerManager.GetNextHighestSortingLayer() + 25;
							leapParticle.UpdateOrder (0);
						}

						if (gc.grid [unit.x + xOffset, unit.y + yOffset].unit != null) 
						{
							Unit neighbour = gc.grid [unit.x + xOffset, unit.y + yOffset].unit;

							neighbour.transform.localPosition = new Vector3 (neighbour.transform.localPosition.x, 
								neighbour.transform.localPosition.y + yLift, 0);
							neighbour.transform.DOLocalMove (new Vector3 (neighbour.transform.localPosition.x, 
								neighbour.transform.localPosition.y - yLift, 0), 1.5f).SetEase (Ease.OutExpo);

							unitsInvolvedInJump.Add (neighbour);
							// The stun is toggled on only for a neighbour not yet stunned, so an
							// already stunned one is left as is.
							if (!neighbour.isStunned) 
							{
								StartCoroutine (neighbour.stunUnit.CoToggleStun (neighbour, true));
							}
							// A neighbour on a lava tile that is not flying is marked busy and
							// killed with the lava death type; flying neighbours are only stunned.
							if (gc.grid [unit.x + xOffset, unit.y + yOffset].type == Tile.Type.lava && !neighbour.isFlying) 
							{
								// An enemyFlying-type unit that is not flying when hit also
								// reports the flyingLeap achievement.
								if (neighbour.unitType == Unit.UnitType.enemyFlying) 
								{
									HighscoreAchievementManager.Instance.ReportAchievement (HighscoreAchievementManager.AchievementType.flyingLeap);
								}

								neighbour.isBusy = true;
								StartCoroutine (gc.CoKillUnit (neighbour, Unit.DeathType.lava));
							}
						}
					}
				}
			} 
			else 
			{
				// Plain landing: a single dust particle on the landing tile, and the next leap is
				// armed to crack.
				SortingLayerExposed leapParticle = PoolManager.Pools ["Pool"].Spawn ("leapParticle").GetComponent<SortingLayerExposed>();
				leapParticle.transform.parent = gc.tileAnchor.transform;
				leapParticle.transform.localPosition = gc.grid [unit.x, unit.y].transform.localPosition;

				leapParticle.order = gc.layerManager.GetNextHighestSortingLayer() + 25;
				leapParticle.UpdateOrder (0);

				unit.canCrackAfterLeap = true;
			}

			yield return new WaitForSeconds (0.1f);

			// The idle animation shows whether the next leap will crack: idleStun when armed, idle
			// when not.
			if (unit.canCrackAfterLeap) 
			{
				unit.animationController.StartCoroutine (unit.animationController.CoChangeEnemyAnimation (AnimationController.EnemyAnimation.idleStun, 99));
			} 
			else 
			{
				unit.animationController.StartCoroutine (unit.animationController.CoChangeEnemyAnimation (AnimationController.EnemyAnimation.idle, 99));
			}

			// Hides the marker placed before the jump.
			tileToLeapTo.ToggleSelectionSprite (false, false);
		}

		// Reached on both paths, including when no landing tile was found, so isBusy is cleared
		// either way.
		yield return new WaitForSeconds (0.21f);

		unit.isBusy = false;
	}

	/// <summary>
	/// Caches unit and gc; Move, Attack and the path helpers all dereference them, so this must run
	/// before any of them.
	/// </summary>
	void Awake()
	{
		unit = GetComponent<Unit> ();
		gc = GameController.Instance.GetComponent<GameController> ();
	}

	/// <summary>
	/// Every third call, unless the unit has a shield ability, flips nextAbilityType between
	/// abilityTypes[0] and abilityTypes[1] and shows it through the AnimationController. Example:
	/// the counter goes 0, 1, 2; the third call reaches 3, resets it to 0 and swaps. A
	/// nextAbilityType equal to neither entry becomes abilityTypes[0]. The list needs at least two
	/// entries once a swap is reached.
	/// </summary>
	public void UpdateMimicAbilityType()
	{
		if (!unit.abilityTypes.Contains (Unit.AbilityType.shield))
		{
			abilityCounter += 1;

			if (abilityCounter >= 3) 
			{
				abilityCounter = 0;
				if (nextAbilityType == unit.abilityTypes[0])
				{
					nextAbilityType = unit.abilityTypes[1];
				}
				else
				{
					nextAbilityType = unit.abilityTypes[0];
				}

				GetComponent<AnimationController> ().UpdateMimicAbility (nextAbilityType);
			}
		}
	}

	/// <summary>
	/// Asks the attack behaviour for this unit type whether the player can be hit now; a mimic asks
	/// the one for nextAbilityType. enemyLeaper uses PushBehavior, while a mimic's push ability
	/// uses RamBehavior. Unit types or abilities not listed return false.
	/// </summary>
	public bool CheckIfUnitCanAttack(bool canSetAbility = true)
	{
		bool canAttack = false;

		switch (unit.unitType) 
		{
		case Unit.UnitType.enemyMelee:
		case Unit.UnitType.enemyBlocker:
			canAttack = GetComponent<StabBehavior> ().CheckIfCanStabPlayer ();
			break;
		case Unit.UnitType.enemyArcher:
			canAttack = GetComponent<ShootBehavior> ().CheckIfCanShootPlayer ();
			break;
		case Unit.UnitType.enemyBomb:
			canAttack = GetComponent<ThrowBombBehavior> ().CheckIfCanBombPlayer ();
			break;
		case Unit.UnitType.enemyRam:
			canAttack = GetComponent<RamBehavior> ().CheckIfCanRamPlayer ();
			break;
		case Unit.UnitType.enemyFlying:
			canAttack = GetComponent<TeleportBehavior> ().CheckIfCanTeleportPlayer ();
			break;
		case Unit.UnitType.enemyHook:
			canAttack = GetComponent<HookBehavior> ().CheckIfCanHookPlayer ();
			break;
		case Unit.UnitType.enemyLeaper:
			canAttack = GetComponent<PushBehavior> ().CheckIfCanPushPlayer ();
			break;
		case Unit.UnitType.enemyObstructor:
			canAttack = GetComponent<ObstructorBehavior> ().CheckIfCanSeePlayer ();
			break;
		case Unit.UnitType.enemyMimic:
			switch (nextAbilityType) 
			{
			case Unit.AbilityType.meele:
				canAttack = GetComponent<StabBehavior> ().CheckIfCanStabPlayer ();
				break;
			case Unit.AbilityType.ranged:
				canAttack = GetComponent<ShootBehavior> ().CheckIfCanShootPlayer ();
				break;
			case Unit.AbilityType.bomb:
				canAttack = GetComponent<ThrowBombBehavior> ().CheckIfCanBombPlayer ();
				break;
			case Unit.AbilityType.push:
				canAttack = GetComponent<RamBehavior> ().CheckIfCanRamPlayer ();
				break;
			case Unit.AbilityType.hook:
				canAttack = GetComponent<HookBehavior> ().CheckIfCanHookPlayer ();
				break;
			case Unit.AbilityType.teleport:
				canAttack = GetComponent<TeleportBehavior> ().CheckIfCanTeleportPlayer ();
				break;
			}

			break;
		}

		return canAttack;
	}

	/// <summary>
	/// Same dispatch as CheckIfUnitCanAttack, so the two switches must stay in step; isBusy is set
	/// true here and this method does not clear it.
	/// </summary>
	public void Attack()
	{
		unit.isBusy = true;

		switch (unit.unitType) 
		{
		case Unit.UnitType.enemyMelee:
		case Unit.UnitType.enemyBlocker:
			GetComponent<StabBehavior> ().Attack ();
			break;
		case Unit.UnitType.enemyArcher:
			GetComponent<ShootBehavior> ().Attack ();
			break;
		case Unit.UnitType.enemyBomb:
			GetComponent<ThrowBombBehavior> ().Attack ();
			break;
		case Unit.UnitType.enemyRam:
			GetComponent<RamBehavior> ().Attack ();
			break;
		case Unit.UnitType.enemyFlying:
			GetComponent<TeleportBehavior> ().Attack ();
			break;
		case Unit.UnitType.enemyHook:
			GetComponent<HookBehavior> ().Attack ();
			break;
		case Unit.UnitType.enemyLeaper:
			GetComponent<PushBehavior> ().Attack ();
			break;
		case Unit.UnitType.enemyObstructor:
			GetComponent<ObstructorBehavior> ().Attack ();
			break;
		case Unit.UnitType.enemyMimic:
			switch (nextAbilityType) 
			{
			case Unit.AbilityType.meele:
				GetComponent<StabBehavior> ().Attack ();
				break;
			case Unit.AbilityType.ranged:
				GetComponent<ShootBehavior> ().Attack ();
				break;
			case Unit.AbilityType.bomb:
				GetComponent<ThrowBombBehavior> ().Attack ();
				break;
			case Unit.AbilityType.push:
				GetComponent<RamBehavior> ().Attack ();
				break;
			case Unit.AbilityType.hook:
				GetComponent<HookBehavior> ().Attack ();
				break;
			case Unit.AbilityType.teleport:
				GetComponent<TeleportBehavior> ().Attack ();
				break;
			}

			break;
		}
	}

	/// <summary>
	/// Marks the unit busy before starting its move coroutine, which clears isBusy when it ends.
	/// Leapers always leap, every other type walks, and the target is always gc.player.
	/// </summary>
	public void Move()
	{
		unit.isBusy = true;
		if (unit.unitType == Unit.UnitType.enemyLeaper) 
		{
			StartCoroutine (CoLeapTo (gc.player));
		} 
		else 
		{
			StartCoroutine (CoMoveTo (gc.player));
		}
	}
}
