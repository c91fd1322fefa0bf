namespace Assets.Scripts.Domain.TileItems
{
    /// <summary>
    /// An item that a growing root uses up when it takes the tile.
    /// </summary>
    public interface IConsumableItem
    {
        void Consume();
    }
}
