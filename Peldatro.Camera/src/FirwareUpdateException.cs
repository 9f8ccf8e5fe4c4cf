/*
 * Formats the FirwareUpdateException resource with the camera's address into a
 * BaseApplicationException.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    [Serializable]
    public class FirwareUpdateException : BaseApplicationException
    {
        /// <summary>
        /// The address is built by a nested String.Format as "ip:port". If conString is null, the
        /// placeholder becomes "---" instead of throwing.
        /// </summary>
        public FirwareUpdateException(ConString conString)
            : base(String.Format(ErrorMessages.FirwareUpdateException, (conString != null) ? String.Format("{0}:{1}", conString.ip, conString.port) : "---"))
        { }

        /// <summary>
        /// Same address rule as the first constructor, with the underlying failure kept as inner.
        /// </summary>
        public FirwareUpdateException(ConString conString, Exception inner)
            : base(String.Format(ErrorMessages.FirwareUpdateException, (conString != null) ? String.Format("{0}:{1}", conString.ip, conString.port) : "---"), inner)
        { }

        protected FirwareUpdateException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
