using System;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.InteropServices;

using Intel.Healthcare.Device;
using Intel.Healthcare.Properties;

namespace Intel.Healthcare.Device
{
    /// <summary>
    /// The Radio Frequency device class.
    /// </summary>
    public class RfidReader : Device
    {        
        const string _dllDir = "";
 
        /// <summary>
        /// Settings changed while the device is unreserved are kept here, each with a matching
        /// ...Set flag, and ReserveDevice pushes them to the device. These initial values are the
        /// ones ReleaseDevice restores.
        /// </summary>
        private bool mPreReadTagData = true;
        private bool mPreReadTagDataSet = false;
        private byte[] mEndOfDataMarker = null;
        private bool mEndOfDataMarkerSet = false;
        private int mReadRangeStart = 0;
        private int mReadRangeLength = 0;
        private bool mReadRangeSet = false;
        /// <summary>
        /// True only between a successful StartScan and the next wait, stop, failed call or
        /// release. It decides whether a stop is sent.
        /// </summary>
        private bool mScanning = false;

        /// <summary>
        /// This class contains all the dll function imports.
        /// </summary>
        private class NativeMethods
        {
            /// <summary>
            /// LPWStr passes the friendly name to the SDK as a UTF-16 string.
            /// </summary>
            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus RF_Reserve([MarshalAs(UnmanagedType.LPWStr)] StringBuilder deviceFriendlyName,
                                         ref IntPtr readerHandle,
                                          int timeoutMS);
            /// <summary>
            /// This IntPtr overload lets the first call pass IntPtr.Zero to learn the protocol
            /// count before any array is allocated.
            /// </summary>
            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus RF_GetSupportedProtocols(IntPtr readerHandle,
                                                        IntPtr protocolList,
                                                        ref uint protocolCount);
            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus RF_GetSupportedProtocols(IntPtr readerHandle,
                                                        RfidProtocol[] protocolList,
                                                        ref uint protocolCount);
            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus RF_SetScanProtocols(IntPtr readerHandle,
                                                   RfidProtocol[] protocolList,
                                                   uint protocolCount);
            /// <summary>
            /// U1 marshals the bool as one byte rather than the default four-byte Win32 BOOL.
            /// </summary>
            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus RF_SetPreReadMode(IntPtr readerHandle,
                                                 [MarshalAs(UnmanagedType.U1)]bool preReadMode);

            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus RF_SetEndOfDataMarker(IntPtr readerHandle,
                                                     byte[] pattern,
                                                     uint sizeBytes);
            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus RF_SetDataReadRange(IntPtr readerHandle,
                                                   int firstByte,
                                                   int length);
            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus RF_WriteTagData(IntPtr readerHandle,
                                               IntPtr tagHandle,
                                               byte[] data,
                                               int sizeBytes,
                                               int firstByte);
            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus RF_StartScan(IntPtr readerHandle);

            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus RF_WaitForTag(IntPtr readerHandle,
                                             int timeoutMS);

            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus RF_StopScan(IntPtr readerHandle);

            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus RF_FirstTag(IntPtr readerHandle,
                                           ref IntPtr tagHandle);
            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus RF_NextTag(IntPtr readerHandle,
                                          ref IntPtr tagHandle);
            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus RF_GetTagId(IntPtr readerHandle,
                                           IntPtr tagHandle,
                                           [MarshalAs(UnmanagedType.LPWStr)]StringBuilder tagID,
                                           ref uint size);
            /// <summary>
            /// Used for the size query with IntPtr.Zero; the StringBuilder overload above receives
            /// the text.
            /// </summary>
            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus RF_GetTagId(IntPtr readerHandle,
                                           IntPtr tagHandle,
                                           IntPtr tagID,
                                           ref uint size);
            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus RF_GetTagData(IntPtr readerHandle,
                                             IntPtr tagHandle,
                                             byte[] tagData,
                                             ref uint size);
            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus RF_GetTagData(IntPtr readerHandle,
                                             IntPtr tagHandle,
                                             IntPtr tagData,
                                             ref uint size);
            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus RF_GetTagProtocol(IntPtr readerHandle,
                                                 IntPtr tagHandle,
                                                 ref RfidProtocol protocol);
            /// <summary>
            /// Pointer overload for the size query; the StringBuilder overload below receives the
            /// message.
            /// </summary>
            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus RF_GetLastError(IntPtr readerHandle,
                                               IntPtr deviceLastError,
                                               ref int size);
            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus RF_GetLastError(IntPtr readerHandle,
                                               [MarshalAs(UnmanagedType.LPWStr)]StringBuilder deviceLastError,
                                               ref int size);

