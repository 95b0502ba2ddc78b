using System;
using System.Collections;
using System.Collections.Generic;

namespace Intel.Healthcare
{
	/// <summary>
	/// A collection of Barcodes
	/// </summary>
	public class Barcodes : CollectionBase, IEnumerable<Barcode>
	{
		/// <summary>
		/// Null when the collection was built with the parameterless constructor.
		/// </summary>
		private Device.BarcodeReader mBr;

		internal Barcodes ()
		{
			mBr = null;
		}

		internal Barcodes (Device.BarcodeReader reader)
		{
			mBr = reader;
		}

        /// <summary>
        /// Gets or sets a specified element from the collection.
        /// </summary>
        /// <param name="index">The index of the value to get or set.</param>
        public Barcode this[int index] 
		{	
			get 
			{
                return ((Barcode)List[index]);	
			}
            set 
			{
				// Assignment passes through OnValidate, so only exact Barcode instances are
				// accepted.
				List[index] = value;		
			}
		}

        private void CopyTo(Barcode[] list, int index)
		{		
            ((ICollection)this).CopyTo(list, index);		
		}

        /// <summary>
        /// Add and Insert are internal. Callers can replace, remove or clear entries but cannot
        /// grow the collection.
        /// </summary>
        internal int Add(Barcode value)
		{		
            return (List.Add(value));		
		}

        /// <summary>
        /// Removes all indexes from the CollectionBase.  The Count property is set to zero, and references to other objects from 
        /// elements of the collection are also released. 
        /// </summary>
        /// <exception cref="System.NotSupportedException">The CollectionBase is read-only.-or- The CollectionBase has a fixed size. </exception>
        public void Clear()
		{		
			base.Clear ();		
		}

        /// <summary>
        /// Returns the zero-based index of the specified element in the collection.
        /// </summary>
        /// <param name="value">An Object representing an element in the collection.</param>
        /// <returns>The zero-based index of the specified element in the collection or -1 if it was not found.</returns>
        public int IndexOf(Barcode value)
		{		
			return (List.IndexOf(value) );		
		}

		internal void Insert(int index, Barcode value)
		{		
			List.Insert(index, value);		
		}

        /// <summary>
        /// Removes the specified element from the CollectionBase.
        /// If the exact value is not found in the CollectionBase, does nothing.
        /// </summary>
        /// <param name="value">An Object representing an element in the collection.</param>
        public void Remove(Barcode value)
		{		
			// Only the first matching element is removed.
			List.Remove(value);		
		}

        /// <summary>
        /// Returns true if the specified element is in the collection.
        /// </summary>
        /// <param name="value">The element to look for.</param>
        public bool Contains(Barcode value)
		{		
			return (List.Contains(value));		
		}

        /// <summary>
		/// Implements a callback that is invoked before an option is added, removed or set.
		/// The base class implementation of OnValidate is called prior to this method.
        /// </summary>
        /// <param name="value">The value to validate.</param>
		protected override void OnValidate(Object value)
		{		
            // The exact-type check also rejects subclasses of Barcode.
            if (value.GetType() != typeof (Barcode))			
                throw new ArgumentException(Properties.Resources.mustBeBarcode, "value");				
		}

        /// <summary>
        /// Returns an enumerator that iterates through the barcodes in the collection.
        /// </summary>
        public IEnumerator<Barcode> GetEnumerator()
        {
            // This iterates InnerList, so no hooks run. Changing the collection during enumeration
            // makes the enumerator throw.
            foreach (Barcode token in this.InnerList)
                yield return token;
        }
	}
}
