/*
 * Application exception whose message is the localized AudioFormatsDenotationException resource
 * template, with the camera IP from the connection parameters placed into it by string.Format.
 */
using System.Runtime.Serialization;


namespace Peldatro.BSeries.CamSettings
{
    [System.Serializable]
    public class AudioFormatsDenotationException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        public AudioFormatsDenotationException(VideoSource.ConString connectionParams)
            : base(string.Format(Peldatro.BSeries.CamSettings.ErrorMessages.AudioFormatsDenotationException, connectionParams.ip)) { }

        /// <summary>
        /// Builds the same message and keeps the underlying failure as the inner exception.
        /// </summary>
        public AudioFormatsDenotationException(VideoSource.ConString connectionParams, System.Exception inner)
            : base(string.Format(Peldatro.BSeries.CamSettings.ErrorMessages.AudioFormatsDenotationException, connectionParams.ip), inner) { }

        /// <summary>
        /// Deserialization constructor that the [Serializable] attribute needs to rebuild the
        /// exception.
        /// </summary>
        protected AudioFormatsDenotationException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
