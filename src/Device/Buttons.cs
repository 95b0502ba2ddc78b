using System;
using System.Collections;
using System.Runtime.InteropServices;
using Intel.Healthcare.Exception;
using Intel.Healthcare.Properties;

namespace Intel.Healthcare.Device
{
    /// <summary>
    /// This class defines Rapid Access Device buttons functionality.  
    /// </summary>
    /// <remarks><para>This class monitors, and allows callers to monitor, button actions.  
    /// Button actions or button pressed events are handled by implementing one or more 
    /// event delegates. Event delegates are created with an optional argument 
    /// (see <seealso cref="System.EventArgs"/>) for event
    /// specific information pertaining to the button pressed</para></remarks>
    /// <example><para>Here's an example:</para>
    /// <code escaped="true">
    ///    Buttons butEvents = new Buttons(this.Handle);
    ///	   butEvents.RfidTagsScanned += RfidButtonPressed;
    ///    private void RfidButtonPressed(object sender, RfidEventArgs args)
    ///    {
    ///       MessageBox.Show("Rfid button pressed");
    ///    }
    /// </code></example>
    public class Buttons : IDisposable
    {
        #region DllImports

        private const string _dllDir = "";

        /// <summary>
        /// Signatures mirror the C declarations in the comments above them. Enum and struct
        /// arguments depend on matching the native numbering and layout. The userData argument is
        /// this Buttons instance, which comes back as the last argument of ButtonCallback.
        /// </summary>
        private class NativeMethods
        {
            //SDKLINKAGE HCStatus BN_RegisterAction(HCButtonType buttonType, HPANEL *panel, HC_BUTTON_ACTION buttonAction, HCButtonProc buttonProc);
            [DllImport("IntelHealthcareSDK.dll", EntryPoint = "BN_RegisterAction")]
            public static extern HCStatus BN_RegisterAction(HCButtonType buttonType, ref IntPtr panel, HCButtonAction buttonAction, HCButtonProc buttonProc, [MarshalAs(UnmanagedType.IUnknown)] Buttons userData);

            //SDKLINKAGE HCStatus BN_UnregisterAction(HCButtonType buttonType, HPANEL *panel);
            [DllImport("IntelHealthcareSDK.dll", EntryPoint = "BN_UnregisterAction")]
            public static extern HCStatus BN_UnregisterAction(HCButtonType buttonType, ref IntPtr panel);

            //SDKLINKAGE HCStatus BN_RedeemDeviceToken(HDEVICETOKEN token, HCDEVICE *device, unsigned int timeoutMS);
            [DllImport("IntelHealthcareSDK.dll", EntryPoint = "BN_RedeemDeviceToken")]
            public static extern HCStatus BN_RedeemDeviceToken(uint deviceToken, ref System.IntPtr deviceHandle, uint timeoutMS);
        }
        #endregion

        /// typedef enum
        /// {
        ///	    BA_CALLBACK = 1,			/* BUTTON ACTION: - Call Callback function when button is pressed.						*/
        ///	    BA_DEFAULT,				    /* BUTTON ACTION: - Resume own control of the button.									*/
        ///     BA_CALLBACK_NO_DATA =3,	    /* BUTTON ACTION: - Call Callback function when button is pressed,ignore capture data	*/
        ///	    BA_KEYPRESS
        ///		} HC_BUTTON_ACTION;
        enum HCButtonAction
        {
            /// <summary>
            /// Values must equal the native HC_BUTTON_ACTION numbering: BA_Default is 2,
            /// BA_CallbackNoData is 3 and BA_KeyPress is 4. This class only passes BA_Callback and
            /// BA_CallbackNoData.
            /// </summary>
            BA_Callback = 1,
            BA_Default,
            BA_CallbackNoData,
            BA_KeyPress
        }
        /// typedef enum
        /// {
        ///	 BT_BARCODE = 1,			/* BUTTON TYPES */
        ///	 BT_RFID,
        ///	 BT_PICTURE,
        ///	 BT_MED_APP_A,
        ///	 BT_MED_APP_B,
        ///	 BT_MED_APP_C,
        ///	 BT_MED_APP_D,
        ///	 BT_MED_APP_E,
        ///	 BT_MED_APP_F,
        ///		} HC_BUTTON_TYPE;
        enum HCButtonType
        {
            /// <summary>
            /// Values must equal the native button type numbering. BT_MedAppF is 9, BT_Audio is 10
            /// and BT_PatientAlert is 11; the last two go beyond the C typedef shown above.
            /// ButtonCallback dispatches on these values, so reordering them breaks both
            /// registration and dispatch.
            /// </summary>
            BT_Barcode = 1,
            BT_Rfid,
            BT_Picture,
            BT_MedAppA,
            BT_MedAppB,
            BT_MedAppC,
            BT_MedAppD,
            BT_MedAppE,
            BT_MedAppF,
            BT_Audio,
            BT_PatientAlert
        }

