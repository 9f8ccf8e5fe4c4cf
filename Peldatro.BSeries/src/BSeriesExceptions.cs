/*
 * Defines exceptions for the B-series network and SDK layer: broadcaster, listener and socket
 * creation; device search requests and answers; SDK packet parsing, ordering, sending and frame
 * assembly; SDK function calls; talk sending; audio format handling; and motion-detector
 * recreation. Messages come from ErrorMessages templates filled through String.Format, and an
 * inner exception is kept when one is given. The types derived from DifferentPublishException set
 * publishVariant in their constructors. All of them except SDKFunctionCallException set it to
 * fromErrorHandler, while SDKFunctionCallException defaults to Log and lets callers choose. The
 * BaseApplicationException types set no variant. SDKPacketDataTooShortException also exposes the
 * packet header it was built from.
 */
using OEMResources;
using System;
using System.Runtime.Serialization;

namespace Peldatro.BSeries
{
    /// <summary>
    /// ip fills {0} and port fills {1}. The int port prints as a plain decimal number, for example
    /// 554.
    /// </summary>
    [Serializable]
    public class BroadcasterCreateException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        public BroadcasterCreateException(string ip, int port) : base(String.Format(
            ErrorMessages.BroadcasterCreateException, ip, port)) {}

        public BroadcasterCreateException(string ip, int port, Exception inner) : base(String.Format(
            ErrorMessages.BroadcasterCreateException, ip, port), inner) {}

        protected BroadcasterCreateException(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }

    /// <summary>
    /// objectClass is used only as text for {0}. Nothing here inspects it.
    /// </summary>
    [Serializable]
    public class DataParseException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        public DataParseException(string objectClass) : base(String.Format(
            ErrorMessages.DataParseException, objectClass)) { }

        public DataParseException(string objectClass, Exception inner) : base(String.Format(
            ErrorMessages.DataParseException, objectClass), inner) { }

