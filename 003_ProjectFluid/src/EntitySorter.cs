/*
 * Two comparers for sorting entities. The first orders by TempSortSlot alone. The second orders by
 * DrawOrder and falls back to TempSortSlot only when DrawOrder ties.
 */
using System;
using System.Collections.Generic;

namespace ProjectFluid
{
    public class EntitySorter : IComparer<Entity>
    {
        int IComparer<Entity>.Compare(Entity x, Entity y)
        {
            return Math.Sign(x.TempSortSlot - y.TempSortSlot);
        }
    }

    public class DrawOrderDistanceEntitySorter : IComparer<Entity>
    {
        int IComparer<Entity>.Compare(Entity x, Entity y)
        {
            int diff = x.DrawOrder - y.DrawOrder;

            if (diff == 0)
            {
                // no drawing order => sort after distance
                return Math.Sign(x.TempSortSlot - y.TempSortSlot);
            }

            // The raw DrawOrder difference is returned without Math.Sign, which is allowed because
            // IComparer callers use only the sign of the result.
            return diff;
        }
    }
}
