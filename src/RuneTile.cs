using System.Collections;
using UnityEngine;
using PathologicalGames;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;

// A floor rune: a grounded unit moving over it is sent on in tile.runeDir (MoveUnit), and whatever
// ends on it turns it a quarter clockwise. runeSprite shows the direction ("runeUp" ...).
public class RuneTile : MonoBehaviour {

	public Tile tile;
	public bool setupDone;

	void OnDespawned () {
		tile.runeSprite.gameObject.SetActive(false);
		Destroy(gameObject.GetComponent<RuneTile>());
	}

	// Starts in a random direction (seeded in daily and odysee, so a day's floors stay the same);
	// animate pops the rune in.
	public void Setup (bool animate) {
		GameController GC = GameController.Instance;
		tile.hasRune = true;
		int dir = Random.Range(0, 4);
		if (ObscuredPrefs.GetString("gameMode") == "daily" || ObscuredPrefs.GetString("gameMode") == "odysee") {
			dir = GC.seededRand.Next(0, 4);
		}
		SetRuneDirection((Tile.RuneDir)dir);
		tile.runeSprite.gameObject.SetActive(true);
		if (animate) {
			tile.runeSprite.transform.localScale = Vector3.zero;
			tile.runeSprite.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
		}
		setupDone = true;
	}

	public void SetRuneDirection (Tile.RuneDir dir) {
		tile.runeDir = dir;
		switch (dir) {
		case Tile.RuneDir.up:
			tile.runeSprite.SetSprite("runeUp");
			break;
		case Tile.RuneDir.down:
			tile.runeSprite.SetSprite("runeDown");
			break;
		case Tile.RuneDir.left:
			tile.runeSprite.SetSprite("runeLeft");
			break;
		case Tile.RuneDir.right:
			tile.runeSprite.SetSprite("runeRight");
			break;
		}
	}

	// Waits past MoveUnit's 0.2 s redirect, so a unit is sent the way the rune showed when it
	// stepped on, then turns the rune.
	public IEnumerator CoSwitch () {
		yield return new WaitForSeconds(0.25f);
		if (!tile.hasRune) {
			yield break;
		}
		switch (tile.runeDir) {
		case Tile.RuneDir.up:
			SetRuneDirection(Tile.RuneDir.right);
			break;
		case Tile.RuneDir.right:
			SetRuneDirection(Tile.RuneDir.down);
			break;
		case Tile.RuneDir.down:
			SetRuneDirection(Tile.RuneDir.left);
			break;
		case Tile.RuneDir.left:
			SetRuneDirection(Tile.RuneDir.up);
			break;
		}
		GameController GC = GameController.Instance;
		SortingLayerExposed runeParticle = PoolManager.Pools["Pool"].Spawn("runeParticle").GetComponent<SortingLayerExposed>();
		runeParticle.transform.parent = GC.tileAnchor.transform;
		runeParticle.transform.localPosition = transform.localPosition;
		runeParticle.order = GC.layerManager.GetNextHighestSortingLayer() + 25;
		runeParticle.UpdateOrder(0);
	}
}
