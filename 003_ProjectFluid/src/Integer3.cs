/*
 * Integer grid coordinate with component-wise addition and subtraction and conversion to a float
 * Vector3. The stream constructor reads the components in the order X, Y, Z, and WriteToStream
 * writes them in that same order, so a written value reads back unchanged.
 */
using System;
using Microsoft.Xna.Framework;
using QUARAREN;

namespace ProjectFluid
{
    /// <summary>
    /// Integer 3-vector for level, zone and octree bounds. In a level file it is three Int32
    /// values in the order X, Y, Z.
    /// </summary>
    public struct Integer3
    {
        public int X;
        public int Y;
        public int Z;

        public Integer3(int x, int y, int z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Sets all three components to one value, so Integer3(4) gives {4/4/4}.
        /// </summary>
        public Integer3(int xyz)
            : this(xyz, xyz, xyz)
        {
        }

        public Integer3(StreamOperator stream)
        {
            X = stream.ReadInt32();
            Y = stream.ReadInt32();
            Z = stream.ReadInt32();
        }

        public void WriteToStream(StreamOperator stream)
        {
            stream.Write(X);
            stream.Write(Y);
            stream.Write(Z);
        }

        /// <summary>
        /// Gives the same result as ToVector3.
        /// </summary>
        public Vector3 Vector
        {
            get { return new Vector3(X, Y, Z); }
        }

        public Vector3 ToVector3()
        {
            return new Vector3(X, Y, Z);
        }

        /// <summary>
        /// Works per component, so (5,3,1) - (1,1,1) gives (4,2,0).
        /// </summary>
        public static Integer3 operator -(Integer3 a, Integer3 b)
        {
            return new Integer3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Integer3 operator +(Integer3 a, Integer3 b)
        {
            return new Integer3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        /// <summary>
        /// For example, (1, -2, 3) gives "{1/-2/3}".
        /// </summary>
        public override string ToString()
        {
            return "{" + X + "/" + Y + "/" + Z + "}";
        }
    }
}
