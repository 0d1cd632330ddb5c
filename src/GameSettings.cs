using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace JetOut
{
    /// <summary>
    /// The game's settings, read from Content\settings.xml. The defaults below stand when the
    /// file is missing.
    /// </summary>
    public class GameSettings
    {
        private static GameSettings instance = new GameSettings();

        public int ScreenWidth = 800;
        public int ScreenHeight = 600;
        public bool FullScreen = false;
        public bool BloomEnabled = false;
        public int BloomMode = 0;
        public float ViewDistance = 5000.0f;
        public float FogStart = 1000.0f;
        public float FogDepth = 4000.0f;

        public static GameSettings Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The tracks of the track list file, read each time they are asked for.
        /// </summary>
        [XmlIgnore]
        public List<TrackList.Track> Tracks
        {
            get { return new TrackList().Tracks; }
        }

        public static void Load()
        {
            FileStream stream = FileHelper.LoadGameContentFile("Content\\settings.xml");
            if (stream == null)
            {
                instance = new GameSettings();
                return;
            }

            XmlSerializer serializer = new XmlSerializer(typeof(GameSettings));
            using (stream)
            {
                instance = (GameSettings)serializer.Deserialize(stream);
            }
        }
    }
}
