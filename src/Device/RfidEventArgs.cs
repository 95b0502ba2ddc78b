using System;
using Intel.Healthcare.Device;

namespace Intel.Healthcare.Device
{
    /// <summary>
    /// This class provides information to RfidReader event handlers.
    /// </summary>
    public class RfidEventArgs : EventArgs
    {
        private RfidReader rfidReader;

        /// <summary>
        /// Only the library creates these; the RfidReader property returns the same reader passed
        /// here.
        /// </summary>
        internal RfidEventArgs(RfidReader rfidReader)
        {
            this.rfidReader = rfidReader;
        }

        public RfidReader RfidReader
        {
            get
            {
                return rfidReader;
            }
        }
    }
}
