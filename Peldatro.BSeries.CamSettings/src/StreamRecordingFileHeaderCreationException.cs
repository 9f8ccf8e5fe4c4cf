/*
 * Application exception whose message is the localized StreamRecordingFileHeaderCreationException
 * template, with only the camera IP from the connection parameters inserted as {0}.
 */
using System.Runtime.Serialization;


namespace Peldatro.BSeries.CamSettings
{
    [System.Serializable]
    public class StreamRecordingFileHeaderCreationException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        public StreamRecordingFileHeaderCreationException(VideoSource.ConString connectionParams)
            : base(string.Format(Peldatro.BSeries.CamSettings.ErrorMessages.StreamRecordingFileHeaderCreationException, connectionParams.ip)) { }

        /// <summary>
        /// Builds the same message and keeps the failure that caused it as the inner exception.
        /// </summary>
        public StreamRecordingFileHeaderCreationException(VideoSource.ConString connectionParams, System.Exception inner)
            : base(string.Format(Peldatro.BSeries.CamSettings.ErrorMessages.StreamRecordingFileHeaderCreationException, connectionParams.ip), inner) { }

        /// <summary>
        /// Deserialization constructor that the [Serializable] attribute needs.
        /// </summary>
        protected StreamRecordingFileHeaderCreationException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
