/*
 * Water sources that yield one unit per Pump call through OnWaterPumped. GroundWaterItem never
 * lowers Quantity, so it can be pumped indefinitely, while WaterPointItem spends one unit per pump
 * and raises OnQuantityReachedZero whenever a pump leaves it at zero or below.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Domain.TileItems
{
    public class GroundWaterItem : WaterItem
    {
        public GroundWaterItem(int quantity) : base("groundwater", "C'est une nappe phréatique !", quantity)
        {
            
        }

        public override void Pump()
        {
            this.OnWaterPumped?.Invoke(1);
        }
    }

    public abstract class WaterItem : QuantityTileItem
    {
        private string name;
        private string description;

        public bool IsRooted { get; private set; }

        public abstract void Pump();
        public Action<int> OnWaterPumped { get; set; }

        public WaterItem(string name, string description, int quantity) : base(quantity)
        {
            this.name = name;
            this.description = description;
        }

        public override string Name => this.name;

        public override string GetDescription()
        {
            return $"{this.description} Il en reste une quantité de {this.Quantity}.";
        }

        public void Root()
        {
            this.IsRooted = true;
        }
    }

    public class WaterPointItem : WaterItem
    {
        private string _name;

        public WaterPointItem(int quantity) : base("waterpoint", "C'est de l'eau !", quantity)
        {
            // Range excludes the upper bound, so the sprite is waterpoint_1 to waterpoint_4; this
            // name overrides the one passed to the base constructor.
            this._name = $"waterpoint_{UnityEngine.Random.Range(1, 5)}";
        }

        public override string Name => _name;

        public override void Pump()
        {
            // Quantity drops before the event, and the check uses <=, so a point created with 0
            // still signals on its first pump.
            this.Quantity--;
            this.OnWaterPumped?.Invoke(1);
            if (this.Quantity <= 0)
            {
                this.OnQuantityReachedZero?.Invoke();
            }
        }
    }
}
