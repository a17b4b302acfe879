using System;
using System.Collections.Generic;
using System.Xml.Schema;

namespace RegName.Utilities.Serialization
{
    /// <summary>
    /// Describes a serialization failure.
    /// </summary>
    public class SerializationFailure : SerializationState
    {
        /// <summary>
        /// The exception of the failure.
        /// </summary>
        public Exception Exception { get; set; }

        /// <summary>
        /// Validation event arguments of the XML schema validation failure.
        /// </summary>
        public List<ValidationEventArgs> ValidationEventArgs { get; }

        /// <summary>
        /// Used for writing, where there are no validation messages, so ValidationEventArgs stays
        /// null.
        /// </summary>
        public SerializationFailure(Exception exception) => Exception = exception;

        /// <summary>
        /// The list is the one filled during reading, so it holds every message raised before the
        /// exception.
        /// </summary>
        public SerializationFailure(Exception exception, List<ValidationEventArgs> validationEventArgs)
            : this(exception)
        {
            ValidationEventArgs = validationEventArgs;
        }
    }
}
