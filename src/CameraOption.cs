using System;
using System.Runtime.InteropServices;

namespace Intel.Healthcare
{
	/// <summary>
	/// A single Camera property
	/// </summary>
	public class CameraOption
	{
		internal int mMinValue;
		internal int mMaxValue;
		internal int mDefaultValue;
		internal int mStepSize;
		internal CameraOptionEnum mDescription;

		/// <summary>
		/// The description.
		/// </summary>
		public string Description
		{
			// The enum member's name serves as the description, and it is also the key that the
			// string indexer in CameraOptions matches against.
			get { return mDescription.ToString (); }
		}

		/// <summary>
		/// The minimum value.
		/// </summary>
		public int MinValue
		{
			get { return mMinValue; }
		}

		/// <summary>
		/// The maximum value.
		/// </summary>
		public int MaxValue
		{
			get { return mMaxValue; }
		}

		/// <summary>
		/// The default value.
		/// </summary>
		public int DefaultValue
		{
			get { return mDefaultValue; }
		}

		/// <summary>
		/// Step size.
		/// </summary>
		public int StepSize
		{
			get { return mStepSize; }
		}

		/// <summary>
		/// Returns the property String
		/// </summary>
		public override string ToString ()
		{
			return mDescription.ToString ();
		}

		/// <summary>
        /// Returns true if this object is equal to another object.
		/// </summary>
        /// <param name="obj">The object to compare for equality.</param>
		public override bool Equals (object obj)
		{
			// Equality requires the exact same runtime type, so an instance of a subclass never
			// equals a base instance.
			if (obj == null || this.GetType () != obj.GetType ()) return false;

			CameraOption other = (CameraOption)obj;
            // Only the default value and the option kind are compared. Two options with different
            // min, max or step size are equal if these two match.
            return mDefaultValue.Equals(other.mDefaultValue) && this.mDescription.Equals(other.mDescription);
		}

        /// <summary>
        /// The structure that defines the range of values for a CameraOption.
        /// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct CameraOptionRange
		{					
			/// <summary>
			/// The four 32-bit fields in sequential order must match the native range structure
			/// field for field. Reordering or retyping one shifts every value read back.
			/// </summary>
			[MarshalAs (UnmanagedType.I4)]
			internal int minValue;								// min value of the camera option

			[MarshalAs (UnmanagedType.I4)]
			internal int maxValue;								// max value of the camera option

			[MarshalAs (UnmanagedType.I4)]
			internal int defaultValue;							// default value of the camera option

			[MarshalAs (UnmanagedType.I4)]
			internal int stepSize;								// size of steps between the min and max

            /// <summary>
            /// The minimum value of the camera option.
            /// </summary>
			public int MinValue
			{
				get { return minValue; }
				set { minValue = value; }
			}

            /// <summary>
            /// The maximum value of the camera option.
            /// </summary>
			public int MaxValue
			{
				get { return maxValue; }
				set { maxValue = value; }
			}

            /// <summary>
            /// The default value of the camera option.
            /// </summary>
			public int DefaultValue
			{
				get { return defaultValue; }
				set { defaultValue = value; }
			}

            /// <summary>
            /// The size of the steps between the minimum and maximum values.
            /// </summary>
			public int StepSize
			{
				get { return stepSize; }
				set { stepSize = value; }
			}
		}
	}	
}
