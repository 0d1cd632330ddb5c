/*
 * Runs an in-game track editor. A shared EditorState holds the camera, the loaded track, the
 * selected object and the world point under the mouse, and one of six mode objects handles input
 * on it at a time. Each frame, Update first checks the global keys that switch mode or open the
 * save-name box; EditorState.Update then casts a ray from the mouse onto terrain or water to
 * refresh HitPos and forwards to the current mode. Render rebuilds the projection and view
 * matrices that picking reads, draws a water reflection and the world, then cursor and checkpoint
 * lines, then the mode's text. Modes change only through SetMode, which ends the old mode before
 * beginning the new one.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Runtime.CompilerServices;
#endregion

namespace JetOut
{
public class TrackEditor : GameScreen
{
    private const int MaxModes = 6;
    private int modeIndex = 0;
    private bool isSaving = false;
    EditorState state = new EditorState();
    bool drawCheckpoints = true;
    private string trackName = "empty";

    public enum EditorModes { SelectObjectMode, AddObjectMode, EditObjectMode, SetPlayerStartPointMode, SetCheckpointMode, SetNumLapsMode}

    public TrackEditor(string name)
    {
        // Added in the same order as EditorModes, because SetMode indexes Modes by the enum's
        // integer value; e.g. SetCheckpointMode is 4 and must be the fifth entry.
        state.Modes.Add(new SelectObjectMode(state));
        state.Modes.Add(new AddObjectMode(state));
        state.Modes.Add(new EditObjectMode(state));
        state.Modes.Add(new SetPlayerStartPointMode(state));
        state.Modes.Add(new SetCheckpointMode(state));
        state.Modes.Add(new SetNumLapsMode(state));
        // Starts in SelectObjectMode without calling Begin; Load must follow so that state.track
        // exists before the first GetRayPos.
        state.Mode = state.Modes[modeIndex];
        Load(name);
    }

    public abstract class EditorMode
    {

        /// <summary>
        /// Assigned by TrackEditor.LoadGraphicsContent; the drawing helpers below read it, so it
        /// must be set before any mode renders.
        /// </summary>
        private ScreenManager screenManager;

        public ScreenManager ScreenManager
        {
            get { return screenManager; }
            set { screenManager = value; }
        }

        public abstract void Begin();
        public abstract void End();
        public abstract void Update(GameTime gameTime);
        public abstract void Render();

        /// <summary>
        /// Appends the three components, comma-separated, to the label; e.g. "pos:" with (1,2,3)
        /// draws "pos:1,2,3" in red.
        /// </summary>
        public void DrawVector3Text(float x, float y, string str, Vector3 v)
        {
            this.ScreenManager.DrawText(x, y, str + v.X + "," + v.Y + "," + v.Z, Color.Red, this.ScreenManager.ArialFont);
        }

        public void DrawText(float x, float y, string text)
        {
            this.ScreenManager.DrawText(x, y, text, Color.Red, this.ScreenManager.ArialFont);
        }

        /// <summary>
        /// Modes multiply this by a row number to stack text at fixed rows, e.g. 2 * FontHeight for
        /// the second line.
        /// </summary>
        public float FontHeight
        {
            get { return this.ScreenManager.ArialFont.LineSpacing; }
        }
    }

    /// <summary>
    /// One instance is shared by reference by the screen and all modes, so the selection, HitPos
    /// and track carry over when the mode changes.
    /// </summary>
    public class EditorState
    {
        public Camera Camera = new Camera(new Vector3(0, 100, 0), new Vector3(0, 0, 20));
        public List<EditorMode> Modes = new List<EditorMode>();

        /// <summary>
        /// Null when nothing is chosen; EditObjectMode is entered only after a non-null selection,
        /// and AddObjectMode sets it in Begin.
        /// </summary>
        public TrackObject SelectedObject = null;
        /// <summary>
        /// Toggled with F; when true, GetRayPos also tests the water plane so the cursor stops on
        /// water that is nearer than the terrain.
        /// </summary>
        public bool FixOverWater = false;
        /// <summary>
        /// World point from the last ray that hit something; it keeps its old value on a miss.
        /// </summary>
        public Vector3 HitPos;
        public EditorMode Mode;
        /// <summary>
        /// Written by TrackEditor.Render and read by CreatePickRay, so picking during Update uses
        /// the matrices of the previous Render.
        /// </summary>
        public Matrix projMatrix, viewMatrix;
        public Track track;

        public EditorState()
        {
        }

        /// <summary>
        /// HitPos is refreshed before the mode runs, so modes that place or move things use the
        /// point under the current mouse position.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            int mouseX = MouseHelper.GetMouseX();
            int mouseY = MouseHelper.GetMouseY();
            GetRayPos(mouseX, mouseY);

            Mode.Update(gameTime);

            if (KeyboardHelper.KeyHit(Keys.F))
            {
                FixOverWater = !FixOverWater;
            }
        }

        public void SetNextModelToObject()
        {
            SelectedObject.SetNextModel();
        }

        public void SetNextMaterialToObject()
        {
            SelectedObject.SetNextMaterial();
        }

        /// <summary>
        /// Begin of the new mode runs after Mode is reassigned; e.g. entering AddObjectMode creates
        /// an object at the current HitPos and selects it.
        /// </summary>
        public void SetMode(EditorModes mode)
        {
            Mode.End();
            Mode = Modes[(int)mode];
            Mode.Begin();
        }

        /// <summary>
        /// Picks the nearest object hit by the ray. On a miss, SelectedObject is cleared.
        /// </summary>
        public void SelectObjectAtCursor(int mouseX, int mouseY)
        {
            Ray ray = CreatePickRay(mouseX, mouseY);
            // Starting at float.MaxValue makes the first hit always win; later hits replace it
            // only when strictly nearer, so on equal distances the earlier object in the list is
            // kept.
            float len = float.MaxValue;
            TrackObject to = null;

            foreach (TrackObject t in track.TrackObjects)
            {
                float? f = t.Intersect(ray);

                if (f.HasValue && f.Value < len)
                {
                    len = f.Value;
                    to = t;
                }
            }

            SelectedObject = to;

        }

        /// <summary>
        /// Unprojects the mouse point at depth 0 (near plane) and depth 1 (far plane) with an
        /// identity world matrix, then builds a unit-length ray from the near point toward the far
        /// point.
        /// </summary>
        public Ray CreatePickRay(int mouseX, int mouseY)
        {
            Vector3 nearPoint = new Vector3(mouseX, mouseY, 0);
            Vector3 farPoint = new Vector3(mouseX, mouseY, 1);

            Matrix world = Matrix.Identity;

            Vector3 nearPos, farPos, rayDir;
            Viewport vp = BaseGame.Device.Viewport;
            nearPos = vp.Unproject(nearPoint, projMatrix, viewMatrix, world);
            farPos = vp.Unproject(farPoint, projMatrix, viewMatrix, world);
            rayDir = farPos - nearPos;
            rayDir.Normalize();

            return new Ray(nearPos, rayDir);
        }

        /// <summary>
        /// Builds a horizontal plane at the water height from three points at that height;
        /// Ray.Intersects returns the distance along the ray, or null when there is no hit.
        /// </summary>
        private float? TraceToWater(Ray ray)
        {
            float waterHeight = track.World.Water.Height;

            Vector3 point1 = new Vector3(0.0f, waterHeight, 0.0f);
            Vector3 point2 = new Vector3(1.0f, waterHeight, 0.0f);
            Vector3 point3 = new Vector3(1.0f, waterHeight, 1.0f);
            Plane plane = new Plane(point1, point2, point3);

            return ray.Intersects(plane);
        }

        /// <summary>
        /// Chooses the surface: checkpoint mode uses only the water plane, other modes use the
        /// terrain, and with FixOverWater or in start-point mode the nearer of terrain and water
        /// wins; e.g. terrain at distance 80 and water at 50 gives 50, so the cursor lands on the
        /// water. If only one surface is hit, that one is used.
        /// </summary>
        public void GetRayPos(int mouseX, int mouseY)
        {
            Ray ray = CreatePickRay(mouseX, mouseY);
            
            float? dist = null;

            if (Mode.GetType() == typeof(SetCheckpointMode))
            {
                dist = TraceToWater(ray);
            }
            else
            {
                dist = track.World.Terrain.Intersects(ray);

                if (FixOverWater || Mode.GetType() == typeof(SetPlayerStartPointMode))
                {
                    float? distToWater = TraceToWater(ray);

                    if (!dist.HasValue)
                    {
                        dist = distToWater;
                    }
                    else if (distToWater.HasValue)
                    {
                        if (distToWater.Value < dist.Value)
                            dist = distToWater;
                    }
                }
            }

            // On a miss HitPos is left unchanged, so the cursor stays at the last valid point.
            if (dist.HasValue)
            {
                HitPos = ray.Position + (ray.Direction * dist.Value);
            }
        }
    }

    /// <summary>
    /// Gives every mode keyboard camera control and empty Begin, End and Render; each derived mode
    /// calls base.Update first, so the camera moves in every mode.
    /// </summary>
    private class BaseEditorMode : EditorMode
    {
        /// <summary>
        /// Equals 4.8 world units per frame while G or B is held; unlike rotation it is not scaled
        /// by elapsed time.
        /// </summary>
        private const float camMoveSpeed = 60.0f * 1.6f * 0.05f;
        /// <summary>
        /// Radians per second: pi/5, so holding an arrow key for one second turns the camera 36
        /// degrees.
        /// </summary>
        private const float camRotSpeed = MathHelper.Pi / 5;

        private EditorState state;

        protected EditorState State
        {
            get { return state; }
        }

        public override void Begin()
        {
        }

        public override void End()
        {
        }

        public BaseEditorMode(EditorState state)
        {
            this.state = state;
        }

        public void HandleCameraKeyboard(GameTime gameTime)
        {
            KeyboardState keyboard = KeyboardHelper.State;

            // Left wins over Right and Up over Down when both are held, because each pair is an
            // else-if chain.
            if (keyboard.IsKeyDown(Keys.Left))
            {
                State.Camera.RotateX(camRotSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds);
            }
            else if (keyboard.IsKeyDown(Keys.Right))
            {
                State.Camera.RotateX(-camRotSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds);
            }

            if (keyboard.IsKeyDown(Keys.Up))
            {
                State.Camera.RotateY(-camRotSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds);
            }
            else if (keyboard.IsKeyDown(Keys.Down))
            {
                State.Camera.RotateY(camRotSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds);
            }

            if (keyboard.IsKeyDown(Keys.G))
            {
                State.Camera.Move(camMoveSpeed);
            }
            else if (keyboard.IsKeyDown(Keys.B))
            {
                State.Camera.Move(-camMoveSpeed);
            }
        }

        public override void Update(GameTime gameTime)
        {
            HandleCameraKeyboard(gameTime);
        }

        public override void Render()
        {
        }
    }

    /// <summary>
    /// Creates an object as soon as the mode is entered, then makes it follow the cursor until a
    /// left click hands over to selection mode.
    /// </summary>
    private class AddObjectMode : BaseEditorMode
    {
        private int modelIndex = 0;
        private int materialIndex = 2;

        public AddObjectMode(EditorState state): base(state)
        {
        }

        public override void Begin()
        {
            // Names the object "obj" plus the current object count, e.g. "obj7" when seven objects
            // exist.
            TrackObject o = State.track.AddTrackObject("obj" + State.track.TrackObjects.Count, State.HitPos, modelIndex, materialIndex);
            State.SelectedObject = o;
        }

        public override void End()
        {
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (KeyboardHelper.KeyHit(Keys.N))
            {
                // Cycles through 0 to NumModels-1; e.g. with 5 models, index 4 wraps to 0. The
                // index persists across visits, so the next added object starts with the last
                // chosen model.
                modelIndex = (modelIndex + 1) % ModelManager.NumModels;
                State.SelectedObject.ModelIndex = modelIndex;
            }

            if (MouseHelper.LeftMousePressed())
            {
                State.SetMode(EditorModes.SelectObjectMode);
            }

            // Only the translation is replaced, so rotation and scale in the world matrix are
            // kept; this also runs on the frame the click switched mode, leaving the object at
            // that frame's HitPos.
            Matrix trans = (State.SelectedObject.WorldMatrix);
            trans.Translation = State.HitPos;
            State.SelectedObject.WorldMatrix = trans;
        }

        public override void Render()
        {
            MyModel m = ModelManager.GetModel(modelIndex);

            DrawText(10, 1 * FontHeight, "add object: ");
            DrawText(10, 2 * FontHeight, "model: " + m.Name);
            DrawVector3Text(10, 4 * FontHeight, "pos:", State.HitPos);
        }
    }

    /// <summary>
    /// Waits for a left click, picks the nearest object under the cursor and moves to
    /// EditObjectMode only when something was hit.
    /// </summary>
    private class SelectObjectMode : BaseEditorMode
    {
        public SelectObjectMode(EditorState state) : base(state) { } 
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (MouseHelper.LeftMousePressed())
            {
                int mouseX = MouseHelper.GetMouseX();
                int mouseY = MouseHelper.GetMouseY();

                State.SelectObjectAtCursor(mouseX, mouseY);

                if (State.SelectedObject != null)
                { 
                    State.SetMode(EditorModes.EditObjectMode);
                }
            }
        }

        public override void Render()
        {
            base.Render();
            DrawText(10, 1 * FontHeight, "left mouse to select object");
        }
    }

    /// <summary>
    /// Edits the selected object relative to startMatrix: rotate and scale are rebuilt each frame
    /// from horizontal mouse travel since RecordMouse, while move puts the object at HitPos plus a
    /// vertical offset. Left click keeps the result, right click restores startMatrix, and Delete
    /// removes the object; all three return to selection.
    /// </summary>
    private class EditObjectMode : BaseEditorMode
    {
        private enum EditMode { MoveMode, RotateMode, ScaleMode }
        private enum AxisMode { AxisNone, AxisX, AxisY, AxisZ}

        private EditMode editMode;
        private AxisMode axisMode;
        /// <summary>
        /// Vertical nudge added to HitPos in move mode, changed in steps of 0.1 by O and L and
        /// reset by RecordMouse.
        /// </summary>
        private Vector3 offset = Vector3.Zero;
        /// <summary>
        /// Rotate and scale start from this every frame instead of accumulating, and right click
        /// restores it.
        /// </summary>
        private Matrix startMatrix;
        private int oldMouseX, oldMouseY;

        public EditObjectMode(EditorState state) : base(state) { }
        public override void Begin()
        {
            editMode = EditMode.MoveMode;
            axisMode = AxisMode.AxisNone;
            RecordMouse();
        }

        public override void End()
        {
        }

        /// <summary>
        /// Called on Begin and when entering scale or rotate, so mouse travel and the base matrix
        /// are measured from that moment; pressing T for move does not reset them.
        /// </summary>
        private void RecordMouse()
        {
            oldMouseX = MouseHelper.GetMouseX();
            oldMouseY = MouseHelper.GetMouseY();
            startMatrix = State.SelectedObject.WorldMatrix;
            offset = Vector3.Zero;
        }

        /// <summary>
        /// AxisNone falls through to Z, so rotating with no axis chosen turns the object about Z.
        /// </summary>
        private Vector3 GetAxis()
        {
            Vector3 axis;

            if (axisMode == AxisMode.AxisX)
            {
                axis = new Vector3(1, 0, 0);
            }
            else if (axisMode == AxisMode.AxisY)
            {
                axis = new Vector3(0, 1, 0);
            }
            else
            {
                axis = new Vector3(0, 0, 1);
            }

            return axis;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (KeyboardHelper.KeyHit(Keys.Delete))
            {
                State.track.RemoveTrackObject(State.SelectedObject);
                State.SelectedObject = null;
                State.SetMode(EditorModes.SelectObjectMode);

                return;
            }

            // At most one branch of this chain runs per frame, the first in this order whose key
            // was hit.
            if (KeyboardHelper.KeyHit(Keys.T))
            {
                editMode = EditMode.MoveMode;
            }
            else if (KeyboardHelper.KeyHit(Keys.S))
            {
                RecordMouse();
                editMode = EditMode.ScaleMode;
            }
            else if (KeyboardHelper.KeyHit(Keys.R))
            {
                RecordMouse();
                editMode = EditMode.RotateMode;
            }
            else if (KeyboardHelper.KeyHit(Keys.N))
            {
                State.SetNextModelToObject();
            }
            else if (KeyboardHelper.KeyHit(Keys.M))
            {
                State.SetNextMaterialToObject();
            }
            else if (KeyboardHelper.KeyHit(Keys.X))
            {
                axisMode = AxisMode.AxisX;
            }
            else if (KeyboardHelper.KeyHit(Keys.Z))
            {
                axisMode = AxisMode.AxisZ;
            }
            else if (KeyboardHelper.KeyHit(Keys.Y))
            {
                axisMode = AxisMode.AxisY;
            }
            else if (KeyboardHelper.KeyHit(Keys.A))
            {
                axisMode = AxisMode.AxisNone;
            }
            else if (KeyboardHelper.KeyHit(Keys.N))
            {
                State.SelectedObject.SetNextModel();
            }
            else if (KeyboardHelper.KeyHit(Keys.M))
            {
                State.SelectedObject.SetNextMaterial();
            }
            else if (KeyboardHelper.KeyHit(Keys.G))
            {
                State.SelectedObject.Collisions = !State.SelectedObject.Collisions;
            }
            else if (KeyboardHelper.KeyHit(Keys.O))
            {
                // Vector3.Up is +Y, so O raises and L lowers the object by 0.1 per press while
                // moving.
                offset += (Vector3.Up * 0.1f);
            }
            else if (KeyboardHelper.KeyHit(Keys.L))
            {
                offset -= (Vector3.Up * 0.1f);
            }

            if (MouseHelper.LeftMousePressed())
            {
                State.SelectedObject = null;
                State.SetMode(EditorModes.SelectObjectMode);

                return;
            }

            // Cancels: puts back the matrix captured at the last RecordMouse before clearing the
            // selection.
            if (MouseHelper.RightMousePressed())
            {
                State.SelectedObject.WorldMatrix = startMatrix;
                State.SelectedObject = null;
                State.SetMode(EditorModes.SelectObjectMode);

                return;
            }

            int mouseX = MouseHelper.GetMouseX();
            int mouseY = MouseHelper.GetMouseY();

            // Only horizontal mouse travel since RecordMouse drives rotate and scale.
            int xChange = mouseX - oldMouseX;
            
            Matrix mat = startMatrix;

            if (editMode == EditMode.MoveMode)
            {
                // Move starts from the current matrix, not startMatrix, and replaces only its
                // translation, so earlier rotation and scale stay.
                mat = State.SelectedObject.WorldMatrix;
                mat.Translation = State.HitPos + offset;
            }
            else if (editMode == EditMode.RotateMode)
            {
                Vector3 axis = GetAxis();

                // 0.01 radians per pixel; e.g. 100 pixels to the right gives 1 radian (about 57
                // degrees), and moving left gives negative angles.
                float angle = xChange * 0.01f;
                // With the rotation on the left, it is applied before startMatrix, so the object
                // turns about its own origin in local space.
                mat = Matrix.CreateFromAxisAngle(axis, angle) * mat;
            }
            else if (editMode == EditMode.ScaleMode)
            {
                // Factor 1 at no travel; e.g. 50 pixels right gives 1.5, 50 left gives 0.5, and
                // 100 left gives 0.
                float scale = xChange * 0.01f + 1;
                
                if (axisMode == AxisMode.AxisNone)
                {
                    mat = Matrix.CreateScale(scale) * mat; 
                }
                else if (axisMode == AxisMode.AxisX)
                {
                    mat = Matrix.CreateScale(scale, 1, 1) * mat; 
                }
                else if (axisMode == AxisMode.AxisY)
                {
                    mat = Matrix.CreateScale(1, scale, 1) * mat;
                }
                else
                {
                    mat = Matrix.CreateScale(1, 1, scale) * mat;
                }
            }

            State.SelectedObject.WorldMatrix = mat;
        }

        public override void Render()
        {
            int modelIndex = State.SelectedObject.ModelIndex;
            int materialIndex = State.SelectedObject.MaterialIndex;
            MyModel m = ModelManager.GetModel(modelIndex);

            DrawText(10, 1 * FontHeight, "edit object: ");
            DrawText(10, 2 * FontHeight, "model: " + m.Name);
            DrawText(10, 4 * FontHeight, "pos: " + State.HitPos.X + "," + State.HitPos.Y + "," + State.HitPos.Z);
            DrawText(10, 5 * FontHeight, "edit mode: " + editMode.ToString());
            DrawText(10, 6 * FontHeight, "axis mode: " + axisMode.ToString());
            DrawText(10, 7 * FontHeight, "collisions: " + State.SelectedObject.Collisions);
        }
    }

    /// <summary>
    /// Places a checkpoint in two clicks: the first creates it at HitPos, its end point then
    /// follows the cursor each frame, and the second click fixes it. Right click drops an
    /// unfinished one and returns to selection.
    /// </summary>
    private class SetCheckpointMode : BaseEditorMode
    {
        /// <summary>
        /// True between the first and second click; checkpoint is non-null exactly while this is
        /// true.
        /// </summary>
        bool isSetting = false;
        Checkpoint checkpoint = null;

        public SetCheckpointMode(EditorState state): base(state) { }

        public override void Begin()
        {
            base.Begin();
            isSetting = false;
            checkpoint = null;
        }

        /// <summary>
        /// Leaving the mode drops a checkpoint that is half placed.
        /// </summary>
        public override void End()
        {
            if (isSetting)
            {
                State.track.RemoveCheckpoint(checkpoint);
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (MouseHelper.LeftMousePressed())
            {
                if (!isSetting)
                {
                    isSetting = true;
                    // HitPos here lies on the water plane, since GetRayPos uses only water in this
                    // mode.
                    checkpoint = State.track.AddCheckpoint(State.HitPos);
                }
                else
                {
                    isSetting = false;
                    checkpoint.EndPoint = State.HitPos;
                    checkpoint = null;
                }

            }
            if (MouseHelper.RightMousePressed())
            {
                if (isSetting)
                {
                    State.track.RemoveCheckpoint(checkpoint);
                    isSetting = false;
                    checkpoint = null;
                }

                State.SetMode(EditorModes.SelectObjectMode);
            }

            // Runs after the click handling, so on the frame of the first click the end point
            // starts equal to the start point.
            if (isSetting)
            {
                checkpoint.EndPoint = State.HitPos;
            }
        }

        public override void Render()
        {
            DrawText(10, 1 * FontHeight, "add checkpoint");
            if (isSetting)
            {
                Checkpoint c = checkpoint;
                DrawVector3Text(10, 2 * FontHeight, "start point: ", c.StartPoint);
                DrawVector3Text(10, 3 * FontHeight, "end point: ", c.EndPoint);
            }
            else
            {
                DrawVector3Text(10, 2 * FontHeight, "start point: ", State.HitPos);
            }
        }
    }

    private class SetPlayerStartPointMode : BaseEditorMode
    {
        int playerIndex = 0;

        public SetPlayerStartPointMode(EditorState state) : base(state) { }
        public override void Begin()
        {
        }

        public override void End()
        {
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (KeyboardHelper.KeyHit(Keys.PageUp))
            {
                // Toggles between players 0 and 1, matching the two players set up in Load.
                playerIndex = (playerIndex + 1) % 2;
            }
            if (MouseHelper.LeftMousePressed())
            {
                // Places the start point 5 units above the hit point, which in this mode is the
                // nearer of terrain and water.
                State.track.PlayerStartpoints[playerIndex].Position = State.HitPos + new Vector3(0, 5, 0);
            }
        }

        public override void Render()
        {
            DrawText(10, 3 * FontHeight, "use left mouse to set player" + playerIndex + " start point");
            DrawText(10, 4 * FontHeight, "pg up/dn to select other player");
        }
    }

    private class SetNumLapsMode : BaseEditorMode
    {
        public SetNumLapsMode(EditorState state) : base(state) { }

        public override void Begin()
        {
        }

        public override void End()
        {
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (KeyboardHelper.KeyHit(Keys.PageUp))
            {
                State.track.NumLaps++;
            }
            else if (KeyboardHelper.KeyHit(Keys.PageDown))
            {
                State.track.NumLaps--;
                // Clamped at zero, e.g. Page Down at 0 laps leaves 0; no upper bound is applied.
                if (State.track.NumLaps < 0)
                {
                    State.track.NumLaps = 0;
                }
            }
        }

        public override void Render()
        {
            DrawText(10, 1 * FontHeight, "page up to increase number of laps");
            DrawText(10, 2 * FontHeight, "page dn to decrease");
            DrawText(10, 3 * FontHeight, "number of laps: " + State.track.NumLaps);
        }
    }
    #region Simple

    /// <summary>
    /// Proposes a default name from the number of known tracks, e.g. "Track3" when three exist; the
    /// user can then edit it in the name box.
    /// </summary>
    private void GetTrackName()
    {
        int count = GameSettings.Instance.Tracks.Count;
        this.trackName = "Track" + count;
    }

    /// <summary>
    /// Writes the track under trackName, then loads the track list, appends that name and saves the
    /// list again.
    /// </summary>
    private void Save()
    {
        state.track.Save(trackName);

        // add to track list
        TrackList trackList = new TrackList();
        trackList.Load();
        trackList.Tracks.Add(new TrackList.Track(this.trackName));
        trackList.Save();
    }

    /// <summary>
    /// Replaces the edited track and sets up two players, matching the two indices
    /// SetPlayerStartPointMode cycles through.
    /// </summary>
    public void Load(string name)
    {
        state.track = new Track(name);
        this.state.track.SetupPlayers(2);
    }

    /// <summary>
    /// While the name box is open, all keys go to the text box: none switch modes, and the state
    /// and its mode wait.
    /// </summary>
    public override void Update(GameTime gameTime)
    {
        if (isSaving)
        {
            KeyboardState keyboard = KeyboardHelper.State;
            // Enter saves and Escape cancels, and either one closes the box; on other frames
            // keyboard input edits the name.
            if (keyboard.IsKeyDown(Keys.Enter))
            {
                Save();
                isSaving = false;
            }
            else if (KeyboardHelper.State.IsKeyDown(Keys.Escape))
            {
                isSaving = false;
            }
            else
            {
                UpdateFileNameTextBox();
            }
        }
        else
        {
            KeyboardHelper.KeyHit(Keys.Escape);

            if (KeyboardHelper.KeyHit(Keys.Space))
            {
                state.SetMode(EditorModes.AddObjectMode);
            }
            else if (KeyboardHelper.KeyHit(Keys.D1))
            {
                state.SetMode(EditorModes.SelectObjectMode);
            }
            else if (KeyboardHelper.KeyHit(Keys.D2))
            {
                state.SetMode(EditorModes.SetCheckpointMode);
            }
            else if (KeyboardHelper.KeyHit(Keys.D3))
            {
                state.SetMode(EditorModes.SetPlayerStartPointMode);
            }
            else if (KeyboardHelper.KeyHit(Keys.D4))
            {
                state.SetMode(EditorModes.SetNumLapsMode);
            }
            else if (KeyboardHelper.KeyHit(Keys.F1))
            {
                // Opens the name box; from the next frame Update sends keys to the name and stops
                // updating the state.
                GetTrackName();
                isSaving = true;
            }
            else if (KeyboardHelper.KeyHit(Keys.Escape))
            {
                // Leaves the editor through the loading screen, with LoadMenuScreen as the handler
                // that adds the background and main menu screens.
                LoadingScreen.Load(this.ScreenManager, new EventHandler<EventArgs>(LoadMenuScreen), null);
            }

            // Runs after any mode switch above, so a newly chosen mode gets its first Update in
            // the same frame.
            state.Update(gameTime);
        }
    }
    public void LoadMenuScreen(object sender, EventArgs args)
    {
        this.ScreenManager.AddScreen(new BackgroundScreen());
        this.ScreenManager.AddScreen(new MainMenuScreen());
    }

    public override void Render(GameTime gameTime)
    {
        BaseGame.Device.RenderState.DepthBufferEnable = true;
        Viewport vp = BaseGame.Device.Viewport;
        float aspectRatio = (float)vp.Width / vp.Height;
        float fieldOfView = MathHelper.PiOver4;
        Camera cam = state.Camera;
        // Stored on the state because CreatePickRay reads them; the view looks along cam.Direction
        // from cam.Position.
        state.projMatrix = Matrix.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, 1.0f, GameSettings.Instance.ViewDistance);
        state.viewMatrix = Matrix.CreateLookAt(cam.Position, cam.Position + (cam.Direction * 2), cam.Up);

        // draw to background texture
        BaseGame.Device.SetRenderTarget(0, BaseGame.RenderTargets[0]);
        BaseGame.Device.Clear(ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);

        World world = state.track.World;

        Matrix waterMatrix = world.RenderWaterReflection(state.viewMatrix, state.projMatrix, fieldOfView, aspectRatio);
        BaseGame.Device.ResolveRenderTarget(0);
        Texture2D waterTexture = BaseGame.RenderTargets[0].GetTexture();

        // A null target returns drawing to the back buffer for the visible pass.
        BaseGame.Device.SetRenderTarget(0, null);
        BaseGame.Device.Clear(ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);

        world.Render(state.viewMatrix, state.projMatrix, fieldOfView, aspectRatio, waterMatrix, waterTexture);

        // Cursor line and checkpoints share the world's view and projection between Begin and End.
        BaseGame.LineRenderer.Begin(state.viewMatrix, state.projMatrix);

        this.DrawCursor();

        if (this.drawCheckpoints)
        {
            foreach (Checkpoint ck in state.track.Checkpoints)
            {
                ck.Render(BaseGame.LineRenderer);
            }
        }

        BaseGame.LineRenderer.End();

        // draw editing text
        this.ScreenManager.SpriteBatch.Begin();
        // Mode text and the save box are drawn in one sprite batch after the 3D pass, so they sit
        // on top.
        state.Mode.Render();
        if (isSaving)
        {
            DrawFileNameTextBox();
        }
        this.ScreenManager.SpriteBatch.End();
    }

    private void UpdateFileNameTextBox()
    {
        KeyboardHelper.ReadString(ref trackName);
    }

    private void DrawFileNameTextBox()
    {
        float h = this.ScreenManager.ArialFont.LineSpacing;

        base.ScreenManager.DrawText(10, 2 * h, "Give track name: " + this.trackName, Color.Red, this.ScreenManager.ArialFont);
        base.ScreenManager.DrawText(10, 3 * h, "Press Enter to Save", Color.Red, this.ScreenManager.ArialFont);
        base.ScreenManager.DrawText(10, 4 * h, "Press Esc to cancel", Color.Red, this.ScreenManager.ArialFont);
    }

    /// <summary>
    /// Fills the first two line vertices, from 10 units below the camera to HitPos, and renders
    /// them, showing where picking currently lands.
    /// </summary>
    private void DrawCursor()
    {
        Camera c = state.Camera;
        BaseGame.LineRenderer.Vertices[0].Position = c.Position + new Vector3(0, -10, 0);
        BaseGame.LineRenderer.Vertices[0].Color = Color.White;

        BaseGame.LineRenderer.Vertices[1].Position = state.HitPos;
        BaseGame.LineRenderer.Vertices[1].Color = Color.White;

        BaseGame.LineRenderer.Render(1);
    }

    /// <summary>
    /// Also hands each mode this screen's ScreenManager; mode drawing helpers depend on it, so this
    /// must run before the first Render.
    /// </summary>
    public override void LoadGraphicsContent(bool loadAllContent)
    {
        if (state.track != null)
        {
            state.track.LoadGraphicsContent(loadAllContent);
        }

        foreach (EditorMode mode in state.Modes)
        {
            mode.ScreenManager = this.ScreenManager;
        }
    }

    public override void UnloadGraphicsContent(bool unloadAllContent)
    {
        if (state.track != null)
        {
            state.track.UnloadGraphicsContent(unloadAllContent);
        }
    }
    #endregion
}
}
