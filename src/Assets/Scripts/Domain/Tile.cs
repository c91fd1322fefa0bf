/*
 * One grid cell: fixed coordinates, a display state, sprite names, side flags marking rooted
 * neighbours, and the item it holds, with NoItem standing in when empty. Item changes reach
 * listeners through two separate callbacks, and CanGrow combines the item and rooted-side checks
 * to decide whether a root may spread here.
 */
using System;
using Assets.Scripts.Domain.TileItems;
using UnityEngine;

namespace Assets.Scripts.Domain
{
    public class Tile
    {
        public Action<TileItem> OnTileChanged; 
        public Action<TileItem> OnSetTileItem;

        public int X { get; private set; }
        public int Y { get; private set; }

        public TileState TileState { get; set; }

        public TileItem Item { get; private set; }
        public string SpriteName { get; set; }

        public string GrassSpriteName { get; private set; }

        public SideType RootedSides;

        public bool HasItem => this.Item?.GetType() != typeof(NoItem);

        public bool HasGrass { get; set; }

        public Vector2 Vector2 { get; set; }

        public bool IsRooted => this.Item?.GetType() == typeof(RootItem);

        public Tile(string spriteName, int x, int y) : this(spriteName, x, y, null)
        {
        }

        public Tile(string spriteName, int x, int y, TileItem tileItem)
        {
            // Vector2 starts out matching x and y, but its public setter lets it be reassigned
            // independently of X and Y.
            this.Vector2 = new Vector2(x, y);
            this.SpriteName = spriteName;
            this.HasGrass = false;
            // Unity's integer Random.Range excludes the upper bound, giving grass_1 to grass_3.
            int indexGrass = UnityEngine.Random.Range(1, 4);
            this.GrassSpriteName = $"grass_{indexGrass}";

            this.X = x;
            this.Y = y;
            this.TileState = TileState.Default;
            this.Item = tileItem ?? new NoItem();
        }

        /// <summary>
        /// Manhattan distance: from (1,2) to (4,0) it is 3 + 2 = 5.
        /// </summary>
        public int DistanceTo(Tile tile) => Math.Abs(tile.X - this.X) + Math.Abs(tile.Y - this.Y);

        public void SetItem(TileItem item)
        {
            this.Item = item;
            // SetItem and RemoveItem raise different callbacks, so a listener on only one of them
            // misses the other kind of change.
            this.OnSetTileItem?.Invoke(item);
        }

        public void RemoveItem()
        {
            this.Item = new NoItem();
            this.OnTileChanged?.Invoke(this.Item);
        }

        public override string ToString()
            => $"Tuile de type '{this.SpriteName}' (X:{this.X} ; Y:{this.Y}) contenant '{this.Item}'";

        public bool CanGrow()
        {
            // Growth needs an empty or consumable item and at least one rooted side.
            return (!HasItem || this.Item is IConsumableItem) && IsNextToRootedTile();
        }

        public bool IsNextToRootedTile()
        {
            return (int)this.RootedSides > 0;
        }
    }
}
