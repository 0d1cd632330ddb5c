using System.Collections.Generic;
using System.IO;
using Xunit;

namespace JetOut.Tests
{
    public class ParticleTests
    {
        [Fact]
        public void BurstSaveAndReloadOfTheParticleSettings()
        {
            GameRun game = new GameRun();
            string settingsFile = game.ContentFile("ParticleTest.xml");

            // A burst emits a particle a frame for 100 frames, each living a second; F2 saves the
            // settings. Then, with MaxParticles lowered in the file, F1 reloads them and a new
            // burst fills the smaller buffer, which holds one particle less than its size.
            string output = game.Run("\nshow\nSpace\n\n*30\nshow\n*40\nshow\n*90\nshow\nF2\n\nshow\n",
                                     () => File.WriteAllText(settingsFile, File.ReadAllText(settingsFile).Replace("<MaxParticles>100<", "<MaxParticles>10<")),
                                     "F1\n\nSpace\n\n*30\nshow\nEnter\n\n*120\nshow\nDelete\n\n*60\nshow\n",
                                     "particles");

            List<int> points = GameRun.Drawn(output, 0);
            Assert.Equal(0, points[0]);
            Assert.Equal(32, points[1]);
            // Past a second the oldest particles retire as fast as new ones come, and a second after
            // the last one the burst is gone.
            Assert.InRange(points[2], 55, 62);
            Assert.Equal(0, points[3]);
            Assert.Contains("<MaxParticles>", File.ReadAllText(settingsFile));
            Assert.Equal(9, points[5]);
            // The circling stream emits one particle a second.
            Assert.InRange(points[6], 1, 9);
            // Once stopped, the last of them retire.
            Assert.Equal(0, points[7]);
        }

        [Fact]
        public void AFullBufferWhoseParticlesAllRetireTakesNewOnes()
        {
            GameRun game = new GameRun();
            // Three particles fill the buffer and retire together, with nothing left to draw.
            File.WriteAllText(game.ContentFile("ParticleTest.xml"), "<ParticleSystemSettings><MaxParticles>4</MaxParticles></ParticleSystemSettings>");

            string output = game.Run("F1\n\nSpace\n\n*30\nshow\n*200\nshow\nSpace\n\n*30\nshow\n", "particles");

            Assert.Equal(new List<int> { 3, 0, 3 }, GameRun.Drawn(output, 0));
        }
    }
}