        //typedef struct
        //{
        //    unsigned int completeSize;	/* The complete size captured data includes:	*/
        //                                /*		1] buttonCallbackDataHeader size		*/
        //                                /*		2] capture data size					*/
        //    unsigned int headerSize;		/* The button callback data header size			*/
	       //                                    /*		1] if its == 32 then is version 1.0	        */
	       //                                    /*		2] other versions are TBD			    */
	       // unsigned int headerVersion;
        //    unsigned int deviceToken;
        //    unsigned int rfu1;
        //    unsigned int rfu2;
	       //unsigned int rfu3;
        //    unsigned int rfu4;
        //} HC_BUTTON_CALLBACK_DATA_HEADER;

        [StructLayout(LayoutKind.Sequential)]
        struct ButtonCallbackDataHeader_t
        {
            /// <summary>
            /// Eight 32-bit fields make the header 32 bytes, which is the size the native comment
            /// gives for header version 1.0. Field order and width must stay as declared for
            /// PtrToStructure to read the native block.
            /// </summary>
            public UInt32 completeSize;
            public UInt32 headerSize;
            public UInt32 headerVersion;
            public UInt32 deviceToken;
            public UInt32 rfu1;
            public UInt32 rfu2;
            public UInt32 rfu3;
            public UInt32 rfu4;
        }
        //typedef struct
        //{
        //    HC_BUTTON_CALLBACK_DATA_HEADER btnCapDataHdr; /* Button Packet Header */
        //    void *btnCapData;                             /* Actual Button Capture data */
        //} HC_BUTTON_CALLBACK_DATA;

        [StructLayout(LayoutKind.Sequential)]
        struct ButtonCallbackData_t
        {
            /// <summary>
            /// The header is embedded by value, so the capture pointer starts at byte offset 32.
            /// The whole struct is 36 bytes in a 32-bit process and 40 bytes in a 64-bit one.
            /// </summary>
            public ButtonCallbackDataHeader_t btnCapDataHdr;
            public IntPtr btnCapData;
        }

        /// <summary>
        /// Every register and unregister call passes this field by ref as the panel argument, so
        /// the native side can write back into it.
        /// </summary>
        IntPtr mWindowHandle = IntPtr.Zero;
        /// <summary>
        /// Each list holds only the handler type that its event's add accessor stores. The Fire
        /// methods cast every entry to that type while iterating, so the two must stay in step.
        /// </summary>
        ArrayList mBarcodeAcquiredList = new ArrayList();
        ArrayList mRfidAcquiredList = new ArrayList();
        ArrayList mPictureAcquiredList = new ArrayList();

        ArrayList mBarcodeClickList = new ArrayList();
        ArrayList mRfidClickList = new ArrayList();
        ArrayList mPictureClickList = new ArrayList();

        ArrayList mMedAppAClickList = new ArrayList();
        ArrayList mMedAppBClickList = new ArrayList();
        ArrayList mMedAppCClickList = new ArrayList();
        ArrayList mMedAppDClickList = new ArrayList();
        ArrayList mMedAppEClickList = new ArrayList();
        ArrayList mMedAppFClickList = new ArrayList();
        ArrayList mAlertClickList = new ArrayList();
        ArrayList mAudioClickList = new ArrayList();

        /// <summary>
        /// The instance field keeps the delegate given to native code reachable for as long as this
        /// object lives. A delegate created inline for each call could be collected while the
        /// service still holds its function pointer.
        /// </summary>
        HCButtonProc ButtonProcDelegate = new HCButtonProc(ButtonCallback);

