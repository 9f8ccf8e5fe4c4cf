/*
 * Each class here wraps one failure in the receive pipeline as a DifferentPublishException and
 * builds its message with string.Format from a resource template before the base constructor runs.
 * The templates come from ErrorMessages, or from LogMessages for one class, and are looked up when
 * the exception is constructed, using the culture those classes hold. After the message is built,
 * every public constructor sets the inherited publishVariant field to PublishVariants.onlyOnce.
 * Each class also has a protected serialization constructor, so its [Serializable] instances can
 * be rebuilt from SerializationInfo. Each format call must pass at least as many arguments as the
 * highest placeholder in its template needs, or string.Format throws FormatException inside the
 * constructor.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;
using VideoSource;

namespace Peldatro.RTP
{
    /// <summary>
    /// The int timestamp fills {0}, then conString.ip and conString.channel fill {1} and {2}.
    /// Timestamp 3600 on channel 2 reads "Timestamp: 3600 / IP: &lt;ip&gt; / Channel: 2".
    /// </summary>
    [Serializable]
    public class FreeRTPVideoFrameException : DifferentPublishException
    {
        /// <summary>
        /// conString must not be null, because its ip and channel fields are read while the base
        /// message is built, before the constructor body runs.
        /// </summary>
        public FreeRTPVideoFrameException(ConString conString, int timestamp) : base(string.Format(ErrorMessages.FreeRTPVideoFrameException, timestamp, conString.ip, conString.channel)) 
        {
            // This runs after the base constructor has received the finished message, and every
            // public constructor in this file repeats the same step.
            publishVariant = PublishVariants.onlyOnce;
        }
        /// <summary>
        /// This produces the same text as the two-argument overload, and the caught exception is
        /// kept only as InnerException without changing the message.
        /// </summary>
        public FreeRTPVideoFrameException(ConString conString, int timestamp, Exception inner) : base(string.Format(ErrorMessages.FreeRTPVideoFrameException, timestamp, conString.ip, conString.channel), inner) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        /// <summary>
        /// This is the deserialization path a [Serializable] exception needs. It does not assign
        /// publishVariant itself, and every other class here follows the same pattern.
        /// </summary>
        protected FreeRTPVideoFrameException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class GetVideoFrameFromPoolException : DifferentPublishException
    {
        /// <summary>
        /// Only an overload with an inner exception exists, so this is always raised wrapping
        /// another failure. ip fills {0} and channel fills {1}.
        /// </summary>
        public GetVideoFrameFromPoolException(ConString conString, Exception inner) : base(string.Format(ErrorMessages.GetVideoFrameFromPoolException, conString.ip, conString.channel), inner)
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        protected GetVideoFrameFromPoolException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class H264RTPPacketParsingException : DifferentPublishException
    {
        /// <summary>
        /// The arguments follow template order: sequence number, timestamp, NAL unit type, then ip.
        /// Sequence 17, timestamp 9000 and type 5 give "Sequence number: 17 / Timestamp: 9000 / NAL
        /// type: 5 / IP: &lt;ip&gt;".
        /// </summary>
        public H264RTPPacketParsingException(ConString connParameters, uint sequenceNumber, uint timestamp, int nal_unit_type) : base(string.Format(ErrorMessages.H264RTPPacketParsingException, sequenceNumber, timestamp, nal_unit_type, connParameters.ip)) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }
        /// <summary>
        /// The message matches the four-argument overload, and connParameters must not be null
        /// because ip is read directly.
        /// </summary>
        public H264RTPPacketParsingException(ConString connParameters, uint sequenceNumber, uint timestamp, int nal_unit_type, Exception inner) : base(string.Format(ErrorMessages.H264RTPPacketParsingException, sequenceNumber, timestamp, nal_unit_type, connParameters.ip), inner) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        protected H264RTPPacketParsingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class LogSequenceNumberMissingException : DifferentPublishException
    {
        /// <summary>
        /// Unlike the other classes, the template comes from LogMessages.Log_SequenceNumberMissing.
        /// Server text, ssrc 1234 and a caller-built list such as "5,6" fill its three slots in
        /// that order.
        /// </summary>
        public LogSequenceNumberMissingException(string rtpServer, uint ssrc, string sequenceNumbers) : base(string.Format(LogMessages.Log_SequenceNumberMissing, rtpServer, ssrc, sequenceNumbers))
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        protected LogSequenceNumberMissingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class MarkerMissingException : DifferentPublishException
    {
        /// <summary>
        /// Because this reads connParameters?.ip, a null connection leaves the IP slot empty
        /// instead of throwing. timestamp fills {0} and ssrc fills {1}.
        /// </summary>
        public MarkerMissingException(ConString connParameters, uint timestamp, uint ssrc) : base(string.Format(ErrorMessages.MarkerMissingException, timestamp, ssrc, connParameters?.ip))
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        protected MarkerMissingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class NewRTCPPacketProcessException : DifferentPublishException
    {
        /// <summary>
        /// The endpoint's ToString text, address and port, fills the single Server slot. A null
        /// endpoint throws NullReferenceException while the message is being built.
        /// </summary>
        public NewRTCPPacketProcessException(IPEndPoint serverEndPoint) : base(string.Format(ErrorMessages.NewRTCPPacketProcessException, serverEndPoint.ToString())) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }
        /// <summary>
        /// The same endpoint text is used, with the failure attached as InnerException.
        /// </summary>
        public NewRTCPPacketProcessException(IPEndPoint serverEndPoint, Exception inner) : base(string.Format(ErrorMessages.NewRTCPPacketProcessException, serverEndPoint.ToString()), inner) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        protected NewRTCPPacketProcessException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class NewRTPPacketProcessException : DifferentPublishException
    {
        /// <summary>
        /// This has the same shape as the RTCP variant but reads its own resource key, so the two
        /// messages can be worded differently although each template has one Server slot.
        /// </summary>
        public NewRTPPacketProcessException(IPEndPoint serverEndPoint) : base(string.Format(ErrorMessages.NewRTPPacketProcessException, serverEndPoint.ToString())) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }
        public NewRTPPacketProcessException(IPEndPoint serverEndPoint, Exception inner) : base(string.Format(ErrorMessages.NewRTPPacketProcessException, serverEndPoint.ToString()), inner) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        protected NewRTPPacketProcessException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class NewRTCPPacketSubscriberProcessException : DifferentPublishException
    {
        /// <summary>
        /// This is the subscriber-side RTCP variant. It uses the same single endpoint slot and must
        /// not get a null endpoint, because ToString is called on it.
        /// </summary>
        public NewRTCPPacketSubscriberProcessException(IPEndPoint serverEndPoint) : base(string.Format(ErrorMessages.NewRTCPPacketSubscriberProcessException, serverEndPoint.ToString())) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }
        public NewRTCPPacketSubscriberProcessException(IPEndPoint serverEndPoint, Exception inner) : base(string.Format(ErrorMessages.NewRTCPPacketSubscriberProcessException, serverEndPoint.ToString()), inner) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        protected NewRTCPPacketSubscriberProcessException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class NewRTPPacketSubscriberProcessingException : DifferentPublishException
    {
        /// <summary>
        /// This is the subscriber-side RTP variant, with the same single-slot endpoint formatting
        /// and the same non-null requirement.
        /// </summary>
        public NewRTPPacketSubscriberProcessingException(IPEndPoint serverEndPoint) : base(string.Format(ErrorMessages.NewRTPPacketSubscriberProcessingException, serverEndPoint.ToString())) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }
        public NewRTPPacketSubscriberProcessingException(IPEndPoint serverEndPoint, Exception inner) : base(string.Format(ErrorMessages.NewRTPPacketSubscriberProcessingException, serverEndPoint.ToString()), inner)
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        protected NewRTPPacketSubscriberProcessingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class NewFrameBlankException : DifferentPublishException
    {
        /// <summary>
        /// The StreamFormat enum value fills {0} through default enum formatting, and ip fills {1}.
        /// Only an overload with an inner exception is offered.
        /// </summary>
        public NewFrameBlankException(ConString connParameters, AudioVideoFormats.StreamFormat format, Exception inner) : base(string.Format(ErrorMessages.NewFrameBlankException, format, connParameters.ip), inner) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        protected NewFrameBlankException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class OnRtpFrameReceiveEventException : DifferentPublishException
    {
        /// <summary>
        /// An inner string.Format first joins ip and port into "ip:port", and that one string fills
        /// the single {0} slot. Port 554 yields "&lt;ip&gt;:554", and channel is not included.
        /// </summary>
        public OnRtpFrameReceiveEventException(ConString conString, Exception inner) : base(string.Format(ErrorMessages.OnRtpFrameReceiveEventException, string.Format("{0}:{1}", conString.ip, conString.port)), inner) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        protected OnRtpFrameReceiveEventException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class OnRtspMessageReceiveException : DifferentPublishException
    {
        /// <summary>
        /// Nothing is dereferenced here, so a null address or null message text leaves its slot
        /// empty instead of throwing. The message text is inserted unchanged after "Message:".
        /// </summary>
        public OnRtspMessageReceiveException(IPAddress deviceAddress, string rtspMessageText, Exception inner) : base(string.Format(ErrorMessages.OnRtspMessageReceiveException, deviceAddress, rtspMessageText), inner) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        protected OnRtspMessageReceiveException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class ReceiveBufferSizeException : DifferentPublishException
    {
        /// <summary>
        /// This takes an IPAddress rather than an endpoint, so the Server slot has no port. server
        /// must not be null, because ToString is called on it.
        /// </summary>
        public ReceiveBufferSizeException(IPAddress server) : base(string.Format(ErrorMessages.ReceiveBufferSizeException, server.ToString()))
        {
            publishVariant = PublishVariants.onlyOnce;
        }
        public ReceiveBufferSizeException(IPAddress server, Exception inner) : base(string.Format(ErrorMessages.ReceiveBufferSizeException, server.ToString()), inner) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        protected ReceiveBufferSizeException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class ReceivingBufferCopyException : DifferentPublishException
    {
        /// <summary>
        /// The five values go into the template in signature order: endpoint text, srcIndex,
        /// dstIndex, srcLength, buffLength. Values 0, 1400, 200 and 1500 appear in that sequence
        /// after the server text.
        /// </summary>
        public ReceivingBufferCopyException(IPEndPoint serverEndPoint, int srcIndex, int dstIndex, int srcLength, int buffLength) : base(string.Format(ErrorMessages.ReceivingBufferCopyException, serverEndPoint.ToString(), srcIndex, dstIndex, srcLength, buffLength)) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }
        public ReceivingBufferCopyException(IPEndPoint serverEndPoint, int srcIndex, int dstIndex, int srcLength, int buffLength, Exception inner) : base(string.Format(ErrorMessages.ReceivingBufferCopyException, serverEndPoint.ToString(), srcIndex, dstIndex, srcLength, buffLength), inner) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        protected ReceivingBufferCopyException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class RRPacketFormingException : DifferentPublishException
    {
        /// <summary>
        /// The template has no slots, so the resource text goes straight to the base with no
        /// string.Format call.
        /// </summary>
        public RRPacketFormingException() : base(ErrorMessages.RRPacketFormingException) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }
        /// <summary>
        /// The same fixed text is used, and the caught exception is attached as InnerException.
        /// </summary>
        public RRPacketFormingException(Exception inner) : base(ErrorMessages.RRPacketFormingException, inner) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        protected RRPacketFormingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class RTCPPacketFormingException : DifferentPublishException
    {
        /// <summary>
        /// This follows the RRPacketFormingException pattern with its own fixed resource text and
        /// no formatting.
        /// </summary>
        public RTCPPacketFormingException() : base(ErrorMessages.RTCPPacketFormingException) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }
        public RTCPPacketFormingException(Exception inner) : base(ErrorMessages.RTCPPacketFormingException, inner) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        protected RTCPPacketFormingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class RTCPPacketSendException : DifferentPublishException
    {
        /// <summary>
        /// This overload calls ToString on the endpoint, so it needs a non-null endpoint.
        /// </summary>
        public RTCPPacketSendException(IPEndPoint serverEndPoint) : base(string.Format(ErrorMessages.RTCPPacketSendException, serverEndPoint.ToString())) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }
        /// <summary>
        /// This overload passes the endpoint object itself, and string.Format calls its ToString. A
        /// null endpoint therefore gives an empty Server slot instead of an exception.
        /// </summary>
        public RTCPPacketSendException(IPEndPoint serverEndPoint, Exception inner) : base(string.Format(ErrorMessages.RTCPPacketSendException, serverEndPoint), inner) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        protected RTCPPacketSendException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class RTPFrameContentMissingException : DifferentPublishException
    {
        /// <summary>
        /// The uint timestamp fills {0} and ip fills {1}. connParameters is read directly here, not
        /// through ?.ip, so it must not be null.
        /// </summary>
        public RTPFrameContentMissingException(ConString connParameters, uint timestamp) : base(string.Format(ErrorMessages.RTPFrameContentMissingException, timestamp, connParameters.ip))
        {
            publishVariant = PublishVariants.onlyOnce;
        }
        public RTPFrameContentMissingException(ConString connParameters, uint timestamp, Exception inner) : base(string.Format(ErrorMessages.RTPFrameContentMissingException, timestamp, connParameters.ip), inner)
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        protected RTPFrameContentMissingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class RTPPacketHeaderExtensionIncorrectLengthException : DifferentPublishException
    {
        /// <summary>
        /// The length is the last parameter but the first template slot, so the format call
        /// reorders it. ssrc 7, sequence 100, timestamp 9000 and length 3 produce "Header extension
        /// length 3. SSRC: 7 / Sequence number: 100 / Timestamp: 9000".
        /// </summary>
        public RTPPacketHeaderExtensionIncorrectLengthException(uint ssrc, uint sequenceNumber, uint timestamp, int headerExtensionLength) : base(string.Format(ErrorMessages.RTPPacketHeaderExtensionIncorrectLengthException, headerExtensionLength, ssrc, sequenceNumber, timestamp))
        {
            publishVariant = PublishVariants.onlyOnce;
        }
        public RTPPacketHeaderExtensionIncorrectLengthException(uint ssrc, uint sequenceNumber, uint timestamp, int headerExtensionLength, Exception inner) : base(string.Format(ErrorMessages.RTPPacketHeaderExtensionIncorrectLengthException, headerExtensionLength, ssrc, sequenceNumber, timestamp), inner) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        protected RTPPacketHeaderExtensionIncorrectLengthException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class RTPPacketParseException : DifferentPublishException
    {
        /// <summary>
        /// No connection data is needed, because the three header values fill the slots in SSRC,
        /// sequence number, timestamp order.
        /// </summary>
        public RTPPacketParseException(uint ssrc, uint sequenceNumber, uint timestamp) : base(string.Format(ErrorMessages.RTPPacketParseException, ssrc, sequenceNumber, timestamp)) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }
        public RTPPacketParseException(uint ssrc, uint sequenceNumber, uint timestamp, Exception inner) : base(string.Format(ErrorMessages.RTPPacketParseException, ssrc, sequenceNumber, timestamp), inner) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        protected RTPPacketParseException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class RTPPacketSendException : DifferentPublishException
    {
        /// <summary>
        /// This chains to the three-argument overload with an empty error string, so the Error slot
        /// stays blank and only the endpoint appears, in {1}.
        /// </summary>
        public RTPPacketSendException(IPEndPoint serverEndPoint, Exception inner) : this(serverEndPoint, "", inner) { }
        /// <summary>
        /// error fills {0} ahead of the endpoint in {1}. The endpoint goes through string.Format
        /// without an explicit ToString call, so a null endpoint leaves that slot empty.
        /// </summary>
        public RTPPacketSendException(IPEndPoint serverEndPoint, string error, Exception inner) : base(string.Format(ErrorMessages.RTPPacketSendException, error, serverEndPoint), inner) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        protected RTPPacketSendException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class SDESPacketFormingException : DifferentPublishException
    {
        /// <summary>
        /// The text is fixed and has no placeholders, so it goes to the base unformatted.
        /// </summary>
        public SDESPacketFormingException() : base(ErrorMessages.SDESPacketFormingException) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }
        public SDESPacketFormingException(Exception inner) : base(ErrorMessages.SDESPacketFormingException, inner) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        protected SDESPacketFormingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class SDESPacketParseException : DifferentPublishException
    {
        /// <summary>
        /// This works like SDESPacketFormingException: fixed resource text, with an optional inner
        /// exception and nothing to format.
        /// </summary>
        public SDESPacketParseException() : base(ErrorMessages.SDESPacketParseException) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }
        public SDESPacketParseException(Exception inner) : base(ErrorMessages.SDESPacketParseException, inner) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        protected SDESPacketParseException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class SetCompleteAudioFrame2PoolException : DifferentPublishException
    {
        /// <summary>
        /// This uses the same three slots as FreeRTPVideoFrameException: int timestamp, then ip and
        /// channel. conString must not be null.
        /// </summary>
        public SetCompleteAudioFrame2PoolException(ConString conString, int timestamp) : base(string.Format(ErrorMessages.SetCompleteAudioFrame2PoolException, timestamp, conString.ip, conString.channel)) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }
        public SetCompleteAudioFrame2PoolException(ConString conString, int timestamp, Exception inner) : base(string.Format(ErrorMessages.SetCompleteAudioFrame2PoolException, timestamp, conString.ip, conString.channel), inner) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        protected SetCompleteAudioFrame2PoolException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class SetFrame2PoolByQueueClearException : DifferentPublishException
    {
        /// <summary>
        /// queueType is inserted unchanged into the fourth slot, after timestamp, ip and channel. A
        /// null queueType leaves it empty.
        /// </summary>
        public SetFrame2PoolByQueueClearException(ConString conString, int timestamp, string queueType) : base(string.Format(ErrorMessages.SetFrame2PoolByQueueClearException, timestamp, conString.ip, conString.channel, queueType)) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }
        public SetFrame2PoolByQueueClearException(ConString conString, int timestamp, string queueType, Exception inner) : base(string.Format(ErrorMessages.SetFrame2PoolByQueueClearException, timestamp, conString.ip, conString.channel, queueType), inner) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        protected SetFrame2PoolByQueueClearException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class SetFrame2PoolException : DifferentPublishException
    {
        /// <summary>
        /// There is no timestamp here, so poolSize fills the last slot after ip and channel. A pool
        /// size of 30 on channel 1 reads "IP: &lt;ip&gt; / Channel: 1 / PoolSize: 30".
        /// </summary>
        public SetFrame2PoolException(ConString conString, int poolSize) : base(string.Format(ErrorMessages.SetFrame2PoolException, conString.ip, conString.channel, poolSize)) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }
        public SetFrame2PoolException(ConString conString, int poolSize, Exception inner) : base(string.Format(ErrorMessages.SetFrame2PoolException, conString.ip, conString.channel, poolSize), inner) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        protected SetFrame2PoolException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class StartBitNotFoundException : DifferentPublishException
    {
        /// <summary>
        /// bytes01 is a string the caller has already formatted, and it is inserted unchanged into
        /// the Byte0 slot. connParameters may be null, because only ?.ip is read.
        /// </summary>
        public StartBitNotFoundException(ConString connParameters, uint timestamp, uint ssrc, string bytes01) : base(string.Format(ErrorMessages.StartBitNotFoundException, timestamp, ssrc, connParameters?.ip, bytes01))
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        protected StartBitNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class StartStopBitsNotCorrespondingException : DifferentPublishException
    {
        /// <summary>
        /// startStopCount fills the Start slot and stopBitsCount fills the Stop slot, after
        /// timestamp, ssrc and ip. Counts 3 and 2 read "... / Start: 3 / Stop: 2".
        /// </summary>
        public StartStopBitsNotCorrespondingException(ConString connParameters, int startStopCount, int stopBitsCount, uint timestamp, uint ssrc) : 
            base(string.Format(ErrorMessages.StartStopBitsNotCorrespondingException, timestamp, ssrc, connParameters?.ip, startStopCount, stopBitsCount))
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        protected StartStopBitsNotCorrespondingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class TcpRtpPacketHeaderException : DifferentPublishException
    {
        /// <summary>
        /// channel and length fill the second and third slots after the endpoint text. The endpoint
        /// must not be null, because ToString is called on it.
        /// </summary>
        public TcpRtpPacketHeaderException(IPEndPoint serverEndPoint, int channel, int length) : base(string.Format(ErrorMessages.TcpRtpPacketHeaderException, serverEndPoint.ToString(), channel, length))
        {
            publishVariant = PublishVariants.onlyOnce;
        }
        public TcpRtpPacketHeaderException(IPEndPoint serverEndPoint, int channel, int length, Exception inner) : base(string.Format(ErrorMessages.TcpRtpPacketHeaderException, serverEndPoint.ToString(), channel, length), inner) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        protected TcpRtpPacketHeaderException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class UnknownAudioModeException : DifferentPublishException
    {
        /// <summary>
        /// mode comes before the IP in the template, so the format call swaps the signature order.
        /// connParameters is dereferenced and must not be null.
        /// </summary>
        public UnknownAudioModeException(ConString connParameters, string mode) : base(string.Format(ErrorMessages.UnknownAudioModeException, mode, connParameters.ip))
        {
            publishVariant = PublishVariants.onlyOnce;
        }
        /// <summary>
        /// The message is the same as in the two-argument overload, with the caught exception
        /// preserved as InnerException.
        /// </summary>
        public UnknownAudioModeException(ConString connParameters, string mode, Exception inner) : base(string.Format(ErrorMessages.UnknownAudioModeException, mode, connParameters.ip), inner) 
        {
            publishVariant = PublishVariants.onlyOnce;
        }

        /// <summary>
        /// Like every class in this file, the serialization constructor only forwards to the base
        /// and sets nothing else.
        /// </summary>
        protected UnknownAudioModeException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

}
