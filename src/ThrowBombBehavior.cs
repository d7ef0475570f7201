/*
 * Lets a unit drop a timed bomb on a free tile next to the player. CheckIfCanBombPlayer needs
 * three things: the player within a fixed local-space distance, at least one empty normal tile
 * beside the player, and the unit's canThrowBomb flag. Attack rebuilds the same neighbour list and
 * picks a tile at random. CoThrowBombAtTile then spawns a pooled Unit, turns it into a bomb on
 * that tile, registers it with the game controller and animates its fall before releasing the
 * thrower.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using DG.Tweening;

public class ThrowBombBehavior : MonoBehaviour {

	private Unit unit;

	private GameController gc;


	void Awake() {
		unit = GetComponent<Unit> ();
		gc = GameController.Instance.GetComponent<GameController> ();

	}

	/// <summary>
	/// Drops this component when the pooled object is despawned.
	/// </summary>
	void OnDespawned() {
		Destroy (gameObject.GetComponent<ThrowBombBehavior> ());
	}

	public bool CheckIfCanBombPlayer() {
		Unit player = GameController.Instance.player;

		float maximumDistance = 415f;

		// Distance is measured between local positions in scene units, not in tiles.
		float distance = Vector2.Distance (new Vector2 (transform.localPosition.x, transform.localPosition.y), new Vector2 (player.transform.localPosition.x, player.transform.localPosition.y));

		if (distance > maximumDistance)
			return false;
		
		List<Tile> adjacentTiles = new List<Tile> ();

		// A neighbour counts only if it is inside the grid, of normal type and has no unit. The
		// bounds test comes first, so the grid is never indexed out of range.
		if (player.x + 1 < gc.gridWidth && gc.grid [player.x + 1, player.y].type == Tile.Type.normal && gc.grid [player.x + 1, player.y].unit == null)
			adjacentTiles.Add (gc.grid [player.x + 1, player.y]);
		if (player.x - 1 >= 0 && gc.grid [player.x - 1, player.y].type == Tile.Type.normal && gc.grid [player.x - 1, player.y].unit == null)
			adjacentTiles.Add (gc.grid [player.x - 1, player.y]);
		if (player.y - 1 >= 0 && gc.grid [player.x, player.y - 1].type == Tile.Type.normal && gc.grid [player.x, player.y - 1].unit == null)
			adjacentTiles.Add (gc.grid [player.x, player.y - 1]);
		if (player.y + 1 < gc.gridHeight && gc.grid [player.x, player.y + 1].type == Tile.Type.normal && gc.grid [player.x, player.y + 1].unit == null)
			adjacentTiles.Add (gc.grid [player.x, player.y + 1]);

		if (adjacentTiles.Count > 0) 
			if (unit.canThrowBomb == true)
				return true;
			else
				return false;
		else 
			return false;
	}


	public void Attack() {
		Unit player = GameController.Instance.player;

		// Needs at least one free neighbour, as CheckIfCanBombPlayer tests, since indexing an
		// empty list throws. The integer Random.Range excludes its upper bound, so with three
		// tiles rand is 0, 1 or 2.
		List<Tile> adjacentTiles = new List<Tile> ();

		if (player.x + 1 < gc.gridWidth && gc.grid [player.x + 1, player.y].type == Tile.Type.normal && gc.grid [player.x + 1, player.y].unit == null)
			adjacentTiles.Add (gc.grid [player.x + 1, player.y]);
		if (player.x - 1 >= 0 && gc.grid [player.x - 1, player.y].type == Tile.Type.normal && gc.grid [player.x - 1, player.y].unit == null)
			adjacentTiles.Add (gc.grid [player.x - 1, player.y]);
		if (player.y - 1 >= 0 && gc.grid [player.x, player.y - 1].type == Tile.Type.normal && gc.grid [player.x, player.y - 1].unit == null)
			adjacentTiles.Add (gc.grid [player.x, player.y - 1]);
		if (player.y + 1 < gc.gridHeight && gc.grid [player.x, player.y + 1].type == Tile.Type.normal && gc.grid [player.x, player.y + 1].unit == null)
			adjacentTiles.Add (gc.grid [player.x, player.y + 1]);

		int rand = Random.Range (0, adjacentTiles.Count);

		StartCoroutine (CoThrowBombAtTile (adjacentTiles[rand]));
	}



	public IEnumerator CoThrowBombAtTile(Tile tileToThrowAt) {

		// Cleared at the start of the throw, so CheckIfCanBombPlayer returns false until something
		// sets the flag again.
		unit.canThrowBomb = false;

		StartCoroutine (unit.animationController.CoChangeEnemyAnimation (AnimationController.EnemyAnimation.attack, 99));

		yield return new WaitForSeconds (0.4f);

		AudioController.Play ("flyingMove");

		yield return new WaitForSeconds (0.1f);

		Unit bombUnit = PoolManager.Pools ["Pool"].Spawn ("Unit").GetComponent<Unit>();

		bombUnit.transform.parent = gc.unitAnchor;
		// The bomb starts 100 units above its resting height. The three later tweens move it down
		// 100, up 20 and down 20, which lands it exactly on the tile.
		bombUnit.transform.localPosition = new Vector3 (gc.gridXPos [tileToThrowAt.x] , gc.gridYPos [tileToThrowAt.y] + gc.unitTileOffset + 100, 0);

		bombUnit.sprite.SetSprite ("bomb0");
		bombUnit.sprite.color = new Color (1f,1f,1f,1f);
		bombUnit.sprite.scale = new Vector3 (1f, 1f, 1f);

		// The burn particle is parented to the bomb at its origin, so it follows the bomb's fall.
		bombUnit.bombBurnParticle = PoolManager.Pools ["Pool"].Spawn ("bombBurnParticle").GetComponent<ParticleSystem>();
		bombUnit.bombBurnParticle.transform.parent = bombUnit.transform;
		bombUnit.bombBurnParticle.transform.localPosition = Vector3.zero;


		// Drawn on top of everything while falling; once landed it drops to two above its tile's
		// sprite.
		bombUnit.sprite.SortingOrder = gc.layerManager.GetNextHighestSortingLayer () + 25;


		// The tile is claimed before the fall animation, so the cell is occupied for the whole
		// throw.
		gc.grid [tileToThrowAt.x, tileToThrowAt.y].unit = bombUnit;
		bombUnit.ID = gc.GetID ();
		bombUnit.x = tileToThrowAt.x;
		bombUnit.y = tileToThrowAt.y;
		bombUnit.canBeStunned = false;
		bombUnit.isObstacle = false;
		bombUnit.name = "Bomb / " + bombUnit.ID;

		if (gc.grid [bombUnit.x, bombUnit.y].hasRune)
			StartCoroutine (gc.grid [bombUnit.x, bombUnit.y].GetComponent<RuneTile> ().CoSwitch ());

		// Gives the bomb the movement, stun, push and hook components; only MoveUnit and HookUnit
		// get their unit reference set here.
		bombUnit.moveUnit = bombUnit.gameObject.AddComponent<MoveUnit> ();
		bombUnit.moveUnit.unit = bombUnit;
		bombUnit.stunUnit = bombUnit.gameObject.AddComponent<StunUnit> ();
		bombUnit.pushUnit = bombUnit.gameObject.AddComponent<PushUnit> ();
		bombUnit.hookUnit = bombUnit.gameObject.AddComponent<HookUnit> ();
		bombUnit.hookUnit.unit = bombUnit;
		bombUnit.unitType = Unit.UnitType.bomb;

		// The Bomb component links back to the thrower, and the thrower keeps bombThrown pointing
		// at this bomb.
		Bomb bomb = bombUnit.gameObject.AddComponent<Bomb> ();
		bomb.thrownByUnit = this.unit;
		unit.bombThrown = bombUnit;
		bomb.unit = bombUnit;
		bomb.bombTimer = 2;
		gc.bombsAdded.Add (bombUnit);



		yield return new WaitForSeconds (0.1f);

		// Each tween reads the current local position, so every wait runs 0.01 s past its tween's
		// length to let the next tween start from the finished spot.
		bombUnit.transform.DOLocalMove (new Vector3 (bombUnit.transform.localPosition.x, bombUnit.transform.localPosition.y - 100, 0), 0.2f).SetEase (Ease.InSine);

		yield return new WaitForSeconds (0.21f);

		gc.Shake (8, 0.2f);

		AudioController.Play ("bombDrop");

		bombUnit.transform.DOLocalMove (new Vector3 (bombUnit.transform.localPosition.x, bombUnit.transform.localPosition.y + 20, 0), 0.1f).SetEase (Ease.OutSine);

		yield return new WaitForSeconds (0.11f);

		bombUnit.transform.DOLocalMove (new Vector3 (bombUnit.transform.localPosition.x, bombUnit.transform.localPosition.y - 20, 0), 0.1f).SetEase (Ease.InSine);

		gc.Shake (5, 0.1f);


		yield return new WaitForSeconds (0.2f);

		bombUnit.sprite.SortingOrder = gc.grid [tileToThrowAt.x, tileToThrowAt.y].sprite.SortingOrder + 2;

		// Frees the thrower only after the landing bounce and the sorting change.
		unit.isBusy = false;

		StartCoroutine (unit.animationController.CoChangeEnemyAnimation (AnimationController.EnemyAnimation.idle, Random.Range (0,50)));


	}

}
