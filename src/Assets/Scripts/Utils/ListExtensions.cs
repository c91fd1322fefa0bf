/*
 * Picks a uniformly random element using Unity's exclusive-max int Random.Range, and returns
 * default(T) for a null or empty list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Utils
{
    public static class ListExtensions
    {
        public static T GetRandomItem<T>(this List<T> baseList)
        {
            if (baseList == null) 
            {
                return default(T);
            }

            if (baseList.Count == 0)
            {
                return default(T);
            }

            return baseList[Random.Range(0, baseList.Count)];
        }
    }
}
