using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging; 
using System.IO;

namespace Intel.Healthcare
{
    /// <summary>
    /// A class to wrap the handle of a live frame from a camera.
    /// </summary>
    public class Frame
    {
        private class NativeMethods
        {
            /// <summary>
            /// Two overloads bind one entry point, so the size query can pass IntPtr.Zero and the
            /// fill call a managed array.
            /// </summary>
            [DllImport ("IntelHealthcareSDK.dll", EntryPoint = "CA_GetImage")]
            public static extern Device.HCStatus CA_GetImage (IntPtr cameraHandle,
                                                              IntPtr imageHandle,
                                                              IntPtr image,
                                                              ref uint size);

            [DllImport ("IntelHealthcareSDK.dll", EntryPoint = "CA_GetImage")]
            public static extern Device.HCStatus CA_GetImage (IntPtr cameraHandle,
                                                              IntPtr imageHandle,
                                                              [In, Out] byte[] image,
                                                              ref uint size);
        }

        internal IntPtr mImgHandle = IntPtr.Zero;
        internal Device.Camera mCamera;

        internal Size mImgSize = new Size (0, 0);
		internal PixelFormat mImgPixelFormat;

        internal Frame (Device.Camera camera, IntPtr imgHandle, Size imgSize, int imgPixeldepth)
        {
            mCamera = camera;
            mImgHandle = imgHandle;
            mImgSize = imgSize;
			// Bit depth is mapped down to the nearest listed format. For example, 32 becomes
			// Format24bppRgb, 12 becomes Format8bppIndexed, and anything below 4 becomes
			// Undefined. This value is only reported; Image decodes the returned bytes by itself.
			if (imgPixeldepth >= 24)		// we have at least 8-bits per color
				mImgPixelFormat = PixelFormat.Format24bppRgb; 
			else if (imgPixeldepth >= 16)		// 5-bits per color
				mImgPixelFormat = PixelFormat.Format16bppRgb555;
			else if (imgPixeldepth >= 8)
				mImgPixelFormat = PixelFormat.Format8bppIndexed;
			else if (imgPixeldepth >= 4)
				mImgPixelFormat = PixelFormat.Format4bppIndexed;
			else
				mImgPixelFormat = PixelFormat.Undefined;
        }

        /// <summary>
        /// Returns the hashcode for this object.
        /// </summary>
        public override int GetHashCode()
        {
            // The hash uses only the handle. Equal frames share a handle, so hash and Equals stay
            // consistent.
            return mImgHandle.GetHashCode();
        }

        /// <summary>
        /// Returns true if this object is equal to another object.
        /// </summary>
        /// <param name="obj">The object to compare for equality.</param>
        public override bool Equals(Object obj)
        {
            if (obj == null || this.GetType() != obj.GetType()) return false;

            Frame other = (Frame)obj;
            // A frame from a different camera object is unequal even when the handle, size and
            // format match.
            return (this.mCamera == other.mCamera
                && this.mImgHandle == other.mImgHandle 
                && this.mImgSize.Equals (other.mImgSize)
                && this.mImgPixelFormat == other.mImgPixelFormat);
        }

        /// <summary>
        /// Retrieves the current Frame as an image that can be used for display
        /// </summary>
        public Image Image
        {
            get
            {
                Device.HCStatus retVal;
                uint size = 0;
                // First get the size of the returned image
                retVal = NativeMethods.CA_GetImage (mCamera.deviceHandle.rawHandle, mImgHandle, IntPtr.Zero, ref size);
                // The first call, with a null buffer, only reports the required byte count.
                // HC_TargetTooSmall is expected there, and every other status goes to
                // HandleReturnStatus.
                if (retVal != Device.HCStatus.HC_TargetTooSmall)
                    mCamera.HandleReturnStatus (retVal);

                // once we have the size of the image, we can 
                // allocate the buffer and call the function again.
                byte[] pArr = new byte[size];
                retVal = NativeMethods.CA_GetImage (mCamera.deviceHandle.rawHandle, mImgHandle, pArr, ref size);
                // Here every status except success throws.
                mCamera.HandleReturnStatus (retVal);

                // The bytes must be an encoded image that GDI+ can parse, or the Bitmap
                // constructor throws ArgumentException. GDI+ keeps reading from the stream, which
                // must stay alive as long as the image does.
                return new Bitmap (new MemoryStream (pArr));
            }
        }

        /// <summary>
        /// The current size (in pixels) of the image
        /// </summary>
        public Size ImageSize
        {
            get { return mImgSize; }
        }

		/// <summary>
		/// The Drawing.Imaging.PixelFormat of the image
		/// </summary>
		public PixelFormat PixelFormat
		{
			get { return mImgPixelFormat; }
		}
    }
}
