/*
 * Loads a square grid of heights, either from a raw content file holding one byte per sample or
 * from the red channel of a texture, and stores each sample scaled to the range 0 to 1. Reads go
 * through GetHeight, which clamps coordinates to the grid edge, so callers may pass any integer
 * pair, including points off the map.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JetOut
{
    public class HeightMap
    {
        private int size = 0;
        private float[] data = null;

        public HeightMap(string fileName)
        {
            // Raw files are read as a fixed 513 by 513 grid of single bytes, stored row after row.
            this.size = 513;
            FileStream fs = FileHelper.LoadGameContentFile("Content\\" + fileName);
            byte[] rawData = new byte[size * size];
            fs.Read(rawData, 0, size * size);
            fs.Close();

            this.data = new float[size * size];

            for (int i = 0; i < size * size; i++)
            {
                // Each byte maps linearly: 0 gives 0.0, 255 gives 1.0, 128 gives about 0.502.
                data[i] = rawData[i] / 255.0f;
            }
        }

        public HeightMap(Texture2D texture)
        {
            this.size = texture.Width;

            Color[] colors = new Color[size * size];
            texture.GetData<Color>(colors);

            this.data = new float[size * size];

            for (int i = 0; i < size * size; i++)
            {
                data[i] = colors[i].R / 255.0f;
            }
        }

        public float GetHeight(int x, int y)
        {
            if (x >= this.size)
                x = this.size - 1;

            if (y >= this.size)
                y = this.size - 1;

            if (x < 0)
                x = 0;

            if (y < 0)
                y = 0;

            // Row-major lookup after clamping; with size 513, (x=600, y=-3) becomes (512, 0) and
            // reads index 512.
            return data[y*this.size + x];
        }

        public int Size
        {
            get { return size; }
        }
    }
}
