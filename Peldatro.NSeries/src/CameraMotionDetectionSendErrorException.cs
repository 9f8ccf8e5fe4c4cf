/*
 * Defines a serializable application exception whose message is the localized motion-detection
 * send-error template, with the device's error text substituted through string.Format.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.NSeries
{
    [Serializable]
    public class CameraMotionDetectionSendErrorException : BaseApplicationException
    {
        public CameraMotionDetectionSendErrorException(string deviceError)
            : base(string.Format(ErrorMessages.CameraMotionDetectionSendErrorException, deviceError))
        {
        }

        /// <summary>
        /// Serialization constructor; binary deserialization needs it to rebuild the exception.
        /// </summary>
        protected CameraMotionDetectionSendErrorException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
