/*
 * Exception type whose message is built by inserting the given ip into the
 * ErrorMessages.UpdateFirmwareException format string. The overload that takes an inner exception
 * keeps the underlying cause.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.DeviceStreamReceptionInterface
{
    [Serializable]
    public class UpdateFirmwareException : DifferentPublishException
    {
        public UpdateFirmwareException(string ip) 
            : base(String.Format(ErrorMessages.UpdateFirmwareException, ip)){}

        public UpdateFirmwareException(string ip, Exception inner)
            : base(String.Format(ErrorMessages.UpdateFirmwareException, ip), inner){ }

        /// <summary>
        /// Serialization constructor that the Serializable attribute needs to rebuild the
        /// exception.
        /// </summary>
        protected UpdateFirmwareException(SerializationInfo info, StreamingContext context) : base(info, context) { }

    }
}
