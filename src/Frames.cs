using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Imaging;
using Intel.Healthcare.Device;
using Intel.Healthcare.Properties;

namespace Intel.Healthcare
{
    /// <summary>
    /// A class container for Camera frames which can have one or more frames depending
    /// on the camera.
    /// </summary>
    public class Frames : CollectionBase, IEnumerable<Frame>
    {
        /// <summary>
        /// camera that the frame were grabbed on
        /// </summary>
        Device.Camera mCamera;

        /// <summary>
        /// Built only inside the assembly; this form has no camera.
        /// </summary>
        internal Frames()
        {
            mCamera = null;            
        }

        internal Frames(Device.Camera camera)
        {
            mCamera = camera;
        }

        /// <summary>
        /// Indexer for typed access to the collection contents.
        /// </summary>
        public Frame this[int index]
        {
            get
            {
                // Throws ArgumentOutOfRangeException for an index outside the collection.
                return (Frame)List[index];
            }
            set
            {
                // Assignment goes through OnValidate, so only Frame instances are stored.
                List[index] = value;
            }
        }

        private void CopyTo(Frame[] list, int index)
        {
            ((ICollection)this).CopyTo(list, index);
        }

        /// <summary>
        /// Internal, so only the library adds frames. Returns the index of the new entry.
        /// </summary>
        internal int Add(Frame value)
        {
            return (List.Add(value));
        }

        /// <summary>
        /// Find the index of the Frame parameter in the collection.
        /// </summary>
        public int IndexOf(Frame value)
        {
            return (List.IndexOf(value));
        }

        internal void Insert(int index, Frame value)
        {
            List.Insert(index, value);
        }

        /// <summary>
        /// Removes an Frame out of the collection.
        /// </summary>
        public void Remove(Frame value)
        {
            List.Remove(value);
        }

        /// <summary>
        /// Determine if the collection contains specific Frame.
        /// </summary>
        public bool Contains(Frame value)
        {
            return (List.Contains(value));
        }

        /// <summary>
        /// Perform additional custom processes when validating a value.
        /// </summary>
        /// <param name="value">Frame</param>
        protected override void OnValidate(Object value)
        {
            // Exact type check, so subclasses of Frame are rejected too.
            if (value.GetType() != typeof(Frame))
            {
                throw new ArgumentException(Resources.mustBeFrame, "value");
            }
        }

        /// <summary>
        /// Enumerator handler to allow for usage of foreach over the Frames of the collection.
        /// </summary>
        /// <returns>An enumerator over the Frames.</returns>
        public new IEnumerator<Frame> GetEnumerator()
        {
            // This also serves IEnumerable<Frame>. Callers going through the non-generic
            // IEnumerable get the CollectionBase enumerator instead.
            foreach (Frame f in InnerList)
                yield return f;
        }

        /// <summary>
        /// Clear this collection of Frames
        /// </summary>
        public new void Clear()
        {
            // Goes through CollectionBase, so its clear hooks run.
            base.Clear();
        }

    }
}
