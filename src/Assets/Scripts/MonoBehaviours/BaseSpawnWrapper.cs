/*
 * Holds inspector-set spawn settings for one kind of quantity tile item: spawn counts, a bonus
 * chance, a depth band given as 0 to 1 fractions, and a quantity range. Subclasses supply the item
 * itself through GetItem.
 */
using System;
using UnityEngine;
using Assets.Scripts.Domain.TileItems;

namespace Assets.Scripts.MonoBehaviours
{
    public abstract class BaseSpawnWrapper<TTileItem> where TTileItem : QuantityTileItem
    {
        [SerializeField] protected int minNumberToSpawn;

        [SerializeField] protected int bonusSpawnNumber;

        [SerializeField, Range(0, 1)] protected float bonusSpawnRate;
        [SerializeField, Range(0, 1)] protected float minDepthToSpawnPercentage;
        [SerializeField, Range(0, 1)] protected float maxDepthToSpawnPercentage;

        [SerializeField] protected int minQuantity;
        [SerializeField] protected int maxQuantity;

        public int MinSpawnNumber => minNumberToSpawn;
        public int BonusSpawnNumber => bonusSpawnNumber;

        public float MinDepthToSpawnPercentage => minDepthToSpawnPercentage;
        public float MaxDepthToSpawnPercentage => maxDepthToSpawnPercentage;

        public abstract TTileItem GetItem();

        public int GetRandomQuantity()
        {
            // The int Random.Range excludes its upper bound, so the +1 makes maxQuantity
            // reachable: a range of 2 to 4 yields 2, 3 or 4.
            return UnityEngine.Random.Range(minQuantity, maxQuantity + 1);
        }

        public bool RollSpawn()
        {
            // The float roll includes both ends, so a rate of 1 always passes.
            return UnityEngine.Random.Range(0f, 1f) <= bonusSpawnRate;
        }
    }
}
