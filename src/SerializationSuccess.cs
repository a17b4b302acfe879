using System.Collections.Generic;
using System.Xml.Schema;

namespace RegName.Utilities.Serialization
{
    /// <summary>
    /// Describes a successful serialization task.
    /// </summary>
    public class SerializationSuccess<T> : SerializationState
    {
        /// <summary>
        /// Result of the serialization.
        /// </summary>
        public T Result { get; }

        /// <summary>
        /// Validation event arguments of the XML schema validation.
        /// </summary>
        public List<ValidationEventArgs> ValidationEventArgs { get; }

        /// <summary>
        /// Leaves Result at its default and ValidationEventArgs null, which is how a successful
        /// write reports.
        /// </summary>
        public SerializationSuccess()
        {
        }

        public SerializationSuccess(T result) : this() => Result = result;

        /// <summary>
        /// Carries any warnings or errors reported during validation, since they do not stop the
        /// reading from succeeding.
        /// </summary>
        public SerializationSuccess(T result, List<ValidationEventArgs> validationEventArgs) : this(result) => ValidationEventArgs = validationEventArgs;
    }
}
