using System;

namespace Intel.Healthcare.Device
{
  /// <summary>
  /// Various status codes that results as a result of API call
  /// </summary>
  internal enum HCStatus
  {
    /// <summary>
    /// Operation was successful
    /// </summary>
    HC_Success = 0,

    /// <summary>
    /// Generic Error
    /// </summary>
    HC_Error = -20,

    /// <summary>
    /// Out Of Memory
    /// </summary>
    HC_OutOfMemoryError = 100,

    /// <summary>
    /// Device did not respond to a command
    /// </summary>
    HC_DeviceUnresponsive = -110,

    /// <summary>
    /// Operation was interrupted, usually by a signal.
    /// </summary>
    HC_OperationInterrupted = -120,

    /// <summary>
    /// Operation timed out while waiting for results.
    /// </summary>
    HC_OperationTimedOut = -130,

    /// <summary>
    /// Hardware might have failed
    /// </summary>
    HC_InvalidDeviceState = -140,

    /// <summary>
    /// Allocated Buffer is too small
    /// </summary>
    HC_TargetTooSmall = -150,

    /// <summary>
    /// No more barcode or rfid tags in the iterator, 
    /// or no more news in the news iterator.
    /// </summary>
    HC_NoMoreItems = -160,

    /// <summary>
    /// Invalid handle supplied by the user
    /// </summary>
    HC_InvalidHandle = -170,

    /// <summary>
    /// Acquisition timed out
    /// </summary>
    HC_ReservationTimedOut = -260,

    /// <summary>
    /// Device not found
    /// </summary>
    HC_DeviceNotFound = -230,

    /// <summary>
    /// Health Call Config file not found
    /// </summary>
    HC_CFGFileNotFound = -180,

    /// <summary>
    /// Requested configuration parameter was not found
    /// </summary>
    HC_ParamNotFound = -190,

    /// <summary>
    /// Returned by BC_GetBarcodeWithSI when the backend has no symbology identifier; the barcode
    /// reader treats this as an empty identifier.
    /// </summary>
    HC_OperationUnsupported = -210,
    HC_InvalidParameter = -220,
    HC_ServiceCommunicationFailed = -240,
    HC_InvalidOperation = -250
  }
}
