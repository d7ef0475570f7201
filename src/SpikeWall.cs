using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

// A wall with spikes on some of its sides. A unit driven into a spiked side dies (MoveUnit, PushUnit);
// the other sides act as a plain wall.
public class SpikeWall : MonoBehaviour {

	public Tile tile;
	public bool hasSpikesTop;
	public bool hasSpikesBottom;
	public bool hasSpikesLeft;
	public bool hasSpikesRight;
	public bool setupDone;

	void OnDespawned () {
		Destroy(gameObject.GetComponent<SpikeWall>());
	}

	// Draws one to four sides at random (seeded in daily and odysee). The neighbours do not exist
	// yet; UpdateSpikePositions trims the sides once the whole grid is built.
	public void Setup () {
		GameController GC = GameController.Instance;
		tile.isSpikeWall = true;
		int sides = Random.Range(1, 16);
		if (ObscuredPrefs.GetString("gameMode") == "daily" || ObscuredPrefs.GetString("gameMode") == "odysee") {
			sides = GC.seededRand.Next(1, 16);
		}
		hasSpikesTop = (sides & 1) != 0;
		hasSpikesBottom = (sides & 2) != 0;
		hasSpikesLeft = (sides & 4) != 0;
		hasSpikesRight = (sides & 8) != 0;
		ShowSpikes();
		setupDone = true;
	}

	// Spikes only face open tiles (floor or lava): sides against a wall or the board's edge lose
	// them. If that leaves none, the first open side (bottom, top, left, right) gets them.
	public void UpdateSpikePositions () {
		hasSpikesTop = hasSpikesTop && IsOpen(tile.x, tile.y - 1);
		hasSpikesBottom = hasSpikesBottom && IsOpen(tile.x, tile.y + 1);
		hasSpikesLeft = hasSpikesLeft && IsOpen(tile.x - 1, tile.y);
		hasSpikesRight = hasSpikesRight && IsOpen(tile.x + 1, tile.y);
		if (!hasSpikesTop && !hasSpikesBottom && !hasSpikesLeft && !hasSpikesRight) {
			if (IsOpen(tile.x, tile.y + 1)) {
				hasSpikesBottom = true;
			} else if (IsOpen(tile.x, tile.y - 1)) {
				hasSpikesTop = true;
			} else if (IsOpen(tile.x - 1, tile.y)) {
				hasSpikesLeft = true;
			} else if (IsOpen(tile.x + 1, tile.y)) {
				hasSpikesRight = true;
			}
		}
		ShowSpikes();
	}

	// The tutorial's spike wall is spiked on every open side.
	public void UpdateSpikeForTutorial () {
		hasSpikesTop = IsOpen(tile.x, tile.y - 1);
		hasSpikesBottom = IsOpen(tile.x, tile.y + 1);
		hasSpikesLeft = IsOpen(tile.x - 1, tile.y);
		hasSpikesRight = IsOpen(tile.x + 1, tile.y);
		ShowSpikes();
	}

	bool IsOpen (int x, int y) {
		GameController GC = GameController.Instance;
		return x >= 0 && y >= 0 && x < GC.gridWidth && y < GC.gridHeight && GC.grid[x, y].type != Tile.Type.wall;
	}

	// Bottom spikes hang lower under the taller hook wall sprite.
	void ShowSpikes () {
		tile.spikeSpriteTop.gameObject.SetActive(hasSpikesTop);
		tile.spikeSpriteBottom.gameObject.SetActive(hasSpikesBottom);
		tile.spikeSpriteLeft.gameObject.SetActive(hasSpikesLeft);
		tile.spikeSpriteRight.gameObject.SetActive(hasSpikesRight);
		tile.spikeSpriteBottom.transform.localPosition = new Vector3(0, tile.isHookWall ? -33 : -9, 0);
	}
}
