/*
 * Mineral deposits mined piece by piece: each Mine call subtracts the mining speed from a
 * resistance counter, and when it drops to zero or below, one unit of Quantity is taken and
 * OnPieceMined reports the mineral type. The four concrete types differ only in name, description,
 * MineralType and base resistance, so a harder deposit needs more calls or a higher speed per
 * piece.
 */
using System;

namespace Assets.Scripts.Domain.TileItems
{
    public class AndromaqueMineralItem : MineralItem
    {
        public AndromaqueMineralItem(int quantity) : base("Andromaque", "Un gisement d'andromaque se trouve ici.", quantity, 20f) { }

        public override MineralType MineralType => MineralType.Andromaque;
    }

    public class AthalieMineralItem : MineralItem
    {
        public AthalieMineralItem(int quantity) : base("Athalie", "Un gisement d'athalie se trouve ici.", quantity, 12f) { }

        public override MineralType MineralType => MineralType.Athalie;
    }

    public class EstherMineralItem : MineralItem 
    {
        public EstherMineralItem(int quantity) : base("Esther", "Un gisement d'esther se trouve ici.", quantity, 5f) { }

        public override MineralType MineralType => MineralType.Esther;
    }

    public abstract class MineralItem : QuantityTileItem
    {
        private string name;
        private string description;
        public float BaseResistance { get; private set; }
        public float RemainingResistance { get; private set; }
        public bool IsRooted { get; private set; }

        public abstract MineralType MineralType { get; }

        public Action<MineralType> OnPieceMined { get; set; }

        public MineralItem(string name, string description, int quantity, float resistance) : base(quantity)
        {
            this.name = name;
            this.description = description;
            this.BaseResistance = resistance;
            this.RemainingResistance = this.BaseResistance;
        }

        public override string Name => this.name;

        public override string GetDescription()
        {
            return $"{this.description} Il en reste une quantité de {this.Quantity}.";
        }

        public virtual void Root()
        {
            this.IsRooted = true;
        }

        public bool Mine(float miningSpeed)
        {
            // Esther (resistance 5) at speed 2 goes 3, 1, -1 and yields a piece on the third call;
            // the surplus is dropped on reset, and at most one piece comes per call however high
            // the speed.
            this.RemainingResistance -= miningSpeed;
            if (this.RemainingResistance <= 0)
            {
                this.Quantity--;
                this.OnPieceMined?.Invoke(this.MineralType);

                if (this.Quantity > 0)
                {
                    this.RemainingResistance = this.BaseResistance;
                }
                else
                {
                    // On the last piece resistance is not reset, and OnQuantityReachedZero signals
                    // that the deposit is exhausted.
                    this.OnQuantityReachedZero?.Invoke();
                }

                return true;
            }

            return false;
        }
    }

    public class MithridateMineralItem : MineralItem
    {
        public MithridateMineralItem(int quantity) : base("Mithridate", "Un gisement de mithridate se trouve ici.", quantity, 40f) { }

        public override MineralType MineralType => MineralType.Mithridate;
    }
}
