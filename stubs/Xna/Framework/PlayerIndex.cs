// Stand-in for the XNA Framework 1.0 API (see README): player numbers. Nothing is rasterised.
namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex
    {
        One,
        Two,
        Three,
        Four
    }
}
