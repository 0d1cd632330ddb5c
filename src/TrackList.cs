/*
 * Keeps the list of track names in Content\tracklist.xml and reads it on construction. When the
 * file is missing, Load seeds a single track named "empty" and writes it out; otherwise it
 * replaces the list with the deserialized one. Save overwrites the file with the current list,
 * including edits made through Tracks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
namespace JetOut
{
    public class TrackList
    {

        [Serializable]
        public class Track
        {
            /// <summary>
            /// Serialized as an attribute of each Track element rather than as a child element.
            /// </summary>
            [XmlAttribute]
            public string Name;

            public Track()
            {

            }

            public Track(string name)
            {
                this.Name = name;
            }

        }

        private List<Track> tracks = new List<Track>();

        public TrackList()
        {
            Load();

        }


        public List<Track> Tracks
        {
            get
            {
                return tracks;
            }
        }

        public void Load()
        {
            FileStream stream = FileHelper.LoadGameContentFile(@"Content\tracklist.xml");
            if (stream == null)
            {
                tracks.Add(new Track("empty"));
                Save();
                return;
            }

            // Disposing the reader also closes the underlying file stream.
            using (StreamReader sr = new StreamReader(stream))
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(List<Track>));
                tracks = (List<Track>)deserializer.Deserialize(sr.BaseStream);
            }

        }

        public void Save()
        {

            XmlSerializer serializer = new XmlSerializer(typeof(List<Track>));
            using (StreamWriter sw = new StreamWriter(FileHelper.CreateGameContentFile(@"Content\tracklist.xml")))
            {
                serializer.Serialize(sw, tracks);
            }

        }
    }
}
