/*
 * Reports that free space for a directory could not be read, with a message built from the
 * ErrorMessages format string and the directory path.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.VideoCamRecord
{
    /// <summary>
    /// Serializable together with the protected constructor, so the exception can be serialized and
    /// rebuilt.
    /// </summary>
    [Serializable]
    public class GetDirFreeSpaceException : DifferentPublishException
    {
        public GetDirFreeSpaceException(string directoryPath)
            : base(string.Format(ErrorMessages.GetDirFreeSpaceException, directoryPath ?? ""))
        {
            // Every constructor, including the deserializing one, sets the same publish variant,
            // so it does not depend on how the instance was created.
            publishVariant = PublishVariants.HelpLinkAndUserMessageOtherwiseLogMessageAndShowErrorDialog;
        }


        /// <summary>
        /// Constructor GetDirFreeSpaceException
        /// </summary>
        public GetDirFreeSpaceException(string directoryPath, Exception inner)
            : base(string.Format(ErrorMessages.GetDirFreeSpaceException, directoryPath ?? ""), inner)
        {
            publishVariant = PublishVariants.HelpLinkAndUserMessageOtherwiseLogMessageAndShowErrorDialog;
        }


        /// <summary>
        /// Constructor GetDirFreeSpaceException
        /// for serialization
        /// </summary>
        protected GetDirFreeSpaceException(SerializationInfo info, StreamingContext context) : base(info, context) { publishVariant = PublishVariants.HelpLinkAndUserMessageOtherwiseLogMessageAndShowErrorDialog; }
    }
}
