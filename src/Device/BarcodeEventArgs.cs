/*
 * Carries the BarcodeReader that raised an event to its handlers through a read-only property;
 * only code in this assembly can construct one.
 */
using System;
using Intel.Healthcare.Device;

namespace Intel.Healthcare.Device
{/// <summary>
/// This class provides information to BarcodeReader event handlers.
/// </summary>
    public class BarcodeEventArgs : EventArgs
    {
        private BarcodeReader barcodeReader;

        /// <summary>
        /// The reader is stored as given, with no null check.
        /// </summary>
        internal BarcodeEventArgs(BarcodeReader barcodeReader)
        {
            this.barcodeReader = barcodeReader;
        }

        public BarcodeReader BarcodeReader
        {
            get
            {
                return barcodeReader;
            }
        }
    }
}
