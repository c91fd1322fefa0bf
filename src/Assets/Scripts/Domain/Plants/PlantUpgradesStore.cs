/*
 * Pays for stat upgrades: it checks the mineral stock in GameContext, deducts the amount there,
 * records it per stat and mineral, and then raises OnMineralsSpend so PlantBaseStats can recompute
 * the level from the new totals.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Domain.TileItems;

namespace Assets.Scripts.Domain.Plants
{
    public class PlantUpgradesStore
    {
        private PlantBaseStats plantBaseStats;
        /// <summary>
        /// One inner dictionary per stat configured in PlantProgression, keyed by that stat's
        /// linked minerals; a stat or mineral missing from the asset makes the indexers below throw
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<PlantStat, Dictionary<MineralType, int>> mineralsSpendCache;
        GameContext gameContext;

        public Action<PlantStat, MineralType> OnMineralsSpend { get; set; }

        public PlantUpgradesStore(PlantBaseStats baseStats, GameContext context)
        {
            this.gameContext = context;
            this.plantBaseStats = baseStats;
            // Runs while the owning PlantBaseStats is still in its constructor; only
            // progression-backed calls are made on it.
            this.BuildMineralCache();
        }

        public bool SpendMinerals(PlantStat stat, MineralType mineralType, int mineralAmount)
        {
            if (!this.CanSpendMinerals(stat, mineralType, mineralAmount))
            {
                return false;
            }

            // Stock and record are updated before the event, so the level recomputation in the
            // listener sees the new totals.
            this.gameContext.AddMineralQuantity(mineralType, -mineralAmount);
            this.mineralsSpendCache[stat][mineralType] += mineralAmount;
            this.OnMineralsSpend?.Invoke(stat, mineralType);
            return true;
        }

        public int GetMineralsSpendQuantity(PlantStat stat)
        {
            int spendQuantity = 0;
            // Sums every mineral recorded for the stat: 4 Esther and 6 Athalie give 10.
            foreach (int mineralSpendQuantity in this.GetMineralsSpend(stat))
            {
                spendQuantity += mineralSpendQuantity;
            }

            return spendQuantity;
        }

        public int GetMineralsSpendQuantity(PlantStat stat, MineralType mineralType)
        {
            return this.mineralsSpendCache[stat][mineralType];
        }

        private void BuildMineralCache()
        {
            this.mineralsSpendCache = new Dictionary<PlantStat, Dictionary<MineralType, int>>();
            foreach (PlantStat stat in plantBaseStats.GetAllStats())
            {
                var mineralCache = new Dictionary<MineralType, int>();
                foreach (MineralType type in plantBaseStats.GetMineralTypes(stat))
                {
                    // A mineral listed twice for a stat collapses into one zero-initialised entry.
                    if (!mineralCache.ContainsKey(type))
                    {
                        mineralCache[type] = 0;
                    }
                }

                this.mineralsSpendCache[stat] = mineralCache;
            }
        }

        private IEnumerable<int> GetMineralsSpend(PlantStat stat)
        {
            var mineralQuantityCache = this.mineralsSpendCache[stat];
            foreach (int spendQuantity in mineralQuantityCache.Values)
            {
                yield return spendQuantity;
            }
        }

        private bool CanSpendMinerals(PlantStat stat, MineralType mineralType, int mineralAmount)
        {
            int availableQuantity = this.gameContext.GetMineralQuantity(mineralType);
            // The stat plays no part in the check, and an unknown mineral type reads as 0 stock,
            // so for it only amounts of 0 or less pass.
            return mineralAmount <= availableQuantity;
        }
    }
}
