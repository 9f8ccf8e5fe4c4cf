/*
 * Generic exception tied to a value type T. Its message is the localized StructMisuseException
 * template with typeof(T) as {0}, which string.Format renders through Type.ToString as the type's
 * full name.
 */
using System.Runtime.Serialization;


namespace Peldatro.BSeries.CamSettings
{
    [System.Serializable]
    public class StructMisuseException<T> : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException where T : struct
    {
        /// <summary>
        /// Because of the struct constraint, only value types can be named in the message.
        /// </summary>
        public StructMisuseException()
            : base(string.Format(Peldatro.BSeries.CamSettings.ErrorMessages.StructMisuseException, typeof(T))) { }

        public StructMisuseException(System.Exception inner)
            : base(string.Format(Peldatro.BSeries.CamSettings.ErrorMessages.StructMisuseException, typeof(T)), inner) { }

        protected StructMisuseException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