        protected DataParseException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// The three headers arrive already rendered as strings, so the caller decides how they are
    /// formatted. Because inner is optional, one constructor serves both cases, and a null inner
    /// leaves InnerException unset.
    /// </summary>
    [Serializable]
    public class SDKMediaPacketParseException : DifferentPublishExceptions.DifferentPublishException
    {
        public SDKMediaPacketParseException(string packetHeader, string frameHeader, string frameHeaderExt, Exception inner = null) : base(
            String.Format(ErrorMessages.SDKMediaPacketParseException, packetHeader, frameHeader, frameHeaderExt), inner) 
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        protected SDKMediaPacketParseException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class SDKFramePacketsMissingException : 
        DifferentPublishExceptions.DifferentPublishException
    {
        /// <summary>
        /// The uint frame number fills {0}. There is no overload with an inner exception.
        /// </summary>
        public SDKFramePacketsMissingException(uint frameNo) : 
            base(String.Format(ErrorMessages.SDKFramePacketsMissingException, frameNo))
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        protected SDKFramePacketsMissingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class SDKFrameFillingException : DifferentPublishExceptions.DifferentPublishException
    {
        /// <summary>
        /// The only public constructor requires an inner exception, so this type always wraps the
        /// failure that interrupted filling the frame.
        /// </summary>
        public SDKFrameFillingException(string frameDescription, Exception inner) : base(String.Format(ErrorMessages.SDKFrameFillingException, frameDescription), inner)
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        protected SDKFrameFillingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Three public constructors overlap. Each resolves by argument count and type, and each one's
    /// publishVariant follows from that choice.
    /// </summary>
    [Serializable]
    public class SDKFunctionCallException :DifferentPublishExceptions.DifferentPublishException
    {
        /// <summary>
        /// A call with exactly three strings binds here rather than to the optional-parameter
        /// constructor, because C# prefers a candidate that needs no defaulted arguments. The
        /// variant is Log.
        /// </summary>
        public SDKFunctionCallException(string functionName, string cameraIP, string errorMessage) : 
            base(String.Format(ErrorMessages.SDKFunctionCallException, functionName, cameraIP, errorMessage))
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.Log;
        }

        /// <summary>
        /// Gives the same message as the first constructor but uses the caller's variant. For
        /// example, passing PublishVariants.fromErrorHandler marks the failure for that route
        /// instead of Log.
        /// </summary>
        public SDKFunctionCallException(string functionName, string cameraIP, string errorMessage, DifferentPublishExceptions.PublishVariants pVariant) :
            base(String.Format(ErrorMessages.SDKFunctionCallException, functionName, cameraIP, errorMessage))
        {
            this.publishVariant = pVariant;
        }

        /// <summary>
        /// Reached when an inner exception is passed or only two arguments are given. (name, ip)
        /// puts an empty errorMessage into {2}, and when pVariant is omitted the variant is Log, as
        /// in the first constructor.
        /// </summary>
        public SDKFunctionCallException(string functionName, string cameraIP, string errorMessage = "", Exception innerException = null, DifferentPublishExceptions.PublishVariants pVariant = DifferentPublishExceptions.PublishVariants.Log) : 
            base(String.Format(ErrorMessages.SDKFunctionCallException, functionName, cameraIP, errorMessage), innerException)
        {
            this.publishVariant = pVariant;
        }

        protected SDKFunctionCallException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class SDKG726DataParseException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        /// <summary>
        /// The separator type name fills {0}. There is no overload with an inner exception.
        /// </summary>
        public SDKG726DataParseException(string separatorTypeName) : base(String.Format(
            ErrorMessages.SDKG726DataParseException, separatorTypeName))
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        protected SDKG726DataParseException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }


    [Serializable]
    public class SDKPacketDataTooShortException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        /// <summary>
        /// A getter-only auto-property, so only the constructor can assign it. The deserialization
        /// constructor does not restore it from SerializationInfo, so it holds its default after
        /// the exception is rebuilt.
        /// </summary>
        public Peldatro.BSeries.SDK.Definitions.COMM_HEAD Header { get; }

        /// <summary>
        /// The message shows header.nErrorCode as {0} and header.nBufSize as {1}. The whole header
        /// is kept in Header for handlers that need its other fields.
        /// </summary>
        public SDKPacketDataTooShortException(Peldatro.BSeries.SDK.Definitions.COMM_HEAD header, Exception inner = null) : base(String.Format(
            ErrorMessages.SDKPacketDataTooShortException, header.nErrorCode, header.nBufSize), inner)
        {
            this.Header = header;
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        protected SDKPacketDataTooShortException(SerializationInfo info, StreamingContext context) : base(info,
            context)
        {
        }
    }

    [Serializable]
    public class SDKPacketWrongOrderException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        /// <summary>
        /// With details set to "seq 5", the message is the resource text followed by " seq 5". A
        /// null details leaves only the resource text. An empty string still appends the single
        /// space.
        /// </summary>
        public SDKPacketWrongOrderException(string details = null) : base(ErrorMessages.SDKPacketWrongOrderException + (details != null ? $" {details}" : ""))
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        protected SDKPacketWrongOrderException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class SDKPacketSendException : DifferentPublishExceptions.DifferentPublishException
    {
        /// <summary>
        /// The packet arrives as a string and fills {0}, so the caller decides how it is rendered.
        /// </summary>
        public SDKPacketSendException(string packet) : base(String.Format(
            ErrorMessages.SDKPacketSendException, packet))
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        protected SDKPacketSendException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Uses a fixed message with no arguments and derives from BaseApplicationException, so no
    /// variant is set.
    /// </summary>
    [Serializable]
    public class DeviceFindException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        public DeviceFindException() : base(ErrorMessages.DeviceFindException) { }

        public DeviceFindException(Exception inner) : base(ErrorMessages.DeviceFindException, inner) { }

        protected DeviceFindException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class DeviceIsBusyException :
        Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        /// <summary>
        /// Like GetActivexHttpException, it identifies the device by HttpHost, and a null
        /// connectionParams throws before the base constructor runs.
        /// </summary>
        public DeviceIsBusyException(VideoSource.ConString connectionParams) : base(String.Format(
            ErrorMessages.DeviceIsBusyException, connectionParams.HttpHost))
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        public DeviceIsBusyException(VideoSource.ConString connectionParams, 
            Exception inner) : base(String.Format(
            ErrorMessages.DeviceIsBusyException, connectionParams.HttpHost), inner)
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        protected DeviceIsBusyException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class FrameReceivingException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        /// <summary>
        /// A null connParams or a null ip puts an empty string into {0}. Unlike most ConString
        /// constructors here, this one therefore accepts a null argument without a
        /// NullReferenceException.
        /// </summary>
        public FrameReceivingException(VideoSource.ConString connParams) : base(
            String.Format(ErrorMessages.FrameReceivingException, connParams!=null && connParams.ip != null ? connParams.ip : ""))
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        public FrameReceivingException(VideoSource.ConString connParams, Exception inner) : base(
            String.Format(ErrorMessages.FrameReceivingException, connParams != null && connParams.ip != null ? connParams.ip : ""), inner)
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        protected FrameReceivingException(SerializationInfo info, StreamingContext context) : base(info,
            context)
        {
        }
    }

    [Serializable]
    public class ListenerCreateException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        /// <summary>
        /// Only the port is formatted, into {0}, because a listener is identified here by its port
        /// alone.
        /// </summary>
        public ListenerCreateException(int port) : base(String.Format(
            ErrorMessages.ListenerCreateException, port)) {}

        public ListenerCreateException(int port, Exception inner) : base(String.Format(
            ErrorMessages.ListenerCreateException, port), inner) {}

        protected ListenerCreateException(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }

    /// <summary>
    /// The IPEndPoint is formatted through its ToString, giving address:port text in {0}. A null
    /// endPoint is rendered as an empty string by String.Format.
    /// </summary>
    [Serializable]
    public class SearchRequestAnswerReceivingException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        public SearchRequestAnswerReceivingException(System.Net.IPEndPoint endPoint) : base(String.Format(
            ErrorMessages.SearchRequestAnswerReceivingException, endPoint))
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        public SearchRequestAnswerReceivingException(System.Net.IPEndPoint endPoint,
            Exception inner) : base(String.Format(
            ErrorMessages.SearchRequestAnswerReceivingException, endPoint), inner)
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        protected SearchRequestAnswerReceivingException(SerializationInfo info, StreamingContext context) : base(info,
            context)
        {
        }
    }