        //typedef HCStatus(*HCButtonProc)(HCButtonType buttonType, unsigned long buttonExtra, void *capturedData, int sizeBytes, void *userData);
        delegate int HCButtonProc(HCButtonType butType, int buttonExtra, IntPtr capturedData, int sizeBytes, [MarshalAs(UnmanagedType.IUnknown)] Buttons userData);
        /// <summary>
        /// Native code calls this method, on a background thread according to the event remarks,
        /// and it returns an HCStatus as an int. Handlers run synchronously inside it, so a slow
        /// handler delays the return to the service.
        /// </summary>
        static int ButtonCallback(HCButtonType butType, int buttonExtra, IntPtr capturedData, int sizeBytes, Buttons userData)
        {
            // Every branch below dereferences userData, so a missing context is rejected before
            // dispatch.
            if (userData == null)
            {
                return ((int)HCStatus.HC_InvalidParameter);
            }

            // The comparison is on the exact type, so an instance of a class derived from Buttons
            // is also rejected.
            if (userData.GetType() != typeof(Buttons))
            {
                return ((int)HCStatus.HC_InvalidParameter);
            }

            switch (butType)
                {
                    // For capture buttons the data handlers run before the click handlers, and
                    // both run from this single callback.
                    case HCButtonType.BT_Barcode:
                        userData.FireBarcodeScannedEvents(capturedData);
                        userData.FireClickEvents(userData.mBarcodeClickList);
                        break;
                    case HCButtonType.BT_Rfid:
                        userData.FireRfidScannedEvents(capturedData);
                        userData.FireClickEvents(userData.mRfidClickList);
                        break;
                    case HCButtonType.BT_Picture:
                        userData.FireFramesCapturedEvents(capturedData);
                        userData.FireClickEvents(userData.mPictureClickList);
                        break;
                    case HCButtonType.BT_MedAppA:
                        userData.FireClickEvents(userData.mMedAppAClickList);
                        break;
                    case HCButtonType.BT_MedAppB:
                        userData.FireClickEvents(userData.mMedAppBClickList);
                        break;
                    case HCButtonType.BT_MedAppC:
                        userData.FireClickEvents(userData.mMedAppCClickList);
                        break;
                    case HCButtonType.BT_MedAppD:
                        userData.FireClickEvents(userData.mMedAppDClickList);
                        break;
                    case HCButtonType.BT_MedAppE:
                        userData.FireClickEvents(userData.mMedAppEClickList);
                        break;
                    case HCButtonType.BT_MedAppF:
                        userData.FireClickEvents(userData.mMedAppFClickList);
                        break;
                    case HCButtonType.BT_Audio:
                        userData.FireClickEvents(userData.mAudioClickList);
                        break;
                    case HCButtonType.BT_PatientAlert:
                        userData.FireClickEvents(userData.mAlertClickList);
                        break;
                    // An unknown button type reaches no handler and reports HC_InvalidParameter
                    // back to the service.
                    default:
                        return ((int)HCStatus.HC_InvalidParameter);
                }

            return ((int)HCStatus.HC_Success);
        }

        /// <summary>
        /// Each handler gets its own EventArgs. An exception from one handler stops the loop, so
        /// the handlers after it do not run.
        /// </summary>
        void FireClickEvents(ArrayList evtHandList)
        {
            if ((evtHandList != null) && evtHandList.Count > 0)
            {
                foreach (EventHandler<EventArgs> evt in evtHandList.ToArray())
                {
                    evt(this, new EventArgs());
                }
            }
        }

        void FireBarcodeScannedEvents(IntPtr capturedData)
        {
            // Without capture data there is no header to read the device token from, so no data
            // handler runs.
            if (capturedData == IntPtr.Zero) 
            {
                return;
            }

            // Reads the 32-byte header plus the capture pointer; only deviceToken is used below.
            ButtonCallbackData_t bcd = (ButtonCallbackData_t)Marshal.PtrToStructure(capturedData, typeof(ButtonCallbackData_t));

            // The token is redeemed only when at least one handler is subscribed, and once per
            // button press rather than once per handler.
            if (mBarcodeAcquiredList != null && mBarcodeAcquiredList.Count > 0)
            {
                // The redeem call waits up to 10000 ms, that is 10 seconds, and writes the device
                // handle into devPtr.
                IntPtr devPtr = IntPtr.Zero;
                // redeem device token for proper use
                if (NativeMethods.BN_RedeemDeviceToken(bcd.btnCapDataHdr.deviceToken, ref devPtr, 10000) != HCStatus.HC_Success)
                    return;

                foreach (EventHandler<BarcodeEventArgs> evt in mBarcodeAcquiredList.ToArray())
                {
                    // Every handler gets a new BarcodeReader, but all of them wrap the same
                    // redeemed handle.
                    evt(this, new BarcodeEventArgs(new BarcodeReader(devPtr))); // this clone of the BarcodeReader owns the redeemed device token.
                }
            }
        }

