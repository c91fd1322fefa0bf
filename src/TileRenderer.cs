/*
 * Draws one grid tile in layers (ground, grass, item, fog and a selection overlay) and plays its
 * feedback. SetTile binds the Tile and subscribes to item changes, Setup supplies the GameContext
 * that hover checks need, and RefreshUI redraws the sprites from tile data. FixedUpdate tints the
 * overlay from the tile state. For mineral or water items, mining and pumping bounce the item
 * sprite, play a sound and spawn VFX between this tile and a rooted neighbour chosen by
 * GetNeighbourRenderer.
 */
using Assets.Scripts.Domain;
using Assets.Scripts.Domain.TileItems;
using Assets.Scripts.MonoBehaviours;
using Assets.Scripts.Utils;
using DG.Tweening;
using System;
using System.Linq;
using UnityEngine;

public class TileRenderer : MousableObject2D
{
    [SerializeField]
    SpriteRenderer spriteRenderer;
    [SerializeField]
    SpriteRenderer grassRenderer;
    [SerializeField]
    SpriteRenderer itemRenderer;
    [SerializeField]
    SpriteRenderer fogRenderer;
    [SerializeField]
    SpriteRenderer selectionLayerRenderer;
    [Space][Header("Feedbacks")]
    [SerializeField]
    VFXSpawner miningMovementVFX;
    [SerializeField]
    VFXSpawner miningStaticVFX;
    [SerializeField]
    VFXSpawner waterMovementVFX;
    [SerializeField]
    VFXSpawner waterStaticVFX;
    [SerializeField]
    SFXPlayer growRootSFX;
    [SerializeField]
    SFXPlayer mineralSFX;
    [SerializeField]
    SFXPlayer waterSFX;
    private Color originalSpriteColor;
    private GameContext gameContext;
    public Tile Tile { get; private set; }
    /// <summary>
    /// Every VFX spawn point for this tile, including those neighbours use, comes from the mining
    /// movement spawner's position.
    /// </summary>
    public Vector3 VFXPosition => miningMovementVFX.transform.position;
    public bool HasFog { get; private set; }
    /// <summary>
    /// X and Y read 0 while no Tile is set.
    /// </summary>
    public int X => Tile?.X ?? 0;
    public int Y => Tile?.Y ?? 0;

    public int DistanceTo(Tile otherTile)
        => Tile.DistanceTo(otherTile);

    private void Start()
    {
        // The overlay's starting color, restored whenever the tile is neither selected nor
        // hovered.
        originalSpriteColor = selectionLayerRenderer.color;
    }

    public void Setup(GameContext context)
    {
        gameContext = context;
    }

    public void FixedUpdate()
    {
        // Tile is read without a null check, so SetTile must run before the first physics step,
        // and the hover case also needs Setup for gameContext.
        switch (Tile.TileState)
        {
            case TileState.Selected:
                // Selected only changes the color, so the overlay keeps whichever sprite hover
                // last set.
                selectionLayerRenderer.color = new Color(1, 1, 1, 0.6f);
                break;
            case TileState.Hover:

                // This returns rather than breaks, so rooted or fogged tiles keep the overlay
                // exactly as it was on the previous step.
                if (Tile.IsRooted || HasFog)
                    return;

                // The normal selection sprite shows only when the tile can grow and the context
                // allows using a root; otherwise the error sprite shows.
                if (Tile.CanGrow() && gameContext.CanUseRoot())
                {
                    selectionLayerRenderer.sprite = Resources.Load<Sprite>("selection");
                    selectionLayerRenderer.color = new Color(1, 1, 1, 1);
                    break;
                }
                selectionLayerRenderer.sprite = Resources.Load<Sprite>("selection-error");
                selectionLayerRenderer.color = new Color(1, 1, 1, 1);
                break;
            default:
                selectionLayerRenderer.color = originalSpriteColor;
                break;
        }
    }

    private void HandleRootVFX()
    {
        // Runs on every item change, so the grow sound plays each time a RootItem is set.
        if (Tile.Item is RootItem)
        {
            growRootSFX.PlaySFX();
        }
    }

