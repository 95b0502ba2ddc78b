using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Intel.Healthcare.Device
{

  #region Barcode Reader class
  /// <summary>
  /// Wraps one barcode device handle; native calls assume it is reserved first, and any status
  /// other than success goes through HandleReturnStatus.
  /// </summary>
  public class BarcodeReader : Device
  {
    private const int   MAX_FAULT_STRING_LENGTH = 8000;
    private const string _dllDir = "";

    /// <summary>
    /// Pending minimum length; the matching Set flag is true only while the value still has to be
    /// sent to the device on the next ReserveDevice.
    /// </summary>
    private int mMinLength;
    private bool mMinLengthSet;

    private int mMaxLength;
    private bool mMaxLengthSet;

    /// <summary>
    /// True between a successful BC_StartScan and the next wait, stop or failing status, so release
    /// and error handling know to stop the scan first.
    /// </summary>
    private bool mScanning;

    #region Constructor/Destructor region
    public BarcodeReader()
      : base("Barcode Reader","")
    {
    }

    public BarcodeReader(string friendlyName)
      : base("Barcode Reader", friendlyName)
    {
      this.mFriendlyName = friendlyName;
    }

    internal BarcodeReader(IntPtr barcodeDevice)
      : base("Barcode Reader", barcodeDevice)
    {
      this.mFriendlyName = "Unknown Barcode Device";
    }

    #endregion

    #region Barcode Reading Methods

        /// <summary>
        /// Get a list of Barcode objects
        /// </summary>
        public Barcodes Barcodes
        {
            get
            {
                // Returns null instead of reserving, unlike the other members, so reading before
                // any reserve gives null rather than an empty list.
                if (!this.mIsReserved)
                    return null;

                return this.ReadBarcodes();
            }
        }

    #endregion

   
        /// <summary>
        /// Get the barcode types that this barcode reader supports.
        /// Types defined in enum Intel.Healthcare.BarcodeType
        /// </summary>
        /// 
        public BarcodeTypes SupportedTypes
        {
            get
            {
                HCStatus status;
                uint numOfTypes = 0;
                BarcodeTypes supportedTypes = new BarcodeTypes();

                this.ReserveDevice(); // Can only scan if the device is reserved

                // Two-call pattern: first ask for the count with no buffer, where
                // HC_TargetTooSmall is the expected reply and any other status goes to
                // HandleReturnStatus.
                status = NativeMethods.BC_GetSupportedTypes(this.mDeviceHandle,
                    IntPtr.Zero, ref numOfTypes);
                if (status != HCStatus.HC_TargetTooSmall)
                {
                    HandleReturnStatus(status);
                }

                // A count of zero gives an empty array and an empty result list.
                BarcodeType[] types = new BarcodeType[numOfTypes];
                status = NativeMethods.BC_GetSupportedTypes(this.mDeviceHandle,
                    types, ref numOfTypes);
                HandleReturnStatus(status);
                for (uint i = 0;i < numOfTypes; i++)
                {
                  supportedTypes.Add(types[i]);
                }
                return supportedTypes;
            }
        }

        /// <summary>
        /// Set the barcode types that this barcode reader should scan for.
        /// Types defined in enum Intel.Healthcare.BarcodeType
        /// </summary>
        /// 
        public BarcodeTypes ScanTypes
        {
            set
            {
                if (value != null)
                {
                    HCStatus status;
                    // The list is copied into an array because the native call takes a contiguous
                    // array plus its count.
                    BarcodeType[] types = new BarcodeType[value.Count];
                    this.ReserveDevice(); // Can only scan if the device is reserved
                    for (int i = 0; i < value.Count; i++)
                    {
                         types[i] = value[i];
                    }

                    status = NativeMethods.BC_SetScanTypes(
                        this.mDeviceHandle, types, (uint)value.Count);

                  HandleReturnStatus(status);
                }
                else
                {
                  // Null is rejected here; an empty list is still passed to the device with a
                  // count of zero.
                  throw new ArgumentException(Properties.Resources.cannotBeNull, "value");
                }
            }

            //get Not defined, there are no barcode specific SDK calls to make to get scan types from the device
        }

    /// <summary>
    /// Set the minumum barcode length, barcodes shorter than this will not be 
    /// reported.  If the barcode reader is reserved then this value will be
    /// set immediately, otherwise the value will be set on the next call to
    ///  ReserveDevice()
    /// </summary>
    public int MinimumLength
    {
      set
      {
        // Zero is accepted; only negative lengths are rejected.
        if (value < 0)
        {
          throw new ArgumentException(Properties.Resources.mustBePostivie, "value");
        }

        this.mMinLength = value;
        // When not reserved, the value is only stored and flagged, then pushed by ReserveDevice.
        if (this.mIsReserved)
        {

          HCStatus ret = NativeMethods.BC_SetMinimumLen(this.mDeviceHandle, this.mMinLength);
          if (ret == HCStatus.HC_Success)
          {
            // Clearing the flag only on success means a failed push is not retried here, but a
            // later ReserveDevice will retry it while the flag stays set.
            this.mMinLengthSet = false;
          }
          HandleReturnStatus(ret);
        }
        else
        {
          this.mMinLengthSet = true;
        }
      }
    }

    /// <summary>
    /// Set the maximum barcode length, barcodes longer than this will not be 
    /// reported.  If the barcode reader is reserved then this value will be
    /// set immediately, otherwise the value will be set on the next call to
    /// ReserveDevice()
    /// </summary>
    public int MaximumLength
    {
      set
      {
        if (value < 0)
        {
          throw new ArgumentException(Properties.Resources.mustBePostivie, "value");
        }

        // Save the new maximum length
        this.mMaxLength = value;

        // If the device is already reserved, update it
        if (this.mIsReserved)
        {
          // When the call fails the flag stays as it was, so a value set while unreserved can
          // still be retried by ReserveDevice.
          HCStatus ret = NativeMethods.BC_SetMaximumLen(this.mDeviceHandle, this.mMaxLength);
          if (ret == HCStatus.HC_Success)
          {
            this.mMaxLengthSet = false;
          }
          else
          {
            HandleReturnStatus(ret);
          }
        }
        else
        {
          this.mMaxLengthSet = true;
        }
      }
    }

    /// <summary>
    /// <para>Start scanning for barcodes.  This method will return as soon as scanning has started.
    /// Use WaitForBarcode() to determine when the barcode has been scanned.  If the scan types
    /// are not set before calling StartScan() then WaitForBarcode() will block until the scan
    /// timeout set in the Devices.cfg file.</para>
    /// <para>This method will reserve the device (if not already reserved) using the default
    /// timeout value.  If a custom reserve timeout value is desired, call ReserveDevice prior
    /// to this call.</para>
    /// </summary>
    public void StartScan()
    {
      this.ReserveDevice();  // Can only scan if the device is reserved
      HCStatus ret =  NativeMethods.BC_StartScan(this.mDeviceHandle);
      // The flag is set only on success, so a failed start does not trigger a stop in
      // HandleReturnStatus.
      if (ret == HCStatus.HC_Success)
      {
        this.mScanning = true;
      }
      HandleReturnStatus(ret);
    }

    /// <summary>
    /// A shortcut method to wait for one barcode. Provides an easy way to wait for a single barcode.
    /// </summary>
    /// <param name="timeoutMS">Milliseconds to wait for barcode</param>
    public void WaitForBarcode(int timeoutMS)
    {
      if (timeoutMS < 0)
      {
        throw new ArgumentException(Properties.Resources.mustBePostivie, "timeoutMS");
      }

      this.ReserveDevice();  // Can only scan if the device is reserved
      HCStatus ret = NativeMethods.BC_WaitForBarcode(this.mDeviceHandle, timeoutMS);
      // The scan flag is cleared before the status is checked, so a timeout or error does not also
      // issue a stop.
      this.mScanning = false;
      HandleReturnStatus(ret);
    }

    /// <summary>
    /// <para>Stop scanning for barcodes using the current scan settings.  Should be 
    /// used in concert with StartScan.  Useful when scanning for continuous barcodes.</para>
    /// </summary>
    public void StopScan()
    {
      this.ReserveDevice();  // Can only scan if the device is reserved
      HCStatus ret = NativeMethods.BC_StopScan(this.mDeviceHandle);
      // The flag is cleared whatever the stop call returns, so a failing stop is not repeated by
      // HandleReturnStatus.
      this.mScanning = false;
      HandleReturnStatus(ret);
    }


    #region Overriden Methods
    protected override string LastError
    {
      get
      {
        // Any exception while reading the error is swallowed and the empty string is returned, so
        // error reporting itself never throws.
        string deviceErrorString = "";
        try
        {
          HCStatus status;
          int sizeOfFirstArray = 0;

          // Get the size of the error string
          status = NativeMethods.BC_GetLastError(this.mDeviceHandle, IntPtr.Zero,
            ref sizeOfFirstArray);
          // The size query must answer HC_TargetTooSmall; anything else means no error text can be
          // fetched.
          if (status != HCStatus.HC_TargetTooSmall)
          {
            return "Unable to get last error";
          }

          StringBuilder tempLastError =
            new StringBuilder("", sizeOfFirstArray + 1);
          status = NativeMethods.BC_GetLastError(this.mDeviceHandle,
            tempLastError, ref sizeOfFirstArray);
          if (status != HCStatus.HC_Success)
          {
            return "Unable to get last error";
          }

          deviceErrorString = tempLastError.ToString();
        }
        catch
        {
        }
        return deviceErrorString;
      }
    }

    #endregion
    

    /// <summary>
    /// Binds to the hardware device represented by this barcode reader object.
    /// </summary>
    /// <remarks>
    /// We need to expose this function as a public method so customers that 
    /// implement a USB disconnect can still use the other barcode methods.
    /// </remarks>
    public void ReserveDevice()
    {
      // Default acquisition timeout of 30000 ms, that is 30 seconds.
      ReserveDevice(30000);
    }

    /// <summary>
    /// Binds to the hardware device represented by this barcode reader object.
    /// </summary>
    /// <param name="acquisitionTimeoutMS">Milliseconds to wait to acquire the device</param>
    /// <remarks>
    /// We need to expose this function as a public method so customers that 
    /// implement a USB disconnect can still use the other barcode methods.
    /// </remarks>
    public void ReserveDevice(int acquisitionTimeoutMS)
    {
      // Zero is allowed as a timeout; only negative values are rejected.
      if (acquisitionTimeoutMS < 0)
      {
        throw new ArgumentException(Properties.Resources.mustBePostivie, "acquisitionTimeoutMS");
      }

      // Can't scan unless we hold the lock
      if (!this.mIsReserved)
      {
        HCStatus status;
        // The second argument is only the initial capacity; the builder still holds the whole
        // friendly name.
        StringBuilder devName = new StringBuilder(this.mFriendlyName, 2);
        status = NativeMethods.BC_Reserve(devName, ref this.mDeviceHandle, acquisitionTimeoutMS);
        if (status == HCStatus.HC_Success)
        {
          // Set before HandleReturnStatus so the object matches the device state even if the call
          // throws.
          this.mIsReserved = true;
        }
        HandleReturnStatus(status);
      }

      // Apply any length constrants now that we can
      if (this.mMinLengthSet)
      {
        HCStatus ret = NativeMethods.BC_SetMinimumLen(this.mDeviceHandle, this.mMinLength);
        if (ret == HCStatus.HC_Success)
        {
          // Only set the flag to false if the value was set successfully
          this.mMinLengthSet = false;
        }
        HandleReturnStatus(ret);
      }

      if (this.mMaxLengthSet)
      {
        HCStatus ret = NativeMethods.BC_SetMaximumLen(this.mDeviceHandle, this.mMaxLength);
        if (ret == HCStatus.HC_Success)
        {
          // Only set the flag to false if the value was set successfully
          this.mMaxLengthSet = false;
        }
        HandleReturnStatus(ret);
      }
    }

    /// <summary>
    /// Private method to work with unmanaged code that will read barcodes from the
    /// barcode reader and return barcode results
    /// </summary>
    /// <returns>Barcode object list or null if no barcodes</returns>
    private Barcodes ReadBarcodes()
    {
      Barcodes barcodes = new Barcodes(this);
      HCStatus status;
      IntPtr barcodeHandle = IntPtr.Zero;

      barcodes.Clear();

      status = NativeMethods.BC_FirstBarcode(this.mDeviceHandle, ref barcodeHandle);
      // No barcodes gives null, not an empty list; callers must check for null.
      if (HCStatus.HC_NoMoreItems == status)
      {
        return null;
      }
      HandleReturnStatus(status);

      // Each handle from BC_FirstBarcode or BC_NextBarcode is read fully before the next call
      // replaces barcodeHandle.
      while (HCStatus.HC_Success == status)
      {
        Barcode temp = new Barcode();
        temp.mBcHandle = barcodeHandle;
        temp.mCode = GetBarcode(barcodeHandle);
        temp.mCodeType = GetBarcodeType(barcodeHandle, ref temp.mCodeModifier);
        temp.mBarcodeSI = GetBarcodeSI(barcodeHandle);

        // A longer identifier overrides the modifier from GetBarcodeType with the part after the
        // first two characters; e.g. "]E0" gives "0".
        if (temp.mBarcodeSI.Length > 2)
        {
            temp.mCodeModifier = temp.mBarcodeSI.Substring(2);
        }
        barcodes.Add(temp);
        status = NativeMethods.BC_NextBarcode(this.mDeviceHandle, ref barcodeHandle);
      }
      // HC_NoMoreItems ends the loop normally; any other status is raised.
      if (status != HCStatus.HC_NoMoreItems)
      {
        HandleReturnStatus(status);
      }
      return barcodes;
    }

    private string GetBarcode(IntPtr barcodeHandle)
    {
      HCStatus status;
      uint sizeOfFirstArray = 0;

      status = NativeMethods.BC_GetBarcode(this.mDeviceHandle, barcodeHandle,
        IntPtr.Zero, ref sizeOfFirstArray);
      if (status != HCStatus.HC_TargetTooSmall)
      {
        // A different error than expected
        HandleReturnStatus(status);
      }

      StringBuilder barcode =
          new StringBuilder("", (int)sizeOfFirstArray + 1);
      status = NativeMethods.BC_GetBarcode(this.mDeviceHandle, barcodeHandle, barcode,
          ref sizeOfFirstArray);
      HandleReturnStatus(status);

      return barcode.ToString();
    }

    private string GetBarcodeSI(IntPtr barcodeHandle)
    {
      HCStatus status;
      uint sizeOfFirstArray = 0;

      status = NativeMethods.BC_GetBarcodeWithSI(this.mDeviceHandle, barcodeHandle,
        IntPtr.Zero, ref sizeOfFirstArray);
      // Backends without identifier support give an empty identifier, so ReadBarcodes leaves the
      // modifier alone.
      if (status == HCStatus.HC_OperationUnsupported)
      {
        /*
          * On Scan Engine Backends that do not support the 
          * Symbology Identifier feature, BC_GetBarcodeWithSI
          * will return HC_OperationUnsupported.
          * 
          * This state should return an empty string.
          */
          return String.Empty;
      }
      if (status != HCStatus.HC_TargetTooSmall)
      {
        // A different error than expected
        HandleReturnStatus(status);
      }
      
        StringBuilder barcode =
            new StringBuilder("", (int)sizeOfFirstArray + 1);
        status = NativeMethods.BC_GetBarcodeWithSI(this.mDeviceHandle, barcodeHandle, barcode,
            ref sizeOfFirstArray);
        HandleReturnStatus(status);

        // The SI text ends with the barcode data, so removing that many trailing characters leaves
        // only the identifier; e.g. "]E0123" with data "123" gives "]E0".
        string barcodeData = GetBarcode(barcodeHandle);

        barcode.Remove(barcode.Length - barcodeData.Length, barcodeData.Length);

      return barcode.ToString();
    }
        


    private BarcodeType GetBarcodeType(IntPtr barcodeHandle, ref string modifier)
    {
      HCStatus status;
      int type = 0;
      StringBuilder codeModifier = new StringBuilder(16);

      status = NativeMethods.BC_GetBarcodeType(this.mDeviceHandle, barcodeHandle,
          ref type, codeModifier);
      HandleReturnStatus(status);
      modifier = codeModifier.ToString();

      return (BarcodeType)type;
    }


    #region BarcodeReader IDisposable Methods
    /// <summary>
    /// Release the device handle
    /// </summary>
    public override void ReleaseDevice()
    {
      // Stop scanning before releasing the lock
      if (this.mScanning)
      {
        // Status codes are ignored here so release always runs to the end.
        NativeMethods.BC_StopScan(this.mDeviceHandle);
        this.mScanning = false;
      }

      // Release the lock if not already released
      if (this.mIsReserved)
      {
        NativeMethods.BC_Release(this.mDeviceHandle);
        this.mIsReserved = false;
      }

      // Clear out other data saved for future scan settings
      this.mMinLength = 0;
      this.mMinLengthSet = false;

      this.mMaxLength = 0;
      this.mMaxLengthSet = false;

      return;
    }
    #endregion

        internal override void HandleReturnStatus(HCStatus status)
    {
      // Stop scanning before throwing an exception
      if (this.mScanning && (status != HCStatus.HC_Success))
      {
        NativeMethods.BC_StopScan(this.mDeviceHandle);
        this.mScanning = false;
      }

      // Use the parent's implementation
      base.HandleReturnStatus(status);
    }

    #region Win32 Native Method imports
    class NativeMethods
    {
      /// <summary>
      /// An empty directory prefix leaves the DLL to be found through the normal library search
      /// path.
      /// </summary>
      [DllImport(BarcodeReader._dllDir + "IntelHealthcareSDK.dll")]
      public static extern HCStatus
        BC_Reserve(
          [MarshalAs(UnmanagedType.LPWStr)]
            StringBuilder deviceFriendlyName,
          ref IntPtr readerHandle,
          int timeoutMS);

      [DllImport(BarcodeReader._dllDir + "IntelHealthcareSDK.dll")]
      public static extern HCStatus
        BC_GetSupportedTypes(
          IntPtr readerHandle,
          IntPtr typeList,
          ref uint numberOfTypes);

      /// <summary>
      /// The array overload fills the list in place; the IntPtr overload is used with IntPtr.Zero
      /// only to ask for the count.
      /// </summary>
      [DllImport(BarcodeReader._dllDir + "IntelHealthcareSDK.dll")]
      public static extern HCStatus
        BC_GetSupportedTypes(
          IntPtr readerHandle,
          Intel.Healthcare.BarcodeType[] typeList,
          ref uint numberOfTypes);

      [DllImport(BarcodeReader._dllDir + "IntelHealthcareSDK.dll")]
      public static extern HCStatus
        BC_SetScanTypes(
          IntPtr readerHandle,
          Intel.Healthcare.BarcodeType[] typeList,
          uint numberOfTypes);

      [DllImport(BarcodeReader._dllDir + "IntelHealthcareSDK.dll")]
      public static extern HCStatus
        BC_SetMinimumLen(
          IntPtr readerHandle,
          int minLength);

      [DllImport(BarcodeReader._dllDir + "IntelHealthcareSDK.dll")]
      public static extern HCStatus
        BC_SetMaximumLen(
          IntPtr readerHandle,
          int maxLength);

      [DllImport(BarcodeReader._dllDir + "IntelHealthcareSDK.dll")]
      public static extern HCStatus
        BC_StartScan(
          IntPtr readerHandle);

      [DllImport(BarcodeReader._dllDir + "IntelHealthcareSDK.dll")]
      public static extern HCStatus
        BC_WaitForBarcode(
          IntPtr readerHandle,
          int timeoutMS);

      [DllImport(BarcodeReader._dllDir + "IntelHealthcareSDK.dll")]
      public static extern HCStatus
        BC_StopScan(
          IntPtr readerHandle);

      [DllImport(BarcodeReader._dllDir + "IntelHealthcareSDK.dll")]
      public static extern HCStatus
        BC_FirstBarcode(
          IntPtr readerHandle,
          ref IntPtr barcodeHandle);

      [DllImport(BarcodeReader._dllDir + "IntelHealthcareSDK.dll")]
      public static extern HCStatus
        BC_NextBarcode(
          IntPtr readerHandle,
          ref IntPtr barcodeHandle);

      [DllImport(BarcodeReader._dllDir + "IntelHealthcareSDK.dll")]
      public static extern HCStatus
        BC_GetBarcode(
          IntPtr readerHandle, 
          IntPtr barcodeHandle, 
          IntPtr barcode,
          ref uint size);

        /// <summary>
        /// The StringBuilder must have capacity for the size returned by the IntPtr overload plus
        /// one.
        /// </summary>
        [DllImport(BarcodeReader._dllDir + "IntelHealthcareSDK.dll")]
        public static extern HCStatus
        BC_GetBarcode(
          IntPtr readerHandle, 
          IntPtr barcodeHandle, 
          [MarshalAs(UnmanagedType.LPWStr)]
          StringBuilder barcode,
          ref uint size);

        [DllImport(BarcodeReader._dllDir + "IntelHealthcareSDK.dll")]
        public static extern HCStatus
            BC_GetBarcodeWithSI(
              IntPtr readerHandle,
              IntPtr barcodeHandle,
              IntPtr barcode,
              ref uint size);


        [DllImport(BarcodeReader._dllDir + "IntelHealthcareSDK.dll")]
        public static extern HCStatus
            BC_GetBarcodeWithSI(
              IntPtr readerHandle,
              IntPtr barcodeHandle,
              [MarshalAs(UnmanagedType.LPWStr)]
              StringBuilder barcode,
              ref uint size);

        [DllImport(BarcodeReader._dllDir + "IntelHealthcareSDK.dll")]
      public static extern HCStatus
        BC_GetBarcodeType(
          IntPtr readerHandle, 
          IntPtr barcodeHandle, 
          ref int type,
          [MarshalAs(UnmanagedType.LPWStr)]
            StringBuilder modifier);

      [DllImport(BarcodeReader._dllDir + "IntelHealthcareSDK.dll")]
      public static extern HCStatus
        BC_GetLastError(
          IntPtr readerHandle,
          IntPtr deviceLastError,
          ref int size);

      [DllImport(BarcodeReader._dllDir + "IntelHealthcareSDK.dll")]
      public static extern HCStatus
        BC_GetLastError(
          IntPtr readerHandle,
          [MarshalAs(UnmanagedType.LPWStr)] StringBuilder deviceLastError,
          ref int size);

      [DllImport(BarcodeReader._dllDir + "IntelHealthcareSDK.dll")]
      public static extern HCStatus
        BC_Release(
          IntPtr readerHandle);
    }
    #endregion

  }
  #endregion
}
