/*
 * Runs one race screen. The constructor builds the track and its players, and Update counts down,
 * then advances the track, each player's particles and the particle manager every frame. Once
 * every player has at least the lap count, Update writes the results to the records a single time.
 * Render splits the screen into horizontal strips, one per player, and draws each view with its
 * water reflection first. It then overlays either the countdown or the final times. The static
 * raceStarted flag is shared by every Race and reset in the constructor.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace JetOut
{
    /// <summary>
    /// A race on one track: a three-second countdown, then the players drive their laps, each
    /// seen in its own part of the screen. When all have finished, the result goes to the records.
    /// </summary>
    public class Race : GameScreen
    {
        /// <summary>
        /// In seconds; the display shows the ceiling of what remains, so it reads 3, 2, then 1.
        /// </summary>
        private const float CountdownTime = 3.0f;

        /// <summary>
        /// False during the countdown; players take no input until it turns true.
        /// </summary>
        private static bool raceStarted = false;

        private string trackName;
        private Track track;
        /// <summary>
        /// After 2.4 s of countdown this is 0.6, and Render shows Ceiling(0.6) = 1.
        /// </summary>
        private float countdown = CountdownTime;
        /// <summary>
        /// Guards the results block in Update so the records are written only once per race.
        /// </summary>
        private bool finished = false;

        public Race(string trackName, int numPlayers)
        {
            // The flag is static, so without this reset a new race would skip its countdown after
            // an earlier race.
            raceStarted = false;
            this.trackName = trackName;
            track = new Track(trackName);
            track.SetupPlayers(numPlayers);
        }

        public static bool RaceStarted
        {
            get { return raceStarted; }
        }

        public override void LoadGraphicsContent(bool loadAllContent)
        {
            track.LoadGraphicsContent(loadAllContent);
        }

        public override void UnloadGraphicsContent(bool unloadAllContent)
        {
            track.UnloadGraphicsContent(unloadAllContent);
        }

        private bool HasFinished(Player player)
        {
            // A player counts as finished with at least NumLaps lap times; later uses take only
            // the first NumLaps of them.
            return player.LapTimes.Count >= track.NumLaps;
        }

        public override void Update(GameTime gameTime)
        {
            // Escape leaves at any time, while Enter leaves only after the finish, so an early
            // Enter is ignored.
            if (KeyboardHelper.KeyHit(Keys.Escape) || (finished && KeyboardHelper.KeyHit(Keys.Enter)))
            {
                foreach (Player player in track.Players)
                {
                    player.StopAllSounds();
                }
                LoadingScreen.Load(this.ScreenManager, new EventHandler<EventArgs>(LoadMenuScreen), null);
                // Returning here skips the rest of the update on the frame the screen is left.
                return;
            }

            float timeDelta = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (!raceStarted)
            {
                // On the last countdown frame the value can drop below zero; once raceStarted is
                // true it is no longer decremented.
                countdown -= timeDelta;
                raceStarted = countdown <= 0;
            }

            // The track and particles keep updating during the countdown as well.
            track.Update(gameTime);
            foreach (Player player in track.Players)
            {
                player.UpdateParticles(gameTime, timeDelta);
            }
            ParticleSystemManager.Update(gameTime);

            // Checking finished first keeps the records from being loaded, added to and saved
            // again on later frames.
            if (!finished && track.Players.TrueForAll(HasFinished))
            {
                finished = true;

                HighScores highScores = new HighScores();
                highScores.Load();
                foreach (Player player in track.Players)
                {
                    // Each player's result is handed over separately, as that player's first
                    // NumLaps lap times.
                    highScores.AddResult(trackName, player.LapTimes.GetRange(0, track.NumLaps));
                }
                highScores.Save();
            }
        }

        public void LoadMenuScreen(object sender, EventArgs args)
        {
            this.ScreenManager.AddScreen(new BackgroundScreen());
            this.ScreenManager.AddScreen(new MainMenuScreen());
        }

        /// <summary>
        /// One view a player: the whole screen for one, the top and bottom halves for two.
        /// </summary>
        public override void Render(GameTime gameTime)
        {
            Viewport screen = BaseGame.Device.Viewport;
            BaseGame.Device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);

            int numPlayers = track.Players.Count;
            for (int i = 0; i < numPlayers; i++)
            {
                Viewport viewport = screen;
                // Integer division: two players on a 720-high screen get strips 360 high at Y 0
                // and 360.
                viewport.Height = screen.Height / numPlayers;
                viewport.Y = screen.Y + i * viewport.Height;
                RenderPlayerView(gameTime, track.Players[i], viewport);
            }

            // RenderPlayerView left the device on the last player's strip, so the full screen is
            // restored before the centred text.
            BaseGame.Device.Viewport = screen;

            float cx = screen.Width * 0.5f;
            float cy = screen.Height * 0.5f;
            SpriteFont font = ScreenManager.BigFont;
            ScreenManager.SpriteBatch.Begin();
            if (!raceStarted)
            {
                ScreenManager.DrawTextCentered(cx, cy, ((int)Math.Ceiling(countdown)).ToString(), Color.White, font);
            }
            else if (finished)
            {
                ScreenManager.DrawTextCentered(cx, cy, "Race finished", Color.White, font);
                for (int i = 0; i < numPlayers; i++)
                {
                    // Each player's total sits one line below the previous one and sums only the
                    // first NumLaps laps.
                    cy += font.LineSpacing;
                    TimeSpan total = TimeSpan.Zero;
                    foreach (TimeSpan lapTime in track.Players[i].LapTimes.GetRange(0, track.NumLaps))
                    {
                        total += lapTime;
                    }
                    DrawTimeCentered(cx, cy, "Player " + (i + 1) + ": ", total, Color.White, font);
                }
                cy += font.LineSpacing;
                ScreenManager.DrawTextCentered(cx, cy, "Press Enter", Color.White, font);
            }
            ScreenManager.SpriteBatch.End();
        }

        /// <summary>
        /// Draws the player's view as the track editor draws its own: the water reflection into
        /// the first render target, then the world, the particles and the player's HUD.
        /// </summary>
        private void RenderPlayerView(GameTime gameTime, Player player, Viewport viewport)
        {
            // The aspect ratio comes from the strip, so a 1280 by 360 strip gives about 3.56 and
            // the image is not squashed.
            float aspectRatio = viewport.Width / (float)viewport.Height;
            float fieldOfView = MathHelper.PiOver4;
            Matrix projection = Matrix.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, 1.0f, GameSettings.Instance.ViewDistance);
            Matrix view = Matrix.CreateLookAt(player.Camera.Position, player.Camera.LookAt, Vector3.Up);

            BaseGame.Device.RenderState.DepthBufferEnable = true;
            BaseGame.Device.SetRenderTarget(0, BaseGame.RenderTargets[0]);
            BaseGame.Device.Clear(ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);

            World world = track.World;
            Matrix waterMatrix = world.RenderWaterReflection(view, projection, fieldOfView, aspectRatio);
            // Resolving the target makes the reflection usable as a texture for the world pass
            // that follows.
            BaseGame.Device.ResolveRenderTarget(0);
            Texture2D waterTexture = BaseGame.RenderTargets[0].GetTexture();

            BaseGame.Device.SetRenderTarget(0, null);
            // The viewport is set after switching back to the back buffer, because SetRenderTarget
            // resets it to the whole target.
            BaseGame.Device.Viewport = viewport;
            // Only depth is cleared, because Render cleared the colour once for the whole screen.
            BaseGame.Device.Clear(ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);

            world.Render(view, projection, fieldOfView, aspectRatio, waterMatrix, waterTexture);
            ParticleSystemManager.Render(view, projection);

            DrawHud(gameTime, player, viewport);
        }

        private void DrawHud(GameTime gameTime, Player player, Viewport viewport)
        {
            SpriteFont font = ScreenManager.ArialFont;
            float x = viewport.X + 10;
            float y = viewport.Y + 10;
            float h = font.LineSpacing;
            Color color = Color.White;

            TimeSpan lapTime = TimeSpan.Zero;
            // A negative LapNumber or a finished player leaves the lap time at zero.
            if (player.LapNumber >= 0 && !HasFinished(player))
            {
                lapTime = gameTime.TotalGameTime - player.LapStartTime;
            }
            // Min keeps the counter at NumLaps after the finish: three laps done of three shows
            // 3/3, not 4/3.
            int lap = Math.Min(player.LapTimes.Count + 1, track.NumLaps);

            ScreenManager.SpriteBatch.Begin();
            ScreenManager.DrawText(x, y, "Lap " + lap + "/" + track.NumLaps, color, font);
            DrawTime(x, y + h, "Lap time ", lapTime, color, font);
            // MaxValue means no time is recorded yet, so the line is left out.
            if (player.BestLapTime != TimeSpan.MaxValue)
            {
                DrawTime(x, y + 2 * h, "Best lap ", player.BestLapTime, color, font);
            }
            if (player.CheckpointTime != TimeSpan.MaxValue)
            {
                DrawTime(x, y + 3 * h, "Split ", player.CheckpointTime, color, font);
            }
            // Multiplying by 3.6 turns metres per second into km/h, so 25 gives 90; the cast drops
            // any fraction.
            ScreenManager.DrawText(x, y + 4 * h, "Speed " + (int)(player.Speed * 3.6f) + " km/h", color, font);
            ScreenManager.DrawText(x, y + 5 * h, "Boost " + player.Boost.ToString("0.0"), color, font);
            ScreenManager.SpriteBatch.End();
        }
    }
}
