/*
 * Moves a grid unit one tile at a time in a direction for a number of steps, reacting to whatever
 * occupies each next tile. CoMove counts the steps down, picks the neighbouring cell by direction
 * and hands it to CheckNextTileForUnit (occupied cell), CheckNextTileForType (empty cell, by
 * floor, wall or lava) or CheckUnitForStun (off the grid); each returns whether the move has
 * ended. Those helpers rewrite GC.grid and the unit's x and y, start GC.CoMoveTo tweens and may
 * restart CoMove for pass-bys and rune tiles, carrying the first call's power along as
 * startingPower. When every step runs free, CoMove settles the unit: shield drop, player landing
 * shockwave and tutorial progress, or lava and idle handling for other units.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using DG.Tweening;
using PathologicalGames;
using CodeStage.AntiCheat.ObscuredTypes;

public class MoveUnit : MonoBehaviour
{
    /// <summary>
    /// The unit this component moves. Its x and y must match its cell in GC.grid, because every
    /// step reads neighbours from them and clears the old cell through them.
    /// </summary>
    public Unit unit;
    /// <summary>
    /// Cached in Awake; every method below reads the grid, sizes and controllers through it, so
    /// Awake must run before Move.
    /// </summary>
    private GameController GC;

    void Awake()
    {
        // Resolves the GameController from the singleton instance once, instead of on each step.
        GC = GameController.Instance.GetComponent<GameController>();
    }

    void OnDespawned()
    {
        // When PoolManager despawns the object, this component is destroyed, so a respawned object
        // comes back without it.
        Destroy(gameObject.GetComponent<MoveUnit>());
    }

    private void CreateMoveParticle(Unit.MoveDir dir)
    {
        // The prefab name is "moveParticle" followed by the enum member name, so each MoveDir
        // member needs a matching prefab in the "Pool" pool.
        SortingLayerExposed newMoveParticle = PoolManager.Pools["Pool"].Spawn("moveParticle" + dir.ToString()).GetComponent<SortingLayerExposed>();
        newMoveParticle.transform.parent = GC.unitAnchor.transform;
        // Placed at the unit's local position but 70 units lower, under unitAnchor so it shares
        // the units' space.
        newMoveParticle.transform.localPosition = new Vector3(unit.transform.localPosition.x, unit.transform.localPosition.y - 70, unit.transform.localPosition.z);
        // Two sorting orders above the unit's current tile sprite; moving down overrides this with
        // six above.
        newMoveParticle.order = GC.grid[unit.x, unit.y].sprite.SortingOrder + 2;
        if (dir == Unit.MoveDir.down)
        {
            newMoveParticle.order = GC.grid[unit.x, unit.y].sprite.SortingOrder + 6;
        }
        // Applies the order set above to the spawned renderer.
        newMoveParticle.UpdateOrder(0);
    }

    /// <summary>
    /// Runs CoMove on this component. The default sPower of 99 means no carried starting power, so
    /// CoMove uses power itself.
    /// </summary>
    public void Move(Unit.MoveDir dir, int power, int sPower = 99)
    {
        StartCoroutine(CoMove(dir, power, sPower));
    }

    public IEnumerator CoMove(Unit.MoveDir dir, int power, int sPower = 99)
    {
        // Set true by whichever check ends the move; after that the loop only waits out its
        // remaining steps.
        var hasStoppedMoving = false;
        var startingPower = power;

        // Restarted moves (pass-by, rune) pass the first call's power here, so pushes later in the
        // chain still see the original value, e.g. a move of 3 redirected by a rune with 4 keeps
        // startingPower 3.
        if (sPower != 99)
        {
            startingPower = sPower;
        }

        // i is the remaining power handed to each check. With power 0 or less the loop never runs
        // and the unit goes straight to settling below.
        for (int i = power; i > 0; i--)
        {
            if (!hasStoppedMoving)
            {
                // Up is y - 1, down is y + 1, left is x - 1, right is x + 1; each case
                // bounds-checks the neighbour before indexing GC.grid.
                switch (dir)
                {
                    case Unit.MoveDir.up:
                        
                        if (unit.y - 1 >= 0)
                        {
                            if (GC.grid[unit.x, unit.y - 1].unit != null)
                            {
                                hasStoppedMoving = CheckNextTileForUnit(unit.x, unit.y - 1, dir, i, startingPower);
                            }
                            else
                            {
                                hasStoppedMoving = CheckNextTileForType(unit.x, unit.y - 1, dir, i, startingPower);
                            }
                        }
                        else
                        {
                            // Off the edge of the grid: the out-of-range coordinates are passed
                            // along, but CheckUnitForStun does not read them, so the unit is
                            // stunned as if it hit a wall.
                            hasStoppedMoving = CheckUnitForStun(unit.x, unit.y - 1, dir, i);
                        }
                        break;
                    case Unit.MoveDir.down:
                        if (unit.y + 1 < GC.gridHeight)
                        {
                            if (GC.grid[unit.x, unit.y + 1].unit != null)
                            {
                                hasStoppedMoving = CheckNextTileForUnit(unit.x, unit.y + 1, dir, i, startingPower);
                            }
                            else
                            {
                                hasStoppedMoving = CheckNextTileForType(unit.x, unit.y + 1, dir, i, startingPower);
                            }
                        }
                        else
                        {
                            hasStoppedMoving = CheckUnitForStun(unit.x, unit.y + 1, dir, i);
                        }
                        break;
                    case Unit.MoveDir.left:
                        if (unit.x - 1 >= 0)
                        {
                            if (GC.grid[unit.x - 1, unit.y].unit != null)
                            {
                                hasStoppedMoving = CheckNextTileForUnit(unit.x - 1, unit.y, dir, i, startingPower);
                            }
                            else
                            {
                                hasStoppedMoving = CheckNextTileForType(unit.x - 1, unit.y, dir, i, startingPower);
                            }
                        }
                        else
                        {
                            hasStoppedMoving = CheckUnitForStun(unit.x - 1, unit.y, dir, i);
                        }
                        break;
                    case Unit.MoveDir.right:
                        if (unit.x + 1 < GC.gridWidth)
                        {
                            if (GC.grid[unit.x + 1, unit.y].unit != null)
                            {
                                hasStoppedMoving = CheckNextTileForUnit(unit.x + 1, unit.y, dir, i, startingPower);
                            }
                            else
                            {
                                hasStoppedMoving = CheckNextTileForType(unit.x + 1, unit.y, dir, i, startingPower);
                            }
                        }
                        else
                        {
                            hasStoppedMoving = CheckUnitForStun(unit.x + 1, unit.y, dir, i);
                        }
                        break;
                }
            }
            // One step every 0.2s, even after stopping, so a move of 3 that stops on its first
            // step still holds this coroutine for 0.6s.
            yield return new WaitForSeconds(0.2f);
        }

        // Reached only when no check ended the move, i.e. every step was a free floor step or a
        // flying pass over lava; the unit settles where it is.
        if (!hasStoppedMoving)
        {
            //dropping shield

            if (unit.unitType == Unit.UnitType.shield)
            {
                // A flying shield lands: sprite reset, flight cleared, and a rune under it
                // toggles.
                unit.sprite.SetSprite("shield");
                unit.isFlying = false;
                AudioController.Play("shieldDrop");

                if (GC.grid[unit.x, unit.y].hasRune)
                    StartCoroutine(GC.grid[unit.x, unit.y].GetComponent<RuneTile>().CoSwitch());

                GC.RemoveChainMeter(false);
            }

            // The player landing, whether from a walk or a flight.
            if (GC.player == unit)
            {
                // Flight state is captured before it is cleared, since it decides both the
                // shockwave and whether the chain meter drops.
                var wasFlying = unit.isFlying;
                unit.isFlying = false;

                // Restores the animation for the current action; any other action leaves the
                // animation as it is.
                switch (GC.activeAction)
                {
                    case GameController.ActiveAction.shield:
                        StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.shield, 21));
                        break;
                    case GameController.ActiveAction.idle:
                    case GameController.ActiveAction.dash:
                        StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.idle, 99));
                        break;
                    case GameController.ActiveAction.hook:
                        StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.hook, 25));
                        break;
                }

                if (wasFlying)
                {
                    AudioController.Play("jumpImpact");
                    GC.Shake(10f, 0.15f);
                    int offsetX = 0;
                    int offsetY = 0;
                    List<Unit> impactedUnits = new List<Unit>();
                    // Eight offsets go clockwise from the cell above (0, -1), through right and
                    // below, to the upper-left (-1, -1); y grows downward, as with MoveDir.up
                    // above.
                    for (int i = 0; i < 8; i++)
                    {
                        switch (i)
                        {
                            case 0:
                                offsetX = 0;
                                offsetY = -1;
                                break;
                            case 1:
                                offsetX = 1;
                                offsetY = -1;
                                break;
                            case 2:
                                offsetX = 1;
                                offsetY = 0;
                                break;
                            case 3:
                                offsetX = 1;
                                offsetY = 1;
                                break;
                            case 4:
                                offsetX = 0;
                                offsetY = 1;
                                break;
                            case 5:
                                offsetX = -1;
                                offsetY = 1;
                                break;
                            case 6:
                                offsetX = -1;
                                offsetY = 0;
                                break;
                            case 7:
                                offsetX = -1;
                                offsetY = -1;
                                break;
                        }

                        // Neighbours outside the grid are skipped, e.g. a player at (0, 0) only
                        // reaches offsets 2, 3 and 4.
                        if (unit.y + offsetY >= 0 && unit.y + offsetY < GC.gridHeight && unit.x + offsetX >= 0 && unit.x + offsetX < GC.gridWidth)
                        {
                            var distanceToCover = 25f;
                            // Each neighbouring tile sprite jumps 25 units up and is tweened back
                            // down over 1.5s with an elastic ease; the target is read after the
                            // jump, so it ends at its old height.
                            GC.grid[unit.x + offsetX, unit.y + offsetY].sprite.transform.localPosition = new Vector3(GC.grid[unit.x + offsetX, unit.y + offsetY].sprite.transform.localPosition.x, GC.grid[unit.x + offsetX, unit.y + offsetY].sprite.transform.localPosition.y + distanceToCover, 0);
                            GC.grid[unit.x + offsetX, unit.y + offsetY].sprite.transform.DOLocalMove(new Vector3(GC.grid[unit.x + offsetX, unit.y + offsetY].sprite.transform.localPosition.x, GC.grid[unit.x + offsetX, unit.y + offsetY].sprite.transform.localPosition.y - distanceToCover, 0), 1.5f).SetEase(Ease.OutElastic);

                            if (GC.grid[unit.x + offsetX, unit.y + offsetY].type == Tile.Type.lava)
                            {
                                // A lava neighbour gets a leap particle 25 above the next highest
                                // sorting layer, so it draws over the tiles.
                                var newLeapParticle = PoolManager.Pools["Pool"].Spawn("leapParticle").GetComponent<SortingLayerExposed>();
                                newLeapParticle.transform.parent = GC.tileAnchor.transform;
                                newLeapParticle.transform.localPosition = GC.grid[unit.x + offsetX, unit.y + offsetY].transform.localPosition; 
                                newLeapParticle.order = GC.layerManager.GetNextHighestSortingLayer() + 25;
                                newLeapParticle.UpdateOrder(0);
                            }

                            if (GC.grid[unit.x + offsetX, unit.y + offsetY].unit != null)
                            {
                                var impactedUnit = GC.grid[unit.x + offsetX, unit.y + offsetY].unit;
                                // Units on neighbouring cells get the same 25-unit bounce as the
                                // tiles.
                                impactedUnit.transform.localPosition = new Vector3(impactedUnit.transform.localPosition.x, impactedUnit.transform.localPosition.y + distanceToCover, 0);
                                impactedUnit.transform.DOLocalMove(new Vector3(impactedUnit.transform.localPosition.x, impactedUnit.transform.localPosition.y - distanceToCover, 0), 1.5f).SetEase(Ease.OutElastic);
                                impactedUnits.Add(impactedUnit);
                                // Every unit next to the landing is stunned unless it already is.
                                if (!impactedUnit.isStunned)
                                {
                                    StartCoroutine(impactedUnit.stunUnit.CoToggleStun(impactedUnit, true));
                                }

                                // A grounded unit next to the landing that stands on lava dies; it
                                // is marked busy first, and a flying-type enemy killed this way
                                // reports an achievement.
                                if (GC.grid[unit.x + offsetX, unit.y + offsetY].type == Tile.Type.lava && !impactedUnit.isFlying)
                                {
                                        if (impactedUnit.unitType == Unit.UnitType.enemyFlying)
                                        {
                                            HighscoreAchievementManager.Instance.ReportAchievement(HighscoreAchievementManager.AchievementType.flyingLeap);
                                        }

                                    impactedUnit.isBusy = true;
                                    StartCoroutine(GC.CoKillUnit(impactedUnit, Unit.DeathType.lava));
                                }
                            }
                        }
                    }
                }

                // The player dies if the landing tile itself is lava; otherwise he is freed to
                // act.
                if (GC.grid[unit.x, unit.y].type == Tile.Type.lava)
                {
                    StartCoroutine(GC.CoKillUnit(unit, Unit.DeathType.lava));
                }
                else
                {
                    unit.isBusy = false;
                    // The chain meter drops only after a plain walk on the player's turn, not
                    // after landing from a flight.
                    if (!wasFlying && GC.isPlayerTurn)
                    {
                        GC.RemoveChainMeter(false);
                    }

                    // In the tutorial, step 4 advances on any finished move; steps 5, 11, 19 and
                    // 26 advance only when the player ends on one fixed cell, and otherwise
                    // tapping is re-enabled so the player can try again.
                    if (ObscuredPrefs.GetString("gameMode") == "tutorial")
                    {
                        if (GC.tutorialController.tutorialStep == 4)
                        {
                            StartCoroutine(GC.tutorialController.CoNextTutorialStep());
                        }
                        else if (GC.tutorialController.tutorialStep == 5)
                        {
                            if (GC.grid[1, 6].unit == GC.player)
                            {
                                StartCoroutine(GC.tutorialController.CoNextTutorialStep());
                            }
                            else
                            {
                                GC.canTap = true;
                            }
                        }
                        else if (GC.tutorialController.tutorialStep == 11)
                        {
                            if (GC.grid[3, 1].unit == GC.player)
                            {
                                // Unlike step 5, steps 11, 19 and 26 add one to tutorialStep
                                // before calling CoNextTutorialStep.
                                GC.tutorialController.tutorialStep++;
                                StartCoroutine(GC.tutorialController.CoNextTutorialStep());
                            }
                            else
                            {
                                GC.canTap = true;
                            }
                        }
                        else if (GC.tutorialController.tutorialStep == 19)
                        {
                            if (GC.grid[8, 4].unit == GC.player)
                            {
                                GC.tutorialController.tutorialStep++;
                                StartCoroutine(GC.tutorialController.CoNextTutorialStep());
                            }
                            else
                            {
                                GC.canTap = true;
                            }
                        }
                        else if (GC.tutorialController.tutorialStep == 26)
                        {
                            if (GC.grid[2, 8].unit == GC.player)
                            {
                                GC.tutorialController.tutorialStep++;
                                StartCoroutine(GC.tutorialController.CoNextTutorialStep());
                            }
                            else
                            {
                                GC.canTap = true;
                            }
                        }
                    }
                }
            }
            else
            {
                // Any other unit dies on lava unless flying; otherwise it is freed, and a unit
                // with SWF set returns to its idle animation.
                if (GC.grid[unit.x, unit.y].type == Tile.Type.lava && !unit.isFlying)
                {
                    StartCoroutine(GC.CoKillUnit(unit, Unit.DeathType.lava));
                }
                else
                {
                    unit.isBusy = false;
                    if (unit.SWF)
                    {
                        StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.idle,99));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles a step into an occupied cell. A passable unit is used once: a player absorbs a
    /// moving shield, anything else swaps places with the mover. A player and shield that meet
    /// otherwise become a pickup, and every other case becomes a push through pushUnit. Returns
    /// true on every path; any further motion comes from the coroutines it starts.
    /// </summary>
    private bool CheckNextTileForUnit(int x, int y, Unit.MoveDir dir, int power, int startingPower)
    {
        var hasStoppedMoving = false;

        Unit unitToCheck = GC.grid[x, y].unit;
        if (unitToCheck.isPassable)
        {
            // Cleared at once, so a unit can be passed through only once until something sets it
            // passable again.
            unitToCheck.isPassable = false;
            if (unitToCheck.unitType == Unit.UnitType.player && unit.unitType == Unit.UnitType.shield)
            {
                hasStoppedMoving = true;
                AudioController.Play("shieldPickup");
                unitToCheck.hasShield = true;
                unitToCheck.isDashing = false;
                // The shield's cell is emptied; the player keeps his own cell and gains hasShield.
                GC.grid[unit.x, unit.y].unit = null;
                GC.activeAction = GameController.ActiveAction.idle;
                StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.idle, 99));
                GC.uiController.ToggleDashButton(false);
                GC.uiController.UpdateButtonUI();
                GC.uiController.ToggleActiveButton();
                GC.units.Remove(unit);
                // The shield goes back to the pool, parented under the pool's transform.
                PoolManager.Pools["Pool"].Despawn(unit.transform, PoolManager.Pools["Pool"].transform);
            }
            else
            {
                //passby
                AudioController.Play("passby");
                hasStoppedMoving = true;
                
                // A player being passed through switches to the hook animation.
                if (GC.grid[x, y].unit.unitType == Unit.UnitType.player)
                {
                    StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.hook, 25));
                }

                // Both positions are saved before anything changes, because the grid and the x/y
                // fields are swapped in place below.
                var oldUnitX = unit.x;
                var oldUnitY = unit.y;
                var unitToCheckX = unitToCheck.x;
                var unitToCheckY = unitToCheck.y;

                //move both units to the others original tile
                GC.StartCoroutine (GC.CoMoveTo(unit, unitToCheckX, unitToCheckY));
                // Both tweens run on GC, so they keep going even if this component is destroyed
                // mid-move.
                GC.StartCoroutine (GC.CoMoveTo(unitToCheck, oldUnitX, oldUnitY));

                //update grid position of units
                GC.grid[oldUnitX, oldUnitY].unit = unitToCheck;
                GC.grid[unitToCheckX, unitToCheckY].unit = unit;

                //reset unit positions
                unitToCheck.x = oldUnitX;
                unitToCheck.y = oldUnitY;
                unit.x = unitToCheckX;
                unit.y = unitToCheckY;

                // The swap spends one step: with i = 3, the continuation resumes with power 2
                // after 0.2s, while this loop stops because true is returned.
                StartCoroutine(CoDelayedPassBy(unit, dir, power - 1, startingPower, unitToCheck));
            }
        }
        else if ((unitToCheck.unitType == Unit.UnitType.player && unit.unitType == Unit.UnitType.shield) || (unitToCheck.unitType == Unit.UnitType.shield && unit.unitType == Unit.UnitType.player))
        {
            // The player and shield meet without passability, so this is a pickup and adds to the
            // chain meter at the player's position.
            hasStoppedMoving = true;
            AudioController.Play("shieldPickup");
            GC.AddChainMeter(false, GC.player.transform.position);

            if (unitToCheck.unitType == Unit.UnitType.player && unit.unitType == Unit.UnitType.shield)
            {
                unitToCheck.hasShield = true;
                unitToCheck.isDashing = false;
                GC.grid[unit.x, unit.y].unit = null;
                GC.activeAction = GameController.ActiveAction.idle;
                StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.idle, 99));
                GC.uiController.ToggleDashButton(false);
                GC.uiController.UpdateButtonUI();
                GC.uiController.ToggleActiveButton();
                // The shield leaves GC.units and its tile; the player keeps his.
                GC.units.Remove(unit);
                PoolManager.Pools["Pool"].Despawn(unit.transform, PoolManager.Pools["Pool"].transform);
            }
            else if (unitToCheck.unitType == Unit.UnitType.shield && unit.unitType == Unit.UnitType.player)
            {
                unit.hasShield = true;
                unit.isDashing = false;
                GC.activeAction = GameController.ActiveAction.idle;
                StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.idle, 99));
                GC.uiController.ToggleDashButton(false);
                GC.uiController.UpdateButtonUI();
                GC.uiController.ToggleActiveButton();
                // The moving player takes the shield's tile. Both tiles are cleared first, then
                // only the target is filled, so the player's old tile is left empty. The shield
                // leaves GC.units.
                GC.units.Remove(unitToCheck);
                PoolManager.Pools["Pool"].Despawn(unitToCheck.transform, PoolManager.Pools["Pool"].transform);

                // Saved before the shield's cell is cleared, as the player's new position.
                var oldUnitToCheckX = unitToCheck.x;
                var oldUnitToCheckY = unitToCheck.y;

                GC.grid[unitToCheck.x, unitToCheck.y].unit = null;
                GC.grid[unit.x, unit.y].unit = null;

                //update grid position of units
                GC.StartCoroutine(GC.CoMoveTo(unit, oldUnitToCheckX, oldUnitToCheckY));
                GC.grid[oldUnitToCheckX, oldUnitToCheckY].unit = unit;

                //reset unit positions
                unit.x = oldUnitToCheckX;
                unit.y = oldUnitToCheckY;

                // Frees the player after one step's delay, once the move to the shield's cell has
                // started.
                StartCoroutine(CoPickupShield(unit));
            }

        }
        else
        {
            // Any other unit is pushed with the remaining power and the original startingPower; a
            // ram enemy returns to idle first.
            hasStoppedMoving = true;
            if (unit.unitType == Unit.UnitType.enemyRam)
            {
                StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.idle, 99));
            }
            // The push coroutine takes over from here; this move ends at its current cell.
            StartCoroutine(unit.pushUnit.CoPushUnit(dir, unit, unitToCheck, power, startingPower));
        }

        return hasStoppedMoving;
    }

    /// <summary>
    /// Continues a pass-by after one step's delay. The mover dies on lava unless flying, or else
    /// carries on with the reduced power; with power 0, CoMove skips its loop and settles the unit
    /// at once.
    /// </summary>
    private IEnumerator CoDelayedPassBy(Unit unit, Unit.MoveDir dir, int power, int startingPower, Unit unitToCheck)
    {
        yield return new WaitForSeconds(0.2f);
        if (GC.grid[unit.x, unit.y].type == Tile.Type.lava && !unit.isFlying)
        {
            GC.StartCoroutine(GC.CoKillUnit(unit, Unit.DeathType.lava));
        }
        else
        {
            StartCoroutine(unit.moveUnit.CoMove(dir, power, startingPower));
        }

        // The passed unit is checked at its swapped position and dies if that cell is lava and it
        // is not flying.
        if (GC.grid[unitToCheck.x, unitToCheck.y].type == Tile.Type.lava && !unitToCheck.isFlying)
        {
            GC.StartCoroutine(GC.CoKillUnit(unitToCheck, Unit.DeathType.lava));
        }
    }

    /// <summary>
    /// Clears isBusy 0.2s after a shield pickup, matching one step's delay.
    /// </summary>
    private IEnumerator CoPickupShield(Unit unitToDeactivate)
    {
        yield return new WaitForSeconds(0.2f);
        unitToDeactivate.isBusy = false;
    }

    /// <summary>
    /// Handles a step into an empty cell by its tile type. Floor moves the unit and may trigger a
    /// rune; wall kills on spikes or stuns; lava moves the unit and kills it unless it is flying.
    /// Only a plain floor step or a flying lava step returns false and lets the loop go on.
    /// </summary>
    private bool CheckNextTileForType(int x, int y, Unit.MoveDir dir, int power, int startingPower)
    {
        //check tile type and act accordingly
        Tile tileToCheck = GC.grid[x, y];
        var hasStoppedMoving = false;

        switch (tileToCheck.type)
        {
            case Tile.Type.floor:
                // The old cell is cleared through unit.x and unit.y before they are updated; doing
                // the assignments first would clear the new cell instead.
                GC.StartCoroutine(GC.CoMoveTo(unit, x, y));
                GC.grid[unit.x, unit.y].unit = null;
                GC.grid[x, y].unit = unit;
                unit.x = x;
                unit.y = y;
                // Only grounded units trigger runes. At tutorial step 26 a rune is ignored and the
                // unit keeps moving as on plain floor.
                if (tileToCheck.hasRune && !unit.isFlying)
                {
                    if (ObscuredPrefs.GetString("gameMode") == "tutorial")
                    {
                        if (GC.tutorialController.tutorialStep == 26)
                        {
                            //do nothing; don't activate rune until block is freed from snares
                        }
                        else
                        {
                            // Entering the rune uses one step, and power never goes below 0, e.g.
                            // i = 3 becomes 2, which CoMoveUnitByRune may double to 4.
                            if (power > 0)
                            {
                                power--;
                            }
                            hasStoppedMoving = true;
                            StartCoroutine(CoMoveUnitByRune(tileToCheck, dir, power, startingPower));
                            // The rune toggles while the redirect waits its 0.2s.
                            StartCoroutine(tileToCheck.GetComponent<RuneTile>().CoSwitch());
                        }
                    }
                    else
                    {
                        if (power > 0)
                        {
                            power--;
                        }
                        hasStoppedMoving = true;
                        StartCoroutine(CoMoveUnitByRune(tileToCheck, dir, power, startingPower));
                        StartCoroutine(tileToCheck.GetComponent<RuneTile>().CoSwitch());
                    }
                }
                else
                {
                    hasStoppedMoving = false;
                }
                break;
            case Tile.Type.wall:
                // A spiked face is hit only when it faces the mover: moving up hits bottom spikes,
                // down hits top, left hits right, right hits left.
                var hasHitSpikes = false;
                if (tileToCheck.isSpikeWall)
                {
                    var spikeWall = tileToCheck.GetComponent<SpikeWall>();
                    switch (dir)
                    {
                        case Unit.MoveDir.up:
                            if (spikeWall.hasSpikesBottom)
                            {
                                hasHitSpikes = true;
                            }
                            break;
                        case Unit.MoveDir.down:
                            if (spikeWall.hasSpikesTop)
                            {
                                hasHitSpikes = true;
                            }
                            break;
                        case Unit.MoveDir.left:
                            if (spikeWall.hasSpikesRight)
                            {
                                hasHitSpikes = true;
                            }
                            break;
                        case Unit.MoveDir.right:
                            if (spikeWall.hasSpikesLeft)
                            {
                                hasHitSpikes = true;
                            }
                            break;
                    }
                }

                if (hasHitSpikes)
                {
                    // A bomb explodes on spikes instead of dying like other units.
                    if (unit.unitType == Unit.UnitType.bomb)
                    {
                        hasStoppedMoving = true;
                        StartCoroutine(unit.GetComponent<Bomb>().CoExplode());
                    }
                    else
                    {
                        hasStoppedMoving = true;
                        StartCoroutine(GC.CoKillUnit(unit, Unit.DeathType.spike));
                    }
                }
                else
                {
                    // A plain wall stuns anything but a shield, then the unit's own cell decides
                    // whether it dies on lava or is freed.
                    if (unit.unitType != Unit.UnitType.shield && !unit.isStunned)
                    {
                        StartCoroutine(unit.stunUnit.CoToggleStun(unit, true));
                    }

                    if (GC.grid[unit.x, unit.y].type == Tile.Type.lava && !unit.isFlying)
                    {
                        hasStoppedMoving = true;
                        StartCoroutine(GC.CoKillUnit(unit, Unit.DeathType.lava));
                    }
                    else
                    {
                        unit.isBusy = false;
                        hasStoppedMoving = true;
                    }
                    
                }
                break;
            case Tile.Type.lava:
                // The unit enters the lava cell first, so a flying unit simply passes over it and
                // keeps moving.
                GC.StartCoroutine(GC.CoMoveTo(unit, x, y));
                GC.grid[unit.x, unit.y].unit = null;
                GC.grid[x, y].unit = unit;
                unit.x = x;
                unit.y = y;

                if (!unit.isFlying)
                {
                    hasStoppedMoving = true;
                    StartCoroutine(GC.CoKillUnit(unit, Unit.DeathType.lava));
                }
                else
                {
                    hasStoppedMoving = false;
                }
                break;
        }

        return hasStoppedMoving;
    }

    /// <summary>
    /// Stops a unit at the grid edge: stun unless shield or already stunned, then death if its
    /// current cell is lava and it is grounded. Its parameters are not read, and it returns true on
    /// every path.
    /// </summary>
    private bool CheckUnitForStun(int x, int y, Unit.MoveDir dir, int power)
    {
        var hasStoppedMoving = true;
        if (unit.unitType != Unit.UnitType.shield && !unit.isStunned)
        {
            StartCoroutine(unit.stunUnit.CoToggleStun(unit, true));
        }

        if (GC.grid[unit.x, unit.y].type == Tile.Type.lava && !unit.isFlying)
        {
            hasStoppedMoving = true;
            StartCoroutine(GC.CoKillUnit(unit, Unit.DeathType.lava));
        }
        else
        {
            unit.isBusy = false;
            hasStoppedMoving = true;
        }

        return hasStoppedMoving;
    }

    /// <summary>
    /// After one step's delay, restarts CoMove in the rune's direction with startingPower carried
    /// on. Power doubles when the rune points the same way as travel, e.g. moving right with 2 onto
    /// a right rune gives 4, an up rune gives 2. The cast works on underlying values, so RuneDir
    /// and MoveDir members must share the same numbers.
    /// </summary>
    private IEnumerator CoMoveUnitByRune(Tile tile, Unit.MoveDir dir, int power, int startingPower)
    {
        yield return new WaitForSeconds(0.2f);

        switch (dir)
        {
            case Unit.MoveDir.up:
                if (tile.runeDir == Tile.RuneDir.up)
                {
                    StartCoroutine(CoMove((Unit.MoveDir)tile.runeDir, power * 2, startingPower));
                }
                else
                {
                    StartCoroutine(CoMove((Unit.MoveDir)tile.runeDir, power, startingPower));
                }
                break;
            case Unit.MoveDir.down:
                if (tile.runeDir == Tile.RuneDir.down)
                {
                    StartCoroutine(CoMove((Unit.MoveDir)tile.runeDir, power * 2, startingPower));
                }
                else
                {
                    StartCoroutine(CoMove((Unit.MoveDir)tile.runeDir, power, startingPower));
                }
                break;
            case Unit.MoveDir.left:
                if (tile.runeDir == Tile.RuneDir.left)
                {
                    StartCoroutine (CoMove((Unit.MoveDir)tile.runeDir, power * 2, startingPower));
                }
                else
                {
                    StartCoroutine (CoMove((Unit.MoveDir)tile.runeDir, power, startingPower));
                }
                break;
            case Unit.MoveDir.right:
                if (tile.runeDir == Tile.RuneDir.right)
                {
                    StartCoroutine (CoMove((Unit.MoveDir)tile.runeDir, power * 2, startingPower));
                }
                else
                {
                    StartCoroutine (CoMove((Unit.MoveDir)tile.runeDir, power, startingPower));
                }
                break;
        }
    }

    /// <summary>
    /// The same four steps as the floor and lava cases: start the tween, clear the old cell, fill
    /// the new one, then update x and y.
    /// </summary>
    private void MoveUnitToTile(int x, int y)
    {
        GC.StartCoroutine(GC.CoMoveTo(unit, x, y));
        GC.grid[unit.x, unit.y].unit = null;
        GC.grid[x, y].unit = unit;
        unit.x = x;
        unit.y = y;
    }
}
