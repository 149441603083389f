/*
 * Orders movable block tiles by ascending TargetID using TargetID's own CompareTo. Because the
 * method is implemented explicitly, it is reachable only through IComparer<MovableBlockTile>.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

#pragma warning disable 1591

namespace ProjectFluid
{
    public class TargetTileSorter : IComparer<MovableBlockTile>
    {
        #region IComparer<Tile> Members

        int IComparer<MovableBlockTile>.Compare(MovableBlockTile x, MovableBlockTile y)
        {
            return x.TargetID.CompareTo(y.TargetID);
        }

        #endregion

    }
}
