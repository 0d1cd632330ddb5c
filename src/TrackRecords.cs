using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JetOut
{
    /// <summary>
    /// The best total times and lap times of one track, best first. Times are kept as ticks,
    /// since XmlSerializer does not write a TimeSpan.
    /// </summary>
    [Serializable]
    public class TrackRecords
    {
        public const int MaxRecords = 10;

        [XmlAttribute]
        public string TrackName;

        public List<long> TotalTimeTicks = new List<long>();
        public List<long> LapTimeTicks = new List<long>();

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor.
        /// </summary>
        public TrackRecords()
        {
        }

        public TrackRecords(string trackName)
        {
            TrackName = trackName;
        }

        [XmlIgnore]
        public List<TimeSpan> TotalTimes
        {
            get { return ToTimeSpans(TotalTimeTicks); }
        }

        [XmlIgnore]
        public List<TimeSpan> LapTimes
        {
            get { return ToTimeSpans(LapTimeTicks); }
        }

        public void AddTotalTime(TimeSpan time)
        {
            AddTime(TotalTimeTicks, time);
        }

        public void AddLapTime(TimeSpan time)
        {
            AddTime(LapTimeTicks, time);
        }

        /// <summary>
        /// Puts the time in its place, after any equal time, and drops what falls past the top ten.
        /// </summary>
        private static void AddTime(List<long> times, TimeSpan time)
        {
            int index = 0;
            while (index < times.Count && times[index] <= time.Ticks)
            {
                index++;
            }
            times.Insert(index, time.Ticks);

            if (times.Count > MaxRecords)
            {
                times.RemoveRange(MaxRecords, times.Count - MaxRecords);
            }
        }

        private static List<TimeSpan> ToTimeSpans(List<long> ticks)
        {
            List<TimeSpan> times = new List<TimeSpan>();
            foreach (long t in ticks)
            {
                times.Add(new TimeSpan(t));
            }
            return times;
        }
    }
}
