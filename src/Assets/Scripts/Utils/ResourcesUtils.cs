/*
 * Loads sprites and objects from Unity Resources by building folder paths from tile, item and
 * mineral names. Resources.Load returns null when nothing exists at a path, and the string lookup
 * relies on this to fall through its candidate folders.
 */
using Assets.Scripts.Domain;
using Assets.Scripts.Domain.TileItems;
using UnityEngine;

namespace Assets.Scripts.Utils
{
    internal class ResourcesUtils
    {
        #region Resources Folder

        private const string TILE_ITEMS_FOLDER = "tileItems";
        private const string TILES_FOLDER = "tiles";
        private const string ROOTS_FOLDER = "roots";
        private const string SYSTEM_FOLDER = "systems";
        private const string MINERALS_FOLDER = "minerals";
        /// <summary>
        /// Used as a prefix: the plant level is appended directly, so level 3 loads plants\plant3.
        /// </summary>
        private const string PLANT_SPRITE = "plants\\plant";
        #endregion

        #region Load Sprite
        public static Sprite GetTileSprite(Tile tile)
        {
            return GetTileSprite(tile.SpriteName);
        }

        public static Sprite GetTileSprite(string spriteName)
        {
            return Resources.Load<Sprite>($"{TILES_FOLDER}\\{spriteName}");
        }

        public static Object GetSystemsObject()
        {
            return Resources.Load<Object>($"{SYSTEM_FOLDER}\\Systems");
        }

        public static Sprite GetItemSprite(TileItem item)
        {
            // Minerals and roots have their own subfolders; every other item is looked up directly
            // under tileItems by its Name.
            if(item is MineralItem mineralItem)
            {
                return GetMineralSprite(mineralItem);
            }

            if(item is RootItem rootItem)
            {
                return Resources.Load<Sprite>($"{TILE_ITEMS_FOLDER}\\{ROOTS_FOLDER}\\{rootItem.Name}");
            }

            return Resources.Load<Sprite>($"{TILE_ITEMS_FOLDER}\\{item.Name}");
        }

        public static Sprite GetItemSprite(string spriteName)
        {
            // Tries minerals, then tileItems, then the Resources root, then roots, returning the
            // first hit or null when all four miss.
            var sprite = GetMineralSprite(spriteName);
            if (sprite == null)
            {
                sprite = Resources.Load<Sprite>($"{TILE_ITEMS_FOLDER}\\{spriteName}");
            }

            if (sprite == null)
            {
                sprite = Resources.Load<Sprite>($"{spriteName}");
            }

            if(sprite == null)
            {
                return Resources.Load<Sprite>($"{TILE_ITEMS_FOLDER}\\{ROOTS_FOLDER}\\{spriteName}");
            }

            return sprite;
        }

        public static Sprite GetPlantSprite(int level)
        {
            return Resources.Load<Sprite>($"{PLANT_SPRITE}{level}");
        }

        public static Sprite GetMineralSprite(MineralItem mineral)
        {
            return GetMineralSprite(mineral.Name);
        }

        public static Sprite GetMineralSprite(string spriteName) 
        {
            return Resources.Load<Sprite>($"{TILE_ITEMS_FOLDER}\\{MINERALS_FOLDER}\\{spriteName}");
        }

        public static Sprite[] GetAllRootSprites()
        {
            // Loads every sprite in the roots folder, returning an empty array when there are
            // none.
            return Resources.LoadAll<Sprite>($"{TILE_ITEMS_FOLDER}\\{ROOTS_FOLDER}");
        }
        #endregion
    }
}
