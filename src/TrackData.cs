/*
 * Holds a track's terrain settings, lap count, and lists of objects, checkpoints and start points
 * as public fields. These fields and the nested classes form the shape written to and read from
 * XML. Each class has a public parameterless constructor, which XmlSerializer needs to create it
 * when reading.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace JetOut
{
    /// <summary>
    /// The form in which a track is written to and read from its XML file.
    /// </summary>
    [Serializable]
    public class TrackData
    {
        [Serializable]
        public class TrackObject
        {
            public string Name;
            public string ModelName;
            public Matrix WorldMatrix;
            public bool EnableCollisions;
        }

        [Serializable]
        public class Checkpoint
        {
            public Vector3 Point1;
            public Vector3 Point2;
            public bool Finishline;
        }

        [Serializable]
        public class PlayerStartpoint
        {
            public Vector3 Position;
            public Vector3 Direction;
            public int PlayerIndex;

            /// <summary>
            /// Kept for the serializer, which needs a public parameterless constructor to create
            /// each start point.
            /// </summary>
            public PlayerStartpoint()
            {
            }

            /// <summary>
            /// Sets only the player index; position and direction stay zero vectors until assigned.
            /// </summary>
            public PlayerStartpoint(int index)
            {
                PlayerIndex = index;
            }
        }

        public string Name;
        public string HeightMap;
        public float WorldSize;
        public float WorldHeight;
        public float WaterLevel;
        public int NumLaps;

        /// <summary>
        /// The lists start empty, so a new track has empty lists rather than null ones.
        /// </summary>
        public List<TrackObject> TrackObjects = new List<TrackObject>();
        public List<Checkpoint> Checkpoints = new List<Checkpoint>();
        public List<PlayerStartpoint> PlayerStartpoints = new List<PlayerStartpoint>();

        /// <summary>
        /// Leaves every field at its default; the serializer fills them in when reading a file.
        /// </summary>
        public TrackData()
        {
        }

        public TrackData(string name, string heightMap, float worldSize, float worldHeight, float waterLevel, int numLaps)
        {
            Name = name;
            HeightMap = heightMap;
            WorldSize = worldSize;
            WorldHeight = worldHeight;
            WaterLevel = waterLevel;
            NumLaps = numLaps;
        }
    }
}
