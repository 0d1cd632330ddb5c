/*
 * Contract for objects drawn with a device manager, eye position and transform matrices.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JetOut
{
    public interface Renderable
    {
        void Render(GraphicsDeviceManager graphics, Vector3 viewPos, Matrix view, Matrix projection, Matrix world);
    }
}
