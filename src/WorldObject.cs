/*
 * Places one shared MyModel in the world under its own world matrix and keeps what other systems
 * need: per-mesh render instances with materials, a bounding sphere, and an optional collision
 * BoundingModel transformed into world space. The object registers as a user of its model.
 * OnModelLoaded, run from the constructor when the model is already loaded, rebuilds all of that
 * and adds the object to the world; it must have run before WorldMatrix or AddToRender is used.
 * Moving the object removes it from the world and its quadtree nodes, recomputes its bounds and
 * adds it back. Collision and ray tests use the sphere as a cheap first check and the bounding
 * model, when present, for the final result.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JetOut
{
    public class WorldObject : IModelUser
    {
        private string name;
        private MyModel model;
        private Matrix worldMatrix;
        /// <summary>
        /// Kept in world space. It is built from the mesh spheres or the collision points, then
        /// recentred and rescaled whenever the world matrix changes.
        /// </summary>
        protected BoundingSphere boundingSphere;
        /// <summary>
        /// Radius before the world matrix's scale is applied. UpdateBoundingSphere multiplies it by
        /// the largest axis scale.
        /// </summary>
        private float originalBoundingSphereRadius;
        private Material material;
        private List<MeshInstance> meshInstances = new List<MeshInstance>();
        /// <summary>
        /// Absolute bone transforms of the model, indexed by bone index. Null until OnModelLoaded
        /// runs.
        /// </summary>
        protected Matrix[] transforms;
        /// <summary>
        /// Quadtree nodes currently holding this object. The list is cleared each time the object
        /// leaves the world.
        /// </summary>
        private List<QuadTree> quadTreeNodes = new List<QuadTree>();
        protected BoundingModel boundingModel;
        private bool collisions;

        protected World world;

        /// <summary>
        /// When set, the mesh whose parent bone's parent has this name supplies the bounding sphere
        /// instead of the merged one.
        /// </summary>
        protected string mainMesh;

        public WorldObject(string name, string modelName, Matrix worldMatrix, World world)
        {
            this.name = name;
            // A model name the manager does not know gives null here, and AddUser then throws.
            model = ModelManager.GetModelByName( modelName );
            model.AddUser(this);
            this.worldMatrix = worldMatrix;
            this.world = world;

            // When the model is not loaded yet, no meshes or bounds exist and the object is not
            // added to the world here.
            if( model.IsLoaded() )
            {
                OnModelLoaded();
            }            
        }

      

        private void ComposeBoundingSphere()
        {
            // Starts as a zero-radius sphere at the world position and grows it mesh by mesh.
            BoundingSphere sphere = new BoundingSphere( WorldMatrix.Translation, 0);

            foreach( ModelMesh mesh in model.Model.Meshes )
            {
                BoundingSphere meshSphere = mesh.BoundingSphere;
                Vector3 centerOffset = sphere.Center - meshSphere.Center;
                float distance = centerOffset.Length();

                // A mesh sphere that holds the current one replaces it; one that reaches outside
                // it grows it.
                if( distance + sphere.Radius <= meshSphere.Radius )
                {
                    sphere = meshSphere;
                }
                else if( distance + meshSphere.Radius > sphere.Radius )
                {
                    // Example: current radius 1, mesh radius 2 and centers 5 apart give a new
                    // radius of 4, centered halfway across the combined span of 8.
                    float radius = (distance + sphere.Radius + meshSphere.Radius) * 0.5f;

                    // The distance is above zero here. A zero distance with a larger mesh sphere
                    // takes the first branch, and any other zero distance fails this branch's
                    // test, so Normalize never sees a zero vector.
                    centerOffset.Normalize();
                    // centerOffset points from the mesh center toward the current center. With the
                    // example numbers, the new center lies 2 units from the mesh center toward the
                    // old one.
                    sphere.Center = meshSphere.Center + centerOffset * (radius - meshSphere.Radius);
                    sphere.Radius = radius;
                }
            }

            boundingSphere = sphere;
        }

        public virtual void OnModelLoaded()
        {
            // Without a loaded XNA model nothing is rebuilt and the object is not added to the
            // world.
            if( model.Model == null )
            {
                return;
            }

            boundingModel = null;

            if (model.BoundingModel != null)
            {
                // collisions is only ever set to true here; a model without a bounding model
                // leaves the previous value.
                collisions = true;
                // Each object builds its own BoundingModel from the model's points and faces and
                // later transforms it with its own world matrix.
                boundingModel = new BoundingModel(model.BoundingModel.Points, model.BoundingModel.Faces);
            }

            // This can run again after a reload or a model change, so the old instances are
            // cleared and the object leaves the world before the rebuild. It is added back at the
            // end.
            meshInstances.Clear();
            RemoveFromWorld();
            Model mod = model.Model;

            transforms = new Matrix[mod.Bones.Count];
            mod.CopyAbsoluteBoneTransformsTo( transforms );

            bool sphereFound = false;

            foreach( ModelMesh mesh in mod.Meshes )
            {
                // Only the first part of each mesh is turned into an instance.
                ModelMeshPart meshPart = mesh.MeshParts[0];

                if( ( mainMesh != null ) && ( mesh.ParentBone.Parent.Name == mainMesh ) )
                {
                    boundingSphere = new BoundingSphere( mesh.BoundingSphere.Center, mesh.BoundingSphere.Radius );
                    sphereFound = true;
                }

                MeshInstance meshInstance = new MeshInstance( mesh.VertexBuffer, mesh.IndexBuffer, meshPart );

                meshInstance.Material = null;
                if( model.HasMultiMaterials )
                {
                    Material mat = null;
                    // Materials are keyed by the name of the mesh's parent bone's parent. A
                    // missing key falls through to the model's single material below.
                    if( model.Materials.TryGetValue( mesh.ParentBone.Parent.Name, out mat ) )
                    {
                        meshInstance.Material = mat;
                    }
                }

                if( meshInstance.Material == null )
                {
                    meshInstance.Material = model.Material;
                }

                meshInstances.Add( meshInstance );
            }

            // Without a matching main mesh, the sphere is merged from all the mesh spheres.
            if( !sphereFound )
            {
                ComposeBoundingSphere();
            }

            // Transformed here because the sphere below is built from its transformed points.
            UpdateBoundingModel();

            if( boundingModel != null )
            {
                // With a collision mesh, the sphere is rebuilt around its transformed points,
                // which already include the world matrix; the radius before scaling comes from the
                // untransformed points.
                boundingSphere = BoundingSphere.CreateFromPoints( boundingModel.TransformedPoints );
                originalBoundingSphereRadius = BoundingSphere.CreateFromPoints( boundingModel.Points ).Radius;
            }
            else
            {
                originalBoundingSphereRadius = boundingSphere.Radius;
                // Moves the sphere to the world position and scales its radius.
                UpdateBoundingSphere();
            }

            world.AddObject( this );
        }

        public void OnModelUnloaded()
        {
        }

        public MyModel Model
        {
            set
            {
                // Moves this user from the old model to the new one, so only the new one calls it.
                model.RemoveUser(this);
                model = value;
                model.AddUser(this);
                OnModelLoaded();
            }
            get
            {
                return model;
            }
        }

        public Material Material
        {
            // Overrides the material of every current mesh instance. A later OnModelLoaded rebuild
            // reassigns materials from the model and ignores this field.
            set
            {
                material = value;
                foreach( MeshInstance mesh in meshInstances )
                {
                    mesh.Material = material;
                }
            }
            get
            {
                return material;
            }
        }

        public void Dispose()
        {
            // After this the model reference is null, so the Model setter and any call that
            // reaches the model throw.
            RemoveFromWorld();
            model.RemoveUser(this);
            model = null;
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public BoundingSphere BoundingSphere
        {
            get
            {
                return boundingSphere;
            }
        }

        private void UpdateBoundingSphere()
        {
            boundingSphere.Center = worldMatrix.Translation;

            // Translation is zeroed so that transforming the unit axes below measures only the
            // scale and rotation, giving each axis's scale.
            Matrix worldMat = ConstructWorldMatrix();
            worldMat.Translation = Vector3.Zero;

            Vector3 vx = new Vector3(1, 0, 0);
            Vector3 vy = new Vector3(0, 1, 0);
            Vector3 vz = new Vector3(0, 0, 1);

            vx = Vector3.Transform(vx, worldMat);
            vy = Vector3.Transform(vy, worldMat);
            vz = Vector3.Transform(vz, worldMat);

            float vxl = vx.Length();
            float vyl = vy.Length();
            float vzl = vz.Length();


            float maxLen1 = System.Math.Max(vxl, vyl);
            float maxLen2 = System.Math.Max(maxLen1, vzl);

            // Example: a world scale of 20 on every axis makes each axis length 20, so an original
            // radius of 1.5 becomes 30.
            boundingSphere.Radius = maxLen2 * originalBoundingSphereRadius;
        }

        private void UpdateBoundingModel()
        {
            if (boundingModel != null)
            {
                boundingModel.Transform(ConstructWorldMatrix());
            }
        }

        public Matrix WorldMatrix
        {
            set
            {
                // Removed first so the object leaves the quadtree nodes of its old position;
                // AddObject places it again with the new bounds. The bound updates read the bone
                // transforms, so OnModelLoaded must have run.
                RemoveFromWorld();
                worldMatrix = value;
                UpdateBoundingSphere();
                UpdateBoundingModel();

                world.AddObject( this );
            }
            get
            {
                return worldMatrix;
            }
        }

        public List<MeshInstance> Meshes
        {
            get
            {
                return meshInstances;
            }
        }

        public List<QuadTree> QuadTreeNodes
        {
            get
            {
                return quadTreeNodes;
            }
        }

        private Matrix ConstructWorldMatrix()
        {
            // The first mesh's bone transform stands for the whole model when the bounding model
            // is placed and the scale is measured.
            return transforms[model.Model.Meshes[0].ParentBone.Index] * model.InitMatrix * worldMatrix;
        }

        public void AddToRender()
        {
            int index = 0;
            foreach (MeshInstance meshInstance in meshInstances)
            {
                // index pairs each instance with the mesh it was built from, which holds because
                // OnModelLoaded adds one instance per mesh in mesh order. The matrix is refreshed
                // on every call.
                meshInstance.WorldMatrix = transforms[model.Model.Meshes[index].ParentBone.Index] * model.InitMatrix * worldMatrix;
                RenderManager.AddToRender(meshInstance);
                ++index;
            }
        }

        public void RemoveFromWorld()
        {
            // remove from quadtree nodes
            foreach (QuadTree node in quadTreeNodes)
            {
                node.RemoveObject(this);
            }
            // Also removes the object from the world's own object list, not just from the quadtree
            // nodes.
            world.WorldObjects.Remove(this);
            quadTreeNodes.Clear();
        }

        public bool Collisions
        {
            set { collisions = value; }
            get { return collisions; }
        }

        protected bool CheckCollision(ref World.CollisionData collisionData)
        {
            Vector3 diff = collisionData.colData.position - boundingSphere.Center;
            // Distance from the volume's position to the sphere's surface, which is negative when
            // the position is inside.
            float dist = diff.Length() - boundingSphere.Radius;

            float distLimit = collisionData.colData.distanceToTravel + collisionData.colData.radius * 2;
            // Example: a sphere of radius 10 at the origin and a position 25 away give 15. With 5
            // to travel and a radius of 3 the limit is 11, so there is no hit; 10 to travel gives
            // 16 and a hit.
            if (dist < distLimit)
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Collide the object with the moving collision volume
        /// </summary>
        /// <param name="collisionData">The collision data</param>
        public virtual void Collide(ref World.CollisionData collisionData)
        {
            if (CheckCollision(ref collisionData))
            {
                // Objects without a bounding model pass the check but leave the collision data
                // unchanged.
                if (boundingModel != null)
                {
                    boundingModel.CollideTransformed(ref collisionData.colData);
                }
            }
        }

        /// <summary>
        /// Ray intersection with the object
        /// </summary>
        /// <param name="ray">The ray</param>
        public float? Intersect(Ray ray)
        {
            float? dist = ray.Intersects(boundingSphere);

            if (dist.HasValue)
            {
                if (boundingModel != null)
                {
                    // The sphere hit only filters. The bounding model's answer replaces it, so a
                    // ray that misses the mesh can still return null.
                    dist = boundingModel.Intersect(ray);
                }
            }

            return dist;
        }

        /// <summary>
        ///  Update the object
        /// </summary>
        /// <param name="gameTime">game time</param>
        /// <param name="deltaTime">time since last update</param>
        public virtual void Update(GameTime gameTime, float deltaTime)
        {
        }

        public void RenderBounds( Matrix viewMatrix, Matrix projMatrix )
        {
            if( boundingModel != null )
            {
                // The bounding model is drawn with the view and projection matrices combined into
                // one.
                boundingModel.Render( viewMatrix * projMatrix, BaseGame.Device );
            }
        }
    }
}
