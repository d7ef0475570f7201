/*
 * Populates a level: a player unit on a normal tile, then enemies on normal, empty tiles away from
 * the player, then the exit through GC.levelController. Spawn runs this chain in order, because
 * enemy placement reads the player's grid position and the grid cell the player fills. Each unit
 * comes from the shared "Pool", gets its move, stun, push and hook components added, is written
 * into GC.grid, gets an ID from GC and is added to GC.units. The saved gameMode string steers the
 * path: tutorial uses fixed tiles, daily and odysee pick from GC.seededRand, and other modes pick
 * tiles with UnityEngine.Random.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using GAF.Core;
using CodeStage.AntiCheat.ObscuredTypes;

public class SpawnController : MonoBehaviour
{
    /*All Spawning stuff*/

    public GameController GC;
    public Tile exit;

    /// <summary>
    /// Expects GC.grid, gridXPos and gridYPos to be filled already. SpawnPlayer then calls
    /// SpawnEnemies, which starts the exit coroutine.
    /// </summary>
    public void Spawn()
    {
        SpawnPlayer();
    }

    void SpawnPlayer(){

        // The list must not be empty, because it is indexed below; only normal tiles can hold the
        // player.
        List<Tile> candidateTiles = new List<Tile>();
        for(int i = 0; i < GC.gridHeight; i++){
            for(int j = 0; j < GC.gridWidth; j++){
                // The grid is indexed [x, y], so the outer loop over i walks the rows.
                if(GC.grid[j, i].type == Tile.Type.normal){
                    candidateTiles.Add(GC.grid[j, i]);
                }
            }
        }

        // The pooled Unit gets Player and its behaviour components added here. MoveUnit and
        // HookUnit also need their back-reference to the unit.
        Unit _unit = PoolManager.Pools["Pool"].Spawn("Unit").GetComponent<Unit>();
        Player _player = _unit.gameObject.AddComponent<Player>();
        _unit.moveUnit = _unit.gameObject.AddComponent<MoveUnit>();
        _unit.moveUnit.unit = _unit;
        _unit.stunUnit = _unit.gameObject.AddComponent<StunUnit>();
        _unit.pushUnit = _unit.gameObject.AddComponent<PushUnit>();
        _unit.hookUnit = _unit.gameObject.AddComponent<HookUnit>();
        _unit.hookUnit.unit = _unit;
        _unit.unitType = Unit.UnitType.player;
        _player.unit = _unit;
        _player.unit.animationController = _unit.gameObject.AddComponent<AnimationController>();
        _unit.sprite.SetSprite("player");

        _unit.sprite.scale = new Vector3(1, 1, 1);
        _unit.sprite.color = new Color32(255, 255, 255, 255);


        _unit.SWF = PoolManager.Pools["Pool"].Spawn("player").GetComponent<GAF.Core.GAFMovieClip>();
        _unit.SWF.transform.parent = _unit.transform;
        _unit.SWF.transform.localPosition = Vector3.zero;
        _unit.SWF.transform.localScale = Vector3.one;

        // Two UnityEngine.Random draws are always made, even in seeded modes. Daily and odysee then
        // override the index from GC.seededRand, so only that seeded sequence decides their layout.
        int _spawnIndex = UnityEngine.Random.Range(0, candidateTiles.Count);
        Tile _playerSpawnTile = candidateTiles[UnityEngine.Random.Range(0, candidateTiles.Count)];

        // Each Next call advances the shared seeded sequence. Adding, removing or reordering Next
        // calls anywhere in spawning therefore changes every later layout in daily and odysee.
        if(ObscuredPrefs.GetString("gameMode") == "daily" || ObscuredPrefs.GetString("gameMode") == "odysee"){
            _spawnIndex = GC.seededRand.Next(0, candidateTiles.Count);
        }

        _playerSpawnTile = candidateTiles[_spawnIndex];

        // Tutorial ignores both draws and always starts at grid cell (1, 1).
        if(ObscuredPrefs.GetString("gameMode") == "tutorial"){
            _playerSpawnTile = GC.grid[1, 1];
        }

        int _xIndex = _playerSpawnTile.x;
        int _yIndex = _playerSpawnTile.y;

        _player.transform.parent = GC.unitAnchor;
        // The player starts 3000 above its tile in local y, while enemies are placed at tile
        // height.
        _player.transform.localPosition = new Vector3(GC.gridXPos[_xIndex], GC.gridYPos[_yIndex] + GC.unitTileOffset + 3000, 0);                
        // Writing the unit into this cell is what makes SpawnEnemies skip the player's tile.
        GC.grid[_xIndex, _yIndex].unit = _unit;

        _unit.ID = GC.GetID();  
        _unit.x = _xIndex;
        _unit.y = _yIndex;  
            
        _unit.name = "Player / " + _unit.ID;

        GC.player = _unit;
        _unit.hasShield = true;

        foreach(Renderer r in _unit.SWF.GetComponentsInChildren<Renderer> ()){
            // The player's renderers draw 2 orders above the tile's sprite, the same offset the
            // enemies get.
            r.sortingOrder = GC.grid[_unit.x, _unit.y].sprite.SortingOrder + 2;
        }

        foreach(GAFMovieClip gaf in GC.player.SWF.GetComponentsInChildren<GAFMovieClip> ()){
            gaf.setColorAndOffset(new Color(1, 1, 1, 1), Vector4.zero);
        }

        // SpawnEnemies runs only after GC.player is set, since it measures distances and walks
        // from the player's tile.
        GC.units.Add(_unit);
        SpawnEnemies();
    }

    /// <summary>
    /// Public, but it reads GC.player's x and y, so the player must be spawned first. In odysee
    /// mode it also creates the OdyseeData that the menu reads.
    /// </summary>
    public void SpawnEnemies(){

        // First filter: keeps normal, unoccupied tiles more than 250 units from the player's tile.
        List<Tile> candidateTiles = new List<Tile>();
        for(int i = 0; i < GC.gridHeight; i++){
            for(int j = 0; j < GC.gridWidth; j++){

                if(GC.grid[j, i].type == Tile.Type.normal && GC.grid[j, i].unit == null){
                    // The distance uses local positions, not grid steps, so the 250 threshold
                    // depends on the tile spacing in GC.gridXPos and GC.gridYPos. It is taken to
                    // the player's tile, as the player still waits 3000 above it.
                    float dist = Vector2.Distance(new Vector2(GC.grid[j, i].transform.localPosition.x, GC.grid[j, i].transform.localPosition.y), new Vector2(GC.grid[GC.player.x, GC.player.y].transform.localPosition.x,
                        GC.grid[GC.player.x, GC.player.y].transform.localPosition.y));

                    float _minDist = 250;

                    if(dist > _minDist){
                        candidateTiles.Add(GC.grid[j, i]);
                    }
                }
            }
        }   

        // Second filter: walks out from the player in each of the four grid directions and drops
        // every candidate on that row or column up to the first wall. For a player at (2, 5) with
        // a wall at (6, 5), the +x walk drops (3, 5), (4, 5) and (5, 5), then stops.
        List<Tile> _toRemove = new List<Tile>();
        // These hold the step offset here and are reused later as the chosen tile coordinates.
        int _xIndex = 1;
        int _yIndex = 0;
        bool _done = false;
        for(int i = 0; i < 4; i ++){

            _done = false;

            // i picks the direction: 0 is +x, 1 is -x, 2 is +y, 3 is -y.
            switch(i){
            case 0:
                _xIndex = 1;    
                _yIndex = 0;
                break;
            case 1:
                _xIndex = -1;   
                _yIndex = 0;
                break;
            case 2:
                _xIndex = 0;    
                _yIndex = 1;
                break;
            case 3:
                _xIndex = 0;    
                _yIndex = -1;
                break;
            }

            // A walk ends at the grid edge or after it reaches a wall. The wall itself is never a
            // candidate, because it is not normal.
            while(GC.player.x + _xIndex < GC.gridWidth && 
                    GC.player.x + _xIndex >= 0 && 
                    GC.player.y + _yIndex < GC.gridHeight &&
                    GC.player.y + _yIndex >= 0 && !_done){

                Tile _tile = GC.grid[GC.player.x + _xIndex, GC.player.y + _yIndex];

                // Any non-wall tile, normal or not, lets the walk continue past it.
                if(_tile.type != Tile.Type.wall){
                    if(candidateTiles.Contains(_tile)){
                        _toRemove.Add(_tile);
                    }
                }else{
                    _done = true;
                }

                // The offset grows by one cell per step, so each cell in the line is visited once.
                switch(i){
                    case 0:
                        _xIndex ++;                 
                        break;
                    case 1:
                        _xIndex --;                 
                        break;
                    case 2:
                        _yIndex ++;                 
                        break;
                    case 3:
                        _yIndex --;                 
                        break;
                }

            }

        }

        foreach(Tile t in _toRemove){
            candidateTiles.Remove(t);
        }

        // The default count grows with depth: depth 2 gives 5 enemies. Types rotate through this
        // list of ten, so enemy i gets _enemyTypes[i % 10].
        int _enemiesToSpawn = GameController.Instance.depth + 3;
        List<Unit.UnitType> _enemyTypes = new List<Unit.UnitType>(){Unit.UnitType.enemyMelee, Unit.UnitType.enemyArcher, Unit.UnitType.enemyBomb, Unit.UnitType.enemyRam, Unit.UnitType.enemyHook, Unit.UnitType.enemyWaller, Unit.UnitType.enemyFlying, Unit.UnitType.enemyBlocker, Unit.UnitType.enemyObstructor, Unit.UnitType.enemyLeaper};
        int _typeIndex = 0;

        // Tutorial sets the count to zero, so the loop places nothing. Its lists pair the i-th
        // type with the i-th fixed tile.
        if(ObscuredPrefs.GetString("gameMode") == "tutorial"){
            _enemiesToSpawn = 0;
            _enemyTypes = new List<Unit.UnitType>(){Unit.UnitType.enemyMelee, Unit.UnitType.enemyArcher, Unit.UnitType.enemyRam, Unit.UnitType.enemyBomb, Unit.UnitType.enemyFlying};
            candidateTiles = new List<Tile>(){GC.grid[4, 4], GC.grid[8, 4], GC.grid[1, 6], GC.grid[3, 8], GC.grid[6, 8]};
        }

        // Odysee draws, in this order, the count (7 to 19), the health (1 to 3) and the goal (1 to
        // count - 4). A count of at least 7 keeps the goal range non-empty: count 7 gives Next(1,
        // 4), a goal of 1 to 3. A new OdyseeData replaces the old one on each call, and the
        // player's health and the UI follow it.
        if(ObscuredPrefs.GetString("gameMode") == "odysee"){
            _enemiesToSpawn = GC.seededRand.Next(7, 20);
            GC.odyseeData = new OdyseeData();
            GC.odyseeData.day = ObscuredPrefs.GetInt("odyseeLevel");
            GC.odyseeData.health = GC.seededRand.Next(1, 4);
            GC.odyseeData.goal = GC.seededRand.Next(1, _enemiesToSpawn - 3);
            GC.playerHealth = GC.odyseeData.health;
            GC.uiController.UpdateUI();
        }

        for(int i = 0; i < _enemiesToSpawn; i ++){

            // When candidates run out, the rest of the count is skipped, so fewer enemies than
            // planned may appear.
            if(candidateTiles.Count > 0){
                Unit _unit = PoolManager.Pools["Pool"].Spawn("Unit").GetComponent<Unit>();
                _unit.unitType = _enemyTypes[_typeIndex];

                // The rotation advances for every enemy, even when a mode below overrides the
                // type.
                _typeIndex ++;

                if(_typeIndex > _enemyTypes.Count - 1){
                    _typeIndex = 0;
                }

                // Daily makes every enemy a mimic, tutorial takes the i-th listed type, and odysee
                // draws a seeded type from the ten. Neither list holds the mimic type, so mimics
                // appear only in daily.
                if(ObscuredPrefs.GetString("gameMode") == "daily"){
                    _unit.unitType = Unit.UnitType.enemyMimic;
                }

                if(ObscuredPrefs.GetString("gameMode") == "tutorial"){
                    _unit.unitType = _enemyTypes[i];
                }

                if(ObscuredPrefs.GetString("gameMode") == "odysee"){
                    _unit.unitType = _enemyTypes[GC.seededRand.Next(0, _enemyTypes.Count)];
                }

                _unit.moveUnit = _unit.gameObject.AddComponent<MoveUnit>();
                _unit.moveUnit.unit = _unit;
                _unit.stunUnit = _unit.gameObject.AddComponent<StunUnit>();
                _unit.pushUnit = _unit.gameObject.AddComponent<PushUnit>();
                _unit.hookUnit = _unit.gameObject.AddComponent<HookUnit>();
                _unit.hookUnit.unit = _unit;
                _unit.isEnemy = true;
                _unit.gameObject.AddComponent<AI>();
                _unit.sprite.SetSprite(_unit.unitType.ToString());

                _unit.sprite.scale = new Vector3(1, 1, 1);
                _unit.sprite.color = new Color32(255, 255, 255, 255);

                _unit.transform.localScale = Vector3.one;

                // Each case adds the behaviour component for its type and takes a matching
                // animation clip from the pool. The waller gets no behaviour component here.
                switch(_unit.unitType){
                case Unit.UnitType.enemyMelee:
                    _unit.unitType = Unit.UnitType.enemyMelee;
                    _unit.gameObject.AddComponent<StabBehavior>();
                    _unit.SWF = PoolManager.Pools["Pool"].Spawn("meleeAnim").GetComponent<GAF.Core.GAFMovieClip>();
                    break;
                case Unit.UnitType.enemyArcher:
                    _unit.unitType = Unit.UnitType.enemyArcher;
                    _unit.gameObject.AddComponent<ShootBehavior>();
                    _unit.SWF = PoolManager.Pools["Pool"].Spawn("rangedAnim").GetComponent<GAF.Core.GAFMovieClip>();
                    break;
                case Unit.UnitType.enemyBomb:
                    _unit.unitType = Unit.UnitType.enemyBomb;
                    _unit.canThrowBomb = true;
                    _unit.gameObject.AddComponent<ThrowBombBehavior>();
                    _unit.SWF = PoolManager.Pools["Pool"].Spawn("bombAnim").GetComponent<GAF.Core.GAFMovieClip>();
                    break;
                case Unit.UnitType.enemyRam:
                    _unit.unitType = Unit.UnitType.enemyRam;
                    _unit.gameObject.AddComponent<RamBehavior>();
                    _unit.SWF = PoolManager.Pools["Pool"].Spawn("pushAnim").GetComponent<GAF.Core.GAFMovieClip>();
                    break;
                case Unit.UnitType.enemyFlying:
                    _unit.unitType = Unit.UnitType.enemyFlying;
                    _unit.isFlying = true;
                    _unit.canFly = true;
                    _unit.gameObject.AddComponent<TeleportBehavior>();
                    _unit.SWF = PoolManager.Pools["Pool"].Spawn("flyingAnim").GetComponent<GAF.Core.GAFMovieClip>();
                    break;
                case Unit.UnitType.enemyHook:
                    _unit.unitType = Unit.UnitType.enemyHook;
                    _unit.gameObject.AddComponent<HookBehavior>();
                    _unit.SWF = PoolManager.Pools["Pool"].Spawn("hookAnim").GetComponent<GAF.Core.GAFMovieClip>();
                    break;
                case Unit.UnitType.enemyBlocker:
                    _unit.unitType = Unit.UnitType.enemyBlocker;
                    _unit.canBlock = true;
                    _unit.gameObject.AddComponent<StabBehavior>();
                    _unit.SWF = PoolManager.Pools["Pool"].Spawn("blockerAnim").GetComponent<GAF.Core.GAFMovieClip>();
                    break; 
                case Unit.UnitType.enemyLeaper:
                    _unit.unitType = Unit.UnitType.enemyLeaper;
                    _unit.gameObject.AddComponent<PushBehavior>();
                    _unit.SWF = PoolManager.Pools["Pool"].Spawn("leaperAnim").GetComponent<GAF.Core.GAFMovieClip>();
                    break; 
                case Unit.UnitType.enemyWaller:
                    _unit.unitType = Unit.UnitType.enemyWaller;
                    _unit.SWF = PoolManager.Pools["Pool"].Spawn("wallerAnim").GetComponent<GAF.Core.GAFMovieClip>();
                    break; 
                case Unit.UnitType.enemyObstructor:
                    _unit.unitType = Unit.UnitType.enemyObstructor;
                    _unit.gameObject.AddComponent<ObstructorBehavior>();
                    _unit.SWF = PoolManager.Pools["Pool"].Spawn("obstructorAnim").GetComponent<GAF.Core.GAFMovieClip>();
                    break;
                case Unit.UnitType.enemyMimic:
                    _unit.unitType = Unit.UnitType.enemyMimic;
                    _unit.abilityTypes.Clear();
                    // A mimic gets one or two abilities, because Next's upper bound is exclusive.
                    int _abilityCount = GC.seededRand.Next(1, 3);

                    // With one ability, the mimic becomes the plain enemy of that ability and
                    // loses its mimic type, so the mimic block below is skipped. Shield is not
                    // offered in this case.
                    if(_abilityCount == 1){
                        List<Unit.AbilityType> _abilitiesLeft = new List<Unit.AbilityType>(){Unit.AbilityType.meele, Unit.AbilityType.ranged, 
                            Unit.AbilityType.push, Unit.AbilityType.hook, Unit.AbilityType.bomb, Unit.AbilityType.teleport};
                        int _randAbility = GC.seededRand.Next(0, _abilitiesLeft.Count);

                        switch(_abilitiesLeft[_randAbility]){
                        case Unit.AbilityType.meele:
                            _unit.unitType = Unit.UnitType.enemyMelee;
                            _unit.gameObject.AddComponent<StabBehavior>();
                            _unit.SWF = PoolManager.Pools["Pool"].Spawn("meleeAnim").GetComponent<GAF.Core.GAFMovieClip>();
                            break;
                        case Unit.AbilityType.ranged:
                            _unit.unitType = Unit.UnitType.enemyArcher;                     
                            _unit.gameObject.AddComponent<ShootBehavior>();
                            _unit.SWF = PoolManager.Pools["Pool"].Spawn("rangedAnim").GetComponent<GAF.Core.GAFMovieClip>();
                            break;
                        case Unit.AbilityType.bomb:
                            _unit.unitType = Unit.UnitType.enemyBomb;
                            _unit.canThrowBomb = true;
                            _unit.gameObject.AddComponent<ThrowBombBehavior>();
                            _unit.SWF = PoolManager.Pools["Pool"].Spawn("bombAnim").GetComponent<GAF.Core.GAFMovieClip>();
                            break;
                        case Unit.AbilityType.push:
                            _unit.unitType = Unit.UnitType.enemyRam;
                            _unit.gameObject.AddComponent<RamBehavior>();
                            _unit.SWF = PoolManager.Pools["Pool"].Spawn("pushAnim").GetComponent<GAF.Core.GAFMovieClip>();
                            break;
                        case Unit.AbilityType.hook:
                            _unit.unitType = Unit.UnitType.enemyHook;
                            _unit.gameObject.AddComponent<HookBehavior>();
                            _unit.SWF = PoolManager.Pools["Pool"].Spawn("hookAnim").GetComponent<GAF.Core.GAFMovieClip>();
                            break;
                        case Unit.AbilityType.teleport:
                            _unit.unitType = Unit.UnitType.enemyFlying;
                            _unit.isFlying = true;
                            _unit.canFly = true;
                            _unit.gameObject.AddComponent<TeleportBehavior>();
                            _unit.SWF = PoolManager.Pools["Pool"].Spawn("flyingAnim").GetComponent<GAF.Core.GAFMovieClip>();
                            break;
                        }

                        _unit.SWF.transform.parent = _unit.transform;
                        _unit.SWF.transform.localPosition = Vector3.zero;
                        _unit.SWF.transform.localScale = Vector3.one;

                        // The sprite is reset to the new type's name. abilityTypes stays empty for
                        // these units after the Clear above.
                        _unit.sprite.SetSprite(_unit.unitType.ToString());
                        _abilitiesLeft.RemoveAt(_randAbility);
                    }else{
                        
                        // With two abilities, the type stays mimic and shield joins the pool. Each
                        // pick is removed from _abilitiesLeft, so the two abilities always differ:
                        // the second draw comes from the six that remain.
                        List<Unit.AbilityType> _abilitiesLeft = new List<Unit.AbilityType>(){Unit.AbilityType.meele, Unit.AbilityType.ranged, 
                            Unit.AbilityType.push, Unit.AbilityType.hook, Unit.AbilityType.bomb, Unit.AbilityType.teleport, Unit.AbilityType.shield};

                        for(int j = 0; j < _abilityCount; j ++){
                            int _randAbility = GC.seededRand.Next(0, _abilitiesLeft.Count);

                            switch(_abilitiesLeft[_randAbility]){
                            case Unit.AbilityType.meele:
                                _unit.gameObject.AddComponent<StabBehavior>();
                                break;
                            case Unit.AbilityType.ranged:                          
                                _unit.gameObject.AddComponent<ShootBehavior>();
                                break;
                            case Unit.AbilityType.bomb:
                                _unit.gameObject.AddComponent<ThrowBombBehavior>();
                                _unit.canThrowBomb = true;
                                break;
                            case Unit.AbilityType.push:
                                _unit.gameObject.AddComponent<RamBehavior>();
                                break;
                            case Unit.AbilityType.hook:
                                _unit.gameObject.AddComponent<HookBehavior>();
                                break;
                            case Unit.AbilityType.teleport:
                                _unit.gameObject.AddComponent<TeleportBehavior>();
                                break;
                            // Shield adds no component; it only sets canBlock.
                            case Unit.AbilityType.shield:   
                                _unit.canBlock = true;                         
                                break;
                            }

                            _unit.abilityTypes.Add(_abilitiesLeft[_randAbility]);
                            _abilitiesLeft.RemoveAt(_randAbility);
                        }
                    }

                    if(_unit.unitType == Unit.UnitType.enemyMimic){
                        // Next(0, 101) gives 0 to 100, so 25 of the 101 values make the mimic fly,
                        // about 24.8%.
                        int _randFly = GC.seededRand.Next(0, 101);
    
                        if(_randFly < 25){
                            _unit.canFly = true;
                            _unit.isFlying = true;
                        }

                        _unit.SWF = PoolManager.Pools["Pool"].Spawn("mimicAnimation").GetComponent<GAF.Core.GAFMovieClip>();
                        _unit.SWF.transform.parent = _unit.transform;
                        _unit.SWF.transform.localPosition = Vector3.zero;
                        _unit.SWF.transform.localScale = Vector3.one;
                    }

                break;
                }

                // Each case above assigns SWF, so the clip is parented, centred and scaled here
                // for every type.
                _unit.SWF.transform.parent = _unit.transform;
                _unit.SWF.transform.localPosition = Vector3.zero;
                _unit.SWF.transform.localScale = Vector3.one;

                _unit.animationController = _unit.gameObject.AddComponent<AnimationController>();

                // Only two-ability mimics still have the mimic type here. The AI component added
                // earlier supplies the next ability, and a shield ability skips the update.
                if(_unit.unitType == Unit.UnitType.enemyMimic){
                    _unit.animationController.SetupMimicAbility();

                    if(_unit.GetComponent<AI>().nextAbilityType != Unit.AbilityType.shield){
                        _unit.animationController.UpdateMimicAbility(_unit.GetComponent<AI>().nextAbilityType);
                    }
                }           

                // The second argument comes from UnityEngine.Random, so it does not advance the
                // seeded sequence.
                StartCoroutine(_unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.idle, UnityEngine.Random.Range(0, 20)));

                //Get random candidate tile
                int _spawnIndex = UnityEngine.Random.Range(0, candidateTiles.Count);
                _xIndex = 0;
                _yIndex = 0;

                // As with the player, the unseeded index is always drawn and is then replaced by a
                // seeded one in daily and odysee.
                if(ObscuredPrefs.GetString("gameMode") == "daily" || ObscuredPrefs.GetString("gameMode") == "odysee"){
                    _spawnIndex = GC.seededRand.Next(0, candidateTiles.Count);
                }

                // Tutorial takes tile i directly, matching the i-th type chosen above.
                if(ObscuredPrefs.GetString("gameMode") == "tutorial"){
                    _xIndex = candidateTiles[i].x;
                    _yIndex = candidateTiles[i].y;

                }else{              
                    _xIndex = candidateTiles[_spawnIndex].x;
                    _yIndex = candidateTiles[_spawnIndex].y;
                }
                
                _unit.transform.parent = GC.unitAnchor;
                // Enemies sit at their tile's height, with no 3000 lift, unlike the player.
                _unit.transform.localPosition = new Vector3(GC.gridXPos[_xIndex], GC.gridYPos[_yIndex] + GC.unitTileOffset, 0);     
                GC.grid[_xIndex, _yIndex].unit = _unit;

                _unit.ID = GC.GetID();  
                _unit.x = _xIndex;
                _unit.y = _yIndex;  
                _unit.canThink = true;

                // The sprite and all SWF renderers draw 2 orders above the tile.
                _unit.sprite.SortingOrder = GC.grid[_unit.x, _unit.y].sprite.SortingOrder + 2;

                if(_unit.SWF){
                    foreach(Renderer r in _unit.SWF.GetComponentsInChildren<Renderer> ()){
                        r.sortingOrder = GC.grid[_unit.x, _unit.y].sprite.SortingOrder + 2;
                    }
                }

                _unit.name = _unit.unitType + " / " + _unit.ID;
                
                GC.units.Add(_unit); 
                                
                // Removing the used tile keeps two enemies off one cell. Tutorial keeps its list
                // intact because it reads tiles by i.
                if(ObscuredPrefs.GetString("gameMode") != "tutorial"){
                    candidateTiles.RemoveAt(_spawnIndex);
                }
            }

        }

        // The exit coroutine starts only after all enemies are placed. It runs on this component,
        // so it stops if this object is disabled or destroyed.
        StartCoroutine(GC.levelController.CoSpawnExit());
                
    }
}
