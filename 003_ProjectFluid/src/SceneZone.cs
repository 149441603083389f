/*
 * Describes an integer axis-aligned box in the scene, stored as Min then Max. Its size, volume and
 * float copies are computed once in either constructor. After construction a zone is given the
 * array of zones it can see and a zone bit. SetVisibleZones also builds a second array that starts
 * with the zone itself. Contains treats Min as inclusive and Max as exclusive.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

#pragma warning disable 1591

namespace ProjectFluid
{
    public class SceneZone
    {
        /// <summary>
        /// Stays null until SetVisibleZones is called, as does the array that includes this zone.
        /// </summary>
        private SceneZone[] visibleZones;
        public SceneZone[] VisibleZones { get { return visibleZones; } private set { visibleZones = value; } }
        private SceneZone[] visibleZones_AndMySelf;
        public SceneZone[] VisibleZonesIncludingMyself { get { return visibleZones_AndMySelf; } private set { visibleZones_AndMySelf = value; } }
        

        /// <summary>
        /// Zero until SetZoneBit assigns a value.
        /// </summary>
        private uint zoneBit;
        public uint ZoneBit
        {
            get
            {
                return zoneBit;
            }
            private set { zoneBit = value; }
        }

        public readonly Integer3 Min;
        public readonly Integer3 Max;

        public readonly Integer3 Dim;
        public readonly Vector3 DimF;
        public readonly Vector3 MinF;
        public readonly Vector3 MaxF;

        /// <summary>
        /// Product of the three extents. For example, Min (0,0,0) and Max (4,2,3) give Dim (4,2,3)
        /// and Area 24.
        /// </summary>
        public readonly float Area;

        public SceneZone(QUARAREN.StreamOperator stream)
        {
            this.Min = new Integer3(stream);
            this.Max = new Integer3(stream);

            // Nothing checks that Max is at least Min, so swapped corners give negative extents.
            Integer3 dimI = this.Dim = this.Max - this.Min;
            this.Area = (dimI.X) * (dimI.Y) * (dimI.Z);
            this.DimF = this.Dim.ToVector3();

            this.MinF = this.Min.ToVector3();
            this.MaxF = this.Max.ToVector3();
        }

        public SceneZone(Integer3 min, Integer3 max)
        {
            this.Min = min;
            this.Max = max;

            Integer3 dimI = this.Dim = this.Max - this.Min;
            this.Area = (dimI.X) * (dimI.Y) * (dimI.Z);
            this.DimF = this.Dim.ToVector3();

            this.MinF = this.Min.ToVector3();
            this.MaxF = this.Max.ToVector3();
        }

        public void SetVisibleZones(SceneZone[] visibleZones)
        {
            this.VisibleZones = visibleZones;
            // Passing null throws when Length is read. With three visible zones the new array has
            // four slots: the originals go to indices 1 to 3 and this zone goes to index 0.
            this.VisibleZonesIncludingMyself = new SceneZone[VisibleZones.Length + 1];
            VisibleZones.CopyTo(VisibleZonesIncludingMyself, 1);
            VisibleZonesIncludingMyself[0] = this;
        }
        public void SetZoneBit(uint bit)
        {
            this.ZoneBit = bit;
        }
        public void WriteToStream(QUARAREN.StreamOperator stream)
        {
            // Writes in the same Min-then-Max order that the stream constructor reads.
            this.Min.WriteToStream(stream);
            this.Max.WriteToStream(stream);
        }

        //exclusive
        public bool Contains(int x, int y, int z)
        {
            // Min is inclusive and Max exclusive, matching Dim and Area.
            return x >= this.Min.X && x < this.Max.X &&
                y >= this.Min.Y && y < this.Max.Y &&
                z >= this.Min.Z && z < this.Max.Z;
        }

        public override string ToString()
        {
            return "SceneZone {" + Min.X +"/" + Min.Y + "/" + Min.Z +
                "}{"+ Max.X + "/" + Max.Y + "/" + Max.Z + "}";
        }
    }
}
