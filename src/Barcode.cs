using System;
using Intel.Healthcare.Device;
using Intel.Healthcare.Properties;

namespace Intel.Healthcare
{
    /// <summary>
    /// The barcode class.
    /// This class belongs to an object referenced in the sub barcode object.
    /// </summary>
    public class Barcode
    {
        /// <summary>
        /// These fields are set only inside the assembly. The strings start empty so that Equals
        /// can call Equals on them.
        /// </summary>
        internal BarcodeReader mReader = null;
        internal BarcodeType mCodeType;
        internal IntPtr mBcHandle = IntPtr.Zero;
        internal String mBarcodeSI = "";
        internal String mCode = "";
        internal String mCodeModifier = "";

        internal Barcode()
        {
            
        }

        public override int GetHashCode()
        {
            // Only the handle is used. Equals also requires equal handles, so equal barcodes
            // always hash alike.
            return mBcHandle.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // This is an exact type match, so a subclass instance never equals a Barcode.
            if (obj == null || GetType() != obj.GetType())
                return false;

            Barcode b = (Barcode)obj;
            // The code type is not compared, and the reader is compared by reference.
            return mReader == b.mReader &&
                mBcHandle == b.mBcHandle &&
                mBarcodeSI.Equals(b.mBarcodeSI) &&
                mCode.Equals(b.mCode) &&
                mCodeModifier.Equals(b.mCodeModifier);
        }

        /// <summary>
        /// This read-only property returns the value of the barcode. 
        /// </summary>
        public String Value
        {
            get
            {
                return mCode;
            }
        }

        /// <summary>
        /// This read-only property returns the AIM SI value of the barcode.
        /// </summary>
        public String AIMSI
        {
            get
            {
                return mBarcodeSI;
            }
        }

        /// <summary>
        /// This read-only property returns the type of barcode.
        /// </summary>
        public BarcodeType Type
        {
            get
            {
                return mCodeType;
            }
        }

        /// <summary>
        /// This read-only property returns the modifier that was read with the barcode.
        /// </summary>
        public String Modifier
        {
            get
            {
                return mCodeModifier;
            }
        }
    }
}
