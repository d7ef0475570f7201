using System;
using UnityEngine;
using Math = System.Math;

/// <summary>
/// A grid cell that keeps its own coordinates, terrain type, status flags and child sprites. Crack
/// moves it from floor to cracked floor to lava. ToggleSelectionSprite shows or hides its targeting
/// marker. OnDespawned clears the per-use flags and child objects when the pool takes the tile
/// back.
/// </summary>
public class Tile : MonoBehaviour
{
    /// <summary>
    /// normal, ground and empty are aliases of floor and share its value 0, so comparing against
    /// any of them matches floor tiles, including a freshly constructed tile.
    /// </summary>
    public enum Type
    {
        floor,
        wall,
        lava,
        exit,
        normal = floor,
        ground = floor,
        empty = floor
    }

    /// <summary>
    /// empty is the default value 0, which ToggleSelectionSprite writes back when the marker is
    /// hidden.
    /// </summary>
    public enum SelectionType
    {
        empty,
        shield,
        hook,
        push,
        arrow,
        leap,
        leapStun
    }

    public tk2dSprite sprite;
    public Unit unit;
    public tk2dSprite runeSprite;
    public tk2dSprite selectionSprite;
    public tk2dSprite previewSprite;
    public tk2dSprite spikeSpriteTop;
    public tk2dSprite spikeSpriteBottom;
    public tk2dSprite spikeSpriteLeft;
    public tk2dSprite spikeSpriteRight;
    public BoxCollider boxCollider;
    public GAF.Core.GAFMovieClip swf;

    /// <summary>
    /// Grid coordinates; Crack uses them to index GameController.Instance.grid[x - 1, y] and to
    /// build the tile's name.
    /// </summary>
    public int x;
    public int y;
    public int ID;
    
    public Type type;

    public bool isSpikeWall = false;
    public bool isHookWall = false;
    public bool hasRune = false;
    public bool isExit = false;
    public bool isExitLocked = false;
    public bool isHighlighted = false;
    /// <summary>
    /// Set by the first Crack call; a second call on a tile with this set turns it into lava.
    /// </summary>
    public bool isCracked = false;
    public bool isAffectedByEnemy = false;

    /// <summary>
    /// Only the player branch of ToggleSelectionSprite assigns this; the enemy branch leaves it
    /// unchanged. Every player action except hook is recorded as shield.
    /// </summary>
    public SelectionType currentSelectionType;
    
    public enum RuneDir
    {
        up,
        down,
        left,
        right
    }

    public RuneDir runeDir;

    /// <summary>
    /// Spawned from the pool on the first crack and returned to it in OnDespawned.
    /// </summary>
    public ParticleSystem lavaParticle;

    /// <summary>
    /// Stacks the child sprites above the base sprite: runes and spikes one order up, preview and
    /// selection two up. For layer 10 the orders are 10, 11 and 12. Crack later places its lava
    /// particle at base + 3, above them all.
    /// </summary>
    public void MoveTileToLayer(int layer)
    {
        sprite.SortingOrder = layer;
        runeSprite.SortingOrder = layer + 1;
        previewSprite.SortingOrder = layer + 2;
        spikeSpriteTop.SortingOrder = layer + 1;
        spikeSpriteBottom.SortingOrder = layer + 1;
        spikeSpriteLeft.SortingOrder =  layer + 1;
        spikeSpriteRight.SortingOrder = layer + 1;
        selectionSprite.SortingOrder = layer + 2;
    }

