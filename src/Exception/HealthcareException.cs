/*
 * Defines the exception types for this library. HealthcareException derives from System.Exception
 * and carries the usual four constructors. DeviceNotFoundException repeats that set, while
 * ServiceCommunicationException accepts only a message.
 */
using System;
using System.Runtime.Serialization;

namespace Intel.Healthcare.Exception
{
    /// <summary>
    /// The base is written as System.Exception because, inside the Intel.Healthcare.Exception
    /// namespace, a bare Exception would resolve to the namespace.
    /// </summary>
    public class HealthcareException : System.Exception
    {
        public HealthcareException () : base()
        {
        }

        public HealthcareException (string message) : base(message)
        {
        }

        public HealthcareException (string message, System.Exception innerException) : base(message,
            innerException)
        {
        }

        /// <summary>
        /// Protected constructor used when an instance is rebuilt from serialized data.
        /// </summary>
        protected HealthcareException (SerializationInfo info, StreamingContext context) : base(info,
            context)
        {
        }
    }

    /// <summary>
    /// Derives from HealthcareException, so a catch for the base type also handles this one.
    /// </summary>
    public class DeviceNotFoundException : HealthcareException
    {
        public DeviceNotFoundException () : base()
        {
        }

        public DeviceNotFoundException (string message) : base(message)
        {
        }

        public DeviceNotFoundException (string message, System.Exception innerException) : base(message,
            innerException)
        {
        }

        protected DeviceNotFoundException (SerializationInfo info, StreamingContext context) : base(info,
            context)
        {
        }
    }

    /// <summary>
    /// Used when the healthcare service that handles the buttons cannot be reached.
    /// </summary>
    public class ServiceCommunicationException : HealthcareException
    {
        /// <summary>
        /// Only a message constructor exists, so every instance must be created with a message.
        /// </summary>
        public ServiceCommunicationException (string message) : base(message)
        {
        }
    }
}