        /// <summary>
        /// Follows the same steps as FireBarcodeScannedEvents, using RfidReader and the RFID
        /// handler list.
        /// </summary>
        void FireRfidScannedEvents(IntPtr capturedData)
        {
             if (capturedData == IntPtr.Zero)
            {
                return;
            }
            
            ButtonCallbackData_t bcd = (ButtonCallbackData_t)Marshal.PtrToStructure(capturedData, typeof(ButtonCallbackData_t));
            
            if (mRfidAcquiredList != null && mRfidAcquiredList.Count > 0)
            {
                IntPtr devPtr = IntPtr.Zero;
                // redeem device token for proper use
                if (NativeMethods.BN_RedeemDeviceToken(bcd.btnCapDataHdr.deviceToken, ref devPtr, 10000) != HCStatus.HC_Success)
                    return;

                foreach (EventHandler<RfidEventArgs> evt in mRfidAcquiredList.ToArray())
                {
                    evt(this, new RfidEventArgs(new RfidReader(devPtr))); // this clone of the RfidReader owns the redeemed device token.
                }

            }
        }

        /// <summary>
        /// Follows the same steps as FireBarcodeScannedEvents, using Camera and the picture handler
        /// list.
        /// </summary>
        void FireFramesCapturedEvents(IntPtr capturedData)
        {
            if (capturedData == IntPtr.Zero)
            {
                return;
            }

            ButtonCallbackData_t bcd = (ButtonCallbackData_t)Marshal.PtrToStructure(capturedData, typeof(ButtonCallbackData_t));
            
            if (mPictureAcquiredList != null && mPictureAcquiredList.Count > 0)
            {
                IntPtr devPtr = IntPtr.Zero;
                // redeem device token for proper use
                if (NativeMethods.BN_RedeemDeviceToken(bcd.btnCapDataHdr.deviceToken, ref devPtr, 10000) != HCStatus.HC_Success)
                    return;

                foreach (EventHandler<CameraEventArgs> evt in mPictureAcquiredList.ToArray())
                {
                    evt(this, new CameraEventArgs(new Camera(devPtr))); // this clone of the Camera owns the redeemed device token.
                }
            }
        }

        /// <summary>
        /// Create a new button events class for the window specified in WindowHandle.
        /// </summary>
        /// <param name="WindowHandle">The windows handle that button events pertain.</param>
        public Buttons(IntPtr WindowHandle)
        {
            // Only stores the handle. Nothing is registered with the service until a handler is
            // first added to one of the events.
            mWindowHandle = WindowHandle;
        }

        /// <summary>
        /// Default destructor
        /// </summary>
        ~Buttons()
        {
            Dispose(false);
        }

        bool mIsDisposed = false;
        void Dispose(Boolean disposing)
        {
            if (!this.mIsDisposed)
            {
            }

            // The flag is set on every call, so calling Dispose more than once changes nothing
            // further.
            mIsDisposed = true;
        }

        #region IDisposable Members
        /// <summary>
        /// Releases allocated resource and disconnect from this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Once Dispose has run explicitly, the finalizer does not need to run.
            GC.SuppressFinalize(this);
        }
        #endregion

        #region BarcodeEvents

        /// <summary>
        /// Registers an <see cref="System.EventHandler"/> to receive 
        /// notification when a HC Barcodes are scanned.
        /// </summary>
        /// <exception cref="System.ArgumentException">An invalid argument was passed
        /// by a public method to the Healthcare library - specifically, btnType isn't a valid
        /// HC Button Type (<see cref="Intel.Healthcare.Device.HCButtonType"/>).</exception>
        /// <exception cref="Intel.Healthcare.Exception.ServiceCommunicationException">Error while trying to 
        /// communicate with the Healthcare service.</exception>
        /// <exception cref="System.InvalidOperationException">The emitting object
        /// is in an invalid state (e.g. using a disposed object).</exception>
        /// <exception cref="ApplicationException">Un expected exception occurred.</exception>
        /// <remarks>Please note that the event is raised on a background thread. 
        /// </remarks>
        public event EventHandler<BarcodeEventArgs> BarcodesScanned
        {
            // Registration with the service comes first, so if it throws, the handler is never
            // stored. Each added handler makes another BA_Callback registration for the barcode
            // button.
            add { if (DoRegisterActionCallback(HCButtonType.BT_Barcode) == true) mBarcodeAcquiredList.Add(value); }
            // Each remove unregisters the barcode button type with the service before dropping the
            // handler. If unregistering throws, the handler stays in the list.
            remove { if (DoUnregisterAction(HCButtonType.BT_Barcode)== true) mBarcodeAcquiredList.Remove(value); }
        }