            [DllImport("IntelHealthcareSDK.dll")]
            public static extern HCStatus RF_Release(IntPtr readerHandle);
        }

        public RfidReader()
            : base("Rfid Reader", "")//Not user definable
        {
            
        }

        public RfidReader(String friendlyName)
            : base("Rfid Reader", friendlyName)
        {
            mFriendlyName = friendlyName;
        }

        internal RfidReader(IntPtr rfidDevice)
            : base("Rfid Reader", rfidDevice)//Only within assembly constructor
        {
            mFriendlyName = "Unknown RFID Device";
        }

        /// <summary>
        /// Returns the RfidTags read in the current scan session.
        /// * The device must be reserved before performing any tag reads.
        /// * This function returns null if the device is not reserved or no tags are in the field of view
        /// </summary>
        public RfidTags RfidTags
        {
            get
            {
                // Unlike the other members this does not reserve the device, so an unreserved
                // reader yields null rather than an empty collection.
                if (!mIsReserved) return null;
            
                return ReadTags();
            }
        }

        /// <summary>
        /// Returns a list of RfidProtocol objects that are currently supported by the underlying device.
        /// * This will include protocols that are both active and inactive.
        /// * This function will cause the device to become reserved if it is not already reserved.
        /// </summary>
        public RfidProtocols SupportedProtocols
        {
            get
            {
                HCStatus status;
                uint size = 0;
                RfidProtocols protocols = new RfidProtocols();

                //Reserve the reader in case it isn't already
                ReserveDevice();

                // Size query: HC_TargetTooSmall is the expected answer and leaves the count in
                // size. Any other status goes to HandleReturnStatus.
                status = NativeMethods.RF_GetSupportedProtocols(mDeviceHandle, IntPtr.Zero, ref size);
                if (status != HCStatus.HC_TargetTooSmall)
                    HandleReturnStatus(status);


                // A reported size of 3 gives a three-element array. The copy loop uses size as
                // returned by the second call.
                RfidProtocol[] protocolList = new RfidProtocol[size];

                status = NativeMethods.RF_GetSupportedProtocols(mDeviceHandle, protocolList, ref size);
                if (status != HCStatus.HC_Success)
                    HandleReturnStatus(status);

                for (uint x = 0; x < size; x++)
                {
                    protocols.Add(protocolList[x]);
                }
                return protocols;
            }

        }

        /// <summary>
        /// Sets the specified protocols to read tags.
        /// * This function causes the device to become reserved if it is not already reserved.
        /// </summary>
        public RfidProtocols ScanProtocols
        {
            set
            {
                // Null is rejected, but an empty collection is sent with a count of zero.
                if (value == null)
                {
                    throw new ArgumentException(Resources.cannotBeNull, "value");
                }

                HCStatus status;
                // The SDK call takes a plain array, so the collection is copied element by
                // element.
                RfidProtocol[] protocols = new RfidProtocol[value.Count];

                //Reserve the reader in case it isn't already
                ReserveDevice();

                //Convert List into an array for the call to the SDK
                for (int x = 0; x < value.Count; x++)
                {
                    protocols[x] = value[x];
                }

                status = NativeMethods.RF_SetScanProtocols(mDeviceHandle, protocols, (uint)value.Count);
                HandleReturnStatus(status);
            }
        }

