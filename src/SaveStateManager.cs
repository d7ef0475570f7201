using UnityEngine;
using Newtonsoft.Json;
using CodeStage.AntiCheat.ObscuredTypes;

// Saves the running floor as JSON (GameState) in the "gameState" pref, "empty" meaning no saved run.
// Lives on the splash scene's object and stays for the whole session.
public class SaveStateManager : MonoBehaviour {

	public static SaveStateManager Instance;

	public string saveJson = "empty";

	void Awake () {
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	// Everything GameStateCreator reads back, tile by tile in rows (y outer, x inner).
	public void SaveGameState () {
		GameController GC = GameController.Instance;
		GameState gameState = new GameState();

		gameState.gameData.playerHealth = GC.playerHealth;
		gameState.gameData.depth = GC.depth;
		gameState.gameData.maxDepth = GC.maxDepth;
		gameState.gameData.chainedKills = GC.chainedKills;
		gameState.gameData.killChain = GC.killChain;
		gameState.gameData.maxChainedKill = GC.maxChainedKill;
		gameState.gameData.canLeapStun = GC.canLeapStun;
		gameState.gameData.ID = GC.ID;
		gameState.gameData.hasRetried = GC.hasRetried;
		gameState.gameData.retryJson = GC.retryJson;
		if (GC.odyseeData != null) {
			gameState.gameData.odyseeDay = GC.odyseeData.day;
			gameState.gameData.odyseeHealth = GC.odyseeData.health;
			gameState.gameData.odyseeGoal = GC.odyseeData.goal;
		}

		gameState.playerData.hasShield = GC.player.hasShield;

		for (int y = 0; y < GC.gridHeight; y++) {
			for (int x = 0; x < GC.gridWidth; x++) {
				Tile tile = GC.grid[x, y];
				TileData tileData = new TileData();
				tileData.ID = tile.ID;
				tileData.x = tile.x;
				tileData.y = tile.y;
				tileData.tileType = (int)tile.type;
				tileData.isHookWall = tile.isHookWall;
				tileData.isSpikeWall = tile.isSpikeWall;
				if (tile.isSpikeWall) {
					SpikeWall spikeWall = tile.GetComponent<SpikeWall>();
					tileData.hasSpikesTop = spikeWall.hasSpikesTop;
					tileData.hasSpikesBottom = spikeWall.hasSpikesBottom;
					tileData.hasSpikesLeft = spikeWall.hasSpikesLeft;
					tileData.hasSpikesRight = spikeWall.hasSpikesRight;
				}
				tileData.hasRune = tile.hasRune;
				tileData.runeDir = (int)tile.runeDir;
				tileData.isExit = tile.isExit;
				// Lava made from a crack is rebuilt as lava; cracking it again would crack it anew.
				tileData.isCracked = tile.isCracked && tile.type != Tile.Type.lava;

				Unit unit = tile.unit;
				if (unit != null && !unit.isDead) {
					tileData.hasUnit = true;
					tileData.unitType = (int)unit.unitType;
					tileData.unitID = unit.ID;
					if (unit.unitType == Unit.UnitType.bomb) {
						Bomb bomb = unit.GetComponent<Bomb>();
						tileData.bombUnitTimer = bomb.bombTimer;
						// The restore links a bomb to the unit on these coordinates; a bomb whose
						// thrower is gone points at itself.
						Unit thrower = bomb.thrownByUnit;
						if (thrower != null && !thrower.isDead && GC.grid[thrower.x, thrower.y].unit == thrower) {
							tileData.bombThrownByX = thrower.x;
							tileData.bombThrownByY = thrower.y;
						} else {
							tileData.bombThrownByX = x;
							tileData.bombThrownByY = y;
						}
					}
				}
				gameState.tiles.Add(tileData);
			}
		}

		saveJson = JsonConvert.SerializeObject(gameState);
		ObscuredPrefs.SetString("gameState", saveJson);
		ObscuredPrefs.Save();
	}

	// "empty" loads the saved run from the pref; anything else is a retry snapshot.
	public GameState LoadGameState (string retryJson) {
		string json = retryJson;
		if (json == "empty") {
			json = ObscuredPrefs.GetString("gameState");
		}
		return JsonConvert.DeserializeObject<GameState>(json);
	}

	public void DeleteGameState () {
		saveJson = "empty";
		ObscuredPrefs.SetString("gameState", "empty");
		ObscuredPrefs.Save();
	}
}
