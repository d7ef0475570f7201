using System.Collections;
using UnityEngine;

// A thrown bomb: its timer counts down once per enemy turn (2 shows bomb0, 1 shows bomb1) and at 0
// it explodes on the four tiles beside it, the tiles the move preview marks for it.
public class Bomb : MonoBehaviour {

	public Unit unit;
	public Unit thrownByUnit;
	public int bombTimer;

	private GameController GC;
	private bool isExploding;

	void Awake () {
		GC = GameController.Instance;
	}

	void OnDespawned () {
		if (thrownByUnit != null && thrownByUnit.bombThrown == unit) {
			thrownByUnit.bombThrown = null;
		}
		Destroy(gameObject.GetComponent<Bomb>());
	}

	// A bomb acts only by ticking, so the enemy turn never waits on it for anything else.
	public void UpdateTimer () {
		unit.canAct = false;
		bombTimer--;
		if (bombTimer <= 0) {
			unit.isBusy = true;
			StartCoroutine(CoExplode());
		} else if (bombTimer == 1) {
			unit.sprite.SetSprite("bomb1");
		}
	}

	public IEnumerator CoExplode () {
		if (isExploding) {
			yield break;
		}
		isExploding = true;
		unit.isBusy = true;
		yield return new WaitForSeconds(0.2f);

		AudioController.Play("jumpImpact");
		GC.Shake(12f, 0.3f);
		for (int i = 0; i < 4; i++) {
			int tx = unit.x + (i == 0 ? 1 : i == 1 ? -1 : 0);
			int ty = unit.y + (i == 2 ? 1 : i == 3 ? -1 : 0);
			if (tx < 0 || ty < 0 || tx >= GC.gridWidth || ty >= GC.gridHeight) {
				continue;
			}
			Unit hit = GC.grid[tx, ty].unit;
			if (hit == null || hit.isDead || hit.unitType == Unit.UnitType.shield) {
				continue;
			}
			if (hit == GC.player) {
				GC.player.GetComponent<Player>().RemoveHealth(1, unit);
			} else if (hit.unitType == Unit.UnitType.bomb) {
				Bomb other = hit.GetComponent<Bomb>();
				hit.StartCoroutine(other.CoExplode());
			} else {
				hit.isBusy = true;
				GC.StartCoroutine(GC.CoKillUnit(hit, Unit.DeathType.bomb));
			}
		}

		// Shows bombParticle, lets the thrower throw again, clears the tile and despawns the bomb
		// (which clears isBusy).
		GC.StartCoroutine(GC.CoKillUnit(unit, Unit.DeathType.bomb));
	}
}
