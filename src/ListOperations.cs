using System.Collections.Generic;
namespace rogue
{
    public static class ListOperations
    {
        /// <summary>
        /// Removes from the highest index down so that indexes still pending are not shifted.
        /// ranges is reordered in place.
        /// </summary>
        public static void RemoveIndexes<T>(this List<T> l, List<int> ranges)
        {
            ranges.Sort();
            ranges.Reverse();

            for (int i = 0; i < ranges.Count; i++)
            {
                l.RemoveAt(ranges[i]);
            }
        }
    }
}