        /// <summary>
        /// Sets whether the device will automatically pre-read the tag's data as the tags enter the field of view.
        /// The pre-read mode operates to reduce perceived tag read time in range passage-type applications by attempting to read
        /// tag data immediately upon entering the field of view.
        /// If the device is not reserved, the setting is applied when it is reserved.
        /// 
        /// Scan Option:
        ///   * true: Perform pre-read on tags, the tag data is read together with the tags.
        /// * false: Do not perform pre-read, no tag data is returned with the tags.
        /// </summary>
        public bool PreReadMode
        {
            set
            {
                // The value is stored first so that ReserveDevice can replay it when the device is
                // not reserved yet.
                mPreReadTagData = value;
                if (mIsReserved)
                {
                    // The pending flag is cleared only when the device accepted the value;
                    // otherwise it keeps its earlier state.
                    HCStatus status = NativeMethods.RF_SetPreReadMode(mDeviceHandle, mPreReadTagData);

                    //Clear flag if just set
                    if (status == HCStatus.HC_Success)
                        mPreReadTagDataSet = false;

                    HandleReturnStatus(status);
                }
                else
                {
                    // This is applied by the next ReserveDevice call, which most operations make
                    // first.
                    mPreReadTagDataSet = true;
                }
            }
        }

        /// <summary>
        /// Set the end of data marker.
        /// The marker is a variable sized byte array of any length.
        /// Reads of the tag data will terminate at the specified pattern. <br></br>
        /// EndDataMarker is set to null by default so it is disabled.
        /// </summary>
        public byte[] EndOfDataMarker
        {
            set
            {
                mEndOfDataMarker = value;
                if (mIsReserved)
                {
                    HCStatus status;
                    // A null marker is sent with a size of zero, which disables the marker.
                    if(mEndOfDataMarker == null)
                        status = NativeMethods.RF_SetEndOfDataMarker(mDeviceHandle, mEndOfDataMarker, 0);
                    else
                        status = NativeMethods.RF_SetEndOfDataMarker(mDeviceHandle, mEndOfDataMarker, (uint)mEndOfDataMarker.Length);

                    //Clear flag if just set
                    if (status == HCStatus.HC_Success)
                        mEndOfDataMarkerSet = false;

                    HandleReturnStatus(status);
                }
                else
                {
                    mEndOfDataMarkerSet = true;
                }
            }
        }

        /// <summary>
        /// Set the starting location to read the tag data for all returned tags.
        /// Default is 0, it can any integer value greater than or equal to zero.
        /// This setting is used in conjunction with RfidReader.DataReadLength.
        /// e.g.  Setting DataReadStart to 0 and DataReadLength to 32 will read the first 32 bytes in the tag data.<br></br>
        /// e.g.  Setting DataReadStart to 0 and DataReadLength to 14 will read the first 14 bytes in the tag data. <br></br>
        /// If the device is not reserved, the setting is applied when it is reserved.
        /// </summary>
        public int DataReadStart
        {
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException(Resources.mustBePostivie, "value");
                }
                mReadRangeStart = value;

