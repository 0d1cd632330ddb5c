// Stand-in for the XNA Framework 1.0 API (see README): game time of one frame. Nothing is rasterised.
using System;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        private TimeSpan totalRealTime;
        private TimeSpan elapsedRealTime;
        private TimeSpan totalGameTime;
        private TimeSpan elapsedGameTime;

        public GameTime()
        {
        }

        public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            this.totalRealTime = totalRealTime;
            this.elapsedRealTime = elapsedRealTime;
            this.totalGameTime = totalGameTime;
            this.elapsedGameTime = elapsedGameTime;
        }

        public TimeSpan TotalRealTime
        {
            get { return totalRealTime; }
        }

        public TimeSpan ElapsedRealTime
        {
            get { return elapsedRealTime; }
        }

        public TimeSpan TotalGameTime
        {
            get { return totalGameTime; }
        }

        public TimeSpan ElapsedGameTime
        {
            get { return elapsedGameTime; }
        }
    }
}
