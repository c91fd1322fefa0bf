/*
 * Stores a fixed width-by-height array of tiles laid out in unit cells from a world-space origin,
 * and converts between world positions and cell indices. Every SetTile and every Render call
 * raises OnTileValueChanged with the affected tile, and the filtering helpers return the tiles
 * that match a caller's predicate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Domain
{
    public class TileGrid
    {
        public event EventHandler<OnTileChangedEventArgs> OnTileValueChanged;

        public int Width { get; private set; }
        public int Height { get; private set; }

        private Vector3 originPosition;
        private Tile[,] gridArray;

        public TileGrid(int width, int height, Vector3 originPosition, Func<int, int, Tile> createGridObject, bool debugMode)
        {
            Width = width;
            Height = height;
            this.originPosition = originPosition;
            this.gridArray = new Tile[width, height];
            
            for (int x = 0; x < gridArray.GetLength(0); x++)
            {
                for (int y = 0; y < gridArray.GetLength(1); y++)
                {
                    // Events raised while filling reach no one, since nobody can subscribe before
                    // the constructor returns; Render replays every tile for listeners added
                    // afterwards.
                    SetTile(x, y, createGridObject(x, y));
                }
            }

            if (debugMode) // Debug world grid
            {
                for (int x = 0; x < gridArray.GetLength(0); x++)
                {
                    for (int y = 0; y < gridArray.GetLength(1); y++)
                    {
                        // Each cell draws its left and bottom edges for 100 seconds; the two lines
                        // after the loop close the top and right border.
                        Debug.DrawLine(GetWorldPosition(x, y), GetWorldPosition(x, y + 1), Color.white, 100f);
                        Debug.DrawLine(GetWorldPosition(x, y), GetWorldPosition(x + 1, y), Color.white, 100f);
                    }
                }
                Debug.DrawLine(GetWorldPosition(0, height), GetWorldPosition(width, height), Color.white, 100f);
                Debug.DrawLine(GetWorldPosition(width, 0), GetWorldPosition(width, height), Color.white, 100f);
            }
        }

        public Vector3 GetWorldPosition(int x, int y)
        {
            // Cells are one unit wide and the result is the cell's lower-left corner: origin
            // (-5,-3,0) and cell (2,1) give (-3,-2,0).
            return new Vector3(x, y) + originPosition;
        }

        public void SetTile(int x, int y, Tile tile)
        {
            // Out-of-range coordinates are ignored and raise no event.
            if (x >= 0 && y >= 0 && x < Width && y < Height) 
            {
                gridArray[x, y] = tile;
                TriggerGridTileChanged(tile);
            }
               
        }

        public void SetTile(Vector3 worldPos, Tile value)
        {
            GetXY(worldPos, out int x, out int y);
            SetTile(x, y, value);
        }

        public Tile GetTile(int x, int y)
        {
            if (x >= 0 && y >= 0 && x < Width && y < Height)
            {
                return gridArray[x, y];
            }
            else
            {
                return default(Tile);
            }
        }

        public Tile GetTile(Vector3 worldPos)
        {
            GetXY(worldPos, out int x, out int y);
            return GetTile(x, y);
        }

        public void TriggerGridTileChanged(Tile tile)
        {
            if (OnTileValueChanged != null) OnTileValueChanged(this, new OnTileChangedEventArgs(tile));
        }

        public void Render()
        {
            foreach (var tile in this.gridArray)
            {
                this.TriggerGridTileChanged(tile);
            }
        }

        public Tile GetRandomTileWithCriteria(Func<Tile, bool> criteria)
        {
            // The filter is lazy and is rerun by Any, Count and ElementAt, so criteria may be
            // evaluated over the grid up to three times.
            var filteredTiles = gridArray.Cast<Tile>().Where(criteria);
            if (filteredTiles.Any())
            {
                // The integer overload excludes the upper bound, keeping the index within 0 to
                // count minus 1.
                int index = UnityEngine.Random.Range(0, filteredTiles.Count());
                return filteredTiles.ElementAt(index);
            }
            else
            {
                return null;
            }
        }

        public IEnumerable<Tile> GetTilesWithCriteria(Func<Tile, bool> criteria)
        {
            // Lazy: the filter runs again on each enumeration, against the grid as it is at that
            // time.
            return gridArray.Cast<Tile>().Where(criteria);
        }

        private void GetXY(Vector3 worldPos, out int x, out int y)
        {
            // Flooring keeps points just below or left of the origin out of range: x = -0.5 floors
            // to -1 and is rejected, where an int cast would give 0.
            x = Mathf.FloorToInt((worldPos - originPosition).x);
            y = Mathf.FloorToInt((worldPos - originPosition).y);
        }
    }
}
