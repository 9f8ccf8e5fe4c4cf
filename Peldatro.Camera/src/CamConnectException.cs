/*
 * Exception for a failed camera connection; each public constructor fills one ErrorMessages
 * template with the camera IP and a note.
 */
using System;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    [Serializable()]
    public class CamConnectException : BaseApplicationException
    {
        public CamConnectException(string camIP)
            : base(String.Format(ErrorMessages.CamConnectException, camIP, ""))
        { }

        /// <summary>
        /// Only this overload supplies a real note; the other constructors pass an empty string for
        /// that argument.
        /// </summary>
        public CamConnectException(VideoSource.ConString connParams, string note)
            : base(String.Format(ErrorMessages.CamConnectException, connParams.ip, note))
        { }

        public CamConnectException(string camIP, Exception inner)
            : base(String.Format(ErrorMessages.CamConnectException, camIP, ""), inner)
        { }

        protected CamConnectException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
