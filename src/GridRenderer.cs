/*
 * Builds a grid of Unity tile objects, handles root growth across it and lets the player pick the
 * next tile through the mouse. Awake creates the TileGrid with CreateEarthTile as its tile factory
 * and subscribes to its change event. A TileRenderer is created in that handler the first time the
 * grid reports a given tile. Render must follow with a GameContext: it stores the context, renders
 * the grid, sizes the collider and plants the first root. Tile mouse callbacks pass through
 * GridRendererState: hover and selection only while listening, clicks only close the menu while
 * one is open, and nothing gets through when ignoring all events.
 */
using Assets.Scripts.Domain;
using Assets.Scripts.MonoBehaviours;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Assets.Scripts.Domain.TileItems;

public class GridRenderer : MonoBehaviour
{
    [SerializeField] private int height;
    [SerializeField] private int width;
    [SerializeField] private TileRenderer tileRendererPrefab;
    [SerializeField] private bool debugMode;
    [SerializeField] private PolygonCollider2D gridLimit;
    [SerializeField] private TileMenuManager tileMenuManagerPrefab;

    /// <summary>
    /// Holds every tile currently in Hover state so that ResetHoveredTiles can put them back to
    /// Default in one pass.
    /// </summary>
    private readonly List<Tile> hoveredTiles = new List<Tile>();
    /// <summary>
    /// Keyed by grid coordinates, with one renderer per tile; the grid change handler is the only
    /// place entries are added.
    /// </summary>
    private readonly Dictionary<(int x, int y), TileRenderer> tilesRenderers = new Dictionary<(int x, int y), TileRenderer>();

    Vector2 originPosition;
    TileGrid grid;
    Tile selectedTile;
    GameContext gameContext;
    TileMenuManager tileMenuManager;

    public Action<TileRenderer> OnSelectedTile { get; set; }

    GridRendererState gridState;

    public int Height => grid.Height;
    public int Width => grid.Width;

    private void Awake()
    {
        // For example, width 10, height 8 and orthographic size 5 give an origin of (-5, -3), so
        // origin.y plus height reaches the camera's top edge. Width / 2 is integer division, so an
        // odd width rounds the left offset toward zero.
        originPosition = new Vector2(-(width / 2), -height + Camera.main.orthographicSize);
        grid = new TileGrid(width, height, originPosition, CreateEarthTile, debugMode);
        grid.OnTileValueChanged += Grid_OnTileValueChanged;
    }

    public void EnableMouseEvents()
    {
        this.gridState = GridRendererState.ListenEvents;
    }

    /// <summary>
    /// Any open menu is closed and hover highlights are cleared, but the selected tile keeps its
    /// state.
    /// </summary>
    public void DisableMouseEvents()
    {
        this.gridState = GridRendererState.IgnoreAllTileEvents;
        DestroyMenuIfExist();
        ResetHoveredTiles();
    }

    public void Render(GameContext gameContext)
    {
        // The context is stored before grid.Render because the change handler passes it to every
        // new TileRenderer through Setup.
        this.gameContext = gameContext;
        grid.Render();

        // The four corners run clockwise from the top-left. They span x from -(width / 2) to width
        // / 2 and y from the camera's top edge down by height.
        gridLimit.SetPath(0, new Vector2[]
        {
            new Vector2(-(width / 2), Camera.main.orthographicSize),
            new Vector2(width / 2, Camera.main.orthographicSize),
            new Vector2(width / 2, Camera.main.orthographicSize - height),
            new Vector2(-(width / 2), Camera.main.orthographicSize - height)
        });
        InitGameEnvironment();
    }

    private void EnableGrassRenderer()
    {
        // Y == Height - 1 is the top row, so only surface tiles get grass.
        var surfaceTiles = grid.GetTilesWithCriteria(tile => tile.Y == grid.Height - 1);
        foreach (var tile in surfaceTiles)
        {
            tile.HasGrass = true;
            grid.TriggerGridTileChanged(tile);
        }
    }

