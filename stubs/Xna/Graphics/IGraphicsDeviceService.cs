// Stand-in for the XNA Framework 1.0 API (see README): the service that hands out the graphics device. Nothing is rasterised.
namespace Microsoft.Xna.Framework.Graphics
{
    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
    }
}
