/*
 * Resolves one unit pushing another on the grid. CoPushUnit plays the impact effects, then starts
 * CoCheckIfUnitIsPushable on the target. That check walks the line of units in the push direction
 * and writes a verdict and the end of the chain back onto the pushing unit. If the verdict allows
 * it, the target is moved and the pusher steps into the tile it left. Otherwise the pusher or the
 * chain is stunned, a shield is picked up, a barrel explodes or units on lava die. The two
 * coroutines share state only through Unit's isBusy, waitingForResponse and canBePushed flags,
 * this component's two chain fields and the cells of GC.grid.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;
public class PushUnit : MonoBehaviour
{
    private GameController GC;
    /// <summary>
    /// This component's own Unit. CoCheckIfUnitIsPushable treats it as the unit being checked and
    /// passes it on as the unit behind the next one in the line.
    /// </summary>
    private Unit unit;
    /// <summary>
    /// End unit of the latest chain check. It is written by CoCheckIfUnitIsPushable through
    /// unitWhoAsked.pushUnit and read by CoPushUnit on a blocked push, so both sides agree only
    /// when this component belongs to the pushing unit. Only blocked verdicts overwrite it; a
    /// pushable verdict leaves the earlier value in place.
    /// </summary>
    public Unit lastUnitInPushChain;
    /// <summary>
    /// Unit directly behind an active blocker. It is set only when the check stops at a unit with
    /// canBlock that isn't stunned; otherwise it keeps whatever an earlier check left.
    /// </summary>
    public Unit lastUnitBeforeBlocker;
    /// <summary>
    /// Runs when the pool despawns this object and removes this component, so the object comes out
    /// of the pool without a PushUnit on its next spawn.
    /// </summary>
    void OnDespawned()
    {
        Destroy(gameObject.GetComponent<PushUnit>());
    }
    void Awake()
    {
        GC = GameController.Instance.GetComponent<GameController>();
        unit = GetComponent<Unit>();
    }

    /// <summary>
    /// pushPower is handed to the target's move, and startingPower is only compared with pushPower
    /// to decide whether a blocked push stuns the end of the chain. pushingUnit.isBusy is cleared
    /// only after unitToPush is no longer busy. It is left as it was when the pusher is sent to a
    /// lava death or has left the pool.
    /// </summary>
    public IEnumerator CoPushUnit(Unit.MoveDir dir, Unit pushingUnit, Unit unitToPush, int pushPower, int startingPower)
    {

        // A shield as the pusher stuns an unstunned target on impact and adds to the chain meter,
        // before any chain check is made.
        if (pushingUnit.unitType == Unit.UnitType.shield)
        {
            AudioController.Play("shieldImpact");
            if (unitToPush.unitType == Unit.UnitType.barell)
            {
                // Barrels are marked busy here, and the loop below holds the push until that flag
                // goes false again.
                unitToPush.isBusy = true;
            }

            if (!unitToPush.isStunned)
            {
                unitToPush.StartCoroutine(unitToPush.stunUnit.CoToggleStun(unitToPush, true));
            }

            GC.AddChainMeter(false, unitToPush.transform.position);

            if (unitToPush.unitType == Unit.UnitType.barell)
            {
                while (unitToPush.isBusy)
                {
                    yield return null;
                }
            }
        }

        // A player carrying a shield gets the shield sound and shield animation instead of the
        // plain push sound.
        if (pushingUnit.unitType == Unit.UnitType.player && pushingUnit.hasShield)
        {
            AudioController.Play("shieldImpact");
            GC.player.StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shield, 21));
        }
        else
        {
            AudioController.Play("pushImpact");
        }

        GC.Shake(10, 0.2f);
        // Both flags are the chain check's answer: waitingForResponse is cleared once it decides,
        // and canBePushed holds the verdict. Defaulting canBePushed to false means a dead target,
        // which skips the check, is handled as blocked.
        pushingUnit.waitingForResponse = true;
        pushingUnit.canBePushed = false;

        // A dead target skips the check and keeps the blocked default. StartCoroutine runs the
        // check at once up to its first yield, and it and every nested check yield only at their
        // end. So the verdict is already written when this loop first tests it, and the loop exits
        // without waiting a frame. unit is passed as the unit behind the target.
        if (!unitToPush.isDead)
        {
            unitToPush.StartCoroutine(unitToPush.pushUnit.CoCheckIfUnitIsPushable(dir, unitToPush, unit, pushingUnit));
            while (pushingUnit.waitingForResponse == true)
            {
                yield return null;
            }
        }

        // A dashing pusher never takes this path even if the chain could move. It falls through to
        // the blocked branch, where running into a shield picks it up.
        if (pushingUnit.canBePushed == true && pushingUnit.isDashing == false)
        {
            if (pushingUnit.unitType == Unit.UnitType.player)
            {
                GC.AddChainMeter(false, unitToPush.transform.position);
            }
            GC.StartCoroutine(GC.CoShake(8, 0.2f));
            if(pushingUnit.unitType == Unit.UnitType.shield && unitToPush.isStunned == false)
            {
                unitToPush.StartCoroutine(unitToPush.stunUnit.CoToggleStun(unitToPush, true));
            }
            
            // Looks at the tile beyond the target for a spike wall whose spikes face the target.
            // For example, pushing up a target at (x,4) checks (x,3) for hasSpikesBottom. Off-grid
            // neighbours leave the flag false, and only bombs act on it below.
            bool nextTileIsSpikeWall = false;
            switch (dir)
            {
                case Unit.MoveDir.up:
                    if (unitToPush.y - 1 >= 0)
                    {
                        if (GC.grid[unitToPush.x, unitToPush.y - 1].isSpikeWall && GC.grid[unitToPush.x, unitToPush.y - 1].GetComponent<SpikeWall>().hasSpikesBottom)
                        {
                            nextTileIsSpikeWall = true;
                        }
                    }
                    break; 
                case Unit.MoveDir.down:
                    if (unitToPush.y + 1 < GC.gridHeight)
                    {
                        if (GC.grid[unitToPush.x, unitToPush.y + 1].isSpikeWall && GC.grid[unitToPush.x, unitToPush.y +1].GetComponent<SpikeWall>().hasSpikesTop)
                        {
                            nextTileIsSpikeWall = true;
                        }
                    }
                    break; 
                case Unit.MoveDir.left:
                    if (unitToPush.x - 1 >= 0)
                    {
                        if (GC.grid[unitToPush.x -1, unitToPush.y].isSpikeWall && GC.grid[unitToPush.x - 1, unitToPush.y].GetComponent<SpikeWall>().hasSpikesRight)
                        {
                            nextTileIsSpikeWall = true;
                        }
                    }
                    break; 
                case Unit.MoveDir.right:
                    if (unitToPush.x + 1 < GC.gridWidth)
                    {
                        if (GC.grid[unitToPush.x + 1, unitToPush.y].isSpikeWall && GC.grid[unitToPush.x + 1, unitToPush.y].GetComponent<SpikeWall>().hasSpikesLeft)
                        {
                            nextTileIsSpikeWall = true;
                        }
                    }
                    break; 
            }
            // Captured before the target starts moving, so the pusher steps into exactly the tile
            // the target is leaving.
            int newXForPushingUnit = unitToPush.x;
            int newYForPushingUnit = unitToPush.y;
            GC.StartCoroutine(GC.CoMoveTo(pushingUnit, newXForPushingUnit, newYForPushingUnit));
            // Set before the move starts; every wait below ends only when the target's isBusy goes
            // false again.
            unitToPush.isBusy = true;
            if (pushingUnit.unitType == Unit.UnitType.shield)
            {
                unitToPush.moveUnit.Move(dir, pushPower, 99);
            }
            else
            {
                unitToPush.StartCoroutine(unitToPush.moveUnit.CoMove(dir, pushPower, 99));
            }
 
            // A shield that has pushed something stops flying and shows its resting sprite.
            if (pushingUnit.unitType == Unit.UnitType.shield)
            {
                pushingUnit.isFlying = false;
                pushingUnit.sprite.SetSprite("shield");
            }
            bool canContinue = true;
            // A bomb driven into facing spikes is waited on first. If the pusher is no longer
            // spawned in the pool afterwards, canContinue turns false and the grid update below is
            // skipped, so the removed pusher is not written into a cell.
            if(unitToPush.unitType == Unit.UnitType.bomb && nextTileIsSpikeWall == true)
            {
                while (unitToPush.isBusy == true)
                {
                    yield return null;
                }
                if (PoolManager.Pools["Pool"].IsSpawned(pushingUnit.transform) == false)
                {
                    canContinue = false;
                }
            }

            if (canContinue == true)
            {
                // The pusher's old cell is cleared first, then the pusher is written into the
                // target's former cell and its coordinates are set to match.
                GC.grid[pushingUnit.x, pushingUnit.y].unit = null;
                GC.grid[newXForPushingUnit, newYForPushingUnit].unit = pushingUnit;
                pushingUnit.x = newXForPushingUnit;
                pushingUnit.y = newYForPushingUnit;

                // Landing on lava without flying kills the pusher and leaves its isBusy as it is.
                // On any other tile the pusher is freed once the target has finished its move.
                if (GC.grid[pushingUnit.x, pushingUnit.y].type == Tile.Type.lava && !GC.grid[pushingUnit.x, pushingUnit.y].unit.isFlying)
                {
                    GC.StartCoroutine(GC.CoKillUnit(pushingUnit, Unit.DeathType.lava));
                }
                else
                {
                    while (unitToPush.isBusy == true)
                    {
                        yield return null;
                    }
                    pushingUnit.isBusy = false;
                }
            }
        }
        else
        {
            // Blocked branch: reached when the check said no, when the target was dead, or when
            // the pusher is dashing.
            bool shieldPickup = false;
            // A dashing unit that runs into a shield picks it up. It moves onto the shield's tile,
            // and after 0.2 s takes the shield's grid cell and coordinates and gains hasShield.
            // The shield unit is then removed from GC.units and returned to the pool.
            if (unitToPush.unitType == Unit.UnitType.shield && pushingUnit.isDashing == true)
            {
                
                AudioController.Play("shieldPickup");
                GC.StartCoroutine(GC.CoMoveTo(pushingUnit, unitToPush.x, unitToPush.y));
                yield return new WaitForSeconds(0.2f);
                GC.grid[pushingUnit.x, pushingUnit.y].unit = null;
                GC.grid[unitToPush.x, unitToPush.y].unit = pushingUnit;
                pushingUnit.x = unitToPush.x;
                pushingUnit.y = unitToPush.y;
                shieldPickup = true;
                pushingUnit.hasShield = true;
                pushingUnit.isDashing = false;
                GC.units.Remove(unitToPush);
                PathologicalGames.PoolManager.Pools["Pool"].Despawn(unitToPush.transform, PoolManager.Pools["Pool"].transform);
                // The pickup ends the dash action. The active action goes back to idle, the player
                // plays the idle animation, the chain meter grows, the dash button is turned off
                // and the button UI is refreshed.
                GC.activeAction = GameController.ActiveAction.idle;
                GC.player.StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.idle, 99));
                GC.AddChainMeter(false, GC.player.transform.position);
                GC.uiController.ToggleDashButton(false);
                GC.uiController.UpdateButtonUI();
                GC.uiController.ToggleActiveButton();
            }
            
            // A blocked shield still lands and stuns the target, unless the target is already
            // stunned or dead.
            if (pushingUnit.unitType == Unit.UnitType.shield)
            {
                pushingUnit.isFlying = false;
                pushingUnit.sprite.SetSprite("shield");
                if(unitToPush.isStunned == false && unitToPush.isDead == false)
                {
                    unitToPush.StartCoroutine(unitToPush.stunUnit.CoToggleStun(unitToPush, true));
                }
            }
            else
            {
                if(shieldPickup == false)
                {
                    // An active blocker in front, one with canBlock that isn't stunned, stuns the
                    // pusher instead of being pushed.
                    if (unitToPush.canBlock && unitToPush.isStunned == false)
                    {
                        pushingUnit.StartCoroutine(pushingUnit.stunUnit.CoToggleStun(pushingUnit, true));
                    }
                    else
                    {
                        // A barrel blocked by anything other than an active blocker dies with a
                        // bomb death.
                        if (pushingUnit.unitType == Unit.UnitType.barell)
                        {
                            GC.StartCoroutine(GC.CoKillUnit(pushingUnit, Unit.DeathType.bomb));
                        }
                        // The chain stun runs only when the target isn't stunned and pushPower
                        // differs from startingPower. If the chain's end unit can't block, it is
                        // stunned. If it can block and isn't stunned, the unit just behind it is
                        // stunned instead. For example, pushing A into an active blocker B leaves
                        // lastUnitInPushChain = B and lastUnitBeforeBlocker = A, so A is stunned.
                        if (!unitToPush.isStunned && pushPower != startingPower)
                        {
                            // The player applies the chain stun only while carrying a shield, and
                            // then also adds to the chain meter. Other pushers apply it without
                            // that condition.
                            if (pushingUnit.unitType == Unit.UnitType.player)
                            {
                                if (pushingUnit.hasShield)
                                {
                                    GC.AddChainMeter(false, GC.player.transform.position);
                                    if (!lastUnitInPushChain.canBlock)
                                    {
                                        lastUnitInPushChain.StartCoroutine(lastUnitInPushChain.stunUnit.CoToggleStun(lastUnitInPushChain, true));
                                    }
                                    else
                                    {
                                        if (!lastUnitInPushChain.isStunned)
                                        {
                                            lastUnitBeforeBlocker.StartCoroutine(lastUnitBeforeBlocker.stunUnit.CoToggleStun(lastUnitBeforeBlocker, true));
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (!lastUnitInPushChain.canBlock)
                                {
                                    lastUnitInPushChain.StartCoroutine(lastUnitInPushChain.stunUnit.CoToggleStun(lastUnitInPushChain, true));
                                }
                                else
                                {
                                    if (!lastUnitInPushChain.isStunned)
                                    {
                                        lastUnitBeforeBlocker.StartCoroutine(lastUnitBeforeBlocker.stunUnit.CoToggleStun(lastUnitBeforeBlocker, true));
                                    }
                                }
                            }
                        }
                    }

                }
            }

            
            // The target's tile is tested first. A target on lava that isn't flying is killed, and
            // the pusher is freed once the target is no longer busy. Otherwise a non-flying pusher
            // on lava is killed and not freed. After a shield pickup, unitToPush.x and y still
            // name the pusher's new cell, so the first test looks at the pusher there.
            if (GC.grid[unitToPush.x, unitToPush.y].type == Tile.Type.lava && GC.grid[unitToPush.x, unitToPush.y].unit.isFlying == false)
            {
                GC.StartCoroutine(GC.CoKillUnit(unitToPush, Unit.DeathType.lava));
                while (unitToPush.isBusy == true)
                {
                    yield return null;
                }
                pushingUnit.isBusy = false;
            }
            else if (GC.grid[pushingUnit.x, pushingUnit.y].type == Tile.Type.lava && GC.grid[pushingUnit.x, pushingUnit.y].unit.isFlying == false)
            {
                GC.StartCoroutine(GC.CoKillUnit(pushingUnit, Unit.DeathType.lava));
            }
            else
            {
                // With no lava involved, the pusher is freed once the target is no longer busy.
                while (unitToPush.isBusy == true)
                {
                    yield return null;
                }
                pushingUnit.isBusy = false;
            }
        }
    }
    /// <summary>
    /// Walks the line in pushDir one unit at a time, each unit starting the check on the next,
    /// until a verdict is reached. It writes the verdict to unitWhoAsked: canBePushed, the end unit
    /// in lastUnitInPushChain, and a cleared waitingForResponse. pushingUnit is the unit directly
    /// behind unitWhoShouldBePushed.
    /// </summary>
    public IEnumerator CoCheckIfUnitIsPushable(Unit.MoveDir pushDir, Unit unitWhoShouldBePushed, Unit pushingUnit, Unit unitWhoAsked)
    {
        // xToCheck and yToCheck stay 0 when the next tile is off the grid. canBePushed is then
        // false, so they are never read.
        int xToCheck = 0;
        int yToCheck = 0;
        bool canBePushed = true;
        // A next tile off the grid ends the chain as blocked, with this unit as its end. Each
        // direction applies its own grid bound the same way.
        switch (pushDir)
        {
            case Unit.MoveDir.up:
                if (unitWhoShouldBePushed.y - 1 >= 0)
                {
                    xToCheck = unitWhoShouldBePushed.x;
                    yToCheck = unitWhoShouldBePushed.y - 1;
                }
                else
                {
                    canBePushed = false;
                    unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
                    unitWhoAsked.canBePushed = false;
                    unitWhoAsked.waitingForResponse = false;
                }
                break;

            case Unit.MoveDir.down:
                if (unitWhoShouldBePushed.y + 1 < GC.gridHeight)
                {
                    xToCheck = unitWhoShouldBePushed.x;
                    yToCheck = unitWhoShouldBePushed.y + 1;
                }
                else
                {
                    canBePushed = false;
                    unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
                    unitWhoAsked.canBePushed = false;
                    unitWhoAsked.waitingForResponse = false;
                }
                break;

            case Unit.MoveDir.left:
                if (unitWhoShouldBePushed.x - 1 >= 0)
                {
                    xToCheck = unitWhoShouldBePushed.x - 1;
                    yToCheck = unitWhoShouldBePushed.y;
                }
                else
                {
                    canBePushed = false;
                    unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
                    unitWhoAsked.canBePushed = false;
                    unitWhoAsked.waitingForResponse = false;
                }
                break;

            case Unit.MoveDir.right:
                if (unitWhoShouldBePushed.x + 1 < GC.gridWidth)
                {
                    xToCheck = unitWhoShouldBePushed.x + 1;
                    yToCheck = unitWhoShouldBePushed.y;
                }
                else
                {
                    canBePushed = false;
                    unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
                    unitWhoAsked.canBePushed = false;
                    unitWhoAsked.waitingForResponse = false;
                }
                break;

        }
        // An active blocker stops the chain even when there is room beyond it, and it records the
        // unit behind it as well. If the grid edge was also hit, these writes repeat the same end
        // unit and add lastUnitBeforeBlocker.
        if(unitWhoShouldBePushed.canBlock && unitWhoShouldBePushed.isStunned == false)
        {
            canBePushed = false;
            unitWhoAsked.pushUnit.lastUnitBeforeBlocker = pushingUnit;
            unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
            unitWhoAsked.canBePushed = false;
            unitWhoAsked.waitingForResponse = false;
        }

        if(canBePushed == true)
        {
            // When another unit stands ahead, the check moves on to it and passes this unit as the
            // one behind. For example, pushing up from (2,5) with A at (2,4), B at (2,3) and open
            // ground at (2,2): A's check starts B's check, and B finds an empty non-wall tile and
            // answers canBePushed = true.
            if(GC.grid[xToCheck, yToCheck].unit != null)
            {
                // A shield with the player directly ahead counts as pushable, and the walk stops
                // there. unit is the unit being checked here.
                if(unit.unitType == Unit.UnitType.shield && GC.grid[xToCheck, yToCheck].unit == GC.player)
                {
                    unitWhoAsked.canBePushed = true;
                    unitWhoAsked.waitingForResponse = false;
                }
                else
                {
                    GC.grid[xToCheck, yToCheck].unit.StartCoroutine(GC.grid[xToCheck, yToCheck].unit.pushUnit.CoCheckIfUnitIsPushable(pushDir, GC.grid[xToCheck, yToCheck].unit, unit, unitWhoAsked));
                }

            }
            else
            {
                // An empty wall tile blocks, unless it is a spike wall whose spikes face the
                // incoming unit. Pushing up needs spikes on the wall's bottom, down needs its top,
                // left needs its right side and right needs its left side.
                if (GC.grid[xToCheck, yToCheck].type == Tile.Type.wall)
                {
                    if (GC.grid[xToCheck, yToCheck].isSpikeWall == true)
                    {
                        SpikeWall spikeWall = GC.grid[xToCheck, yToCheck].GetComponent<SpikeWall>();
                        switch (pushDir)
                        {
                            case Unit.MoveDir.up:
                                if (spikeWall.hasSpikesBottom == true)
                                {
                                    unitWhoAsked.canBePushed = true;
                                }
                                else
                                {
                                    unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
                                    unitWhoAsked.canBePushed = false;
                                }
                                break;

                            case Unit.MoveDir.down:
                                if (spikeWall.hasSpikesTop == true)
                                {
                                    unitWhoAsked.canBePushed = true;
                                }
                                else
                                {
                                    unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
                                    unitWhoAsked.canBePushed = false;
                                }
                                break;

                            case Unit.MoveDir.left:
                                if (spikeWall.hasSpikesRight == true)
                                {
                                    unitWhoAsked.canBePushed = true;
                                }
                                else
                                {
                                    unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
                                    unitWhoAsked.canBePushed = false;
                                }
                                break;

                            case Unit.MoveDir.right:
                                if (spikeWall.hasSpikesLeft == true)
                                {
                                    unitWhoAsked.canBePushed = true;
                                }
                                else
                                {
                                    unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
                                    unitWhoAsked.canBePushed = false;
                                }
                                break;

                        }

                        // Spike walls answer for all four directions here, after the switch has
                        // set the verdict.
                        unitWhoAsked.waitingForResponse = false;
                    }
                    else
                    {
                        unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
                        unitWhoAsked.canBePushed = false;
                        unitWhoAsked.waitingForResponse = false;
                    }
                }
                else
                {
                    // Any empty tile that isn't a wall lets the chain move, lava included.
                    unitWhoAsked.canBePushed = true;
                    unitWhoAsked.waitingForResponse = false;
                }


            }
        }
        else
        {
            // Only the grid-edge and active-blocker cases reach here. Wall verdicts keep the local
            // flag true and leave isBusy as it is.
            unitWhoShouldBePushed.isBusy = false;
        }

        // This is the only yield, so every path has written its answer, or started the next check,
        // before the coroutine first suspends.
        yield return null;
    }
}
