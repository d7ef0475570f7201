/*
 * Rebuilds a saved level in the scene and hands control to the turn loop. It loads a GameState and
 * copies the run data onto GameController. It then walks the saved tile list four times in the
 * same row-major order: tiles first, then cracks and exits after the level visuals refresh, then
 * every unit except bombs, then bombs. Bombs come last because each one looks up its thrower by
 * grid coordinates, so that unit must already be placed. It finishes by starting GC.CoNextTurn.
 */
using UnityEngine;
using PathologicalGames;
using Newtonsoft.Json;

/// <summary>
/// Expects a GameController on the same GameObject. Awake caches it so CreateGameState can fill it.
/// </summary>
public class GameStateCreator : MonoBehaviour {
	public GameController GC;

	// Use this for initialization
	void Awake () {
		GC = GetComponent<GameController> ();
	}
	
	/// <summary>
	/// The default "empty" is passed to LoadGameState and compared again at the end of this method.
	/// Any other value also forces GC.hasRetried to true.
	/// </summary>
	public void CreateGameState (string retryJson = "empty") {
		GameState gameState = SaveStateManager.Instance.LoadGameState(retryJson);

		GC.playerHealth = gameState.gameData.playerHealth;
		GC.depth = gameState.gameData.depth;
		GC.maxDepth = gameState.gameData.maxDepth;
		GC.chainedKills = gameState.gameData.chainedKills;
		GC.killChain = gameState.gameData.killChain;
		GC.maxChainedKill = gameState.gameData.maxChainedKill;
		GC.canLeapStun = gameState.gameData.canLeapStun;
		GC.ID = gameState.gameData.ID;
		// The value restored here can be overwritten to true by the retryJson check at the end of
		// this method.
		GC.hasRetried = gameState.gameData.hasRetried;
		GC.retryJson = gameState.gameData.retryJson;

		// Replaces any previous OdyseeData with a new object built only from the three saved
		// fields.
		GC.odyseeData = new OdyseeData();
		GC.odyseeData.day = gameState.gameData.odyseeDay;
		GC.odyseeData.goal = gameState.gameData.odyseeGoal;
		GC.odyseeData.health = gameState.gameData.odyseeHealth;

		// Reseeds on every call from the stored odyseeLevel int, so equal levels give the same
		// random sequence.
		GC.seededRand = new System.Random (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("odyseeLevel"));

		GC.uiController.UpdateButtonUI ();
		GC.uiController.UpdateUI ();

		// Index into gameState.tiles that follows the loops, so cell (x, y) reads tiles[y *
		// gridWidth + x]. For example, with gridWidth 7, cell (2, 1) reads index 9. The list must
		// hold at least gridWidth * gridHeight entries in this order.
		int i = 0;
		int floorLayer = 5;

		for (int y = 0; y < GC.gridHeight; y++) {
			for (int x = 0; x < GC.gridWidth; x++) {
				Tile tile = PoolManager.Pools["Pool"].Spawn("Tile").GetComponent<Tile>();
				tile.transform.parent = GC.tileAnchor;
				// Grid placement uses the loop x and y, and tiles sit 44 units above their grid
				// row position.
				tile.transform.localPosition = new Vector3(GC.gridXPos[x], GC.gridYPos[y] + 44 ,0);
				GC.grid[x,y] = tile;
				tile.ID = gameState.tiles[i].ID;
				// tile.x and tile.y come from the save, not from the loop indices, so the saved
				// coordinates must match the list order.
				tile.x = gameState.tiles[i].x;
				tile.y = gameState.tiles[i].y;

				// The stored int is cast to the enum. A value outside the three cases leaves type,
				// sprite and name unset by this code.
				switch ((Tile.Type)gameState.tiles[i].tileType) {
				case Tile.Type.floor:
					tile.type = Tile.Type.floor;
					// UnityEngine.Random.Range with ints excludes the top, so this picks
					// tileFloor0 to tileFloor4. On the deepest level the next check overrides it.
					tile.sprite.SetSprite("tileFloor" + Random.Range (0, 5));

					if(GC.depth == GC.maxDepth){
						tile.sprite.SetSprite("tileFloor_Gold");
					}

					// All floors share one sorting layer. Walls below are stacked by row instead.
					tile.MoveTileToLayer(floorLayer);
					tile.name = "Floor " + x + "/" + y;

					if(gameState.tiles[i].hasRune){
						RuneTile runeTile = tile.gameObject.AddComponent<RuneTile>();
						runeTile.tile = tile;
						runeTile.Setup (false);
						// The rune direction is a stored int cast to Tile.RuneDir.
						runeTile.SetRuneDirection ((Tile.RuneDir)gameState.tiles[i].runeDir);
						tile.name = "Floor Rune " + x + "/" + y;
					}
					break;
				case Tile.Type.wall:
					tile.type = Tile.Type.wall;
					tile.sprite.SetSprite("tileWall");

					if(GC.depth == GC.maxDepth){
						tile.sprite.SetSprite("tileWall_Gold");
					}

					// Walls on later rows get higher layers, so they draw over walls on earlier
					// rows. For example, y = 3 gives layer 8.
					tile.MoveTileToLayer(floorLayer + y);
					tile.name = "Wall " + x + "/" + y;

					if(gameState.tiles[i].isHookWall){
						tile.isHookWall = true;
						// The sprite is chosen by successive overrides: plain wall, then the
						// gold-level wall, then the hook wall, then the hook wall on the gold
						// level.
						tile.sprite.SetSprite("tileWallGold");

						if(GC.depth == GC.maxDepth){
							tile.sprite.SetSprite("tileWallGold_Gold");
						}

						tile.name = "Hook Wall " + x + "/" + y;
					}

					if(gameState.tiles[i].isSpikeWall){
						tile.isSpikeWall = true;

						SpikeWall spikeWall = tile.gameObject.AddComponent<SpikeWall>();
						spikeWall.tile = tile;
						spikeWall.hasSpikesTop = gameState.tiles[i].hasSpikesTop;
						spikeWall.hasSpikesBottom = gameState.tiles[i].hasSpikesBottom;
						spikeWall.hasSpikesLeft = gameState.tiles[i].hasSpikesLeft;
						spikeWall.hasSpikesRight = gameState.tiles[i].hasSpikesRight;

						if(spikeWall.hasSpikesTop){
							spikeWall.tile.spikeSpriteTop.gameObject.SetActive(true);
						}
						else{ spikeWall.tile.spikeSpriteTop.gameObject.SetActive(false); }

						if(spikeWall.hasSpikesBottom){
							spikeWall.tile.spikeSpriteBottom.gameObject.SetActive(true);
						}
						else{ spikeWall.tile.spikeSpriteBottom.gameObject.SetActive(false); }

						if(spikeWall.hasSpikesLeft){
							spikeWall.tile.spikeSpriteLeft.gameObject.SetActive(true);
						}
						else{ spikeWall.tile.spikeSpriteLeft.gameObject.SetActive(false); }

						if(spikeWall.hasSpikesRight){
							spikeWall.tile.spikeSpriteRight.gameObject.SetActive(true);
						}
						else{ spikeWall.tile.spikeSpriteRight.gameObject.SetActive(false); }

						tile.name = "Spike Wall " + x + "/" + y;
						// Set only after the flags and sprites are in place.
						spikeWall.setupDone = true;

						if(tile.isHookWall && spikeWall.hasSpikesBottom){
							// A hook wall with bottom spikes moves the bottom spike sprite to
							// local y = -33.
							tile.spikeSpriteBottom.transform.localPosition = new Vector3(0, -33, 0);
						}
					}
					break;
				case Tile.Type.lava:
					tile.type = Tile.Type.lava;
					tile.sprite.SetSprite("tileLava");

					// The lava sprite itself is fully transparent. What shows comes from the
					// particle system and the clip attached below.
					tile.sprite.color = new Color(1,1,1,0);

					tile.transform.localPosition = new Vector3 (tile.transform.localPosition.x, tile.transform.localPosition.y - 35, 0);
					// The tile is lowered by 35 units, and the selection sprite is lifted 39 units
					// inside it to make up for that.
					tile.selectionSprite.transform.localPosition = new Vector3(0, 39, 0);

					tile.name = "Lava " + x + "/" + y;

					tile.lavaParticle = PoolManager.Pools["Pool"].Spawn("lavaParticle").GetComponent<ParticleSystem>();
					tile.lavaParticle.transform.parent = tile.transform;
					tile.lavaParticle.transform.localPosition = Vector3.zero;

					tile.swf = PoolManager.Pools["Pool"].Spawn("lava").GetComponent<GAF.Core.GAFMovieClip>();
					tile.swf.transform.parent = tile.transform;
					tile.swf.transform.localPosition = Vector3.zero;
					break;
				}

				// Increments for every cell, including unhandled tile types, so the index stays in
				// step with the grid.
				i++;
			}
		}

		// Runs once every tile exists and before cracks and exits are applied.
		GC.levelController.UpdateVisuals ();

		i = 0;

		for (int y = 0; y < GC.gridHeight; y++) {
			for (int x = 0; x < GC.gridWidth; x++) {
				if(gameState.tiles[i].isCracked){
					// Cracking happens only after every tile is placed and the visuals are
					// refreshed.
					GC.grid[x,y].Crack ();
				}

				if(gameState.tiles[i].isExit){
					GC.grid[x,y].isExit = true;
					// Exits always start locked.
					GC.grid[x,y].isExitLocked = true;
					GC.grid[x,y].name = "Exit " + GC.grid[x,y].x + "/" + GC.grid[x,y].y;

					if(GC.depth == GC.maxDepth){
						// On the deepest level a chest is drawn over the exit. It sits 90 units
						// above the row, one sorting step above the tile, and its particle sits
						// one step above the chest.
						tk2dSprite chestSprite = PoolManager.Pools["Pool"].Spawn("chest").GetComponent<tk2dSprite> ();
						chestSprite.transform.parent = GC.unitAnchor;
						chestSprite.transform.localPosition = new Vector3(GC.gridXPos[x], GC.gridYPos[y] + 90 ,0);
						chestSprite.SortingOrder = GC.grid[x,y].sprite.SortingOrder + 1;
						chestSprite.transform.Find("chestParticle").GetComponent<SortingLayerExposed>().UpdateOrder(chestSprite.SortingOrder + 1);
						
						// The stored gameMode picks the chest sprite. Any other string leaves the
						// sprite the chest was spawned with.
						switch(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode")){
						case "normal":
							chestSprite.SetSprite ("tileExitFleece");
							break;
						case "expert":
							chestSprite.SetSprite ("tileExitApple");
							break;
						case "daily":
							chestSprite.SetSprite ("tileExitShield");
							break;
						}

						// This is stored through GameController.Instance, not GC.
						GameController.Instance.chest = chestSprite.gameObject;
					}
					else{
						GC.grid[x,y].sprite.SetSprite("tileExit");

						// Uses the shadowed exit sprite when the left neighbour is a wall or the
						// exit is in column 0. The x-1 >= 0 test keeps the lookup from reading
						// column -1.
						if(x-1 >= 0){
							if(GC.grid[x-1,y].type == Tile.Type.wall){
								GC.grid[x,y].sprite.SetSprite("tileExitShadow");
							}
						}
						else{ GC.grid[x,y].sprite.SetSprite("tileExitShadow"); }
					}

					// If several cells are marked as exits, the last one in row-major order
					// becomes the level's exit.
					GC.levelController.exit = GC.grid[x,y];
				}

				i++;
			}
		}

		i = 0;

		for (int y = 0; y < GC.gridHeight; y++) {
			for (int x = 0; x < GC.gridWidth; x++) {
				// Bomb entries are skipped in this pass and built in the next one.
				if(gameState.tiles[i].hasUnit){
					switch((Unit.UnitType)gameState.tiles[i].unitType){
					case Unit.UnitType.player:
						Unit player = PoolManager.Pools["Pool"].Spawn("Unit").GetComponent<Unit>();
						// The player gets the Player, MoveUnit, StunUnit, PushUnit, HookUnit and
						// AnimationController components. MoveUnit, HookUnit and Player receive a
						// back-reference to the Unit.
						Player p = player.gameObject.AddComponent<Player>();
						player.moveUnit = player.gameObject.AddComponent<MoveUnit>();
						player.moveUnit.unit = player;
						player.stunUnit = player.gameObject.AddComponent<StunUnit>();
						player.pushUnit = player.gameObject.AddComponent<PushUnit>();
						player.hookUnit = player.gameObject.AddComponent<HookUnit>();
						player.hookUnit.unit = player;
						player.unitType = Unit.UnitType.player;
						p.unit = player;
						p.unit.animationController = p.gameObject.AddComponent<AnimationController>();

						player.sprite.SetSprite ("player");
						player.sprite.scale = new Vector3(1, 1, 1);
						player.sprite.color = new Color32(255, 255, 255, 255);

						// The player's animated clip comes from the pool and is centred under the
						// unit at unit scale.
						player.SWF = PoolManager.Pools["Pool"].Spawn("player").GetComponent<GAF.Core.GAFMovieClip>();
						player.SWF.transform.parent = player.transform;
						player.SWF.transform.localPosition = Vector3.zero;
						player.SWF.transform.localScale = Vector3.one;

						p.transform.parent = GC.unitAnchor;
						// Units sit GC.unitTileOffset above the row position that tiles use.
						p.transform.localPosition = new Vector3(GC.gridXPos[x], GC.gridYPos[y] + GC.unitTileOffset ,0);

						GC.grid[x,y].unit = player;
						// The position comes from the loop and the ID comes from the save.
						player.ID = gameState.tiles[i].unitID;
						player.x = x;
						player.y = y;
						player.name = "Player / " + player.ID;

						GC.player = player;

						player.hasShield = gameState.playerData.hasShield;

						// A player without a shield has the dash button turned on and the button
						// UI refreshed.
						if(!player.hasShield){
							GC.uiController.ToggleDashButton(true);
							GC.uiController.UpdateButtonUI ();
							GC.uiController.ToggleActiveButton ();
						}

						// The coroutine runs on this component, not on the unit.
						StartCoroutine (player.animationController.CoChangePlayerAnimation (AnimationController.PlayerAnimation.idle, 99));

						Renderer[] playerRenderers = player.SWF.GetComponentsInChildren<Renderer> ();
						foreach (Renderer renderer in playerRenderers) {
							// Every renderer in the clip draws two sorting steps above the
							// player's tile.
							renderer.sortingOrder = GC.grid [player.x, player.y].sprite.SortingOrder + 2;
						}

						GAF.Core.GAFMovieClip[] playerClips = player.SWF.GetComponentsInChildren<GAF.Core.GAFMovieClip>();
						foreach (GAF.Core.GAFMovieClip clip in playerClips)
						{
							// Resets tint and colour offset on every nested clip to plain white
							// with no offset.
							clip.setColorAndOffset(new Color (1,1,1,1), Vector4.zero);
						}
						
						GC.units.Add(player);
						break;
					case Unit.UnitType.shield:
						Unit shield = PoolManager.Pools["Pool"].Spawn("Unit").GetComponent<Unit>();
						shield.transform.parent = GC.unitAnchor;
						shield.sprite.SetSprite("shield");
						// Shields cannot be stunned and do not count as obstacles.
						shield.canBeStunned = false;
						shield.isObstacle = false;

						shield.moveUnit = shield.gameObject.AddComponent<MoveUnit>();
						shield.moveUnit.unit = shield;
						shield.stunUnit = shield.gameObject.AddComponent<StunUnit>();
						shield.pushUnit = shield.gameObject.AddComponent<PushUnit>();
						shield.hookUnit = shield.gameObject.AddComponent<HookUnit>();
						shield.hookUnit.unit = shield;

						shield.transform.localPosition = new Vector3(GC.gridXPos[x], GC.gridYPos[y] + GC.unitTileOffset ,0);
						shield.sprite.color = new Color(shield.sprite.color.r, shield.sprite.color.g, shield.sprite.color.b, 1);

						GC.grid[x,y].unit = shield;
						shield.ID = gameState.tiles[i].unitID;
						shield.x = x;
						shield.y = y;

						shield.unitType = Unit.UnitType.shield;
						shield.sprite.SetSprite ("shield");
						shield.isFlying = false;
						// Draws two sorting steps above its tile, like every unit here.
						shield.sprite.SortingOrder = GC.grid [x,y].sprite.SortingOrder + 2;
						shield.name = "shield / " + shield.ID;
				
						GC.units.Add(shield);
						break;
					case Unit.UnitType.bomb:
						// Bombs are built in the fourth pass.
						break;
					case Unit.UnitType.barell:
						Unit barell = PoolManager.Pools["Pool"].Spawn("Unit").GetComponent<Unit>();
						barell.transform.parent = GC.unitAnchor;
						barell.transform.localPosition = new Vector3(GC.gridXPos[x], GC.gridYPos[y] + GC.unitTileOffset, 0);
						barell.sprite.SetSprite("barell");
						barell.sprite.color = new Color (1, 1, 1, 1);
						barell.sprite.scale = new Vector3(1, 1, 1);

						barell.sprite.SortingOrder = GC.grid [x,y].sprite.SortingOrder + 2;

						GC.grid[x,y].unit = barell;
						barell.ID = gameState.tiles[i].unitID;
						barell.x = x;
						barell.y = y;
						// Barrels cannot be stunned but, unlike shields and bombs, they block as
						// obstacles.
						barell.canBeStunned = false;
						barell.isObstacle = true;
						barell.name = "Barell / " + barell.ID;

						barell.moveUnit = barell.gameObject.AddComponent<MoveUnit>();
						barell.moveUnit.unit = barell;
						barell.stunUnit = barell.gameObject.AddComponent<StunUnit>();
						barell.pushUnit = barell.gameObject.AddComponent<PushUnit>();
						barell.hookUnit = barell.gameObject.AddComponent<HookUnit>();
						barell.hookUnit.unit = barell;

						barell.unitType = Unit.UnitType.barell;

						GC.units.Add(barell);
						break;
					default:
						// Any unit type not handled above is treated as an enemy. An unlisted
						// enemy type gets no SWF, so enemy.SWF.transform below would dereference
						// null. The if(enemy.SWF) check further down would not help.
						Unit enemy = PoolManager.Pools["Pool"].Spawn("Unit").GetComponent<Unit>();

						// The saved type is applied before the switch below, and every case
						// assigns the same value again.
						enemy.unitType = (Unit.UnitType)gameState.tiles[i].unitType;

						enemy.moveUnit = enemy.gameObject.AddComponent<MoveUnit>();
						enemy.moveUnit.unit = enemy;
						enemy.stunUnit = enemy.gameObject.AddComponent<StunUnit>();
						enemy.pushUnit = enemy.gameObject.AddComponent<PushUnit>();
						enemy.hookUnit = enemy.gameObject.AddComponent<HookUnit>();
						enemy.hookUnit.unit = enemy;

						enemy.isEnemy = true;
						// Every enemy gets the AI component and canThink, whatever its type.
						enemy.gameObject.AddComponent<AI>();

						// The sprite name is the enum member's name.
						enemy.sprite.SetSprite (enemy.unitType.ToString());
						enemy.sprite.scale = new Vector3(1, 1, 1);
						enemy.sprite.color = new Color32(255, 255, 255, 255);
						enemy.transform.localScale = Vector3.one;

						// Each type adds its own behaviour component and spawns its own animation
						// clip. enemyWaller gets a clip but no behaviour component here, and
						// enemyMelee and enemyBlocker share StabBehavior.
						switch(enemy.unitType){
						case Unit.UnitType.enemyMelee:
							enemy.unitType = Unit.UnitType.enemyMelee;
							enemy.gameObject.AddComponent<StabBehavior>();

							enemy.SWF = PoolManager.Pools["Pool"].Spawn("meleeAnim").GetComponent<GAF.Core.GAFMovieClip>();
							break;
						case Unit.UnitType.enemyArcher:
							enemy.unitType = Unit.UnitType.enemyArcher;
							enemy.gameObject.AddComponent<ShootBehavior>();

							enemy.SWF = PoolManager.Pools["Pool"].Spawn("rangedAnim").GetComponent<GAF.Core.GAFMovieClip>();
							break;
						case Unit.UnitType.enemyBomb:
							enemy.unitType = Unit.UnitType.enemyBomb;
							// Bomb throwers start able to throw. The fourth pass clears this for
							// any thrower whose bomb is already on the board.
							enemy.canThrowBomb = true;
							enemy.gameObject.AddComponent<ThrowBombBehavior>();

							enemy.SWF = PoolManager.Pools["Pool"].Spawn("bombAnim").GetComponent<GAF.Core.GAFMovieClip>();
							break;
						case Unit.UnitType.enemyRam:
							enemy.unitType = Unit.UnitType.enemyRam;
							enemy.gameObject.AddComponent<RamBehavior>();

							enemy.SWF = PoolManager.Pools["Pool"].Spawn("pushAnim").GetComponent<GAF.Core.GAFMovieClip>();
							break;
						case Unit.UnitType.enemyFlying:
							enemy.unitType = Unit.UnitType.enemyFlying;
							enemy.isFlying = true;
							enemy.canFly = true;
							enemy.gameObject.AddComponent<TeleportBehavior>();

							enemy.SWF = PoolManager.Pools["Pool"].Spawn("flyingAnim").GetComponent<GAF.Core.GAFMovieClip>();
							break;
						case Unit.UnitType.enemyHook:
							enemy.unitType = Unit.UnitType.enemyHook;
							enemy.gameObject.AddComponent<HookBehavior>();

							enemy.SWF = PoolManager.Pools["Pool"].Spawn("hookAnim").GetComponent<GAF.Core.GAFMovieClip>();
							break;
						case Unit.UnitType.enemyBlocker:
							enemy.unitType = Unit.UnitType.enemyBlocker;
							enemy.canBlock = true;
							enemy.gameObject.AddComponent<StabBehavior>();

							enemy.SWF = PoolManager.Pools["Pool"].Spawn("blockerAnim").GetComponent<GAF.Core.GAFMovieClip>();
							break;
						case Unit.UnitType.enemyLeaper:
							enemy.unitType = Unit.UnitType.enemyLeaper;
							enemy.gameObject.AddComponent<PushBehavior>();

							enemy.SWF = PoolManager.Pools["Pool"].Spawn("leaperAnim").GetComponent<GAF.Core.GAFMovieClip>();
							break;
						case Unit.UnitType.enemyWaller:
							enemy.unitType = Unit.UnitType.enemyWaller;

							enemy.SWF = PoolManager.Pools["Pool"].Spawn("wallerAnim").GetComponent<GAF.Core.GAFMovieClip>();
							break;
						case Unit.UnitType.enemyObstructor:
							enemy.unitType = Unit.UnitType.enemyObstructor;
							enemy.gameObject.AddComponent<ObstructorBehavior>();

							enemy.SWF = PoolManager.Pools["Pool"].Spawn("obstructorAnim").GetComponent<GAF.Core.GAFMovieClip>();
							break;
						}

						enemy.SWF.transform.parent = enemy.transform;
						enemy.SWF.transform.localPosition = Vector3.zero;
						enemy.SWF.transform.localScale = Vector3.one;
						enemy.animationController = enemy.gameObject.AddComponent<AnimationController>();

						// The second argument is a random int from 0 to 19, chosen separately for
						// each enemy.
						StartCoroutine (enemy.animationController.CoChangeEnemyAnimation (AnimationController.EnemyAnimation.idle, Random.Range(0,20)));

						enemy.transform.parent = GC.unitAnchor;
						enemy.transform.localPosition = new Vector3(GC.gridXPos[x], GC.gridYPos[y] + GC.unitTileOffset ,0);

						GC.grid[x,y].unit = enemy;
						enemy.ID = gameState.tiles[i].unitID;
						enemy.x = x;
						enemy.y = y;
						enemy.canThink = true;
						enemy.sprite.SortingOrder = GC.grid [x,y].sprite.SortingOrder + 2;

						if(enemy.SWF){
							Renderer[] renderers = enemy.SWF.GetComponentsInChildren<Renderer> ();
							foreach (Renderer renderer in renderers) {
								renderer.sortingOrder = GC.grid [x,y].sprite.SortingOrder + 2;
							}
						}

						// The name combines the enum member name with the saved ID.
						enemy.name = enemy.unitType + " / " + enemy.ID;

						GC.units.Add(enemy);
						break;
					}
				}

				i++;
			}
		}

		i = 0;

		// This pass runs after every other unit exists, so the thrower lookups below can succeed.
		for (int y = 0; y < GC.gridHeight; y++) {
			for (int x = 0; x < GC.gridWidth; x++) {
				if(gameState.tiles[i].hasUnit){
					switch((Unit.UnitType)gameState.tiles[i].unitType){
					case Unit.UnitType.bomb:
						Unit bomb = PoolManager.Pools["Pool"].Spawn("Unit").GetComponent<Unit>();
						bomb.transform.parent = GC.unitAnchor;
						bomb.transform.localPosition = new Vector3(GC.gridXPos[x], GC.gridYPos[y] + GC.unitTileOffset ,0);
						bomb.sprite.SetSprite("bomb0");
						bomb.sprite.color = new Color(1, 1, 1, 1);
						bomb.sprite.scale = new Vector3(1, 1, 1);
						
						// A burn particle is spawned and centred under the bomb.
						bomb.bombBurnParticle = PoolManager.Pools["Pool"].Spawn ("bombBurnParticle").GetComponent <ParticleSystem>();
						bomb.bombBurnParticle.transform.parent = bomb.transform;
						bomb.bombBurnParticle.transform.localPosition = Vector3.zero;
						
						GC.grid[x,y].unit = bomb;
						bomb.ID = gameState.tiles[i].unitID;
						bomb.x = x;
						bomb.y = y;
						bomb.canBeStunned = false;
						bomb.isObstacle = false;
						bomb.name = "Bomb / " + bomb.ID;
						
						bomb.sprite.SortingOrder = GC.grid [x,y].sprite.SortingOrder + 2;
						
						bomb.moveUnit = bomb.gameObject.AddComponent<MoveUnit>();
						bomb.moveUnit.unit = bomb;
						bomb.stunUnit = bomb.gameObject.AddComponent<StunUnit>();
						bomb.pushUnit = bomb.gameObject.AddComponent<PushUnit>();
						bomb.hookUnit = bomb.gameObject.AddComponent<HookUnit>();
						bomb.hookUnit.unit = bomb;
						
						bomb.unitType = Unit.UnitType.bomb;
						
						Bomb b = bomb.gameObject.AddComponent<Bomb>();
						// bombThrownByX and bombThrownByY must name a cell whose unit was placed
						// in the previous pass. The bomb records its thrower, the thrower records
						// the bomb in bombThrown, and the thrower loses canThrowBomb.
						b.thrownByUnit = GC.grid[gameState.tiles[i].bombThrownByX, gameState.tiles[i].bombThrownByY].unit;
						GC.grid[gameState.tiles[i].bombThrownByX, gameState.tiles[i].bombThrownByY].unit.bombThrown = bomb;
						b.thrownByUnit.canThrowBomb = false;
						b.unit = bomb;
						b.bombTimer = gameState.tiles[i].bombUnitTimer;
						
						// A saved timer of 1 shows bomb1. Any other value keeps bomb0.
						if(b.bombTimer == 1)
						{
							bomb.sprite.SetSprite ("bomb1");
						}
						
						// Restored bombs go into GC.bombsAdded, not GC.units.
						GC.bombsAdded.Add(bomb);
						break;
					}
				}
				
				i++;
			}
		}

		// Any retry JSON other than the default marks the run as retried, even if the save said
		// otherwise.
		if (retryJson != "empty") {
			GC.hasRetried = true;
		}

		// Started on GC so the turn loop runs on GameController, not on this component.
		GC.StartCoroutine (GC.CoNextTurn ());
	}
}
