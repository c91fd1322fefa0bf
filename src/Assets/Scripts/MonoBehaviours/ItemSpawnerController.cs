/*
 * Places quantity items on random empty tiles of the grid that a GridRenderer exposes. SpawnAll
 * runs minerals, then leaves, then water. Every category hands each of its wrappers to
 * SpawnItemsFromWrapper, which places a fixed minimum and then one extra item per successful bonus
 * roll. Each placement sets the item on a tile, tells the grid that tile changed, hooks the tile's
 * RemoveItem to the item running out, and raises OnItemSpawned followed by the mineral or water
 * event for the item's type. Filled tiles are excluded from later picks, so the order of wrapper
 * calls decides which items get first choice of tiles.
 */
using Assets.Scripts.Domain;
using Assets.Scripts.Domain.TileItems;
using System;
using UnityEngine;

namespace Assets.Scripts.MonoBehaviours
{
    public class ItemSpawnerController : MonoBehaviour
    {
        [Header("Mineral Wrappers"), Space]
        [SerializeField] MineralSpawnWrapper estherWrapper;
        [SerializeField] MineralSpawnWrapper athalieWrapper;
        [SerializeField] MineralSpawnWrapper andromaqueWrapper;
        [SerializeField] MineralSpawnWrapper mithridateWrapper;
        [Header("Leaf Wrapper"), Space]
        [SerializeField] LeafSpawnWrapper leafWrapper;
        [Header("Water Wrappers"), Space]
        [SerializeField] WaterPointSpawnWrapper waterPointWrapper;
        [SerializeField] GroundWaterSpawnWrapper groundWaterWrapper;

        public Action<MineralItem> OnMineralSpawned { get; set; }
        public Action<WaterItem> OnWaterSpawned { get; set; }
        /// <summary>
        /// Raised for every placed item before OnMineralSpawned or OnWaterSpawned, so a mineral or
        /// water item raises two events.
        /// </summary>
        public Action<TileItem> OnItemSpawned { get; set; }

        public void SpawnAll(GridRenderer gridRenderer)
        {
            SpawnAllMinerals(gridRenderer);
            SpawnLeafs(gridRenderer);
            SpawnWaters(gridRenderer);
        }

        public void SpawnAllMinerals(GridRenderer gridRenderer)
        {
            SpawnItemsFromWrapper(gridRenderer, estherWrapper);
            SpawnItemsFromWrapper(gridRenderer, athalieWrapper);
            SpawnItemsFromWrapper(gridRenderer, andromaqueWrapper);
            SpawnItemsFromWrapper(gridRenderer, mithridateWrapper);
        }

        public void SpawnLeafs(GridRenderer gridRenderer)
        {
            SpawnItemsFromWrapper(gridRenderer, leafWrapper);
        }

        public void SpawnWaters(GridRenderer gridRenderer)
        {
            SpawnItemsFromWrapper(gridRenderer, groundWaterWrapper);    // les items pas accessibles en premier pour pas qu'ils soient pas pris pour les spawn qui sont accessible
            SpawnItemsFromWrapper(gridRenderer, waterPointWrapper);
        }

        private void SpawnItemsFromWrapper<TTileItem>(GridRenderer gridRenderer, BaseSpawnWrapper<TTileItem> spawnWrapper) where TTileItem : QuantityTileItem
        {
            if (gridRenderer == null)
            {
                Debug.LogWarning("Grid Renderer is null", this);
                return;
            }

            TileGrid grid = gridRenderer.GetTileGrid();

            // Example: MinSpawnNumber 3 and BonusSpawnNumber 2 always place 3 items, then 4 or 5
            // depending on how many of the two RollSpawn calls succeed.
            for (int i = 0; i < spawnWrapper.MinSpawnNumber; i++)
            {
                SpawnItemAtARandomValidTile(spawnWrapper, grid);
            }

            for (int i = 0; i < spawnWrapper.BonusSpawnNumber; i++)
            {
                if (!spawnWrapper.RollSpawn())
                    continue;

                SpawnItemAtARandomValidTile(spawnWrapper, grid);
            }
        }

        private void SpawnItemAtARandomValidTile<TTileItem>(BaseSpawnWrapper<TTileItem> spawnWrapper, TileGrid grid) where TTileItem : QuantityTileItem
        {
            // A tile qualifies when it holds no item and its Y lies in the inclusive band from
            // Height times the minimum percentage to Height times the maximum; with Height 40,
            // 0.25 and 0.5 that is Y 10 through 20.
            Tile randomValidTile = grid.GetRandomTileWithCriteria(tile => !tile.HasItem && tile.Y >= grid.Height * spawnWrapper.MinDepthToSpawnPercentage && tile.Y <= grid.Height * spawnWrapper.MaxDepthToSpawnPercentage);

            // The item is built before the tile check so the warning can name it; if no tile is
            // found it is dropped.
            TTileItem spawnedTileItem = spawnWrapper.GetItem();

            // With no free tile in the band nothing is placed and no event fires, but the caller's
            // loop goes on and warns again for each remaining attempt.
            if (randomValidTile == null)
            {
                Debug.LogWarning($"Plus aucune tuile n'est disponible pour spawn un {spawnedTileItem}");
                return;
            }

            randomValidTile.SetItem(spawnedTileItem);

            grid.TriggerGridTileChanged(randomValidTile);

            // Once the item's quantity hits zero the tile removes it itself, with no call back
            // into this controller.
            spawnedTileItem.OnQuantityReachedZero += randomValidTile.RemoveItem;
            OnItemSpawned?.Invoke(spawnedTileItem);

            if (spawnedTileItem is MineralItem mineralItem)
            {
                OnMineralSpawned?.Invoke(mineralItem);
            }

            if (spawnedTileItem is WaterItem waterItem)
            {
                OnWaterSpawned?.Invoke(waterItem);
            }
        }
    }

    [Serializable]
    public class LeafSpawnWrapper : BaseSpawnWrapper<LeafItem>
    {
        public override LeafItem GetItem()
        {
            return new LeafItem(GetRandomQuantity());
        }
    }

    [Serializable]
    public class MineralSpawnWrapper : BaseSpawnWrapper<MineralItem>
    {
        [SerializeField] MineralType spawnType;

        public override MineralItem GetItem()
        {
            int randomQuantity = GetRandomQuantity();

            switch (spawnType)
            {
                case MineralType.Esther:
                    return new EstherMineralItem(randomQuantity);
                case MineralType.Athalie:
                    return new AthalieMineralItem(randomQuantity);
                case MineralType.Andromaque:
                    return new AndromaqueMineralItem(randomQuantity);
                case MineralType.Mithridate:
                    return new MithridateMineralItem(randomQuantity);
                default:
                    return null;
            }
        }
    }

    [Serializable]
    public class WaterPointSpawnWrapper : BaseSpawnWrapper<WaterPointItem>
    {
        public override WaterPointItem GetItem()
        {
            return new WaterPointItem(GetRandomQuantity());
        }
    }

}
