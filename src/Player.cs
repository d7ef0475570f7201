/*
 * Handles the player's reaction to a hit and two actions on the GameController grid: throwing the
 * shield and leaping. GC is cached in Awake and supplies every piece of grid, UI and pool state
 * used here. RemoveHealth spawns the hit effects, lowers health outside tutorial mode, and chooses
 * a death type from the attacker when health runs out. CoThrow and CoLeap poll isBusy and
 * waitingForResponse flags that other components clear, and end by clearing the player unit's
 * isBusy. Both rely on StunUnit.CoToggleStun applying its effects as soon as it is started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using PathologicalGames;
using CodeStage.AntiCheat.ObscuredTypes;

public class Player : MonoBehaviour {
	/// <summary>
	/// Set once in Awake from the GameController singleton, so these methods must not run before
	/// Awake.
	/// </summary>
	private GameController GC;
	/// <summary>
	/// Grid unit driven by this component; the coroutines below read and write its x, y, isBusy,
	/// waitingForResponse and canBePushed fields.
	/// </summary>
	public Unit unit;

    private void Awake () {
		GC = GameController.Instance.GetComponent<GameController>();
	}

	/// <summary>
	/// Removes the Player component when the pool despawns this object, so a later spawn of the
	/// same pooled object does not carry it.
	/// </summary>
	void OnDespawned () {
		Destroy(gameObject.GetComponent<Player>());
	}

	/// <summary>
	/// Any value other than "right" faces left: the x scale is mirrored to -1 and turnDir stores
	/// the matching literal.
	/// </summary>
	public void Turn (string dir) {
		if (dir == "right") {
			this.transform.localScale = new Vector3 (1f, 1f, 1f);
			unit.turnDir = "right";	
		} else {
			this.transform.localScale = new Vector3 (-1f, 1f, 1f);
			unit.turnDir = "left";			
		}
	}

	/// <summary>
	/// `attacker` is the unit that dealt the damage. The death type is taken from the attacker.
	/// </summary>
	public void RemoveHealth (int amount, Unit attacker) {
		// The blood effect is placed at GC.player's position, not this object's. It is sorted 25
		// above the next highest sorting layer.
		SortingLayerExposed bloodParticle = PoolManager.Pools["Pool"].Spawn("bloodParticle").GetComponent<SortingLayerExposed>();
		bloodParticle.transform.parent = GC.unitAnchor.transform;
		bloodParticle.transform.localPosition = GC.player.transform.localPosition;
		bloodParticle.order = GC.layerManager.GetNextHighestSortingLayer() + 25;
		bloodParticle.UpdateOrder ();
		GC.Shake (8f, .2f);
		AudioController.Play("playerHit");
		// Tutorial mode shows a hint bubble instead of lowering health, so a tutorial hit is
		// lethal only if playerHealth was already at or below zero.
		if (ObscuredPrefs.GetString ("gameMode") == "tutorial") {
			GC.tutorialController.StartCoroutine(
            	GC.tutorialController.CoCreateTimedTextBubble(LanguageManager.GetText("tutorial.step.8.1"), new Vector3(0f, 0f, 0f), 0f)
        	);
		} else {
			GC.playerHealth -= amount;
		}
		// The chain meter and UI are refreshed on every hit, whether in the tutorial or not.
		GC.RemoveChainMeter(true);
        GC.uiController.UpdateUI();
        // attacker is read only once health is at or below zero. Later checks overwrite earlier
        // ones, so a mimic with both the meele and ranged abilities ends as ranged. Any unmatched
        // unit type keeps the lava default.
        if (GC.playerHealth <= 0) {
			Unit.DeathType deathType = Unit.DeathType.lava;
			if (attacker.unitType == Unit.UnitType.enemyMelee || 
				attacker.unitType == Unit.UnitType.enemyLeaper ||
				attacker.unitType == Unit.UnitType.enemyBlocker ||
				(attacker.unitType == Unit.UnitType.enemyMimic && attacker.abilityTypes.Contains(Unit.AbilityType.meele))) { 
					deathType = Unit.DeathType.melee;
			}
			if (attacker.unitType == Unit.UnitType.enemyArcher || 
				(attacker.unitType == Unit.UnitType.enemyMimic && attacker.abilityTypes.Contains(Unit.AbilityType.ranged))) { 
					deathType = Unit.DeathType.ranged;
			}
			if (attacker.unitType == Unit.UnitType.bomb) { 
					deathType = Unit.DeathType.bomb;
			}
			if (attacker.unitType == Unit.UnitType.player) { 
					deathType = Unit.DeathType.melee;
			}											
			StartCoroutine (GC.CoKillUnit (GC.player, deathType));
		}
	}

	/// <summary>
	/// Throws the shield one tile from GC.player in dir. If that tile is occupied, power goes to
	/// the push. If it is empty, the shield is placed there and moved power - 1 further, so the
	/// placement counts as the first step (power 3 gives CoMove 2).
	/// </summary>
	public IEnumerator CoThrow (Unit.MoveDir dir, int power) {
		GC.uiController.ToggleDashButton(true);
		GC.uiController.UpdateButtonUI();
		GC.uiController.ToggleActiveButton();
		// A pooled Unit becomes the shield. It stays transparent at alpha 0 until placed, and gets
		// fresh movement, stun, push and hook components on each spawn.
		Unit shield = PoolManager.Pools["Pool"].Spawn("Unit").gameObject.GetComponent<Unit>();
		shield.transform.parent = GC.unitAnchor;
		shield.sprite.SetSprite("shieldFlying");
		shield.sprite.color = new Color (1f, 1f, 1f, 0f);
		shield.canBeStunned = false;
		shield.isObstacle = false;
		shield.moveUnit = shield.gameObject.AddComponent<MoveUnit> ();
		shield.moveUnit.unit = shield;
		shield.stunUnit = shield.gameObject.AddComponent<StunUnit> ();
		shield.pushUnit = shield.gameObject.AddComponent<PushUnit> ();
		shield.hookUnit = shield.gameObject.AddComponent<HookUnit> ();
		shield.hookUnit.unit = shield;
		int shieldX = GC.player.x;
		int shieldY = GC.player.y;
		// Up decreases y and down increases it; left and right change x by one.
		switch (dir) {
			case Unit.MoveDir.up:
				shieldY--;
			break;
			case Unit.MoveDir.down:
				shieldY++;
			break;
			case Unit.MoveDir.left:
				shieldX--;
			break;
			case Unit.MoveDir.right:
				shieldX++;
			break;
		}
		// On an occupied tile the target is stunned first. The push check then reports through
		// unit.canBePushed and clears waitingForResponse, which the loop below waits on.
		if (GC.grid[shieldX, shieldY].unit != null) {
			Unit unitToCheck = GC.grid[shieldX, shieldY].unit;
			unit.waitingForResponse = true;
			unit.canBePushed = false;
			if (!unitToCheck.isStunned) {
				StartCoroutine(unitToCheck.stunUnit.CoToggleStun(unitToCheck, true));
			}
			// A dead target skips the push check, so canBePushed stays false and the throw takes
			// the despawn branch.
			if (!unitToCheck.isDead) {
				StartCoroutine(unitToCheck.pushUnit.CoCheckIfUnitIsPushable(dir, unitToCheck, unit, unit));
				while (unit.waitingForResponse) {
					yield return null;
				}
			}
			// The chain meter rises for any throw into an occupied tile, whether the push succeeds
			// or not.
			GC.AddChainMeter(false, GC.player.transform.position);
			// The target is pushed with the full power first. After 0.1 s the shield appears on
			// the tile the target left, takes that grid slot and is marked as not flying.
			if (unit.canBePushed) {
				unitToCheck.isBusy = true;
				StartCoroutine(unitToCheck.moveUnit.CoMove (dir, power, 99));
				StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldThrow, 99));
				yield return new WaitForSeconds(.1f);
				shield.transform.localPosition = new Vector3 (GC.gridXPos[shieldX], GC.gridYPos[shieldY] + GC.unitTileOffset, 0f);
				shield.sprite.color = new Color (shield.sprite.color.r, shield.sprite.color.g, shield.sprite.color.b, 1f);
				GC.grid[shieldX, shieldY].unit = shield;
				shield.ID = GC.GetID();
				shield.x = shieldX;
				shield.y = shieldY;
				shield.unitType = Unit.UnitType.shield;
				shield.sprite.SetSprite("shield");
				shield.isFlying = false;
				shield.sprite.SortingOrder = GC.grid[shieldX, shieldY].sprite.SortingOrder + 2;
				shield.name = "shield / " + shield.ID;
				GC.player.hasShield = false;
				GC.activeAction = GameController.ActiveAction.idle;
				GC.uiController.UpdateButtonUI();
				GC.uiController.ToggleActiveButton();
				GC.units.Add(shield);
				// A shield that lands on a lava tile is killed straight away through CoKillUnit.
				if (GC.grid[shieldX, shieldY].type == Tile.Type.lava) {
					StartCoroutine(GC.CoKillUnit (shield, Unit.DeathType.lava));
				}
				// Waits until the pushed unit clears isBusy before the player's unit is released.
				while (unitToCheck.isBusy) {
					yield return null;
				}
				unit.isBusy = false;
				StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.idle, 99));
			} else {
				// On a blocked push the shield is returned to the pool unseen and the UI and input
				// are restored. The target was stunned above, and stunning clears isFlying on
				// units that can fly. A stunned flyer over lava is therefore killed here.
				PoolManager.Pools["Pool"].Despawn(shield.transform, PoolManager.Pools["Pool"].transform);
				unit.isBusy = false;
				GC.uiController.ToggleDashButton(false);
				GC.uiController.UpdateButtonUI();
				GC.uiController.ToggleActiveButton();
				GC.canTap = true;
				if (GC.grid[shieldX, shieldY].type == Tile.Type.lava && !GC.grid[shieldX, shieldY].unit.isFlying) {
					StartCoroutine(GC.CoKillUnit (GC.grid[shieldX, shieldY].unit, Unit.DeathType.lava));
				}
			}
		} else {
			// throw farther, no obstacle
			shield.transform.localPosition = new Vector3 (GC.gridXPos[shieldX], GC.gridYPos[shieldY] + GC.unitTileOffset, 0f);
			// On an empty tile the shield takes the adjacent grid slot immediately and is marked
			// as flying, unlike in the push case.
			GC.grid[shieldX, shieldY].unit = shield;
			shield.ID = GC.GetID();
			shield.x = shieldX;
			shield.y = shieldY;
			shield.unitType = Unit.UnitType.shield;
			shield.isFlying = true;
			shield.sprite.SortingOrder = GC.grid[shieldX, shieldY].sprite.SortingOrder + 2;
			shield.name = "shield / " + shield.ID;
			GC.player.hasShield = false;
			GC.activeAction = GameController.ActiveAction.idle;
			StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldThrow, 99));
			GC.uiController.UpdateButtonUI();
			GC.units.Add(shield);
			// The shield stays invisible for 0.1 s while the throw animation starts, then is shown
			// and moved the remaining power - 1 tiles.
			yield return new WaitForSeconds(.1f);
			shield.sprite.color = new Color (shield.sprite.color.r, shield.sprite.color.g, shield.sprite.color.b, 1f);
			// isBusy is set before CoMove starts, so the wait loop below cannot read a stale false
			// and return early.
			shield.isBusy = true;
			StartCoroutine(shield.moveUnit.CoMove (dir, power - 1, 99));
			while (shield.isBusy) {
				yield return null;
			}
			unit.isBusy = false;
			StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.idle, 99));
			GC.uiController.ToggleActiveButton();
		}
		yield return null;
	}

	/// <summary>
	/// Moves the player onto tileToLeapOn with input blocked. The player rises 100 units, is
	/// snapped at height above the target and drops back down. About 0.55 s pass before landing
	/// (0.1 + 0.2 + 0.05 + 0.2).
	/// </summary>
	public IEnumerator CoLeap (Tile tileToLeapOn) {
		GC.canTap = false;
		unit.isBusy = true;
		// Equal x falls to the else branch, so the player faces left.
		if (unit.x < tileToLeapOn.x) {
			GC.player.GetComponent<Player>().Turn("right");
		} else {
			GC.player.GetComponent<Player>().Turn("left");
		}
		StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.leapUp, 99));
		yield return new WaitForSeconds(.1f);
		unit.transform.DOLocalMove(
			new Vector3(unit.transform.localPosition.x, unit.transform.localPosition.y + 100, unit.transform.localPosition.z),
			.2f
		).SetEase(Ease.OutExpo);
		yield return new WaitForSeconds (.2f);
		// The sorting layer is switched while the player is above the board. The position is then
		// set 100 above the target tile so the drop tween ends exactly on it.
		unit.MoveToLayer (tileToLeapOn.x, tileToLeapOn.y);
		this.transform.localPosition = new Vector3(
			GC.gridXPos[tileToLeapOn.x],
			GC.gridYPos[tileToLeapOn.y] + GC.unitTileOffset + 100,
			0f
		);
		yield return new WaitForSeconds(.05f);
		StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.leapDown, 99));
		unit.transform.DOLocalMove(
			new Vector3(unit.transform.localPosition.x, unit.transform.localPosition.y - 100, unit.transform.localPosition.z),
			.1f
		).SetEase(Ease.Linear);
		yield return new WaitForSeconds(.2f);
		AudioController.Play("jumpImpact");
		// The grid changes only after landing, so the start tile holds the player for the whole
		// animation.
		GC.grid[unit.x, unit.y].unit = null;
		GC.grid[tileToLeapOn.x, tileToLeapOn.y].unit = unit;
		unit.x = tileToLeapOn.x;
		unit.y = tileToLeapOn.y;
		if (tileToLeapOn.isCracked) {
			tileToLeapOn.Crack();
		}
		if (tileToLeapOn.hasRune) {
			StartCoroutine(tileToLeapOn.GetComponent<RuneTile>().CoSwitch());
		}
		GC.Shake (10f, .15f);
		int xOffset = 0;
		int yOffset = 0;
		List<Unit> affectedUnits = new List<Unit>();
		// Visits the eight neighbours clockwise, starting at offset (0, -1). Neighbours that fall
		// outside gridWidth or gridHeight fail the bounds test and are skipped.
		for (int i=0; i < 8; i ++) {
			switch (i) {
				case 0:
					xOffset = 0;
					yOffset = -1;
				break;
				case 1:
					xOffset = 1;
					yOffset = -1;
				break;
				case 2:
					xOffset = 1;
					yOffset = 0;
				break;
				case 3:
					xOffset = 1;
					yOffset = 1;
				break;
				case 4:
					xOffset = 0;
					yOffset = 1;
				break;
				case 5:
					xOffset = -1;
					yOffset = 1;
				break;
				case 6:
					xOffset = -1;
					yOffset = 0;
				break;
				case 7:
					xOffset = -1;
					yOffset = -1;
				break;
			}
			if (unit.y + yOffset >= 0 && unit.y + yOffset < GC.gridHeight && unit.x + xOffset >= 0 && unit.x + xOffset < GC.gridWidth) {
				float jumpOffset = 25f;
				// With canLeapStun on, each neighbour tile sprite is raised 25 units and eased
				// back over 1.5 s. Normal tiles also get a leapParticle.
				if (GC.canLeapStun) {
					GC.grid[unit.x + xOffset, unit.y + yOffset].sprite.transform.localPosition = new Vector3(
						GC.grid[unit.x + xOffset, unit.y + yOffset].sprite.transform.localPosition.x,
						GC.grid[unit.x + xOffset, unit.y + yOffset].sprite.transform.localPosition.y + jumpOffset,
						0
					);
					GC.grid[unit.x + xOffset, unit.y + yOffset].sprite.transform.DOLocalMove(
							new Vector3(
							GC.grid[unit.x + xOffset, unit.y + yOffset].sprite.transform.localPosition.x,
							GC.grid[unit.x + xOffset, unit.y + yOffset].sprite.transform.localPosition.y - jumpOffset,
							0
						),
						1.5f
					).SetEase(Ease.OutElastic);
					if (GC.grid[unit.x + xOffset, unit.y + yOffset].type == Tile.Type.normal) {
						SortingLayerExposed leapParticle = PoolManager.Pools["Pool"].Spawn("leapParticle").gameObject.GetComponent<SortingLayerExposed>();
						leapParticle.transform.parent = GC.tileAnchor.transform;
						leapParticle.transform.localPosition = GC.grid[unit.x + xOffset, unit.y + yOffset].transform.localPosition;
						leapParticle.order = GC.layerManager.GetNextHighestSortingLayer() + 25;
						leapParticle.UpdateOrder();
					}
				}
				// Units are affected only when canLeapStun is on, so affectedUnits stays empty on
				// a plain leap.
				if (GC.grid[unit.x + xOffset, unit.y + yOffset].unit != null && GC.canLeapStun) {
					Unit unitToAffect = GC.grid[unit.x + xOffset, unit.y + yOffset].unit;
					unitToAffect.transform.localPosition = new Vector3(
						unitToAffect.transform.localPosition.x,
						unitToAffect.transform.localPosition.y + jumpOffset,
						0
					);
					unitToAffect.transform.DOLocalMove(
							new Vector3(
							unitToAffect.transform.localPosition.x,
							unitToAffect.transform.localPosition.y - jumpOffset,
							0
						),
						1.5f
					).SetEase(Ease.OutElastic);
					affectedUnits.Add(unitToAffect);
					// CoToggleStun does not yield before its effects, so a unit that can fly is
					// grounded before the lava check on the next line.
					if (!unitToAffect.isStunned) {
						StartCoroutine(unitToAffect.stunUnit.CoToggleStun(unitToAffect, true));
					}
					if (GC.grid[unit.x + xOffset, unit.y + yOffset].type == Tile.Type.lava && !unitToAffect.isFlying) {
						if (unitToAffect.unitType == Unit.UnitType.enemyFlying) {
							HighscoreAchievementManager.Instance.ReportAchievement(HighscoreAchievementManager.AchievementType.flyingLeap);
						}
						// isBusy is set so the wait loop below holds while this unit is being
						// killed.
						unitToAffect.isBusy = true;
						StartCoroutine(GC.CoKillUnit(unitToAffect, Unit.DeathType.lava));
					}
				}
			}
		}
		GC.activeAction = GameController.ActiveAction.idle;
		GC.uiController.ToggleActiveButton();
		// canLeapStun alternates. A stun leap turns it off for the next leap, and a plain leap
		// turns it back on and spawns a particle at the player.
		if (GC.canLeapStun) {
			GC.canLeapStun = false;
			GC.uiController.UpdateButtonUI();
		} else {
			GC.canLeapStun = true;
			GC.uiController.UpdateButtonUI();
			SortingLayerExposed leapParticle = PoolManager.Pools["Pool"].Spawn("leapParticle").gameObject.GetComponent<SortingLayerExposed>();
			leapParticle.transform.parent = GC.tileAnchor.transform;
			leapParticle.transform.position = GC.player.transform.position;
			leapParticle.order = GC.layerManager.GetNextHighestSortingLayer() + 25;
			leapParticle.UpdateOrder();
		}

		// Checks once per frame until no affected unit is busy, then raises the chain meter. A
		// leap that touched no units lowers the meter instead.
		if (affectedUnits.Count > 0) {
			bool allUnitsAreDone = false;
			while (!allUnitsAreDone) {
				allUnitsAreDone = true;
				foreach (Unit affectedUnit in affectedUnits) {
					if (affectedUnit.isBusy) {
						allUnitsAreDone = false;
					}
				}
				yield return new WaitForEndOfFrame();
			}
			GC.AddChainMeter(false, GC.player.transform.position);
		} else {
			GC.RemoveChainMeter(false);
		}
		// Landing on lava kills the player through GC's coroutine runner and leaves isBusy set.
		if (tileToLeapOn.type == Tile.Type.lava) {
			GC.StartCoroutine(GC.CoKillUnit (GC.player, Unit.DeathType.lava));
		} else {
			unit.isBusy = false;
			yield return new WaitForSeconds(.5f);
			StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.idle, 99));
			// Tutorial step 26 advances only if the player landed on grid cell (2, 8); otherwise
			// canTap is restored.
			if (ObscuredPrefs.GetString ("gameMode") == "tutorial" && GC.tutorialController.tutorialStep == 26) {
				if (GC.grid[2, 8].unit == GC.player) {
					GC.tutorialController.tutorialStep++;
					StartCoroutine(GC.tutorialController.CoNextTutorialStep());
				} else {
					GC.canTap = true;
				}
			}
		}
	}
}