        /// <summary>
        /// Registers an <see cref="System.EventHandler"/> to receive
        /// notification when Barcode button is clicked (pressed).
        /// </summary>
        /// <exception cref="System.ArgumentException">An invalid argument was passed
        /// to the Healthcare library - specifically, btnType isn't a valid
        /// HC Button Type (<see cref="Intel.Healthcare.Device.HCButtonType"/>).</exception>
        /// <exception cref="Intel.Healthcare.Exception.ServiceCommunicationException">Error while trying to 
        /// communicate with the Healthcare service.</exception>
        /// <exception cref="System.InvalidOperationException">The emitting object
        /// is in an invalid state (e.g. using a disposed object).</exception>
        /// <exception cref="ApplicationException">An unexpected exception occurred.</exception>
        public event EventHandler<EventArgs> BarcodeButtonClick
        {
            // Registers the same button type as BarcodesScanned, but with BA_CallbackNoData, the
            // action for presses that carry no capture data.
            add { if (DoRegisterActionCallbackNoData(HCButtonType.BT_Barcode) == true) mBarcodeClickList.Add(value); }
            remove { if (DoUnregisterAction(HCButtonType.BT_Barcode) == true) mBarcodeClickList.Remove(value); }
        }
        #endregion

        #region RfidEvents

        /// <summary>
        /// Registers an <see cref="System.EventHandler"/>
        /// to receive notification when HC Rfid tags are scanned.
        /// </summary>
        /// <exception cref="System.ArgumentException">An invalid argument was passed
        /// to the Healthcare library - specifically, btnType isn't a valid
        /// HC Button Type (<see cref="Intel.Healthcare.Device.HCButtonType"/>).</exception>
        /// <exception cref="Intel.Healthcare.Exception.ServiceCommunicationException">Error while trying to 
        /// communicate with the Healthcare service.</exception>
        /// <exception cref="System.InvalidOperationException">The emitting object
        /// is in an invalid state (e.g. using a disposed object).</exception>
        /// <exception cref="ApplicationException">An unexpected exception occurred.</exception>
        public event EventHandler<RfidEventArgs> RfidTagsScanned
        {
            // Follows the BarcodesScanned pattern for the RFID button, registering with
            // BA_Callback.
            add { if (DoRegisterActionCallback(HCButtonType.BT_Rfid) == true) mRfidAcquiredList.Add(value); }
            remove { if (DoUnregisterAction(HCButtonType.BT_Rfid) == true) mRfidAcquiredList.Remove(value); }
        }

        /// <summary>
        /// Registers an <see cref="System.EventHandler"/> to receive
        /// notification when Rfid button is clicked (pressed).
        /// </summary>
        /// <exception cref="System.ArgumentException">An invalid argument was passed
        /// to the Healthcare library - specifically, btnType isn't a valid
        /// HC Button Type (<see cref="Intel.Healthcare.Device.HCButtonType"/>).</exception>
        /// <exception cref="Intel.Healthcare.Exception.ServiceCommunicationException">Error while trying to 
        /// communicate with the Healthcare service.</exception>
        /// <exception cref="System.InvalidOperationException">The emitting object
        /// is in an invalid state (e.g. using a disposed object).</exception>
        /// <exception cref="ApplicationException">An unexpected exception occurred.</exception>
        public event EventHandler<EventArgs> RfidButtonClick
        {
            // Follows the BarcodeButtonClick pattern for the RFID button, registering with
            // BA_CallbackNoData.
            add { if (DoRegisterActionCallbackNoData(HCButtonType.BT_Rfid) == true) mRfidClickList.Add(value); }
            remove { if (DoUnregisterAction(HCButtonType.BT_Rfid) == true) mRfidClickList.Remove(value); }
        }
        #endregion

        #region CameraEvents

        /// <summary>
        /// Registers an <see cref="System.EventHandler"/> to receive
        /// notification when camera images are captured.
        /// </summary>
        /// <exception cref="System.ArgumentException">An invalid argument was passed
        /// to the Healthcare library - specifically, btnType isn't a valid
        /// HC Button Type (<see cref="Intel.Healthcare.Device.HCButtonType"/>).</exception>
        /// <exception cref="Intel.Healthcare.Exception.ServiceCommunicationException">Error while trying to 
        /// communicate with the Healthcare service.</exception>
        /// <exception cref="System.InvalidOperationException">The emitting object
        /// is in an invalid state (e.g. using a disposed object).</exception>
        /// <exception cref="ApplicationException">An unexpected exception occurred.</exception>
        public event EventHandler<CameraEventArgs> FramesCaptured
        {
            // Follows the BarcodesScanned pattern for the picture button, registering with
            // BA_Callback.
            add { if (DoRegisterActionCallback(HCButtonType.BT_Picture) == true) mPictureAcquiredList.Add(value); }
            remove { if (DoUnregisterAction(HCButtonType.BT_Picture) == true) mPictureAcquiredList.Remove(value); }
        }

