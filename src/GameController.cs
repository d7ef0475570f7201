/*
 * Runs one turn-based level on a tile grid. Tiles sit in grid, a 10 by 10 array by default. Units
 * sit in the units list, with player among them, beside the chain-score counters, and the
 * controller is reachable through the static Instance. Start either hands a stored game to
 * gameStateCreator or seeds a new run from the stored gameMode and calls levelController.CoSetup.
 * CoNextTurn starts a fresh copy of itself at the end of every turn. It alternates a player turn,
 * which waits for player.isBusy to clear, with an enemy phase that ticks bombs and then lets one
 * attacker or mover act at a time until no unit holds canAct. Kills go through CoKillUnit, which
 * feeds the chain meter and returns units to the shared "Pool". When only the player is left,
 * CoMovePlayerToExit and CoGameEnd pick the next depth, a restart, the retry menu or the result
 * menu, and CoRestart or Retry return the level to the pool before rebuilding it.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using GAF.Core;
using Holoville.HOTween;
using PathologicalGames;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake and set back to null in OnDestroy, so it is null before the first Awake
    /// runs and after this object is destroyed.
    /// </summary>
    public static GameController Instance { get; private set; }

    /// <summary>
    /// Post-increment: hands out the current ID, then advances it. ID starts at 1, so the first
    /// calls return 1, 2, 3. Nothing in this class resets it between levels.
    /// </summary>
    public int GetID()
    {
        int id = this.ID;
        this.ID++;
        return id;
    }

    public void Shake(float magnitude, float duration)
    {
        // Fire-and-forget: the caller does not wait for the shake. A call made while a shake is
        // running does nothing, because CoShake checks canShake.
        base.StartCoroutine(this.CoShake(magnitude, duration));
    }

    public IEnumerator CoShake(float magnitude, float duration)
    {
        // Overlapping shakes are dropped, not queued. canShake stays false until this shake's loop
        // has finished.
        if (this.canShake)
        {
            this.canShake = false;
            GameObject anchor = this.gameAnchor.gameObject;
            float elapsed = 0f;
            Vector3 originalPos = anchor.transform.localPosition;
            // With a duration of zero or less the loop never runs, and the anchor goes straight to
            // the reset below.
            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                float percentComplete = elapsed / duration;
                // The damper stays at 1 for the first 75% of the duration and then falls linearly
                // to 0. For example, at 87.5% it is 1 - (3.5 - 3) = 0.5. Past 100%, the clamp
                // holds it at 0.
                float damper = 1f - Mathf.Clamp(4f * percentComplete - 3f, 0f, 1f);
                // Each axis gets a random value in [-1, 1], later scaled by magnitude times
                // damper. With magnitude 10, the offset is at most 10 units on each axis.
                float x = UnityEngine.Random.value * 2f - 1f;
                float y = UnityEngine.Random.value * 2f - 1f;
                x *= magnitude * damper;
                y *= magnitude * damper;
                // The offset is applied to the starting position each frame, not added to last
                // frame's position, so the anchor jitters around one point instead of drifting.
                anchor.transform.localPosition = new Vector3(originalPos.x + x, originalPos.y + y, originalPos.z);
                yield return null;
            }
            // After the loop, the anchor is placed at the local origin and the shake lock opens
            // again.
            anchor.transform.localPosition = Vector3.zero;
            this.canShake = true;
        }
    }

    /// <summary>
    /// Plays the drown effect 30 units below the dying unit, with the arm sequence matched to the
    /// unit's type. The pooled object is returned after about 3 seconds.
    /// </summary>
    public IEnumerator CoDisplayDrownAnimation(Unit unitToKill)
    {
        // StartCoroutine runs this method at once up to its first yield. The position and sorting
        // order below are therefore read from unitToKill before CoKillUnit despawns that unit in
        // the same frame.
        GAFMovieClip drownAnim = PoolManager.Pools["Pool"].Spawn("drown").GetComponent<GAFMovieClip>();
        drownAnim.transform.parent = this.unitAnchor.transform;
        drownAnim.transform.localPosition = new Vector3(unitToKill.transform.localPosition.x, unitToKill.transform.localPosition.y - 30f, unitToKill.transform.localPosition.z);
        GAFMovieClip drownAnimClip = null;
        // The prefab must contain a clip named "Drown_Anim_clip", or drownAnimClip stays null and
        // the gotoAndStop call below fails. If several match, the last one found wins.
        // GetComponentsInChildren also includes the root object.
        foreach (GAFMovieClip clip in drownAnim.GetComponentsInChildren<GAFMovieClip>())
        {
            if (clip.name == "Drown_Anim_clip")
            {
                drownAnimClip = clip;
            }
        }
        // The clip is frozen on frame 1 before the arm sequence is chosen, so the first pose is
        // not played early.
        drownAnimClip.gotoAndStop(1U);
        foreach (GAFMovieClip armClip in drownAnim.GetComponentsInChildren<GAFMovieClip>())
        {
            if (armClip.name == "arm_clip")
            {
                // Unit types without a case here, such as bomb or shield, leave the arm clip on
                // whatever sequence it already has.
                switch (unitToKill.unitType)
                {
                    case Unit.UnitType.enemyMelee:
                        armClip.setSequence("meele", true);
                        break;
                    case Unit.UnitType.enemyArcher:
                        armClip.setSequence("ranged", true);
                        break;
                    case Unit.UnitType.enemyBomb:
                        armClip.setSequence("bomb", true);
                        break;
                    case Unit.UnitType.enemyRam:
                        armClip.setSequence("push", true);
                        break;
                    case Unit.UnitType.enemyHook:
                        armClip.setSequence("hook", true);
                        break;
                    case Unit.UnitType.enemyBlocker:
                        armClip.setSequence("blocker", true);
                        break;
                    case Unit.UnitType.enemyFlying:
                        armClip.setSequence("flying", true);
                        break;
                    case Unit.UnitType.enemyMimic:
                        armClip.setSequence("mimic", true);
                        break;
                    case Unit.UnitType.player:
                        armClip.setSequence("player", true);
                        break;
                    case Unit.UnitType.enemyLeaper:
                        armClip.setSequence("leaper", true);
                        break;
                    case Unit.UnitType.enemyWaller:
                        armClip.setSequence("waller", true);
                        break;
                    case Unit.UnitType.enemyObstructor:
                        armClip.setSequence("obstructor", true);
                        break;
                    case Unit.UnitType.barell:
                        armClip.setSequence("barell", true);
                        break;
                }
            }
        }
        foreach (Renderer renderer in drownAnim.GetComponentsInChildren<Renderer>())
        {
            // Every renderer of the effect is placed 10 above the dying unit's sprite, so the
            // effect draws in front of it.
            renderer.sortingOrder = unitToKill.sprite.SortingOrder + 10;
        }
        drownAnimClip.gotoAndStop(1U);
        yield return new WaitForSeconds(1f);
        drownAnimClip.gotoAndPlay(2U);
        yield return new WaitForSeconds(2f);
        PoolManager.Pools["Pool"].Despawn(drownAnim.transform, PoolManager.Pools["Pool"].transform);
    }

    /// <summary>
    /// If no death type is given, lava is used, so a plain call plays the lava sound, waits the
    /// lava delay and may show the drown effect.
    /// </summary>
    public IEnumerator CoKillUnit(Unit unitToKill, Unit.DeathType deathType = Unit.DeathType.lava)
    {
        // Lava plays lavaImpact and waits 0.2 s before the shake. Spike plays playerHit with no
        // wait. Any other death type is silent here.
        if (deathType == Unit.DeathType.lava)
        {
            AudioController.Play("lavaImpact");
        }
        if (deathType == Unit.DeathType.spike)
        {
            AudioController.Play("playerHit");
        }
        if (deathType == Unit.DeathType.lava)
        {
            yield return new WaitForSeconds(0.2f);
        }
        // Every death gives a short shake of 10 units for 0.1 s. It is skipped if another shake is
        // still running.
        this.Shake(10f, 0.1f);
        SortingLayerExposed deathParticle = null;
        // Bombs get their own particle. Barrels get a rune particle, except in lava, where they
        // bleed and drown. Every other unit bleeds, and it also drowns in lava unless it is a
        // shield.
        if (unitToKill.unitType != Unit.UnitType.bomb && unitToKill.unitType != Unit.UnitType.barell)
        {
            deathParticle = PoolManager.Pools["Pool"].Spawn("bloodParticle").GetComponent<SortingLayerExposed>();
            if (deathType == Unit.DeathType.lava && unitToKill.unitType != Unit.UnitType.shield)
            {
                base.StartCoroutine(this.CoDisplayDrownAnimation(unitToKill));
            }
        }
        else if (unitToKill.unitType == Unit.UnitType.bomb)
        {
            deathParticle = PoolManager.Pools["Pool"].Spawn("bombParticle").GetComponent<SortingLayerExposed>();
        }
        else if (unitToKill.unitType == Unit.UnitType.barell)
        {
            if (deathType == Unit.DeathType.lava)
            {
                deathParticle = PoolManager.Pools["Pool"].Spawn("bloodParticle").GetComponent<SortingLayerExposed>();
                base.StartCoroutine(this.CoDisplayDrownAnimation(unitToKill));
            }
            else
            {
                AudioController.Play("jumpImpact");
                deathParticle = PoolManager.Pools["Pool"].Spawn("runeParticle").GetComponent<SortingLayerExposed>();
            }
        }
        // deathParticle is null for any path that spawns no particle, so every unit type that
        // reaches this method must fall into one of the branches above.
        deathParticle.transform.parent = this.unitAnchor.transform;
        deathParticle.transform.localPosition = unitToKill.transform.localPosition;
        // The particle is placed 25 above the highest sorting layer in use, so it draws over units
        // and tiles.
        deathParticle.order = this.layerManager.GetNextHighestSortingLayer() + 25;
        deathParticle.UpdateOrder(0);
        // The player is never despawned or removed from the grid here. It is only marked dead and
        // hidden, and CoNextTurn then sees player.isDead and ends the game.
        if (unitToKill == this.player)
        {
            SaveStateManager.Instance.DeleteGameState();
            unitToKill.isDead = true;
            unitToKill.isBusy = false;
            this.playerDeathType = deathType;
            // Setting alpha to 0 on every clip hides the animated player while its object stays in
            // the scene.
            foreach (GAFMovieClip clip in this.player.SWF.GetComponentsInChildren<GAFMovieClip>())
            {
                clip.setColorAndOffset(new Color(1f, 1f, 1f, 0f), Vector4.zero);
            }
            // Lava and spike deaths leave no corpse, because the particle or drown effect stands
            // in for it. Every other death type spawns the playerDead sprite at the player's spot,
            // mirrored to match turnDir.
            if (deathType != Unit.DeathType.lava && deathType != Unit.DeathType.spike)
            {
                this.playerDead = PoolManager.Pools["Pool"].Spawn("playerDead").GetComponent<tk2dSprite>();
                this.playerDead.transform.parent = this.unitAnchor.transform;
                this.playerDead.transform.localPosition = this.player.transform.localPosition;
                // The corpse goes one above the current highest layer, so it draws over the tiles
                // it lies on.
                this.playerDead.SortingOrder = this.layerManager.GetNextHighestSortingLayer() + 1;
                if (unitToKill.turnDir == "left")
                {
                    this.playerDead.FlipX = true;
                }
                else
                {
                    this.playerDead.FlipX = false;
                }
            }
        }
        else
        {
            // A dying bomb lets the unit that threw it throw again. This needs a Bomb component
            // whose thrownByUnit is set.
            if (unitToKill.unitType == Unit.UnitType.bomb)
            {
                unitToKill.GetComponent<Bomb>().thrownByUnit.canThrowBomb = true;
            }
            // Only enemy deaths feed the chain meter from here. Other callers feed it with isEnemy
            // false for player actions.
            if (unitToKill.isEnemy)
            {
                this.AddChainMeter(true, unitToKill.transform.position);
            }
            // A ram dying outside the player's turn means the enemies killed it themselves during
            // their phase, which counts toward the lure achievement.
            if (unitToKill.unitType == Unit.UnitType.enemyRam && !this.isPlayerTurn)
            {
                HighscoreAchievementManager.Instance.ReportAchievement(HighscoreAchievementManager.AchievementType.lure);
            }
            this.uiController.UpdateUI();
            // The unit stays in units after this, flagged dead. UpdateUnitList drops it at the
            // next rebuild, and until then every loop over units checks isDead.
            unitToKill.isDead = true;
            unitToKill.isBusy = false;
            // This frees the cell at the unit's stored x and y, so those coordinates must still
            // match the cell it occupies.
            this.grid[unitToKill.x, unitToKill.y].unit = null;
            PoolManager.Pools["Pool"].Despawn(unitToKill.transform, PoolManager.Pools["Pool"].transform);
            // In the tutorial, a kill at step 25 moves the tutorial to its next step.
            if (ObscuredPrefs.GetString("gameMode") == "tutorial" && this.tutorialController.tutorialStep == 25)
            {
                this.tutorialController.tutorialStep++;
                this.tutorialController.StartCoroutine(this.tutorialController.CoNextTutorialStep());
            }
        }
        yield return null;
    }

    /// <summary>
    /// Rebuilds units in a fixed order: living non-player units in their old order, then the
    /// player, then any bombs queued in bombsAdded. For example, [A dead, P, B] with bombsAdded [X]
    /// becomes [B, P, X]. The player is appended even when dead, so the list always ends its living
    /// part with the player.
    /// </summary>
    private void UpdateUnitList()
    {
        List<Unit> aliveUnits = new List<Unit>();
        foreach (Unit unit in this.units)
        {
            if (!unit.isDead && unit != this.player)
            {
                aliveUnits.Add(unit);
            }
        }
        this.units.Clear();
        // Both calls in CoNextTurn sit outside every loop over units, so clearing and replacing
        // the list does not break a running enumeration.
        this.units = new List<Unit>(aliveUnits);
        this.units.Add(this.player);
        foreach (Unit bomb in this.bombsAdded)
        {
            this.units.Add(bomb);
        }
        // New bombs wait in bombsAdded and join units only at the next rebuild, which happens at
        // the start of each turn and after the enemy phase.
        this.bombsAdded.Clear();
    }

    /// <summary>
    /// Starts the move tween and returns without updating unitToMove.x, unitToMove.y or any grid
    /// cell. Only sound, particles, facing and sorting order are handled here.
    /// </summary>
    public IEnumerator CoMoveTo(Unit unitToMove, int x, int y)
    {
        // Leaving a cracked tile cracks it further, but flying units pass over it without effect.
        if (this.grid[unitToMove.x, unitToMove.y].isCracked && !unitToMove.isFlying)
        {
            this.grid[unitToMove.x, unitToMove.y].Crack();
        }
        // The target is the centre of cell x, y lifted by unitTileOffset. For example, cell (2, 3)
        // with offset 70 gives (320, -378). The 0.2 s tween is not awaited.
        unitToMove.transform.DOLocalMove(new Vector3(this.gridXPos[x], this.gridYPos[y] + this.unitTileOffset, 0f), 0.2f, false).SetEase(Ease.InOutSine);
        if (unitToMove.isFlying)
        {
            AudioController.Play("flyingMove");
        }
        else
        {
            AudioController.Play("step");
        }
        AudioController.Play("debris");
        // Flying units keep the default of down and skip direction, particle and turning. For
        // walkers, the later checks override the earlier ones, so a diagonal step from (2, 5) to
        // (3, 4) ends as up.
        Unit.MoveDir dir = Unit.MoveDir.down;
        if (!unitToMove.isFlying)
        {
            if (unitToMove.x < x)
            {
                dir = Unit.MoveDir.right;
            }
            if (unitToMove.x > x)
            {
                dir = Unit.MoveDir.left;
            }
            if (unitToMove.y > y)
            {
                dir = Unit.MoveDir.up;
            }
            if (unitToMove.y < y)
            {
                dir = Unit.MoveDir.down;
            }
            // The prefab name is built from the direction's name, for example "moveParticle"
            // followed by "left", so one pooled prefab must exist for each direction.
            SortingLayerExposed moveParticle = PoolManager.Pools["Pool"].Spawn("moveParticle" + dir.ToString()).GetComponent<SortingLayerExposed>();
            moveParticle.transform.parent = this.unitAnchor.transform;
            moveParticle.transform.localPosition = new Vector3(unitToMove.transform.localPosition.x, unitToMove.transform.localPosition.y - this.unitTileOffset, unitToMove.transform.localPosition.z);
            moveParticle.order = this.grid[unitToMove.x, unitToMove.y].sprite.SortingOrder + 2;
            // A downward step puts the dust 6 above the tile instead of 2, which is in front of
            // the unit, since the unit itself sits at tile + 2.
            if (dir == Unit.MoveDir.down)
            {
                moveParticle.order = this.grid[unitToMove.x, unitToMove.y].sprite.SortingOrder + 6;
            }
            moveParticle.UpdateOrder(0);
        }
        // Obstructors and leapers turn away from their direction of travel. Every other walker
        // turns toward it by passing the name "left" or "right". Vertical moves never change
        // facing.
        if (unitToMove.unitType == Unit.UnitType.enemyObstructor || unitToMove.unitType == Unit.UnitType.enemyLeaper)
        {
            if (dir == Unit.MoveDir.left)
            {
                unitToMove.Turn("right");
            }
            else if (dir == Unit.MoveDir.right)
            {
                unitToMove.Turn("left");
            }
        }
        else if (dir == Unit.MoveDir.left || dir == Unit.MoveDir.right)
        {
            unitToMove.Turn(dir.ToString());
        }
        // Only upward moves (to a smaller y) wait out the 0.2 s tween before the sorting order
        // changes. All other moves take the new order at once.
        if (unitToMove.y > y)
        {
            yield return new WaitForSeconds(0.2f);
        }
        // SWF may be missing. When present, each of its renderers is given the same order as the
        // sprite so both layers stay together.
        if (unitToMove.SWF)
        {
            foreach (Renderer renderer in unitToMove.SWF.GetComponentsInChildren<Renderer>())
            {
                renderer.sortingOrder = this.grid[x, y].sprite.SortingOrder + 2;
            }
        }
        // Units always draw 2 above the tile they stand on, so moving to another row changes which
        // tiles they appear in front of.
        unitToMove.sprite.SortingOrder = this.grid[x, y].sprite.SortingOrder + 2;
    }

    public void CreateFloater(string text, Vector3 pos)
    {
        // The floater is placed at a world position, not a local one, under gameAnchor. Its
        // CoDisplay coroutine runs on this controller, not on the floater.
        Floater spawn = PoolManager.Pools["Pool"].Spawn("Floater").GetComponent<Floater>();
        spawn.transform.parent = this.gameAnchor;
        spawn.transform.position = pos;
        base.StartCoroutine(spawn.CoDisplay(text));
    }

    /// <summary>
    /// Every call raises killChain, capped at 3: enemy kills (isEnemy true) and also the player's
    /// own pushes, hooks, throws, leaps and shield pickups (isEnemy false). Each of the first three
    /// calls shows a blood floater. After that, only an enemy kill raises chainedKills and shows
    /// its score floater. For example, calls 1 to 3 fill the meter, and enemy kills 4 and 5 then
    /// give chainedKills 1 and 2. maxChainedKill keeps the best value across chains.
    /// </summary>
    public void AddChainMeter(bool isEnemy, Vector3 position)
    {
        this.killChain++;
        if (this.killChain <= 3)
        {
            BloodFloaterController bloodFloater = PoolManager.Pools["Pool"].Spawn("bloodFloater").GetComponent<BloodFloaterController>();
            bloodFloater.transform.parent = this.gameAnchor;
            bloodFloater.transform.position = position;
            bloodFloater.Display();
        }
        // Once the meter is full, each further call puts it back to 3, so killChain never stays
        // above the cap.
        if (this.killChain > 3)
        {
            this.killChain = 3;
            if (isEnemy)
            {
                this.chainedKills++;
                ChainScoreFloaterController chainScoreFloater = PoolManager.Pools["Pool"].Spawn("ChainScoreFloater").GetComponent<ChainScoreFloaterController>();
                chainScoreFloater.transform.parent = this.gameAnchor;
                chainScoreFloater.transform.position = position;
                chainScoreFloater.Display(this.chainedKills.ToString());
                // The killChain achievement is reported on every enemy kill from a chain of 10
                // upward, not only the first time.
                if (this.chainedKills >= 10)
                {
                    HighscoreAchievementManager.Instance.ReportAchievement(HighscoreAchievementManager.AchievementType.killChain);
                }
            }
            // maxChainedKill only changes while the meter is full, because that is the only time
            // chainedKills grows.
            if (this.maxChainedKill < this.chainedKills)
            {
                this.maxChainedKill = this.chainedKills;
            }
        }
        this.uiController.UpdateUI();
    }

    /// <summary>
    /// With reset true, both counters go to zero. Otherwise the meter drops by one, and the chain
    /// is lost only when it reaches zero. For example, killChain 3 with chainedKills 4 becomes 2
    /// and keeps 4, while killChain 1 becomes 0 and clears chainedKills.
    /// </summary>
    public void RemoveChainMeter(bool reset)
    {
        if (reset)
        {
            this.killChain = 0;
            this.chainedKills = 0;
        }
        else
        {
            this.killChain--;
            if (this.killChain <= 0)
            {
                this.killChain = 0;
                this.chainedKills = 0;
            }
        }
        this.uiController.UpdateUI();
    }

    public IEnumerator CoShowLoadingScreen()
    {
        // A new overlay is instantiated on each call, not spawned from the pool. It starts fully
        // transparent at sorting order 99, so it covers the scene once it fades in.
        this.loadOverlay = UnityEngine.Object.Instantiate<GameObject>(this.overlayPrefab).GetComponent<tk2dSlicedSprite>();
        this.loadOverlay.transform.position = Vector3.zero;
        this.loadOverlay.color = new Color(this.loadOverlay.color.r, this.loadOverlay.color.g, this.loadOverlay.color.b, 0f);
        this.loadOverlay.SortingOrder = 99;
        // HOTween animates the "color" property by name to full alpha over 0.3 s. The 0.4 s wait
        // that follows lets this fade finish before the text appears.
        HOTween.To(this.loadOverlay, 0.3f, "color", new Color(this.loadOverlay.color.r, this.loadOverlay.color.g, this.loadOverlay.color.b, 1f), false, EaseType.EaseInSine, 0f);
        yield return new WaitForSeconds(0.4f);
        this.loadText.color = new Color(1f, 1f, 1f, 0f);
        this.loadText.SetText(LanguageManager.GetText("game.loading"));
        HOTween.To(this.loadText, 0.3f, "color", new Color(1f, 1f, 1f, 1f), false, EaseType.EaseInSine, 0f);
    }

    public IEnumerator CoHideLoadingScreen()
    {
        // If no overlay was ever shown, this does nothing. A destroyed overlay also fails this
        // check.
        if (this.loadOverlay)
        {
            // Running fades are killed first, so a fade-in still in progress when hiding starts
            // cannot fight the fade-out.
            HOTween.Kill(this.loadText);
            HOTween.Kill(this.loadOverlay);
            HOTween.To(this.loadOverlay, 0.3f, "color", new Color(this.loadOverlay.color.r, this.loadOverlay.color.g, this.loadOverlay.color.b, 0f), false, EaseType.EaseInSine, 0f);
            HOTween.To(this.loadText, 0.3f, "color", new Color(1f, 1f, 1f, 0f), false, EaseType.EaseInSine, 0f);
            yield return new WaitForSeconds(0.4f);
            // Only the overlay is destroyed. loadText stays in the scene at alpha 0.
            UnityEngine.Object.Destroy(this.loadOverlay.gameObject);
        }
    }

    private void Awake()
    {
        if (GameController.Instance != null && GameController.Instance != this)
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
        GameController.Instance = this;
        // Column centres run from 64 to 1216 in steps of 128, which gives exactly 10 entries.
        // gridWidth must stay within this length, or the lookups in CoMoveTo go out of range.
        this.gridXPos = new int[]
        {
            64,
            192,
            320,
            448,
            576,
            704,
            832,
            960,
            1088,
            1216
        };
        // Row centres run from -64 down to -1216, so a larger y index is lower on screen.
        // gridHeight must also stay within these 10 entries.
        this.gridYPos = new int[]
        {
            -64,
            -192,
            -320,
            -448,
            -576,
            -704,
            -832,
            -960,
            -1088,
            -1216
        };
    }

    private void OnDestroy()
    {
        GameController.Instance = null;
    }

    /// <summary>
    /// Rebuilds the current level from retryJson, the snapshot taken on the level's first saved
    /// player turn. Depth, health and chain counters are left as they are, while CoRestart
    /// generates a new level instead.
    /// </summary>
    public void Retry()
    {
        AudioController.Play("gameMusic");
        AudioController.Stop("resultMusic");
        this.canTap = false;
        // Every cell must hold a tile here, because each cell's transform is returned to the pool
        // without a null check.
        for (int i = 0; i < this.gridHeight; i++)
        {
            for (int j = 0; j < this.gridWidth; j++)
            {
                PoolManager.Pools["Pool"].Despawn(this.grid[j, i].transform, PoolManager.Pools["Pool"].transform);
                this.grid[j, i] = null;
            }
        }
        foreach (Unit unit in this.units)
        {
            // Units that already died were despawned by CoKillUnit but can still be listed, so
            // only units still spawned are returned to the pool. The player is never despawned at
            // death, so it is returned here.
            if (PoolManager.Pools["Pool"].IsSpawned(unit.transform))
            {
                PoolManager.Pools["Pool"].Despawn(unit.transform, PoolManager.Pools["Pool"].transform);
            }
        }
        this.units.Clear();
        foreach (Tile tile in this.extraWalls)
        {
            PoolManager.Pools["Pool"].Despawn(tile.transform, PoolManager.Pools["Pool"].transform);
        }
        this.extraWalls.Clear();
        if (this.chest)
        {
            PoolManager.Pools["Pool"].Despawn(this.chest.transform, PoolManager.Pools["Pool"].transform);
        }
        this.chest = null;
        if (this.playerDead)
        {
            PoolManager.Pools["Pool"].Despawn(this.playerDead.transform, PoolManager.Pools["Pool"].transform);
        }
        this.playerDead = null;
        this.isPlayerTurn = false;
        this.player = null;
        this.canLeapStun = true;
        this.stunCounter = 0;
        this.gameEnd = false;
        this.uiController.ToggleDashButton(false);
        this.activeAction = GameController.ActiveAction.idle;
        this.uiController.ToggleActiveButton();
        this.uiController.UpdateButtonUI();
        // Resetting the layers lets the rebuilt level's sorting orders start from the base again,
        // instead of stacking on top of the last level's.
        this.layerManager.ResetSortingLayers();
        UIUtility.ToggleButtons(true);
        this.gameStateCreator.CreateGameState(this.retryJson);
    }

    private void Start()
    {
        AudioController.Play("desertAmbient");
        AudioController.Play("gameMusic");
        AudioController.Stop("menuMusic");
        // The grid array is created once. Retry and CoRestart empty it and reuse it.
        this.grid = new Tile[this.gridWidth, this.gridHeight];
        this.isPlayerTurn = false;
        this.activeAction = GameController.ActiveAction.idle;
        // When the stored gameState is "empty", a new run is set up below. Any other value hands
        // building to gameStateCreator with "empty" as its argument, and the new-run defaults
        // below are skipped.
        if (ObscuredPrefs.GetString("gameState") != "empty")
        {
            this.gameStateCreator.CreateGameState("empty");
        }
        else
        {
            // Normal runs go from depth 1 to 10 with 3 health. Expert runs go from 7 to 17 with 1
            // health, so an expert run is 11 levels long.
            this.depth = 1;
            this.maxDepth = 10;
            this.playerHealth = 3;
            if (ObscuredPrefs.GetString("gameMode") == "expert")
            {
                this.playerHealth = 1;
                this.depth = 7;
                this.maxDepth = 17;
            }
            if (ObscuredPrefs.GetString("gameMode") == "daily")
            {
                // The seed joins the day, month and year digits with no separators and parses them
                // as an int. The same stored daily time therefore always yields the same random
                // sequence.
                DateTime dailyTime = Convert.ToDateTime(ObscuredPrefs.GetString("fixedDailyTime"));
                string seed = dailyTime.Day.ToString() + dailyTime.Month.ToString() + dailyTime.Year.ToString();
                this.seededRand = new System.Random(int.Parse(seed));
            }
            if (ObscuredPrefs.GetString("gameMode") == "odysee")
            {
                // An odysee level of 0 is raised to 1 and saved before use, so the seed is at
                // least 1.
                if (ObscuredPrefs.GetInt("odyseeLevel") == 0)
                {
                    ObscuredPrefs.SetInt("odyseeLevel", 1);
                    ObscuredPrefs.Save();
                }
                // The seed is the level number itself, so a given odysee level always produces the
                // same random sequence.
                this.seededRand = new System.Random(ObscuredPrefs.GetInt("odyseeLevel"));
            }
            base.StartCoroutine(this.levelController.CoSetup());
        }
        // The opening overlay is hidden whether the game was resumed or set up new.
        base.StartCoroutine(this.overlayController.CoHideOverlay(99, new Color32(16, 10, 8, 255)));
    }

    /// <summary>
    /// Zeroes the chain counters and resets depth and health for expert and normal runs. Other
    /// modes keep their current depth and health, and maxDepth is not touched here.
    /// </summary>
    public void Restart()
    {
        this.maxChainedKill = 0;
        this.chainedKills = 0;
        this.killChain = 0;
        if (ObscuredPrefs.GetString("gameMode") == "expert")
        {
            this.depth = 7;
            this.playerHealth = 1;
        }
        else if (ObscuredPrefs.GetString("gameMode") == "normal")
        {
            this.depth = 1;
            this.playerHealth = 3;
        }
        base.StartCoroutine(this.CoRestart());
    }

    /// <summary>
    /// Does the same teardown as Retry, but then generates a new level through levelController. It
    /// also resets retryJson, so the next first player turn takes a new retry snapshot.
    /// </summary>
    public IEnumerator CoRestart()
    {
        this.canTap = false;
        for (int i = 0; i < this.gridHeight; i++)
        {
            for (int j = 0; j < this.gridWidth; j++)
            {
                PoolManager.Pools["Pool"].Despawn(this.grid[j, i].transform, PoolManager.Pools["Pool"].transform);
                this.grid[j, i] = null;
            }
        }
        foreach (Unit unit in this.units)
        {
            if (PoolManager.Pools["Pool"].IsSpawned(unit.transform))
            {
                PoolManager.Pools["Pool"].Despawn(unit.transform, PoolManager.Pools["Pool"].transform);
            }
        }
        this.units.Clear();
        foreach (Tile tile in this.extraWalls)
        {
            PoolManager.Pools["Pool"].Despawn(tile.transform, PoolManager.Pools["Pool"].transform);
        }
        this.extraWalls.Clear();
        if (this.chest)
        {
            PoolManager.Pools["Pool"].Despawn(this.chest.transform, PoolManager.Pools["Pool"].transform);
        }
        this.chest = null;
        if (this.playerDead)
        {
            PoolManager.Pools["Pool"].Despawn(this.playerDead.transform, PoolManager.Pools["Pool"].transform);
        }
        this.playerDead = null;
        this.isPlayerTurn = false;
        this.player = null;
        this.canLeapStun = true;
        this.stunCounter = 0;
        this.gameEnd = false;
        this.retryJson = "empty";
        this.uiController.ToggleDashButton(false);
        this.activeAction = GameController.ActiveAction.idle;
        this.uiController.ToggleActiveButton();
        this.uiController.UpdateButtonUI();
        this.layerManager.ResetSortingLayers();
        // Odysee is re-seeded from the current level, which CoGameEnd may have just raised. After
        // a failed goal, the level number is unchanged, so the same level is replayed.
        if (ObscuredPrefs.GetString("gameMode") == "odysee")
        {
            this.maxChainedKill = 0;
            this.chainedKills = 0;
            if (ObscuredPrefs.GetInt("odyseeLevel") <= 0)
            {
                ObscuredPrefs.SetInt("odyseeLevel", 1);
                ObscuredPrefs.Save();
            }
            this.seededRand = new System.Random(ObscuredPrefs.GetInt("odyseeLevel"));
        }
        // CoSetup runs on its own. The UI update and button unlock below come after a fixed 0.1 s,
        // not after setup has finished.
        base.StartCoroutine(this.levelController.CoSetup());
        yield return new WaitForSeconds(0.1f);
        this.uiController.UpdateUI();
        UIUtility.ToggleButtons(true);
    }

    /// <summary>
    /// Counts every living unit with canAct set, including bombs and stunned enemies; the enemy
    /// phase loops until this reaches zero.
    /// </summary>
    private int GetAmountOfUnitsThatCanActThisTurn()
    {
        int count = 0;
        foreach (Unit unit in this.units)
        {
            if (unit.canAct && !unit.isDead)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Counts enemies that are not stunned, not dead, still hold canAct and pass
    /// CheckIfUnitCanAttack(false). The selection in CoNextTurn calls the same check with true.
    /// </summary>
    private int GetAmountOfUnitsThatCanAttackThisTurn()
    {
        List<Unit> attackers = new List<Unit>();
        foreach (Unit unit in this.units)
        {
            if (unit.isEnemy && !unit.isStunned && !unit.isDead && unit.canAct && unit.GetComponent<AI>().CheckIfUnitCanAttack(false))
            {
                attackers.Add(unit);
            }
        }
        return attackers.Count;
    }

    /// <summary>
    /// Unlike the act count, this skips bombs and stunned enemies, so those are never picked as
    /// movers.
    /// </summary>
    private int GetAmountOfUnitsThatCanMoveThisTurn()
    {
        int count = 0;
        foreach (Unit unit in this.units)
        {
            if (unit.isEnemy && !unit.isStunned && !unit.isDead && unit.canAct)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Each call plays exactly one turn and then starts a fresh CoNextTurn for the next one. The
    /// running coroutine then ends, instead of looping.
    /// </summary>
    public IEnumerator CoNextTurn()
    {
        this.canTap = false;
        // The list is rebuilt first, so units killed last turn are gone and queued bombs take part
        // in this turn.
        this.UpdateUnitList();
        yield return new WaitForSeconds(0.25f);
        if (this.isPlayerTurn)
        {
            this.isPlayerTurn = false;
        }
        else
        {
            this.isPlayerTurn = true;
        }
        // In the tutorial every turn is the player's, except at steps 8 and 18, where the enemies
        // get their phase.
        if (ObscuredPrefs.GetString("gameMode") == "tutorial" && this.tutorialController.tutorialStep != 8 && this.tutorialController.tutorialStep != 18)
        {
            this.isPlayerTurn = true;
        }
        if (this.isPlayerTurn)
        {
            if (!this.player.isDead)
            {
                if (!this.player.isStunned)
                {
                    this.stunCounter = 0;
                    // The game is saved at the start of each non-stunned player turn, except in
                    // daily and tutorial modes. Only the first save after retryJson was reset is
                    // kept as the retry snapshot.
                    if (ObscuredPrefs.GetString("gameMode") != "daily" && ObscuredPrefs.GetString("gameMode") != "tutorial")
                    {
                        SaveStateManager.Instance.SaveGameState();
                        if (this.retryJson == "empty")
                        {
                            this.retryJson = SaveStateManager.Instance.saveJson;
                        }
                    }
                    // The turn is handed to the player by setting isBusy. This coroutine waits
                    // until other code clears it, and only then does control pass to the enemies.
                    this.canTap = true;
                    this.player.isBusy = true;
                    while (this.player.isBusy)
                    {
                        yield return null;
                    }
                    // Any dash ends with the player's action. A dashing pusher never pushes, so
                    // clearing the flag lets his later moves push again.
                    this.player.isDashing = false;
                    base.StartCoroutine(this.CoNextTurn());
                }
                else
                {
                    // A stunned player loses the turn. stunCounter counts stunned turns in a row
                    // and goes back to 0 on the next normal turn.
                    this.stunCounter++;
                    // From the third stunned player turn in a row on, each stunned turn costs one
                    // health; the first two are free.
                    if (this.stunCounter >= 3)
                    {
                        this.player.GetComponent<Player>().RemoveHealth(1, this.player);
                    }
                    // The stun is lifted at once, and play moves straight on to the enemy phase.
                    base.StartCoroutine(this.player.stunUnit.CoToggleStun(this.player, false));
                    base.StartCoroutine(this.CoNextTurn());
                }
            }
            else
            {
                base.StartCoroutine(this.CoGameEnd(false));
            }
        }
        else
        {
            this.canTap = false;
            if (!this.player.isDead)
            {
                // Only enemies and bombs are armed for this phase. The player never gets canAct
                // here.
                foreach (Unit unit in this.units)
                {
                    if (unit.isEnemy || unit.unitType == Unit.UnitType.bomb)
                    {
                        unit.canAct = true;
                    }
                }
                bool bombTick = false;
                // Each armed bomb ticks its timer once per enemy phase. The phase waits for each
                // unit in turn to stop being busy before moving on, not only the bombs.
                foreach (Unit unit in this.units)
                {
                    if (unit.unitType == Unit.UnitType.bomb && unit.canAct)
                    {
                        unit.GetComponent<Bomb>().UpdateTimer();
                        bombTick = true;
                    }
                    while (unit.isBusy)
                    {
                        yield return null;
                    }
                }
                if (bombTick)
                {
                    yield return new WaitForSeconds(0.2f);
                }
                // Each round runs every pending attack, then every pending move, then lifts the
                // stun of stunned enemies. The loop ends once no living unit holds canAct or the
                // player dies.
                while (this.GetAmountOfUnitsThatCanActThisTurn() > 0 && !this.player.isDead)
                {
                    // Each pass lets exactly one unit attack and then pauses 0.2 s. The count is
                    // then taken again, because an attack can kill units or change who can attack.
                    while (this.GetAmountOfUnitsThatCanAttackThisTurn() > 0 && !this.player.isDead)
                    {
                        if (!this.player.isDead)
                        {
                            List<Unit> attackingUnits = new List<Unit>();
                            foreach (Unit attacker in this.units)
                            {
                                if (attacker.isEnemy && !attacker.isStunned && !attacker.isDead && attacker.canAct && attacker.GetComponent<AI>().CheckIfUnitCanAttack(true))
                                {
                                    attackingUnits.Add(attacker);
                                }
                            }
                            bool unitAttacked = false;
                            foreach (Unit attackingUnit in attackingUnits)
                            {
                                if (!unitAttacked)
                                {
                                    // A mimic attacks only when its next ability is meele, ranged,
                                    // push, hook, teleport or bomb. With any other ability,
                                    // unitAttacked stays false and the next candidate in the list
                                    // is tried.
                                    if (attackingUnit.unitType == Unit.UnitType.enemyMimic)
                                    {
                                        Unit.AbilityType aType = attackingUnit.GetComponent<AI>().nextAbilityType;
                                        if (aType == Unit.AbilityType.meele || aType == Unit.AbilityType.ranged)
                                        {
                                            unitAttacked = true;
                                            attackingUnit.canAct = false;
                                            attackingUnit.GetComponent<AI>().Attack();
                                            while (attackingUnit.isBusy)
                                            {
                                                yield return null;
                                            }
                                        }
                                        else
                                        {
                                            if (aType == Unit.AbilityType.push)
                                            {
                                                unitAttacked = true;
                                                attackingUnit.canAct = false;
                                                attackingUnit.GetComponent<AI>().Attack();
                                                while (attackingUnit.isBusy)
                                                {
                                                    yield return null;
                                                }
                                            }
                                            else
                                            {
                                                if (aType == Unit.AbilityType.hook)
                                                {
                                                    unitAttacked = true;
                                                    attackingUnit.canAct = false;
                                                    attackingUnit.GetComponent<AI>().Attack();
                                                    while (attackingUnit.isBusy)
                                                    {
                                                        yield return null;
                                                    }
                                                }
                                                else
                                                {
                                                    if (aType == Unit.AbilityType.teleport)
                                                    {
                                                        unitAttacked = true;
                                                        attackingUnit.canAct = false;
                                                        attackingUnit.GetComponent<AI>().Attack();
                                                        while (attackingUnit.isBusy)
                                                        {
                                                            yield return null;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (aType == Unit.AbilityType.bomb)
                                                        {
                                                            unitAttacked = true;
                                                            attackingUnit.canAct = false;
                                                            attackingUnit.GetComponent<AI>().Attack();
                                                            while (attackingUnit.isBusy)
                                                            {
                                                                yield return null;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if (attackingUnit.unitType == Unit.UnitType.enemyMelee || attackingUnit.unitType == Unit.UnitType.enemyBlocker || attackingUnit.unitType == Unit.UnitType.enemyArcher || attackingUnit.unitType == Unit.UnitType.enemyLeaper || attackingUnit.unitType == Unit.UnitType.enemyObstructor)
                                    {
                                        unitAttacked = true;
                                        attackingUnit.canAct = false;
                                        attackingUnit.GetComponent<AI>().Attack();
                                        while (attackingUnit.isBusy)
                                        {
                                            yield return null;
                                        }
                                    }
                                    else if (attackingUnit.unitType == Unit.UnitType.enemyRam)
                                    {
                                        unitAttacked = true;
                                        attackingUnit.canAct = false;
                                        attackingUnit.GetComponent<AI>().Attack();
                                        while (attackingUnit.isBusy)
                                        {
                                            yield return null;
                                        }
                                    }
                                    else if (attackingUnit.unitType == Unit.UnitType.enemyHook)
                                    {
                                        unitAttacked = true;
                                        attackingUnit.canAct = false;
                                        attackingUnit.GetComponent<AI>().Attack();
                                        while (attackingUnit.isBusy)
                                        {
                                            yield return null;
                                        }
                                    }
                                    else if (attackingUnit.unitType == Unit.UnitType.enemyFlying)
                                    {
                                        unitAttacked = true;
                                        attackingUnit.canAct = false;
                                        attackingUnit.GetComponent<AI>().Attack();
                                        while (attackingUnit.isBusy)
                                        {
                                            yield return null;
                                        }
                                    }
                                    else if (attackingUnit.unitType == Unit.UnitType.enemyBomb)
                                    {
                                        unitAttacked = true;
                                        attackingUnit.canAct = false;
                                        attackingUnit.GetComponent<AI>().Attack();
                                        while (attackingUnit.isBusy)
                                        {
                                            yield return null;
                                        }
                                    }
                                }
                            }
                            yield return new WaitForSeconds(0.2f);
                        }
                    }
                    // Each pass moves one enemy and waits until it is no longer busy. The count is
                    // then taken again, so enemies move strictly one after another.
                    while (this.GetAmountOfUnitsThatCanMoveThisTurn() > 0 && !this.player.isDead)
                    {
                        if (!this.player.isDead)
                        {
                            List<Unit> unitsToMove = new List<Unit>();
                            foreach (Unit mover in this.units)
                            {
                                if (mover.isEnemy && !mover.isStunned && !mover.isDead && mover.canAct)
                                {
                                    unitsToMove.Add(mover);
                                }
                            }
                            // A candidate nearer than every earlier one is put at the front, and
                            // all others are appended. The first entry is the nearest to the
                            // player, but the rest are not fully sorted. For example, distances
                            // 500, 300, 400 come out as 300, 500, 400.
                            float distance = 99999f;
                            List<Unit> unitsToMoveOrdered = new List<Unit>();
                            foreach (Unit candidate in unitsToMove)
                            {
                                float candidateDistance = Vector2.Distance(new Vector2(candidate.transform.localPosition.x, candidate.transform.localPosition.y), new Vector2(this.player.transform.localPosition.x, this.player.transform.localPosition.y));
                                if (candidateDistance < distance)
                                {
                                    distance = candidateDistance;
                                    unitsToMoveOrdered.Insert(0, candidate);
                                }
                                else
                                {
                                    unitsToMoveOrdered.Add(candidate);
                                }
                            }
                            bool unitMoved = false;
                            foreach (Unit unitToMove in unitsToMoveOrdered)
                            {
                                if (!unitMoved)
                                {
                                    unitMoved = true;
                                    // canAct is cleared before Move is called, so this unit drops
                                    // out of the next count even if Move changes nothing.
                                    unitToMove.canAct = false;
                                    unitToMove.GetComponent<AI>().Move();
                                    while (unitToMove.isBusy)
                                    {
                                        yield return null;
                                    }
                                }
                            }
                        }
                    }
                    // Stunned enemies are never counted as attackers or movers. This is where
                    // their canAct is cleared and their stun lifted, which lets the act count
                    // reach zero.
                    foreach (Unit stunnedUnit in this.units)
                    {
                        if (stunnedUnit.isEnemy && stunnedUnit.isStunned && stunnedUnit.canAct)
                        {
                            stunnedUnit.canAct = false;
                            base.StartCoroutine(stunnedUnit.stunUnit.CoToggleStun(stunnedUnit, false));
                        }
                    }
                }
                // Mimics choose their next ability after the enemy phase, which sets what they may
                // attack with in the next one.
                foreach (Unit mimic in this.units)
                {
                    if (mimic.unitType == Unit.UnitType.enemyMimic && !mimic.isDead)
                    {
                        mimic.GetComponent<AI>().UpdateMimicAbilityType();
                    }
                }
                // Rebuilt again so the unit count below reflects this phase's deaths and new
                // bombs.
                this.UpdateUnitList();
                if (!this.player.isDead)
                {
                    // Since UpdateUnitList always adds the player, a count of 1 means no enemy,
                    // bomb or other unit remains, and the level is cleared.
                    if (this.units.Count == 1)
                    {
                        // In the tutorial, a cleared board advances the step at 8. At step 18, it
                        // runs the next step without raising the step number.
                        if (ObscuredPrefs.GetString("gameMode") == "tutorial")
                        {
                            if (this.tutorialController.tutorialStep == 8)
                            {
                                this.tutorialController.tutorialStep++;
                                this.tutorialController.StartCoroutine(this.tutorialController.CoNextTutorialStep());
                            }
                            else if (this.tutorialController.tutorialStep == 18)
                            {
                                this.tutorialController.StartCoroutine(this.tutorialController.CoNextTutorialStep());
                            }
                        }
                        else
                        {
                            base.StartCoroutine(this.CoMovePlayerToExit());
                        }
                    }
                    else
                    {
                        base.StartCoroutine(this.CoNextTurn());
                    }
                }
                else
                {
                    base.StartCoroutine(this.CoGameEnd(false));
                }
            }
            else if (!this.gameEnd)
            {
                base.StartCoroutine(this.CoGameEnd(false));
            }
        }
    }

    public IEnumerator CoMovePlayerToExit()
    {
        yield return new WaitForSeconds(0.5f);
        this.activeAction = GameController.ActiveAction.idle;
        this.uiController.ToggleActiveButton();
        base.StartCoroutine(this.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.idle, 99));
        // Below the last depth, the exit opens with a shake, a particle and a sound, and the
        // player leaps into it. At the last depth, the exit stays as it is and the player leaps
        // and lands on it.
        if (this.depth != this.maxDepth)
        {
            this.levelController.exit.sprite.SetSprite("tileExitOpen");
            base.StartCoroutine(this.CoShake(10f, 0.2f));
            SortingLayerExposed leapParticle = PoolManager.Pools["Pool"].Spawn("leapParticle").GetComponent<SortingLayerExposed>();
            leapParticle.transform.parent = this.tileAnchor.transform;
            leapParticle.transform.localPosition = this.levelController.exit.transform.localPosition;
            leapParticle.order = this.layerManager.GetNextHighestSortingLayer() + 25;
            leapParticle.UpdateOrder(0);
            AudioController.Play("exitOpen");
            // The shadowed open-exit sprite is used when the tile to the exit's left is a wall, or
            // when the exit is in column 0 and has no left neighbour.
            if (this.levelController.exit.x - 1 >= 0)
            {
                if (this.grid[this.levelController.exit.x - 1, this.levelController.exit.y].type == Tile.Type.wall)
                {
                    this.levelController.exit.sprite.SetSprite("tileExitOpenShadow");
                }
            }
            else
            {
                this.levelController.exit.sprite.SetSprite("tileExitOpenShadow");
            }
            yield return new WaitForSeconds(0.5f);
            base.StartCoroutine(this.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.leap, 99));
            yield return new WaitForSeconds(0.3f);
            base.StartCoroutine(this.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.leapUp, 99));
            AudioController.Play("jumpSwoosh");
            yield return new WaitForSeconds(0.8f);
            // The player is placed 3 right and 17 up from the exit's centre and drawn 2 above the
            // exit tile, so it appears to stand inside the opening.
            this.player.transform.localPosition = new Vector3(this.levelController.exit.transform.localPosition.x + 3f, this.levelController.exit.transform.localPosition.y + 17f, this.levelController.exit.transform.localPosition.z);
            foreach (Renderer renderer in this.player.SWF.GetComponentsInChildren<Renderer>())
            {
                renderer.sortingOrder = this.levelController.exit.sprite.SortingOrder + 2;
            }
            AudioController.Play("jumpSwoosh");
            base.StartCoroutine(this.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.exit, 99));
            yield return new WaitForSeconds(0.6f);
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
            base.StartCoroutine(this.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.leap, 99));
            yield return new WaitForSeconds(0.3f);
            base.StartCoroutine(this.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.leapUp, 99));
            AudioController.Play("jumpSwoosh");
            yield return new WaitForSeconds(0.8f);
            this.player.transform.localPosition = new Vector3(this.levelController.exit.transform.localPosition.x, this.levelController.exit.transform.localPosition.y, this.levelController.exit.transform.localPosition.z);
            foreach (Renderer renderer in this.player.SWF.GetComponentsInChildren<Renderer>())
            {
                // On the last depth the player lands on the exit and is drawn 5 above it instead
                // of 2.
                renderer.sortingOrder = this.levelController.exit.sprite.SortingOrder + 5;
            }
            AudioController.Play("jumpSwoosh");
            base.StartCoroutine(this.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.leapDown, 99));
            yield return new WaitForSeconds(0.2f);
            SortingLayerExposed leapParticle = PoolManager.Pools["Pool"].Spawn("leapParticle").GetComponent<SortingLayerExposed>();
            leapParticle.transform.parent = this.tileAnchor.transform;
            leapParticle.transform.localPosition = this.levelController.exit.transform.localPosition;
            leapParticle.order = this.layerManager.GetNextHighestSortingLayer() + 25;
            leapParticle.UpdateOrder(0);
            yield return new WaitForSeconds(0.6f);
        }
        // Both routes end the level as a win.
        base.StartCoroutine(this.CoGameEnd(true));
    }

    public IEnumerator CoGameEnd(bool win)
    {
        // The gameEnd flag makes repeated calls do nothing until CoRestart or Retry clears it.
        if (!this.gameEnd)
        {
            this.gameEnd = true;
            // Input stays locked from here on. CoRestart and Retry turn the buttons back on.
            UIUtility.ToggleButtons(false);
            if (win)
            {
                yield return new WaitForSeconds(1f);
                if (ObscuredPrefs.GetString("gameMode") == "odysee")
                {
                    // An odysee win only advances the level when the best chain reached
                    // odyseeData.goal. The game restarts either way, and the new level number is
                    // submitted as a score.
                    if (this.maxChainedKill >= this.odyseeData.goal)
                    {
                        ObscuredPrefs.SetInt("odyseeLevel", ObscuredPrefs.GetInt("odyseeLevel") + 1);
                        ObscuredPrefs.Save();
                        HighscoreAchievementManager.Instance.SubmitScore(ObscuredPrefs.GetInt("odyseeLevel"), HighscoreAchievementManager.ScoreType.odysee);
                    }
                    this.Restart();
                }
                else if (this.depth == this.maxDepth)
                {
                    if (ObscuredPrefs.GetString("gameMode") == "expert")
                    {
                        // Expert depth is lowered by 6 before it is shown, so reaching depth 17
                        // reports 11.
                        this.depth -= 6;
                    }
                    this.DisplayResultMenu(win);
                }
                else if (ObscuredPrefs.GetString("gameMode") == "tutorial")
                {
                    // Finishing the tutorial switches the stored mode to normal for good and
                    // restarts as a normal run.
                    ObscuredPrefs.SetString("gameMode", "normal");
                    ObscuredPrefs.Save();
                    this.uiController.depthText.gameObject.SetActive(true);
                    this.uiController.depthIcon.gameObject.SetActive(true);
                    this.maxChainedKill = 0;
                    this.chainedKills = 0;
                    this.killChain = 0;
                    base.StartCoroutine(this.CoRestart());
                }
                else
                {
                    // Any other win goes one depth deeper and generates a new level.
                    this.depth++;
                    base.StartCoroutine(this.CoRestart());
                }
            }
            else
            {
                yield return new WaitForSeconds(1f);
                // An odysee loss restarts at the same level, since odyseeLevel only changes on a
                // win that meets the goal.
                if (ObscuredPrefs.GetString("gameMode") == "odysee")
                {
                    this.Restart();
                }
                else
                {
                    if (ObscuredPrefs.GetString("gameMode") == "expert")
                    {
                        this.depth -= 6;
                    }
                    if (ObscuredPrefs.GetString("gameMode") == "daily")
                    {
                        this.DisplayResultMenu(win);
                    }
                    else
                    {
                        // The retry menu appears only while hasRetried is false. Otherwise the run
                        // ends on the result menu.
                        if (!this.hasRetried)
                        {
                            RetryMenuController retryMenu = UnityEngine.Object.Instantiate<GameObject>(this.retryMenuPrefab).GetComponent<RetryMenuController>();
                            retryMenu.transform.parent = this.gameAnchor;
                            retryMenu.transform.localPosition = new Vector3(0f, 2000f, -3f);
                        }
                        else
                        {
                            this.DisplayResultMenu(win);
                        }
                    }
                }
            }
        }
    }

    public void DisplayResultMenu(bool win)
    {
        // A new result menu is instantiated, not pooled. It gets the final depth, the best chain
        // and the stored player death type, which keeps its default value if the player never
        // died.
        ResultMenuController resultMenu = UnityEngine.Object.Instantiate<GameObject>(this.resultMenuPrefab).GetComponent<ResultMenuController>();
        resultMenu.transform.parent = this.gameAnchor;
        resultMenu.transform.localPosition = new Vector3(0f, 2000f, -3f);
        resultMenu.Setup(win, this.depth, this.maxChainedKill, this.playerDeathType);
    }

    /// <summary>
    /// gridWidth and gridHeight set the size of the grid array and the teardown loops. Neither may
    /// exceed the 10 entries in gridXPos and gridYPos.
    /// </summary>
    public int gridWidth = 10;

    public int gridHeight = 10;

    /// <summary>
    /// Indexed as [x, y]. A cell is null only between teardown and the next build.
    /// </summary>
    public Tile[,] grid;

    public int[] gridXPos;

    public int[] gridYPos;

    /// <summary>
    /// canTap is false during the enemy phase and teardown, and set true when the player's turn
    /// begins.
    /// </summary>
    public bool canTap;

    /// <summary>
    /// ID is the next value GetID will hand out.
    /// </summary>
    public int ID = 1;

    /// <summary>
    /// isPlayerTurn flips at each CoNextTurn, except where the tutorial forces the player's turn.
    /// </summary>
    public bool isPlayerTurn;

    /// <summary>
    /// gameEnd is set by CoGameEnd and cleared by Retry and CoRestart.
    /// </summary>
    public bool gameEnd;

    /// <summary>
    /// canShake stays false while CoShake runs, so shakes never overlap.
    /// </summary>
    private bool canShake = true;

    public bool isPause;

    public LevelController levelController;

    public LayerManager layerManager;

    public InteractionController interactionController;

    public UIController uiController;

    public TutorialController tutorialController;

    public MovePreviewController movePreviewController;

    /// <summary>
    /// playerHealth is set to 3 or 1 by the run mode in Start and Restart.
    /// </summary>
    public int playerHealth = 3;

    /// <summary>
    /// units holds living units, the player and bombs, in the order UpdateUnitList builds. It can
    /// briefly hold dead units until the next rebuild.
    /// </summary>
    public List<Unit> units = new List<Unit>();

    /// <summary>
    /// bombsAdded holds bombs created during a turn, which join units at the next rebuild and are
    /// then cleared.
    /// </summary>
    public List<Unit> bombsAdded = new List<Unit>();

    public Transform gameAnchor;

    public Transform tileAnchor;

    public Transform unitAnchor;

    public Unit player;

    /// <summary>
    /// unitTileOffset lifts units this far above their tile's centre. CoMoveTo subtracts it again
    /// to put move dust at the unit's feet.
    /// </summary>
    public int unitTileOffset = 70;

    /// <summary>
    /// extraWalls are tiles outside the grid array, so teardown returns them to the pool
    /// separately.
    /// </summary>
    public List<Tile> extraWalls = new List<Tile>();

    /// <summary>
    /// playerDead is the corpse sprite from a non-lava, non-spike player death, returned to the
    /// pool on teardown.
    /// </summary>
    public tk2dSprite playerDead;

    /// <summary>
    /// depth starts at 1 (normal) or 7 (expert), and the run ends when it equals maxDepth.
    /// </summary>
    public int depth;

    public int maxDepth;

    /// <summary>
    /// activeAction is set back to idle in Start, Retry, CoRestart and CoMovePlayerToExit.
    /// </summary>
    public GameController.ActiveAction activeAction;

    /// <summary>
    /// seededRand is only assigned for daily and odysee runs.
    /// </summary>
    public System.Random seededRand;

    public GameStateCreator gameStateCreator;

    /// <summary>
    /// chainedKills counts enemy kills made while the meter is full, and drops to zero when the
    /// meter empties.
    /// </summary>
    public int chainedKills;

    /// <summary>
    /// killChain is the meter level, from 0 to 3.
    /// </summary>
    public int killChain;

    /// <summary>
    /// maxChainedKill is the best chainedKills of the run. It drives the odysee goal and is shown
    /// on the result menu.
    /// </summary>
    public int maxChainedKill;

    /// <summary>
    /// stunCounter counts stunned player turns in a row.
    /// </summary>
    public int stunCounter;

    /// <summary>
    /// canLeapStun is set back to true on every teardown.
    /// </summary>
    public bool canLeapStun = true;

    public GameObject resultMenuPrefab;

    [HideInInspector]
    public string retryJson = "empty";

    /// <summary>
    /// chest, if present, is returned to the pool on teardown.
    /// </summary>
    public GameObject chest;

    /// <summary>
    /// playerDeathType records how the player last died, for the result menu.
    /// </summary>
    private Unit.DeathType playerDeathType;

    public OverlayController overlayController;

    public tk2dTextMesh loadText;

    public GameObject overlayPrefab;

    /// <summary>
    /// loadOverlay is the overlay shown by CoShowLoadingScreen and destroyed by
    /// CoHideLoadingScreen.
    /// </summary>
    public tk2dSlicedSprite loadOverlay;

    /// <summary>
    /// hasRetried decides whether a loss outside daily and odysee mode shows the retry menu or the
    /// result menu.
    /// </summary>
    public bool hasRetried;

    public GameObject retryMenuPrefab;

    /// <summary>
    /// odyseeData supplies the chain goal an odysee win must reach to advance.
    /// </summary>
    public OdyseeData odyseeData;

    public enum ActiveAction
    {
        idle,
        shield,
        hook,
        throwShield,
        dash,
        leap,
        enemyHook,
        enemyPush,
        enemyArrow
    }
}
