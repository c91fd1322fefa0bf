/*
 * Spawn settings for ground water; each GetItem call creates a new GroundWaterItem constructed
 * with 1.
 */
using Assets.Scripts.Domain.TileItems;
using System;
using UnityEngine;

namespace Assets.Scripts.MonoBehaviours
{
    [Serializable]
    public class GroundWaterSpawnWrapper : BaseSpawnWrapper<GroundWaterItem>
    {
        public override GroundWaterItem GetItem() 
        {
            return new GroundWaterItem(1);
        }
    }
}