    /// <summary>
    /// Runs when the tile returns to the pool. It resets the flags and child visuals so a reused
    /// tile starts unmarked. The selection marker goes back to y = 4, undoing the 39 that Crack
    /// set.
    /// </summary>
    void OnDespawned()
    {
        sprite.color = new Color(1,1,1,1);
        boxCollider.transform.localPosition = Vector3.zero;
        selectionSprite.transform.localPosition = new Vector3(0, 4f, 0);
        selectionSprite.gameObject.SetActive(false);
        previewSprite.gameObject.SetActive(false);
        spikeSpriteTop.gameObject.SetActive(false);
        spikeSpriteBottom.gameObject.SetActive(false);
        spikeSpriteLeft.gameObject.SetActive(false);
        spikeSpriteRight.gameObject.SetActive(false);

        isSpikeWall = false;
        isHookWall = false;
        isCracked = false;
        hasRune = false;
        isAffectedByEnemy = false;
        isExit = false;
        isExitLocked = false;
        isHighlighted = false;
        
        unit = null;

        // Returning the pooled children and then nulling the fields keeps a later despawn from
        // handing the same objects back again.
        if (lavaParticle)
        {
            PathologicalGames.PoolManager.Pools["Pool"].Despawn(lavaParticle.transform);
        }

        lavaParticle = null;

        if (swf != null)
        {
            PathologicalGames.PoolManager.Pools["Pool"].Despawn(swf.transform);
        }

        swf = null;



    }

