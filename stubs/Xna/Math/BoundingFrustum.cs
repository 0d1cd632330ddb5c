// Stand-in for the XNA Framework 1.0 API (see README): BoundingFrustum, written from the game's calls.
namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// The six planes of a view * projection matrix (row vectors, clip depth 0..1), kept
    /// normalised with their normals pointing into the frustum.
    /// </summary>
    public class BoundingFrustum
    {
        private Matrix matrix;
        private Plane[] planes = new Plane[6];

        public BoundingFrustum(Matrix value)
        {
            Matrix = value;
        }

        public Matrix Matrix
        {
            get { return matrix; }
            set
            {
                matrix = value;
                Matrix m = value;
                // Clip coordinates are v * m; column j of m gives component j. A point is inside
                // when -w <= x <= w, -w <= y <= w and 0 <= z <= w.
                planes[0] = new Plane(m.M13, m.M23, m.M33, m.M43);                                     // near:   z >= 0
                planes[1] = new Plane(m.M14 - m.M13, m.M24 - m.M23, m.M34 - m.M33, m.M44 - m.M43);     // far:    z <= w
                planes[2] = new Plane(m.M14 + m.M11, m.M24 + m.M21, m.M34 + m.M31, m.M44 + m.M41);     // left:   x >= -w
                planes[3] = new Plane(m.M14 - m.M11, m.M24 - m.M21, m.M34 - m.M31, m.M44 - m.M41);     // right:  x <= w
                planes[4] = new Plane(m.M14 + m.M12, m.M24 + m.M22, m.M34 + m.M32, m.M44 + m.M42);     // bottom: y >= -w
                planes[5] = new Plane(m.M14 - m.M12, m.M24 - m.M22, m.M34 - m.M32, m.M44 - m.M42);     // top:    y <= w
                for (int i = 0; i < 6; i++)
                {
                    planes[i].Normalize();
                }
            }
        }

        /// <summary>
        /// False only when the box lies wholly outside one plane (its corner farthest along the
        /// inward normal is still outside). Boxes near the frustum's corners may pass while
        /// outside; that is conservative for culling.
        /// </summary>
        public bool Intersects(BoundingBox box)
        {
            for (int i = 0; i < 6; i++)
            {
                Vector3 n = planes[i].Normal;
                Vector3 p = new Vector3(
                    n.X >= 0f ? box.Max.X : box.Min.X,
                    n.Y >= 0f ? box.Max.Y : box.Min.Y,
                    n.Z >= 0f ? box.Max.Z : box.Min.Z);
                if (planes[i].DotCoordinate(p) < 0f)
                {
                    return false;
                }
            }
            return true;
        }

        public bool Intersects(BoundingSphere sphere)
        {
            for (int i = 0; i < 6; i++)
            {
                if (planes[i].DotCoordinate(sphere.Center) < -sphere.Radius)
                {
                    return false;
                }
            }
            return true;
        }

        public ContainmentType Contains(Vector3 point)
        {
            for (int i = 0; i < 6; i++)
            {
                if (planes[i].DotCoordinate(point) < 0f)
                {
                    return ContainmentType.Disjoint;
                }
            }
            return ContainmentType.Contains;
        }
    }
}
