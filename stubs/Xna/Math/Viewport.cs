// Stand-in for the XNA Framework 1.0 API (see README): Viewport, written from the game's calls.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Pixel rectangle plus depth range. A default-constructed Viewport has MaxDepth 0; the
    /// device sets MaxDepth to 1 for the viewports it hands out.
    /// </summary>
    public struct Viewport
    {
        private int x;
        private int y;
        private int width;
        private int height;
        private float minDepth;
        private float maxDepth;

        public int X { get { return x; } set { x = value; } }
        public int Y { get { return y; } set { y = value; } }
        public int Width { get { return width; } set { width = value; } }
        public int Height { get { return height; } set { height = value; } }
        public float MinDepth { get { return minDepth; } set { minDepth = value; } }
        public float MaxDepth { get { return maxDepth; } set { maxDepth = value; } }

        public float AspectRatio
        {
            get
            {
                if (height == 0)
                {
                    return 0f;
                }
                return (float)width / (float)height;
            }
        }

        /// <summary>
        /// Screen point (pixels, depth MinDepth..MaxDepth) to world space under world * view *
        /// projection. Depth MinDepth gives a point on the near plane, MaxDepth one on the far plane.
        /// </summary>
        public Vector3 Unproject(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Matrix inverse = Matrix.Invert(world * view * projection);
            Vector4 clip = new Vector4(
                (source.X - x) / width * 2f - 1f,
                -((source.Y - y) / height * 2f - 1f),
                (source.Z - minDepth) / (maxDepth - minDepth),
                1f);
            Vector4 result = Vector4.Transform(clip, inverse);
            return new Vector3(result.X / result.W, result.Y / result.W, result.Z / result.W);
        }

        /// <summary>World point to screen: pixels in X and Y, depth MinDepth..MaxDepth in Z.</summary>
        public Vector3 Project(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Vector4 clip = Vector4.Transform(new Vector4(source, 1f), world * view * projection);
            float invW = 1f / clip.W;
            return new Vector3(
                (clip.X * invW + 1f) * 0.5f * width + x,
                (1f - clip.Y * invW) * 0.5f * height + y,
                clip.Z * invW * (maxDepth - minDepth) + minDepth);
        }
    }
}
