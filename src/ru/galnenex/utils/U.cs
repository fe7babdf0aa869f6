using System.Collections.Generic;

namespace ru.galnenex.utils
{
    /// <summary>
    /// Small helpers for arrays and lists.
    /// </summary>
    public static class U
    {
        /// <summary>
        /// The items in brackets, comma-separated, for the log.
        /// </summary>
        public static string ToString<T>(IEnumerable<T> items)
        {
            return items == null ? "null" : "[" + string.Join(",", items) + "]";
        }

        /// <summary>
        /// The part of the array from start (0 when null), length items long (to the end when null).
        /// </summary>
        public static T[] Copy<T>(this T[] array, int? start = null, int? length = null)
        {
            int from = start ?? 0;
            T[] copy = new T[length ?? array.Length - from];
            System.Array.Copy(array, from, copy, 0, copy.Length);
            return copy;
        }

        /// <summary>
        /// A copy of the array with the item put in at index.
        /// </summary>
        public static T[] Insert<T>(T[] array, T item, int index)
        {
            List<T> list = new List<T>(array);
            list.Insert(index, item);
            return list.ToArray();
        }

        /// <summary>
        /// A copy of the array in a random order.
        /// </summary>
        public static T[] Shuffle<T>(this T[] array)
        {
            T[] copy = (T[])array.Clone();
            for (int i = copy.Length - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T tmp = copy[i];
                copy[i] = copy[j];
                copy[j] = tmp;
            }
            return copy;
        }
    }
}
