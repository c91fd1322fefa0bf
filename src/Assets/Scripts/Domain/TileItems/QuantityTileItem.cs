/*
 * Base for items holding a countable stock; subclasses lower Quantity and raise
 * OnQuantityReachedZero themselves, and IsEmpty also counts negative stock as empty.
 */
using System;

namespace Assets.Scripts.Domain.TileItems
{
    public abstract class QuantityTileItem : TileItem
    {
        public int Quantity { get; protected set; }

        public Action OnQuantityReachedZero { get; set; }

        public QuantityTileItem(int quantity)
        {
            this.Quantity = quantity;
        }

        public bool IsEmpty => this.Quantity <= 0;
    }
}
