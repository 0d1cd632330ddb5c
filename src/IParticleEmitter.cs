using Microsoft.Xna.Framework;

namespace JetOut
{
    /// <summary>
    /// Emitters add particles in Update and report through the result whether they are alive.
    /// </summary>
    public interface IParticleEmitter
    {
        /// <summary>
        /// Emits new particles
        /// </summary>
        /// <returns>
        /// False, if emitter is dead.
        /// </returns>
        bool Update(GameTime gameTime);
    }
}
