/*
 * Event payload carrying the tile that TileGrid reports through OnTileValueChanged.
 */
using System;

namespace Assets.Scripts.Domain
{
    public class OnTileChangedEventArgs : EventArgs
    {
        public Tile Tile { get; private set; }

        public OnTileChangedEventArgs(Tile tile)
        {
            Tile = tile;
        }
    }
}
