using System;
using Intel.Healthcare.Properties;
using Intel.Healthcare.Exception;

namespace Intel.Healthcare.Device
{
    /// <summary>
    /// Contains the handle used on platforms by the native SDK.  Since
    /// .NET does not share handles between all managed objects with the
    /// same type, we have to keep track of them in a proxy object.
    /// </summary>
    /// <remarks>Normal users should never have to access this struct directly.</remarks>
    public struct HCHandle
    {
        /// <summary>
        /// Holds only a copy of the pointer. Creating or copying an HCHandle neither acquires nor
        /// releases the device.
        /// </summary>
        private IntPtr mHandle;

        /// <summary>
        /// Create the handle
        /// </summary>
        /// <param name="val">the pointer to be stored as the handle.</param>
        public HCHandle(IntPtr val)
        {
            this.mHandle = val;
        }

        /// <summary>
        /// Gets the raw memory pointer to the native handle.
        /// </summary>
        /// <remarks>Normal users should never have to access this member directly.</remarks>
        public IntPtr rawHandle
        {
            get { return mHandle; }
        }
    }

    /// <summary>
	/// The abstract base class for all SDK Devices.
	/// </summary>
	public abstract class Device : IDisposable
    {
        private bool mIsDisposed = false;

        /// <summary>
        /// Zero until a handle is obtained. The raw-handle constructor sets it together with the
        /// reserved flag.
        /// </summary>
        internal IntPtr mDeviceHandle = IntPtr.Zero;
        internal bool mIsReserved = false;

		internal string mFriendlyName = "";
		private string mDeviceType = "";

        /// <summary>
        /// The last SDK error or null.
        /// </summary>
        protected abstract string LastError
        {
            get;
        }

		// pass device type as string
        /// <summary>
        /// Constructs a Device object.
        /// </summary>
        /// <param name="deviceType"> Device type - Used for error reporting.</param>
        /// <param name="friendlyName">Name of the device as shown on the Device Manager.</param>
		protected Device(string deviceType, string friendlyName)
        {
			mDeviceType = deviceType;
			mFriendlyName = friendlyName;
		}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceType">Device type - Used for error reporting.</param>
        /// <param name="deviceHandle">The raw handle for the device.</param>
        protected Device(string deviceType, IntPtr deviceHandle)
        {
			mDeviceType = deviceType;
            mDeviceHandle = deviceHandle;
			// A device built from an existing handle counts as already reserved.
			mIsReserved = true;
		}

        internal HCHandle deviceHandle
        {
            // A new wrapper is built on each access, so it always reflects the current
            // mDeviceHandle.
            get { return new HCHandle(mDeviceHandle); }
        }

        /// <summary>
        /// Every status maps to an exception; only HC_Success returns normally. Callers that expect
        /// some other status, such as HC_TargetTooSmall during a size query, must filter it out
        /// before calling.
        /// </summary>
        internal virtual void HandleReturnStatus(HCStatus status)
        {
            switch (status)
            {
                case HCStatus.HC_DeviceUnresponsive:
                    throw new TimeoutException(
                        String.Format(Resources.deviceUnresponsiveExceptionMessage, mDeviceType, this.LastError));
                case HCStatus.HC_InvalidDeviceState:
                    throw new InvalidOperationException(
                        String.Format(Resources.invalidDeviceStateExceptionMessage, mDeviceType, this.LastError));
                case HCStatus.HC_OperationInterrupted:
                    throw new OperationCanceledException(
                        String.Format(Resources.operationInterruptedExceptionMessage, mDeviceType, this.LastError));
                case HCStatus.HC_OperationTimedOut:
					throw new TimeoutException(
						String.Format(Resources.operationTimedOutExceptionMessage, mDeviceType, this.LastError));
                case HCStatus.HC_InvalidHandle:
                    throw new TimeoutException(
                        String.Format(Resources.reservationTimedOutExceptionMessage, mDeviceType, this.LastError));
                case HCStatus.HC_OperationUnsupported:
                    throw new NotSupportedException(
                        String.Format(Resources.operationUnsupportedExceptionMessage, mDeviceType, this.LastError));
                case HCStatus.HC_ReservationTimedOut:
					throw new TimeoutException(
						String.Format(Resources.reservationTimedOutExceptionMessage, mDeviceType, this.LastError));
				case HCStatus.HC_DeviceNotFound:
					throw new DeviceNotFoundException(
						String.Format(Resources.deviceNotFoundExceptionMessage, mDeviceType, this.LastError));
				case HCStatus.HC_InvalidParameter:
					throw new ArgumentException(
						String.Format(Resources.invalidParameterExceptionMessage, mDeviceType, this.LastError));
				case HCStatus.HC_TargetTooSmall:
					throw new IndexOutOfRangeException(
						String.Format(Resources.targetTooSmallExceptionMessage, mDeviceType, this.LastError));
				// This message takes no format arguments, so the device type and LastError are not
				// included.
				case HCStatus.HC_NoMoreItems:
					throw new InvalidOperationException(
						String.Format(Resources.noMoreItemsOnWriteTag));
                // The default label shares this branch, so any status not listed here becomes a
                // plain System.Exception.
                case HCStatus.HC_Error:
                default:
                    throw new System.Exception(
                        String.Format(Resources.healthcareExceptionMessage, mDeviceType, this.LastError));
                // Case order does not matter in a switch. This is the only path that returns.
                case HCStatus.HC_Success:
                    break;
            }
        }

        /// <summary>
        /// Disposes the device.  Called from the destructor.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // The guard makes repeated Dispose calls release the device only once.
            if (!mIsDisposed)
            {
                try
                {
                    // This runs whether or not disposing is true, including from the finalizer. So
                    // ReleaseDevice must not depend on other managed objects that may already be
                    // finalized.
                    ReleaseDevice();
                }
                catch
                {
                    // Failed?! Oh well. We're in the dispose handler already,
                    // so we're not going to make matters worse by refusing
                    // to continue.
                }
            }
            // Set even when ReleaseDevice threw, so a failed release is never retried.
            mIsDisposed = true;
        }
        /// <summary>
        /// Releases the native device handle.
        /// </summary>
        public abstract void ReleaseDevice();


        /// <summary>
        /// Destructor for the device - releases the device handle.
        /// </summary>
        ~Device()
        {
            Dispose(false);
        }

        /// <summary>
        /// Disposes device
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose the finalizer is skipped, since release has already run.
            GC.SuppressFinalize(this);
        }
	}
}
