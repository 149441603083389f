/*
 * Wraps a Vector4 for PropertyGrid editing. Each component setter writes into the private copy and
 * then raises OnUpdated. ToVector4 returns the current value.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework;

namespace ProjectFluid.Util
{
    /// <summary>
    /// Vector4 counterpart of Vector3Wrapper: editable per component, raising OnUpdated on every
    /// change.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Vector4Wrapper
    {
        /// <summary>
        /// Component setters modify this field in place; it is exposed only through the properties
        /// and ToVector4.
        /// </summary>
        private Vector4 value;

        public event FloatXWrapperChanged OnUpdated;

        public Vector4Wrapper(Vector4 v)
        {
            value = v;
        }

        public float X
        {
            get { return value.X; }
            set { this.value.X = value; Updated(); }
        }

        public float Y
        {
            get { return value.Y; }
            set { this.value.Y = value; Updated(); }
        }

        public float Z
        {
            get { return value.Z; }
            set { this.value.Z = value; Updated(); }
        }

        public float W
        {
            get { return value.W; }
            set { this.value.W = value; Updated(); }
        }

        public Vector4 ToVector4()
        {
            return value;
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void Updated()
        {
            if (OnUpdated != null)
            {
                OnUpdated();
            }
        }

        public override string ToString()
        {
            // Separated by "; ", for example "1; 2; 3; 4".
            return X + "; " + Y + "; " + Z + "; " + W;
        }
    }
}
