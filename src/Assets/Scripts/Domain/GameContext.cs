/*
 * Holds the run state: root count, water level and cap, mining speed, sight range and a stock per
 * mineral, each change announced through its own callback. Mining speed, sight and the water cap
 * are read from PlantBaseStats, which the constructor builds with this context so its upgrade
 * store can spend from the stock here. When a stat levels up, the handler wired in the constructor
 * rereads those three values and grants roots. Progress therefore flows from spending minerals,
 * through the stat level, back into this object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Domain.Plants;
using Assets.Scripts.Domain.TileItems;
using Assets.Scripts.MonoBehaviours.Plants;


namespace Assets.Scripts.Domain
{
    public class GameContext
    {
        /// <summary>
        /// Keyed by the four types seeded in the constructor; no other key is ever added, so other
        /// types read as zero or are ignored.
        /// </summary>
        private Dictionary<MineralType, int> mineralQuantities;
        private int rootNumber;
        private int tileVisionRange;
        private int waterAmount;
        private int maxWaterAmount;
        private float miningSpeed;
        private int rootsPerUpgrade;

        /// <summary>
        /// Each callback here receives the new value in both arguments, except
        /// OnWaterAmountChanged, whose first argument is the requested value before capping.
        /// </summary>
        public System.Action<MineralType, int> OnMineralQuantityChanged { get; set; }

        public System.Action<int, int> OnRootNumberChanged { get; set; }

        public System.Action<float, float> OnMiningProductionChanged { get; set; }
        public System.Action<int, int> OnTileVisionChanged { get; set; }
        public System.Action<int, int> OnWaterAmountChanged { get; set; }

        public System.Action<int, int> OnMaxWaterAmountChanged { get; set; }

        public System.Action<int, int> OnRootsByUpgradeChanged { get; set; }

        public int RootNumber
        {
            get => rootNumber;
            set
            {
                rootNumber = value;
                this.OnRootNumberChanged?.Invoke(value, rootNumber);
            }
        }

        public float MiningSpeed
        {
            get => miningSpeed;
            private set
            {
                miningSpeed = value;
                this.OnMiningProductionChanged?.Invoke(value, miningSpeed);
            }
        }

        public int TileVisionRange
        {
            get => tileVisionRange;
            private set
            {
                tileVisionRange = value;
                this.OnTileVisionChanged?.Invoke(value, tileVisionRange);
            }
        }

        public int WaterAmount
        {
            get => waterAmount;
            set
            {
                // Only the upper bound is applied: with a cap of 10, setting 15 stores 10 and
                // reports (15, 10); a negative value is stored as given.
                int adjustedValue = Math.Min(this.MaxWaterAmount, value);
                waterAmount = adjustedValue;
                OnWaterAmountChanged?.Invoke(value, adjustedValue);
            }
        }

        public int MaxWaterAmount
        {
            get => maxWaterAmount;
            set
            {
                maxWaterAmount = value;
                // Lowering the max does not trim the water already stored.
                OnMaxWaterAmountChanged?.Invoke(value, maxWaterAmount);
            }
        }

        public int RootsPerUpgrade
        {
            get => rootsPerUpgrade;
            set
            {
                this.rootsPerUpgrade = value;
                this.OnRootsByUpgradeChanged?.Invoke(value, rootsPerUpgrade);
            }
        }

        public PlantBaseStats PlantBaseStats { get; private set; }

        public GameContext(int rootNumber, int rootPerUpgrade, PlantProgression progression)
        {
            // No setter called in this constructor reaches a listener, because callbacks can only
            // be attached after the constructor returns.
            this.RootNumber = rootNumber;
            this.RootsPerUpgrade = rootPerUpgrade;

            this.mineralQuantities = new Dictionary<MineralType, int> {
                {MineralType.Esther, 0},
                {MineralType.Athalie, 0},
                {MineralType.Andromaque, 0},
                {MineralType.Mithridate, 0},
            };

            // Passing this lets the upgrade store later deduct spent minerals from the stock
            // created above.
            this.PlantBaseStats = new PlantBaseStats(progression, this);

            this.MiningSpeed = this.PlantBaseStats.GetStat(PlantStat.MiningSpeed);
            this.TileVisionRange = (int)this.PlantBaseStats.GetStat(PlantStat.Sight);
            // The cap is set before the level so the clamp in WaterAmount compares against the new
            // cap; the other way round, water would be capped at the default 0.
            this.MaxWaterAmount = (int)this.PlantBaseStats.GetStat(PlantStat.WaterMaxLevel);
            this.WaterAmount = (int)this.PlantBaseStats.GetStat(PlantStat.WaterMaxLevel);

            this.PlantBaseStats.OnLevelUp += (newLevel, stat) =>
            {
                this.MiningSpeed = this.PlantBaseStats.GetStat(PlantStat.MiningSpeed);
                this.TileVisionRange = (int)this.PlantBaseStats.GetStat(PlantStat.Sight);
                this.MaxWaterAmount = (int)this.PlantBaseStats.GetStat(PlantStat.WaterMaxLevel);
                // Every level-up grants rootsPerUpgrade roots, and a Growth level-up adds the
                // Growth value of the new level as well: with 2 per upgrade and a Growth value of
                // 3 the count rises by 5 and OnRootNumberChanged fires twice.
                this.RootNumber += rootsPerUpgrade;
                if (stat == PlantStat.Growth)
                {
                    this.RootNumber += (int)this.PlantBaseStats.GetStat(PlantStat.Growth);
                }
            };
        }

        public IEnumerable<MineralType> GetMinerals()
        {
            foreach (MineralType mineral in this.mineralQuantities.Keys)
            {
                yield return mineral;
            }
        }

        public int GetMineralQuantity(MineralType item)
        {
            if (this.mineralQuantities.ContainsKey(item))
            {
                return this.mineralQuantities[item];
            }

            return 0;
        }

        public void AddMineralQuantity(MineralType item, int quantityToAdd)
        {
            // Types outside the seeded four are dropped without a callback. Negative amounts
            // subtract, which is how PlantUpgradesStore pays for upgrades; no floor at zero is
            // applied here.
            if (this.mineralQuantities.ContainsKey(item))
            {
                this.mineralQuantities[item] += quantityToAdd;
                this.OnMineralQuantityChanged?.Invoke(item, this.mineralQuantities[item]);
            }
        }

        public bool CanUseRoot()
        {
            return this.RootNumber > 0;
        }
    }
}