    private void HandleBounceVFX()
    {
        if (Tile.Item is MineralItem mineralItem)
        {
            // These subscriptions are added each time an item is set. Mining a piece both bounces
            // the item sprite and plays the mineral sound.
            mineralItem.OnPieceMined += (mineralType) =>
            {
                BouncedRenderer();
            };

            mineralItem.OnPieceMined += (mineralType) =>
            {
                mineralSFX.PlaySFX();
            };

            // OnMineralMined is raised on the shared GameController for any tile, so every
            // subscribed renderer runs UpdateMiningVFX and matches by item reference.
            StaticInstance<GameController>.Instance.OnMineralMined += UpdateMiningVFX;
        }
        if (Tile.Item is WaterItem waterItem)
        {
            waterItem.OnWaterPumped += (quantity) =>
            {
                BouncedRenderer();
            };

            waterItem.OnWaterPumped += (quantity) =>
            {
                waterSFX.PlaySFX();
            };

            StaticInstance<GameController>.Instance.OnWaterAbsorbed += UpdateWaterVFX;
        }
    }

    private void UpdateWaterVFX(GridRenderer renderer, WaterItem waterItem)
    {
        // Only the renderer whose tile holds this exact WaterItem reacts to the shared event.
        if (Tile.Item == waterItem)
        {
            var neighbourTileRenderer = GetNeighbourRenderer(renderer);
            if (neighbourTileRenderer == null)
                return;
            // Static VFX spawns at this tile and movement VFX at the neighbour; when no neighbour
            // is found, neither spawns.
            waterStaticVFX.SpawnVFX(VFXPosition);
            waterMovementVFX.SpawnVFX(neighbourTileRenderer.VFXPosition);
        }
    }

    private void UpdateMiningVFX(GridRenderer renderer, MineralItem mineralItem)
    {
        if (Tile.Item == mineralItem)
        {
            var neighbourTileRenderer = GetNeighbourRenderer(renderer);

            if (neighbourTileRenderer == null)
                return;

            miningMovementVFX.SpawnVFX(neighbourTileRenderer.VFXPosition);
            miningStaticVFX.SpawnVFX(VFXPosition);
        }
    }

    private TileRenderer GetNeighbourRenderer(GridRenderer renderer)
    {
        // Picks one rooted neighbour as the VFX target. A single side maps directly. For
        // combinations the checks fix the choice: Top|Left gives (X, Y+1) and Bottom|Left gives
        // (X-1, Y). All fifteen non-empty combinations of the four sides are listed, and any other
        // value returns null.
        SideType neighbours = Tile.RootedSides;
        if (neighbours == SideType.Bottom)
        {
            return renderer.GetTileRendererFromPos(X, Y - 1);
        }

        if (neighbours == SideType.Top)
        {
            return renderer.GetTileRendererFromPos(X, Y + 1);
        }

        if (neighbours == SideType.Left)
        {
            return renderer.GetTileRendererFromPos(X - 1, Y);
        }

        if (neighbours == SideType.Right)
        {
            return renderer.GetTileRendererFromPos(X + 1, Y);
        }

        if (neighbours == (SideType.Top | SideType.Bottom))
        {
            return renderer.GetTileRendererFromPos(X, Y + 1);
        }

        if (neighbours == (SideType.Right | SideType.Left))
        {
            return renderer.GetTileRendererFromPos(X + 1, Y);
        }

        if (neighbours == (SideType.Top | SideType.Left))
        {
            return renderer.GetTileRendererFromPos(X, Y + 1);
        }

        if (neighbours == (SideType.Top | SideType.Right))
        {
            return renderer.GetTileRendererFromPos(X, Y + 1);
        }

        if (neighbours == (SideType.Bottom | SideType.Left))
        {
            return renderer.GetTileRendererFromPos(X - 1, Y);
        }

        if (neighbours == (SideType.Right | SideType.Bottom))
        {
            return renderer.GetTileRendererFromPos(X, Y - 1);
        }

        if (neighbours == (SideType.Top | SideType.Right | SideType.Left))
        {
            return renderer.GetTileRendererFromPos(X, Y + 1);
        }

        if (neighbours == (SideType.Top | SideType.Right | SideType.Bottom))
        {
            return renderer.GetTileRendererFromPos(X, Y - 1);
        }

        if (neighbours == (SideType.Right | SideType.Bottom | SideType.Left))
        {
            return renderer.GetTileRendererFromPos(X - 1, Y);
        }

        if (neighbours == (SideType.Top | SideType.Bottom | SideType.Left))
        {
            return renderer.GetTileRendererFromPos(X, Y - 1);
        }

        if (neighbours == (SideType.Top | SideType.Right | SideType.Bottom | SideType.Left))
        {
            return renderer.GetTileRendererFromPos(X, Y + 1);
        }

        return null;
    }

