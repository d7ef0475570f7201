using System.Collections;
using UnityEngine;
using PathologicalGames;

// The hook. Pulled units travel with MoveUnit, so the grid, lava, runes and walls act on them as on
// any move. The rope is the pool's "Rope" (DrawRope), stretched from its anchor to the pulled unit.
public class HookUnit : MonoBehaviour {

	public Unit unit;
	private GameController GC;

	void Awake () {
		GC = GameController.Instance;
	}

	void OnDespawned () {
		Destroy(gameObject.GetComponent<HookUnit>());
	}

	// hooker == unit: the hero throws the hook up to power tiles in dir. The first unit on the
	// path is pulled to the tile next to the hero (a shield all the way, so the hero picks it up);
	// a hook wall pulls the hero to the tile before it; otherwise the hook comes back empty.
	// Otherwise hooker is an enemy power tiles away against dir, and this unit (the hero) is pulled
	// to the tile next to it. Either way the hooker is no longer busy at the end.
	public IEnumerator CoHook (Unit.MoveDir dir, int power, Unit hooker) {
		Unit.MoveDir back = Opposite(dir);
		int dx = dir == Unit.MoveDir.right ? 1 : dir == Unit.MoveDir.left ? -1 : 0;
		int dy = dir == Unit.MoveDir.down ? 1 : dir == Unit.MoveDir.up ? -1 : 0;

		if (hooker != unit) {
			DrawRope enemyRope = SpawnRope(hooker.x, hooker.y, dir, unit);
			AudioController.Play("hookThrow");
			yield return new WaitForSeconds(0.1f * power);
			unit.isBusy = true;
			unit.StartCoroutine(unit.moveUnit.CoMove(back, power - 1, 99));
			while (unit.isBusy) {
				yield return null;
			}
			DespawnRope(enemyRope);
			hooker.isBusy = false;
			yield break;
		}

		unit.isBusy = true;
		Unit target = null;
		Tile wall = null;
		int distance = 0;
		for (int i = 1; i <= power; i++) {
			int tx = unit.x + dx * i;
			int ty = unit.y + dy * i;
			if (tx < 0 || ty < 0 || tx >= GC.gridWidth || ty >= GC.gridHeight) {
				break;
			}
			if (GC.grid[tx, ty].unit != null) {
				target = GC.grid[tx, ty].unit;
				distance = i;
				break;
			}
			if (GC.grid[tx, ty].type == Tile.Type.wall) {
				if (GC.grid[tx, ty].isHookWall) {
					wall = GC.grid[tx, ty];
					distance = i;
				}
				break;
			}
		}

		StartCoroutine(unit.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.hookThrow, 99));
		yield return new WaitForSeconds(0.1f * (distance > 0 ? distance : power));

		if (target != null) {
			DrawRope rope = SpawnRope(unit.x, unit.y, dir, target);
			int pull = distance - 1;
			if (target.unitType == Unit.UnitType.shield) {
				// MoveUnit hands a shield that runs into a passable hero back to him.
				unit.isPassable = true;
				pull = distance;
			} else {
				GC.AddChainMeter(false, target.transform.position);
			}
			target.isBusy = true;
			target.StartCoroutine(target.moveUnit.CoMove(back, pull, 99));
			while (target.isBusy) {
				yield return null;
			}
			unit.isPassable = false;
			DespawnRope(rope);
			StartCoroutine(unit.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.hookIdle, 99));
		} else if (wall != null) {
			// The hero's landing (chain meter, tutorial steps) is MoveUnit's, which also clears
			// his isBusy.
			DrawRope rope = SpawnRope(wall.x, wall.y, back, unit);
			unit.StartCoroutine(unit.moveUnit.CoMove(dir, distance - 1, 99));
			while (unit.isBusy) {
				yield return null;
			}
			DespawnRope(rope);
		} else {
			GC.RemoveChainMeter(false);
			StartCoroutine(unit.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.hookInactive, 99));
		}
		hooker.isBusy = false;
	}

	Unit.MoveDir Opposite (Unit.MoveDir dir) {
		switch (dir) {
		case Unit.MoveDir.up:
			return Unit.MoveDir.down;
		case Unit.MoveDir.down:
			return Unit.MoveDir.up;
		case Unit.MoveDir.left:
			return Unit.MoveDir.right;
		default:
			return Unit.MoveDir.left;
		}
	}

	// The rope starts at cell (x, y) and points in dir towards pulled, the unit it follows.
	DrawRope SpawnRope (int x, int y, Unit.MoveDir dir, Unit pulled) {
		DrawRope rope = PoolManager.Pools["Pool"].Spawn("Rope").GetComponent<DrawRope>();
		rope.transform.parent = GC.unitAnchor;
		rope.transform.localPosition = new Vector3(GC.gridXPos[x], GC.gridYPos[y] + GC.unitTileOffset, 0);
		rope.dir = dir.ToString();
		rope.hookUnit = pulled;
		rope.hook.SortingOrder = GC.layerManager.GetNextHighestSortingLayer() + 25;
		rope.canDraw = true;
		return rope;
	}

	void DespawnRope (DrawRope rope) {
		rope.canDraw = false;
		rope.hookUnit = null;
		PoolManager.Pools["Pool"].Despawn(rope.transform, PoolManager.Pools["Pool"].transform);
	}
}
