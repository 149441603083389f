using System.ComponentModel;
using Microsoft.Xna.Framework;

namespace ProjectFluid.Util
{
    /// <summary>
    /// Vector3 that a PropertyGrid can edit component by component. Every change raises OnUpdated,
    /// so the owner can copy the value back into its own field.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Vector3Wrapper
    {
        private Vector3 value;

        public event FloatXWrapperChanged OnUpdated;

        public Vector3Wrapper(Vector3 v)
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

        public Vector3 ToVector3()
        {
            return value;
        }

        private void Updated()
        {
            if (OnUpdated != null)
            {
                OnUpdated();
            }
        }

        public override string ToString()
        {
            return X + "; " + Y + "; " + Z;
        }
    }
}
