/*
 * Editor-configured table of plant upgrades: for each stat it lists the linked mineral types and
 * an ordered array of levels, each holding a stat value and mineral costs. Queries use 1-based
 * levels and read two dictionaries built lazily from the serialized list, one mapping stat to
 * levels and one mapping stat to minerals; every public method builds both before reading. Once
 * built they are not rebuilt, so edits to the serialized list after the first query are not seen
 * by this instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Domain;
using Assets.Scripts.Domain.TileItems;
using UnityEngine;

namespace Assets.Scripts.MonoBehaviours.Plants
{
    /// <summary>
    /// Adds an entry to Unity's Create menu so progression assets can be made from the editor.
    /// </summary>
    [CreateAssetMenu(fileName = "Plant Progression", menuName = "ScriptableObjects/PlantProgression")]
    public class PlantProgression : ScriptableObject
    {
        /// <summary>
        /// One stat's row: the minerals that pay for it and its levels, where array index 0 is
        /// level 1.
        /// </summary>
        [Serializable]
        private class ProgressionStat
        {
            [SerializeField] private PlantStat stat;
            [SerializeField] private MineralType[] mineralTypes;
            [SerializeField] private ProgressionLevel[] progressionLevels;

            public PlantStat GetStat() => this.stat;

            public MineralType[] GetMineralTypes() => this.mineralTypes;

            public ProgressionLevel[] GetLevels() => this.progressionLevels;
        }

        /// <summary>
        /// One mineral cost entry within a level.
        /// </summary>
        [Serializable]
        private class MineralsQuantity
        {
            [SerializeField] private MineralType mineralType;
            [SerializeField] private int mineralQuantity;
            
            public MineralType GetMineralType() => this.mineralType;

            public int GetMineralQuantity() => this.mineralQuantity;
        }

        [Serializable]
        private class ProgressionLevel
        {
            [SerializeField] private float statValue;
            [SerializeField] private MineralsQuantity[] mineralsQuantity;
            /// <summary>
            /// Not serialized by Unity; filled on the first lookup from mineralsQuantity, and if a
            /// mineral appears twice in a level, the first entry's quantity wins.
            /// </summary>
            private Dictionary<MineralType, int> mineralRequirement;

            public float GetStatValue() => statValue;

            public int GetRequiredMineral(MineralType type)
            {
                BuildMineralRequirements();
                // A mineral absent from the level costs nothing at that level.
                if (!mineralRequirement.ContainsKey(type))
                {
                    return 0;
                }

                return mineralRequirement[type];
            }

            private void BuildMineralRequirements()
            {
                if (this.mineralRequirement == null)
                {
                    this.mineralRequirement = new Dictionary<MineralType, int>();
                    foreach (MineralsQuantity mineral in mineralsQuantity)
                    {
                        if (!mineralRequirement.ContainsKey(mineral.GetMineralType()))
                        {
                            mineralRequirement[mineral.GetMineralType()] = mineral.GetMineralQuantity();
                        }
                    }
                }
            }
        }

        [SerializeField] private List<ProgressionStat> plantProgressionStats = new List<ProgressionStat>();

        private Dictionary<PlantStat, ProgressionLevel[]> progressionCache;
        private Dictionary<PlantStat, MineralType[]> mineralStatLinkCache;

        public int GetMineralRequired(PlantStat stat, MineralType type, int level)
        {
            this.BuildProgressionCache();
            this.BuildMineralStatLinkCache();
            ProgressionLevel progressionLevel = GetProgressionLevel(stat, level);
            // 0 when the stat is absent from the asset or has no levels; levels past the end use
            // the last level's costs.
            return progressionLevel == null ? 0 : progressionLevel.GetRequiredMineral(type);
        }

        public float GetStat(PlantStat stat, int level)
        {
            this.BuildProgressionCache();
            this.BuildMineralStatLinkCache();
            ProgressionLevel progressionLevel = GetProgressionLevel(stat, level);
            return progressionLevel == null ? 0 : progressionLevel.GetStatValue();
        }

        public IEnumerable<PlantStat> GetAllStats()
        {
            this.BuildProgressionCache();
            this.BuildMineralStatLinkCache();
            foreach (KeyValuePair<PlantStat, ProgressionLevel[]> progressionStat in this.progressionCache)
            {
                yield return progressionStat.Key;
            }
        }

        public IEnumerable<MineralType> GetMineralsByStat(PlantStat stat)
        {
            this.BuildProgressionCache();
            this.BuildMineralStatLinkCache();
            // Unlike GetStat and GetMineralRequired, a stat missing from the asset throws
            // KeyNotFoundException here.
            return this.mineralStatLinkCache[stat];
        }

        public IEnumerable<PlantStat> GetStatsByMineral(MineralType mineralType)
        {
            this.BuildProgressionCache();
            this.BuildMineralStatLinkCache();
            foreach (KeyValuePair<PlantStat, MineralType[]> progressionStat in this.mineralStatLinkCache)
            {
                // One mineral can feed several stats, so every stat whose list contains it is
                // yielded.
                if (progressionStat.Value.Contains(mineralType))
                {
                    yield return progressionStat.Key;
                }
            }
        }

        public int GetMaxLevel(PlantStat stat)
        {
            this.BuildProgressionCache();
            this.BuildMineralStatLinkCache();
            // The max level is the number of configured levels; an unknown stat throws here as
            // well.
            return progressionCache[stat].Length;
        }

        private ProgressionLevel GetProgressionLevel(PlantStat stat, int level)
        {
            this.BuildProgressionCache();
            this.BuildMineralStatLinkCache();
            if (!progressionCache.ContainsKey(stat))
            {
                return null;
            }

            ProgressionLevel[] levels = progressionCache[stat];
            if (levels.Length == 0)
            {
                return null;
            }

            // Levels past the end clamp to the last: with 3 levels, level 5 reads levels[2] and
            // level 2 reads levels[1].
            if (levels.Length < level)
            {
                return levels[levels.Length - 1];
            }

            return levels[level - 1];
        }

        private void BuildProgressionCache()
        {
            if (this.progressionCache != null) return;

            this.progressionCache = new Dictionary<PlantStat, ProgressionLevel[]>();
            foreach (ProgressionStat progressionStat in plantProgressionStats)
            {
                // If the list names a stat twice, the later row replaces the earlier one, and
                // BuildMineralStatLinkCache applies the same rule, so both caches agree.
                this.progressionCache[progressionStat.GetStat()] = progressionStat.GetLevels();
            }
        }

        private void BuildMineralStatLinkCache()
        {
            if (this.mineralStatLinkCache != null) return;

            this.mineralStatLinkCache = new Dictionary<PlantStat, MineralType[]>();
            foreach (ProgressionStat progressionStat in plantProgressionStats)
            {
                this.mineralStatLinkCache[progressionStat.GetStat()] = progressionStat.GetMineralTypes();
            }
        }
    }
}
