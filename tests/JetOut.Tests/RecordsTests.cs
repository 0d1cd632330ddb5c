/*
 * Tests the high-score records in two ways: a scripted game run that races one track twice and
 * then browses the records screens, and direct checks of how TrackRecords sorts and trims times
 * and how HighScores saves and reloads them. The scripted test edits the content files before the
 * run. It then reads each "show" snapshot in the order the script asked for it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace JetOut.Tests
{
    public class RecordsTests
    {
        [Fact]
        public void RecordsShowEachTracksTimesFastestFirst()
        {
            GameRun game = new GameRun();
            // A second track that is never raced.
            string tracks = File.ReadAllText(game.ContentFile("tracklist.xml"));
            // Pond is listed but never raced, so its records page has no times.
            File.WriteAllText(game.ContentFile("tracklist.xml"), tracks.Replace("<Track Name=\"Lake\" />", "<Track Name=\"Lake\" /><Track Name=\"Pond\" />"));
            // The second race waits half a second before its first turn.
            string slowLaps = GameRun.LakeLaps.Replace("Down *60\n", "Down *90\n");
            // From the main menu, Enter opens the track menu, and three Downs pass Pond and Track
            // editor to reach Records.
            string records = "Enter\n\nDown\n\nDown\n\nDown\n\nEnter\n\n";

            // Two one-player races of the same laps, each ended with Enter, give Lake two totals
            // and four lap times.
            string output = game.Run(GameRun.OnePlayerRace + "*180\n" + slowLaps + "Enter\n\n" +
                                     GameRun.OnePlayerRace + "*180\n" + GameRun.LakeLaps + "Enter\n\n" +
                                     records + "show\n" +
                                     "Down\n\nDown\n\nEnter\n\nshow\n" +
                                     "Up\n\nUp\n\nEnter\n\nshow\n" +
                                     "Enter\n\nshow\n" +
                                     "Down\n\nEnter\n\nshow\n" +
                                     "Down\n\nDown\n\nEnter\n\nshow\n");

            List<List<string>> shows = GameRun.Shows(output);
            List<string> totals = shows[0];
            Assert.Equal(new string[] { "Top total times", "Lake", "-------------------" }, totals.GetRange(0, 3));
            Assert.StartsWith("1. ", totals[3]);
            Assert.StartsWith("2. ", totals[4]);
            // The list runs fastest first, which the test checks by comparing the time text after
            // each rank.
            Assert.True(string.CompareOrdinal(totals[3].Substring(3), totals[4].Substring(3)) < 0);
            // The menu entries follow straight after the two ranked lines.
            Assert.Equal("Next Track", totals[5]);

            List<string> laps = shows[1];
            Assert.Equal("Top lap times", laps[0]);
            Assert.StartsWith("4. ", laps[6]);
            // A track never raced: its name, no times.
            List<string> pond = shows[2];
            Assert.Equal(new string[] { "Top lap times", "Pond", "-------------------", "Next Track" }, pond.GetRange(0, 4));
            // Next wraps back to the first track, Previous to the last.
            Assert.Equal("Lake", shows[3][1]);
            Assert.Equal("Pond", shows[4][1]);
            // The last choice leaves the records for the track menu.
            Assert.Equal("Select track", shows[5][0]);
        }

        [Fact]
        public void TimesKeepTheirOrderAndOnlyTheTopTen()
        {
            TrackRecords records = new TrackRecords("Lake");
            int[] seconds = { 50, 20, 70, 10, 60, 30, 90, 40, 80, 120, 110, 100 };
            foreach (int s in seconds)
            {
                // The times come in out of order; the list keeps them sorted as they arrive.
                records.AddTotalTime(TimeSpan.FromSeconds(s));
            }

            List<TimeSpan> expected = new List<TimeSpan>();
            for (int s = 10; s <= 100; s += 10)
            {
                expected.Add(TimeSpan.FromSeconds(s));
            }
            // Of twelve times, the two slowest, 110 and 120 seconds, fall off, leaving 10 to 100
            // in ascending order.
            Assert.Equal(expected, records.TotalTimes);
        }

        [Fact]
        public void SavedRecordsLoadBackWithTheirTimes()
        {
            // Without a records file, Load starts empty, so the saved data holds only what this
            // test adds.
            File.Delete(Path.Combine(AppContext.BaseDirectory, "Content", "records.xml"));
            HighScores saved = new HighScores();
            saved.Load();
            // Two laps of 12.345 s and 11.005 s; TimeSpan(0, 0, 0, 11, 5) is 11 seconds and 5
            // milliseconds.
            saved.AddResult("Lake", new List<TimeSpan> { new TimeSpan(0, 0, 0, 12, 345), new TimeSpan(0, 0, 0, 11, 5) });
            saved.Save();

            HighScores loaded = new HighScores();
            loaded.Load();

            TrackRecords lake = loaded.Data.TrackRecords[0];
            Assert.Single(loaded.Data.TrackRecords);
            // The total is the sum of the laps: 12.345 + 11.005 = 23.350 seconds.
            Assert.Equal(new TimeSpan[] { new TimeSpan(0, 0, 0, 23, 350) }, lake.TotalTimes);
            // Lap times come back fastest first, the reverse of the order they were given.
            Assert.Equal(new TimeSpan[] { new TimeSpan(0, 0, 0, 11, 5), new TimeSpan(0, 0, 0, 12, 345) }, lake.LapTimes);
        }
    }
}
