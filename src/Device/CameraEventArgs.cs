using System;
using Intel.Healthcare.Device;

namespace Intel.Healthcare.Device
{
    /// <summary>
    /// This class provides information to Camera event handlers.
    /// </summary>
    public class CameraEventArgs : EventArgs
    {
        private Camera camera;

        /// <summary>
        /// Only the library creates these; the Camera property returns the same camera passed here.
        /// </summary>
        internal CameraEventArgs(Camera camera)
        {
            this.camera = camera;
        }

        public Camera Camera
        {
            get
            {
                return camera;
            }
        }
  }
}
