/*
 * Orders items by ascending SortIndex and breaks ties on the first character of Name alone, so
 * with equal indexes "axe" and "arrow" compare equal; every Name must be non-null and non-empty.
 */
using System.Collections.Generic;

namespace rogue{
    class itemSorter : IComparer<Item>
    {
        public int Compare(Item x, Item y)
        {
            if (x.SortIndex < y.SortIndex)
            {
                return -1;
            }
            else if (x.SortIndex > y.SortIndex)
            {
                return 1;
            }
            if (x.Name[0] < y.Name[0])
            {
                return -1;
            }
            else if (x.Name[0] > y.Name[0])
            {
                return 1;
            }
            else return 0;
        }
    }
}