        /// <summary>
        /// Registers an <see cref="System.EventHandler"/> to receive
        /// notification when camera button is clicked (pressed).
        /// </summary>
        /// <exception cref="System.ArgumentException">An invalid argument was passed
        /// to the Healthcare library - specifically, btnType isn't a valid
        /// HC Button Type (<see cref="Intel.Healthcare.Device.HCButtonType"/>).</exception>
        /// <exception cref="Intel.Healthcare.Exception.ServiceCommunicationException">Error while trying to 
        /// communicate with the Healthcare service.</exception>
        /// <exception cref="System.InvalidOperationException">The emitting object
        /// is in an invalid state (e.g. using a disposed object).</exception>
        /// <exception cref="ApplicationException">An unexpected exception occurred.</exception>
        public event EventHandler<EventArgs> CameraButtonClick
        {
            // Follows the BarcodeButtonClick pattern for the picture button, registering with
            // BA_CallbackNoData.
            add { if (DoRegisterActionCallbackNoData(HCButtonType.BT_Picture) == true) mPictureClickList.Add(value); }
            remove { if (DoUnregisterAction(HCButtonType.BT_Picture) == true) mPictureClickList.Remove(value); }
        }
        #endregion

        #region Med App Events
        /// <summary>
        /// Registers an <see cref="System.EventHandler"/> to receive
        /// notification when Med App button A is clicked (pressed).
        /// </summary>
        /// <exception cref="System.ArgumentException">An invalid argument was passed
        /// to the Healthcare library - specifically, btnType isn't a valid
        /// HC Button Type (<see cref="Intel.Healthcare.Device.HCButtonType"/>).</exception>
        /// <exception cref="Intel.Healthcare.Exception.ServiceCommunicationException">Error while trying to 
        /// communicate with the Healthcare service.</exception>
        /// <exception cref="System.InvalidOperationException">The emitting object
        /// is in an invalid state (e.g. using a disposed object).</exception>
        /// <exception cref="ApplicationException">An unexpected exception occurred.</exception>
        public event EventHandler<EventArgs> MedAppButtonAClick
        {
            // This and the following click-only events each follow the BarcodeButtonClick pattern,
            // with their own button type and list.
            add { if (DoRegisterActionCallbackNoData(HCButtonType.BT_MedAppA) == true) mMedAppAClickList.Add(value); }
            remove { if (DoUnregisterAction(HCButtonType.BT_MedAppA) == true) mMedAppAClickList.Remove(value); }
        }

        /// <summary>
        /// Registers an <see cref="System.EventHandler"/> to receive
        /// notification when Med App button B is clicked (pressed).
        /// </summary>
        /// <exception cref="System.ArgumentException">An invalid argument was passed
        /// to the Healthcare library - specifically, btnType isn't a valid
        /// HC Button Type (<see cref="Intel.Healthcare.Device.HCButtonType"/>).</exception>
        /// <exception cref="Intel.Healthcare.Exception.ServiceCommunicationException">Error while trying to 
        /// communicate with the Healthcare service.</exception>
        /// <exception cref="System.InvalidOperationException">The emitting object
        /// is in an invalid state (e.g. using a disposed object).</exception>
        /// <exception cref="ApplicationException">An unexpected exception occurred.</exception>
        public event EventHandler<EventArgs> MedAppButtonBClick
        {
            add { if (DoRegisterActionCallbackNoData(HCButtonType.BT_MedAppB) == true) mMedAppBClickList.Add(value); }
            remove { if (DoUnregisterAction(HCButtonType.BT_MedAppB) == true) mMedAppBClickList.Remove(value); }
        }

        /// <summary>
        /// Registers an <see cref="System.EventHandler"/> to receive
        /// notification when Med App button C is clicked (pressed).
        /// </summary>
        /// <exception cref="System.ArgumentException">An invalid argument was passed
        /// to the Healthcare library - specifically, btnType isn't a valid
        /// HC Button Type (<see cref="Intel.Healthcare.Device.HCButtonType"/>).</exception>
        /// <exception cref="Intel.Healthcare.Exception.ServiceCommunicationException">Error while trying to 
        /// communicate with the Healthcare service.</exception>
        /// <exception cref="System.InvalidOperationException">The emitting object
        /// is in an invalid state (e.g. using a disposed object).</exception>
        /// <exception cref="ApplicationException">An unexpected exception occurred.</exception>
        public event EventHandler<EventArgs> MedAppButtonCClick
        {
            add { if (DoRegisterActionCallbackNoData(HCButtonType.BT_MedAppC) == true) mMedAppCClickList.Add(value); }
            remove { if (DoUnregisterAction(HCButtonType.BT_MedAppC) == true) mMedAppCClickList.Remove(value); }
        }

