/*
 * Simulates one player's craft. Each Update reads gamepad or keyboard input, spends or recovers
 * boost, switches engine cues, yaws the heading, integrates thrust, gravity and surface friction,
 * resolves collisions, clamps the craft onto water or terrain, tilts it to the ground and advances
 * checkpoints and laps. The surface state found at the end of one Update picks the friction of the
 * next. A force left by a collision or by ApplyForce is applied on the following Update and then
 * cleared. The world matrix is rebuilt before the camera reads it. UpdateParticles is called
 * separately and measures motion since its previous call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace JetOut {
	public class Player : WorldObject {
		/// <summary>
		/// Indexed by the player index, so only indices 0 and 1 are valid in the constructor.
		/// </summary>
		static string[] ModelNames = {
			"aarni_jet2",
			"aarni_jet2"
		};

		private const float SuperScale = 1.0f;
		private const float shipScale = 0.402f;
		private const float MaxSpeedMetersPerSec = 300 / 3.6f; //300 km/h
		private const float MaxAccelerationPerSec = 80000;
		private const float AirFrictionForSpeed = 0.66f;
		/// <summary>
		/// This is twice standard gravity, -19.62 units per second squared, applied only while the
		/// state is IN_AIR.
		/// </summary>
		private const float Gravity = -9.81f * 2;
		/// <summary>
		/// Radians per second. At 60 updates per second, one update turns the heading by about
		/// 0.0267 radians.
		/// </summary>
		private const float MaxRotationPerSec = 1.6f;
       
        private const float CameraFrontAdjust = 3f;
        private const float CameraHeight = 2.5f;
        private const float CameraDistance = 15f;
       

		/// <summary>
		/// Friction is the velocity divided by the mass, times one of these. In air that is 500/700
		/// ≈ 0.71 per second, so full thrust of 114.3 per second squared settles near 160 units per
		/// second. On the ground, 1000/700 holds it near 80.
		/// </summary>
		private const float AirFriction = 500;
		private const float WaterFriction = 500;
		private const float GroundFriction = 1000;
		private const float AdditionalRotationFriction = 500;

		private const int MaxSplineSamples = 16;

        private TimeSpan lapStartTime;
		/// <summary>
		/// Set anew at the end of each Update from the water and terrain clamps. The next Update
		/// reads it to choose friction and gravity.
		/// </summary>
		public enum State
		{
			IN_AIR,
			ON_GROUND,
			ON_WATER
		};

		private int playerIndex = 0;
		private Matrix shipMatrix;

        private Vector3 cameraPos;
        private Vector3 cameraTarget;
        private Vector3 cameraLookVector;

        /// <summary>
        /// A nextCameraDistance of zero means the camera has not been placed yet, and UpdateCamera
        /// snaps it into place on that call.
        /// </summary>
        private float cameraDistance = 0;
        private float nextCameraDistance = 0;
        private Vector3 nextCameraLookVector;

		private float shipMass = 700.0f;
		private float shipRadius = 2.2f;

		private Vector3 shipVelocity;
		private Vector3 shipPos;
		private Vector3 shipLeft;
		
		public void SetDirection(Vector3 dir)
		{
			this.shipDir = dir;
			this.shipDir.Normalize();
		}

		/// <summary>
		/// Orientation taken from the terrain tilt; only its Forward, Up and Left rows are updated.
		/// It starts as identity, so the craft begins level.
		/// </summary>
		private Matrix trackMatrix;

		private Quaternion shipRot;
		private Vector3 shipUp;
        private Vector3 cameraUp = new Vector3(0, 1, 0);
		private Vector3 shipDir = new Vector3(0, 0, -1);

		/// <summary>
		/// Force pending for the next Update. Update adds thrust to it, divides by mass and then
		/// zeroes it. Collisions or ApplyForce put a new value here afterwards.
		/// </summary>
		private Vector3 shipForce = Vector3.Zero;

		private World.CollisionData collisionData = new World.CollisionData();

		private float shipSpeed;
		private State shipState;

		private const float BoostForce = 104000;
		private const float MaxBoostTime = 2.0f;
		/// <summary>
		/// Seconds of boost left, from 0 to MaxBoostTime. It starts at 0, so boost first becomes
		/// available only after the 5-second recovery has run out.
		/// </summary>
		private float shipBoost;
		private float shipBoostRecovery = 5.0f;
		private const float BoostRecoverTime = 5.0f;
		private int checkpointIndex = 0;
		/// <summary>
		/// Holds TimeSpan.MaxValue until a non-finish checkpoint is passed, and again after each
		/// finish-line crossing.
		/// </summary>
		private TimeSpan checkpointTime = TimeSpan.MaxValue;

		public int CheckpointIndex
		{
			get { return checkpointIndex; }
			set { checkpointIndex = value; }
		}
		public TimeSpan CheckpointTime
		{
			get { return checkpointTime; }
		}

		private List<TimeSpan> lapTimes = new List<TimeSpan>();

		public List<TimeSpan> LapTimes
		{
			get { return lapTimes; }
		}
		public TimeSpan LapStartTime
		{
			get { return lapStartTime; }
		}

		public TimeSpan BestLapTime
		{
			get { return bestLapTime; }
		}
		/// <summary>
		/// Starts at TimeSpan.MaxValue, so the first recorded lap always becomes the best.
		/// </summary>
		private TimeSpan bestLapTime = TimeSpan.MaxValue;


		/// <summary>
		/// Seconds left during which thrust is zeroed after a collision. Only values above zero are
		/// tested, so it may drift slightly below zero.
		/// </summary>
		private float collisionPenaltyTime = 0;

		private float turn = 0;
		private float newAccelerationForce = 0;
		private bool useBoost = false;

		private const float RollSpeed = MathHelper.Pi / 5;
		private const float MaxRoll = MathHelper.Pi / 4;
		/// <summary>
		/// Bank angle in radians around the heading, kept within ±MaxRoll (π/4 ≈ 0.785).
		/// </summary>
		private float roll = 0.0f;
		private float yaw = 0.0f;

		/// <summary>
		/// -1 means the finish line has not been crossed yet. The first crossing only starts lap 0
		/// and records no time.
		/// </summary>
		private int lapNumber = -1;

		public int LapNumber
		{
			get { return lapNumber; }
		}

		private const float MaxCollisionPenaltyTime = .5f;

		private void StartNewLap(GameTime gameTime)
		{
            // Once lapNumber is above track.NumLaps, further finish-line crossings record nothing
            // and leave lapStartTime unchanged.
            if (lapNumber > this.track.NumLaps)
            {
                return;
            }

			if (lapNumber != -1)
			{
				// Time since the previous crossing, measured in total game time.
				TimeSpan lapTime = gameTime.TotalGameTime - lapStartTime;

				if (bestLapTime > lapTime)
				{
					bestLapTime = lapTime;
				}

				lapTimes.Add(lapTime);
			}
			lapNumber++;
			lapStartTime = gameTime.TotalGameTime;
		}
       
        private ParticleSystem groundParticleSystem;
        private ParticleSystem waterParticleSystem;
       
        private Track track;
        private ChaseCamera chaseCamera;
        private Cue engineSound1;
        private Cue engineSound2;
        private Cue boostSound;

        private float timeBetweenParticles = 0;

        public Player(int index, Vector3 position, Vector3 direction, Track track)
			: base("player" + index, ModelNames[index], Matrix.CreateTranslation(position),track.World)
		{
			this.playerIndex = index;

			this.shipPos = position;
			this.shipRot = Quaternion.Identity;
			this.shipUp = new Vector3(0, 1, 0);
			this.shipDir = direction;

			this.Collisions = true;
			
			this.track = track;
			// The chase camera is built around the start position with the same height and
			// distance constants that UpdateCamera uses. It is then reset.
			chaseCamera = new ChaseCamera(
				//position
                this.shipPos,
				//directionVector.
				new Vector3(0, 0, -1),
				//rotationVector
				new Vector3(0, 0, -3),
				new Vector3(0, CameraHeight, CameraDistance));

			// Starting from identity keeps the craft level until the terrain tilt blends in.
			trackMatrix = Matrix.Identity;

			chaseCamera.Reset();
		}

		public override void OnModelLoaded()
		{
			mainMesh = "Runko";
			
            base.OnModelLoaded();

			// Records the bone index of each mesh whose parent bone is named Potkuri1 or Potkuri2.
			// UpdateTurbine spins these bones, and UpdateParticles reads the first two entries, so
			// the model needs at least two such meshes.
			foreach (ModelMesh mesh in Model.Model.Meshes)
			{
                if (mesh.ParentBone.Parent.Name == "Potkuri1")
                {
                    turbines.Add(mesh.ParentBone.Index);
                }
                if (mesh.ParentBone.Parent.Name == "Potkuri2")
                {
                    turbines.Add(mesh.ParentBone.Index);
                }
			}
		}

		private List<int> turbines = new List<int>();

		/// <summary>
		/// Fallback controls: A and D turn, W and S thrust, and left Control boosts. A turn key
		/// sets the full per-update turn, and a thrust key adds the full 80000 force.
		/// </summary>
		private void ReadLeftKeyboard(float timeDelta)
		{
			KeyboardState keyboardState = KeyboardHelper.State;

			if (keyboardState.IsKeyDown(Keys.A))
			{
				turn = MaxRotationPerSec * timeDelta;
			}
			else if (keyboardState.IsKeyDown(Keys.D))
			{
				turn = -MaxRotationPerSec * timeDelta;
			}

			if (keyboardState.IsKeyDown(Keys.W))
			{
				newAccelerationForce += MaxAccelerationPerSec;
			}
			else if (keyboardState.IsKeyDown(Keys.S))
			{
				newAccelerationForce -= MaxAccelerationPerSec;
			}

			if (keyboardState.IsKeyDown(Keys.LeftControl))
			{
				useBoost = true;
			}
		}

		/// <summary>
		/// Same scheme on the arrow keys, with right Control for boost.
		/// </summary>
		private void ReadRightKeyboard(float timeDelta)
		{
			KeyboardState keyboardState = KeyboardHelper.State;

			if (keyboardState.IsKeyDown(Keys.Left))
			{
				turn = MaxRotationPerSec * timeDelta;
			}
			else if (keyboardState.IsKeyDown(Keys.Right))
			{
				turn = -MaxRotationPerSec * timeDelta;
			}

			if (keyboardState.IsKeyDown(Keys.Up))
			{
				newAccelerationForce += MaxAccelerationPerSec;
			}
			else if (keyboardState.IsKeyDown(Keys.Down))
			{
				newAccelerationForce -= MaxAccelerationPerSec;
			}

			if (keyboardState.IsKeyDown(Keys.RightControl))
			{
				useBoost = true;
			}
		}

		//input
		private void UpdateInput(float timeDelta)
		{
            // Before the race starts this returns early. Update has already cleared turn, thrust
            // and boost, so the craft gets no input.
            if (!Race.RaceStarted)
                return;

			useBoost = false;
			newAccelerationForce = 0;

			turn = 0;
			GamePadState gamepadState;

			if (playerIndex == 0)
			{
				gamepadState = GamePadHelper.GetState(PlayerIndex.One);
			}
			else
			{
				gamepadState = GamePadHelper.GetState(PlayerIndex.Two);
			}
			if (gamepadState.IsConnected)
			{
				// The stick's X is negated so that pushing right gives a negative turn. The
				// triggers scale thrust forward and back from 0 to the full force.
				turn = -gamepadState.ThumbSticks.Left.X * MaxRotationPerSec * timeDelta;

				newAccelerationForce += gamepadState.Triggers.Right * MaxAccelerationPerSec;
				newAccelerationForce -= gamepadState.Triggers.Left * MaxAccelerationPerSec;

				if (gamepadState.Buttons.A == ButtonState.Pressed)
				{
					useBoost = true;
				}
			}
			else
			{
				// Keyboard fallback: player 0 takes the arrow keys when pad one is not connected.
				// Player 1 takes the arrow keys when pad one is connected, and WASD otherwise.
				if (playerIndex == 0 && GamePadHelper.IsConnected(PlayerIndex.One) == false)
				{
					ReadRightKeyboard(timeDelta);
				}
				else if (playerIndex == 1)
				{
					if (GamePadHelper.IsConnected(PlayerIndex.One))
					{
						ReadRightKeyboard(timeDelta);
					}
					else
					{
						ReadLeftKeyboard(timeDelta);
					}
				}
			}

            // Banks against the turn. One update of a full left turn at 60 Hz changes roll by
            // about 0.0267 × 0.628 × 1.2 ≈ 0.020 radians, so reaching MaxRoll takes about 39
            // updates.
            roll -= turn * RollSpeed * 1.2f;

			if (roll < -MaxRoll)
			{
				roll = -MaxRoll;
			}
			else if (roll > MaxRoll)
			{
				roll = MaxRoll;
			}
		}

		/// <summary>
		/// Each cue is stopped only if it has been created and is playing.
		/// </summary>
		public void StopAllSounds()
		{
			if (engineSound1 != null && engineSound1.IsPlaying)
			{
				engineSound1.Stop(AudioStopOptions.Immediate);
			}
			if (engineSound2 != null && engineSound2.IsPlaying)
			{
				engineSound2.Stop(AudioStopOptions.Immediate);
			}

			if (boostSound != null && boostSound.IsPlaying)
			{
				boostSound.Stop(AudioStopOptions.Immediate);
			}
		}

		public override void Update(GameTime gameTime, float timeDelta)
		{
			// Controls are cleared before reading input, so no value from the previous update
			// remains when UpdateInput returns early.
			turn = 0;
			newAccelerationForce = 0;
			useBoost = false;
			UpdateInput(timeDelta);

			if (turn == 0)
			{
				// With no turn input, the bank eases back toward level by 1.3 × timeDelta of its
				// remaining value each update.
				roll = MathHelper.Lerp(roll, 0, timeDelta * 1.3f);
			}

			// Boost adds 104000 to the thrust, so full throttle with boost gives 184000 / 700 ≈
			// 263 per second squared. When the remaining time drops below zero, it is clamped and
			// the 5-second recovery restarts.
			if (useBoost && shipBoost > 0)
			{
				useBoost = true;
				newAccelerationForce += BoostForce;
				shipBoost -= timeDelta;

				if (shipBoost < 0)
				{
					shipBoost = 0;
					shipBoostRecovery = BoostRecoverTime;
				}
			}
			// While boost is empty, recovery counts down. When recovery passes zero, the full 2
			// seconds are restored.
			if (shipBoost <= 0)
			{
				shipBoostRecovery -= timeDelta;

				if (shipBoostRecovery < 0)
				{
					shipBoostRecovery = 0;
					shipBoost = MaxBoostTime;
				}
			}

			// Thrust, including boost, switches from the engine_1 cue to engine_2 by pausing one
			// and resuming the other. Each cue is fetched and started the first time it is needed.
			// This runs before the collision penalty zeroes thrust, so the thrust sound keeps
			// playing during a penalty.
			if (newAccelerationForce != 0)
			{
				if (engineSound1 != null && engineSound1.IsPlaying)
				{
					engineSound1.Pause();
				}
				if (engineSound2 == null)
				{
					engineSound2 = Sound.SoundBank.GetCue("engine_2");
					engineSound2.Play();
				}
				else
				{
					if (engineSound2.IsPaused)
						engineSound2.Resume();
				}
			}
			else
			{
				if (engineSound2 != null && engineSound2.IsPlaying)
				{
					engineSound2.Pause();
				}
				if (engineSound1 == null)
				{
					engineSound1 = Sound.SoundBank.GetCue("engine_1");
					engineSound1.Play();
				}
				else
				{
					if (engineSound1.IsPaused)
						engineSound1.Resume();
				}
			}

			// A second engine_2 cue plays on top while boost is being spent, and is paused
			// otherwise.
			if (useBoost && shipBoost > 0)
			{
				if (boostSound == null)
				{
					boostSound = Sound.SoundBank.GetCue("engine_2");
					boostSound.Play();
				}
				else
				{
					if (boostSound.IsPaused)
						boostSound.Resume();
				}
			}
			else
			{
				if (boostSound != null && boostSound.IsPlaying)
				{
					boostSound.Pause();
				}
			}

			if (collisionPenaltyTime > 0)
			{
				newAccelerationForce = 0;
			}
			else
			{
				collisionPenaltyTime = 0;
			}

			collisionPenaltyTime -= timeDelta;

			// The turn is a yaw about world Y, and the heading is rebuilt from that quaternion
			// alone. shipDir therefore stays horizontal, and roll and terrain tilt do not change
			// the direction of thrust.
			Quaternion newRotation = Quaternion.CreateFromAxisAngle(new Vector3(0, 1, 0), turn);
			newRotation.Normalize();
			shipRot *= newRotation;
			
			shipRot.Normalize();
			
			shipDir = Vector3.Transform(new Vector3(0, 0, -1), shipRot);
			shipDir.Normalize();

			shipForce += shipDir * newAccelerationForce;

			Vector3 acceleration = shipForce / shipMass;
			shipForce = Vector3.Zero;

			Vector3 gravityForce = Vector3.Zero;
			Vector3 frictionForce;

			// Friction uses the state found by the previous update. On water an extra term grows
			// with the angle θ between heading and motion: 1 − cos θ is 0 moving straight ahead, 1
			// sideways and 2 backwards, adding up to 1000 more.
			if (shipState == State.ON_GROUND)
				frictionForce = -(shipVelocity / shipMass) * GroundFriction;
			else if (shipState == State.ON_WATER)
			{
				float dotFriction = 0;
				if (shipVelocity.Length() > 0)
				{
					Vector3 dir = shipVelocity;
					dir.Normalize();
					float dot = 1 - Vector3.Dot(shipDir, dir);
					dotFriction = Math.Max(0, dot) * AirFriction;
				}

				frictionForce = -(shipVelocity / shipMass) * (WaterFriction + dotFriction);
			}
			else
			{
				frictionForce = -(shipVelocity / shipMass) * AirFriction;
				gravityForce = new Vector3(0, Gravity, 0);
			}
			// Explicit Euler step. Gravity is added as an acceleration, while thrust has already
			// been divided by mass.
			shipVelocity += (acceleration + gravityForce + frictionForce) * timeDelta;

			shipSpeed = shipVelocity.Length();
           
			//Verifying collision...
			collisionData.colData.Reset(shipPos, shipVelocity * timeDelta, shipRadius, 0.6f);
			// target is cleared first, so a non-null value afterwards means an object's Collide
			// claimed the hit, as Player.Collide does.
			collisionData.target = null;
			collisionData.self = this;
			track.World.Collide(ref collisionData);

			CollisionHelper.CollisionData colData = collisionData.colData;
			if (colData.collision)
			{
				collisionPenaltyTime = MaxCollisionPenaltyTime;

				// Hitting geometry with no target pushes the craft 10 units back along its motion
				// and stops it. It also stores the reflected velocity × mass × 10 as force. The
				// next update turns that into a velocity change of 10 × timeDelta times the
				// reflected velocity, about one sixth of it at 60 Hz.
				if (collisionData.target == null)
				{
					Vector3 normal = colData.nearestCollisionPlane.Normal;
					normal.Normalize();
					Vector3 dir = colData.normalizedVelocity;
					shipPos -= dir * 10;

					Vector3 newDir = Vector3.Reflect(shipVelocity, normal);
					shipForce = newDir * shipMass * 10;
					shipVelocity = Vector3.Zero;
				}
				else
				{
					WorldObject target = collisionData.target;
					// Another player receives this craft's momentum × 10 through ApplyForce, which
					// replaces that player's pending force. This craft's velocity is reversed, and
					// its pending force gains the pre-collision velocity times mass.
					if (target.GetType() == typeof(Player))
					{
						Player player = (Player)target;
						player.ApplyForce(shipVelocity * shipMass * 10);
						
						shipVelocity = -shipVelocity;
						shipForce -= shipVelocity * shipMass;
					}
					else
					{
						shipVelocity = -shipVelocity;
						shipForce -= shipVelocity * shipMass;
					}
				}
			}

            // Position advances after collision handling, so a pushback is applied before this
            // step.
            this.shipPos += this.shipVelocity * timeDelta;

			float terrainHeight = track.World.Terrain.GetHeight(shipPos.X, shipPos.Z);

			// Water is tested before terrain, so terrain above the water surface wins and sets
			// ON_GROUND. With water at 0, terrain at −5 and radius 2.2, the craft rests at 2.2 on
			// water.
			this.shipState = State.IN_AIR;
			if (shipPos.Y < track.World.Water.Height + shipRadius)
			{
				this.shipState = State.ON_WATER;
				this.shipVelocity.Y = 0;
				this.shipPos.Y = track.World.Water.Height + shipRadius;
			}
			if (shipPos.Y < terrainHeight + shipRadius)
			{
				this.shipState = State.ON_GROUND;
				this.shipVelocity.Y = 0;
				this.shipPos.Y = terrainHeight + shipRadius;
			}

			Vector3 left = Vector3.Zero;
			Vector3 up = Vector3.Zero;
			VectorHelper.CalcBaseVectors(shipDir, ref left, ref up);

			// Takes four corners 1.5 units out along the heading and its left vector. Each is
			// raised to terrain plus radius, or to water plus radius where that falls below the
			// water surface. Corners are only raised, never lowered.
			Vector3[] points = new Vector3[4];
			float dist = 1.5f;
			points[0] = shipPos - left * dist + shipDir * dist;
			points[1] = shipPos + left * dist + shipDir * dist;
			points[2] = shipPos + left * dist - shipDir * dist;
			points[3] = shipPos - left * dist - shipDir * dist;

			for (int i = 0; i < 4; i++)
			{
				float cornerHeight = track.World.Terrain.GetHeight(points[i].X, points[i].Z) + shipRadius;
				
				if (cornerHeight < track.World.Water.Height)
				{
					cornerHeight = track.World.Water.Height + shipRadius;
				}

				if (points[i].Y < cornerHeight)
				{
					points[i].Y = cornerHeight;
				}
			}

			// Summing opposite edges averages the two sides. tiltBack points from front to back
			// and tiltLeft toward the left. Their cross product points down, and its negation
			// becomes Up.
			Vector3 rightEdge = points[3] - points[0];
			Vector3 leftEdge = points[2] - points[1];
			Vector3 frontEdge = points[1] - points[0];
			Vector3 backEdge = points[2] - points[3];
			Vector3 tiltLeft = frontEdge + backEdge;
			Vector3 tiltBack = rightEdge + leftEdge;
			tiltLeft.Normalize();
			tiltBack.Normalize();
			Vector3 tiltDown = Vector3.Cross(tiltBack, tiltLeft);
			tiltDown.Normalize();

			// Each update moves the rows 10% of the way toward the new frame, so the tilt follows
			// terrain smoothly at a rate tied to how often Update runs.
			trackMatrix.Forward = Vector3.Lerp(trackMatrix.Forward, -tiltBack, 0.1f);
			trackMatrix.Up = Vector3.Lerp(trackMatrix.Up, -tiltDown, 0.1f);
			trackMatrix.Left = Vector3.Lerp(trackMatrix.Left, tiltLeft, 0.1f);

			// Checkpoints must be hit in order, and only the expected one is tested. The finish
			// line starts a new lap and clears the split time, while any other checkpoint records
			// the elapsed lap time. The index wraps to 0 after the last checkpoint. A track with no
			// checkpoints counts no laps.
			Checkpoint checkpoint = track.Checkpoints.Count > 0 ? track.Checkpoints[checkpointIndex] : null;
			if (checkpoint != null && checkpoint.Collide(shipPos, shipVelocity * timeDelta, shipRadius))
			{
				if (checkpoint.Finishline)
				{
					StartNewLap(gameTime);

					checkpointTime = TimeSpan.MaxValue;
				}
				else
				{
					checkpointTime = gameTime.TotalGameTime - lapStartTime;
				}

				checkpointIndex++;
				if (checkpointIndex == track.Checkpoints.Count)
				{
					checkpointIndex = 0;
				}
			}

			// UpdateMatrix must run before UpdateCamera, which reads the new WorldMatrix.Forward.
			UpdateMatrix();
			UpdateCamera(timeDelta);

			//turbine speed
			UpdateTurbine();
		}

        /// <summary>
        /// Position at the previous UpdateParticles call, used to spread particles along the path
        /// since then.
        /// </summary>
        private Vector3 oldShipPos;
        private float timeLeftOver;
        private float particlesPerSecond = 100f;

        /// <summary>
        /// Emits particles along the straight line from last frame's position, at 3 particles per
        /// unit of speed. Leftover time carries between frames so the emission rate does not depend
        /// on frame rate; it is kept under one interval, so no particle goes behind last frame's
        /// position. With zero speed the interval is infinite and nothing is emitted. Water
        /// spray is emitted on water, ground particles on the ground, and none in the air.
        /// </summary>
        public void UpdateParticles(GameTime gameTime, float deltaTime)
        {
            if (groundParticleSystem == null)
            {
                groundParticleSystem = ParticleSystemManager.GetParticleSystem("GroundParticles");
            }

            if (waterParticleSystem == null)
            {
                waterParticleSystem = ParticleSystemManager.GetParticleSystem("WaterParticles");
            }

            if (deltaTime > 0)
            {
                //calculations for approximating the ship's path by a sequence of straight lines.
                Vector3 currentShipVelocity = (shipPos - oldShipPos) / deltaTime;
                //particle generating rate depends on the ship's speed
                particlesPerSecond = shipSpeed * 3;
                timeBetweenParticles = 1.0f / particlesPerSecond;
                // Worked example: at speed 50 the rate is 150 per second and the interval ≈
                // 0.00667 s. With no leftover and deltaTime 1/60, two particles land at fractions
                // 0.4 and 0.8, and 0.00333 s carries over, so the next update's first particle
                // sits at fraction 0.2.
                timeLeftOver = Math.Min(timeLeftOver, timeBetweenParticles);

                //variables for calculating the trail of particles
                float currentTimeLeftOver = timeLeftOver + deltaTime;
                float particleNum = -timeLeftOver;
                while (currentTimeLeftOver > timeBetweenParticles)
                {
                    particleNum += timeBetweenParticles;
                    currentTimeLeftOver -= timeBetweenParticles;
                    float fraction = particleNum / deltaTime;
                    //calculation of the particle position
                    Vector3 shipPositionForParticle = Vector3.Lerp(oldShipPos, shipPos, fraction);

                    Vector3 afterburnerEnd = Vector3.Transform(transforms[turbines[0]].Translation, Model.InitMatrix * WorldMatrix);
                    Vector3 afterburnerEnd2 = Vector3.Transform(transforms[turbines[1]].Translation, Model.InitMatrix * WorldMatrix);
                    if (shipState == State.ON_WATER)
                    {
                        // Each particle gets the average velocity since the previous call rather
                        // than shipVelocity.
                        waterParticleSystem.AddParticle(shipPositionForParticle, currentShipVelocity);
                    }
                    else if (shipState == State.ON_GROUND)
                    {
                        groundParticleSystem.AddParticle(shipPositionForParticle, currentShipVelocity);
                    }

                }
                timeLeftOver = currentTimeLeftOver;
            }
            oldShipPos = shipPos;
        }

		private void UpdateTurbine()
		{
			for (int i = 0; i < turbines.Count; i++)
			{
				// Multiplies the bone's transform by a Z rotation of speed × 0.01 radians. This is
				// not scaled by time, so at 80 units per second the turbines turn 0.8 radians per
				// update, and the rotation accumulates in the transforms.
				this.transforms[turbines[i]] = Matrix.CreateRotationZ(shipSpeed * 0.010f) * this.transforms[turbines[i]];
			}
		}

		/// <summary>
		/// Replaces the pending force rather than adding to it. It takes effect on this craft's
		/// next Update.
		/// </summary>
		public void ApplyForce(Vector3 force)
		{
			this.shipForce = force;
		}

		public void UpdateMatrix() {
			// Roll is a rotation about the heading applied after the terrain frame. The
			// translation is then overwritten with shipPos.
			this.shipMatrix = trackMatrix * Matrix.CreateFromAxisAngle(shipDir, roll);

			this.shipMatrix.Translation = shipPos;
			WorldMatrix = shipMatrix;
		    
		}

		/// <summary>
		/// Returns a copy of v raised to at least one unit above the water surface.
		/// </summary>
		private Vector3 AboveWater(Vector3 v)
		{
			float y = track.World.Water.Height;
			if (v.Y < y + 1)
			{
				v.Y = y + 1;
			}
			return v;
		}

		private void UpdateCamera(float timeDelta)
		{
            // The target sits 3 units ahead of the craft, and the ideal eye point 15 behind and
            // 2.5 up. That gives a look vector of about 18 along the heading minus 2.5 up, with a
            // length of about 18.17.
            cameraTarget = shipPos + shipDir * CameraFrontAdjust;
            Vector3 shipHeight = shipUp * CameraHeight;
            Vector3 nextCameraPos =  shipPos - shipDir * CameraDistance + shipHeight;

			if (nextCameraDistance == 0)
			{
                cameraPos = nextCameraPos;
				cameraDistance = Vector3.Distance(this.cameraPos, cameraTarget);
				cameraLookVector = this.cameraTarget - this.cameraPos;

				nextCameraDistance = cameraDistance;
				nextCameraLookVector = cameraLookVector;
			}

			nextCameraDistance = Vector3.Distance(cameraTarget, nextCameraPos);
			nextCameraLookVector = cameraTarget - nextCameraPos;

			// Each update blends 5% of the new offset into the smoothed one, so after 14 updates
			// about half of a sudden change has come through (0.95^14 ≈ 0.49).
			cameraDistance = cameraDistance * .95f + nextCameraDistance * 0.05f;
			cameraLookVector = cameraLookVector * .95f + nextCameraLookVector * 0.05f;
           
            cameraPos = cameraTarget - cameraLookVector;
 
            // The chase camera follows separately, using the ship position and the rendered
            // forward vector, which includes tilt and roll.
            chaseCamera.TargetPosition = shipPos;

			Vector3 shipDirection = WorldMatrix.Forward;
			shipDirection.Normalize();
            
            chaseCamera.TargetDirection = shipDirection;
            
			chaseCamera.Update(timeDelta);
		}

		public ChaseCamera Camera
		{
			get { return chaseCamera; }
		}

		public Vector3 CameraPos
		{
			get { return this.cameraPos; }
		}
		public Vector3 CameraTarget
		{
			get { return this.cameraTarget; }
		}

		public Vector3 CameraUp
		{
			get { return this.cameraUp; }
		}
		/// <summary>
		/// Length of the velocity from the last Update, in units per second.
		/// </summary>
		public float Speed
		{
			get { return this.shipSpeed; }
		}
		/// <summary>
		/// Seconds of boost left, from 0 to 2.
		/// </summary>
		public float Boost
		{
			get { return this.shipBoost; }
		}

		public Vector3 Position
		{
			get { return this.shipPos; }
			set { this.shipPos = value; }
		}

		#region WorldObject Members

        public override void Collide(ref World.CollisionData collisionData)
        {
			// Sphere-sphere test of the query against this craft's radius. A hit marks the
			// collision and names this craft as the target before the base check runs.
			BoundingSphere collisionSphere = new BoundingSphere(collisionData.colData.position, collisionData.colData.radius);
			BoundingSphere shipSphere = new BoundingSphere(shipPos, shipRadius);
            if (collisionSphere.Intersects(shipSphere))
            {
                collisionData.colData.collision = true;
                collisionData.target = this;
            }
            base.Collide(ref collisionData);
		}
        #endregion
    }
}
