using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Xunit;

namespace JetOut.Tests
{
    public class EditorTests
    {
        /// <summary>
        /// From the main menu into the track editor, with the camera raised so that the pointer
        /// reaches the track's places: (519, 397) lies over (-10, 10, 0), (555, 418) over
        /// (-60, 10, -30), (454, 506) over (80, 0, -150).
        /// </summary>
        private const string OpenEditor = "\nEnter\n\nDown\n\nEnter\n\nB *250\n";

        private static TrackData ReadTrack(GameRun game, string name)
        {
            using (FileStream stream = File.OpenRead(game.ContentFile(name + ".xml")))
            {
                return (TrackData)new XmlSerializer(typeof(TrackData)).Deserialize(stream);
            }
        }

        [Fact]
        public void ATrackBuiltInTheEditorIsSavedListedAndRaced()
        {
            GameRun game = new GameRun();
            string output = game.Run(OpenEditor +
                // both start points
                "D3\n\nmouse=519,397\nleft\n\nPageUp\n\nmouse=505,397\nleft\n\n" +
                // the finish line and a checkpoint
                "D2\n\nmouse=555,418\nleft\n\nmouse=469,418\nleft\n\nmouse=557,619\nleft\n\nmouse=467,619\nleft\n\n" +
                // one lap less
                "D4\n\nPageDown\n\n" +
                // a rock, scaled, turned about Y and with collisions, then a bridge
                "Space\n\nN\n\nmouse=454,506\nleft\n\nleft\n\nS\n\nmouse=4354,506\nR\n\nY\n\nmouse=4511,506\nG\n\nshow\nleft\n\n" +
                "Space\n\nN\n\nmouse=558,713\nleft\n\n" +
                // saved as Bay, then back to the menu and into the track menu
                "F1\n\nBack\n\nBack\n\nBack\n\nBack\n\nBack\n\nBack\n\nLeftShift B\n\nA\n\nY\n\nshow\nEnter\n\nEscape\n\nEnter\n\nshow\n" +
                // the new track races
                "Down\n\nEnter\n\nshow\n");

            List<List<string>> shows = GameRun.Shows(output);
            Assert.Contains("edit mode: RotateMode", shows[0]);
            Assert.Contains("collisions: True", shows[0]);
            Assert.Contains("Give track name: Bay", shows[1]);
            Assert.Equal(new string[] { "Select track", "Lake", "Bay", "Track editor" }, shows[2].GetRange(0, 4));
            Assert.Contains("3", shows[3]);

            TrackData bay = ReadTrack(game, "Bay");
            Assert.Equal("Bay", bay.Name);
            Assert.Equal(2, bay.NumLaps);
            Assert.Equal(new string[] { "rock", "jet_silta_small" }, bay.TrackObjects.ConvertAll(o => o.ModelName));
            TrackData.TrackObject rock = bay.TrackObjects[0];
            Assert.True(rock.EnableCollisions);
            // Scaled by 40, then turned a quarter about Y: +X now points to -Z.
            Assert.InRange(rock.WorldMatrix.M13, -40.0f, -39.9f);
            Assert.InRange(rock.WorldMatrix.M41, 78f, 82f);
            Assert.InRange(rock.WorldMatrix.M43, -152f, -148f);
            Assert.Equal(2, bay.Checkpoints.Count);
            Assert.True(bay.Checkpoints[0].Finishline);
            Assert.False(bay.Checkpoints[1].Finishline);
            Assert.InRange(bay.Checkpoints[1].Point2.Z, -302f, -298f);
            Assert.Equal(new int[] { 0, 1 }, bay.PlayerStartpoints.ConvertAll(p => p.PlayerIndex));
            Assert.InRange(bay.PlayerStartpoints[0].Position.X, -12f, -8f);
            Assert.InRange(bay.PlayerStartpoints[1].Position.X, 8f, 12f);
            Assert.Contains("<Track Name=\"Bay\" />", File.ReadAllText(game.ContentFile("tracklist.xml")));
        }

        [Fact]
        public void EditorStartsAfreshDropsHalfCheckpointsAndEditsOnlyTheClickedObject()
        {
            GameRun game = new GameRun();
            // The editor opened a second time, on a track with no file.
            string output = game.Run(OpenEditor + "Escape\n\n\n" + OpenEditor +
                // a checkpoint begun, then a right click; another begun, then a change of mode
                "D2\n\nmouse=555,418\nleft\n\nright\n\nshow\nD2\n\nmouse=555,418\nleft\n\nD4\n\n" +
                // from three laps, four times fewer
                "PageDown\n\nPageDown\n\nPageDown\n\nPageDown\n\nshow\n" +
                // an object added, selected and deleted
                "Space\n\nmouse=454,506\nleft\n\nleft\n\nshow\nDelete\n\nshow\n" +
                // another added: a click on nothing selects nothing, a click on it selects it, and
                // the name typed while saving does not reach it
                "Space\n\nleft\n\nmouse=10,10\nleft\n\nshow\nmouse=454,506\nleft\n\nF1\n\nN\n\nG\n\nEnter\n\n" +
                // the saved track, with no checkpoints, races
                "Escape\n\n\nEnter\n\nDown\n\nEnter\n\n*200\nUp *30\nshow\n");

            List<List<string>> shows = GameRun.Shows(output);
            Assert.Contains("left mouse to select object", shows[0]);
            Assert.Contains("number of laps: 0", shows[1]);
            Assert.Contains("edit object: ", shows[2]);
            Assert.Contains("left mouse to select object", shows[3]);
            Assert.Contains("left mouse to select object", shows[4]);
            Assert.Contains("Lap 0/0", shows[5]);

            TrackData saved = ReadTrack(game, "Track1ng");
            Assert.Empty(saved.Checkpoints);
            Assert.Equal(0, saved.NumLaps);
            Assert.Equal(2, saved.PlayerStartpoints.Count);
            TrackData.TrackObject added = Assert.Single(saved.TrackObjects);
            Assert.Equal("aarni_jet2", added.ModelName);
            Assert.False(added.EnableCollisions);
        }
    }
}
