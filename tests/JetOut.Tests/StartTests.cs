using System.Collections.Generic;
using System.IO;
using Xunit;

namespace JetOut.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainMenuShowsAndQuitEndsTheGame()
        {
            GameRun game = new GameRun();
            // The input stays open: Quit must end the game by itself.
            string output = game.Run("\nshow\nDown\n\nDown\n\nEnter\n\nshow\n", closeInput: false);

            List<string> lines = GameRun.Lines(output);
            Assert.Equal(new string[] { "JetOut", "One player", "Two players", "Quit" }, lines.GetRange(0, 4));
            // The show after Quit never runs.
            Assert.Equal(5, lines.Count);
        }

        [Fact]
        public void TrackMenuListsTheTracks()
        {
            string output = new GameRun().Run("\nEnter\n\nshow\n");

            Assert.Equal(new string[] { "Select track", "Lake", "Track editor", "Records", "Back" }, GameRun.Lines(output).GetRange(0, 5));
        }

        [Fact]
        public void WithoutSettingsFileTheDefaultsStand()
        {
            GameRun game = new GameRun();
            File.Delete(game.ContentFile("settings.xml"));

            string output = game.Run("\nshow\n");

            Assert.Contains("One player", output);
            // The defaults have bloom off: only the logo's two triangles are drawn.
            Assert.Equal(new int[] { 2 }, GameRun.Drawn(output, 2));
        }

        [Fact]
        public void BloomPassesAreDrawnOnlyWhenEnabled()
        {
            GameRun bloomOn = new GameRun();
            GameRun bloomOff = new GameRun();
            string settings = File.ReadAllText(bloomOff.ContentFile("settings.xml"));
            File.WriteAllText(bloomOff.ContentFile("settings.xml"), settings.Replace("<BloomEnabled>true", "<BloomEnabled>false"));
            // The main menu, then the countdown of a race.
            string script = "\nshow\nEnter\n\nEnter\n\nshow\n";

            List<int> on = GameRun.Drawn(bloomOn.Run(script), 2);
            List<int> off = GameRun.Drawn(bloomOff.Run(script), 2);

            // The logo alone on the menu; with bloom on, its four full-screen quads on every screen.
            Assert.Equal(2, off[0]);
            Assert.Equal(2, off.Count);
            Assert.Equal(new int[] { off[0] + 8, off[1] + 8 }, on);
        }
    }
}
