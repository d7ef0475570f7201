/*
 * Melee attack for an enemy that hits the player on an orthogonally adjacent ground tile.
 * CheckIfCanStabPlayer and CoAttack both work from the neighbours returned by GetUnitsNextTo.
 * CoAttack waits a different time for each unit type around one point of damage, then clears
 * unit.isBusy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StabBehavior : MonoBehaviour
{
    Unit unit;
    GameController gc;
    private void Awake()
    {
        unit = GetComponent<Unit>();
        gc = GameController.Instance.GetComponent<GameController>();
    }
    /// <summary>
    /// Runs when the pool despawns this object and removes this component from it.
    /// </summary>
    void OnDespawned()
    {
        Destroy(gameObject.GetComponent<StabBehavior>());
    }
    /// <summary>
    /// Collects the units on the four neighbouring tiles in the order right, left, up, down. It
    /// skips off-grid tiles and any tile whose type isn't ground, so a player standing on another
    /// tile type is never counted.
    /// </summary>
    List<Unit> GetUnitsNextTo()
    {
        List<Unit> unitsNextTo = new List<Unit>();
        if (unit.x + 1 < gc.gridWidth && gc.grid[unit.x + 1, unit.y].type == Tile.Type.ground && gc.grid[unit.x + 1, unit.y].unit != null)
        {
            unitsNextTo.Add(gc.grid[unit.x + 1, unit.y].unit);
        }
        if (unit.x - 1 >= 0 && gc.grid[unit.x - 1, unit.y].type == Tile.Type.ground && gc.grid[unit.x - 1, unit.y].unit != null)
        {
            unitsNextTo.Add(gc.grid[unit.x - 1, unit.y].unit);
        }
        if (unit.y - 1 >= 0 && gc.grid[unit.x, unit.y - 1].type == Tile.Type.ground && gc.grid[unit.x, unit.y - 1].unit != null)
        {
            unitsNextTo.Add(gc.grid[unit.x, unit.y - 1].unit);
        }
        if (unit.y + 1 < gc.gridHeight && gc.grid[unit.x, unit.y + 1].type == Tile.Type.ground && gc.grid[unit.x, unit.y + 1].unit != null)
        {
            unitsNextTo.Add(gc.grid[unit.x, unit.y + 1].unit);
        }
        return unitsNextTo;
    }
    public bool CheckIfCanStabPlayer()
    {
        bool isPlayerNearby = false;

        foreach (Unit unitToCheck in GetUnitsNextTo())
        {
            if (unitToCheck == gc.player)
            {
                isPlayerNearby = true;
            }
        }
        return isPlayerNearby;
    }
    public void Attack()
    {
        StartCoroutine(CoAttack());
    }
    /// <summary>
    /// If the player isn't among the neighbours, nothing happens and unit.isBusy is left unchanged.
    /// </summary>
    IEnumerator CoAttack()
    {
        foreach (Unit unitToCheck in GetUnitsNextTo())
        {
            if (unitToCheck == gc.player)
            {
                if (gc.player.x > unit.x)
                {
                    unit.Turn("right");
                }
                else if (gc.player.x < unit.x)
                {
                    unit.Turn("left");
                }

                // Wait before the hit: an enemyBlocker waits 0.31 s in total, and melee, leaper
                // and mimic types wait 0.5 s. Any other type deals damage at once with no attack
                // animation.
                if (unit.unitType == Unit.UnitType.enemyBlocker)
                {
                    StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.attack, 99));


                    yield return new WaitForSeconds(0.2f);
                    AudioController.Play("flyingMove");
                    yield return new WaitForSeconds(0.11f);
                }
                if (unit.unitType == Unit.UnitType.enemyMelee || unit.unitType == Unit.UnitType.enemyLeaper || unit.unitType == Unit.UnitType.enemyMimic)
                {
                    StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.attack, 99));
                    yield return new WaitForSeconds(0.2f);
                    AudioController.Play("flyingMove");
                    yield return new WaitForSeconds(0.3f);
                }

                gc.player.GetComponent<Player>().RemoveHealth(1,unit);

                // After the hit, only blockers (0.31 s) and melee units (0.6 s) return to idle
                // here. Leapers and mimics keep their current animation.
                if (unit.unitType == Unit.UnitType.enemyBlocker)
                {
                    yield return new WaitForSeconds(0.31f);
                    StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.idle, 99));
                }
                if (unit.unitType == Unit.UnitType.enemyMelee)
                {
                    yield return new WaitForSeconds(0.6f);
                    StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.idle, 99));
                }

                // Cleared inside the loop, so it happens once, for the single neighbour that is
                // the player.
                unit.isBusy = false;
            }
        }

    }
}