    /// <summary>
    /// Same endpoint formatting as SearchRequestAnswerReceivingException, with its own template for
    /// the sending side.
    /// </summary>
    [Serializable]
    public class SearchRequestSendingException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        public SearchRequestSendingException(System.Net.IPEndPoint endPoint) : base(String.Format(
            ErrorMessages.SearchRequestSendingException, endPoint))
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        public SearchRequestSendingException(System.Net.IPEndPoint endPoint,
            Exception inner) : base(String.Format(
            ErrorMessages.SearchRequestSendingException, endPoint), inner)
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        protected SearchRequestSendingException(SerializationInfo info, StreamingContext context) : base(info,
            context)
        {
        }
    }

    [Serializable]
    public class SocketCreateException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        /// <summary>
        /// Passes ip twice and then port to the ListenerCreateException template, so any {0} and
        /// {1} in that template both show ip and {2} shows the port.
        /// </summary>
        public SocketCreateException(string ip, int port) : base(String.Format(
            ErrorMessages.ListenerCreateException, ip, ip, port)) { }

        public SocketCreateException(string ip, int port, Exception inner) : base(String.Format(
            ErrorMessages.ListenerCreateException, ip, ip, port), inner) { }

        protected SocketCreateException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class TalkHandlerSendException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        /// <summary>
        /// packetBytes fills {0} and bytesSent fills {1}. For example, a 320-byte packet of which
        /// 120 bytes were sent gives 320 and 120 in that order.
        /// </summary>
        public TalkHandlerSendException(int packetBytes, int bytesSent) : base(String.Format(
            ErrorMessages.TalkHandlerSendException, packetBytes, bytesSent))
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        public TalkHandlerSendException(int packetBytes, int bytesSent, Exception inner) : base(String.Format(
            ErrorMessages.TalkHandlerSendException, packetBytes, bytesSent), inner)
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        protected TalkHandlerSendException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class UnknownEncodeAudioFormatException :
        Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        /// <summary>
        /// format fills {0}. A null connParams gives an empty string in {1}, and a non-null one
        /// with a null ip is also rendered as empty by String.Format.
        /// </summary>
        public UnknownEncodeAudioFormatException(string format, VideoSource.ConString connParams) : base(String.Format(
            ErrorMessages.UnknownEncodeAudioFormatException, format, connParams == null ? "" : connParams.ip)) { }

        public UnknownEncodeAudioFormatException(string format, VideoSource.ConString connParams, Exception inner) : base(String.Format(ErrorMessages.UnknownEncodeAudioFormatException, format, connParams == null ? "" : connParams.ip), inner) { }

        protected UnknownEncodeAudioFormatException(SerializationInfo info,
            StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class MotionDetectorRecreateException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        /// <summary>
        /// The ip, with a null guard, fills {0} and the ushort port fills {1}. The only public
        /// constructor requires the inner exception that caused the recreation to fail.
        /// </summary>
        public MotionDetectorRecreateException(ushort port, VideoSource.ConString connectionParams, Exception inner) 
            : base(String.Format(ErrorMessages.MotionDetectorRecreationError, 
                (connectionParams == null ? "" : connectionParams.ip), port), inner) { }

        protected MotionDetectorRecreateException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
