// Stand-in for the XNA Framework 1.0 API (see README): Matrix, written from the game's calls.
using System;
using System.Xml.Serialization;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Row-vector convention (v * M), translation in M41-M43, right-handed. Only the sixteen
    /// fields take part in XML serialization; the row properties are marked XmlIgnore.
    /// </summary>
    public struct Matrix : IEquatable<Matrix>
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public Matrix(float m11, float m12, float m13, float m14,
                      float m21, float m22, float m23, float m24,
                      float m31, float m32, float m33, float m34,
                      float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14;
            M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34;
            M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }

        public static Matrix Identity
        {
            get { return new Matrix(1f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 1f); }
        }

        [XmlIgnore]
        public Vector3 Left
        {
            get { return new Vector3(-M11, -M12, -M13); }
            set { M11 = -value.X; M12 = -value.Y; M13 = -value.Z; }
        }

        [XmlIgnore]
        public Vector3 Up
        {
            get { return new Vector3(M21, M22, M23); }
            set { M21 = value.X; M22 = value.Y; M23 = value.Z; }
        }

        [XmlIgnore]
        public Vector3 Forward
        {
            get { return new Vector3(-M31, -M32, -M33); }
            set { M31 = -value.X; M32 = -value.Y; M33 = -value.Z; }
        }

        [XmlIgnore]
        public Vector3 Translation
        {
            get { return new Vector3(M41, M42, M43); }
            set { M41 = value.X; M42 = value.Y; M43 = value.Z; }
        }

        public static Matrix CreateTranslation(float x, float y, float z)
        {
            return new Matrix(1f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 1f, 0f, x, y, z, 1f);
        }

        public static Matrix CreateTranslation(Vector3 position)
        {
            return CreateTranslation(position.X, position.Y, position.Z);
        }

        public static Matrix CreateScale(float x, float y, float z)
        {
            return new Matrix(x, 0f, 0f, 0f, 0f, y, 0f, 0f, 0f, 0f, z, 0f, 0f, 0f, 0f, 1f);
        }

        public static Matrix CreateScale(float scale)
        {
            return CreateScale(scale, scale, scale);
        }

        public static Matrix CreateScale(Vector3 scales)
        {
            return CreateScale(scales.X, scales.Y, scales.Z);
        }

        public static Matrix CreateRotationX(float radians)
        {
            return FromNumerics(System.Numerics.Matrix4x4.CreateRotationX(radians));
        }

        public static Matrix CreateRotationY(float radians)
        {
            return FromNumerics(System.Numerics.Matrix4x4.CreateRotationY(radians));
        }

        public static Matrix CreateRotationZ(float radians)
        {
            return FromNumerics(System.Numerics.Matrix4x4.CreateRotationZ(radians));
        }

        /// <summary>The axis must be of unit length.</summary>
        public static Matrix CreateFromAxisAngle(Vector3 axis, float angle)
        {
            return FromNumerics(System.Numerics.Matrix4x4.CreateFromAxisAngle(Vector3.ToNumerics(axis), angle));
        }

        public static Matrix CreateFromQuaternion(Quaternion quaternion)
        {
            return FromNumerics(System.Numerics.Matrix4x4.CreateFromQuaternion(Quaternion.ToNumerics(quaternion)));
        }

        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            return FromNumerics(System.Numerics.Matrix4x4.CreateLookAt(
                Vector3.ToNumerics(cameraPosition), Vector3.ToNumerics(cameraTarget), Vector3.ToNumerics(cameraUpVector)));
        }

        /// <summary>Right-handed projection to clip depth 0 (near) .. 1 (far).</summary>
        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
        {
            return FromNumerics(System.Numerics.Matrix4x4.CreatePerspectiveFieldOfView(
                fieldOfView, aspectRatio, nearPlaneDistance, farPlaneDistance));
        }

        /// <summary>A singular matrix gives a matrix of NaNs.</summary>
        public static Matrix Invert(Matrix matrix)
        {
            System.Numerics.Matrix4x4 result;
            System.Numerics.Matrix4x4.Invert(ToNumerics(matrix), out result);
            return FromNumerics(result);
        }

        public static Matrix Transpose(Matrix matrix)
        {
            return FromNumerics(System.Numerics.Matrix4x4.Transpose(ToNumerics(matrix)));
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            return FromNumerics(System.Numerics.Matrix4x4.Multiply(ToNumerics(a), ToNumerics(b)));
        }

        public static bool operator ==(Matrix a, Matrix b)
        {
            return a.M11 == b.M11 && a.M12 == b.M12 && a.M13 == b.M13 && a.M14 == b.M14
                && a.M21 == b.M21 && a.M22 == b.M22 && a.M23 == b.M23 && a.M24 == b.M24
                && a.M31 == b.M31 && a.M32 == b.M32 && a.M33 == b.M33 && a.M34 == b.M34
                && a.M41 == b.M41 && a.M42 == b.M42 && a.M43 == b.M43 && a.M44 == b.M44;
        }

        public static bool operator !=(Matrix a, Matrix b)
        {
            return !(a == b);
        }

        public bool Equals(Matrix other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is Matrix && this == (Matrix)obj;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(HashCode.Combine(M11, M12, M13, M14), HashCode.Combine(M21, M22, M23, M24),
                HashCode.Combine(M31, M32, M33, M34), HashCode.Combine(M41, M42, M43, M44));
        }

        internal static System.Numerics.Matrix4x4 ToNumerics(Matrix m)
        {
            return new System.Numerics.Matrix4x4(
                m.M11, m.M12, m.M13, m.M14,
                m.M21, m.M22, m.M23, m.M24,
                m.M31, m.M32, m.M33, m.M34,
                m.M41, m.M42, m.M43, m.M44);
        }

        internal static Matrix FromNumerics(System.Numerics.Matrix4x4 m)
        {
            return new Matrix(
                m.M11, m.M12, m.M13, m.M14,
                m.M21, m.M22, m.M23, m.M24,
                m.M31, m.M32, m.M33, m.M34,
                m.M41, m.M42, m.M43, m.M44);
        }
    }
}
