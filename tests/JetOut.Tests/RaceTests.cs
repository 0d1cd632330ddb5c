using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Xunit;

namespace JetOut.Tests
{
    public class RaceTests
    {
        [Fact]
        public void OnePlayerRacesLakeThroughItsLapsAndTheRecordIsSaved()
        {
            GameRun game = new GameRun();
            string output = game.Run(GameRun.OnePlayerRace + "show\n*180\n" +
                                     GameRun.LakeLaps.Replace("Up *240\n", "Up *60\nshow\nUp *180\n") +
                                     "show\nEnter\n\nshow\n");

            List<List<string>> shows = GameRun.Shows(output);
            Assert.Contains("3", shows[0]);
            List<int> speeds = GameRun.Numbers(shows[0], "Speed ");
            Assert.True(GameRun.Numbers(shows[1], "Speed ")[0] > speeds[0] + 100);
            Assert.Contains("Race finished", shows[2]);
            Assert.Contains("Lap 2/2", shows[2]);
            Assert.Contains("One player", shows[3]);

            HighScores.RecordData records;
            using (FileStream stream = File.OpenRead(game.ContentFile("records.xml")))
            {
                records = (HighScores.RecordData)new XmlSerializer(typeof(HighScores.RecordData)).Deserialize(stream);
            }
            TrackRecords lake = records.TrackRecords[0];
            Assert.Equal("Lake", lake.TrackName);
            Assert.Equal(2, lake.LapTimes.Count);
            Assert.Equal(lake.LapTimes[0] + lake.LapTimes[1], lake.TotalTimes[0]);
            TimeSpan total = lake.TotalTimes[0];
            Assert.Contains("Player 1: " + total.Minutes + "." + total.Seconds.ToString("00") + "." + total.Milliseconds, shows[2]);
        }

        [Fact]
        public void ACheckpointCountsOnlyInItsTurn()
        {
            GameRun game = new GameRun();
            // The finish line and the checkpoint change places: the ship now meets the
            // checkpoint first, out of its turn, and the finish line after it.
            string lake = File.ReadAllText(game.ContentFile("Lake.xml"));
            File.WriteAllText(game.ContentFile("Lake.xml"), lake.Replace("-29.942993", "near").Replace("-299.79672", "-29.942993").Replace("near", "-299.79672"));

            string output = game.Run(GameRun.OnePlayerRace + "*180\nUp *60\nshow\nUp *180\nshow\n" + GameRun.LakeLaps.Replace("Up *240\n", "") + "show\n");

            List<List<string>> shows = GameRun.Shows(output);
            // Past the checkpoint: no split and no lap yet.
            Assert.Contains("Lap time 0.00.0", shows[0]);
            Assert.DoesNotContain(shows[0], text => text.StartsWith("Split"));
            // Past the finish line: the lap runs, still with no split.
            Assert.DoesNotContain("Lap time 0.00.0", shows[1]);
            Assert.DoesNotContain(shows[1], text => text.StartsWith("Split"));
            // Back over the checkpoint, now in its turn, and the finish line: a split and a lap.
            Assert.Contains(shows[2], text => text.StartsWith("Split"));
            Assert.Contains(shows[2], text => text.StartsWith("Best lap"));
        }

        [Fact]
        public void TwoPlayersDriveTheirOwnShipsOnASplitScreen()
        {
            string output = new GameRun().Run("\nDown\n\nEnter\n\nEnter\n\n*180\nUp *60\nshow\nUp W *60\nshow\n");

            List<List<string>> shows = GameRun.Shows(output);
            // Top view first: only the first ship moves on the arrow keys.
            List<int> first = GameRun.Numbers(shows[0], "Speed ");
            Assert.Equal(2, first.Count);
            Assert.True(first[0] > 100);
            Assert.Equal(0, first[1]);
            List<int> second = GameRun.Numbers(shows[1], "Speed ");
            Assert.True(second[0] > first[0]);
            Assert.True(second[1] > 100);
        }
    }
}
