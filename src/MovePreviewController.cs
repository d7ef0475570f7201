/*
 * Marks the grid tiles that enemy units threaten by setting each tile's isAffectedByEnemy flag,
 * and records every marked tile in tilesHighlighted. DisplayMovePreview first clears the previous
 * marks through HideMoveDisplay, then picks a shape for each unit in GC.units from its type (or a
 * mimic's next ability). The melee shape covers the four orthogonal neighbours; the ranged shape
 * casts a line in each of the four directions. The list and the tile flags must stay in step,
 * because clearing only resets tiles found in the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class MovePreviewController : MonoBehaviour
{
    /// <summary>
    /// Supplies the unit list, grid, grid size and player; it must be assigned before any preview
    /// call.
    /// </summary>
    public GameController GC;
    /// <summary>
    /// Holds every tile flagged by the last preview. Adds are not checked, so overlapping previews
    /// can list a tile more than once; that is harmless when clearing.
    /// </summary>
    public List<Tile> tilesHighlighted = new List<Tile>();

    public void DisplayMovePreview()
    {
        // Clearing first unflags tiles that an earlier preview marked but that are no longer
        // threatened.
        HideMoveDisplay();
        foreach (Unit unit in GC.units)
        {
            switch (unit.unitType)
            {
                case Unit.UnitType.enemyMelee:
                case Unit.UnitType.enemyBlocker:
                    DisplayMeleePreview(unit);
                    break;
                case Unit.UnitType.bomb:
                    // A bomb shows its neighbours only when bombTimer is exactly 1; any other
                    // value shows nothing.
                    if (unit.GetComponent<Bomb>().bombTimer == 1)
                    {
                        DisplayMeleePreview(unit);
                    }
                    break;
                case Unit.UnitType.enemyArcher:
                case Unit.UnitType.enemyRam:
                case Unit.UnitType.enemyFlying:
                case Unit.UnitType.enemyHook:
                    DisplayRanged(unit);
                    break;
                case Unit.UnitType.enemyMimic:
                    // A mimic's shape follows its AI's nextAbilityType; an ability not listed here
                    // shows nothing.
                    switch (unit.GetComponent<AI>().nextAbilityType)
                    {
                        case Unit.AbilityType.meele:
                            DisplayMeleePreview(unit);
                            break;
                        case Unit.AbilityType.ranged:
                        case Unit.AbilityType.push:
                        case Unit.AbilityType.hook:
                        case Unit.AbilityType.teleport:
                            DisplayRanged(unit);
                            break;
                    }
                    break;
            }
        }
    }

    public void HideMoveDisplay()
    {
        foreach (Tile tile in tilesHighlighted)
        {
            tile.isAffectedByEnemy = false;
        }

        tilesHighlighted.Clear();
    }

    /// <summary>
    /// isOverUnit lets the line continue across tiles that are neither floor nor wall. isMovable
    /// lets the line continue through occupied floor tiles.
    /// </summary>
    void DisplayRanged(Unit unit)
    {
        bool isOverUnit = false;
        bool isMovable = false;
        if (unit.unitType == Unit.UnitType.enemyMimic)
        {
            Unit.AbilityType nextAbility = unit.GetComponent<AI>().nextAbilityType;
            if (nextAbility == Unit.AbilityType.teleport || nextAbility == Unit.AbilityType.ranged || nextAbility == Unit.AbilityType.hook)
            {
                isOverUnit = true;
            }
            if (nextAbility == Unit.AbilityType.push)
            {
                isMovable = true;
            }
        }
        else
        {
            if (unit.unitType == Unit.UnitType.enemyFlying || unit.unitType == Unit.UnitType.enemyArcher || unit.unitType == Unit.UnitType.enemyHook)
            {
                isOverUnit = true;
            }
            if (unit.unitType == Unit.UnitType.enemyRam)
            {
                isMovable = true;
            }
        }

        // xDir and yDir hold the offset from the unit, not a unit direction, and they grow by one
        // each step. For example, for dir 0 from x = 2 the loop visits x = 3, 4 and onward until
        // the edge or a block.
        int xDir = 1;
        int yDir = 0;
        bool blocked = false;
        for (int dir = 0; dir < 4; dir++)
        {
            switch (dir)
            {
                case 0:
                    xDir = 1;
                    yDir = 0;
                    break;
                case 1:
                    xDir = -1;
                    yDir = 0;
                    break;
                case 2:
                    xDir = 0;
                    yDir = 1;
                    break;
                case 3:
                    xDir = 0;
                    yDir = -1;
                    break;
            }
            // Reset for each direction so that a block in one direction does not cut off the next.
            blocked = false;
            // The bounds test runs before every grid read, so the scan stops at the grid edge
            // without indexing outside it.
            while (unit.y + yDir >= 0 && unit.y + yDir < GC.gridHeight && unit.x + xDir >= 0 && unit.x + xDir < GC.gridWidth && !blocked)
            {
                if (GC.grid[unit.x + xDir, unit.y + yDir].type == Tile.Type.floor)
                {
                    if (GC.grid[unit.x + xDir, unit.y + yDir].unit != null)
                    {
                        if (isMovable)
                        {
                            GC.grid[unit.x + xDir, unit.y + yDir].isAffectedByEnemy = true;
                            tilesHighlighted.Add(GC.grid[unit.x + xDir, unit.y + yDir]);
                        }
                        else
                        {
                            // When the unit is not movable, another unit's tile is marked and then
                            // stops the line. The player's tile is marked but lets the line pass
                            // on.
                            if (GC.grid[unit.x + xDir, unit.y + yDir].unit != GC.player)
                            {
                                GC.grid[unit.x + xDir, unit.y + yDir].isAffectedByEnemy = true;
                                tilesHighlighted.Add(GC.grid[unit.x + xDir, unit.y + yDir]);
                                blocked = true;
                            }
                            else
                            {
                                GC.grid[unit.x + xDir, unit.y + yDir].isAffectedByEnemy = true;
                                tilesHighlighted.Add(GC.grid[unit.x + xDir, unit.y + yDir]);
                            }
                        }
                    }
                    else
                    {
                        GC.grid[unit.x + xDir, unit.y + yDir].isAffectedByEnemy = true;
                        tilesHighlighted.Add(GC.grid[unit.x + xDir, unit.y + yDir]);
                    }
                }
                else
                {
                    // Walls always stop the line and are not marked. Other non-floor tiles are
                    // never marked, and they stop the line only when isOverUnit is false.
                    if (GC.grid[unit.x + xDir, unit.y + yDir].type == Tile.Type.wall)
                    {
                        blocked = true;
                    }
                    else
                    {
                        if (!isOverUnit)
                        {
                            blocked = true;
                        }
                    }

                }

                // Step one tile further in the current direction.
                switch (dir)
                {
                    case 0:
                        xDir += 1;
                        break;
                    case 1:
                        xDir -= 1;
                        break;
                    case 2:
                        yDir += 1;
                        break;
                    case 3:
                        yDir -= 1;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Marks each in-bounds orthogonal neighbour that is floor, whether occupied or not; diagonals
    /// and non-floor tiles are skipped.
    /// </summary>
    void DisplayMeleePreview(Unit unit)
    {
        if (unit.x + 1 < GC.gridWidth)
        {
            if (GC.grid[unit.x + 1, unit.y].type == Tile.Type.floor)
            {
                GC.grid[unit.x + 1, unit.y].isAffectedByEnemy = true;
                tilesHighlighted.Add(GC.grid[unit.x + 1, unit.y]);
            }
        }

        if (unit.x - 1 >= 0)
        {
            if (GC.grid[unit.x - 1, unit.y].type == Tile.Type.floor)
            {
                GC.grid[unit.x - 1, unit.y].isAffectedByEnemy = true;
                tilesHighlighted.Add(GC.grid[unit.x - 1, unit.y]);
            }
        }

        if (unit.y + 1 < GC.gridHeight)
        {
            if (GC.grid[unit.x, unit.y + 1].type == Tile.Type.floor)
            {
                GC.grid[unit.x, unit.y + 1].isAffectedByEnemy = true;
                tilesHighlighted.Add(GC.grid[unit.x, unit.y + 1]);
            }
        }

        if (unit.y - 1 >= 0)
        {
            if (GC.grid[unit.x, unit.y - 1].type == Tile.Type.floor)
            {
                GC.grid[unit.x, unit.y - 1].isAffectedByEnemy = true;
                tilesHighlighted.Add(GC.grid[unit.x, unit.y - 1]);
            }
        }
    }
}
