using System;
using System.Collections;
using System.Collections.Generic;

namespace Intel.Healthcare
{
	/// <summary>
	/// A collection of Camera properties
	/// </summary>
	public class CameraOptions : CollectionBase, IEnumerable<CameraOption>
	{
		/// <summary>
		/// Only the SDK creates and fills this collection. Both indexers are get-only for callers.
		/// </summary>
		internal CameraOptions ()
		{
		}

        /// <summary>
        /// Gets a specified element from the collection.
        /// </summary>
        /// <param name="index">The index of the value to get or set.</param>
        public CameraOption this[int index] 
		{	
			get 
			{
                return ((CameraOption)List[index]);	
			}
		}

		/// <summary>
        /// Gets a specified element from the collection.
        /// </summary>
        /// <param name="index">The name of the value to get or set.</param>
		public CameraOption this[string index]
		{
			get
			{
				// Linear search by enum name. The == comparison is ordinal and case-sensitive. It
				// returns the first match, or null when none matches or the list is empty.
				for (int x = 0; x < List.Count; ++x)
				{
					CameraOption op = (CameraOption)List[x];
					if (op.Description == index)
						return op;
				}
				return null;
			}
		}
	
		private void CopyTo(CameraOption[] list, int index)
		{		
            ((ICollection)this).CopyTo(list, index);		
		}
	
		internal int Add(CameraOption value)
		{		
            return (List.Add(value));		
		}
	
		/// <summary>
        /// The zero-based index of the element or -1 if not found.
		/// </summary>
		/// <param name="value">The element index to look for.</param>
		public int IndexOf(CameraOption value)
		{		
            // IndexOf and Contains go through CameraOption.Equals, which matches on description
            // and default value only.
            return (List.IndexOf(value));		
		}
	
		internal void Insert(int index, CameraOption value)
		{		
            List.Insert(index, value);		
		}
	
		internal void Remove(CameraOption value)
		{		
            List.Remove(value);		
		}

		/// <summary>
		/// Checks the collection for the existance of a specific option.
		/// </summary>
		/// <param name="value">The value to look for in the collection.</param>
        /// <returns>Returns true if the element was found in the list.</returns>
		public bool Contains(CameraOption value)
		{		
            return (List.Contains(value));		
		}
	
		/// Implements a callback that is invoked before an option
		/// is inserted into the collection.
		protected override void OnInsert(int index, object value)
		{		
	       // CollectionBase calls OnValidate as well as OnInsert, OnRemove or OnSet, so every
	       // value gets the same exact-type check twice. Subclasses of CameraOption are rejected.
	       if (value.GetType () != typeof (CameraOption))			
               throw new ArgumentException(Properties.Resources.invalidParameterExceptionMessage, "value");		
		}
	
		/// Implements a callback that is invoked before an option
		/// is removed from the collection.
		protected override void OnRemove(int index, object value)
		{		
            if (value.GetType() != typeof(CameraOption))	
                throw new ArgumentException(Properties.Resources.invalidParameterExceptionMessage, "value");		
		}
	
		/// Implements a callback that is invoked before an option
		/// is set from the collection.
		protected override void OnSet(int index, Object oldValue, Object newValue)
		{		
            if (newValue.GetType() != typeof(CameraOption))			
                throw new ArgumentException(Properties.Resources.invalidParameterExceptionMessage, "value");		
		}

		/// Implements a callback that is invoked before an option is added, removed or set.
		/// The base class implementation of OnValidate is called prior to this method.
		protected override void OnValidate(Object value)
		{		
           if (value.GetType() != typeof(CameraOption))	 			
               throw new ArgumentException(Properties.Resources.invalidParameterExceptionMessage, "value");		
		}

        /// <summary>
        /// Returns an enumerator that iterates through the options in the collection.
        /// </summary>
        public IEnumerator<CameraOption> GetEnumerator()
        {
            // This iterates InnerList, so no hooks run. Changing the collection while enumerating
            // makes the enumerator throw InvalidOperationException.
            foreach (CameraOption token in this.InnerList)
                yield return token;
        }
	}
}
