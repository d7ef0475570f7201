using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;

// One pooled "Unit" prefab serves hero, enemies, shield, bomb, barrel and arrow, so every spawn
// starts from the defaults below and a despawned unit counts as dead.
public class Unit : MonoBehaviour {

	// Stored as ints in saves and turned into sprite names: keep names and order.
	public enum UnitType {
		player,
		shield,
		bomb,
		barell,
		enemyMelee,
		enemyArcher,
		enemyBomb,
		enemyRam,
		enemyHook,
		enemyWaller,
		enemyFlying,
		enemyBlocker,
		enemyObstructor,
		enemyLeaper,
		enemyMimic
	}

	// Same order as Tile.RuneDir: MoveUnit casts one to the other.
	public enum MoveDir {
		up,
		down,
		left,
		right
	}

	// The names are GAF sequence names.
	public enum AbilityType {
		none,
		meele,
		ranged,
		push,
		hook,
		bomb,
		teleport,
		shield
	}

	// The names are text keys (result.desc.lose.<name>).
	public enum DeathType {
		lava,
		bomb,
		melee,
		ranged,
		spike
	}

	public int x;
	public int y;
	public int ID;
	public UnitType unitType;

	public tk2dSprite sprite;
	public GAF.Core.GAFMovieClip SWF;
	public ParticleSystem bombBurnParticle;

	public MoveUnit moveUnit;
	public StunUnit stunUnit;
	public PushUnit pushUnit;
	public HookUnit hookUnit;
	public AnimationController animationController;

	public List<AbilityType> abilityTypes = new List<AbilityType>();

	public bool isEnemy;
	public bool isDead;
	public bool isBusy;
	public bool isStunned;
	public bool canBeStunned = true;
	public bool canFly;
	public bool isFlying;
	public bool canBlock;
	public bool isObstacle = true;
	public bool isPassable;
	public bool hasShield;
	public bool isDashing;
	public bool canThrowBomb;
	public bool canCrackAfterLeap;
	public bool canThink;
	public bool canAct;
	public bool waitingForResponse;
	public bool canBePushed;

	public string turnDir = "right";
	public Unit bombThrown;

	void OnSpawned () {
		x = 0;
		y = 0;
		ID = 0;
		unitType = UnitType.player;
		moveUnit = null;
		stunUnit = null;
		pushUnit = null;
		hookUnit = null;
		animationController = null;
		// A new list each spawn, so no two units ever share one.
		abilityTypes = new List<AbilityType>();

		isEnemy = false;
		isDead = false;
		isBusy = false;
		isStunned = false;
		canBeStunned = true;
		canFly = false;
		isFlying = false;
		canBlock = false;
		isObstacle = true;
		isPassable = false;
		hasShield = false;
		isDashing = false;
		canThrowBomb = false;
		canCrackAfterLeap = false;
		canThink = false;
		canAct = false;
		waitingForResponse = false;
		canBePushed = false;

		turnDir = "right";
		bombThrown = null;
		transform.localScale = Vector3.one;
		sprite.color = Color.white;
		sprite.scale = Vector3.one;
	}

	void OnDespawned () {
		// The animation and the fuse particle are pool objects of their own: they go back with
		// the unit instead of riding along into its next life.
		SpawnPool pool = PoolManager.Pools["Pool"];
		if (SWF != null && pool.IsSpawned(SWF.transform)) {
			pool.Despawn(SWF.transform, pool.transform);
		}
		SWF = null;
		if (bombBurnParticle != null && pool.IsSpawned(bombBurnParticle.transform)) {
			pool.Despawn(bombBurnParticle.transform, pool.transform);
		}
		bombBurnParticle = null;

		GameController GC = GameController.Instance;
		if (GC != null && GC.grid != null && x < GC.gridWidth && y < GC.gridHeight && GC.grid[x, y] != null && GC.grid[x, y].unit == this) {
			GC.grid[x, y].unit = null;
		}

		// Entries left in GC.units drop out at the next UpdateUnitList and are never waited on.
		isDead = true;
		isBusy = false;
		canAct = false;
	}

	// Faces right with a plain scale, anything else faces left (mirrored), as Player.Turn does.
	public void Turn (string dir) {
		if (dir == "right") {
			transform.localScale = new Vector3(1f, 1f, 1f);
			turnDir = "right";
		} else {
			transform.localScale = new Vector3(-1f, 1f, 1f);
			turnDir = "left";
		}
	}

	// Draws the unit at the row of tile (x, y): two orders above that tile, as CoMoveTo does.
	public void MoveToLayer (int x, int y) {
		int order = GameController.Instance.grid[x, y].sprite.SortingOrder + 2;
		sprite.SortingOrder = order;
		if (SWF) {
			foreach (Renderer r in SWF.GetComponentsInChildren<Renderer>()) {
				r.sortingOrder = order;
			}
		}
	}
}
