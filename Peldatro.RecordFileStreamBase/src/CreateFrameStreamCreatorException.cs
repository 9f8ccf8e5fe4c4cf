/*
 * Exception that formats the given type's name into a resource message, keeps the inner exception
 * as its cause, and sets its publish variant to Log.
 */
namespace Peldatro.RecordFileStreamBase
{
    [System.Serializable]
    public class CreateFrameStreamCreatorException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        public CreateFrameStreamCreatorException(System.Type type, System.Exception inner) : base(string.Format(ErrorMessages.CreateFrameStreamCreatorException, type.Name), inner)
        {
            this.publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.Log;
        }
        /// <summary>
        /// The serialization constructor hands the stored data straight to the base class and adds
        /// nothing of its own.
        /// </summary>
        protected CreateFrameStreamCreatorException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
