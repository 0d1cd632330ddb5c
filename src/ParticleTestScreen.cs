/*
 * Interactive test screen for one particle system, registered with ParticleSystemManager under a
 * fixed name and loaded with default settings when the screen is built. Each Update reads keys to
 * reload or save that system, to start a stationary burst emitter or a circling emitter, or to
 * stop the circling one. It then lets the manager update. Emitters add particles straight into the
 * named system through AddParticle, and RenderFrame clears the screen and hands the camera
 * matrices to the manager.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace JetOut
{
    public class ParticleTestScreen : IGameScreen
    {
        /// <summary>
        /// Adds one particle per Update at a fixed point with no inherited velocity, for 100
        /// updates, then reports itself dead.
        /// </summary>
        private class MyParticleEmitter : IParticleEmitter
        {
            ParticleSystem ps;
            Vector3 position;
            int numParticlesToEmit = 100;

            public MyParticleEmitter(Vector3 pos, string systemName)
            {
                position = pos;
                ps = ParticleSystemManager.GetParticleSystem(systemName);
            }

            #region IParticleEmitter Members

            public bool Update(GameTime time)
            {
                if (numParticlesToEmit <= 0)
                {
                    return false;
                }

                ps.AddParticle(position, Vector3.Zero);
                numParticlesToEmit--;

                return true;
            }

            #endregion
        }

        /// <summary>
        /// Circles the origin at height 2 and emits emissionRate particles per second of game time,
        /// carrying fractional counts over between updates.
        /// </summary>
        private class MyMovingParticleEmitter : IParticleEmitter
        {
            ParticleSystem ps;
            Vector3 position;
            Vector3 lastPosition;
            float numParticlesToEmit = 0.0f;
            float emissionRate = 1.0f;
            bool alive = true;

            public MyMovingParticleEmitter(Vector3 pos, string systemName)
            {
                position = pos;
                ps = ParticleSystemManager.GetParticleSystem(systemName);
            }

            #region IParticleEmitter Members

            public bool Update(GameTime gameTime)
            {
                double totalSeconds = gameTime.TotalGameTime.TotalSeconds;
                double deltaSeconds = gameTime.ElapsedGameTime.TotalSeconds;

                // Radius 5; one revolution takes 2π seconds of game time.
                position.X = (float)Math.Sin(totalSeconds) * 5;
                position.Z = (float)Math.Cos(totalSeconds) * 5;
                position.Y = 2.0f;

                // Difference from the previous Update, not a per-second rate. On the first call
                // lastPosition is zero, so this is the whole offset from the origin.
                Vector3 velocity = position - lastPosition;
                lastPosition = position;

                // Example: at rate 1 and 0.0167 s per update the count reaches 1 after about 60
                // updates; at 1.005 one particle is added and 0.005 carries over.
                numParticlesToEmit += emissionRate * (float)deltaSeconds;

                int intPart = (int)numParticlesToEmit;

                for (int i = 0; i < intPart; i++)
                {
                    ps.AddParticle(position, velocity);
                }

                numParticlesToEmit -= intPart;

                // Stays true until Kill, so until then the emitter has no end.
                return alive;
            }

            public void Kill()
            {
                alive = false;
            }

            #endregion
        }

        private const string TestParticleSystemName = "ParticleTest";
        private const float worldSize = 5000.0f;
        private const float viewDistance = 5000.0f;
        private const float worldHeight = 100.0f;

        private IParticleEmitter emitter;

        private Camera camera = new Camera(new Vector3(20, 20, 20), new Vector3(0, 0, 0));

        /// <summary>
        /// Loads the system at once, so BaseGame's device and content manager must already exist
        /// when this screen is built.
        /// </summary>
        public ParticleTestScreen()
        {
            ParticleSystemManager.AddParticleSystem(new ParticleSystem(new ParticleSystemSettings()), TestParticleSystemName);
            ParticleSystemManager.GetParticleSystem(TestParticleSystemName).Load();
        }

        #region IGameScreen Members

        public virtual void Initialize()
        {
        }

        public virtual void LoadGraphicsContent(bool loadAllContent)
        {
        }

        public virtual void UnloadGraphicsContent(bool unloadAllContent)
        {
        }

        /// <summary>
        /// Each group of key checks is an else-if chain, so at most one key per group acts in a
        /// frame. F1 calls the manager's Load for the system name, then rebuilds the system's ring,
        /// effect and buffer through its own Load.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            if (KeyboardHelper.KeyHit(Keys.F1))
            {
                ParticleSystemManager.Load(TestParticleSystemName);
                ParticleSystem ps = ParticleSystemManager.GetParticleSystem(TestParticleSystemName);
                ps.Load();
            }
            else if (KeyboardHelper.KeyHit(Keys.F2))
            {
                ParticleSystemManager.Save(TestParticleSystemName);
            }

            if (KeyboardHelper.KeyHit(Keys.Space))
            {
                // This field keeps only the newest emitter; earlier ones stay registered with the
                // manager.
                emitter = new MyParticleEmitter(Vector3.Zero, TestParticleSystemName);
                ParticleSystemManager.AddParticleEmitter(emitter);
            }
            else if (KeyboardHelper.KeyHit(Keys.Enter))
            {
                emitter = new MyMovingParticleEmitter(Vector3.Zero, TestParticleSystemName);
                ParticleSystemManager.AddParticleEmitter(emitter);
            }
            else if (KeyboardHelper.KeyHit(Keys.Delete) && emitter != null && emitter.GetType() == typeof(MyMovingParticleEmitter))
            {
                ((MyMovingParticleEmitter)emitter).Kill();
            }

            // Runs every frame, whatever keys were hit.
            ParticleSystemManager.Update(gameTime);
        }

        public virtual void RenderFrame(GameTime gameTime)
        {
            BaseGame.Device.RenderState.DepthBufferEnable = true;
            BaseGame.Device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);

            Viewport viewport = BaseGame.Device.Viewport;

            // Width over height, e.g. 1280 by 720 gives about 1.78.
            float aspectRatio = (float)viewport.Width / viewport.Height;
            float fieldOfView = MathHelper.PiOver4;

            Matrix projection = Matrix.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, 1.0f,
                                                                    GameSettings.Instance.ViewDistance);

            // The target only fixes a direction, so the factor 2 does not change the view.
            Matrix view = Matrix.CreateLookAt(camera.Position, camera.Position + camera.Direction * 2, camera.Up);

            ParticleSystemManager.Render(view, projection);
        }
        #endregion
    }
}
