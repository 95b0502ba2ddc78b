using System;
using System.Runtime.InteropServices;


namespace Intel.Healthcare
{
	/// <summary>
	/// An RFID tag.
	/// </summary>
	public class RfidTag
	{
		private const string _dllDir = "";		// for some reason, having "\\" hangs the MarshalAs attribute.

		internal Device.RfidReader mReader = null;

		internal IntPtr mTagHandle = IntPtr.Zero;
		internal string mId = "";
		internal byte[] mTagData = null;
		internal int mStart = 0;
		internal int mLength = 0;
		internal RfidProtocol mProtocol = RfidProtocol.UnknownProtocol;
		private bool mDataRead = false;

		internal RfidTag ()
		{
		}
		/// <summary>
		/// Builds a tag with no reader or handle. tagData must be non-null because its Length is
		/// read here. The data counts as already read, so Data never calls native code for this
		/// tag.
		/// </summary>
		internal RfidTag (string id, RfidProtocol protocol, byte[] tagData)
		{
			InitTag (null, IntPtr.Zero, id, protocol, tagData, 0, tagData.Length);
		}

        /// <summary>
        /// Returns the hashcode for this object.
        /// </summary>
		public override int GetHashCode ()
		{
			// The hash uses only the native handle. Tags that are equal share a handle, so hash
			// and Equals stay consistent. Tags without a handle all hash to zero.
			return mTagHandle.GetHashCode();
		}

        /// <summary>
        /// Returns true if this object is equal to another object.
        /// </summary>
        /// <param name="obj">The object to compare for equality.</param>
		public override bool Equals (object obj)
		{
			if (obj == null || this.GetType () != obj.GetType ()) return false;

			RfidTag other = (RfidTag)obj;
			// Identity is reader, handle, id and protocol. The tag data and its start and length
			// are not compared.
			return (this.mReader == other.mReader
				&& this.mTagHandle == other.mTagHandle
				&& this.mId.Equals (other.mId)
				&& this.mProtocol == other.mProtocol);
		}
		internal RfidTag (Device.RfidReader reader, IntPtr tagHandle, string id, RfidProtocol protocol, byte[] tagData, int start, int length)
		{
			// A reader-bound tag needs both the reader and a non-zero handle, because Data uses
			// them to fetch bytes lazily.
			if (reader == null) throw new ArgumentNullException ("reader");
			if (tagHandle == IntPtr.Zero) throw new ArgumentNullException ("tagHandle");
			InitTag (reader, tagHandle, id, protocol, tagData, start, length);
		}
		private void InitTag (Device.RfidReader reader, IntPtr tagHandle, string id, RfidProtocol protocol, byte[] tagData, int start, int length)
		{
			if (id == null) throw new ArgumentNullException ("id");
			this.mReader = reader;
			this.mTagHandle = tagHandle;
			this.mId = id;
			this.mStart = start;
			this.mLength = length;
			this.mProtocol = protocol;
			// Supplying data marks it read. Passing null leaves the fetch to Data on access.
			if (tagData != null)
			{
				this.mTagData = tagData;
				mDataRead = true;
			}
		}

		/// <summary>
		/// The id of the tag.
		/// </summary>
		public string Id
		{
			get { return mId; }
		}

		/// <summary>
		/// The protocol of the tag.
		/// </summary>
		public RfidProtocol Protocol
		{
			get { return mProtocol; }
		}

		/// <summary>
		/// The data of the tag as an array of bytes.
		/// </summary>
		public byte[] Data
		{
			get
			{
				// The native fetch runs only when no data was supplied and both reader and handle
				// exist. Otherwise the stored array is returned, which is null for a tag built by
				// the parameterless constructor.
				if (!mDataRead && mReader != null && mTagHandle != IntPtr.Zero)
				{
					Device.HCStatus retVal;
					uint size = 0;
					// A null buffer asks the native side for the required byte count in size.
					// HC_TargetTooSmall is the expected answer; any other status goes to
					// HandleReturnStatus, which throws for everything but success.
					retVal = NativeMethods.RF_GetTagData (mReader.deviceHandle.rawHandle, mTagHandle, IntPtr.Zero, ref size);
					if (retVal != Device.HCStatus.HC_TargetTooSmall)
						mReader.HandleReturnStatus (retVal);

					// once we have the size of the image, we can 
					// allocate the buffer and call the function again.
					mTagData = new byte[size];
					// The second call fills a buffer sized by the first call.
					retVal = NativeMethods.RF_GetTagData (mReader.deviceHandle.rawHandle, mTagHandle, mTagData, ref size);
					if (retVal != Device.HCStatus.HC_Success)
						mReader.HandleReturnStatus (retVal);
				}
				return mTagData;
			}
		}

		private class NativeMethods
		{
			/// <summary>
			/// Two overloads bind the same entry point, so the size query can pass IntPtr.Zero
			/// where the fill call passes a managed array.
			/// </summary>
			[System.Runtime.InteropServices.DllImport ("IntelHealthcareSDK.dll",
            		EntryPoint = "RF_GetTagData")]
			public static extern Device.HCStatus RF_GetTagData (IntPtr readerHandle,
			                                             IntPtr tagHandle,
			                                             byte[] tagData,
			                                             ref uint size);
			[System.Runtime.InteropServices.DllImport ("IntelHealthcareSDK.dll",
            		EntryPoint = "RF_GetTagData")]
			public static extern Device.HCStatus RF_GetTagData (IntPtr readerHandle,
			                                             IntPtr tagHandle,
			                                             IntPtr tagData,
			                                             ref uint size);
		}
	}
}
