/*
 * Consumable leaf: Consume passes Quantity to OnConsumed, then raises OnQuantityReachedZero
 * without changing Quantity itself.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Domain.TileItems
{
    public class LeafItem : QuantityTileItem, IConsumableItem
    {
        private string _name;

        public LeafItem(int quantity) : base(quantity)
        {
            this._name = $"leaf_{UnityEngine.Random.Range(1, 2)}";
        }

        public override string Name => _name;

        public override string GetDescription()
        {
            return $"C'est une feuille morte (que fait-elle ici ?). La ramassée permettra d'augmenter le nombre de racines de {this.Quantity}.";
        }

        public Action<int> OnConsumed { get; set; }

        public void Consume()
        {
            // OnConsumed runs first, so its listener gets the amount before the removal signal
            // fires.
            this.OnConsumed?.Invoke(this.Quantity);
            this.OnQuantityReachedZero?.Invoke();
        }
    }
}