        /// <summary>
        /// Registers an <see cref="System.EventHandler"/> to receive
        /// notification when Med App button D is clicked (pressed).
        /// </summary>
        /// <exception cref="System.ArgumentException">An invalid argument was passed
        /// to the Healthcare library - specifically, btnType isn't a valid
        /// HC Button Type (<see cref="Intel.Healthcare.Device.HCButtonType"/>).</exception>
        /// <exception cref="Intel.Healthcare.Exception.ServiceCommunicationException">Error while trying to 
        /// communicate with the Healthcare service.</exception>
        /// <exception cref="System.InvalidOperationException">The emitting object
        /// is in an invalid state (e.g. using a disposed object).</exception>
        /// <exception cref="ApplicationException">An unexpected exception occurred.</exception>
        public event EventHandler<EventArgs> MedAppButtonDClick
        {
            add { if (DoRegisterActionCallbackNoData(HCButtonType.BT_MedAppD) == true) mMedAppDClickList.Add(value); }
            remove { if (DoUnregisterAction(HCButtonType.BT_MedAppD) == true) mMedAppDClickList.Remove(value); }
        }

        /// <summary>
        /// Registers an <see cref="System.EventHandler"/> to receive
        /// notification when Med App button E is clicked (pressed).
        /// </summary>
        /// <exception cref="System.ArgumentException">An invalid argument was passed
        /// to the Healthcare library - specifically, btnType isn't a valid
        /// HC Button Type (<see cref="Intel.Healthcare.Device.HCButtonType"/>).</exception>
        /// <exception cref="Intel.Healthcare.Exception.ServiceCommunicationException">Error while trying to 
        /// communicate with the Healthcare service.</exception>
        /// <exception cref="System.InvalidOperationException">The emitting object
        /// is in an invalid state (e.g. using a disposed object).</exception>
        /// <exception cref="ApplicationException">An unexpected exception occurred.</exception>
        public event EventHandler<EventArgs> MedAppButtonEClick
        {
            add { if (DoRegisterActionCallbackNoData(HCButtonType.BT_MedAppE) == true) mMedAppEClickList.Add(value); }
            remove { if (DoUnregisterAction(HCButtonType.BT_MedAppE) == true) mMedAppEClickList.Remove(value); }
        }

        /// <summary>
        /// Registers an <see cref="System.EventHandler"/> to receive
        /// notification when Med App button F is clicked (pressed).
        /// </summary>
        /// <exception cref="System.ArgumentException">An invalid argument was passed
        /// to the Healthcare library - specifically, btnType isn't a valid
        /// HC Button Type (<see cref="Intel.Healthcare.Device.HCButtonType"/>).</exception>
        /// <exception cref="Intel.Healthcare.Exception.ServiceCommunicationException">Error while trying to 
        /// communicate with the Healthcare service.</exception>
        /// <exception cref="System.InvalidOperationException">The emitting object
        /// is in an invalid state (e.g. using a disposed object).</exception>
        /// <exception cref="ApplicationException">An unexpected exception occurred.</exception>
        public event EventHandler<EventArgs> MedAppButtonFClick
        {
            add { if (DoRegisterActionCallbackNoData(HCButtonType.BT_MedAppF) == true) mMedAppFClickList.Add(value); }
            remove { if (DoUnregisterAction(HCButtonType.BT_MedAppF) == true) mMedAppFClickList.Remove(value); }
        }
        #endregion

        #region Audio Event
        /// <summary>
        /// Registers an <see cref="System.EventHandler"/> to receive
        /// notification when Audio button is clicked (pressed).
        /// </summary>
        /// <exception cref="System.ArgumentException">An invalid argument was passed
        /// to the Healthcare library - specifically, btnType isn't a valid
        /// HC Button Type (<see cref="Intel.Healthcare.Device.HCButtonType"/>).</exception>
        /// <exception cref="Intel.Healthcare.Exception.ServiceCommunicationException">Error while trying to 
        /// communicate with the Healthcare service.</exception>
        /// <exception cref="System.InvalidOperationException">The emitting object
        /// is in an invalid state (e.g. using a disposed object).</exception>
        /// <exception cref="ApplicationException">An unexpected exception occurred.</exception>
        public event EventHandler<EventArgs> AudioButtonClick
        {
            add { if (DoRegisterActionCallbackNoData(HCButtonType.BT_Audio) == true) mAudioClickList.Add(value); }
            remove { if (DoUnregisterAction(HCButtonType.BT_Audio) == true) mAudioClickList.Remove(value); }
        }
        #endregion

