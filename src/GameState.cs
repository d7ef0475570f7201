/*
 * Plain data holders with only auto-properties and no logic. GameState gathers run-wide GameData,
 * PlayerData and a list of TileData, each describing one x,y cell: its walls, spikes, rune, exit,
 * crack and any unit standing there.
 */
using System.Collections.Generic;

public class GameState {
    /// <summary>
    /// Creates all three parts, so a new state never has null members and its tile list starts
    /// empty.
    /// </summary>
    public GameState() {
        gameData = new GameData();
        playerData = new PlayerData();
        tiles = new List<TileData>();
    }

    public GameData gameData { get; set; }
    public PlayerData playerData { get; set; }
    public List<TileData> tiles { get; set; }
}

public class GameData {
    public GameData() {

    }

    public int playerHealth { get; set; }
    public int depth { get; set; }
    public int maxDepth { get; set; }
    public int chainedKills { get; set; }
    public int killChain { get; set; }
    public int maxChainedKill { get; set; }
    public bool canLeapStun { get; set; }
    public int ID { get; set; }
    public bool hasRetried { get; set; }
    public string retryJson { get; set; }

    public int odyseeDay { get; set; }
    public int odyseeHealth { get; set; }
    public int odyseeGoal { get; set; }

}

public class TileData {
    public TileData() {

    }

	public int ID{ get; set;}
	public int x { get; set; }
	public int y { get; set; }
	public int tileType { get; set; }
	public bool isSpikeWall { get; set; }
	public bool isHookWall { get; set; }
	public bool hasSpikesLeft { get; set; }
	public bool hasSpikesRight { get; set; }
	public bool hasSpikesBottom { get; set; }
	public bool hasSpikesTop { get; set; }
	public bool hasRune { get; set; }
	public int runeDir { get; set; }
	public bool isExit { get; set; }
	public bool isCracked { get; set; }

	public bool hasUnit { get; set; }
	public int unitType { get; set; }
	public int unitID { get; set; }
	public int bombUnitTimer { get; set; }
	/// <summary>
	/// The thrower's position is kept as two plain ints, like x and y, rather than as a reference
	/// to another tile or unit.
	/// </summary>
	public int bombThrownByX { get; set; }
	public int bombThrownByY { get; set; }
}

public class PlayerData {
	public PlayerData() {
	}

    public bool hasShield { get; set; }
}
