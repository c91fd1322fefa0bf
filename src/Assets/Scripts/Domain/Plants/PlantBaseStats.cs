/*
 * Tracks the current level of each plant stat and turns minerals spent through its
 * PlantUpgradesStore into level changes. Every spend raises OnMineralsSpend, the level is
 * recomputed from the stat's total spending against the per-level costs in PlantProgression, and
 * OnLevelUp fires when the level moved; GameContext listens to that event. Stat values and costs
 * are looked up for the current level on each call, so they follow level changes without extra
 * bookkeeping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Domain.TileItems;
using Assets.Scripts.MonoBehaviours.Plants;
using UnityEngine;

namespace Assets.Scripts.Domain.Plants
{
    public class PlantBaseStats
    {
        private PlantProgression plantProgression;
        /// <summary>
        /// Each of the four stats starts at level 1, and levels depend only on spending totals, not
        /// on the order of spends.
        /// </summary>
        private Dictionary<PlantStat, int> statLevels;

        public PlantUpgradesStore PlantUpgradesStore { get; private set; }
        public Action<int, PlantStat> OnLevelUp { get; set; }

        public PlantBaseStats(PlantProgression progression, GameContext context)
        {
            this.plantProgression = progression;
            // The store's constructor calls back into GetAllStats and GetMineralTypes, so
            // plantProgression must be assigned before this line; statLevels is not needed yet.
            this.PlantUpgradesStore = new PlantUpgradesStore(this, context);
            this.PlantUpgradesStore.OnMineralsSpend += this.OnMineralSpendQuantityUpdated;
            this.statLevels = new Dictionary<PlantStat, int>
            {
                { PlantStat.MiningSpeed, 1 },
                { PlantStat.Sight, 1 },
                { PlantStat.WaterMaxLevel, 1 },
                { PlantStat.Growth, 1 },
            };
        }

        public int GetStatMaxLevel(PlantStat stat)
        {
            return this.plantProgression.GetMaxLevel(stat);
        }

        public IEnumerable<PlantStat> GetAllStats()
        {
            return this.plantProgression.GetAllStats();
        }

        public float GetStat(PlantStat stat)
        {
            int level = GetCurrentStatLevel(stat);
            // PlantProgression returns 0 for a stat missing from the asset and the last configured
            // value for a level past the end.
            return this.plantProgression.GetStat(stat, level);
        }

        /// <summary>
        /// Null beyond the max level.
        /// </summary>
        public float? GetStatAtLevel(PlantStat stat, int level)
        {
            if (level > GetStatMaxLevel(stat))
            {
                return null;
            }

            return this.plantProgression.GetStat(stat, level);
        }

        public int GetMineralRequired(PlantStat stat, MineralType mineralType)
        {
            // Cost of the current level, which the stat's combined spending must reach to move
            // past it: with costs 10 and 30 and 15 spent, the level is 2 and this returns 30.
            int level = GetCurrentStatLevel(stat);
            return this.plantProgression.GetMineralRequired(stat, mineralType, level);
        }

        public IEnumerable<MineralType> GetMineralTypes(PlantStat stat)
        {
            return plantProgression.GetMineralsByStat(stat);
        }

        public IEnumerable<PlantStat> GetPlantsStats(MineralType mineralType)
        {
            return plantProgression.GetStatsByMineral(mineralType);
        }

        public int GetCurrentStatLevel(PlantStat stat)
        {
            return !this.statLevels.ContainsKey(stat) ? 1 : this.statLevels[stat];
        }

        public bool IsLastLevel(PlantStat stat)
        {
            // The indexer throws KeyNotFoundException for a stat missing from statLevels; equality
            // suffices because CalculateLevel never returns more than the max level.
            int currentLevel = this.statLevels[stat];
            int maxLevel = this.plantProgression.GetMaxLevel(stat);
            return currentLevel == maxLevel;
        }

        public bool IsLastLevelOrExceed(PlantStat stat, int level)
        {
            // Tests the level passed in, not the current one.
            int maxLevel = this.plantProgression.GetMaxLevel(stat);
            return level >= maxLevel;
        }

        private void OnMineralSpendQuantityUpdated(PlantStat plantStat, MineralType mineralType)
        {
            if (!this.statLevels.ContainsKey(plantStat)) return;
            // Spending several levels' worth at once moves the level in one step and fires
            // OnLevelUp once: with costs 10, 30 and 50, going from 5 to 35 spent jumps from level
            // 1 to 3.
            int previousStatValue = this.statLevels[plantStat];
            int newStatValue = this.CalculateLevel(plantStat);
            this.statLevels[plantStat] = newStatValue;
            if (previousStatValue != newStatValue)
            {
                OnLevelUp?.Invoke(newStatValue, plantStat);
            }
        }

        /// <summary>
        /// Level is the first one whose own cost exceeds the total spent. Costs are per-level, not
        /// cumulative: with costs 10 and 30, spending 15 gives level 2, and spending 30 or more
        /// stays at the max level.
        /// </summary>
        private int CalculateLevel(PlantStat stat)
        {
            int mineralsSpendQuantity = this.PlantUpgradesStore.GetMineralsSpendQuantity(stat);
            int maxLevel = this.plantProgression.GetMaxLevel(stat);
            for (int level = 1; level <= maxLevel; level++)
            {
                int requiredMineral = 0;
                // Costs of all minerals linked to the stat are added and compared with the
                // combined spending on them, so only the sum matters, not the split between types.
                foreach (MineralType mineralType in this.plantProgression.GetMineralsByStat(stat))
                {
                    requiredMineral += this.plantProgression.GetMineralRequired(stat, mineralType, level);
                }

                if (requiredMineral > mineralsSpendQuantity)
                {
                    return level;
                }
            }

            return maxLevel;
        }
    }
}