    private void BouncedRenderer()
    {
        // Scale goes 1 → 1.2 → 0.8 → 1.2 → 0.8 → 1 over 0.2 + 0.1 + 0.1 + 0.1 + 0.2 = 0.7 s, with
        // each tween appended so they run one after another.
        Sequence s = DOTween.Sequence();

        Tween tween1 = itemRenderer.transform.DOScale(Vector3.one * 1.2f, 0.2f);
        Tween tween2 = itemRenderer.transform.DOScale(Vector3.one * 0.8f, 0.1f);
        Tween tween3 = itemRenderer.transform.DOScale(Vector3.one * 1.2f, 0.1f);
        Tween tween4 = itemRenderer.transform.DOScale(Vector3.one * 0.8f, 0.1f);
        Tween tween5 = itemRenderer.transform.DOScale(Vector3.one, 0.2f);

        s.Append(tween1);
        s.Append(tween2);
        s.Append(tween3);
        s.Append(tween4);
        s.Append(tween5);

        s.Play();
    }

    public void SetFog(bool hasFog)
    {
        // Only stored here: the fog layer changes on the next RefreshUI, and FixedUpdate reads
        // this to skip hover feedback.
        HasFog = hasFog;
    }

    public void SetTile(Tile tile)
    {
        Tile = tile;

        // Both handlers run on every item change, in subscription order: bounce setup first, then
        // the root sound.
        tile.OnSetTileItem += (item) =>
        {
            HandleBounceVFX();
        };

        tile.OnSetTileItem += (item) =>
        {
            HandleRootVFX();
        };
    }

    public void RefreshUI()
    {
        // The ground sprite is chosen from the whole Tile and the grass sprite by name; grass and
        // fog visibility follow Tile.HasGrass and HasFog.
        spriteRenderer.sprite = ResourcesUtils.GetTileSprite(Tile);
        grassRenderer.sprite = ResourcesUtils.GetTileSprite(Tile.GrassSpriteName);
        SetItemRenderer();
        grassRenderer.gameObject.SetActive(Tile.HasGrass);
        fogRenderer.gameObject.SetActive(HasFog);
    }

    private void SetItemRenderer()
    {
        // Root items take their sprite, flips and rotation from the tile's rooted sides.
        if (Tile.Item is RootItem)
        {
            var spriteSettings = GetSpriteSettings();
            itemRenderer.sprite = spriteSettings.Sprite;
            itemRenderer.flipX = spriteSettings.FlipX;
            itemRenderer.flipY = spriteSettings.FlipY;
            itemRenderer.transform.rotation = Quaternion.Euler(spriteSettings.Rotation);
            return;
        }

        // Only the sprite is replaced here; flip and rotation keep their current values.
        itemRenderer.sprite = ResourcesUtils.GetItemSprite(Tile.Item);
    }

    /// <summary>
    /// Holds a sprite, two flips and a Z rotation; Rotation stays Vector3.zero when a constructor
    /// without it is used, and Euler turns that into no rotation.
    /// </summary>
    private class SpriteSettings
    {
        public Sprite Sprite { get; private set; }
        public bool FlipX { get; private set; }
        public bool FlipY { get; private set; }
        public Vector3 Rotation { get; private set; }

        /// <summary>
        /// Loads the sprite by name rather than taking one.
        /// </summary>
        public SpriteSettings(string spriteName, bool flipX, bool flipY)
        {
            Sprite = ResourcesUtils.GetItemSprite(spriteName);
            FlipX = flipX;
            FlipY = flipY;
        }

