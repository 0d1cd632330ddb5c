using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace JetOut
{
    /// <summary>
    /// Splits the terrain's patches into quarters down to one patch a leaf. Leaves hold the world
    /// objects whose bounding spheres reach them, for culling and collision. A node's box spans
    /// its patches, and grows in height to take in the objects filed under it.
    /// </summary>
    public class QuadTree
    {
        private BoundingBox bounds;
        private List<Patch> patches;
        private QuadTree[] children;
        private List<WorldObject> objects = new List<WorldObject>();

        /// <summary>
        /// patchWorldSize is the side of one patch; a node no wider than that is a leaf.
        /// </summary>
        public QuadTree(List<Patch> patches, float patchWorldSize)
        {
            this.patches = patches;

            bounds = patches[0].Bounds;
            foreach (Patch patch in patches)
            {
                bounds.Min = Vector3.Min(bounds.Min, patch.Bounds.Min);
                bounds.Max = Vector3.Max(bounds.Max, patch.Bounds.Max);
            }

            if (patches.Count == 1 || bounds.Max.X - bounds.Min.X <= patchWorldSize * 1.5f)
            {
                return;
            }

            // Each patch goes to the quarter that holds its centre.
            Vector3 center = (bounds.Min + bounds.Max) * 0.5f;
            List<Patch>[] quarters = new List<Patch>[4];
            for (int i = 0; i < 4; i++)
            {
                quarters[i] = new List<Patch>();
            }
            foreach (Patch patch in patches)
            {
                Vector3 patchCenter = (patch.Bounds.Min + patch.Bounds.Max) * 0.5f;
                int index = 0;
                if (patchCenter.X > center.X)
                {
                    index += 1;
                }
                if (patchCenter.Z > center.Z)
                {
                    index += 2;
                }
                quarters[index].Add(patch);
            }

            List<QuadTree> nodes = new List<QuadTree>();
            foreach (List<Patch> quarter in quarters)
            {
                if (quarter.Count > 0)
                {
                    nodes.Add(new QuadTree(quarter, patchWorldSize));
                }
            }
            children = nodes.ToArray();
            this.patches = null;
        }

        /// <summary>
        /// Adds the patches and objects of the leaves that the frustum meets. The map keys on the
        /// object, so an object in several leaves is listed once.
        /// </summary>
        public void GetVisiblePatches(BoundingFrustum frustum, ref List<Patch> visiblePatches, ref Dictionary<WorldObject, WorldObject> visibleObjects)
        {
            if (!frustum.Intersects(bounds))
            {
                return;
            }

            if (children == null)
            {
                visiblePatches.AddRange(patches);
                foreach (WorldObject wo in objects)
                {
                    visibleObjects[wo] = wo;
                }
                return;
            }

            foreach (QuadTree child in children)
            {
                child.GetVisiblePatches(frustum, ref visiblePatches, ref visibleObjects);
            }
        }

        /// <summary>
        /// Whether the sphere reaches the node's area seen from above.
        /// </summary>
        private bool Reaches(BoundingSphere sphere)
        {
            float x = MathHelper.Clamp(sphere.Center.X, bounds.Min.X, bounds.Max.X) - sphere.Center.X;
            float z = MathHelper.Clamp(sphere.Center.Z, bounds.Min.Z, bounds.Max.Z) - sphere.Center.Z;
            return x * x + z * z <= sphere.Radius * sphere.Radius;
        }

        /// <summary>
        /// Files the object in each leaf its bounding sphere reaches, and adds those leaves to the
        /// object's own node list.
        /// </summary>
        public void AddObject(WorldObject wo)
        {
            BoundingSphere sphere = wo.BoundingSphere;
            if (!Reaches(sphere))
            {
                return;
            }

            bounds.Min.Y = System.Math.Min(bounds.Min.Y, sphere.Center.Y - sphere.Radius);
            bounds.Max.Y = System.Math.Max(bounds.Max.Y, sphere.Center.Y + sphere.Radius);

            if (children == null)
            {
                objects.Add(wo);
                wo.QuadTreeNodes.Add(this);
                return;
            }

            foreach (QuadTree child in children)
            {
                child.AddObject(wo);
            }
        }

        public void RemoveObject(WorldObject wo)
        {
            objects.Remove(wo);
        }

        /// <summary>
        /// Tests the moving sphere against the patches and the objects, other than the mover
        /// itself, of the leaves that the movement reaches.
        /// </summary>
        public void Collide(ref World.CollisionData data)
        {
            CollisionHelper.CollisionData colData = data.colData;
            Vector3 center = colData.position + colData.velocity * 0.5f;
            BoundingSphere movement = new BoundingSphere(center, colData.distanceToTravel * 0.5f + colData.radius);
            if (!Reaches(movement))
            {
                return;
            }

            if (children == null)
            {
                foreach (Patch patch in patches)
                {
                    patch.Collide(ref data);
                }
                foreach (WorldObject wo in objects)
                {
                    if (wo != data.self)
                    {
                        wo.Collide(ref data);
                    }
                }
                return;
            }

            foreach (QuadTree child in children)
            {
                child.Collide(ref data);
            }
        }

        /// <summary>
        /// The nearest hit of the ray on the patches it meets, or null.
        /// </summary>
        public float? Intersects(Ray ray)
        {
            if (!ray.Intersects(bounds).HasValue)
            {
                return null;
            }

            float? nearest = null;
            if (children == null)
            {
                foreach (Patch patch in patches)
                {
                    if (ray.Intersects(patch.Bounds).HasValue)
                    {
                        nearest = Nearer(nearest, patch.Intersects(ray));
                    }
                }
                return nearest;
            }

            foreach (QuadTree child in children)
            {
                nearest = Nearer(nearest, child.Intersects(ray));
            }
            return nearest;
        }

        private static float? Nearer(float? a, float? b)
        {
            if (!a.HasValue || (b.HasValue && b.Value < a.Value))
            {
                return b;
            }
            return a;
        }
    }
}
