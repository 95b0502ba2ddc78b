using System;
using System.Collections;
using System.Collections.Generic;

namespace Intel.Healthcare
{
	/// <summary>
	/// A collection of BarcodeTypes
	/// </summary>
	public class BarcodeTypes : CollectionBase, IEnumerable<BarcodeType>
	{
        /// <summary>
        /// Creates an empty collection.
        /// </summary>
		public BarcodeTypes ()
		{
		}

        /// <summary>
        /// Gets or sets a specified element from the collection.
        /// </summary>
        /// <param name="index">The index of the value to get or set.</param>
        public BarcodeType this[int index] 
		{	
			get 
			{
                return ((BarcodeType)List[index]);	
			}
            set 
			{
				List[index] = value;		
			}
		}

        private void CopyTo(BarcodeType[] list, int index)
		{		
            ((ICollection)this).CopyTo(list, index);		
		}

        /// <summary>
        /// Adds a barcode type to the collection.
        /// </summary>
        /// <param name="value">The barcode type to add.</param>
        /// <returns>The index at which the value was inserted.</returns>
        public int Add(BarcodeType value)
		{		
            // Returns the new element's index. For example, adding to a collection of two returns
            // 2.
            return (List.Add(value));		
		}

        /// <summary>
        /// Removes all elements from the collection.
        /// </summary>
        public void Clear()
		{		
			// Clear runs the OnClear hooks, not OnRemove for each item, so the type checks below
			// do not apply to it.
			base.Clear ();		
		}

        /// <summary>
        /// Returns the zero-based index of the specified element in the collection.
        /// </summary>
        /// <param name="value">The element to look for.</param>
        /// <returns>The zero-based index of the element or -1 if it was not found.</returns>
        public int IndexOf(BarcodeType value)
		{		
			return (List.IndexOf(value));		
		}

        /// <summary>
        /// Inserts a barcode type at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which to insert.</param>
        /// <param name="value">The barcode type to insert.</param>
		public void Insert(int index, BarcodeType value)
		{		
			// The index may range from 0 to Count inclusive, and Count appends. Anything outside
			// that range throws ArgumentOutOfRangeException.
			List.Insert(index, value);		
		}

        /// <summary>
        /// Removes the specified element from the collection.
        /// </summary>
        /// <param name="value">The element to remove.</param>
        public void Remove(BarcodeType value)
		{		
			// CollectionBase throws ArgumentException when the value is not in the collection.
			// Otherwise only the first match is removed.
			List.Remove(value);		
		}

        /// <summary>
        /// Returns true if the specified element is in the collection.
        /// </summary>
        /// <param name="value">The element to look for.</param>
        public bool Contains(BarcodeType value)
		{		
			return (List.Contains(value));		
		}

		/// Implements a callback that is invoked before a barcode type
		/// is inserted into the collection.
		protected override void OnInsert(int index, object value)
		{		
            // OnValidate also runs for each insert, remove or set, so every value gets this
            // exact-type check twice.
            if (value.GetType() != typeof(BarcodeType))			
                throw new ArgumentException(Properties.Resources.mustBeBarcodeType, "value");		
		}

		/// Implements a callback that is invoked before a barcode type
		/// is removed from the collection.
		protected override void OnRemove(int index, object value)
		{		
            if (value.GetType() != typeof(BarcodeType))	
                throw new ArgumentException(Properties.Resources.mustBeBarcodeType, "value");		
		}

		/// Implements a callback that is invoked before a barcode type
		/// is set in the collection.
		protected override void OnSet(int index, Object oldValue, Object newValue)
		{		
            if (newValue.GetType() != typeof(BarcodeType))			
                throw new ArgumentException(Properties.Resources.mustBeBarcodeType, "value");		
		}

		/// Implements a callback that is invoked before a barcode type is added, removed or set.
		protected override void OnValidate(Object value)
		{		
            // An exact type match is required, so subclasses of BarcodeType are rejected.
            if (value.GetType() != typeof(BarcodeType))			
                throw new ArgumentException(Properties.Resources.mustBeBarcodeType, "value");		
		}

        /// <summary>
        /// Returns an enumerator that iterates through the barcode types in the collection.
        /// </summary>
        public IEnumerator<BarcodeType> GetEnumerator()
        {
            // This iterates InnerList, so no hooks run. Changing the collection during enumeration
            // makes the enumerator throw.
            foreach (BarcodeType token in this.InnerList)
                yield return token;
        }
	}
}
