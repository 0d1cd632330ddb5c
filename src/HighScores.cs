using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace JetOut
{
    /// <summary>
    /// The records of every track, kept in Content\records.xml.
    /// </summary>
    public class HighScores
    {
        [Serializable]
        public class RecordData
        {
            public List<TrackRecords> TrackRecords = new List<TrackRecords>();
        }

        private const string RecordsFile = "Content\\records.xml";

        private RecordData data = new RecordData();

        public RecordData Data
        {
            get { return data; }
        }

        /// <summary>
        /// Reads the records file if there is one, then adds empty records for each track of the
        /// track list that has none, so every track has a page.
        /// </summary>
        public void Load()
        {
            FileStream stream = FileHelper.LoadGameContentFile(RecordsFile);
            if (stream != null)
            {
                XmlSerializer serializer = new XmlSerializer(typeof(RecordData));
                using (stream)
                {
                    data = (RecordData)serializer.Deserialize(stream);
                }
            }

            foreach (TrackList.Track track in new TrackList().Tracks)
            {
                GetTrackRecords(track.Name);
            }
        }

        /// <summary>
        /// The records of the named track, added when it has none.
        /// </summary>
        public TrackRecords GetTrackRecords(string trackName)
        {
            foreach (TrackRecords records in data.TrackRecords)
            {
                if (records.TrackName == trackName)
                {
                    return records;
                }
            }

            TrackRecords newRecords = new TrackRecords(trackName);
            data.TrackRecords.Add(newRecords);
            return newRecords;
        }

        /// <summary>
        /// Adds one finished race: the sum of the lap times as the total, and each lap time.
        /// </summary>
        public void AddResult(string trackName, List<TimeSpan> lapTimes)
        {
            TrackRecords records = GetTrackRecords(trackName);
            TimeSpan total = TimeSpan.Zero;
            foreach (TimeSpan lapTime in lapTimes)
            {
                total += lapTime;
                records.AddLapTime(lapTime);
            }
            records.AddTotalTime(total);
        }

        public void Save()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(RecordData));
            using (StreamWriter writer = new StreamWriter(FileHelper.CreateGameContentFile(RecordsFile)))
            {
                serializer.Serialize(writer, data);
            }
        }
    }
}
