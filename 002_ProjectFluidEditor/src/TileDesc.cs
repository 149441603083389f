/*
 * Plain mutable holder pairing a description string with a color.
 */
using System.Drawing;

namespace ProjectFluidEditor
{
    public class TileDesc
    {
        public string desc;
        public Color color;
    }
}
