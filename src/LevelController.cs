/*
 * Builds each dungeon level on a grid and then lands the player into it. CoSetup fills a 10×10
 * grid from four 5×5 layout parts, one per quadrant, and turns each cell code into a floor, wall,
 * lava, spike-wall or rune tile. It then calls UpdateVisuals, which sets checker tints, sorting
 * orders, wall-top, lava-top and floor-edge sprites, and finally asks the spawn controller to
 * place units. CoSpawnExit runs later: it picks the free floor tile farthest from the player as
 * the exit, drops the player in with a short animation, and starts either the first turn or the
 * tutorial. Daily and odysee modes draw layout choices from GC.seededRand so the same seed
 * rebuilds the same level, while other modes use UnityEngine.Random.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

public class LevelController : MonoBehaviour {
    public GameController GC;
    public LevelParts levelParts;
    public SpawnController spawnController;
    /// <summary>
    /// Scene sprites outside the grid; UpdateVisuals sets their sprite or tint to match the normal
    /// or max-depth look.
    /// </summary>
    public tk2dTiledSprite fakeWall;
    public tk2dTiledSprite fakeWallTop;
    public tk2dTiledSprite fakeWallLeft;
    public tk2dTiledSprite fakeWallRight;
    public tk2dTiledSprite fakeWallBottom;
    public ParticleSystem dust;

    /// <summary>
    /// Set by CoSpawnExit to the tile chosen as the exit.
    /// </summary>
    public Tile exit;

    /// <summary>
    /// Instantiated, not pooled, by CoSpawnExit in odysee mode only.
    /// </summary>
    public GameObject OdyseeMenuPrafab;

    /// <summary>
    /// Runs as a coroutine because spike-wall and rune setup complete over later frames, and each
    /// one is awaited before the next cell is built. Every quadrant needs a layout part: outside
    /// the tutorial the part list must hold at least four entries, because each quadrant removes
    /// the one it used.
    /// </summary>
    public IEnumerator CoSetup() {
        // Floors sit at this order and walls at this plus their row, so walls in higher-numbered
        // rows get higher orders.
        int baseSortOrder = 5;

        int startX = 0;
        int startY = 0;

        // Candidate part indexes. Drawing and removing from this list keeps the four quadrants
        // from reusing the same part.
        List<int> levelIndexes = new List<int>();

        for (int i = 0; i < levelParts.levelParts.Count; i++) {
            levelIndexes.Add(i);
        }

        // The quadrant index picks the offset: 0 top-left (0,0), 1 (5,0), 2 (0,5), 3 (5,5).
        for (int quadrant = 0; quadrant < 4; quadrant++) {
            switch (quadrant) {
                case 0:
                    startX = 0;
                    startY = 0;
                    break;
                case 1:
                    startX = 5;
                    startY = 0;
                    break;
                case 2:
                    startX = 0;
                    startY = 5;
                    break;
                case 3:
                    startX = 5;
                    startY = 5;
                    break;
            }

            // Position inside the 5×5 part. These are declared inside the quadrant loop, so they
            // restart at 0,0 for every quadrant.
            int levelX = 0;
            int levelY = 0;
            int[,] level = new int[1, 1];

            if (ObscuredPrefs.GetString("gameMode") != "tutorial") {
                // Random.Range with ints excludes the upper bound, so this is a valid index into
                // the remaining list.
                int randIndex = Random.Range(0, levelIndexes.Count);
                if (ObscuredPrefs.GetString("gameMode") == "daily" || ObscuredPrefs.GetString("gameMode") == "odysee") {
                    // Replaces the unseeded pick so a given seed gives the same four parts in the
                    // same quadrants. UnityEngine.Random is still advanced by the line above.
                    randIndex = GC.seededRand.Next(0, levelIndexes.Count);
                }
                level = levelParts.levelParts[levelIndexes[randIndex]];
                levelIndexes.RemoveAt(randIndex);
            }
            else {
                // The tutorial uses its fixed part for each quadrant and leaves levelIndexes
                // untouched.
                level = GC.tutorialController.levelParts[quadrant];
            }


            for (int y = startY; y < (startY + 5); y++) {
                for (int x = startX; x < (startX + 5); x++) {

                    Tile nextTile = PoolManager.Pools["Pool"].Spawn("Tile").GetComponent<Tile>();
                    nextTile.transform.parent = GC.tileAnchor;
                    // Pooled tiles may keep state from earlier use; every field that matters is
                    // set below or in UpdateVisuals.
                    nextTile.transform.localPosition = new Vector3(GC.gridXPos[x], GC.gridYPos[y] + 44f, 0);

                    // Stored by grid coordinate, not part coordinate: for quadrant 3 the part cell
                    // 0,0 lands at grid 5,5.
                    GC.grid[x, y] = nextTile;
                    nextTile.ID = GC.GetID();
                    nextTile.x = x;
                    nextTile.y = y;


                    // Parts are indexed row first, so levelY picks the row and levelX the column.
                    switch (level[levelY, levelX]) {
                        //Floor
                        case 0:
                            nextTile.type = Tile.Type.floor;
                            // Picks one of five floor variants, 0 to 4.
                            nextTile.sprite.SetSprite("tileFloor" + Random.Range(0, 5));
                            // At max depth the gold sprite replaces the variant just chosen.
                            if (GC.depth == GC.maxDepth) {
                                nextTile.sprite.SetSprite("tileFloor_Gold");
                            }

                            nextTile.MoveTileToLayer(baseSortOrder);
                            nextTile.name = "Floor " + x + "/" + y;

                            break;

                        //Wall
                        case 1:
                            nextTile.type = Tile.Type.wall;
                            nextTile.sprite.SetSprite("tileWall");
                            if (GC.depth == GC.maxDepth) {
                                nextTile.sprite.SetSprite("tileWall_Gold");
                            }

                            // Example: a wall in row 7 gets order 5 + 7 = 12, above walls in rows
                            // 0 to 6.
                            nextTile.MoveTileToLayer(baseSortOrder + y);

                            nextTile.name = "Wall " + x + "/" + y;

                            // This variable is in scope for the whole switch block. In tutorial
                            // mode it stays 0 here and the hook roll below is skipped, so tutorial
                            // plain walls are never hook walls.
                            int randSpawn = 0;
                            if (ObscuredPrefs.GetString("gameMode") != "tutorial") {
                                randSpawn = Random.Range(0, 101);
                                if (ObscuredPrefs.GetString("gameMode") == "daily" || ObscuredPrefs.GetString("gameMode") == "odysee") {
                                    randSpawn = GC.seededRand.Next(0, 101);
                                }
                                // The roll is 0 to 100 inclusive, so 50 of its 101 values make a
                                // hook wall.
                                if (randSpawn < 50) {
                                    nextTile.isHookWall = true;
                                    nextTile.sprite.SetSprite("tileWallGold");
                                    if (GC.depth == GC.maxDepth) {
                                        nextTile.sprite.SetSprite("tileWallGold_Gold");
                                    }
                                    nextTile.name = "Hook Wall " + x + "/" + y;
                                }
                            }
                            break;

                        //Lava
                        case 2:

                            nextTile.type = Tile.Type.lava;
                            nextTile.sprite.SetSprite("tileLava");

                            // The lava tile sprite is fully transparent; the pooled lava animation
                            // and particles spawned below provide the visible lava.
                            nextTile.sprite.color = new Color(1, 1, 1, 0);
                            // The tile is lowered by 35, and its selection sprite is raised by 39
                            // in local space, so the selection sits 4 above the tile's usual
                            // position.
                            nextTile.transform.localPosition = new Vector3(nextTile.transform.localPosition.x, nextTile.transform.localPosition.y - 35, 0);
                            nextTile.selectionSprite.transform.localPosition = new Vector3(0, 39, 0);

                            nextTile.name = "Lava " + x + "/" + y;

                            // Both effects are parented to the tile so they move with it;
                            // UpdateVisuals later sets their sorting orders.
                            nextTile.lavaParticle = PoolManager.Pools["Pool"].Spawn("lavaParticle").GetComponent<ParticleSystem>();
                            nextTile.lavaParticle.transform.parent = nextTile.transform;
                            nextTile.lavaParticle.transform.localPosition = Vector3.zero;

                            nextTile.swf = PoolManager.Pools["Pool"].Spawn("lava").GetComponent<GAF.Core.GAFMovieClip>();
                            nextTile.swf.transform.parent = nextTile.transform;
                            nextTile.swf.transform.localPosition = Vector3.zero;

                            break;

                        //Spikewall
                        case 3:
                            // A spike wall also counts as a wall type, so the wall-top and
                            // floor-wall passes in UpdateVisuals treat it like any other wall.
                            nextTile.type = Tile.Type.wall;
                            nextTile.sprite.SetSprite("tileWall");
                            if (GC.depth == GC.maxDepth) {
                                nextTile.sprite.SetSprite("tileWall_Gold");
                            }
                            nextTile.MoveTileToLayer(baseSortOrder + y);


                            SpikeWall spikeWall = nextTile.gameObject.AddComponent<SpikeWall>();
                            spikeWall.tile = nextTile;
                            spikeWall.Setup();
                            // Waits frame by frame until the SpikeWall component reports that its
                            // setup is done, before the tile is named or its spikes are
                            // positioned.
                            while (!spikeWall.setupDone) {
                                yield return null;
                            }

                            nextTile.name = "Spike Wall " + x + "/" + y;

                            // Default bottom-spike offset; a hook wall with bottom spikes moves it
                            // further down below.
                            nextTile.spikeSpriteBottom.transform.localPosition = new Vector3(0, -9, 0);

                            // Unlike plain walls this roll has no tutorial check, so outside daily
                            // and odysee it always uses Random.Range, including in the tutorial.
                            if (ObscuredPrefs.GetString("gameMode") == "daily" || ObscuredPrefs.GetString("gameMode") == "odysee") {
                                randSpawn = GC.seededRand.Next(0, 101);
                            }
                            else {
                                randSpawn = Random.Range(0, 101);
                            }
                            if (randSpawn < 50) {
                                nextTile.isHookWall = true;
                                nextTile.sprite.SetSprite("tileWallGold");
                                if (GC.depth == GC.maxDepth) {
                                    nextTile.sprite.SetSprite("tileWallGold_Gold");
                                }
                                nextTile.name = "Spike Wall Hook " + x + "/" + y;

                                // The -33 offset is applied only when the wall has bottom spikes.
                                if (spikeWall.hasSpikesBottom) {
                                    nextTile.spikeSpriteBottom.transform.localPosition = new Vector3(0, -33, 0);
                                }
                            }
                            break;

                        //Floor Rune
                        case 4:
                            nextTile.type = Tile.Type.floor;
                            nextTile.sprite.SetSprite("tileFloor" + Random.Range(0, 5));
                            if (GC.depth == GC.maxDepth) {
                                nextTile.sprite.SetSprite("tileFloor_Gold");
                            }

                            nextTile.MoveTileToLayer(baseSortOrder);


                            RuneTile runeTile = nextTile.gameObject.AddComponent<RuneTile>();
                            runeTile.tile = nextTile;
                            // false skips the pop-in animation, so the rune shows at full size;
                            // setup is awaited before the tile is named.
                            runeTile.Setup(false);

                            while (!runeTile.setupDone) {
                                yield return null;
                            }

                            nextTile.name = "Floor Rune " + x + "/" + y;

                            break;
                    }

                    // Advances the column within the part; the row counter advances after each
                    // grid row.
                    levelX++;
                }
                levelX = 0;
                levelY++;
            }
        }



        // These coordinates rely on the tutorial parts placing a rune at 6,7 and a spike wall at
        // 2,3; GetComponent would find nothing on other tiles.
        if (ObscuredPrefs.GetString("gameMode") == "tutorial") {
            GC.grid[6, 7].GetComponent<RuneTile>().SetRuneDirection(Tile.RuneDir.down);

            GC.grid[2, 3].GetComponent<SpikeWall>().UpdateSpikeForTutorial();
        }

        
        // The tiles must be styled and sorted before units are spawned onto them.
        UpdateVisuals();
        spawnController.Spawn();
    }

    

    /// <summary>
    /// Each pass below reads the whole grid, so every cell of the gridWidth × gridHeight area must
    /// already hold a tile. Each call spawns a new set of extra top walls.
    /// </summary>
    public void UpdateVisuals() {
        // The flag flips at the start of each row and after each tile. With the even width of 10,
        // row 0 starts false, so the tinted cells are those where i + j is odd, e.g. 1,0 and 0,1.
        bool doSwitch = true;

        //& Floor A & B
        for (int j = 0; j < GC.gridHeight; j++) {
            if (doSwitch) { doSwitch = false; }
            else { doSwitch = true; }
            for (int i = 0; i < GC.gridWidth; i++) {

                switch (GC.grid[i, j].type) {
                    //Floor
                    case Tile.Type.floor:
                        // Only floor cells on tinted squares get a color; floor cells on the other
                        // squares keep their current color.
                        if (doSwitch) {
                            GC.grid[i, j].sprite.color = new Color32(251, 247, 241, 255);
                            if (GC.depth == GC.maxDepth) {
                                GC.grid[i, j].sprite.color = new Color32(230, 230, 230, 255);
                            }
                        }
                        break;
                }

                if (doSwitch) { doSwitch = false; }
                else { doSwitch = true; }
            }
        }


        //Sorting Layers
        for (int j = 0; j < GC.gridHeight; j++) {
            // One base order per row. Each tile's offsets are added to it and then undone, so
            // tiles in a row do not raise each other.
            int currentOrder = GC.layerManager.GetNextHighestSortingLayer();

            for (int i = 0; i < GC.gridWidth; i++) {
                int initOrder = currentOrder;

                // Walls sit 3 above floors in the same row. Example: with base N a wall sprite is
                // N+3, its bottom and side spikes N+6, and its top spikes N+2.
                if (GC.grid[i, j].type == Tile.Type.wall) {
                    currentOrder += 3;
                }


                // These overlay and spike sprites are set on every tile, whatever its type, so
                // each tile must have all of them.
                GC.grid[i, j].sprite.SortingOrder = currentOrder;
                GC.grid[i, j].selectionSprite.SortingOrder = currentOrder + 1;
                GC.grid[i, j].previewSprite.SortingOrder = currentOrder + 1;
                GC.grid[i, j].runeSprite.SortingOrder = currentOrder + 1;

                //Spikewall Spikes
                GC.grid[i, j].spikeSpriteBottom.SortingOrder = currentOrder + 3;
                GC.grid[i, j].spikeSpriteTop.SortingOrder = currentOrder - 1;
                GC.grid[i, j].spikeSpriteLeft.SortingOrder = currentOrder + 3;
                GC.grid[i, j].spikeSpriteRight.SortingOrder = currentOrder + 3;

                
                
                // Lava tiles are the only ones that have a lavaParticle and swf from CoSetup; the
                // particles draw 3 above the lava animation.
                if (GC.grid[i, j].type == Tile.Type.lava) {
                    GC.grid[i, j].lavaParticle.GetComponent<SortingLayerExposed>().UpdateOrder(currentOrder + 3);

                    Renderer[] swfRenderers = GC.grid[i, j].swf.GetComponentsInChildren<Renderer>();
                    foreach (var child in swfRenderers) {
                        child.sortingOrder = currentOrder;
                    }
                }


                currentOrder = initOrder;
            }
        }

        //Update spikes
        for (int j = 0; j < GC.gridHeight; j++) {
            for (int i = 0; i < GC.gridWidth; i++) {
                // Repositions spikes only on tiles flagged as spike walls, once every order in the
                // grid is set.
                if (GC.grid[i, j].isSpikeWall) {
                    GC.grid[i, j].GetComponent<SpikeWall>().UpdateSpikePositions();
                }
            }
        }

        //Extra top walls
        for (int i = 0; i < GC.gridWidth; i++) {
            // Walls in row 0 get an extra cap tile that is not placed in the grid. It is drawn one
            // order below the wall and kept in GC.extraWalls.
            if (GC.grid[i, 0].type == Tile.Type.wall) {
                Tile extraWall = PoolManager.Pools["Pool"].Spawn("Tile").GetComponent<Tile>();
                extraWall.transform.parent = GC.tileAnchor;
                // Fixed local y of 111; the x matches the wall's column.
                extraWall.transform.localPosition = new Vector3(GC.gridXPos[i], 111, 0);

                extraWall.sprite.SortingOrder = GC.grid[i, 0].sprite.SortingOrder - 1;
                extraWall.sprite.SetSprite("tileWallTopEnd");
                if (GC.depth == GC.maxDepth) {
                    extraWall.sprite.SetSprite("tileWallTopEnd_Gold");
                }

                extraWall.name = "Extra Wall " + i + "/" + 0;

                GC.extraWalls.Add(extraWall);
            }
        }


        //Wall Tops
        for (int j = 0; j < GC.gridHeight; j++) {
            for (int i = 0; i < GC.gridWidth; i++) {
                if (GC.grid[i, j].type == Tile.Type.wall) {

                    // A wall in the last row always gets a top sprite. It then becomes a top end
                    // if the cell at j-1 is not a wall. Hook walls use the gold variants.
                    if ((j + 1) >= GC.gridHeight) {
                        GC.grid[i, j].sprite.SetSprite("tileWallTop");
                        if (GC.depth == GC.maxDepth) {
                            GC.grid[i, j].sprite.SetSprite("tileWallTop_Gold");
                        }

                        if (GC.grid[i, j].isHookWall) {
                            GC.grid[i, j].sprite.SetSprite("tileWallTopGold");
                            if (GC.depth == GC.maxDepth) {
                                GC.grid[i, j].sprite.SetSprite("tileWallTopGold_Gold");
                            }
                        }

                        if ((j - 1) >= 0) {
                            if (GC.grid[i, j - 1].type != Tile.Type.wall) {
                                GC.grid[i, j].sprite.SetSprite("tileWallTopEnd");
                                if (GC.depth == GC.maxDepth) {
                                    GC.grid[i, j].sprite.SetSprite("tileWallTopEnd_Gold");
                                }

                                if (GC.grid[i, j].isHookWall) {
                                    GC.grid[i, j].sprite.SetSprite("tileWallTopEndGold");
                                    if (GC.depth == GC.maxDepth) {
                                        GC.grid[i, j].sprite.SetSprite("tileWallTopEndGold_Gold");
                                    }
                                }
                            }
                        }

                    }
                    else {
                        // Other walls get a top sprite only if the cell at j+1 is also a wall.
                        // Example: a column of walls in rows 3 to 5 gives row 3 a top end, row 4 a
                        // top, and row 5 keeps its wall sprite.
                        if (GC.grid[i, j + 1].type == Tile.Type.wall) {
                            GC.grid[i, j].sprite.SetSprite("tileWallTop");
                            if (GC.depth == GC.maxDepth) {
                                GC.grid[i, j].sprite.SetSprite("tileWallTop_Gold");
                            }

                            if (GC.grid[i, j].isHookWall) {
                                GC.grid[i, j].sprite.SetSprite("tileWallTopGold");
                                if (GC.depth == GC.maxDepth) {
                                    GC.grid[i, j].sprite.SetSprite("tileWallTopGold_Gold");
                                }
                            }

                            if ((j - 1) >= 0) {
                                if (GC.grid[i, j - 1].type != Tile.Type.wall) {
                                    GC.grid[i, j].sprite.SetSprite("tileWallTopEnd");
                                    if (GC.depth == GC.maxDepth) {
                                        GC.grid[i, j].sprite.SetSprite("tileWallTopEnd_Gold");
                                    }

                                    if (GC.grid[i, j].isHookWall) {
                                        GC.grid[i, j].sprite.SetSprite("tileWallTopEndGold");
                                        if (GC.depth == GC.maxDepth) {
                                            GC.grid[i, j].sprite.SetSprite("tileWallTopEndGold_Gold");
                                        }
                                    }
                                }
                            }

                        }
                    }

                }
            }
        }

        // Lava Tops
        for (int j = 0; j < GC.gridHeight; j++) {
            for (int i = 0; i < GC.gridWidth; i++) {
                // Lava whose cell at j-1 is also lava switches to the top sprite.
                if (GC.grid[i, j].type == Tile.Type.lava) {
                    if ((j - 1) >= 0) {
                        if (GC.grid[i, j - 1].type == Tile.Type.lava) {
                            GC.grid[i, j].sprite.SetSprite("tileLavaTop");
                        }
                    }
                }

            }
        }

        //Floor walls
        for (int j = 0; j < GC.gridHeight; j++) {
            for (int i = 0; i < GC.gridWidth; i++) {
                // Floors in column 0, or with a wall at i-1, get an edged variant. This also
                // covers floor rune tiles, since they are floor type.
                if (GC.grid[i, j].type == Tile.Type.floor) {
                    if ((i - 1) >= 0) {
                        if (GC.grid[i - 1, j].type == Tile.Type.wall) {
                            GC.grid[i, j].sprite.SetSprite("tileFloorWall" + Random.Range(0, 5));
                            if (GC.depth == GC.maxDepth) {
                                GC.grid[i, j].sprite.SetSprite("tileFloorWall_Gold");
                            }
                        }
                    }
                    else {
                        GC.grid[i, j].sprite.SetSprite("tileFloorWall" + Random.Range(0, 5));
                        if (GC.depth == GC.maxDepth) {
                            GC.grid[i, j].sprite.SetSprite("tileFloorWall_Gold");
                        }
                    }
                }

            }
        }


        // Max depth tints the frame walls blue and the dust red; otherwise they go back to white
        // and sand colors.
        if (GC.depth == GC.maxDepth) {
            fakeWall.SetSprite("tileWall_Gold");
            fakeWallTop.color = new Color32(152, 187, 246, 255);
            fakeWallBottom.color = new Color32(152, 187, 246, 255);
            fakeWallLeft.color = new Color32(152, 187, 246, 255);
            fakeWallRight.color = new Color32(152, 187, 246, 255);
            dust.startColor = new Color32(227, 8, 31, 255);
        }
        else {
            fakeWall.SetSprite("tileWall");
            fakeWallTop.color = new Color32(255, 255, 255, 255);
            fakeWallBottom.color = new Color32(255, 255, 255, 255);
            fakeWallLeft.color = new Color32(255, 255, 255, 255);
            fakeWallRight.color = new Color32(255, 255, 255, 255);
            dust.startColor = new Color32(225, 178, 121, 255);
        }
    }

    /// <summary>
    /// Must run after the grid and player exist, since it measures distances from the player's grid
    /// tile and moves the player's transform.
    /// </summary>
    public IEnumerator CoSpawnExit() {
        float dist = 0;
        Tile tileToSpawn = null;
        for (int j = 0; j < GC.gridHeight; j++) {
            for (int i = 0; i < GC.gridWidth; i++) {
                // Candidates are floor tiles with no rune and no unit on them.
                if (GC.grid[i, j].type == Tile.Type.floor && !GC.grid[i, j].hasRune && GC.grid[i, j].unit == null) {

                    // Measured to the hero's tile: he still waits 3000 above it until the drop below.
                    float tileDist = Vector2.Distance(new Vector2(GC.grid[i, j].transform.localPosition.x, GC.grid[i, j].transform.localPosition.y), new Vector2(GC.grid[GC.player.x, GC.player.y].transform.localPosition.x, GC.grid[GC.player.x, GC.player.y].transform.localPosition.y));
                    // The comparison is strict, so among equally distant tiles the first one found
                    // in row-by-row order wins. The player's own tile, at distance 0, can never
                    // win.
                    if (tileDist > dist) {
                        dist = tileDist;
                        tileToSpawn = GC.grid[i, j];
                    }

                }
            }
        }
        // tileToSpawn stays null unless some candidate is a nonzero distance from the player.
        tileToSpawn.isExit = true;
        tileToSpawn.isExitLocked = true;
        tileToSpawn.name = "Exit " + tileToSpawn.x + "/" + tileToSpawn.y;

        // At max depth the exit tile keeps its floor sprite, and a chest is placed 90 above it on
        // the unit layer, with its particle drawn one order higher.
        if (GC.depth == GC.maxDepth) {
            tk2dSprite chest = PoolManager.Pools["Pool"].Spawn("chest").GetComponent<tk2dSprite>();
            chest.transform.parent = GC.unitAnchor;
            chest.transform.localPosition = new Vector3(GC.gridXPos[tileToSpawn.x], GC.gridYPos[tileToSpawn.y] + 90f, 0);
            chest.SortingOrder = tileToSpawn.sprite.SortingOrder + 1;

            chest.transform.Find("chestParticle").GetComponent<SortingLayerExposed>().UpdateOrder(chest.SortingOrder + 1);

            // Modes other than these three, such as odysee or tutorial, keep the chest prefab's
            // own sprite.
            switch (ObscuredPrefs.GetString("gameMode")) {
                case "normal":
                    chest.SetSprite("tileExitFleece");
                    break;
                case "expert":
                    chest.SetSprite("tileExitApple");
                    break;
                case "daily":
                    chest.SetSprite("tileExitShield");
                    break;
            }

            // Written through the GameController singleton rather than the GC field.
            GameController.Instance.chest = chest.gameObject;
        }
        else {

            tileToSpawn.sprite.SetSprite("tileExit");
            // Matches the floor-edge rule in UpdateVisuals: the shadowed exit is used in column 0
            // or when a wall is at i-1.
            if ((tileToSpawn.x - 1) >= 0) {
                if (GC.grid[tileToSpawn.x - 1, tileToSpawn.y].type == Tile.Type.wall) {
                    tileToSpawn.sprite.SetSprite("tileExitShadow");
                }
            }
            else {
                tileToSpawn.sprite.SetSprite("tileExitShadow");
            }
        }
        exit = tileToSpawn;

        // gameEnd is cleared here, once the exit is marked.
        GC.uiController.UpdateUI();
        GC.gameEnd = false;


        //Leap player to tile

        GAF.Core.GAFMovieClip[] playerClips = GC.player.SWF.GetComponentsInChildren<GAF.Core.GAFMovieClip>();
        // Resets every player clip to full white with zero offset before the drop.
        foreach (var child in playerClips) {
            child.setColorAndOffset(new Color(1, 1, 1, 1), Vector4.zero);
        }

        yield return new WaitForSeconds(0.5f);

        // Moves the player down 2900 at once, then the tween covers the last 100, for 3000 in
        // total.
        GC.player.transform.localPosition = new Vector3(GC.player.transform.localPosition.x, GC.player.transform.localPosition.y - 2900, GC.player.transform.localPosition.z);

        StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.leapDown, 99));
        AudioController.Play("jumpSwoosh");
        // The tween runs over 0.1 s while this coroutine continues, so the particle, shake and
        // impact sound start in the same frame as the drop.
        GC.player.transform.DOLocalMove(new Vector3(GC.player.transform.localPosition.x, GC.player.transform.localPosition.y - 100, GC.player.transform.localPosition.z), 0.1f).SetEase(Ease.Linear);

        SortingLayerExposed leapParticle = PoolManager.Pools["Pool"].Spawn("leapParticle").GetComponent<SortingLayerExposed>();
        leapParticle.transform.parent = GC.tileAnchor.transform;
        leapParticle.transform.localPosition = GC.grid[GC.player.x, GC.player.y].transform.localPosition;
        // Drawn 25 above the current highest layer, so the landing burst appears over the tiles.
        leapParticle.order = GC.layerManager.GetNextHighestSortingLayer() + 25;
        leapParticle.UpdateOrder(0);

        GC.Shake(10, 0.5f);

        AudioController.Play("jumpImpact");

        // Gives the landing 0.3 s before switching back to idle and handing control on.
        yield return new WaitForSeconds(0.3f);


        StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.idle, 99));

        // The tutorial controller takes over instead of the normal turn loop.
        if (ObscuredPrefs.GetString("gameMode") != "tutorial") {
            StartCoroutine(GC.CoNextTurn());
        }
        else {
            GC.tutorialController.StartTutorial();
        }

        // Placed at local y 2000 under the game anchor.
        if (ObscuredPrefs.GetString("gameMode") == "odysee") {
            OdyseeMenuController odyseeMenu = Instantiate(OdyseeMenuPrafab).GetComponent<OdyseeMenuController>();
            odyseeMenu.transform.parent = GC.gameAnchor;
            odyseeMenu.transform.localPosition = new Vector3(0, 2000, -3);
        }
    }
}
