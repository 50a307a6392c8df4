using System.Collections.Generic;
namespace rogue
{
    public static class ListOperations
    {
        /// <summary>
        /// Removes from the highest index down so that indexes still pending are not shifted.
        /// indexes is reordered in place.
        /// </summary>
        public static void RemoveIndexes<T>(this List<T> l, List<int> indexes)
        {
            indexes.Sort();
            indexes.Reverse();

            for (int i = 0; i < indexes.Count; i++)
            {
                l.RemoveAt(indexes[i]);
            }
        }
    }
}
