/*
 * Drives a ranged enemy that looks along the four grid lines from its tile for the player and then
 * either shoots or walks toward them. CheckIfCanShootPlayer and Attack use the same scan, at most
 * 10 tiles each way. Walls, the grid edge and obstacle units block sight, and other units are seen
 * through. Attack also records the direction the player was found in and hands it to
 * CoShootProjectile. That coroutine marks the aiming line, plays the attack, flies a pooled
 * projectile tile by tile to the player, deals one point of damage and clears unit.isBusy.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;
using DG.Tweening;
public class ShootBehavior : MonoBehaviour
{
    /// <summary>
    /// Own Unit and AI components and the game controller, cached in Awake.
    /// </summary>
    Unit unit;
    AI ai;
    GameController gc;
    private void Awake()
    {
        unit = GetComponent<Unit>();
        ai = GetComponent<AI>();
        gc = GameController.Instance.GetComponent<GameController>();
    }
    /// <summary>
    /// Runs when the pool despawns this object and removes this component from it.
    /// </summary>
    void OnDespawned()
    {
        Destroy(gameObject.GetComponent<ShootBehavior>());
    }
    /// <summary>
    /// Returns true when the player stands in a straight line within 10 tiles with nothing blocking
    /// sight. Each of the four scans resets canSeePlayer. Once a wall, the grid edge or an obstacle
    /// unit clears it, later tiles in that direction are skipped while the loop still counts to 10.
    /// For example, with the shooter at (1,4), a non-obstacle unit at (3,4) and the player at
    /// (6,4), the right scan passes (3,4) and finds the player at i = 5.
    /// </summary>
    public bool  CheckIfCanShootPlayer()
    {
        bool playerIsVisible = false;

        bool canSeePlayer = true;
        // Scan toward larger x, with i running from 1 to 10.
        for (int i = 1; i < 11; i++)
        {
            if (unit.x + i < gc.gridWidth)
            {
                if (canSeePlayer == true)
                {
                    if (gc.grid[unit.x + i, unit.y].type != Tile.Type.wall)
                    {
                        if (gc.grid[unit.x + i, unit.y].unit == null)
                        {

                        }
                        else
                        {
                            if (gc.grid[unit.x + i, unit.y].unit == gc.player)
                            {
                                playerIsVisible = true;
                            }
                            else
                            {
                                if (gc.grid[unit.x + i, unit.y].unit.isObstacle == true)
                                {
                                    canSeePlayer = false;
                                }
                            }
                        }

                    }
                    else
                    {
                        canSeePlayer = false;
                    }
                }
            }
            else
            {
                canSeePlayer = false;
            }
        }

        // Scan toward smaller x, with sight restored for the new direction.
        canSeePlayer = true;
        for (int i = 1; i < 11; i++)
        {
            if (unit.x - i >= 0)
            {
                if (canSeePlayer == true)
                {
                    if (gc.grid[unit.x - i, unit.y].type != Tile.Type.wall)
                    {
                        if (gc.grid[unit.x - i, unit.y].unit == null)
                        {

                        }
                        else
                        {
                            if (gc.grid[unit.x - i, unit.y].unit == gc.player)
                            {
                                playerIsVisible = true;
                            }
                            else
                            {
                                if (gc.grid[unit.x - i, unit.y].unit.isObstacle == true)
                                {
                                    canSeePlayer = false;
                                }
                            }
                        }

                    }
                    else
                    {
                        canSeePlayer = false;
                    }
                }
            }
            else
            {
                canSeePlayer = false;
            }
        }
        // Scan toward smaller y, the direction the push code calls up.
        canSeePlayer = true;
        for (int i = 1; i < 11; i++)
        {
            if (unit.y - i >= 0)
            {
                if (canSeePlayer == true)
                {
                    if (gc.grid[unit.x, unit.y - i].type != Tile.Type.wall)
                    {
                        if (gc.grid[unit.x, unit.y - i].unit == null)
                        {

                        }
                        else
                        {
                            if (gc.grid[unit.x, unit.y - i].unit == gc.player)
                            {
                                playerIsVisible = true;
                            }
                            else
                            {
                                if (gc.grid[unit.x, unit.y - i].unit.isObstacle == true)
                                {
                                    canSeePlayer = false;
                                }
                            }
                        }

                    }
                    else
                    {
                        canSeePlayer = false;
                    }
                }
            }
            else
            {
                canSeePlayer = false;
            }
        }

        // Scan toward larger y, the direction the push code calls down.
        canSeePlayer = true;
        for (int i = 1; i < 11; i++)
        {
            if (unit.y + i < gc.gridHeight)
            {
                if (canSeePlayer == true)
                {
                    if (gc.grid[unit.x, unit.y + i].type != Tile.Type.wall)
                    {
                        if (gc.grid[unit.x, unit.y + i].unit == null)
                        {

                        }
                        else
                        {
                            if (gc.grid[unit.x, unit.y + i].unit == gc.player)
                            {
                                playerIsVisible = true;
                            }
                            else
                            {
                                if (gc.grid[unit.x, unit.y + i].unit.isObstacle == true)
                                {
                                    canSeePlayer = false;
                                }
                            }
                        }

                    }
                    else
                    {
                        canSeePlayer = false;
                    }
                }
            }
            else
            {
                canSeePlayer = false;
            }
        }

        // A sighting in any direction makes the result true; no scan stops early.
        return playerIsVisible;
    }
    /// <summary>
    /// Repeats the four scans of CheckIfCanShootPlayer in the same order, and also records the
    /// direction of a sighting so the shot knows where to go.
    /// </summary>
    public void Attack()
    {
        bool playerIsVisible = false;

        bool canSeePlayer = true;
        // The default down is only kept when the player isn't seen, and then no shot is taken.
        // Scans run right, left, up, down, so a later sighting would overwrite an earlier one. The
        // player occupies one tile, so at most one direction can hold them.
        Unit.MoveDir shootDir = Unit.MoveDir.down;
        for (int i = 1; i < 11; i++)
        {
            if (unit.x + i < gc.gridWidth)
            {
                if (canSeePlayer == true)
                {
                    if (gc.grid[unit.x + i, unit.y].type != Tile.Type.wall)
                    {
                        if (gc.grid[unit.x + i, unit.y].unit == null)
                        {

                        }
                        else
                        {
                            if (gc.grid[unit.x + i, unit.y].unit == gc.player)
                            {
                                playerIsVisible = true;
                                shootDir = Unit.MoveDir.right;
                            }
                            else
                            {
                                if (gc.grid[unit.x + i, unit.y].unit.isObstacle == true)
                                {
                                    canSeePlayer = false;
                                }
                            }
                        }

                    }
                    else
                    {
                        canSeePlayer = false;
                    }
                }
            }
            else
            {
                canSeePlayer = false;
            }
        }

        canSeePlayer = true;
        for (int i = 1; i < 11; i++)
        {
            if (unit.x - i >= 0)
            {
                if (canSeePlayer == true)
                {
                    if (gc.grid[unit.x - i, unit.y].type != Tile.Type.wall)
                    {
                        if (gc.grid[unit.x - i, unit.y].unit == null)
                        {

                        }
                        else
                        {
                            if (gc.grid[unit.x - i, unit.y].unit == gc.player)
                            {
                                playerIsVisible = true;
                                shootDir = Unit.MoveDir.left;
                            }
                            else
                            {
                                if (gc.grid[unit.x - i, unit.y].unit.isObstacle == true)
                                {
                                    canSeePlayer = false;
                                }
                            }
                        }

                    }
                    else
                    {
                        canSeePlayer = false;
                    }
                }
            }
            else
            {
                canSeePlayer = false;
            }
        }
        canSeePlayer = true;
        for (int i = 1; i < 11; i++)
        {
            if (unit.y - i >= 0)
            {
                if (canSeePlayer == true)
                {
                    if (gc.grid[unit.x, unit.y - i].type != Tile.Type.wall)
                    {
                        if (gc.grid[unit.x, unit.y - i].unit == null)
                        {

                        }
                        else
                        {
                            if (gc.grid[unit.x, unit.y - i].unit == gc.player)
                            {
                                playerIsVisible = true;
                                shootDir = Unit.MoveDir.up;
                            }
                            else
                            {
                                if (gc.grid[unit.x, unit.y - i].unit.isObstacle == true)
                                {
                                    canSeePlayer = false;
                                }
                            }
                        }

                    }
                    else
                    {
                        canSeePlayer = false;
                    }
                }
            }
            else
            {
                canSeePlayer = false;
            }
        }

        canSeePlayer = true;
        for (int i = 1; i < 11; i++)
        {
            if (unit.y + i < gc.gridHeight)
            {
                if (canSeePlayer == true)
                {
                    if (gc.grid[unit.x, unit.y + i].type != Tile.Type.wall)
                    {
                        if (gc.grid[unit.x, unit.y + i].unit == null)
                        {

                        }
                        else
                        {
                            if (gc.grid[unit.x, unit.y + i].unit == gc.player)
                            {
                                playerIsVisible = true;
                                shootDir = Unit.MoveDir.down;
                            }
                            else
                            {
                                if (gc.grid[unit.x, unit.y + i].unit.isObstacle == true)
                                {
                                    canSeePlayer = false;
                                }
                            }
                        }

                    }
                    else
                    {
                        canSeePlayer = false;
                    }
                }
            }
            else
            {
                canSeePlayer = false;
            }
        }

        // With no sighting, the AI moves toward the player instead of shooting.
        if (playerIsVisible == false)
        {
            StartCoroutine(ai.CoMoveTo(gc.player));
        }
        else
        {
            StartCoroutine(CoShootProjectile(shootDir));
        }
        
    }

    /// <summary>
    /// Shoots along shootDir. Attack calls this only after its scan saw the player along that line
    /// with nothing blocking, so both walks below reach the player's tile before leaving the grid.
    /// </summary>
    IEnumerator CoShootProjectile(Unit.MoveDir shootDir)
    {
        // Faces the player horizontally; when both share the same x the facing is unchanged.
        if (gc.player.x > unit.x)
        {
            unit.Turn("right");
        }
        else if (gc.player.x < unit.x)
        {
            unit.Turn("left");
        }
        // Aiming preview, where power is the distance in tiles from the shooter. Each step
        // highlights the next tile with an arrow until the player's tile is reached; that tile is
        // highlighted too, followed by a 0.5 s pause. For example, with the shooter at (3,5), the
        // player at (3,2) and shootDir up, tiles (3,4) and (3,3) are marked at power 1 and 2, and
        // power 3 lands on the player.
        bool canAddPower = true;
        int x = 0;
        int y = 0;
        int power = 1;
        while (canAddPower)
        {
            // The step vector (x, y) is the same on every pass, and for any direction only one of
            // its parts is nonzero.
            switch (shootDir)
            {
                case Unit.MoveDir.up:
                    y = -1;
                    break;

                case Unit.MoveDir.down:
                    y = +1;
                    break;

                case Unit.MoveDir.left:
                    x = -1;
                    break;

                case Unit.MoveDir.right:
                    x = +1;
                    break;

            }

            if (unit.x + x *power < gc.gridWidth && unit.x + x *power >= 0 && unit.y + y * power < gc.gridHeight &&  unit.y + y * power >= 0 && gc.grid[unit.x + x * power, unit.y + y * power].unit != gc.player)
            {
                gc.grid[unit.x + x * power, unit.y + y * power].ToggleSelectionSprite(true,true,Tile.SelectionType.arrow);
                power++;
            }
            else
            {
                gc.grid[unit.x + x * power, unit.y + y * power].ToggleSelectionSprite(true, true, Tile.SelectionType.arrow);
                yield return new WaitForSeconds(0.5f);
                canAddPower = false;
            }
        }

        StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.attack, 99));
        AudioController.Play("arrowShoot");
        // Waits 0.65 s (0.25 × 2.6) into the attack animation before the shake and the shot.
        yield return new WaitForSeconds(0.25f * 2.6f);

        gc.Shake(10, 0.2f);

        //hiding highlight
        foreach (Tile tile in gc.grid)
        {
            // Every highlighted tile on the grid is cleared here, not only this shot's arrows.
            if (tile.isHighlighted)
            {
                tile.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
            }
        }
        // The step vector is reset for the flight, and dist restarts at 1, the tile next to the
        // shooter.
        bool canFly = true;
        x = 0;
        y = 0;
        int dist = 1;

        // The projectile is a pooled Unit used only for its sprite and transform. It is parented
        // to the unit anchor, drawn 25 sorting orders above the current highest, and never written
        // into the grid.
        Unit projectile = PoolManager.Pools["Pool"].Spawn("Unit").GetComponent<Unit>();
        projectile.transform.parent = gc.unitAnchor;
        projectile.sprite.SortingOrder = gc.layerManager.GetNextHighestSortingLayer() + 25;
        projectile.sprite.SetSprite("projectile");
        projectile.sprite.color = new Color(1, 1, 1, 1);
        projectile.transform.localScale = Vector3.one;
        bool isSpawned = false;
        while (canFly)
        {
            // The sprite and step are reapplied on every pass. Up and down share projectileUp,
            // flipped vertically for down. Left and right keep the projectile sprite, flipped
            // horizontally for right.
            switch (shootDir)
            {
                case Unit.MoveDir.up:
                    projectile.sprite.SetSprite("projectileUp");
                    projectile.sprite.FlipY = false;
                    y = -1;
                    break;

                case Unit.MoveDir.down:
                    projectile.sprite.SetSprite("projectileUp");
                    projectile.sprite.FlipY = true;
                    y = +1;
                    break;

                case Unit.MoveDir.left:
                    projectile.sprite.FlipX = false;
                    x = -1;
                    break;

                case Unit.MoveDir.right:
                    projectile.sprite.FlipX = true;
                    x = +1;
                    break;

            }
            // On the first pass the projectile is placed directly on the tile next to the shooter,
            // so the first tween starts there.
            if (isSpawned == false)
            {
                isSpawned = true;
                projectile.transform.localPosition = new Vector3(gc.gridXPos[unit.x + x * dist], gc.gridYPos[unit.y + y * dist] + gc.unitTileOffset, 0);
            }
            // Each free tile costs one 0.2 s tween. Continuing the example, dist 1 and 2 tween to
            // (3,4) and (3,3), and dist 3 is the player's tile, so the else branch ends the
            // flight.
            if (unit.x + x * dist < gc.gridWidth && unit.x + x * dist >= 0 && unit.y + y * dist < gc.gridHeight && unit.y + y * dist >= 0 && gc.grid[unit.x + x * dist, unit.y + y * dist].unit != gc.player)
            {
                AudioController.Play("flyingMove");
                AudioController.Play("debris");
                projectile.transform.DOLocalMove(new Vector3(gc.gridXPos[unit.x + x * dist], gc.gridYPos[unit.y + y * dist] + gc.unitTileOffset, 0), 0.2f).SetEase(Ease.InOutSine);
                dist++;
                yield return new WaitForSeconds(0.2f);
            }
            else
            {
                // The projectile flies on to the player's tile, then returns to the pool before
                // the damage is dealt.
                projectile.transform.DOLocalMove(new Vector3(gc.gridXPos[gc.player.x], gc.gridYPos[gc.player.y] + gc.unitTileOffset, 0), 0.2f).SetEase(Ease.InOutSine);
                yield return new WaitForSeconds(0.2f);
                // The projectile goes back to the pool before damage is dealt, so it is already
                // gone when RemoveHealth runs.
                PoolManager.Pools["Pool"].Despawn(projectile.transform, PoolManager.Pools["Pool"].transform);
                // Deals 1 damage with the shooter passed as the source, then frees the shooter and
                // returns it to its idle animation.
                gc.player.GetComponent<Player>().RemoveHealth(1, unit);
                canFly = false;
                unit.isBusy = false;
                StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.idle, 99));

            }

        }


    }
}
