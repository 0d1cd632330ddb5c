/*
 * Owns the skybox, terrain and water plus a list of world objects, and drives their per-frame
 * updates and rendering. Each render pass draws the skybox, resolves terrain visibility, draws the
 * terrain, then queues the objects the terrain reports visible into RenderManager and draws them
 * in one call. The reflection pass does this through the water's reflection view and returns that
 * view, so the main Render can hand it to the water with the reflection map. Objects added here
 * are also registered with the terrain, which handles culling and collision. Lighting and fog
 * values are static and so shared by every World.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace JetOut
{
    public class World
    {

        public void LoadGraphicsContent(bool loadAllContent)
        {
            skybox.LoadGraphicsContent(loadAllContent);
            terrain.LoadGraphicsContent(loadAllContent);
            water.LoadGraphicsContent(loadAllContent);
        }
        public void UnloadGraphicsContent(bool unloadAllContent)
        {
            skybox.UnloadGraphicsContent(unloadAllContent);
            terrain.UnloadGraphicsContent(unloadAllContent);
            water.UnloadGraphicsContent(unloadAllContent);
        }

        // data
        private Skybox skybox;
        private Terrain terrain;
        private Water water;

        public static Vector3 LightDirection
        {
            get { return World.lightDirection; }
            set { World.lightDirection = value; }
        }

        public static Vector4 FogColor { get { return World.fogColor; } }
        public static Vector3 LightPosition { get { return World.lightPosition; } }
        public static Vector4 LightColor { get { return World.lightColor; } }
        public static Vector4 AmbientLightColor { get { return World.ambientLightColor; } }

        private static Vector3 lightPosition = new Vector3(1000, 1000, 1000);
        private static Vector3 lightDirection = new Vector3(0f, -1f, 0f);
        private static Vector4 lightColor = new Vector4(1f, 1f, 1f, 1f);


        private static Vector4 ambientLightColor = new Vector4(0.1f, 0.1f, 0.1f, 1f);
        private static Vector4 fogColor = new Vector4(0.6f, 0.6f, 0.65f, 0.5f);

        List<WorldObject> worldObjects = new List<WorldObject>();


        /// <summary>
        /// Pairs the moving object and the object it met with the helper's collision data, which
        /// each instance creates on construction.
        /// </summary>
        public class CollisionData
        {
            public WorldObject self;
            public WorldObject target;
            
            // collision data
            public CollisionHelper.CollisionData colData = new CollisionHelper.CollisionData();
        }



        /// <summary>
        /// Overwrites the static light direction with the unit vector from lightPosition toward the
        /// origin: (1000, 1000, 1000) gives (-1, -1, -1) normalized, about (-0.577, -0.577,
        /// -0.577). Every construction repeats this, replacing any value set through
        /// LightDirection.
        /// </summary>
        public World(Skybox skybox, Terrain terrain, Water water)
        {
            lightDirection = Vector3.Zero - lightPosition;
            lightDirection.Normalize();

            // grab references
            this.skybox = skybox;
            this.terrain = terrain;
            this.water = water;


        }
        public Terrain Terrain
        {
            get { return terrain; }
        }
        public Water Water
        {
            get { return water; }
        }
        public Skybox Skybox
        {
            get { return skybox; }
        }

        public Matrix RenderWaterReflection(Matrix view, Matrix projection, float fov, float aspect)
        {
            // Drawing between BeginReflection and EndReflection uses the reflection view returned
            // here.
            Matrix reflectionView = Water.BeginReflection(view, projection);

            // render skybox and terrain for reflection
            Skybox.Render(reflectionView, fov, aspect);

            // Visibility must be resolved before RenderWorldObjects, because that method draws
            // terrain.VisibleObjects.
            Terrain.ResolveVisibility(reflectionView, projection);
            Terrain.Render(reflectionView, projection, false);

            RenderWorldObjects(reflectionView, projection);


            Water.EndReflection();

            return reflectionView;
        }

        /// <summary>
        /// Takes the view returned by RenderWaterReflection; the water is drawn last, after the
        /// terrain and objects.
        /// </summary>
        public void Render(Matrix view, Matrix projection, float fov, float aspect,
                           Matrix reflectionView, Texture2D reflectionMap)
        {
            Skybox.Render(view, fov, aspect);

            Terrain.ResolveVisibility(view, projection);
            Terrain.Render(view, projection, false);

            RenderWorldObjects(view, projection);

            Water.Render(view, projection, reflectionView, reflectionMap);
        }

        /// <summary>
        /// Same pass as above without any water.
        /// </summary>
        public void Render(Matrix view, Matrix projection, float fov, float aspect)
        {
            Skybox.Render(view, fov, aspect);

            Terrain.ResolveVisibility(view, projection);
            Terrain.Render(view, projection, false);

            RenderWorldObjects(view, projection);
        }

        private void RenderWorldObjects(Matrix view, Matrix projection)
        {
            // Each frame's queue starts empty; visible objects queue themselves and are drawn
            // together.
            RenderManager.StartNewFrame();
            foreach (WorldObject visible in terrain.VisibleObjects)
                visible.AddToRender();

            RenderManager.Render(view, projection);
        }

        public void Collide(ref CollisionData collisionData)
        {
            // Only the terrain is consulted for collisions.
            Terrain.Collide(ref collisionData);
        }

        public void AddObject(WorldObject worldObject)
        {
            // Duplicates are ignored, so an object is never registered twice with the terrain.
            if (!worldObjects.Contains(worldObject))
            {
                // add to world
                worldObjects.Add(worldObject);

                // add to culling system
                Terrain.AddObject(worldObject);
            }
        }

        static double prevTime = 0;
        static double physicsLagTime = 0;
        static double deltaTime = (1.0 / 100.0);

        /// <summary>
        /// Physics runs before the water update each frame.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            UpdatePhysics(gameTime);
            water.Update(gameTime);
            

        }

        public List<WorldObject> WorldObjects
        {
            get { return worldObjects; }
        }

        /// <summary>
        /// Stores the current total game time in static prevTime, shared by all World instances.
        /// </summary>
        public void Start(GameTime gameTime)
        {
            prevTime = gameTime.TotalGameTime.TotalSeconds;
        }

        private void UpdatePhysics(GameTime gameTime)
        {
                 // Each object steps with this frame's actual elapsed seconds, so the step size
                 // varies between frames. Loops over a copy, since setting an object's WorldMatrix
                 // moves it to the end of the list.
                 foreach (WorldObject worldObject in new List<WorldObject>(worldObjects))
                    worldObject.Update(gameTime,(float)gameTime.ElapsedGameTime.TotalSeconds);
        }

   


    }
}
