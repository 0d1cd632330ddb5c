using Microsoft.Xna.Framework;

namespace JetOut
{
    /// <summary>
    /// A free camera: a position and a view direction, turned about world up and tilted about its
    /// own side axis.
    /// </summary>
    public class Camera
    {
        private Vector3 position;
        private Vector3 direction;
        private Vector3 up = Vector3.Up;

        public Camera(Vector3 position, Vector3 target)
        {
            this.position = position;
            direction = target - position;
            direction.Normalize();
        }

        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Vector3 Direction
        {
            get { return direction; }
        }

        public Vector3 Up
        {
            get { return up; }
        }

        /// <summary>
        /// Turns about world up; a positive angle turns left.
        /// </summary>
        public void RotateX(float angle)
        {
            direction = Vector3.TransformNormal(direction, Matrix.CreateRotationY(angle));
            direction.Normalize();
        }

        /// <summary>
        /// Tilts about the camera's side axis; a negative angle looks up.
        /// </summary>
        public void RotateY(float angle)
        {
            Vector3 side = Vector3.Cross(direction, up);
            side.Normalize();
            direction = Vector3.TransformNormal(direction, Matrix.CreateFromAxisAngle(side, -angle));
            direction.Normalize();
        }

        public void Move(float distance)
        {
            position += direction * distance;
        }
    }
}
