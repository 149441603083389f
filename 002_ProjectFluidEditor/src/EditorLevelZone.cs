/*
 * Describes an axis-aligned box of level positions with a lower corner Min and an upper corner
 * Max, and tests positions against it with Min inclusive and Max exclusive.
 */
using QUARAREN;
using ProjectFluid;
using System.Collections.Generic;

namespace ProjectFluidEditor
{
    public class EditorLevelZone
    {
        public Integer3 Min;
        public Integer3 Max;

        /// <summary>
        /// Neither constructor nor WriteToStream touches this list, so it is not stored with the
        /// zone.
        /// </summary>
        public readonly List<EditorLevelZone> VisibleZones = new List<EditorLevelZone>();

        /// <summary>
        /// Reads Min then Max, the same order WriteToStream writes them, so the two must stay in
        /// step.
        /// </summary>
        public EditorLevelZone(StreamOperator stream)
        {
            Min = new Integer3(stream);
            Max = new Integer3(stream);
        }

        public EditorLevelZone(Integer3 min, Integer3 max)
        {
            Min = min;
            Max = max;
        }

        public void WriteToStream(StreamOperator stream)
        {
            Min.WriteToStream(stream);
            Max.WriteToStream(stream);
        }

        /// <summary>
        /// Returns true, if the position is inside this zone (coordinates are level positions).
        /// </summary>
        public bool Contains(int x, int y, int z)
        {
            // For example, with Min 0/0/0 and Max 4/2/4, x = 3 is inside but x = 4 is not.
            return x >= Min.X && x < Max.X && y >= Min.Y && y < Max.Y && z >= Min.Z && z < Max.Z;
        }

        public override string ToString()
        {
            return "Zone {" + Min.X + "/" + Min.Y + "/" + Min.Z + "}{" + Max.X + "/" + Max.Y + "/" + Max.Z + "}";
        }
    }
}
