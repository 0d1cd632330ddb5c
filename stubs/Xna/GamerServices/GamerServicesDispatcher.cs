// Stand-in for the XNA Framework 1.0 API (see README): gamer services, of which the game uses nothing. Nothing is rasterised.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Exists so that the game's using directive for this namespace compiles.
    /// </summary>
    public static class GamerServicesDispatcher
    {
    }
}