                if (mIsReserved)
                {
                    // Start and length always go to the device together, so setting one resends
                    // the current value of the other. For example, DataReadStart = 4 after
                    // DataReadLength = 16 sends (4, 16).
                    HCStatus status = NativeMethods.RF_SetDataReadRange(mDeviceHandle, mReadRangeStart, mReadRangeLength);

                    //Clear flag if just set
                    if (status == HCStatus.HC_Success)
                        mReadRangeSet = false;

                    HandleReturnStatus(status);
                }
                else
                {
                    mReadRangeSet = true;
                }
            }
        }

        /// <summary>
        /// Set the number of bytes to read of the tag data for all returned tags.
        /// Default is 0, it can any integer value greater than or equal to zero.
        /// This value is used in conjunction with RfidReader.DataReadStart.
        /// e.g.  Setting DataReadStart to 0 and DataReadLength to 32 will read the first 32 bytes in the tag data.<br></br>
        /// e.g.  Setting DataReadStart to 0 and DataReadLength to 14 will read the first 14 bytes in the tag data. <br></br>
        /// If the device is not reserved, the setting is applied when it is reserved.
        /// </summary>
        public int DataReadLength
        {
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException(Resources.mustBePostivie, "value");
                }
                mReadRangeLength = value;

                if (mIsReserved)
                {
                    // This sends the same (start, length) pair as DataReadStart.
                    HCStatus status = NativeMethods.RF_SetDataReadRange(mDeviceHandle, mReadRangeStart, mReadRangeLength);

                    //Clear flag if just set
                    if (status == HCStatus.HC_Success)
                        mReadRangeSet = false;

                    HandleReturnStatus(status);
                }
                else
                {
                    mReadRangeSet = true;
                }
            }
        }
        
        /// <summary>
        /// Locks access to the device for current use so no other application can use the device.<br></br>
        /// Timeout is set to 30000ms
        /// </summary>
        public void ReserveDevice()
        {
            // The default acquisition wait is 30000 ms, that is 30 seconds.
            ReserveDevice(30000);
        }

        /// <summary>
        /// Locks access to the device for current use so no other application can use the device.<br></br>
        /// * Acquisition timeout sets the amount of time to wait for the specified device to become available.
        /// </summary>
        /// <param name="acquisitionTimeoutMS">The time in milliseconds to wait for the RFID device to become available.</param>
        public void ReserveDevice(int acquisitionTimeoutMS)
        {
            // Zero is accepted; only negative waits are rejected.
            if (acquisitionTimeoutMS < 0)
            {
                throw new ArgumentException(Resources.mustBePostivie, "acquisitionTimeoutMS");
            }

            HCStatus status;

            //Reserve
            if (!mIsReserved)
            {
                StringBuilder deviceName = new StringBuilder(mFriendlyName, 2);

                // mDeviceHandle is filled in by this call. mIsReserved is set only on success, and
                // before HandleReturnStatus runs.
                status = NativeMethods.RF_Reserve(deviceName, ref mDeviceHandle, acquisitionTimeoutMS);

                //Set flag if just reserved
                if (status == HCStatus.HC_Success)
                    mIsReserved = true;

                HandleReturnStatus(status);
            }
            
            //Check for conflicting settings and apply them if any exist
    
            if(mPreReadTagDataSet)
            {
                // Pending settings are replayed on every call, even when the device was already
                // reserved, and only once a handle exists.
                status = NativeMethods.RF_SetPreReadMode(mDeviceHandle, mPreReadTagData);

                //Clear flag if just set
                if (status == HCStatus.HC_Success)
                    mPreReadTagDataSet = false;

                HandleReturnStatus(status);
            }
            
            if(mEndOfDataMarkerSet)
            {
                if(mEndOfDataMarker == null)
                    status = NativeMethods.RF_SetEndOfDataMarker(mDeviceHandle, mEndOfDataMarker, 0);
                else
                    status = NativeMethods.RF_SetEndOfDataMarker(mDeviceHandle, mEndOfDataMarker, (uint)mEndOfDataMarker.Length);

                //Clear flag if just set
                if (status == HCStatus.HC_Success)
                    mEndOfDataMarkerSet = false;

                HandleReturnStatus(status);
            }

            if(mReadRangeSet)
            {
                // The range is replayed as one pair, whichever of the two setters was used.
                status = NativeMethods.RF_SetDataReadRange(mDeviceHandle, mReadRangeStart, mReadRangeLength);

                //Clear flag if just set
                if (status == HCStatus.HC_Success)
                    mReadRangeSet = false;

                HandleReturnStatus(status);
            }
        }

        /// <summary>
        /// Enables the RFID reader device to start scanning for tags.
        /// * This reserves the device if it is not already reserved.
        /// </summary>
        public void StartScan()
        {
            // Reserving first also pushes any pending settings before the scan begins.
            ReserveDevice();

            HCStatus status = NativeMethods.RF_StartScan(mDeviceHandle);

            // The status is checked before mScanning is set, so a failed start never triggers the
            // stop in HandleReturnStatus.
            HandleReturnStatus(status);

            if (status == HCStatus.HC_Success)
                mScanning = true;
        }

        /// <summary>
        /// Blocks until a tag is read over the RFID reader device.  Hundreds of milliseconds are required to read
        /// a tag because of the anti-collision algorithms defined by the EPCglobal standard.
        /// After calling this function, use RfidTags to get the tags read.
        /// </summary>
        /// <param name="timeoutMS">The  maximum time in milliseconds to wait for an RFID tag to be read at which point it will timeout.</param>
        public void WaitForTag(int timeoutMS)
        {
            if (timeoutMS < 0)
            {
                throw new ArgumentException(Resources.mustBePostivie, "timeoutMS");
            }

            HCStatus status;

            //Reserve the reader in case it isn't already
            ReserveDevice();

            // A timeout of zero is passed through unchanged.
            status = NativeMethods.RF_WaitForTag(mDeviceHandle, timeoutMS);

            // The flag is cleared whatever the outcome and before HandleReturnStatus, so an error
            // here does not send a further stop.
            mScanning = false;

            HandleReturnStatus(status);
        }

        /// <summary>
        /// Stops the RFID reader device from scanning for tags.
        /// </summary>
        public void StopScan()
        {
            //Reserve the reader in case it isn't already
            ReserveDevice();

            HCStatus status = NativeMethods.RF_StopScan(mDeviceHandle);

            // The flag is cleared before the status is handled, so a failing stop is not repeated
            // by HandleReturnStatus.
            mScanning = false;

            HandleReturnStatus(status);
        }

        protected override string LastError
        {
            get
            {
                String error = "";
                try
                {
                    HCStatus status;
                    int errorSize = 0;

                    //Get error size
                    status = NativeMethods.RF_GetLastError(mDeviceHandle,
                                                                  IntPtr.Zero,
                                                                  ref errorSize);
                    // Only HC_TargetTooSmall means errorSize now holds the needed length; anything
                    // else gives a fixed message, not an exception. The buffer gets one extra
                    // character, so a size of 40 gives a capacity of 41.
                    if (status != HCStatus.HC_TargetTooSmall)
                    {
                        return "Unable to get last error";
                    }

                    //Allocate
                    StringBuilder em = new StringBuilder("", errorSize + 1);

                    //Now get error
                    status = NativeMethods.RF_GetLastError(mDeviceHandle,
                                                                  em,
                                                                  ref errorSize);
                    if (status != HCStatus.HC_Success)
                    {
                        return "Unable to get last error";
                    }

                    error = em.ToString();
                
                }
                catch { }
                // Any exception in the two calls leaves the result as an empty string, so reading
                // this property does not throw.
                return error;
            }
        }

        /// <summary>
        /// Writes tag data to the tag, starting at the first byte.
        /// </summary>
        /// <param name="tag">In This is the tag that will be handled.</param>
        /// <param name="data">In This is the data to be written to the tag.</param>
        public void WriteTagData(RfidTag tag, byte[] data)
        {
            // With an offset of 0 the data is written from the first byte of the tag.
            WriteTagData(tag, data, 0);
        }

        /// <summary>
        /// Writes tag data to the tag.<br></br>
        /// The start position is specified as a parameter to the function.
        /// </summary>
        /// <param name="tag">In This is the tag that will be handled.</param>
        /// <param name="data">In This is the data to be written to the tag.</param>
        /// <param name="startPosition">In This is the starting position to write the data at.</param>
        public void WriteTagData(RfidTag tag, byte[] data, int startPosition)
        {
            // Both argument checks run before reserving, so bad arguments never reach the device.
            if (startPosition < 0)
            {
                throw new ArgumentException(Resources.mustBePostivie, "startPosition");
            }

            if (data == null)
            {
                throw new ArgumentException(Resources.cannotBeNull, "data");
            }

            //Reserve the reader in case it isn't already
            ReserveDevice();

            // The whole array is written: 4 bytes at startPosition 8 cover tag bytes 8 to 11. An
            // empty array is sent with a size of 0.
            HCStatus status = NativeMethods.RF_WriteTagData(mDeviceHandle, tag.mTagHandle, data, data.Length, startPosition);
            HandleReturnStatus(status);
        }
        
        /// <summary>
        /// Method used to handle the read tags and return a list object
        /// </summary>
        RfidTags ReadTags()
        {
            // Each call builds a new collection; tags are not cached between reads.
            RfidTags tags = new RfidTags(this);
            HCStatus status;
            IntPtr tagHandle = IntPtr.Zero;

            tags.Clear();
            status = NativeMethods.RF_FirstTag(mDeviceHandle, ref tagHandle);

            // When no tag is in the field this returns null rather than an empty collection,
            // matching the RfidTags property.
            if (HCStatus.HC_NoMoreItems == status)
            {
                return null;
            }
            HandleReturnStatus(status);

            // Each tag's ID, protocol and data are read before moving on, and the tag records the
            // read range that is current at that moment.
            while (status == HCStatus.HC_Success)
            {                
                //add to list
                tags.Add(new RfidTag(this, tagHandle, GetTagId(tagHandle), GetTagProtocol(tagHandle), GetTagData(tagHandle), mReadRangeStart, mReadRangeLength));
                status = NativeMethods.RF_NextTag(mDeviceHandle, ref tagHandle);
                
            }
            // HC_NoMoreItems is the normal end of the list; any other status is treated as an
            // error.
            if (status != HCStatus.HC_NoMoreItems)
            {
                HandleReturnStatus(status);
            }
   

            return tags;
        }

        /// <summary>
        /// Method to get the tag Id of an already read tag.
        /// </summary>
        /// <param name="tagHandle">The handle to the tag that's been read.</param>
        private string GetTagId(IntPtr tagHandle)
        {
            HCStatus status;
            uint tagIDSize = 0;
            // Size query with IntPtr.Zero; HC_TargetTooSmall is the expected answer.
            status = NativeMethods.RF_GetTagId(mDeviceHandle, tagHandle, IntPtr.Zero, ref tagIDSize);

            if (status != HCStatus.HC_TargetTooSmall)
            {
                HandleReturnStatus(status);
            }

            // One character beyond the reported size is reserved, so a size of 24 gives a capacity
            // of 25.
            StringBuilder tagID = new StringBuilder("", (int)tagIDSize + 1);
            status = NativeMethods.RF_GetTagId(mDeviceHandle, tagHandle, tagID, ref tagIDSize);

            HandleReturnStatus(status);

            return tagID.ToString();
        }

        /// <summary>
        /// Method to get the Data from a tag that's already been read.
        /// </summary>
        /// <param name="tagHandle">The handle to the tag that's been read.</param>
        private byte[] GetTagData(IntPtr tagHandle)
        {
            HCStatus status;
            uint tagDataSize = 0; 

            // Without pre-read no data is fetched and the tag gets null, not an empty array.
            if (mPreReadTagData)
            {
                status = NativeMethods.RF_GetTagData(mDeviceHandle, tagHandle, IntPtr.Zero, ref tagDataSize);
                if (status != HCStatus.HC_TargetTooSmall)
                {
                    HandleReturnStatus(status);
                }

                // A reported size of zero gives an empty array.
                byte[] tagData = new byte[tagDataSize];
                status = NativeMethods.RF_GetTagData(mDeviceHandle, tagHandle, tagData, ref tagDataSize);
                HandleReturnStatus(status);

                return tagData;
            }
            return null;
            
        }

        /// <summary>
        /// Method to get the protocol for a tag if read.
        /// </summary>
        /// <param name="tagHandle">The handle to the tag that's been read.</param>
        private RfidProtocol GetTagProtocol(IntPtr tagHandle)
        {
            HCStatus status;
            RfidProtocol protocol = RfidProtocol.None;

            status = NativeMethods.RF_GetTagProtocol(mDeviceHandle , tagHandle, ref protocol);
            HandleReturnStatus(status);

            return protocol;
        }

        /// <summary>
        /// Stops any scan, releases the reservation on the device and resets the settings to their defaults.
        /// </summary>
        public override void ReleaseDevice()
        {
            //Stop scanning in case it wasn't stopped explicitly
            if (mScanning)
            {
                // Return codes are ignored here, so the release and the reset below always run.
                NativeMethods.RF_StopScan(mDeviceHandle);
                mScanning = false;
            }

            //Release Reader in case it wasn't released explicitly
            if (mIsReserved)
            {
                NativeMethods.RF_Release(mDeviceHandle);
                mIsReserved = false;
            }

            //Reset settings to defaults
            mPreReadTagData = true;
            // These match the field initialisers, so a released reader behaves like a newly built
            // one.
            mPreReadTagDataSet = false;
            mEndOfDataMarker = null;
            mEndOfDataMarkerSet = false;
            mReadRangeStart = 0;
            mReadRangeLength = 0;
            mReadRangeSet = false;
        }

        /// <summary>
        /// Handles here for stopping the scan on error
        /// </summary>
        /// <param name="status">Current HcStatus</param>
        internal override void HandleReturnStatus(HCStatus status)
        {
            // The stop's own status is not checked, and the flag is cleared before base handling,
            // so it stays false even if that throws.
            if (mScanning && status != HCStatus.HC_Success)
            {
                NativeMethods.RF_StopScan(mDeviceHandle);
                mScanning = false;
            }

            base.HandleReturnStatus(status);
        }
    }
}
