/*
 * Exception raised when an asynchronous operation is started while one is already running; it uses
 * a fixed ErrorMessages text and the Print publish variant.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.Core;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro
{
    [Serializable]
    public class AsyncOperationAlreadyRunningException : DifferentPublishException
    {
        public AsyncOperationAlreadyRunningException() : base(ErrorMessages.AsyncOperationAlreadyRunningException)
        {
            publishVariant = PublishVariants.Print;
        }
        /// <summary>
        /// Used by runtime serialization to rebuild the exception from stored data.
        /// </summary>
        protected AsyncOperationAlreadyRunningException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
