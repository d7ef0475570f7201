/*
 * Turns tap and drag gestures into the player's grid actions. A tap during the leap action takes
 * the tapped tile as the leap target. A drag during shield, hook, throw or dash first fixes one of
 * four directions. On each update it has CheckHowManyTilesToMove turn the dragged world distance
 * into a tile count, highlight the legal straight path and store the count and direction in
 * fields, and when the drag ends those fields choose the coroutine to start. GC.canTap gates drags
 * and is cleared once an action starts; in tutorial mode only scripted step numbers and moves are
 * accepted.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class InteractionController : MonoBehaviour 
{
	/// <summary>
	/// Screen position where the current drag began; every update converts it and the current
	/// position to world space and measures between them.
	/// </summary>
	Vector2 startDragPosition;
	/// <summary>
	/// Set on the first update of a drag, so the sector found from the opening movement stays fixed
	/// for the rest of that drag.
	/// </summary>
	bool dragDirSet = false;
	/// <summary>
	/// Drag lengths are measured in this camera's world units, so a change to the camera's view
	/// changes how far a finger must travel per tile.
	/// </summary>
	public Camera cam;
	/// <summary>
	/// Number of tiles in the selected path, read when the drag ends as the distance to move, hook
	/// or throw. If it is zero at the end, no action starts.
	/// </summary>
	int currentTilesMoved;
	/// <summary>
	/// Holds "left", "right", "up" or "down" once an update has chosen an axis, and blocks a switch
	/// to the other axis; it is reset to "empty" at each drag start.
	/// </summary>
	string dragDirection = "empty";
	/// <summary>
	/// Direction of the last tile that passed the path check; it is passed with currentTilesMoved
	/// to the action coroutines.
	/// </summary>
	Unit.MoveDir moveDir;
	/// <summary>
	/// True from a drag's start phase until its end phase, so an update or end without a matching
	/// start does nothing.
	/// </summary>
	bool canDrag;
	FingerGestures.SwipeDirection swipeDir;
	/// <summary>
	/// lastTileChecked keeps the path from being rebuilt while the computed count stays the same.
	/// stopSelectionAt is one past the farthest tile the path may reach, so the reset value 11
	/// allows at most 10 tiles, and within a drag it only ever stays the same or shrinks.
	/// </summary>
	int lastTileChecked = 99, stopSelectionAt = 11;

	/// <summary>
	/// Shared game state read and written here: the grid, the player unit, the active action, the
	/// pause and canTap flags and the tutorial controller.
	/// </summary>
	public GameController GC;

	/// <summary>
	/// Signed difference, start minus end, in world units. A drag toward lower x or lower world y
	/// gives a positive value; CheckHowManyTilesToMove flips the sign for right and up, so a drag
	/// in the chosen direction always counts upward.
	/// </summary>
	float Distance(float start, float end) 
	{
		return (start - end);
	}

	/// <summary>
	/// Starts a leap to the tapped tile when the leap action is active, the game isn't paused and
	/// something was selected. The Tile is looked up on the selected object's parent, and a
	/// selection whose parent has no Tile does nothing. Unlike OnDrag, canTap is not checked here.
	/// </summary>
	void OnTap(TapGesture gesture)
	{
		if (GC.activeAction == GameController.ActiveAction.leap && GC.isPause == false && gesture.Selection != null)
		{
			if (gesture.Selection.transform.parent.GetComponent<Tile>() == true)
			{
				Tile tappedTile = gesture.Selection.transform.parent.GetComponent<Tile>();

				if (ObscuredPrefs.GetString("gameMode") == "tutorial")
				{
					// Tutorial step 22 accepts only the tile at grid[8, 6]. A tap anywhere else
					// only sets canTap back to true, and step 21 does the same for any tile
					// without leaping.
					if (GC.tutorialController.tutorialStep == 22)
					{
						if (tappedTile == GC.grid[8, 6])
						{
							GC.tutorialController.RemoveAllTextBubbles();
							GC.tutorialController.RemoveAllTutorialArrows();

							GC.tutorialController.tutorialStep += 1;
							// The next-step coroutine is started on the tutorial controller, so it
							// is tied to that object rather than to this one.
							GC.tutorialController.StartCoroutine(GC.tutorialController.CoNextTutorialStep());

							// Every highlighted tile is cleared before the leap, which removes the
							// candidates shown by ToggleLeapPositions.
							foreach (Tile t in GC.grid)
							{
								if (t.isHighlighted == true)
								{
									t.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
								}
							}

							AudioController.Play("jumpSwoosh");
							// CoLeap is started on this component, so Unity stops it if this
							// object is deactivated or destroyed.
							StartCoroutine(GC.player.GetComponent<Player>().CoLeap(tappedTile));
						}
						else
						{
							GC.canTap = true;
						}
					}
					else if (GC.tutorialController.tutorialStep == 21)
					{
						GC.canTap = true;
					}
					else
					{
						// Any other tutorial step leaps to whichever tile was tapped, the same as
						// outside the tutorial.
						foreach (Tile t in GC.grid)
						{
							if (t.isHighlighted == true)
							{
								t.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
							}
						}

						AudioController.Play("jumpSwoosh");
						StartCoroutine(GC.player.GetComponent<Player>().CoLeap(tappedTile));
					}
				}
				else
				{
					foreach (Tile t in GC.grid)
					{
						if (t.isHighlighted == true)
						{
							t.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
						}
					}

					AudioController.Play("jumpSwoosh");
					StartCoroutine(GC.player.GetComponent<Player>().CoLeap(tappedTile));
				}
			}
		}
	}
		
	/// <summary>
	/// This drives aiming for the shield bash, hook, throw and dash. It acts only while canTap is
	/// set, the game is not paused, and an action other than leap or idle is active.
	/// </summary>
	void OnDrag(DragGesture gesture)
	{
		if (GC.canTap == true && GC.isPause == false)
		{
			if (GC.activeAction != GameController.ActiveAction.leap && GC.activeAction != GameController.ActiveAction.idle)
			{
				if (gesture.Phase == ContinuousGesturePhase.Started)
				{
					// The start phase resets all per-drag state, so nothing from an earlier drag
					// carries into this one.
					startDragPosition = gesture.Position;
					dragDirection = "empty";
					dragDirSet = false;
					currentTilesMoved = 0;
					stopSelectionAt = 11;
					// -1 matches no count, so the first count of the drag is never skipped as
					// already checked.
					lastTileChecked = -1;
					canDrag = true;
				}
				else if (gesture.Phase == ContinuousGesturePhase.Updated)
				{
					if(canDrag == true)
					{
						if (dragDirSet == false)
						{
							// The sector comes from the total movement at the first update only,
							// with a tolerance of 0. A drag that opens sideways and then curves
							// keeps its first direction.
							Vector2 totalMove = gesture.TotalMove.normalized;
							swipeDir = FingerGestures.GetSwipeSector(totalMove, 0f);

							dragDirSet = true;
						}

						// Each branch measures only its own axis. If the sector is none of these
						// four, no branch runs and nothing is selected for the whole drag.
						if (swipeDir == FingerGestures.SwipeDirection.Left && dragDirection != "up" && dragDirection != "down")
						{
							dragDirection = "left";
							// Start x minus current x is positive when the finger moves left, so
							// the Left case uses the count as is.
							CheckHowManyTilesToMove(Distance(cam.ScreenToWorldPoint(startDragPosition).x, cam.ScreenToWorldPoint(gesture.Position).x), swipeDir);
						}
						else if (swipeDir == FingerGestures.SwipeDirection.Right && dragDirection != "up" && dragDirection != "down")
						{
							dragDirection = "right";
							CheckHowManyTilesToMove(Distance(cam.ScreenToWorldPoint(startDragPosition).x, cam.ScreenToWorldPoint(gesture.Position).x), swipeDir);
						}
						else if (swipeDir == FingerGestures.SwipeDirection.Up && dragDirection != "left" && dragDirection != "right")
						{
							dragDirection = "up";
							// An upward drag raises world y, so this distance is negative and the
							// Up case negates the count.
							CheckHowManyTilesToMove(Distance(cam.ScreenToWorldPoint(startDragPosition).y, cam.ScreenToWorldPoint(gesture.Position).y), swipeDir);
						}
						else if (swipeDir == FingerGestures.SwipeDirection.Down && dragDirection != "left" && dragDirection != "right")
						{
							dragDirection = "down";
							CheckHowManyTilesToMove(Distance(cam.ScreenToWorldPoint(startDragPosition).y, cam.ScreenToWorldPoint(gesture.Position).y), swipeDir);
						}
					}
				}
				else if (gesture.Phase == ContinuousGesturePhase.Ended)
				{
					if (canDrag == true)
					{
						// All highlights are removed before acting, whatever the outcome below.
						foreach (Tile t in GC.grid)
						{
							if (t.isHighlighted == true)
							{
								t.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
							}
						}

						canDrag = false;
						// A drag that ends at zero tiles leaves canTap as it was and starts
						// nothing, so it works as a cancel.
						if (currentTilesMoved > 0)
						{
							// canTap is cleared before any coroutine starts. Each refusal below
							// sets it back to true so the player can drag again.
							GC.canTap = false;

							if (GC.activeAction == GameController.ActiveAction.shield)
							{
								// In the tutorial each step accepts either any bash or one exact
								// direction and length, and a wrong move plays the plain shield
								// animation and re-enables input. At a step not named in this
								// chain, no branch runs and canTap stays false.
								if (ObscuredPrefs.GetString("gameMode") == "tutorial")
								{
									// Steps 3 and 4 raise the step counter without starting
									// CoNextTutorialStep, and only step 3 removes the arrows. Step
									// 5 bashes without advancing.
									if (GC.tutorialController.tutorialStep == 3)
									{
										GC.tutorialController.RemoveAllTextBubbles();
										GC.tutorialController.RemoveAllTutorialArrows();

										GC.tutorialController.tutorialStep += 1;

										StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldBash, 99));
										StartCoroutine(GC.player.moveUnit.CoMove(moveDir, currentTilesMoved, 99));
										AudioController.Play("shieldSwoosh");
									}
									else if (GC.tutorialController.tutorialStep == 4)
									{
										GC.tutorialController.RemoveAllTextBubbles();

										GC.tutorialController.tutorialStep += 1;

										StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldBash, 99));
										StartCoroutine(GC.player.moveUnit.CoMove(moveDir, currentTilesMoved, 99));
										AudioController.Play("shieldSwoosh");
									}
									else if (GC.tutorialController.tutorialStep == 5)
									{
										StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldBash, 99));
										StartCoroutine(GC.player.moveUnit.CoMove(moveDir, currentTilesMoved, 99));
										AudioController.Play("shieldSwoosh");
									}
									else if (GC.tutorialController.tutorialStep == 6)
									{
										// Step 6 needs exactly two tiles to the right. Step 23
										// below needs two down, and step 25 three left.
										if (moveDir == Unit.MoveDir.right && currentTilesMoved == 2)
										{
											GC.tutorialController.RemoveAllTextBubbles();
											GC.tutorialController.RemoveAllTutorialArrows();

											GC.tutorialController.tutorialStep += 1;
											GC.tutorialController.StartCoroutine(GC.tutorialController.CoNextTutorialStep());

											StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldBash, 99));
											StartCoroutine(GC.player.moveUnit.CoMove(moveDir, currentTilesMoved, 99));
											AudioController.Play("shieldSwoosh");
										}
										else
										{
											StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shield, 99));
											GC.canTap = true;
										}
									}
									else if (GC.tutorialController.tutorialStep == 8 || GC.tutorialController.tutorialStep == 11 || GC.tutorialController.tutorialStep == 18 || GC.tutorialController.tutorialStep == 19 || GC.tutorialController.tutorialStep == 26)
									{
										// Steps 8, 11, 18, 19 and 26 allow a bash of any direction
										// and length, without advancing the step.
										StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldBash, 99));
										StartCoroutine(GC.player.moveUnit.CoMove(moveDir, currentTilesMoved, 99));
										AudioController.Play("shieldSwoosh");
									}
									else if (GC.tutorialController.tutorialStep == 12)
									{
										// Step 12 refuses every bash and only re-enables input.
										GC.canTap = true;
									}
									else if (GC.tutorialController.tutorialStep == 23)
									{
										if (moveDir == Unit.MoveDir.down && currentTilesMoved == 2)
										{
											GC.tutorialController.RemoveAllTextBubbles();
											GC.tutorialController.RemoveAllTutorialArrows();

											GC.tutorialController.tutorialStep += 1;
											GC.tutorialController.StartCoroutine(GC.tutorialController.CoNextTutorialStep());

											StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldBash, 99));
											StartCoroutine(GC.player.moveUnit.CoMove(moveDir, currentTilesMoved, 99));
											AudioController.Play("shieldSwoosh");
										}
										else
										{
											StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shield, 99));
											GC.canTap = true;
										}
									}
									else if (GC.tutorialController.tutorialStep == 25)
									{
										if (moveDir == Unit.MoveDir.left && currentTilesMoved == 3)
										{
											// Step 25 checks for three tiles left but neither
											// raises tutorialStep nor starts the next step here.
											GC.tutorialController.RemoveAllTextBubbles();
											GC.tutorialController.RemoveAllTutorialArrows();

											StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldBash, 99));
											StartCoroutine(GC.player.moveUnit.CoMove(moveDir, currentTilesMoved, 99));
											AudioController.Play("shieldSwoosh");
										}
										else
										{
											StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shield, 99));
											GC.canTap = true;
										}
									}
								}
								else
								{
									StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldBash, 99));
									StartCoroutine(GC.player.moveUnit.CoMove(moveDir, currentTilesMoved, 99));
									AudioController.Play("shieldSwoosh");
								}
							}
							else if (GC.activeAction == GameController.ActiveAction.hook)
							{
								if (ObscuredPrefs.GetString("gameMode") == "tutorial")
								{
									// Hook tutorial: step 14 needs five tiles right, step 16 two
									// left and step 30 three up, while steps 18 and 19 take any
									// hook. A refused hook plays hookInactive and re-enables
									// input.
									if (GC.tutorialController.tutorialStep == 14)
									{
										if (moveDir == Unit.MoveDir.right && currentTilesMoved == 5)
										{
											GC.tutorialController.RemoveAllTextBubbles();
											GC.tutorialController.RemoveAllTutorialArrows();

											GC.tutorialController.tutorialStep += 1;
											GC.tutorialController.StartCoroutine(GC.tutorialController.CoNextTutorialStep());

											AudioController.Play("hookThrow");
											// When a unit or a hook wall ended the path, that tile
											// is the last one counted, so the count reaches it.
											StartCoroutine(GC.player.hookUnit.CoHook(moveDir, currentTilesMoved, GC.player));
										}
										else
										{
											StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.hookInactive, 99));
											GC.canTap = true;
										}
									}
									else if (GC.tutorialController.tutorialStep == 16)
									{
										if (moveDir == Unit.MoveDir.left && currentTilesMoved == 2)
										{
											GC.tutorialController.RemoveAllTextBubbles();
											GC.tutorialController.RemoveAllTutorialArrows();

											GC.tutorialController.tutorialStep += 1;
											GC.tutorialController.StartCoroutine(GC.tutorialController.CoNextTutorialStep());

											AudioController.Play("hookThrow");
											StartCoroutine(GC.player.hookUnit.CoHook(moveDir, currentTilesMoved, GC.player));
										}
										else
										{
											StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.hookInactive, 99));
											GC.canTap = true;
										}
									}
									else if (GC.tutorialController.tutorialStep == 18 || GC.tutorialController.tutorialStep == 19)
									{
										AudioController.Play("hookThrow");
										StartCoroutine(GC.player.hookUnit.CoHook(moveDir, currentTilesMoved, GC.player));
									}
									else if (GC.tutorialController.tutorialStep == 30)
									{
										if (moveDir == Unit.MoveDir.up && currentTilesMoved == 3)
										{
											GC.tutorialController.RemoveAllTextBubbles();
											GC.tutorialController.RemoveAllTutorialArrows();

											GC.tutorialController.tutorialStep += 1;
											GC.tutorialController.StartCoroutine(GC.tutorialController.CoNextTutorialStep());

											AudioController.Play("hookThrow");
											StartCoroutine(GC.player.hookUnit.CoHook(moveDir, currentTilesMoved, GC.player));
										}
										else
										{
											StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.hookInactive, 99));
											GC.canTap = true;
										}
									}
								}
								else
								{
									AudioController.Play("hookThrow");
									StartCoroutine(GC.player.hookUnit.CoHook(moveDir, currentTilesMoved, GC.player));
								}
							}
							else if (GC.activeAction == GameController.ActiveAction.throwShield)
							{
								if (ObscuredPrefs.GetString("gameMode") == "tutorial")
								{
									// In the tutorial a throw is accepted only at step 29, and
									// only four tiles up. At any other step, no branch runs and
									// canTap stays false.
									if (GC.tutorialController.tutorialStep == 29)
									{
										if (moveDir == Unit.MoveDir.up && currentTilesMoved == 4)
										{
											GC.tutorialController.RemoveAllTextBubbles();
											GC.tutorialController.RemoveAllTutorialArrows();

											GC.tutorialController.tutorialStep += 1;
											GC.tutorialController.StartCoroutine(GC.tutorialController.CoNextTutorialStep());

											GC.Shake(8f, 0.2f);
											AudioController.Play("shieldThrow");
											StartCoroutine(GC.player.GetComponent<Player>().CoThrow(moveDir, currentTilesMoved));
										}
										else
										{
											StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shield, 99));
											GC.canTap = true;
										}
									}
								}
								else
								{
									GC.Shake(8f, 0.2f);
									AudioController.Play("shieldThrow");
									StartCoroutine(GC.player.GetComponent<Player>().CoThrow(moveDir, currentTilesMoved));
								}
							}
							else if (GC.activeAction == GameController.ActiveAction.dash)
							{
								// Dash has no tutorial handling. isDashing is set before CoMove
								// starts, so the move begins with the flag already on.
								GC.player.isDashing = true;
								AudioController.Play("shieldSwoosh");
								StartCoroutine(GC.player.moveUnit.CoMove(moveDir, currentTilesMoved, 99));
							}
							else
							{
								// An action with no case here re-enables input without acting.
								GC.canTap = true;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Converts a drag distance along the chosen axis into a tile count, then grows or shrinks the
	/// highlighted path from the player to match, stopping at blocking tiles. It writes
	/// currentTilesMoved, moveDir, stopSelectionAt and lastTileChecked, which OnDrag reads when the
	/// drag ends. The four cases differ in the axis, the sign of the step, the grid bound checked
	/// and whether the player is turned.
	/// </summary>
	void CheckHowManyTilesToMove(float distanceDragged, FingerGestures.SwipeDirection dir)
	{
		// Worked numbers: at 100 world units dragSpeed is 128 - 8 = 120, and 100 / 120 = 0.83
		// rounds to 1 tile. At 500 units it is 128 - 40 = 88, and 500 / 88 = 5.68 rounds to 6
		// tiles.
		float dragSpeed = 128f;

		// The absolute value is used only to shrink dragSpeed. The division below keeps the sign,
		// so a drag back past the start gives a negative count that the cases ignore.
		float posDragDist = distanceDragged;
		if (posDragDist < 0)
		{
			posDragDist *= -1;
		}

		dragSpeed -= posDragDist * 0.08f; // The longer you drag, the shorter the drag per tile becomes, the more tiles it will move

		// Mathf.Round sends exact halves to the even number, so 2.5 gives 2 and 3.5 gives 4.
		int tilesMoved = (int)Mathf.Round(distanceDragged / dragSpeed);

		switch (dir)
		{
			case FingerGestures.SwipeDirection.Left:
				// The path is touched only when the count is not negative and differs from both
				// the selected count and the last count handled. For example, with the path capped
				// at two tiles, a count that stays at 5 over many frames runs the loop once.
				if (currentTilesMoved != tilesMoved && tilesMoved >= 0 && tilesMoved != lastTileChecked)
				{
					lastTileChecked = tilesMoved;

					// Growing the path rechecks every tile from 1 up to the new count, not only
					// the newly reached ones.
					if (currentTilesMoved < tilesMoved)
					{
						// The active pose is set only when the count becomes exactly 1.
						if (tilesMoved == 1)
						{
							if (GC.activeAction == GameController.ActiveAction.shield || GC.activeAction == GameController.ActiveAction.throwShield)
							{
								StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldActive, 99));
							}
							if (GC.activeAction == GameController.ActiveAction.hook)
							{
								StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.hookActive, 99));
							}
						}

						for (int i = 1; i <= tilesMoved; i++)
						{
							// Tiles at or past stopSelectionAt are never added; reaching one
							// redraws the capped path in the else branch instead.
							if (i < stopSelectionAt)
							{
								// A tile off the grid changes nothing, and the loop goes on
								// without lowering stopSelectionAt.
								if (GC.player.x - i >= 0)
								{
									// && binds tighter than ||, so empty tiles pass for every
									// action and lava tiles only for hook and throw.
									if (GC.grid[GC.player.x - i, GC.player.y].type == Tile.Type.empty
									|| GC.grid[GC.player.x - i, GC.player.y].type == Tile.Type.lava &&
									(GC.activeAction == GameController.ActiveAction.hook || GC.activeAction == GameController.ActiveAction.throwShield))
									{
										// A hook stops at the first unit: that unit's tile is
										// selected, and nothing past it can be.
										if (GC.grid[GC.player.x - i, GC.player.y].unit != null && GC.activeAction == GameController.ActiveAction.hook)
										{
											stopSelectionAt = i + 1;
										}

										// currentTilesMoved ends at the largest i that passes.
										// Once a blocked tile lowers stopSelectionAt, later values
										// of i go to the redraw branch.
										currentTilesMoved = i;
										moveDir = Unit.MoveDir.left;

										GC.player.GetComponent<Player>().Turn("left");

										foreach (Tile t in GC.grid)
										{
											// Highlights every tile in the player's row from i
											// tiles left up to the tile next to the player.
											if (t.x >= GC.player.x - i && t.x < GC.player.x && t.y == GC.player.y)
											{
												t.ToggleSelectionSprite(true, false, Tile.SelectionType.empty);
											}
										}
									}
									else if (GC.grid[GC.player.x - i, GC.player.y].type == Tile.Type.wall && GC.grid[GC.player.x - i, GC.player.y].isHookWall
											&& GC.activeAction == GameController.ActiveAction.hook)
									{
										// A hook wall ends a hook path, but the wall tile itself
										// is selected and counted.
										stopSelectionAt = i + 1;
										currentTilesMoved = i;
										moveDir = Unit.MoveDir.left;

										foreach (Tile t in GC.grid)
										{
											if (t.x >= GC.player.x - i && t.x < GC.player.x && t.y == GC.player.y)
											{
												t.ToggleSelectionSprite(true, false, Tile.SelectionType.empty);
											}
										}

										GC.player.GetComponent<Player>().Turn("left");
									}
									else
									{
										// Any other tile blocks: stopSelectionAt = i holds the
										// path at i - 1 tiles and currentTilesMoved keeps its
										// earlier value. With a wall two tiles left and a count of
										// 3, i = 1 selects one tile, i = 2 sets the limit to 2,
										// and i = 3 redraws one tile.
										stopSelectionAt = i;
									}
								}
							}
							else
							{
								// Clears every tile on the grid, then rehighlights the
								// stopSelectionAt - 1 tiles of the capped path. This runs once for
								// each i past the limit.
								foreach (Tile t in GC.grid)
								{
									t.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
									if (t.x >= GC.player.x - (stopSelectionAt - 1) && t.x < GC.player.x && t.y == GC.player.y)
									{
										t.ToggleSelectionSprite(true, false, Tile.SelectionType.empty);
									}
								}
							}
						}
					}
					else
					{
						// Shrinking takes the new count as is, since it is below the old one and
						// so inside a path already checked, and unhighlights the tiles past it.
						currentTilesMoved = tilesMoved;

						foreach (Tile t in GC.grid)
						{
							if (t.x < GC.player.x - tilesMoved && t.y == GC.player.y)
							{
								t.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
							}
						}

						// At zero the pose returns to inactive, matching the active pose set at a
						// count of one.
						if (currentTilesMoved == 0)
						{
							if (GC.activeAction == GameController.ActiveAction.shield || GC.activeAction == GameController.ActiveAction.throwShield)
							{
								StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldInactive, 99));
							}
							if (GC.activeAction == GameController.ActiveAction.hook)
							{
								StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.hookInactive, 99));
							}
						}
					}
				}
				break;

			case FingerGestures.SwipeDirection.Right:
				// Start x minus current x is negative for a rightward drag, so the count is
				// flipped.
				tilesMoved *= -1;

				if (currentTilesMoved != tilesMoved && tilesMoved >= 0 && tilesMoved != lastTileChecked)
				{
					lastTileChecked = tilesMoved;

					if (currentTilesMoved < tilesMoved)
					{
						if (tilesMoved == 1)
						{
							if (GC.activeAction == GameController.ActiveAction.shield || GC.activeAction == GameController.ActiveAction.throwShield)
							{
								StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldActive, 99));
							}
							if (GC.activeAction == GameController.ActiveAction.hook)
							{
								StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.hookActive, 99));
							}
						}

						for (int i = 1; i <= tilesMoved; i++)
						{
							if (i < stopSelectionAt)
							{
								// Right and down are bounded by gridWidth and gridHeight; left and
								// up are bounded by zero.
								if (GC.player.x + i < GC.gridWidth)
								{
									if (GC.grid[GC.player.x + i, GC.player.y].type == Tile.Type.empty
									|| GC.grid[GC.player.x + i, GC.player.y].type == Tile.Type.lava &&
										(GC.activeAction == GameController.ActiveAction.hook || GC.activeAction == GameController.ActiveAction.throwShield))
									{
										if (GC.grid[GC.player.x + i, GC.player.y].unit != null && GC.activeAction == GameController.ActiveAction.hook)
										{
											stopSelectionAt = i + 1;
										}

										currentTilesMoved = i;
										moveDir = Unit.MoveDir.right;

										foreach (Tile t in GC.grid)
										{
											if (t.x <= GC.player.x + i && t.x > GC.player.x && t.y == GC.player.y)
											{
												t.ToggleSelectionSprite(true, false, Tile.SelectionType.empty);
											}
										}

										// Horizontal paths turn the player to face the drag; the
										// Up and Down cases never call Turn.
										GC.player.GetComponent<Player>().Turn("right");
									}
									else if (GC.grid[GC.player.x + i, GC.player.y].type == Tile.Type.wall && GC.grid[GC.player.x + i, GC.player.y].isHookWall
										&& GC.activeAction == GameController.ActiveAction.hook)
									{
										stopSelectionAt = i + 1;
										currentTilesMoved = i;
										moveDir = Unit.MoveDir.right;

										foreach (Tile t in GC.grid)
										{
											if (t.x <= GC.player.x + i && t.x > GC.player.x && t.y == GC.player.y)
											{
												t.ToggleSelectionSprite(true, false, Tile.SelectionType.empty);
											}
										}

										GC.player.GetComponent<Player>().Turn("right");
									}
									else
									{
										stopSelectionAt = i;

									}
								}
							}
							else
							{
								foreach (Tile t in GC.grid)
								{
									t.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
									if (t.x <= GC.player.x + (stopSelectionAt - 1) && t.x > GC.player.x && t.y == GC.player.y)
									{
										t.ToggleSelectionSprite(true, false, Tile.SelectionType.empty);
									}
								}
							}
						}
					}
					else
					{
						currentTilesMoved = tilesMoved;

						foreach (Tile t in GC.grid)
						{
							if (t.x > GC.player.x + tilesMoved && t.y == GC.player.y)
							{
								t.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
							}
						}

						if (currentTilesMoved == 0)
						{
							if (GC.activeAction == GameController.ActiveAction.shield || GC.activeAction == GameController.ActiveAction.throwShield)
							{
								StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldInactive, 99));
							}
							if (GC.activeAction == GameController.ActiveAction.hook)
							{
								StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.hookInactive, 99));
							}
						}
					}
				}
				break;

			case FingerGestures.SwipeDirection.Up:
				// Up steps toward lower grid y. The count is negated as in Right so that an upward
				// drag counts upward.
				tilesMoved *= -1;

				if (currentTilesMoved != tilesMoved && tilesMoved >= 0 && tilesMoved != lastTileChecked)
				{
					lastTileChecked = tilesMoved;

					if (currentTilesMoved < tilesMoved)
					{
						if (tilesMoved == 1)
						{
							if (GC.activeAction == GameController.ActiveAction.shield || GC.activeAction == GameController.ActiveAction.throwShield)
							{
								StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldActive, 99));
							}
							if (GC.activeAction == GameController.ActiveAction.hook)
							{
								StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.hookActive, 99));
							}
						}

						for (int i = 1; i <= tilesMoved; i++)
						{
							if (i < stopSelectionAt)
							{
								// Up steps to player.y - i while world y grows upward, so a tile
								// above the player on screen has a smaller grid y.
								if (GC.player.y - i >= 0)
								{
									if (GC.grid[GC.player.x, GC.player.y - i].type == Tile.Type.empty
									|| GC.grid[GC.player.x, GC.player.y - i].type == Tile.Type.lava &&
										(GC.activeAction == GameController.ActiveAction.hook || GC.activeAction == GameController.ActiveAction.throwShield))
									{
										if (GC.grid[GC.player.x, GC.player.y - i].unit != null && GC.activeAction == GameController.ActiveAction.hook)
										{
											stopSelectionAt = i + 1;
										}
										currentTilesMoved = i;
										moveDir = Unit.MoveDir.up;

										foreach (Tile t in GC.grid)
										{
											if (t.y >= GC.player.y - i && t.y < GC.player.y && t.x == GC.player.x)
											{
												t.ToggleSelectionSprite(true, false, Tile.SelectionType.empty);
											}
										}
									}
									else if (GC.grid[GC.player.x, GC.player.y - i].type == Tile.Type.wall && GC.grid[GC.player.x, GC.player.y - i].isHookWall
											&& GC.activeAction == GameController.ActiveAction.hook)
									{
										stopSelectionAt = i + 1;
										currentTilesMoved = i;
										moveDir = Unit.MoveDir.up;

										foreach (Tile t in GC.grid)
										{
											if (t.y >= GC.player.y - i && t.y < GC.player.y && t.x == GC.player.x)
											{
												t.ToggleSelectionSprite(true, false, Tile.SelectionType.empty);
											}
										}
									}
									else
									{
										stopSelectionAt = i;
									}
								}
							}
							else
							{
								foreach (Tile t in GC.grid)
								{
									t.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
									if (t.y >= GC.player.y - (stopSelectionAt - 1) && t.y < GC.player.y && t.x == GC.player.x)
									{
										t.ToggleSelectionSprite(true, false, Tile.SelectionType.empty);
									}
								}
							}
						}
					}
					else
					{
						currentTilesMoved = tilesMoved;

						foreach (Tile t in GC.grid)
						{
							if (t.y < GC.player.y - tilesMoved && t.x == GC.player.x)
							{
								t.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
							}
						}

						if (currentTilesMoved == 0)
						{
							if (GC.activeAction == GameController.ActiveAction.shield || GC.activeAction == GameController.ActiveAction.throwShield)
							{
								StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldInactive, 99));
							}
							if (GC.activeAction == GameController.ActiveAction.hook)
							{
								StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.hookInactive, 99));
							}
						}
					}
				}
				break;

			case FingerGestures.SwipeDirection.Down:
				// Down uses the distance as is, like Left.
				if (currentTilesMoved != tilesMoved && tilesMoved >= 0 && tilesMoved != lastTileChecked)
				{
					lastTileChecked = tilesMoved;

					if (currentTilesMoved < tilesMoved)
					{
						if (tilesMoved == 1)
						{
							if (GC.activeAction == GameController.ActiveAction.shield || GC.activeAction == GameController.ActiveAction.throwShield)
							{
								StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldActive, 99));
							}
							if (GC.activeAction == GameController.ActiveAction.hook)
							{
								StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.hookActive, 99));
							}
						}

						for (int i = 1; i <= tilesMoved; i++)
						{
							if (i < stopSelectionAt)
							{
								if (GC.player.y + i < GC.gridHeight)
								{
									if (GC.grid[GC.player.x, GC.player.y + i].type == Tile.Type.empty
										|| GC.grid[GC.player.x, GC.player.y + i].type == Tile.Type.lava &&
										(GC.activeAction == GameController.ActiveAction.hook || GC.activeAction == GameController.ActiveAction.throwShield))
									{
										if (GC.grid[GC.player.x, GC.player.y + i].unit != null && GC.activeAction == GameController.ActiveAction.hook)
										{
											stopSelectionAt = i + 1;
										}

										currentTilesMoved = i;
										moveDir = Unit.MoveDir.down;

										foreach (Tile t in GC.grid)
										{
											if (t.y <= GC.player.y + i && t.y > GC.player.y && t.x == GC.player.x)
											{
												t.ToggleSelectionSprite(true, false, Tile.SelectionType.empty);
											}
										}
									}
									else if (GC.grid[GC.player.x, GC.player.y + i].type == Tile.Type.wall && GC.grid[GC.player.x, GC.player.y + i].isHookWall
											&& GC.activeAction == GameController.ActiveAction.hook)
									{
										stopSelectionAt = i + 1;
										currentTilesMoved = i;
										moveDir = Unit.MoveDir.down;

										foreach (Tile t in GC.grid)
										{
											if (t.y <= GC.player.y + i && t.y > GC.player.y && t.x == GC.player.x)
											{
												t.ToggleSelectionSprite(true, false, Tile.SelectionType.empty);
											}
										}
									}
									else
									{
										stopSelectionAt = i;
									}
								}
							}
							else
							{
								foreach (Tile t in GC.grid)
								{
									t.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
									if (t.y <= GC.player.y + (stopSelectionAt - 1) && t.y > GC.player.y && t.x == GC.player.x)
									{
										t.ToggleSelectionSprite(true, false, Tile.SelectionType.empty);
									}
								}
							}
						}
					}
					else
					{
						currentTilesMoved = tilesMoved;

						foreach (Tile t in GC.grid)
						{
							if (t.y > GC.player.y + tilesMoved && t.x == GC.player.x)
							{
								t.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
							}
						}

						if (currentTilesMoved == 0)
						{
							if (GC.activeAction == GameController.ActiveAction.shield || GC.activeAction == GameController.ActiveAction.throwShield)
							{
								StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldInactive, 99));
							}
							if (GC.activeAction == GameController.ActiveAction.hook)
							{
								StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.hookInactive, 99));
							}
						}
					}
				}
				break;
		}
	}

	/// <summary>
	/// With true, highlights the empty, unit-free tiles around the player that OnTap can then leap
	/// to. With false, clears every highlighted tile on the grid, including any drag path.
	/// </summary>
	public void ToggleLeapPositions(bool active)
	{
		Unit unit = GC.player;
		if (active == true)
		{
			int yOffset = 0, xOffset = 0;

			// Each pass sets the first tile of one three-tile strip, and the inner loop walks
			// along it.
			for (int i = 0; i < 4; i++)
			{
				switch (i)
				{
					case 0:
						yOffset = -2; xOffset = -1;
						break;
					case 1:
						yOffset = 2; xOffset = -1;
						break;
					case 2:
						yOffset = -1; xOffset = 2;
						break;
					case 3:
						yOffset = -1; xOffset = -2;
						break;
				}

				for (int j = 0; j < 3; j++)
				{
					// With the player at (4, 4) the twelve candidates are x 3..5 at y 2 and at y 6,
					// and y 3..5 at x 2 and at x 6: a three-wide strip two tiles away on each side.
					// Only empty tiles with no unit on them are highlighted.
					if (unit.y + yOffset >= 0 && unit.y + yOffset < GC.gridHeight
					 && unit.x + xOffset >= 0 && unit.x + xOffset < GC.gridWidth
					 && GC.grid[unit.x + xOffset, unit.y + yOffset].type == Tile.Type.empty
					 && GC.grid[unit.x + xOffset, unit.y + yOffset].unit == null)
					{
						GC.grid[unit.x + xOffset, unit.y + yOffset].ToggleSelectionSprite(true, false, Tile.SelectionType.empty);
					}

					// The strips two rows away (i 0 and 1) advance along x; the strips two columns
					// away (i 2 and 3) advance along y.
					switch (i)
					{
						case 0:
							xOffset++;
							break;
						case 1:
							xOffset++;
							break;
						case 2:
							yOffset++;
							break;
						case 3:
							yOffset++;
							break;
					}
				}
			}
		}
		else
		{
			foreach (Tile t in GC.grid)
			{
				if (t.isHighlighted == true)
				{
					t.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
				}
			}
		}
	}
}
