/*
 * One triangle of a BoundingModel: three indices into its point list plus the plane used for
 * untransformed collision.
 */
using Microsoft.Xna.Framework;

namespace JetOut
{
    public struct BoundingModelFace
    {
        public Plane plane;
        /// <summary>
        /// Null until Reset runs; copies of the struct share the same array.
        /// </summary>
        public int[] v;
        public void Reset(int v1, int v2, int v3, Plane plane)
        {
            v = new int[3];
            v[0] = v1;
            v[1] = v2;
            v[2] = v3;
            this.plane = plane;
        }

    };
}
