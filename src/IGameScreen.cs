/*
 * Contract for a game screen: per-frame update and render, plus loading and unloading of graphics
 * content.
 */
using Microsoft.Xna.Framework;

namespace JetOut
{
    public interface IGameScreen
    {
        void Update(GameTime gameTime);
        void RenderFrame(GameTime gameTime);
        void LoadGraphicsContent(bool loadAllContent);
        void UnloadGraphicsContent(bool unloadAllContent);
    }
}
