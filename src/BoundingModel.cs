/*
 * Holds a triangle mesh as a list of points plus faces that index into it, and uses it for ray
 * picking, swept collision and debug drawing. Transform maps every point by a world matrix into
 * transformedPoints, mirrors them into red vertices and refits a bounding box; Intersect,
 * CollideTransformed and Render then read those cached results. CollideNonTransformed works on the
 * raw points and each face's stored plane instead, so it needs no prior Transform. The static
 * effect and vertex declaration are shared by all instances and must be assigned before Render.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace JetOut
{
    /// <summary>
    /// A triangle mesh used for collision and debug drawing. Transform must run before Intersect,
    /// CollideTransformed or Render, because those use the transformed points and vertices.
    /// </summary>
    public class BoundingModel
    {
        /// <summary>
        /// World-space copy of points, allocated on the first Transform and reused on every later
        /// call.
        /// </summary>
        private Vector3[] transformedPoints;
        static public VertexDeclaration vertexDecl;

        static public Effect effect;

        public VertexPositionColor[] vertices;

        /// <summary>
        /// Flattened face corners, three per face, built once on the first Render.
        /// </summary>
        int[] indices;

        List<Vector3> points = new List<Vector3>();
        
        List<BoundingModelFace> faces = new List<BoundingModelFace>();

        BoundingBox boundingBox = new BoundingBox();

        public BoundingModel()
        {
        }
        public BoundingModel(List<Vector3>points, List<BoundingModelFace>faces)
        {
            this.points = points;
            this.faces = faces;
        }

        /// <summary>
        /// Both arrays are sized from points.Count on the first call only, so the point list must
        /// not grow after that or the loop would index past their ends.
        /// </summary>
        public void Transform(Matrix worldMatrix)
        {
            if (transformedPoints == null)
            {
                transformedPoints = new Vector3[points.Count];
            }

            if (vertices == null)
            {
                vertices = new VertexPositionColor[points.Count];
            }
            for (int i = 0; i < points.Count; ++i)
            {
                Vector3 transformed = Vector3.Transform(points[i], worldMatrix);
                transformedPoints[i] = transformed;

                vertices[i].Position = transformedPoints[i];
                vertices[i].Color = Color.Red;
            }
            // This box serves as the cheap early-out test in CollideTransformed.
            boundingBox = BoundingBox.CreateFromPoints(transformedPoints);
        }

        public float? Intersect(Ray ray)
        {
            float? distanceToModel = null;
            // Returns the distance to the nearest face that the ray hits.
            foreach (BoundingModelFace face in faces)
            {
                float? distanceToFace = CollisionHelper.IntersectTriangle(ray, float.MaxValue, transformedPoints[face.v[0]],
                    transformedPoints[face.v[1]], transformedPoints[face.v[2]]);
                // A lifted comparison against null yields false, so the first hit needs the
                // explicit null test; hits at 5 and then 3 leave 3, and no hits at all leave null.
                if (distanceToFace != null && (distanceToModel == null || distanceToFace < distanceToModel))
                    distanceToModel = distanceToFace;
            }
            return distanceToModel;
        }

        public void CollideTransformed(ref CollisionHelper.CollisionData collisionData)
        {
            // The foreach is the body of the second if: faces are tested only when the ray meets
            // the box and the entry distance is below distanceToTravel, so a box entry at 12 with
            // 10 to travel skips every face. A ray starting inside the box reports 0 and passes.
            if (collisionData.ray.Intersects(boundingBox) != null)
                if(collisionData.ray.Intersects(boundingBox) < collisionData.distanceToTravel)
            foreach (BoundingModelFace face in faces)
            {
                CollisionHelper.CollideWithTriangle(ref collisionData,
                    transformedPoints[face.v[0]], transformedPoints[face.v[1]], transformedPoints[face.v[2]]);
            }
       
        }
        /// <summary>
        /// Tests every face in untransformed model space with its precomputed plane, so the ray in
        /// collisionData has to be in that same space.
        /// </summary>
        public void CollideNonTransformed(ref CollisionHelper.CollisionData collisionData)
        {
            foreach (BoundingModelFace face in faces)
            {
                CollisionHelper.CollideWithTriangle(ref collisionData,
                    points[face.v[0]], points[face.v[1]], points[face.v[2]], face.plane);
            }


        
        }

        public Vector3[] TransformedPoints
        {
            get
            {
                return transformedPoints;
            }
        }

    
        /// <summary>
        /// Indices are built lazily, so faces changed after the first call are not reflected.
        /// Culling is off so triangles show from both sides, and each effect pass draws faces.Count
        /// triangles from points.Count vertices.
        /// </summary>
        public void Render(Matrix worldViewProj, GraphicsDevice device)
        {
            if (indices == null)
            {
                indices = new int[faces.Count * 3];

                int count = 0;
                foreach (BoundingModelFace face in faces)
                {
                    indices[count++] = face.v[0];
                    indices[count++] = face.v[1];
                    indices[count++] = face.v[2];
                }
            }
            device.VertexDeclaration = vertexDecl;
            device.RenderState.CullMode = CullMode.None;


            effect.Parameters["worldViewProj"].SetValue(worldViewProj);

            effect.Begin();

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                device.DrawUserIndexedPrimitives<VertexPositionColor>(
                    PrimitiveType.TriangleList, vertices, 0, points.Count, indices, 0, faces.Count);
                pass.End();
            }

            effect.End();

        }

        /// <summary>
        /// Replacing the point or face list does not resize transformedPoints, vertices or indices,
        /// which keep the sizes taken from the earlier lists.
        /// </summary>
        public List<Vector3> Points
        {
            get { return points; }
            set { points = value; }
        }
        public List<BoundingModelFace> Faces
        {
            get { return faces; }
            set { faces = value; }
        }
    }
}
