#nullable enable
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

namespace VeltaTix
{
    public static class WeightedRandom
    {
        /// <summary>
        /// This method weights each item in the provided IEnumerable object and
        /// returns a value that grows with the weighting.
        /// </summary>
        public static T GetRandomValue<T>(this List<T> options, int seed = -1) where T : Item
        {
            // Determine the sum of all the weights.
            float totalWeight = 0f;
            foreach (T option in options)
            {
                totalWeight += option.m_weight;
            }

            // An empty list or all-zero weights returns default, which is null for these reference
            // types.
            if(totalWeight == 0f)
            {
                return default;
            }

            // The global Unity random state is saved so that a fixed seed does not change later
            // unseeded draws elsewhere.
            Random.State randomState = Random.state;
            if (seed != -1) {
                Random.InitState(seed);
            }

            var currentWeight = 0f;
            var randomValue = Random.Range(0f, totalWeight);

            if (seed != -1)
            {
                // Restored right after the single draw. A seeded call therefore gives the same
                // pick for the same list every time.
                Random.state = randomState;
            }

            foreach (T option in options)
            {
                // Add each strings weight to the current location,
                // if its less than the random value, return that string.
                currentWeight += option.m_weight;
                // Cumulative bands: for weights 1 and 3, the total is 4, and draws below 1 pick
                // the first item while 1..4 picks the second.
                if (randomValue < currentWeight)
                {
                    return option;
                }
            }

            // Reached only when the draw equals the total exactly, which Unity's inclusive float
            // range allows.
            return default(T);
        }

        /// <summary>
        /// Contains an item option and its weight
        /// </summary>
        [Serializable]
        public class Item
        {
            /// <summary>
            /// Keeps values saved under the older field name when loading serialized data.
            /// </summary>
            [FormerlySerializedAs("m_chance")]
            public float m_weight = 1;
        }

        [Serializable]
        public class StringItem: Item
        {
            public string m_itemId = string.Empty;
        }
    }
}