        #region Patient Alert Event
        /// <summary>
        /// Registers an <see cref="System.EventHandler"/> to receive
        /// notification when Patient Alert button is clicked (pressed).
        /// </summary>
        /// <exception cref="System.ArgumentException">An invalid argument was passed
        /// to the Healthcare library - specifically, btnType isn't a valid
        /// HC Button Type (<see cref="Intel.Healthcare.Device.HCButtonType"/>).</exception>
        /// <exception cref="Intel.Healthcare.Exception.ServiceCommunicationException">Error while trying to 
        /// communicate with the Healthcare service.</exception>
        /// <exception cref="System.InvalidOperationException">The emitting object
        /// is in an invalid state (e.g. using a disposed object).</exception>
        /// <exception cref="ApplicationException">An unexpected exception occurred.</exception>
        public event EventHandler<EventArgs> AlertButtonClick
        {
            add { if (DoRegisterActionCallbackNoData(HCButtonType.BT_PatientAlert) == true) mAlertClickList.Add(value); }
            remove { if (DoUnregisterAction(HCButtonType.BT_PatientAlert) == true) mAlertClickList.Remove(value); }
        }
        #endregion
        /// <summary>
        /// A failed status is mapped to an exception, and the method never returns false. The ==
        /// true checks in the accessors therefore always pass whenever no exception is thrown.
        /// </summary>
        private bool DoUnregisterAction(HCButtonType btnType)
        {
            // Unregister  callback routines 
            HCStatus stat = NativeMethods.BN_UnregisterAction(btnType, ref mWindowHandle);
            if (stat != HCStatus.HC_Success)
            {
                if (stat == HCStatus.HC_InvalidParameter)
                {
                    throw new ArgumentException(Resources.unableRegBtnCallback, "btnType");
                }
                else if (stat == HCStatus.HC_ServiceCommunicationFailed)
                {
                    throw new ServiceCommunicationException(Resources.unableCommunicateToService);
                }
                else if (stat == HCStatus.HC_InvalidOperation)
                {
                    throw new InvalidOperationException(Resources.unableRegBtnCallback);
                }
                else
                {
                    throw new ApplicationException(Resources.unableUnRegBtnCallback);
                }
            }
            return true;
        }

        /// <summary>
        /// Passes ButtonProcDelegate and this, so the callback can reach this instance's handler
        /// lists. For a status outside the mapped ones, the message also names the status.
        /// </summary>
        private bool DoRegisterActionCallback(HCButtonType btnType)
        {
            // Register callback routine for capture buttons
            HCStatus stat = NativeMethods.BN_RegisterAction(btnType, ref mWindowHandle, HCButtonAction.BA_Callback, ButtonProcDelegate, this);
            if (stat != HCStatus.HC_Success)
            {
                if (stat == HCStatus.HC_InvalidParameter)
                {
                    throw new ArgumentException(Resources.unableRegBtnCallback, "btnType");
                }
                else if (stat == HCStatus.HC_ServiceCommunicationFailed)
                {
                    throw new ServiceCommunicationException(Resources.unableCommunicateToService);
                }
                else if (stat == HCStatus.HC_InvalidOperation)
                {
                    throw new InvalidOperationException(Resources.unableRegBtnCallback);
                }
                else
                {
                    throw new ApplicationException(Resources.unableRegBtnCallback + ", status was: " + stat.ToString());
                }
            }
            return true;
        }

        /// <summary>
        /// Differs from DoRegisterActionCallback only in passing BA_CallbackNoData.
        /// </summary>
        private bool DoRegisterActionCallbackNoData(HCButtonType btnType)
        {
            // Register callback routine for button clicks without capture data
            HCStatus stat = NativeMethods.BN_RegisterAction(btnType, ref mWindowHandle, HCButtonAction.BA_CallbackNoData, ButtonProcDelegate, this);
            if (stat != HCStatus.HC_Success)
            {
                if (stat == HCStatus.HC_InvalidParameter)
                {
                    throw new ArgumentException(Resources.unableRegBtnCallback, "btnType");
                }
                else if (stat == HCStatus.HC_ServiceCommunicationFailed)
                {
                    throw new ServiceCommunicationException(Resources.unableCommunicateToService);
                }
                else if (stat == HCStatus.HC_InvalidOperation)
                {
                    throw new InvalidOperationException(Resources.unableRegBtnCallback);
                }
                else
                {
                    throw new ApplicationException(Resources.unableRegBtnCallback + ", status was: " + stat.ToString());
                }
            }
            return true;
        }

    }
}
