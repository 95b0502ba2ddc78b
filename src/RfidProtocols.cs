using System;
using System.Collections;
using Intel.Healthcare.Properties;

namespace Intel.Healthcare
{
	/// <summary>
	/// This collection stores RfidProtocol objects.
	/// </summary>
	public class RfidProtocols : CollectionBase, System.Collections.Generic.IEnumerable<RfidProtocol>
	{
		/// <summary>
		/// Gets or sets the RfidProtocols item at the specified index in the collection.
		/// </summary>
		public RfidProtocol this[int index]
		{
			get
			{
				// The cast relies on the type checks in the hooks below. An index outside 0 to
				// Count-1 throws ArgumentOutOfRangeException.
				return(RfidProtocol)List[index];
			}
			set
			{
				List[index] = value;
			}
		}

		private void CopyTo(RfidProtocol[] list, int index)
		{
			((ICollection)this).CopyTo(list, index);
		}

		/// <summary>
		/// Gets an enumerator for the collection.
		/// </summary>
		public new System.Collections.Generic.IEnumerator<RfidProtocol> GetEnumerator()
		{
			// Hides the non-generic CollectionBase.GetEnumerator, so foreach over this type yields
			// RfidProtocol directly.
			foreach (RfidProtocol protocol in InnerList)
			{
				yield return protocol;
			}
		}

		#region add base overrides
		/// <summary>
		/// Adds a RfidProtocol object to the end of the collection.
		/// </summary>
		/// <param name="value">The RfidProtocol to add.</param>
		/// <returns>The index of the new protocol.</returns>
		public int Add(RfidProtocol value)
		{
			// Writes straight to InnerList, so OnValidate and OnInsert are not called here; the
			// RfidProtocol parameter type is the only restriction.
			return InnerList.Add(value);
			
		}
		/// <summary>
		/// Removes all RfidProtocol objects from the collection.
		/// </summary>
		public new void Clear()
		{
			base.Clear();
		}

		/// <summary>
		/// Gets the zero-based index of the specified RfidProtocol object in the collection.
		/// </summary>
		/// <param name="value">The RfidProtocol to find.</param>
		/// <returns>The zero-based index of the RfidProtocol in the collection, -1 if the RfidProtocol was not found.</returns>
		public int IndexOf(RfidProtocol value)
		{
			// These members go through List, so the type-check hooks below run for them.
			return List.IndexOf(value);
		}

		/// <summary>
		/// Inserts a RfidProtocol object into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index.</param>
		/// <param name="value">The RfidProtocol to insert.</param>
		public void Insert(int index, RfidProtocol value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Removes the specified RfidProtocol object from the collection.
		/// </summary>
		/// <param name="value">The RfidProtocol to remove.</param>
		public void Remove(RfidProtocol value)
		{
			List.Remove(value);
		}

		/// <summary>
		/// Determines whether a specified RfidProtocol object is in the collection.
		/// </summary>
		/// <param name="value">The RfidProtocol to check for.</param>
		/// <returns>true if the RfidProtocol is in the collection; otherwise false.</returns>
		public bool Contains(RfidProtocol value)
		{
			return List.Contains(value);
		}

		#endregion

		/// <summary>
		/// Throws an exception if the type being inserted is not a RfidProtocol.
		/// </summary>
		/// <param name="index">The zero-based index at which to insert value.</param>
		/// <param name="value">The RfidProtocol to insert.</param>
		/// <exception cref="System.ArgumentException">Type not allowed</exception>
		protected override void OnInsert(int index, Object value)
		{
			// Type.GetType with a name that has no assembly qualifier searches only the calling
			// assembly and mscorlib. RfidProtocol must therefore keep this full name in this
			// assembly. The comparison is exact, so derived types are rejected.
			if ( value.GetType() != System.Type.GetType("Intel.Healthcare.RfidProtocol") )
				throw new ArgumentException( Resources.mustBeRfidProtocol, "value" );
		}

		/// <summary>
		/// Throws an exception if the type being removed is not a RfidProtocol.
		/// </summary>
		/// <param name="index">The zero-based index at which value is found.</param>
		/// <param name="value">The RfidProtocol to remove.</param>
		/// <exception cref="System.ArgumentException">Type not allowed</exception>
		protected override void OnRemove(int index, Object value)
		{
			if ( value.GetType() != System.Type.GetType("Intel.Healthcare.RfidProtocol") )
				throw new ArgumentException( Resources.mustBeRfidProtocol, "value" );
		}

		/// <summary>
		/// Throws an exception if the type being set is not a RfidProtocol.
		/// </summary>
		/// <param name="index">The zero-based index at which oldValue is found.</param>
		/// <param name="oldValue">The value to replace.</param>
		/// <param name="newValue">The RfidProtocol to set.</param>
		/// <exception cref="System.ArgumentException">Type not allowed</exception>
		protected override void OnSet(int index, Object oldValue, Object newValue)
		{
			// Only the incoming value is checked; the value being replaced is not.
			if ( newValue.GetType() != System.Type.GetType("Intel.Healthcare.RfidProtocol") )
				throw new ArgumentException( Resources.mustBeRfidProtocol, "value" );
		}

		/// <summary>
		/// Throws an exception if the type being validated is not a RfidProtocol.
		/// </summary>
		/// <param name="value">The RfidProtocol to validate.</param>
		/// <exception cref="System.ArgumentException">Type not allowed</exception>
		protected override void OnValidate(Object value)
		{
			// CollectionBase calls this through List for insert, remove and set, before the more
			// specific hooks run.
			if ( value.GetType() != System.Type.GetType("Intel.Healthcare.RfidProtocol") )
				throw new ArgumentException( Resources.mustBeRfidProtocol, "value" );
		}
	}
}
