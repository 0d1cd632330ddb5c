// Stand-in for the XNA Framework 1.0 API (see README): Color, written from the game's calls.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Four bytes packed as 0xAARRGGBB in one uint, so in memory (little-endian) the order is
    /// B, G, R, A, like a Direct3D 9 colour inside a vertex.
    /// </summary>
    public struct Color : IEquatable<Color>
    {
        private uint packedValue;

        public Color(byte r, byte g, byte b)
        {
            packedValue = Pack(r, g, b, 255);
        }

        public Color(byte r, byte g, byte b, byte a)
        {
            packedValue = Pack(r, g, b, a);
        }

        /// <summary>Components in 0..1, clamped.</summary>
        public Color(float r, float g, float b)
        {
            packedValue = Pack(ToByte(r), ToByte(g), ToByte(b), 255);
        }

        /// <summary>Components in 0..1, clamped.</summary>
        public Color(float r, float g, float b, float a)
        {
            packedValue = Pack(ToByte(r), ToByte(g), ToByte(b), ToByte(a));
        }

        public Color(Vector3 rgb)
        {
            packedValue = Pack(ToByte(rgb.X), ToByte(rgb.Y), ToByte(rgb.Z), 255);
        }

        public Color(Vector4 rgba)
        {
            packedValue = Pack(ToByte(rgba.X), ToByte(rgba.Y), ToByte(rgba.Z), ToByte(rgba.W));
        }

        public byte R
        {
            get { return (byte)(packedValue >> 16); }
        }

        public byte G
        {
            get { return (byte)(packedValue >> 8); }
        }

        public byte B
        {
            get { return (byte)packedValue; }
        }

        public byte A
        {
            get { return (byte)(packedValue >> 24); }
        }

        public static Color TransparentBlack { get { return new Color(0, 0, 0, 0); } }
        public static Color Black { get { return new Color(0, 0, 0, 255); } }
        public static Color White { get { return new Color(255, 255, 255, 255); } }
        public static Color Red { get { return new Color(255, 0, 0, 255); } }
        public static Color Green { get { return new Color(0, 128, 0, 255); } }
        public static Color Blue { get { return new Color(0, 0, 255, 255); } }
        public static Color Yellow { get { return new Color(255, 255, 0, 255); } }
        public static Color Gray { get { return new Color(128, 128, 128, 255); } }

        public Vector3 ToVector3()
        {
            return new Vector3(R / 255f, G / 255f, B / 255f);
        }

        public Vector4 ToVector4()
        {
            return new Vector4(R / 255f, G / 255f, B / 255f, A / 255f);
        }

        public static bool operator ==(Color a, Color b)
        {
            return a.packedValue == b.packedValue;
        }

        public static bool operator !=(Color a, Color b)
        {
            return a.packedValue != b.packedValue;
        }

        public bool Equals(Color other)
        {
            return packedValue == other.packedValue;
        }

        public override bool Equals(object obj)
        {
            return obj is Color && ((Color)obj).packedValue == packedValue;
        }

        public override int GetHashCode()
        {
            return packedValue.GetHashCode();
        }

        private static uint Pack(byte r, byte g, byte b, byte a)
        {
            return ((uint)a << 24) | ((uint)r << 16) | ((uint)g << 8) | b;
        }

        private static byte ToByte(float value)
        {
            if (value <= 0f || float.IsNaN(value))
            {
                return 0;
            }
            if (value >= 1f)
            {
                return 255;
            }
            return (byte)(value * 255f + 0.5f);
        }
    }
}
