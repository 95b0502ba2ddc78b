/*
 * Wraps a camera reached through native entry points of IntelHealthcareSDK.dll in a managed Device
 * subclass. The setters only record requested illumination, video and image settings under pending
 * flags, and nothing reaches the hardware until ReserveDevice runs. ReserveDevice reserves a
 * handle if none is held, then sends each pending setting and clears its flag once the native call
 * succeeds. Every public operation calls ReserveDevice first, so settings changed between calls
 * are applied by the next operation. Native results come back as HCStatus values passed to
 * HandleReturnStatus. Variable-size data is read with a size query followed by a second call that
 * fills a buffer.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using Intel.Healthcare.Exception;
using Intel.Healthcare.Properties;

namespace Intel.Healthcare.Device
{
    public class Camera : Device
    {
        private const int MAX_FAULT_STRING_LENGTH = 8000;
        private const string _dllDir = "";
        private int mIlluminationLevel;
        /// <summary>
        /// Pending flag for mIlluminationLevel. ReserveDevice sends the level only while this is
        /// true, and clears it after the native call succeeds.
        /// </summary>
        private bool mIlluminationLevelSet;
        /// <summary>
        /// One pending flag covers both mVideoFrameRate and mVideoSize. Setting either of them
        /// makes ReserveDevice send the width, the height and the rate together in a single call.
        /// </summary>
        private bool mVideoSet;
        private float mVideoFrameRate;
        private Size mVideoSize;
        private System.Drawing.Size mImageSize;
        private bool mImageSizeSet;
        /// <summary>
        /// Becomes true only after CA_StartPreview succeeds. ReleaseDevice reads it to decide
        /// whether to stop a preview before releasing the handle.
        /// </summary>
        private bool mPreviewing;

        /// <summary>
        /// Initializes a new instance of the Camera class.
        /// 
        /// Creates a new Camera instance. No device wiil be reserved until any communication with the device is requested.  Any function call that
        /// communicates with a device will reserve one if there is not any other device reserved.
        /// </summary>
        public Camera() : base("Camera", "")
        {
        }

        /// <summary>
        /// Initializes a new instance of the Camera class using a specific friendly name.
        /// 
        /// Creates a new Camera instance. No device wiil be reserved until any communication with the device is requested.  Any function call that
        /// communicates with a device will reserve one if there is not any other device reserved.  The name of the device can be specified by the user.
        /// </summary>
        public Camera(string friendlyName) : base("Camera", friendlyName)
        {
            // ReserveDevice passes this stored name to CA_Reserve when the object is not yet
            // marked reserved.
            mFriendlyName = friendlyName;
        }

        /// <summary>
        /// Initializes a new instance of the Camera class from an existing device handle.
        /// </summary>
        internal Camera(IntPtr camera) : base("Camera", camera)
        {
            mFriendlyName = "Unknown Camera Device";
        }

        /// <summary>
        /// Returns the managed object for camera frames
        /// </summary>
        public Frames Frames
        {
            get
            {
                // Unlike most members, this getter does not reserve the device. On an unreserved
                // camera it yields null instead of enumerating frames.
                if (false == mIsReserved)
                {
                    return null;
                }

                return GetFrames();
            }
        }

        /// <summary>
        /// Returns the supported options for a device.
        /// </summary>
        public CameraOptions SupportedOptions
        {
            get
            {
                // Reading this reserves the device and makes one native range query for each
                // supported option, so it is not a cheap property to poll.
                return GetSupportedOptions();
            }
        }

        /// <summary>
        /// Sets the Camera Illumination Level if supported. Cannot be called  when reserved.
        /// </summary>
        public int IlluminationLevel
        {
            set
            {
                // Only negative values are rejected. Zero is accepted and recorded as a level to
                // send.
                if (0 > value)
                {
                    throw new ArgumentException(Resources.mustBePostivie, "value");
                }

                // The value is only recorded here. It reaches the camera on the next
                // ReserveDevice, which every device operation calls.
                mIlluminationLevelSet = true;
                mIlluminationLevel = value;
            }
        }

        /// <summary>
        /// Sets the desired video frame rate. Can only be set while device is not reserved.
        /// </summary>
        public float VideoFrameRate
        {
            set
            {
                // Zero passes this check. ReserveDevice later replaces a zero rate with 30 and
                // stores that back into the field.
                if (0 > value)
                {
                    throw new ArgumentException(Resources.mustBePostivie, "value");
                }

                // Raising the shared video flag also sends whatever size is stored. ReserveDevice
                // fills any zero dimension with a default.
                mVideoSet = true;
                mVideoFrameRate = value;
            }
        }

        /// <summary>
        /// Sets the desired video frame size. Can only be set while device is not reserved.
        /// </summary>
        public Size VideoSize
        {
            set
            {
                // A zero width or height is allowed here. ReserveDevice substitutes a default for
                // each zero video dimension before sending.
                if (0 > value.Height || 0 > value.Width)
                {
                    throw new ArgumentException(Resources.mustBePostivie, "value");
                }

                mVideoSet = true;
                mVideoSize = value;
            }
        }

        /// <summary>
        /// Sets the desired Image frame size. Can only be set while device is not reserved.
        /// </summary>
        public Size ImageSize
        {
            set
            {
                // Zero dimensions pass this check. Unlike video sizes, they go to
                // CA_SetImageParameters unchanged.
                if (0 > value.Height || 0 > value.Width)
                {
                    throw new ArgumentException(Resources.mustBePostivie, "value");
                }

                mImageSizeSet = true;
                mImageSize = value;
            }
        }

        /// <summary>
        /// Filled by CA_GetImageProperties through a ref parameter. The struct uses sequential
        /// layout by default, so its field order is the layout the native side writes into, and
        /// reordering the fields would change what is read back.
        /// </summary>
        private struct HCImageProperties
        {
            internal int imageWidth;
            internal int imageHeight;
            internal int imageBitDepth;
            internal HCImageType imageType;

            public int ImageWidth
            {
                get { return imageWidth; }
                set { imageWidth = value; }
            }
            public int ImageHeight
            {
                get { return imageHeight; }
                set { imageHeight = value; }
            }
            public int ImageBitDepth
            {
                get { return imageBitDepth; }
                set { imageBitDepth = value; }
            }
            public HCImageType ImageType
            {
                get { return imageType; }
                set { imageType = value; }
            }
        }

        private CameraOptions GetSupportedOptions()
        {
            HCStatus status;
            UInt32 numberOfOptions = 0;
            CameraOptions options = new CameraOptions();

            ReserveDevice();

            // First half of a size query. With no buffer, the native side reports the option count
            // and answers HC_TargetTooSmall, which is expected and is not passed to
            // HandleReturnStatus; any other status is.
            status = NativeMethods.CA_GetSupportedOptions(this.mDeviceHandle, IntPtr.Zero, ref numberOfOptions);
            if (status != HCStatus.HC_TargetTooSmall) 
            { 
                HandleReturnStatus(status); 
            }             

            CameraOption option;

            // Sized from the first call's count. The second call may rewrite numberOfOptions, and
            // the loop below uses that rewritten value; a count of zero returns an empty
            // collection.
            CameraOptionEnum[] cOptions = new CameraOptionEnum[numberOfOptions];
                        
            status = NativeMethods.CA_GetSupportedOptions(this.mDeviceHandle, cOptions, ref numberOfOptions);
            HandleReturnStatus(status);            

            for (UInt32 i = 0; i < numberOfOptions; i++)
            {
                // Each option enum is expanded into a full CameraOption with its step, limits and
                // default through one more native call.
                option = GetOptionRange(cOptions[i]);               
               
                options.Add(option);
            }            

            return options;
        }        

        private CameraOption GetOptionRange(CameraOptionEnum optionEnum)
        {
            HCStatus status;
           
            CameraOption option = new CameraOption();
            CameraOption.CameraOptionRange range = new CameraOption.CameraOptionRange();

            ReserveDevice();

            // The native range struct is filled by reference and then copied field by field into
            // the managed option, which is tagged with the enum it describes.
            status = NativeMethods.CA_GetOptionRange(this.mDeviceHandle, optionEnum, ref range);
            if (status != HCStatus.HC_TargetTooSmall) 
            { 
                HandleReturnStatus(status); 
            }       
   
            option.mStepSize = range.stepSize;
            option.mMaxValue = range.MaxValue;
            option.mMinValue = range.MinValue;
            option.mDefaultValue = range.DefaultValue;
            option.mDescription = optionEnum;

            return option;
        }

        public void SetOptionValue(CameraOption option, Int32 mOptionValue)
        {
            ReserveDevice();

            HCStatus status;

            // The option is matched by its enum against the list the camera reports now, which
            // re-queries every option range on each call. An option missing from that list is
            // ignored and raises no error.
            CameraOptions options = GetSupportedOptions();

            for(int i = 0; i < options.Count; i++)
            {
                if(option.mDescription == options[i].mDescription)
                {
                    CameraOptionEnum optionEnum = option.mDescription;

                    // The value goes by reference, so the native side may rewrite it. The caller's
                    // argument is passed by value, so the caller never sees any change.
                    status = NativeMethods.CA_SetOptionValue(this.mDeviceHandle, optionEnum, ref mOptionValue);
                    if (status != HCStatus.HC_TargetTooSmall) 
                    { 
                        HandleReturnStatus(status); 
                    }                    
                    
                    break;
                }
            }
        }

        /// <summary>
        /// Start the preview of a camera device to a Panel control
        /// </summary>
        public void StartPreview(IntPtr winHand)
        {
            ReserveDevice();

            HCStatus status;

            // A zero window handle selects the overload that passes a null panel pointer.
            // Otherwise the address of the local copy of the handle is passed.
            if (IntPtr.Zero == winHand)
            {
                status = NativeMethods.CA_StartPreview(this.mDeviceHandle, IntPtr.Zero);
            }
            else
            {
                status = NativeMethods.CA_StartPreview(this.mDeviceHandle, ref winHand);
            }

            // Only a successful start is recorded, so ReleaseDevice stops a preview only when one
            // was actually begun.
            if (HCStatus.HC_Success == status)
            {
                this.mPreviewing = true;
            }

            HandleReturnStatus(status);
        }

        /// <summary>
        /// Start the preview of a camera device to a Panel control
        /// </summary>
        public void StartPreview()
        {
            ReserveDevice();

            // Same as the window-handle overload called with a zero handle.
            HCStatus status = NativeMethods.CA_StartPreview(this.mDeviceHandle, IntPtr.Zero);

            if (HCStatus.HC_Success == status)
            {
                this.mPreviewing = true;
            }

            HandleReturnStatus(status);
        }

        /// <summary>
        /// Captures the current frame if supported.
        /// </summary>   
        public void CaptureFrame()
        {
            ReserveDevice();

            HCStatus status = NativeMethods.CA_CaptureFrame(mDeviceHandle);

            HandleReturnStatus(status);
        }

        /// <summary>
        /// Returns the captured frames.
        /// </summary>
        private Frames GetFrames()
        {
            // Walks the native image list with CA_FirstImage and CA_NextImage, and turns each
            // image handle into a Frame sized from its reported properties.
            Frames frames = new Frames(this);
            HCStatus status;
            IntPtr imageHandle = IntPtr.Zero;
            frames.Clear();

            HCImageProperties imageProps = new HCImageProperties();
            status = NativeMethods.CA_FirstImage(this.mDeviceHandle, ref imageHandle);
            // An empty list yields null rather than an empty collection. Callers of Frames
            // therefore see null both when the camera is unreserved and when it holds no images.
            if (HCStatus.HC_NoMoreItems == status)
            {
                return null;
            }
            HandleReturnStatus(status);

            // The loop runs while the native iterator reports success. For example, two stored
            // images give two Frames, and the third call answers HC_NoMoreItems.
            while (HCStatus.HC_Success == status)
            {
                // Passing Marshal.SizeOf tells the native side how many bytes of the struct it may
                // fill.
                NativeMethods.CA_GetImageProperties(this.mDeviceHandle,
                    imageHandle, ref imageProps, Marshal.SizeOf(imageProps));

                frames.Add(new Frame(this, imageHandle, new Size(imageProps.imageWidth,
                    imageProps.imageHeight), imageProps.imageBitDepth));

                status = NativeMethods.CA_NextImage(this.mDeviceHandle, ref imageHandle);
            }

            // HC_NoMoreItems is the normal end of the walk. Any other status that stopped the loop
            // goes to HandleReturnStatus.
            if(status != HCStatus.HC_NoMoreItems)
            {
                HandleReturnStatus(status);
            }

            return frames;
        }

        /// <summary>
        /// Stop the preview.
        /// </summary>
        public void StopPreview()
        {
            // Reserves first like the other operations. Calling this on an unreserved camera
            // therefore reserves a device and applies pending settings before stopping.
            ReserveDevice();

            HCStatus status = NativeMethods.CA_StopPreview(this.mDeviceHandle);
            HandleReturnStatus(status);
        }

        /// <summary>
        /// Reads the native error text in two calls. The first, with no buffer, must answer
        /// HC_TargetTooSmall and report the length. A builder with that capacity plus one spare
        /// character then receives the text. An unexpected status yields a fixed message, and an
        /// exception from the native calls yields the empty string.
        /// </summary>
        protected override string LastError
        {
            get
            {
                string error = "";
                try
                {
                    HCStatus status;
                    
                    int sizeString = 0;
                    status = NativeMethods.CA_GetLastError(this.mDeviceHandle, IntPtr.Zero, ref sizeString);
                    if (status != HCStatus.HC_TargetTooSmall) 
                    { 
                        return "Unable to get last error"; 
                    }                    

                    StringBuilder lastError = new StringBuilder("", sizeString + 1);
                    status = NativeMethods.CA_GetLastError(this.mDeviceHandle, lastError, ref sizeString);
                    if (status != HCStatus.HC_Success) 
                    { 
                        return "Unable to get last error"; 
                    }

                    error = lastError.ToString();                    
                }
                catch
                {
                    return error;
                }

                return error;
            }
        }

        /// <summary>
        /// Reserves the device so it cannot be shared with other applications.
        /// </summary>
        public void ReserveDevice()
        {
            // Every operation in this class goes through this overload, so each implicit
            // reservation waits up to the same timeout.
            ReserveDevice(2 * 15000); //30 sec
        }

        /// <summary>
        /// Reserves the device so it cannot be shared with other applications.
        /// </summary>
        public void ReserveDevice(int acquisitionTimeoutMS)
        {
            // Zero passes this check and is handed to CA_Reserve as is.
            if (0 > acquisitionTimeoutMS)
            {
                throw new ArgumentException(Resources.mustBePostivie, "acquisitionTimeoutMS");
            }

            HCStatus status;

            // Reservation happens only while the object is not marked reserved. Later calls skip
            // straight to sending pending settings.
            if (false == mIsReserved)
            {
                StringBuilder friendlyName = new StringBuilder(mFriendlyName, 2);
                // The friendly name is marshalled as a wide string, and CA_Reserve writes the new
                // handle into mDeviceHandle by reference.
                status = NativeMethods.CA_Reserve(friendlyName, ref this.mDeviceHandle, acquisitionTimeoutMS);
                if (HCStatus.HC_Success == status)
                { 
                    this.mIsReserved = true; 
                }
                HandleReturnStatus(status);
            }

            // Each pending setting below is sent after reservation, and its flag is cleared only
            // on success. A setting that fails stays pending and is sent again on the next call.
            if (true == mIlluminationLevelSet)
            {
                status = NativeMethods.CA_SetIlluminationLevel(this.mDeviceHandle, this.mIlluminationLevel);
                if (HCStatus.HC_Success == status)
                {
                    this.mIlluminationLevelSet = false;
                }
                HandleReturnStatus(status);
            }

            if (this.mVideoSet)
            {
                int videoY = this.mVideoSize.Height;
                int videoX = this.mVideoSize.Width;
                // Zero dimensions get defaults. For example, VideoFrameRate set to 0 with no size
                // sends width 480, height 640 and a rate of 30.
                if (0 == videoY)
                {
                    videoY = 640;
                }

                if (0 == videoX)
                {
                    videoX = 480;
                }

                if (0.0 == this.mVideoFrameRate)
                {
                    this.mVideoFrameRate = 30;
                }

                // The rate field is passed directly, so the native side can rewrite it even if the
                // call fails. The size values written back are stored only on success.
                status = NativeMethods.CA_SetVideoParameters(this.mDeviceHandle, ref videoX,
                    ref videoY, ref this.mVideoFrameRate);
                if (HCStatus.HC_Success == status)
                {
                    this.mVideoSet = false;
                    this.mVideoSize = new Size(videoX, videoY);
                }
                HandleReturnStatus(status);
            }

            if (this.mImageSizeSet)
            {
                int imageY = this.mImageSize.Height;
                int imageX = this.mImageSize.Width;
                // Both dimensions go by reference. On success, the values written back become the
                // stored image size.
                status = NativeMethods.CA_SetImageParameters(this.mDeviceHandle, ref imageX,
                    ref imageY);
                if (HCStatus.HC_Success == status)
                {
                    this.mImageSizeSet = false;
                    this.mImageSize = new System.Drawing.Size(imageX, imageY);
                }
                HandleReturnStatus(status);
            }
        }

        /// <summary>
        /// Releases the device.
        /// </summary>
        public override void ReleaseDevice()
        {
            //Turn off preview if active.
            if (true == mPreviewing)
            {
                // Preview is stopped before CA_Release so the handle is still held when the stop
                // call is made.
                NativeMethods.CA_StopPreview(this.mDeviceHandle);
                mPreviewing = false;
            }

            //Release the device.
            if (true == mIsReserved)
            {
                NativeMethods.CA_Release(this.mDeviceHandle);
                mIsReserved = false;
            }

            // Pending settings are cleared so a later reservation sends none of them. mVideoSize
            // and mImageSize keep their last values and are sent again if a setter raises a flag.
            this.mIlluminationLevel = 0;
            this.mIlluminationLevelSet = false;
            this.mVideoSet = false;
            this.mVideoFrameRate = 0;
            this.mImageSizeSet = false;
        }

        /// <summary>
        /// The private constructor keeps this class a static holder of P/Invoke signatures. Several
        /// entry points have two overloads: one takes a null pointer for the size query, and the
        /// other takes the buffer to fill.
        /// </summary>
        private class NativeMethods
        {
            private NativeMethods()
            {
            }

            /// <summary>
            /// The friendly name is marshalled as a UTF-16 LPWStr, and the handle comes back
            /// through the ref parameter.
            /// </summary>
            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus CA_Reserve(
                [MarshalAs(UnmanagedType.LPWStr)]StringBuilder deviceFriendlyName,
                ref IntPtr cameraHandle,
                int timeoutMS
                );

            /// <summary>
            /// All three values go by reference, so the native side can write back the size and
            /// rate it actually applied.
            /// </summary>
            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus CA_SetVideoParameters(
                IntPtr cameraHandle,
                ref int xSizePixels,
                ref int ySizePixels,
                ref float framesPerSecond
                );

            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus CA_SetImageParameters(
                IntPtr cameraHandle,
                ref int xSizePixels,
                ref int ySizePixels
                );

            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus CA_SetIlluminationLevel(
                    IntPtr cameraHandle,
                    int illuminationLevel
                );

            /// <summary>
            /// Overload for a real window handle, passed by reference as a pointer to the handle.
            /// </summary>
            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus CA_StartPreview(IntPtr cameraHandle, ref IntPtr panel);

            /// <summary>
            /// Overload used when there is no window, passing IntPtr.Zero as the panel.
            /// </summary>
            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus CA_StartPreview(IntPtr cameraHandle, IntPtr nullPanel);

            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus CA_CaptureFrame(IntPtr cameraHandle);

            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus CA_StopPreview(IntPtr cameraHandle);
            
            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus CA_FirstImage(IntPtr cameraHandle,
                ref IntPtr imageHandle
                );

            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus CA_NextImage(IntPtr cameraHandle,
                ref IntPtr imageHandle
                );

            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus CA_GetImage(IntPtr cameraHandle,
                IntPtr imageHandle,
                IntPtr image,
                ref UInt32 size
                );

            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus CA_GetImage(IntPtr cameraHandle,
                IntPtr imageHandle,
                [In, Out] Byte[] image,
                ref UInt32 size
                );

            /// <summary>
            /// The last argument carries the managed size of the struct passed by reference.
            /// </summary>
            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus CA_GetImageProperties(IntPtr cameraHandle,
                IntPtr imageHandle,
                ref HCImageProperties imageProperties,
                int imagePropertiesSize
                );

            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus CA_GetLastError(IntPtr cameraHandle,
                IntPtr deviceLastError,
                ref int size
                );

            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus CA_GetLastError(IntPtr cameraHandle,
                [MarshalAs(UnmanagedType.LPWStr)]StringBuilder deviceLastError,
                ref int size
                );

            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus CA_Release(IntPtr cameraHandle);

            /// <summary>
            /// Size-query form: with a null list it only reports the count through numberOfOptions.
            /// </summary>
            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus CA_GetSupportedOptions(IntPtr cameraHandle,
                IntPtr optionsList,
                ref UInt32 numberOfOptions
                );

            /// <summary>
            /// Fill form: the array must hold at least the count reported by the size query.
            /// </summary>
            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus CA_GetSupportedOptions(IntPtr cameraHandle,
                CameraOptionEnum[] optionList,
                ref UInt32 numberOfOptions
                );

            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus CA_GetOptionRange(IntPtr cameraHandle,
                CameraOptionEnum cameraOption,
                ref CameraOption.CameraOptionRange optionRange
                );

            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus CA_SetOptionValue(IntPtr cameraHandle,
                CameraOptionEnum cameraOption,
                ref Int32 optionValue
                );

            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus CA_GetCurrentValue(IntPtr cameraHandle,
                CameraOptionEnum cameraOption,
                ref Int32 currentValue
                );
        }
    }
}