    internal void InitGameEnvironment()
    {
        EnableGrassRenderer();
        // The first root goes at the top-middle tile. Its Top side is marked as rooted, as if the
        // root enters from the surface.
        int xaxis = width / 2;
        int yaxis = height - 1;
        var tileZero = grid.GetTile(xaxis, yaxis);
        tileZero.RootedSides = SideType.Top;
        GrowRoot(tileZero);
    }

    internal void GrowRoot(Tile tile)
    {
        // The counter drops before anything else, so the initial root from InitGameEnvironment
        // also spends one.
        gameContext.RootNumber--;
        var tileRenderer = GetTileRendererFromTile(tile);

        // Any consumable item is used up and removed before the RootItem replaces it.
        var consumable = tileRenderer.Tile?.Item as IConsumableItem;
        if (consumable != null)
        {
            consumable.Consume();
            tileRenderer.Tile.RemoveItem();
        }

        tile.SetItem(new RootItem());
        tileRenderer.SetFog(false);
        tileRenderer.RefreshUI();
        RevealNearbyTilesFromThis(tile);

        // Each neighbour within distance 1 starts any mineral or water it holds, then records the
        // side that faces the new root. For example, growing at (3,5) sets Bottom on (3,6), Top on
        // (3,4), Left on (4,5) and Right on (2,5).
        GetNearbyTiles(tile, 1).ToList().ForEach(asideTile =>
        {
            StartMiningMineral(asideTile.Tile.Item as MineralItem);
            StartPumpingWater(asideTile.Tile.Item as WaterItem);

            if (tile.X == asideTile.X)
            {
                if (asideTile.Y > tile.Y)
                {
                    asideTile.Tile.RootedSides |= SideType.Bottom;
                }
                else
                {
                    asideTile.Tile.RootedSides |= SideType.Top;
                }
            }
            else if (asideTile.X > tile.X)
            {
                asideTile.Tile.RootedSides |= SideType.Left;
            }
            else
            {
                asideTile.Tile.RootedSides |= SideType.Right;
            }
            asideTile.RefreshUI();
        });

        CountFlags(tile.RootedSides);
    }

    /// <summary>
    /// Counts the SideType members whose bits are all set in the value. HasFlag returns true for a
    /// zero-valued member, so such a member would be counted for any input.
    /// </summary>
    public int CountFlags(SideType valueToCount)
    {
        Array values = Enum.GetValues(typeof(SideType));
        var result = 0;
        foreach (SideType value in values)
        {
            if (valueToCount.HasFlag(value))
            {
                result++;
            }
        }
        return result;
    }

    public void SelectTile()
    {
        // The previous selection is cleared even if the click below does not hit a valid tile.
        if (selectedTile != null)
        {
            selectedTile.TileState = TileState.Default;
        }
        Vector3 mousePos = MousePosition2D.GetMouseWorldPosition();

        Tile tile = grid.GetTile(mousePos);

        // A tile is selectable only if the mouse is over the grid, the tile can grow and the
        // context still allows a root.
        if (tile != null && tile.CanGrow() && gameContext.CanUseRoot())
        {
            selectedTile = tile;
            selectedTile.TileState = TileState.Selected;
            UnityEngine.Debug.Log($"{tile.X} : {tile.Y}");
            var tileRenderer = GetTileRendererFromTile(tile);
            OnSelectedTile?.Invoke(tileRenderer);
            DestroyMenuIfExist();
            InstantiateMenuForTile(tileRenderer);
        }
    }

    public TileGrid GetTileGrid()
    {
        return grid;
    }

    private void InstantiateMenuForTile(TileRenderer tileRenderer)
    {
        tileMenuManager = Instantiate(tileMenuManagerPrefab, tileRenderer.gameObject.transform);
        // While the menu is open, hover changes are ignored and the next click only closes it.
        gridState = GridRendererState.IgnoreTileHoverEvent;
    }

    private void DestroyMenuIfExist()
    {
        if (tileMenuManager != null)
        {
            Destroy(tileMenuManager.gameObject);
        }
    }

    public TileRenderer GetTileRendererFromTile(Tile tile)
    {
        // The indexer throws KeyNotFoundException if no renderer exists yet for that position.
        return tilesRenderers[(tile.X, tile.Y)];
    }

    public TileRenderer GetTileRendererFromPos(int x, int y)
    {
        return tilesRenderers[(x, y)];
    }

