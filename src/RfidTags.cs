using System;
using System.Collections;
using System.Collections.Generic;

namespace Intel.Healthcare
{
	/// <summary>
	/// A collection of RfidTags
	/// </summary>
	public class RfidTags : CollectionBase, IEnumerable <RfidTag>
	{
		/// <summary>
		/// Null when the collection was built with the parameterless constructor.
		/// </summary>
		private Device.RfidReader mRfid;

		internal RfidTags ()
		{
			mRfid = null;
		}

		internal RfidTags (Device.RfidReader reader)
		{
			mRfid = reader;
		}

        /// <summary>
        /// Gets or sets a specified element from the collection.
        /// </summary>
        /// <param name="index">The index of the value to get or set.</param>
		public RfidTag this[int index] 
		{	
			get 
			{
				return( (RfidTag) List[index] );	
			}
			set 
			{
				List[index] = value;		
			}
		}

        /// <summary>
        /// The number of RfidTags in the collection.
        /// </summary>
        public int Count
        {
			get
			{
				return List.Count;
			}
        }

		private void CopyTo(RfidTag[] list, int index)
		{		
            ((ICollection)this).CopyTo(list, index);		
		}

		/// <summary>
		/// Add and Insert are internal, so only the SDK grows the collection. Callers can read,
		/// replace, remove or clear.
		/// </summary>
		internal int Add(RfidTag value)
		{		
			return( List.Add(value) );		
		}

        /// <summary>
        /// Returns the index of a specified element in the collection.
        /// </summary>
        /// <param name="value">The RfidTag to get the index of.</param>
        /// <returns>The index of a specified element in the collection.</returns>
		public int IndexOf(RfidTag value)
		{		
			// IndexOf, Remove and Contains go through RfidTag.Equals, which compares reader,
			// handle, id and protocol but not tag data.
			return( List.IndexOf(value) );		
		}

		internal void Insert(int index, RfidTag value)
		{		
			List.Insert(index, value);		
		}

        /// <summary>
        /// Removes the specified RfidTag from the collection.  Does nothing
        /// if the element doesn't exist in the collection.
        /// </summary>
        /// <param name="value">The RfidTag to remove from the collection.</param>
		public void Remove(RfidTag value)
		{		
			List.Remove(value);		
		}

        /// <summary>
        /// Returns true if the specified RfidTag is in the collection.
        /// </summary>
        /// <param name="value">The RfidTag to look for.</param>
        /// <returns>True if the tag is found.</returns>
		public bool Contains(RfidTag value)
		{		
			return( List.Contains(value) );		
		}

		protected override void OnValidate(Object value)
		{		
			// The exact-type check also rejects subclasses of RfidTag.
			if (value.GetType() != typeof (RfidTag))			
                throw new ArgumentException(Properties.Resources.mustBeRfidTag, "value");					
		}

        /// <summary>
        /// Returns an enumerator that iterates through the RfidTags in the collection.
        /// </summary>
        public IEnumerator<RfidTag> GetEnumerator()
        {		
            // This iterates InnerList directly, so no collection hooks run. Changing the
            // collection while enumerating makes the ArrayList enumerator throw
            // InvalidOperationException.
            foreach( RfidTag t in InnerList )			
                yield return t;			
        }
	
        /// <summary>
        /// Removes all indexes from the CollectionBase.  The Count property is set to zero, and references to other objects from 
        /// elements of the collection are also released. 
        /// </summary>
        /// <exception cref="System.NotSupportedException">The CollectionBase is read-only.-or- The CollectionBase has a fixed size. </exception>
        public void Clear()
		{		
			// CollectionBase.Clear runs the OnClear hooks, not OnRemove for each item.
			base.Clear ();		
		}
	}
}
