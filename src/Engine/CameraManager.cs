/*
 * Static registry mapping names to cameras, beside an active camera that is set on its own and not
 * tracked by the dictionary.
 */
using System.Collections.Generic;


namespace JetOut.Engine
{
    public class CameraManager
    {
        public static Camera activeCamera = null;
        public static Dictionary<string, Camera> camerasByName = new Dictionary<string, Camera>();

        public static Camera ActiveCamera
        {
            get
            {
                return activeCamera;
            }

            set
            {
                activeCamera = value;
            }
        }

        public static void AddCamera(Camera camera, string name)
        {
            // Dictionary.Add throws on a duplicate or null name.
            camerasByName.Add(name, camera);
        }

        public static Camera GetCameraByName(string name)
        {
            Camera camera = null;
            if (camerasByName.TryGetValue(name, out camera))
            {
                return camera;
            }

            return null;
        }
    }
}
