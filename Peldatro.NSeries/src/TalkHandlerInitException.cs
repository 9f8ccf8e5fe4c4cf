/*
 * Defines a serializable BaseApplicationException for a failed setup of the talk handler. Its
 * message carries the camera IP when a connection string is given.
 */
using Peldatro.DifferentPublishExceptions;
using Peldatro.NSeries;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using VideoSource;

namespace Peldatro.NSeries
{
    /// <summary>
    /// Represents an error in the initialization of the object responsible for the Talk
    /// </summary>
    [Serializable()]
    public class TalkHandlerInitException : BaseApplicationException
    {
        /// <summary>
        /// A null connectionParams gives an empty IP; a null ip inside a non-null connectionParams
        /// is also rendered as empty by string.Format.
        /// </summary>
        public TalkHandlerInitException(ConString connectionParams) : base(string.Format(ErrorMessages.TalkHandlerInitException, connectionParams == null ? "" : connectionParams.ip)) { }
        /// <summary>
        /// Same message as the one-argument form, with inner kept as the cause.
        /// </summary>
        public TalkHandlerInitException(ConString connectionParams, Exception inner) : base(string.Format(ErrorMessages.TalkHandlerInitException, connectionParams == null ? "" : connectionParams.ip), inner) { }
        protected TalkHandlerInitException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