    private void StartMiningMineral(MineralItem mineral)
    {
        if (mineral != null)
        {
            mineral.Root();
        }
    }
    private void StartPumpingWater(WaterItem waterItem)
    {
        if (waterItem != null)
        {
            waterItem.Root();
        }
    }

    private void RevealNearbyTilesFromThis(Tile tile)
    {
        if (tile != null)
        {
            foreach (var t in GetNearbyTiles(tile, gameContext.TileVisionRange))
            {
                t.SetFog(false);
                t.RefreshUI();
            }
        }
    }

    private IEnumerable<TileRenderer> GetNearbyTiles(Tile originTile, int maxDistance)
    {
        // Scans every renderer on each call and leaves out the origin tile itself.
        return tilesRenderers
                    .Select(t => t.Value)
                    .Where(t => t.DistanceTo(originTile) <= maxDistance && t.Tile != originTile);
    }

    private void Grid_OnTileValueChanged(object sender, OnTileChangedEventArgs eventArgs)
    {
        var tile = eventArgs.Tile;
        var worldPosition = grid.GetWorldPosition(tile.X, tile.Y);
        // On a miss, TryGetValue leaves the renderer null, which marks a tile seen for the first
        // time.
        tilesRenderers.TryGetValue((tile.X, tile.Y), out var tileRenderer);
        var isNew = tileRenderer == null;
        if (isNew)
        {
            tileRenderer = Instantiate(tileRendererPrefab, transform);
            tileRenderer.Setup(gameContext);
            tileRenderer.SetTile(tile);
            tileRenderer.SetFog(true);
            // The lambdas capture this tile, so each renderer reports its own tile. Clicks carry
            // no tile and are resolved from the mouse position in SelectTile.
            tileRenderer.MouseEnter = () => Tile_OnMouseEnter(tile);
            tileRenderer.MouseExit = () => Tile_OnMouseExit(tile);
            tileRenderer.MouseDown = Tile_OnMouseClick;
            tileRenderer.transform.position = worldPosition;
            tilesRenderers[(tile.X, tile.Y)] = tileRenderer;
        }

        tileRenderer.RefreshUI();
    }

    private Tile CreateEarthTile(int x, int y)
    {
        // Random.Range with int bounds excludes the maximum, so the suffix is 1 to 6.
        Tile tile = new Tile("earth_" + UnityEngine.Random.Range(1, 7), x, y);
        // Tile changes are passed on to the grid, whose event comes back to
        // Grid_OnTileValueChanged to refresh the renderer.
        tile.OnTileChanged += (TileItem tileItem) => grid.TriggerGridTileChanged(tile);
        return tile;
    }

    private void ResetHoveredTiles()
    {
        foreach (var tile in hoveredTiles)
        {
            tile.TileState = TileState.Default;
        }
        hoveredTiles.Clear();
    }

    private void Tile_OnMouseEnter(Tile tile)
    {
        // Only Default tiles become Hover, so a Selected tile keeps its look under the cursor.
        if (gridState == GridRendererState.ListenEvents && tile.TileState == TileState.Default)
        {
            tile.TileState = TileState.Hover;
            hoveredTiles.Add(tile);
        }
    }

    private void Tile_OnMouseExit(Tile tile)
    {
        if (gridState == GridRendererState.ListenEvents && tile.TileState == TileState.Hover)
        {
            tile.TileState = TileState.Default;
            hoveredTiles.Remove(tile);
        }
    }

    private void Tile_OnMouseClick()
    {
        // While a menu is open, a click closes it, deselects the tile and resumes listening. The
        // click is consumed, so it does not also select a tile.
        if (gridState == GridRendererState.IgnoreTileHoverEvent)
        {
            DestroyMenuIfExist();
            gridState = GridRendererState.ListenEvents;
            selectedTile.TileState = TileState.Default;
            ResetHoveredTiles();
            return;
        }

        if (gridState == GridRendererState.ListenEvents)
        {
            SelectTile();
        }
    }

    private enum GridRendererState
    {
        ListenEvents,
        IgnoreTileHoverEvent,
        IgnoreAllTileEvents,
    }
}
