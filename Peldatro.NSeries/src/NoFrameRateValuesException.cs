/*
 * Defines a serializable DifferentPublishException whose message inserts a caller-supplied
 * description into an ErrorMessages template.
 */
using Peldatro.DifferentPublishExceptions;
using Peldatro.NSeries;
using System;

namespace Peldatro.NSeries
{
    /// <summary>
    /// Исключение, выводимое при неудачной попытке анализа списка параметров Frame Rate
    /// </summary>
    [Serializable()]
    public class NoFrameRateValuesException : DifferentPublishException
    {
        /// <summary>
        /// description fills the template's first placeholder; string.Format renders a null
        /// description as an empty string.
        /// </summary>
        public NoFrameRateValuesException(System.String description) : base(string.Format(ErrorMessages.NoFrameRateValuesException, description)) { }
        /// <summary>
        /// Builds the same message as the single-argument form and keeps inner as the cause.
        /// </summary>
        public NoFrameRateValuesException(System.String description, Exception inner) : base(string.Format(ErrorMessages.NoFrameRateValuesException, description), inner) { }
        protected NoFrameRateValuesException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
