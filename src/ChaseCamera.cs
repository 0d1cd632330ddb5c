using Microsoft.Xna.Framework;

namespace JetOut
{
    /// <summary>
    /// Follows a target from behind. The offsets are in the target's frame, where -Z is ahead and
    /// +Y is up: the camera sits at the camera offset and looks at the look-at offset.
    /// </summary>
    public class ChaseCamera
    {
        /// <summary>
        /// How fast the camera closes on its place, per second.
        /// </summary>
        private const float Stiffness = 10.0f;

        private Vector3 targetPosition;
        private Vector3 targetDirection;
        private Vector3 lookAtOffset;
        private Vector3 cameraOffset;
        private Vector3 position;
        private Vector3 lookAt;

        public ChaseCamera(Vector3 targetPosition, Vector3 targetDirection, Vector3 lookAtOffset, Vector3 cameraOffset)
        {
            this.targetPosition = targetPosition;
            this.targetDirection = targetDirection;
            this.lookAtOffset = lookAtOffset;
            this.cameraOffset = cameraOffset;
        }

        public Vector3 TargetPosition
        {
            get { return targetPosition; }
            set { targetPosition = value; }
        }

        public Vector3 TargetDirection
        {
            get { return targetDirection; }
            set { targetDirection = value; }
        }

        public Vector3 Position
        {
            get { return position; }
        }

        public Vector3 LookAt
        {
            get { return lookAt; }
        }

        /// <summary>
        /// Turns an offset in the target's frame into a world position.
        /// </summary>
        private Vector3 ToWorld(Vector3 offset)
        {
            Vector3 left = Vector3.Zero;
            Vector3 up = Vector3.Zero;
            VectorHelper.CalcBaseVectors(targetDirection, ref left, ref up);
            return targetPosition - left * offset.X + up * offset.Y - targetDirection * offset.Z;
        }

        public void Update(float timeDelta)
        {
            float amount = MathHelper.Clamp(Stiffness * timeDelta, 0.0f, 1.0f);
            position = Vector3.Lerp(position, ToWorld(cameraOffset), amount);
            lookAt = ToWorld(lookAtOffset);
        }

        /// <summary>
        /// Puts the camera in its place at once.
        /// </summary>
        public void Reset()
        {
            position = ToWorld(cameraOffset);
            lookAt = ToWorld(lookAtOffset);
        }
    }
}
