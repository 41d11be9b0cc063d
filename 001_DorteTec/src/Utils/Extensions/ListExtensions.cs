/*
 * Shuffles a list in place using the Fisher–Yates method.
 */
using System;
using System.Collections.Generic;

namespace DorteTec.Utils.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// A single Random is shared by every Shuffle call.
        /// </summary>
        private static Random rng = new Random();

        public static void Shuffle<T>(this IList<T> list)
        {
            int n = list.Count;
            while (n > 1)
            {
                n--;
                // k can equal n, so an element may keep its place.
                int k = rng.Next(n + 1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }
    }
}
