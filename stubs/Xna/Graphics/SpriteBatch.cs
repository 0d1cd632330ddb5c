// Stand-in for the XNA Framework 1.0 API (see README): sprite batch and a fixed-cell sprite font. Nothing is rasterised.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Each Draw counts two triangles on the device; each DrawString records its text there.
    /// </summary>
    public class SpriteBatch
    {
        private GraphicsDevice graphicsDevice;

        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;
        }

        public void Dispose()
        {
        }

        public void Begin()
        {
        }

        public void Begin(SpriteBlendMode blendMode)
        {
        }

        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
        }

        public void End()
        {
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            graphicsDevice.CountPrimitives(PrimitiveType.TriangleList, 2);
        }

        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
            graphicsDevice.CountPrimitives(PrimitiveType.TriangleList, 2);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            graphicsDevice.DrawnTexts.Add(text);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            graphicsDevice.DrawnTexts.Add(text);
        }
    }

    /// <summary>
    /// Every character is a cell of 10 by LineSpacing (20) pixels.
    /// </summary>
    public class SpriteFont
    {
        private const int CellWidth = 10;
        private const int lineSpacing = 20;

        internal SpriteFont()
        {
        }

        public int LineSpacing
        {
            get { return lineSpacing; }
        }

        /// <summary>
        /// Width of the longest line by height of all lines; "ab\ncde" measures 30 by 40.
        /// </summary>
        public Vector2 MeasureString(string text)
        {
            string[] lines = text.Replace("\r", "").Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Math.Max(longest, line.Length);
            }
            return new Vector2(longest * CellWidth, lines.Length * lineSpacing);
        }
    }
}
