/*
 * Holds every particle system under a name in static state shared by all callers, together with a
 * list of emitters. Each frame, Update first runs the emitters and then updates every system, and
 * Render passes each system the current viewport height. Graphics content is loaded and disposed
 * for all systems together. Save and Load move a named system's settings to and from an XML file
 * through XmlSerializer, so the system must already be registered under that name.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace JetOut
{
    /// <summary>
    /// Static registry of the particle systems by name, and of the emitters that feed them.
    /// </summary>
    public class ParticleSystemManager
    {
        private static Dictionary<string, ParticleSystem> particleSystems = new Dictionary<string, ParticleSystem>();
        private static List<IParticleEmitter> emitters = new List<IParticleEmitter>();

        public static void AddParticleSystem(ParticleSystem particleSystem, string name)
        {
            // Assigning through the indexer means adding under an existing name replaces the
            // earlier system instead of throwing.
            particleSystems[name] = particleSystem;
        }

        /// <summary>
        /// Returns null for an unknown name.
        /// </summary>
        public static ParticleSystem GetParticleSystem(string name)
        {
            ParticleSystem particleSystem = null;
            particleSystems.TryGetValue(name, out particleSystem);
            return particleSystem;
        }

        public static void AddParticleEmitter(IParticleEmitter emitter)
        {
            emitters.Add(emitter);
        }

        /// <summary>
        /// Runs the emitters, dropping those whose Update returns false, then ages the particles.
        /// </summary>
        public static void Update(GameTime gameTime)
        {
            // The loop runs over a copy, because removing from the list while enumerating it would
            // throw an InvalidOperationException.
            foreach (IParticleEmitter emitter in new List<IParticleEmitter>(emitters))
            {
                if (!emitter.Update(gameTime))
                {
                    emitters.Remove(emitter);
                }
            }

            // Every registered system is updated, whether or not any emitter still feeds it.
            foreach (ParticleSystem particleSystem in particleSystems.Values)
            {
                particleSystem.Update(gameTime);
            }
        }

        public static void Render(Matrix view, Matrix projection)
        {
            // The height is read from the device's current viewport; Race sets each player's
            // viewport before calling Render, so in split screen this is the height of that
            // player's strip.
            float viewportHeight = BaseGame.Device.Viewport.Height;
            foreach (ParticleSystem particleSystem in particleSystems.Values)
            {
                particleSystem.Render(view, projection, viewportHeight);
            }
        }

        public static void LoadGraphicsContent()
        {
            foreach (ParticleSystem particleSystem in particleSystems.Values)
            {
                particleSystem.Load();
            }
        }

        public static void UnloadGraphicsContent()
        {
            foreach (ParticleSystem particleSystem in particleSystems.Values)
            {
                // The systems stay in the dictionary after Dispose, so a later LoadGraphicsContent
                // calls Load on the same objects again.
                particleSystem.Dispose();
            }
        }

        /// <summary>
        /// Writes the system's settings to Content\name.xml.
        /// </summary>
        public static void Save(string name)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ParticleSystemSettings));
            // The using block closes the writer, and with it the file, even if serialization
            // throws.
            using (StreamWriter writer = new StreamWriter(FileHelper.CreateGameContentFile("Content\\" + name + ".xml")))
            {
                // GetParticleSystem returns null for an unregistered name, so the name must have
                // been added first.
                serializer.Serialize(writer, GetParticleSystem(name).Settings);
            }
        }

        /// <summary>
        /// Reads the system's settings from Content\name.xml; with no file they stay as they are.
        /// </summary>
        public static void Load(string name)
        {
            FileStream stream = FileHelper.LoadGameContentFile("Content\\" + name + ".xml");
            // A null stream is treated as no file: the method returns and the current settings are
            // kept.
            if (stream == null)
            {
                return;
            }

            XmlSerializer serializer = new XmlSerializer(typeof(ParticleSystemSettings));
            using (stream)
            {
                // The deserialized object replaces the system's whole Settings object rather than
                // copying values into it.
                GetParticleSystem(name).Settings = (ParticleSystemSettings)serializer.Deserialize(stream);
            }
        }
    }
}
