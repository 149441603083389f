/*
 * Orders tiles by ascending ID using ID's CompareTo. It is usable only through IComparer<Tile>, as
 * the method is explicit.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

#pragma warning disable 1591

namespace ProjectFluid
{
    public class TileSorter : IComparer<Tile>
    {
        #region IComparer<Tile> Members

        int IComparer<Tile>.Compare(Tile x, Tile y)
        {
            return x.ID.CompareTo(y.ID);
        }

        #endregion

    }
}