        public SpriteSettings(Sprite sprite, bool flipX, bool flipY) 
        {
            Sprite = sprite;
            FlipX = flipX;
            FlipY = flipY;
        }

        public SpriteSettings(Sprite sprite, bool flipX, bool flipY, Vector3 rotation) : this(sprite, flipX, flipY) 
        {
            Rotation = rotation;
        }
    }

    private SpriteSettings GetSpriteSettings()
    {
        // The prefix follows the rooted sides: root_1_ for one side, root_2_ for two opposite,
        // root_3_ for two adjacent, root_4_ for three and root_5_ for all four. Variants are
        // turned by Z rotation or flips; for example, Right alone rotates root_1_ by -90, and
        // Top|Right flips root_3_ on X.
        SideType neighbours = Tile.RootedSides;

        if (neighbours == SideType.Left)
        {
            return new SpriteSettings(GetRandomRootSprite("root_1_"), false, false, new Vector3(0, 0, 90));
        }

        if (neighbours == SideType.Right)
        {
            return new SpriteSettings(GetRandomRootSprite("root_1_"), false, false, new Vector3(0, 0, -90));
        }

        if (neighbours == SideType.Bottom)
        {
            return new SpriteSettings(GetRandomRootSprite("root_1_"), false, false, new Vector3(0, 0, 180));
        }

        if (neighbours == (SideType.Top | SideType.Bottom))
        {
            return new SpriteSettings(GetRandomRootSprite("root_2_"), false, false);
        }

        if (neighbours == (SideType.Right | SideType.Left))
        {
            return new SpriteSettings(GetRandomRootSprite("root_2_"), false, false, new Vector3(0, 0, 90));
        }

        if (neighbours == (SideType.Top | SideType.Left))
        {
            return new SpriteSettings(GetRandomRootSprite("root_3_"), false, false);
        }

        if (neighbours == (SideType.Top | SideType.Right))
        {
            return new SpriteSettings(GetRandomRootSprite("root_3_"), true, false);
        }

        if (neighbours == (SideType.Bottom | SideType.Left))
        {
            return new SpriteSettings(GetRandomRootSprite("root_3_"), false, true);
        }

        if (neighbours == (SideType.Right | SideType.Bottom))
        {
            return new SpriteSettings(GetRandomRootSprite("root_3_"), true, true);
        }

        if (neighbours == (SideType.Top | SideType.Right | SideType.Left))
        {
            return new SpriteSettings(GetRandomRootSprite("root_4_"), false, false);
        }

        if (neighbours == (SideType.Top | SideType.Right | SideType.Bottom))
        {
            return new SpriteSettings(GetRandomRootSprite("root_4_"), false, false, new Vector3(0, 0, -90));
        }

        if (neighbours == (SideType.Right | SideType.Bottom | SideType.Left))
        {
            return new SpriteSettings(GetRandomRootSprite("root_4_"), false, true);
        }

        if (neighbours == (SideType.Top | SideType.Bottom | SideType.Left))
        {
            return new SpriteSettings(GetRandomRootSprite("root_4_"), false, false, new Vector3(0, 0, 90));
        }

        if (neighbours == (SideType.Top | SideType.Right | SideType.Bottom | SideType.Left))
        {
            return new SpriteSettings(GetRandomRootSprite("root_5_"), false, false);
        }

        // Top alone has no case of its own and lands here with root_1_ unrotated, as does any
        // unlisted value.
        return new SpriteSettings(GetRandomRootSprite("root_1_"), false, false);
    }

    private Sprite GetRandomRootSprite(string rootPrefix)
    {
        // Case-insensitive prefix match over all root sprites. Int Random.Range excludes count, so
        // with 3 matches the index is 0, 1 or 2. At least one sprite must match, since
        // ElementAt(0) on an empty sequence throws.
        var allRoots = ResourcesUtils.GetAllRootSprites()
                                    .Where(r => r.name.StartsWith(rootPrefix, System.StringComparison.InvariantCultureIgnoreCase));
        int count = allRoots.Count();
        int randomNumber = UnityEngine.Random.Range(0, count);
        return allRoots.ElementAt(randomNumber);
    }
}
