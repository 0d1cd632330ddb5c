// Stand-in for the XNA Framework 1.0 API (see README): ContainmentType, written from the game's calls.
namespace Microsoft.Xna.Framework
{
    public enum ContainmentType
    {
        Disjoint,
        Contains,
        Intersects
    }
}
