// Stand-in for XNA 4.0 Microsoft.Xna.Framework.Color (own code, written from the game's callers).
// Four bytes packed into one uint, R in the low byte, then G, B and A.
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace Microsoft.Xna.Framework
{
    // The editor's property grid edits the level's colours through this converter.
    [TypeConverter(typeof(ColorConverter))]
    public struct Color
    {
        private uint packedValue;

        public Color(int r, int g, int b, int a)
        {
            packedValue = 0;
            R = (byte)Math.Max(0, Math.Min(255, r));
            G = (byte)Math.Max(0, Math.Min(255, g));
            B = (byte)Math.Max(0, Math.Min(255, b));
            A = (byte)Math.Max(0, Math.Min(255, a));
        }

        public Color(int r, int g, int b)
            : this(r, g, b, 255)
        {
        }

        /// <summary>Channels from 0 to 1 (clamped).</summary>
        public Color(float r, float g, float b, float a)
            : this(ToByte(r), ToByte(g), ToByte(b), ToByte(a))
        {
        }

        public Color(float r, float g, float b)
            : this(r, g, b, 1f)
        {
        }

        public Color(Vector4 vector)
            : this(vector.X, vector.Y, vector.Z, vector.W)
        {
        }

        public byte R
        {
            get { return (byte)packedValue; }
            set { packedValue = (packedValue & 0xFFFFFF00u) | value; }
        }

        public byte G
        {
            get { return (byte)(packedValue >> 8); }
            set { packedValue = (packedValue & 0xFFFF00FFu) | ((uint)value << 8); }
        }

        public byte B
        {
            get { return (byte)(packedValue >> 16); }
            set { packedValue = (packedValue & 0xFF00FFFFu) | ((uint)value << 16); }
        }

        public byte A
        {
            get { return (byte)(packedValue >> 24); }
            set { packedValue = (packedValue & 0x00FFFFFFu) | ((uint)value << 24); }
        }

        public static Color Transparent { get { return new Color(0, 0, 0, 0); } }
        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color Red { get { return new Color(255, 0, 0); } }
        public static Color Yellow { get { return new Color(255, 255, 0); } }
        public static Color Gold { get { return new Color(255, 215, 0); } }
        public static Color Orange { get { return new Color(255, 165, 0); } }
        public static Color OrangeRed { get { return new Color(255, 69, 0); } }
        public static Color LightGray { get { return new Color(211, 211, 211); } }
        public static Color LightBlue { get { return new Color(173, 216, 230); } }
        public static Color Chartreuse { get { return new Color(127, 255, 0); } }

        public Vector3 ToVector3()
        {
            return new Vector3(R / 255f, G / 255f, B / 255f);
        }

        /// <summary>
        /// The amount is not clamped here: outside 0 to 1 each channel extrapolates and is then
        /// clamped to 0..255 by the constructor, so R going from 100 to 200 at 1.5 gives 250, where
        /// XNA clamps the amount and gives 200.
        /// </summary>
        public static Color Lerp(Color value1, Color value2, float amount)
        {
            return new Color(
                LerpByte(value1.R, value2.R, amount), LerpByte(value1.G, value2.G, amount),
                LerpByte(value1.B, value2.B, amount), LerpByte(value1.A, value2.A, amount));
        }

        /// <summary>Scales all four channels, alpha included.</summary>
        public static Color operator *(Color value, float scale)
        {
            // Each channel is rounded to nearest here, while XNA truncates, so R 255 times 0.5
            // gives 128 (127.5 + 0.5) rather than XNA's 127.
            return new Color(
                (int)(value.R * scale + 0.5f), (int)(value.G * scale + 0.5f),
                (int)(value.B * scale + 0.5f), (int)(value.A * scale + 0.5f));
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{{R:{0} G:{1} B:{2} A:{3}}}", R, G, B, A);
        }

        private static int ToByte(float value)
        {
            return (int)(Math.Max(0f, Math.Min(1f, value)) * 255f + 0.5f);
        }

        private static int LerpByte(byte a, byte b, float amount)
        {
            return (int)(a + (b - a) * amount + 0.5f);
        }
    }

    /// <summary>Shows a Color as its R, G, B and A bytes in a PropertyGrid and builds the new value
    /// when one of them is edited.</summary>
    internal class ColorConverter : ExpandableObjectConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            return TypeDescriptor.GetProperties(typeof(Color), attributes).Sort(new[] { "R", "G", "B", "A" });
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            return new Color((byte)propertyValues["R"], (byte)propertyValues["G"], (byte)propertyValues["B"], (byte)propertyValues["A"]);
        }
    }
}
