/*
 * Shows the stored top total times or top lap times for one track at a time, with a menu below the
 * table. The records are loaded once in the constructor. Render reads the track chosen by
 * trackIndex and the view chosen by topTotalTimes, and only Select changes either. Each drawing
 * helper returns one line's height, so callers advance y as they draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace JetOut
{
    /// <summary>
    /// This screen displays a summary of records for each track.
    /// </summary>
    class RecordsScreen : MenuScreen
    {
        private HighScores records;
        /// <summary>
        /// Index into the loaded track records. Select keeps it between 0 and numTracks − 1 with
        /// wraparound.
        /// </summary>
        private int trackIndex = 0;
        private int numTracks = 0;
        private bool topTotalTimes = true;

        public RecordsScreen()
			: base()
        {
            records = new HighScores();
            records.Load();
            // Fixed at construction. The screen needs at least one track record, since Select
            // takes the index modulo this count and Render indexes the list.
            numTracks = records.Data.TrackRecords.Count;

            // Order matters: Select maps positions 0 to 3 to these actions, and the label at
            // position 2 is rewritten when the view changes.
            selections.Add("Next Track");
            selections.Add("Previous Track");
            selections.Add("Top lap times");
            selections.Add("Back");
        }

		protected override void Select(int index)
        {
            switch (index)
            {
                case 0:
                    // Wraps forward: with 3 tracks, index 2 goes back to 0.
                    trackIndex = (trackIndex + 1) % numTracks;
                    break;
                case 1:
                    // Wraps backward: index 0 goes to the last track.
                    trackIndex--;

                    if (trackIndex < 0)
                    {
                        trackIndex = numTracks - 1;
                    }
                    break;
                case 2:
                    topTotalTimes = !topTotalTimes;
                    // The label names the view the item switches to, so it reads "Top lap times"
                    // while total times are shown.
                    if (topTotalTimes)
                    {
                        selections[2] = "Top lap times";
                    }
                    else
                    {
                        selections[2] = "Top total times";
                    }
                    break;
                // Back, and any other index, closes this screen.
                default:
                    PopMenu();
                    break;
            }
        }

        private string TimeSpanToString(TimeSpan timeSpan)
        {
            // The parts are joined without padding, so 1 minute, 5 seconds and 30 ms becomes
            // "1.5.30", and hours are dropped.
            return timeSpan.Minutes + "." + timeSpan.Seconds + "." + timeSpan.Milliseconds;
        }

        private float DrawTextCentered(float x, float y, string text)
        {
			ScreenManager.DrawTextCentered(x, y, text, Color.Red, ScreenManager.SmallFont);
            return ScreenManager.SmallFont.LineSpacing;
        }

        private float DrawTimeCentered(float x, float y, string text, TimeSpan time)
        {
            // Delegates to the six-argument overload with red small text, and returns the line
            // spacing like DrawTextCentered.
            DrawTimeCentered(x, y, text, time, Color.Red, ScreenManager.SmallFont);
            return ScreenManager.SmallFont.LineSpacing;
        }

        /// <summary>
        /// Draws the headers, then the record's times between the separators. The return value is
        /// the y below them, where the menu starts.
        /// </summary>
        public float DrawTotalTimes(float cx, float cy, TrackRecords rec)
        {
            cy += DrawTextCentered(cx, cy, "Top total times");
            cy += DrawTextCentered(cx, cy, rec.TrackName);
            cy += DrawTextCentered(cx, cy, "-------------------");
            for (int i = 0; i < rec.TotalTimes.Count; i++)
                cy += DrawTimeCentered(cx, cy, (i + 1) + ". ", rec.TotalTimes[i]);
            cy += DrawTextCentered(cx, cy, "-------------------");
            return cy;
        }

        /// <summary>
        /// Same layout as DrawTotalTimes, over the lap-time list.
        /// </summary>
        public float DrawLapTimes(float cx, float cy, TrackRecords rec)
        {
            cy += DrawTextCentered(cx, cy, "Top lap times");
            cy += DrawTextCentered(cx, cy, rec.TrackName);
            cy += DrawTextCentered(cx, cy, "-------------------");
            for (int i = 0; i < rec.LapTimes.Count; i++)
                cy += DrawTimeCentered(cx, cy, (i + 1) + ". ", rec.LapTimes[i]);
            cy += DrawTextCentered(cx, cy, "-------------------");
            return cy;
        }

        public override void Render(GameTime gameTime)
        {
            // This local shadows the field, which is reached through this.records.
            TrackRecords records = this.records.Data.TrackRecords[trackIndex];
            ScreenManager.SpriteBatch.Begin();

			Viewport viewport = BaseGame.Device.Viewport;
			float cx = viewport.Width * 0.5f;
			// The table starts 200 pixels above the screen centre. On a 720-pixel viewport with
			// 20-pixel lines and five times, nine lines fill 160 to 340, and the menu starts at
			// 340.
			float cy = viewport.Height * 0.5f - 200;

            if (topTotalTimes)
            {
                cy = DrawTotalTimes(cx, cy, records);
            }
            else
            {
                cy = DrawLapTimes(cx, cy, records);
            }

            for (int i = 0; i < selections.Count; i++)
            {
                // The highlighted entry is white and the others are red.
                if (i == menuSelection)
                {
					ScreenManager.DrawTextCentered(cx, cy, selections[i], Color.White, ScreenManager.SmallFont);
                }
                else
                {
					ScreenManager.DrawTextCentered(cx, cy, selections[i], Color.Red, ScreenManager.SmallFont);
                }
				cy += ScreenManager.SmallFont.LineSpacing;
            }

            ScreenManager.SpriteBatch.End();
        }
    }
}
