/*
 * Runs a bloom post-process over the frame the game has already drawn, as a drawable component
 * whose Draw must come after the scene. LoadGraphicsContent makes the effects once and sizes one
 * full-size scene copy and two half-size targets to the back buffer. Draw then passes the image
 * through them in a fixed chain: the scene is copied out, its bright parts are extracted into
 * brightTarget, blurred across into blurTarget and then down back into brightTarget. Finally it is
 * combined with the scene copy onto the back buffer, using the current Settings at each step.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using JetOut;

namespace BloomPostprocess
{
    /// <summary>
    /// Drawn after the scene: takes the drawn frame, keeps the parts brighter than the threshold,
    /// blurs them across and then down at half size, and lays them over the frame.
    /// </summary>
    public class BloomComponent : DrawableGameComponent
    {
        /// <summary>
        /// Taps of the blur on each side of the centre one.
        /// </summary>
        private const int BlurRadius = 7;

        private SpriteBatch spriteBatch;
        private Effect extractEffect;
        private Effect blurEffect;
        private Effect combineEffect;
        private ResolveTexture2D sceneTexture;
        private RenderTarget2D brightTarget;
        private RenderTarget2D blurTarget;
        /// <summary>
        /// Starts on preset 0; a new Settings value is picked up on the next Draw, since every pass
        /// reads the field then.
        /// </summary>
        private BloomSettings settings = BloomSettings.PresetSettings[0];

        public BloomComponent(Game game)
            : base(game)
        {
        }

        public BloomSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        protected override void LoadGraphicsContent(bool loadAllContent)
        {
            // Effects and the sprite batch are made only on a full load, but the three targets
            // below are remade on every call whatever the flag.
            if (loadAllContent)
            {
                spriteBatch = new SpriteBatch(GraphicsDevice);
                extractEffect = BaseGame.Content.Load<Effect>("Content\\Shaders\\BloomExtract");
                blurEffect = BaseGame.Content.Load<Effect>("Content\\Shaders\\GaussianBlur");
                combineEffect = BaseGame.Content.Load<Effect>("Content\\Shaders\\BloomCombine");
            }

            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            int width = pp.BackBufferWidth;
            int height = pp.BackBufferHeight;
            sceneTexture = new ResolveTexture2D(GraphicsDevice, width, height, 1, pp.BackBufferFormat);
            // Integer halving: an 801-pixel-wide back buffer gives 400-pixel targets.
            brightTarget = new RenderTarget2D(GraphicsDevice, width / 2, height / 2, 1, pp.BackBufferFormat);
            blurTarget = new RenderTarget2D(GraphicsDevice, width / 2, height / 2, 1, pp.BackBufferFormat);
        }

        protected override void UnloadGraphicsContent(bool unloadAllContent)
        {
            // Only the targets are dropped; the effects and sprite batch stay, so a later load
            // with loadAllContent false still has them.
            sceneTexture = null;
            brightTarget = null;
            blurTarget = null;
        }

        public override void Draw(GameTime gameTime)
        {
            // Copies what has been drawn so far into sceneTexture, which LoadGraphicsContent sized
            // to the back buffer.
            GraphicsDevice.ResolveBackBuffer(sceneTexture);

            extractEffect.Parameters["BloomThreshold"].SetValue(settings.BloomThreshold);
            DrawQuad(sceneTexture, brightTarget, extractEffect);

            // Across pass: one texel step of the half-size target, so a width of 400 gives 0.0025
            // per tap.
            SetBlurParameters(1.0f / brightTarget.Width, 0);
            DrawQuad(brightTarget.GetTexture(), blurTarget, blurEffect);

            SetBlurParameters(0, 1.0f / brightTarget.Height);
            // Down pass reads blurTarget and writes back into brightTarget, so the fully blurred
            // bloom ends up in brightTarget for the combine.
            DrawQuad(blurTarget.GetTexture(), brightTarget, blurEffect);

            combineEffect.Parameters["BloomIntensity"].SetValue(settings.BloomIntensity);
            combineEffect.Parameters["BaseIntensity"].SetValue(settings.BaseIntensity);
            combineEffect.Parameters["BloomSaturation"].SetValue(settings.BloomSaturation);
            combineEffect.Parameters["BaseSaturation"].SetValue(settings.BaseSaturation);
            // The sprite batch binds its own texture to sampler 0, so the combine shader gets the
            // bloom there and the scene copy here.
            GraphicsDevice.Textures[1] = sceneTexture;
            DrawQuad(brightTarget.GetTexture(), null, combineEffect);
        }

        /// <summary>
        /// Draws the texture over the whole target (the back buffer when it is null) through the
        /// effect's first pass.
        /// </summary>
        private void DrawQuad(Texture2D texture, RenderTarget2D target, Effect effect)
        {
            GraphicsDevice.SetRenderTarget(0, target);
            // Read after the target is set, so the quad fills half size for the targets and full
            // size for the back buffer.
            Viewport viewport = GraphicsDevice.Viewport;

            // Immediate mode applies the sprite state at Begin, so the pass begun next keeps its
            // shader for the draw; no blending means the target is overwritten.
            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);
            effect.Begin();
            effect.CurrentTechnique.Passes[0].Begin();
            spriteBatch.Draw(texture, new Rectangle(0, 0, viewport.Width, viewport.Height), Color.White);
            spriteBatch.End();
            effect.CurrentTechnique.Passes[0].End();
            effect.End();

            if (target != null)
            {
                // Makes the drawn image available through GetTexture for the next pass.
                GraphicsDevice.ResolveRenderTarget(0);
            }
        }

        /// <summary>
        /// Sets the blur's tap offsets along (dx, dy) and their weights, from a Gaussian curve of
        /// deviation BlurAmount, scaled to add up to one.
        /// </summary>
        private void SetBlurParameters(float dx, float dy)
        {
            // Fifteen taps, seven on each side of the centre.
            int count = BlurRadius * 2 + 1;
            float[] weights = new float[count];
            Vector2[] offsets = new Vector2[count];
            float sigma = settings.BlurAmount;
            float total = 0;

            for (int i = 0; i < count; i++)
            {
                int tap = i - BlurRadius;
                // With BlurAmount 3, tap 0 weighs 1 and tap 7 weighs exp(-49/18), about 0.066.
                weights[i] = (float)Math.Exp(-(tap * tap) / (2 * sigma * sigma));
                offsets[i] = new Vector2(dx, dy) * tap;
                total += weights[i];
            }
            for (int i = 0; i < count; i++)
            {
                // With BlurAmount 3 the raw weights add up to about 7.43, so the centre tap ends
                // at about 0.135 and overall brightness is kept.
                weights[i] /= total;
            }

            blurEffect.Parameters["SampleWeights"].SetValue(weights);
            blurEffect.Parameters["SampleOffsets"].SetValue(offsets);
        }
    }
}
