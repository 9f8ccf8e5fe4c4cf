using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.RTSP
{
    /// <summary>An RTSP request could not be sent, or its reply not read.</summary>
    [Serializable]
    public class RTSPCommandSendException : DifferentPublishException
    {
        public RTSPCommandSendException(string command, string uri, Exception inner)
            : base(string.Format(ErrorMessages.RTSPCommandSendException, command, uri), inner) { }

        protected RTSPCommandSendException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>The server answered a request with a code other than 200.</summary>
    [Serializable]
    public class RtspServerResponseCodeNotOKException : DifferentPublishException
    {
        public RtspServerResponseCodeNotOKException(string operation, string uri, ReturnCode returnCode)
            : base(string.Format(ErrorMessages.RtspServerResponseCodeNotOKException, returnCode.numValue, operation, returnCode.strValue, uri)) { }

        protected RtspServerResponseCodeNotOKException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>The DESCRIBE reply lacks a stream description the session needs.</summary>
    [Serializable]
    public class ServerAnswerNotContainRequiredDataException : DifferentPublishException
    {
        public ServerAnswerNotContainRequiredDataException(string answer, string uri, string dataName)
            : base(string.Format(ErrorMessages.ServerAnswerNotContainRequiredDataException, dataName, uri, answer)) { }

        public ServerAnswerNotContainRequiredDataException(string answer, string uri, string dataName, Exception inner)
            : base(string.Format(ErrorMessages.ServerAnswerNotContainRequiredDataException, dataName, uri, answer), inner) { }

        protected ServerAnswerNotContainRequiredDataException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>OPTIONS, DESCRIBE or SETUP failed, or the RTP receivers could not start.</summary>
    [Serializable]
    public class RTSPSessionOpeningException : DifferentPublishException
    {
        public RTSPSessionOpeningException(string uri, Exception inner)
            : base(string.Format(ErrorMessages.RTSPSessionOpeningException, uri), inner) { }

        protected RTSPSessionOpeningException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>No session id came with the SETUP replies.</summary>
    [Serializable]
    public class RTSPSessionIdReceivingException : DifferentPublishException
    {
        public RTSPSessionIdReceivingException(string uri)
            : base(string.Format(ErrorMessages.RTSPSessionIdReceivingException, uri)) { }

        protected RTSPSessionIdReceivingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>An RTP packet carries a payload type that neither the video nor the audio stream has.</summary>
    [Serializable]
    public class UnrecognizedPacketException : DifferentPublishException
    {
        public UnrecognizedPacketException(string ip, int channel, int payloadType)
            : base(string.Format(ErrorMessages.UnrecognizedPacketException, payloadType, ip, channel)) { }

        protected UnrecognizedPacketException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
