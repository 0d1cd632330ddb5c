/*
 * Loads a race track from an XML file in Content, or builds a default one, and creates its world
 * of terrain, water and skybox. Each checkpoint, start point and track object wraps a record
 * inside one shared TrackData. The add and remove methods change the wrapper list and the record
 * list together, so Save writes what the lists hold. SetupPlayers creates one player per start
 * point in list order, and moving a start point also moves its player.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace JetOut
{
    public class Track
    {
        private World world;
		/// <summary>
		/// DefaultTrackData is a new object each time, so no two tracks share their data.
		/// </summary>
		private TrackData trackData = DefaultTrackData;

		private List<PlayerStartPoint> playerStartpoints = new List<PlayerStartPoint>();
		private List<Checkpoint> checkpoints = new List<Checkpoint>();
		private List<TrackObject> trackObjects = new List<TrackObject>();
		private List<Player> players = new List<Player>();

        public Track(string trackName)
        {
			Load(trackName);
        }

		public string Name
		{
			get { return trackData.Name; }
		}

		public TrackObject AddTrackObject(string name, Vector3 position, int modelIndex, int materialIndex)
		{
			TrackData.TrackObject to = new TrackData.TrackObject();
			// The record joins the track data before the runtime object is built around it, so
			// Save includes it.
			trackData.TrackObjects.Add(to);
			TrackObject obj = new TrackObject(to, name, modelIndex, materialIndex, position, world);
			trackObjects.Add(obj);
			return obj;
		}

		public void RemoveTrackObject(TrackObject obj)
		{
			trackData.TrackObjects.Remove(obj.Data);
			trackObjects.Remove(obj);

			// The object is disposed only after it has left both lists.
			obj.Dispose();
		}

		public Checkpoint AddCheckpoint(Vector3 startPos)
		{
			TrackData.Checkpoint c = new TrackData.Checkpoint();
			c.Point1 = startPos;
			// The first checkpoint added to an empty track becomes the finish line.
			if (checkpoints.Count == 0)
				c.Finishline = true;
			trackData.Checkpoints.Add(c);
			// Only Point1 is set at this point, so the plane and sphere are not computed here.
			Checkpoint cp = new Checkpoint(c, false);
			checkpoints.Add(cp);
			return cp;
		}

		public void RemoveCheckpoint(Checkpoint obj)
		{
			trackData.Checkpoints.Remove(obj.Data);
			checkpoints.Remove(obj);
		}

		public PlayerStartPoint AddPlayerStartpoint(Vector3 pos, int index)
		{
			TrackData.PlayerStartpoint ps = new TrackData.PlayerStartpoint();
			ps.Position = pos;
			ps.PlayerIndex = index;
			trackData.PlayerStartpoints.Add(ps);
			PlayerStartPoint obj = new PlayerStartPoint(ps, this);
			playerStartpoints.Add(obj);
			return obj;
		}

		public void RemovePlayerStartpoint(PlayerStartPoint obj)
		{
			trackData.PlayerStartpoints.Remove(obj.Data);
			playerStartpoints.Remove(obj);
		}

		public List<Player> Players
		{
			get { return players; }
		}

		public List<TrackObject> TrackObjects
		{
			get { return trackObjects; }
		}

		public List<Checkpoint> Checkpoints
		{
			get { return checkpoints; }
		}

		public List<PlayerStartPoint> PlayerStartpoints
		{
			get { return playerStartpoints; }
		}

		public int NumLaps
		{
			get { return trackData.NumLaps; }
			set { trackData.NumLaps = value; }
		}

		public string Heightmap
		{
			get { return trackData.HeightMap; }
			set { trackData.HeightMap = value; }
		}

		private void Load(string name)
		{
			string trackFile = "Content\\" + name + ".xml";
			System.IO.FileStream fs = FileHelper.LoadGameContentFile(trackFile);
			if (fs != null)
			{
				using (System.IO.StreamReader reader = new System.IO.StreamReader(fs))
				{
					XmlSerializer xml = new XmlSerializer(typeof(TrackData));
					trackData = (TrackData)xml.Deserialize(reader.BaseStream);
				}
			}
			else
			{
				// No file found: a new default track with two start points.
				trackData = DefaultTrackData;
				trackData.PlayerStartpoints.Add(new TrackData.PlayerStartpoint(0));
				trackData.PlayerStartpoints.Add(new TrackData.PlayerStartpoint(1));
			}

			// Terrain patches are 16 heightmap cells wide.
			Terrain terrain = new Terrain(trackData.HeightMap, 16, trackData.WorldSize, trackData.WorldHeight);
			Water water = new Water(trackData.WorldSize, trackData.WaterLevel);
			Skybox skyBox = new Skybox(GameSettings.Instance.ViewDistance * 2.0f,
				"Content\\Textures\\cubemap"
				);

			world = new World(skyBox, terrain, water);
			
			foreach (TrackData.TrackObject to in trackData.TrackObjects)
			{
				TrackObject obj = new TrackObject(to, world);
				trackObjects.Add(obj);
			}

			foreach (TrackData.Checkpoint c in trackData.Checkpoints)
			{
				// Loaded checkpoints have both endpoints, so their plane and sphere are built now.
				Checkpoint cp = new Checkpoint(c, true);
				checkpoints.Add(cp);
			}

			foreach (TrackData.PlayerStartpoint ps in trackData.PlayerStartpoints)
			{
				PlayerStartPoint cp = new PlayerStartPoint(ps, this);
				playerStartpoints.Add(cp);
			}

			// A file without start points still gets two, both at the origin with a zero
			// direction.
			if (trackData.PlayerStartpoints.Count == 0)
			{
				for (int i = 0; i < 2; i++)
				{
					TrackData.PlayerStartpoint ps = new TrackData.PlayerStartpoint(i);
					trackData.PlayerStartpoints.Add(ps);
					ps.Position = Vector3.Zero;
					ps.Direction = Vector3.Zero;
					PlayerStartPoint psp = new PlayerStartPoint(ps, this);
					playerStartpoints.Add(psp);
				}
			}
		}

		public void Save(string name)
		{
			string trackFilePath = "Content\\" + name + ".xml";
			trackData.Name = name;

			// Every wrapper is asked to update its record before serializing; the records are
			// already shared with the wrappers.
			foreach (TrackObject obj in trackObjects)
				obj.UpdateData();
			foreach (Checkpoint cp in checkpoints)
				cp.UpdateData();
			foreach (PlayerStartPoint p in playerStartpoints)
				p.UpdateData();

			XmlSerializer xml = new XmlSerializer(typeof(TrackData));
			// The file is written as Content\name.xml, after the track's Name has been set to that
			// name.
			System.IO.FileStream fs = FileHelper.CreateGameContentFile(trackFilePath);
			using (System.IO.StreamWriter writer = new System.IO.StreamWriter(fs))
			{
				xml.Serialize(writer, trackData);
			}
		}

		public void SetupPlayers(int numPlayers)
		{
			players.Clear();
			// numPlayers must not exceed the number of start points, or the indexing throws;
			// player i starts at start point i in list order.
			for (int i = 0; i < numPlayers; i++)
			{
				Player p = new Player(i, playerStartpoints[i].Position, playerStartpoints[i].Direction, this);
				players.Add(p);
			}
		}

		public void LoadGraphicsContent(bool loadAllContent)
		{
			// Only a full load or unload reaches the world.
			if (loadAllContent)
			{
				world.LoadGraphicsContent(loadAllContent);
			}
		}

		public void UnloadGraphicsContent(bool loadAllContent)
		{
			if (loadAllContent)
			{
				world.UnloadGraphicsContent(loadAllContent);
			}
		}

		public void Update(GameTime gameTime)
		{
			world.Update(gameTime);
		}

		public World World
		{
			get { return world; }
		}

		public static TrackData DefaultTrackData
		{
			get { return new TrackData("DefaultTrack", "suzuka.raw", 5000, 100, 10, 3); }
		}
    }

	public class PlayerStartPoint
	{
		private TrackData.PlayerStartpoint data;
		private Track track;
		public PlayerStartPoint(TrackData.PlayerStartpoint data, Track track)
		{
			this.data = data;
			this.track = track;
		}

		public void UpdateData()
		{
		}
		public TrackData.PlayerStartpoint Data
		{
			get { return data; }
		}
		public Vector3 Position
		{
			get { return data.Position; }
			set
			{
				// The setter moves the player whose index is stored in the record and rebuilds its
				// matrix, so Players must already hold that index.
				track.Players[data.PlayerIndex].Position = value;
				track.Players[data.PlayerIndex].UpdateMatrix();
				data.Position = value;
			}
		}
		public Vector3 Direction
		{
			get { return data.Direction; }
			set { data.Direction = value; }
		}
		public int PlayerIndex
		{
			get { return data.PlayerIndex; }
			set { data.PlayerIndex = value; }
		}
	}
}
