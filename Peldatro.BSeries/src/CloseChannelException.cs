/*
 * Defines a serializable exception built on DifferentPublishException. Its message formats
 * ErrorMessages.CloseChannelException with the connection's ip, and it marks itself with the
 * ProgramBlocking publish variant.
 */
namespace Peldatro.BSeries {
    using System;
    using System.Runtime.Serialization;
    using VideoSource;
    using Peldatro.DifferentPublishExceptions;
    using Microsoft.ApplicationBlocks.ExceptionManagement;

    [Serializable]
    public class CloseChannelException : DifferentPublishException 
{
        /// <summary>
        /// Both public constructors set publishVariant after the base call, so every instance they
        /// build carries ProgramBlocking; the serialization constructor does not set it.
        /// </summary>
        public CloseChannelException(ConString conStr) : base(String.Format(ErrorMessages.CloseChannelException, conStr.ip)) { publishVariant = PublishVariants.ProgramBlocking;}

        public CloseChannelException(ConString conStr, Exception inner) : base(String.Format(ErrorMessages.CloseChannelException, conStr.ip), inner) { publishVariant = PublishVariants.ProgramBlocking;}

        protected CloseChannelException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