    /// <summary>
    /// Two-stage break. The first call only marks the tile cracked and adds a lava particle. The
    /// second call removes any rune, plays impact effects and converts the tile to lava.
    /// </summary>
    public void Crack()
    {
        if (isCracked)
        {
            if (hasRune)
            {
                hasRune = false;
                runeSprite.gameObject.SetActive(false);
            }

            AudioController.Play("jumpImpact");
            
            // The burst is parented to the shared tile anchor and takes the tile's position before
            // the 35-unit drop below, so it appears where the tile stood.
            SortingLayerExposed leapParticle = PathologicalGames.PoolManager.Pools["Pool"].Spawn("leapParticle").GetComponent<SortingLayerExposed>();
            leapParticle.transform.parent = GameController.Instance.tileAnchor.transform;
            leapParticle.transform.localPosition = transform.localPosition;

            // Placed 25 orders above the highest layer in use so it draws over neighbouring tiles.
            leapParticle.order = GameController.Instance.layerManager.GetNextHighestSortingLayer() + 25;
            leapParticle.UpdateOrder(0);

            type = Type.lava;
            sprite.SetSprite("tileLava");
            // The base sprite is made invisible; the lava look comes from the animated clip
            // spawned below.
            sprite.color = new Color(1, 1, 1, 0); //set alpha to 0.
            // Sinks the tile 35 units. The selection marker is raised by the same amount (4 + 35 =
            // 39), so it stays at its former on-screen height.
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y - 35f, 0);
            selectionSprite.transform.localPosition = new Vector3(0, 39f, 0);

            name = "Lava " + x + "/" + y;
            
            // Parented to the tile so it moves with it and is despawned in OnDespawned.
            swf = PathologicalGames.PoolManager.Pools["Pool"].Spawn("lava").GetComponent<GAF.Core.GAFMovieClip>();
            swf.transform.parent = transform;
            swf.transform.localPosition = Vector3.zero;

            Renderer[] rends = swf.GetComponentsInChildren<Renderer>();

            // Every renderer in the clip gets the base sprite's order, so the clip takes the
            // hidden sprite's place in the stacking from MoveTileToLayer.
            foreach (Renderer rend in rends)
            {
                rend.sortingOrder = sprite.SortingOrder;
            }
        }
        else
        {
            isCracked = true;
            // The bounds check avoids indexing column -1. A tile at x = 0 falls to the else branch
            // and uses the wall-edge crack, as if a wall stood to its left.
            if (x - 1 >= 0)
            {
                if (GameController.Instance.grid[x - 1, y].type == Type.wall)
                {
                    sprite.SetSprite("tileFloorCrackWall");
                    // The plain sprite is set first and replaced by the gold variant only when the
                    // current depth equals maxDepth.
                    if (GameController.Instance.maxDepth == GameController.Instance.depth)
                    {
                        sprite.SetSprite("tileFloorCrackWall_Gold");
                    }
                }
                else
                {
                    sprite.SetSprite("tileFloorCrack");
                    if (GameController.Instance.maxDepth == GameController.Instance.depth)
                    {
                        sprite.SetSprite("tileFloorCrack_Gold");
                    }
                }
            }
            else
            {
                sprite.SetSprite("tileFloorCrackWall");
                if (GameController.Instance.maxDepth == GameController.Instance.depth)
                {
                    sprite.SetSprite("tileFloorCrackWall_Gold");
                }
            }
            //Spawn lava particle
            lavaParticle = PathologicalGames.PoolManager.Pools["Pool"].Spawn("lavaParticle")
                .GetComponent<ParticleSystem>();
            lavaParticle.transform.parent = transform;
            lavaParticle.transform.localPosition = Vector3.zero;
            // Base order + 3 puts the particle above the selection and preview sprites at + 2.
            lavaParticle.GetComponent<SortingLayerExposed>().UpdateOrder(sprite.SortingOrder + 3);
        }
    }

    /// <summary>
    /// For enemies the icon comes from enemySelectionType. For the player it comes from the game's
    /// active action. Hiding the marker clears the highlight, the selection type and the collider.
    /// </summary>
    public void ToggleSelectionSprite(bool active, bool isEnemy,
        SelectionType enemySelectionType = SelectionType.empty)
    {
        if (active)
        {
            isHighlighted = true;
            if (isEnemy)
            {
                // shield and empty have no case, so the tile is flagged highlighted but no marker
                // is shown.
                switch (enemySelectionType)
                {
                    case SelectionType.hook:
                        selectionSprite.SetSprite("selectionEnemyHook");
                        selectionSprite.gameObject.SetActive(true);
                        break;
                    case SelectionType.push:
                        selectionSprite.SetSprite("selectionEnemyPush");
                        selectionSprite.gameObject.SetActive(true);
                        break;
                    case SelectionType.arrow:
                        selectionSprite.SetSprite("selectionEnemyArrow");
                        selectionSprite.gameObject.SetActive(true);
                        break;
                    case SelectionType.leapStun:
                        selectionSprite.SetSprite("selectionIconLeapStun");
                        selectionSprite.gameObject.SetActive(true);
                        break;
                    case SelectionType.leap:
                        selectionSprite.SetSprite("selectionIconJump");
                        selectionSprite.gameObject.SetActive(true);
                        break;
                }
            }
            else
            {
                switch (GameController.Instance.activeAction)
                {
                    case GameController.ActiveAction.hook:
                        currentSelectionType = Tile.SelectionType.hook;
                        selectionSprite.SetSprite("selectionIconHook");
                        selectionSprite.gameObject.SetActive(true);
                        break;
                    case GameController.ActiveAction.shield:
                        currentSelectionType = Tile.SelectionType.shield;
                        selectionSprite.SetSprite("selectionIconShield");
                        selectionSprite.gameObject.SetActive(true);
                        break;
                    case GameController.ActiveAction.throwShield:
                        currentSelectionType = Tile.SelectionType.shield;
                        selectionSprite.SetSprite("selectionIconShield");
                        selectionSprite.gameObject.SetActive(true);
                        break;
                    case GameController.ActiveAction.dash:
                        currentSelectionType = Tile.SelectionType.shield;
                        selectionSprite.SetSprite("selectionIconDash");
                        selectionSprite.gameObject.SetActive(true);
                        break;
                    // Leap is the only case that enables the collider, which suggests leap targets
                    // are picked by clicking the tile itself.
                    case GameController.ActiveAction.leap:
                        currentSelectionType = Tile.SelectionType.shield;
                        if (GameController.Instance.canLeapStun)
                        {
                            selectionSprite.SetSprite("selectionIconLeapStun");
                        }
                        else
                        { 
                            selectionSprite.SetSprite("selectionIconJump");
                        }
                        selectionSprite.gameObject.SetActive(true);
                        boxCollider.enabled = true;
                        break;
                    // Any other action shows the dash icon.
                    default:
                        currentSelectionType = Tile.SelectionType.shield;
                        selectionSprite.SetSprite("selectionIconDash");
                        selectionSprite.gameObject.SetActive(true);
                        break;
                }
            }
        }
        else
        {
            isHighlighted = false;
            currentSelectionType = Tile.SelectionType.empty;
            selectionSprite.gameObject.SetActive(false);

            // Hiding the marker also turns off the collider that a leap marker turned on.
            if (boxCollider.enabled)
            {
                // The collider is turned off whenever the marker is hidden, no matter which action
                // enabled it.
                boxCollider.enabled = false;
            }
        }
    }
}
