/*
 * Raises the fixed FirmwareDowngradeNotAllowedException resource text as a
 * BaseApplicationException, with no values formatted into it, and optionally wraps an inner
 * exception.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    [Serializable]
    public class FirmwareDowngradeNotAllowedException : BaseApplicationException
    {
        /// <summary>
        /// The resource string is passed straight to the base without String.Format, so it is used
        /// verbatim.
        /// </summary>
        public FirmwareDowngradeNotAllowedException()
            : base(ErrorMessages.FirmwareDowngradeNotAllowedException)
        { }

        public FirmwareDowngradeNotAllowedException(Exception inner)
            : base(ErrorMessages.FirmwareDowngradeNotAllowedException, inner)
        { }

        protected FirmwareDowngradeNotAllowedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
