/*
 * Draws point-sprite particles from a fixed-size ring of vertices that four moving indices split
 * into retired, active, new and free spans, in that order around the ring. AddParticle writes into
 * the free span. Render uploads the new span to a dynamic vertex buffer and draws everything from
 * firstActiveParticle up to firstFreeParticle. Update retires particles older than Duration and
 * frees retired slots three renders later. Positions are never advanced on the CPU: only start
 * position, velocity, random values and start time are uploaded, and the settings reach the effect
 * as parameters. Load must run before any other call, since it allocates the array, buffer and
 * effect.
 */
using System;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace JetOut
{
    /// <summary>
    /// Tuning values for one particle system as public fields with defaults. Durations, sizes,
    /// colours, EndSpeed and Gravity go to the effect; the speed ranges and InheritVelocity shape
    /// each particle's start velocity in AddParticle.
    /// </summary>
    [Serializable]
    public class ParticleSystemSettings
    {
        public string TextureName = "rock01";
        /// <summary>
        /// Length of the ring. One slot always stays empty to tell a full ring from an empty one,
        /// and retired slots still hold space, so fewer than this many particles can be live at
        /// once.
        /// </summary>
        public int MaxParticles = 100;

        /// <summary>
        /// Seconds a particle stays active before RetireActiveParticles retires it; DurationRandom
        /// is only passed to the effect and does not change retirement.
        /// </summary>
        public float Duration = 1.0f;
        public float DurationRandom = 0.8f;

        public float MinHorizontalSpeed = 1.0f;
        public float MaxHorizontalSpeed = 1.0f;

        public float MinVerticalSpeed = 1.0f;
        public float MaxVerticalSpeed = 1.0f;

        public float EndSpeed = 1.0f;

        public Vector4 MinColor = new Vector4(1, 1, 1, 1);
        public Vector4 MaxColor = new Vector4(1, 1, 1, 1);

        public float MinStartSize = 2.0f;
        public float MaxStartSize = 2.0f;

        public float MinEndSize = 2.0f;
        public float MaxEndSize = 2.0f;

        /// <summary>
        /// Sent to the effect as (0, Gravity, 0), so it acts only along Y.
        /// </summary>
        public float Gravity = -9.81f;

        /// <summary>
        /// Scales the velocity passed to AddParticle: 0 ignores it, 1 keeps it whole.
        /// </summary>
        public float InheritVelocity = 1.0f;

        /// <summary>
        /// With SetRenderStates using BlendFunction.Add, the default One/One pair gives additive
        /// blending.
        /// </summary>
        public Blend SrcBlend = Blend.One;
        public Blend DestBlend = Blend.One;
    }

    public class ParticleSystem
    {
        /// <summary>
        /// Per-particle vertex as uploaded to the buffer; its field order must match VertexElements
        /// and SizeInBytes.
        /// </summary>
        public struct ParticleVertex
        {
            public Vector3 Position;
            public Vector3 Velocity;
            public Vector4 Random;
            public float Time;

            /// <summary>
            /// Eleven 4-byte floats, so 44 bytes per vertex.
            /// </summary>
            public static int SizeInBytes
            {
                get { return (3 + 3 + 4 + 1) * sizeof(float); }
            }

            /// <summary>
            /// Offsets follow the field order: Position at 0, Velocity at 12 as the normal, Random
            /// at 24 as texture coordinate 0 and Time at 40 as texture coordinate 1.
            /// </summary>
            public static readonly VertexElement[] VertexElements = new VertexElement[]
		    {
			    new VertexElement(0,  0,  VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position,          0),
			    new VertexElement(0, 12,  VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal,            0),
			    new VertexElement(0, 24,  VertexElementFormat.Vector4, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0),
                new VertexElement(0, 40,  VertexElementFormat.Single,  VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 1),
		    };
        }

        /// <summary>
        /// Ring of particle slots. After retirement a slot's Time holds the drawCounter value of
        /// that moment instead of a start time.
        /// </summary>
        ParticleVertex[] particles;

        Effect effect;
        VertexBuffer vertexBuffer;
        VertexDeclaration vertexDecl;

        /// <summary>
        /// Going around the ring, firstActiveParticle to firstNewParticle are active and uploaded.
        /// firstNewParticle to firstFreeParticle are added but not uploaded. firstFreeParticle to
        /// firstRetiredParticle are free, and firstRetiredParticle to firstActiveParticle are
        /// retired but not yet reusable. Two equal neighbouring indices mean an empty span.
        /// </summary>
        int firstNewParticle;
        int firstActiveParticle;
        int firstFreeParticle;
        int firstRetiredParticle;
        /// <summary>
        /// Game time in seconds from the last Update. New particles take it as their start time,
        /// and the effect receives it as Time.
        /// </summary>
        float currentTime;

        ParticleSystemSettings settings;

        /// <summary>
        /// Number of Render calls so far; retired particles are aged in these units, not in
        /// seconds.
        /// </summary>
        int drawCounter;

        /// <summary>
        /// Handles fetched once in GetParameters, so per-frame updates skip name lookups.
        /// </summary>
        EffectParameter effectViewMatrix;
        EffectParameter effectProjMatrix;
        EffectParameter effectViewportHeight;
        EffectParameter effectTime;

        EffectParameter effectDuration;
        EffectParameter effectDurationRandom;
        EffectParameter effectStartSize;
        EffectParameter effectEndSize;
        EffectParameter effectMinColor;
        EffectParameter effectMaxColor;
        EffectParameter effectEndSpeed;
        EffectParameter effectGravity;

        Random rand = new Random();

        /// <summary>
        /// Only stores the settings; nothing is allocated until Load.
        /// </summary>
        public ParticleSystem(ParticleSystemSettings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Replacing the settings does not resize the ring, since MaxParticles is read only in
        /// Load. Other values are read again by later adds, updates and renders.
        /// </summary>
        public ParticleSystemSettings Settings
        {
            get
            {
                return settings;
            }
            set
            {
                settings = value;
            }
        }

        /// <summary>
        /// Allocates the ring, loads the effect and caches its parameters, then creates a vertex
        /// buffer with one vertex per slot. GetParameters must come before SetParameters, which
        /// writes through the cached handles. currentTime and drawCounter keep their values across
        /// calls.
        /// </summary>
        public void Load()
        {
            particles = new ParticleVertex[Settings.MaxParticles];
            // A new array starts empty, so a reload never indexes past a smaller one.
            firstNewParticle = firstActiveParticle = firstFreeParticle = firstRetiredParticle = 0;

            effect = BaseGame.Content.Load<Effect>(@"Content\Shaders\particles");

            GetParameters();
            SetParameters();

            // Dynamic and write-only so Render can append with NoOverwrite; Points marks the
            // contents for point-list drawing.
            vertexBuffer = new VertexBuffer(BaseGame.Device,
                    (ParticleVertex.SizeInBytes * particles.Length), ResourceUsage.WriteOnly | ResourceUsage.Points | ResourceUsage.Dynamic, ResourceManagementMode.Manual);

            vertexDecl = new VertexDeclaration(BaseGame.Device, ParticleVertex.VertexElements);
        }

        /// <summary>
        /// Releases the buffer and declaration and nulls them, so a second call does nothing. The
        /// effect and texture come from the content manager and are left to it.
        /// </summary>
        public void Dispose()
        {
            if (vertexBuffer != null)
            {
                vertexBuffer.Dispose();
                vertexBuffer = null;
            }

            if (vertexDecl != null)
            {
                vertexDecl.Dispose();
                vertexDecl = null;
            }
        }

        /// <summary>
        /// Returns true when AddParticle would accept one more particle, using the same test.
        /// Example with 100 slots: firstFreeParticle 99 wraps to 0, and if firstRetiredParticle is
        /// 0 the ring is full and this returns false.
        /// </summary>
        public bool FreeParticles()
        {
            int nextFreeParticle = firstFreeParticle + 1;

            if (nextFreeParticle >= particles.Length)
            {
                nextFreeParticle = 0;
            }

            if (nextFreeParticle == firstRetiredParticle)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fills the slot at firstFreeParticle and then advances that index; when the ring is full
        /// the particle is dropped without notice. The particle is not drawn until the next Render
        /// uploads it.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            int nextFreeParticle = firstFreeParticle + 1;

            if (nextFreeParticle >= particles.Length)
            {
                nextFreeParticle = 0;
            }

            if (nextFreeParticle == firstRetiredParticle)
            {
                return;
            }

            // Four uniform draws in [0, 1) build the start velocity and are also stored in Random
            // for the effect.
            float radAngle = (float)rand.NextDouble();
            float horizontalSpeedGen = (float)rand.NextDouble();

            float rand1 = (float)rand.NextDouble();

            float verticalSpeedGen = (float)rand.NextDouble();

            particles[firstFreeParticle].Position = position;

            // Example: MinHorizontalSpeed 1, MaxHorizontalSpeed 3, horizontalSpeedGen 0.5 and
            // radAngle 0.25 give speed 2 at a quarter turn, adding 0 to X and 2 to Z.
            Vector3 particleVelocity = velocity * settings.InheritVelocity;
            // One angle and one speed, so the horizontal direction lies on a circle.
            particleVelocity.X += (float)Math.Cos(radAngle * MathHelper.TwoPi) * MathHelper.Lerp(settings.MinHorizontalSpeed, settings.MaxHorizontalSpeed, horizontalSpeedGen);
            particleVelocity.Z += (float)Math.Sin(radAngle * MathHelper.TwoPi) * MathHelper.Lerp(settings.MinHorizontalSpeed, settings.MaxHorizontalSpeed, horizontalSpeedGen);
            // Vertical speed uses its own draw, independent of the horizontal one.
            particleVelocity.Y += MathHelper.Lerp(settings.MinVerticalSpeed, settings.MaxVerticalSpeed, verticalSpeedGen);

            particles[firstFreeParticle].Velocity = particleVelocity;

            particles[firstFreeParticle].Random.X = radAngle;
            particles[firstFreeParticle].Random.Y = horizontalSpeedGen;
            particles[firstFreeParticle].Random.Z = rand1;
            particles[firstFreeParticle].Random.W = verticalSpeedGen;

            // Every particle takes the current time, so start times do not decrease around the
            // ring while game time runs forward, and RetireActiveParticles relies on that.
            particles[firstFreeParticle].Time = currentTime;

            // Advancing the index last is what places the filled slot in the new span.
            firstFreeParticle = nextFreeParticle;
        }

        /// <summary>
        /// Uploads the span firstNewParticle to firstFreeParticle to the same offsets in the vertex
        /// buffer, in two parts when it wraps. Example with 100 slots: 95 and 3 upload slots 95 to
        /// 99, then 0 to 2. With both indices equal the else branch would upload the whole ring, so
        /// Render calls this only when they differ. NoOverwrite tells the device the written range
        /// is not used by pending draws, and the retired delay in FreeRetiredParticles is what
        /// keeps that true.
        /// </summary>
        private void AddParticlesToVertexBuffer()
        {
            if (firstNewParticle < firstFreeParticle)
            {
                vertexBuffer.SetData(firstNewParticle * ParticleVertex.SizeInBytes,
                    particles, firstNewParticle, firstFreeParticle - firstNewParticle, ParticleVertex.SizeInBytes, SetDataOptions.NoOverwrite);
            }
            else
            {
                vertexBuffer.SetData(firstNewParticle * ParticleVertex.SizeInBytes,
                    particles, firstNewParticle, particles.Length - firstNewParticle, ParticleVertex.SizeInBytes, SetDataOptions.NoOverwrite);

                if (firstFreeParticle > 0)
                {
                    vertexBuffer.SetData(0,
                        particles, 0, firstFreeParticle, ParticleVertex.SizeInBytes, SetDataOptions.NoOverwrite);
                }
            }

            // The uploaded particles join the active span.
            firstNewParticle = firstFreeParticle;
        }

        /// <summary>
        /// Walks from the oldest active particle and retires each one whose age has reached
        /// Duration. It stops at the first younger one, since later slots were added no earlier.
        /// Particles not yet uploaded are never retired here. Example: Duration 1, start 10.2 and
        /// currentTime 11.3 give age 1.1, so that particle retires.
        /// </summary>
        private void RetireActiveParticles()
        {
            float particleDuration = settings.Duration;

            while (firstActiveParticle != firstNewParticle)
            {
                float particleAge = currentTime - particles[firstActiveParticle].Time;

                if (particleAge < particleDuration)
                {
                    break;
                }

                // Reuses the Time field to record the draw on which the particle retired.
                particles[firstActiveParticle].Time = drawCounter;

                firstActiveParticle++;

                if (firstActiveParticle >= particles.Length)
                {
                    firstActiveParticle = 0;
                }
            }
        }

        /// <summary>
        /// Returns retired slots to the free span once at least three renders have passed since
        /// retirement. Example: a slot retired at drawCounter 40 is freed by the first Update that
        /// sees drawCounter 43 or more. Slots are freed in ring order, so a younger retired slot
        /// waits behind an older one.
        /// </summary>
        private void FreeRetiredParticles()
        {
            while (firstRetiredParticle != firstActiveParticle)
            {
                // Time holds a draw count here, so the cast back to int is exact while the count
                // stays below 2^24.
                int age = drawCounter - (int)particles[firstRetiredParticle].Time;

                if (age < 3)
                {
                    break;
                }

                firstRetiredParticle++;

                if (firstRetiredParticle >= particles.Length)
                {
                    firstRetiredParticle = 0;
                }
            }
        }

        /// <summary>
        /// Sets the clock, then recycles slots. Retiring first gives newly retired particles age 0,
        /// so they are not freed in the same call.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            currentTime = (float)gameTime.TotalGameTime.TotalSeconds;

            RetireActiveParticles();
            FreeRetiredParticles();
        }

        /// <summary>
        /// Uploads pending particles, then draws the span from firstActiveParticle to
        /// firstFreeParticle as point sprites, in two draw calls when it wraps. After the upload
        /// firstNewParticle equals firstFreeParticle, so the draw covers exactly the uploaded
        /// active particles. Render states are set per call and restored afterwards: blending and
        /// point sprites off, depth writes on.
        /// </summary>
        public void Render(Matrix view, Matrix projection, float vpHeight)
        {
            if (firstNewParticle != firstFreeParticle)
            {
                AddParticlesToVertexBuffer();
            }

            if (firstActiveParticle != firstFreeParticle)
            {
                // Camera matrices and time change every frame. SetParameters re-sends the settings
                // too, so edits to Settings show without a reload.
                UpdateParameters(view, projection, vpHeight);
                SetParameters();

                SetRenderStates();

                BaseGame.Device.Vertices[0].SetSource(vertexBuffer, 0, ParticleVertex.SizeInBytes);
                BaseGame.Device.VertexDeclaration = vertexDecl;

                effect.Begin();

                foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                {
                    pass.Begin();

                    // Example with 100 slots: firstActiveParticle 90 and firstFreeParticle 5 draw
                    // 10 points from slot 90, then 5 from slot 0.
                    if (firstActiveParticle < firstFreeParticle)
                    {
                        BaseGame.Device.DrawPrimitives(PrimitiveType.PointList, firstActiveParticle, firstFreeParticle - firstActiveParticle);
                    }
                    else
                    {
                        BaseGame.Device.DrawPrimitives(
                            PrimitiveType.PointList, firstActiveParticle, particles.Length - firstActiveParticle);

                        if (firstFreeParticle > 0)
                        {
                            BaseGame.Device.DrawPrimitives(PrimitiveType.PointList, 0, firstFreeParticle);
                        }
                    }

                    pass.End();
                }

                effect.End();

                BaseGame.Device.RenderState.AlphaBlendEnable = false;
                BaseGame.Device.RenderState.PointSpriteEnable = false;
                BaseGame.Device.RenderState.DepthBufferWriteEnable = true;
            }

            // Counts every Render, drawn or not, so retired slots are freed even when nothing is
            // active; retired ages are measured in these.
            drawCounter++;
        }

        /// <summary>
        /// Caches the handles used every frame; ParticleTexture is the only parameter still looked
        /// up by name, in SetParameters.
        /// </summary>
        private void GetParameters()
        {
            effectViewMatrix = effect.Parameters["ViewMatrix"];
            effectProjMatrix = effect.Parameters["ProjMatrix"];
            effectViewportHeight = effect.Parameters["ViewportHeight"];
            effectTime = effect.Parameters["Time"];

            effectDuration = effect.Parameters["Duration"];
            effectDurationRandom = effect.Parameters["DurationRandom"];
            effectStartSize = effect.Parameters["StartSize"];
            effectEndSize = effect.Parameters["EndSize"];
            effectMinColor = effect.Parameters["MinColor"];
            effectMaxColor = effect.Parameters["MaxColor"];
            effectEndSpeed = effect.Parameters["EndSpeed"];
            effectGravity = effect.Parameters["Gravity"];
        }

        /// <summary>
        /// Per-frame values: camera matrices, viewport height and the current time.
        /// </summary>
        private void UpdateParameters(Matrix viewMatrix, Matrix projMatrix, float viewportHeight)
        {
            effectViewMatrix.SetValue(viewMatrix);
            effectProjMatrix.SetValue(projMatrix);
            effectViewportHeight.SetValue(viewportHeight);
            effectTime.SetValue(currentTime);
        }

        /// <summary>
        /// Sends the texture and every settings-derived value, packing the min and max sizes into
        /// Vector2 pairs. ContentManager.Load returns its cached texture after the first load, so
        /// calling this each frame does not reload the file.
        /// </summary>
        private void SetParameters()
        {
            Texture2D t = BaseGame.Content.Load<Texture2D>(@"Content\Textures\" + settings.TextureName);
            effect.Parameters["ParticleTexture"].SetValue(t);

            effectDuration.SetValue(settings.Duration);
            effectDurationRandom.SetValue(settings.DurationRandom);
            effectStartSize.SetValue(new Vector2(settings.MinStartSize, settings.MaxStartSize));
            effectEndSize.SetValue(new Vector2(settings.MinEndSize, settings.MaxEndSize));
            effectMinColor.SetValue(settings.MinColor);
            effectMaxColor.SetValue(settings.MaxColor);
            effectEndSpeed.SetValue(settings.EndSpeed);
            effectGravity.SetValue(new Vector3(0, settings.Gravity, 0));
        }

        /// <summary>
        /// Depth testing stays on so scene geometry hides particles behind it. Depth writes are off
        /// so particles never hide one another, whatever their draw order.
        /// </summary>
        private void SetRenderStates()
        {
            BaseGame.Device.RenderState.DepthBufferEnable = true;
            BaseGame.Device.RenderState.DepthBufferWriteEnable = false;

            BaseGame.Device.RenderState.AlphaBlendEnable = true;

            BaseGame.Device.RenderState.BlendFunction = BlendFunction.Add;
            BaseGame.Device.RenderState.SourceBlend = settings.SrcBlend;
            BaseGame.Device.RenderState.DestinationBlend = settings.DestBlend;

            BaseGame.Device.RenderState.PointSpriteEnable = true;
        }

    }
}
