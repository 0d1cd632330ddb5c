/*
 * Builds the menu entries from the track list in its order, then adds three fixed entries, so an
 * entry's index leads back to a track or to a fixed action. Choosing a track stores its name and
 * opens the race through a loading screen, which later calls LoadRace with the stored name and the
 * player count.
 */
using System;
using System.Collections.Generic;

namespace JetOut
{
    /// <summary>
    /// Lists the tracks of the track list, then the track editor, the records and Back. A track
    /// starts a race on it for the given number of players.
    /// </summary>
    public class TrackMenu : MenuScreen
    {
        private int numPlayers;
        private List<TrackList.Track> tracks;
        private string selectedTrack;

        public TrackMenu(int numPlayers)
        {
            this.numPlayers = numPlayers;
            tracks = new TrackList().Tracks;

            foreach (TrackList.Track track in tracks)
            {
                selections.Add(track.Name);
            }
            selections.Add("Track editor");
            selections.Add("Records");
            selections.Add("Back");

            header = "Select track";
        }

        protected override void Select(int index)
        {
            // With two tracks, indices 0 and 1 are the tracks, 2 the editor, 3 the records and 4
            // Back.
            if (index < tracks.Count)
            {
                // The name is kept in a field because the loading screen calls LoadRace later,
                // without any track argument.
                selectedTrack = tracks[index].Name;
                LoadingScreen.Load(this.ScreenManager, new EventHandler<EventArgs>(LoadRace), null);
            }
            else if (index == tracks.Count)
            {
                LoadingScreen.Load(this.ScreenManager, new EventHandler<EventArgs>(LoadTrackEditor), null);
            }
            else if (index == tracks.Count + 1)
            {
                ChangeMenu(new RecordsScreen());
            }
            else
            {
                PopMenu();
            }
        }

        public void LoadRace(object sender, EventArgs args)
        {
            this.ScreenManager.AddScreen(new Race(selectedTrack, numPlayers));
        }

        public void LoadTrackEditor(object sender, EventArgs args)
        {
            // The editor always opens the track named "empty", whatever track is listed.
            this.ScreenManager.AddScreen(new TrackEditor("empty"));
        }
    }
}
