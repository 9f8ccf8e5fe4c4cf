/*
 * Defines the exception types thrown by the camera driver, each turning its constructor arguments
 * into a message through String.Format on an ErrorMessages template. Types derived from
 * BaseApplicationException carry only the message and an optional inner exception. Types derived
 * from DifferentPublishException also set the inherited publishVariant field to Log, to Runtime or
 * to the enum's zero value, which selects how the error is published. Connection details come from
 * ConString, usually its ip. Some constructors replace a null ConString with an empty string,
 * while others dereference it directly. Every type has a protected SerializationInfo constructor
 * to match its [Serializable] attribute.
 */
using Peldatro.DifferentPublishExceptions;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Net;
using System.Runtime.Serialization;
using VideoSource;

namespace Peldatro.BDSeries
{
    [Serializable()]
    public class InvalidFirmwareFileException : BaseApplicationException
    {
        /// <summary>
        /// connParams defaults to null. A null value puts an empty string into the template's IP
        /// slot instead of throwing, so the file name alone still produces a message.
        /// </summary>
        public InvalidFirmwareFileException(String file, ConString connParams = null)
            : base(String.Format(ErrorMessages.InvalidFirmwareFileException, file, connParams == null ? "" : connParams.ip))
        {
        }
        public InvalidFirmwareFileException(String file, ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.InvalidFirmwareFileException, file, connParams == null ? "" : connParams.ip), inner)
        {
        }
        /// <summary>
        /// Needed for [Serializable] round-tripping. It only hands info and context to the base and
        /// formats nothing.
        /// </summary>
        protected InvalidFirmwareFileException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
    [Serializable()]
    public class ListenerCreateException : BaseApplicationException
    {
        /// <summary>
        /// The port is the only template argument, so for example 8080 fills placeholder {0}.
        /// </summary>
        public ListenerCreateException(int port)
            : base(String.Format(ErrorMessages.ListenerCreateException, port))
        {
        }
        public ListenerCreateException(int port, Exception inner)
            : base(String.Format(ErrorMessages.ListenerCreateException, port), inner)
        {
        }
        protected ListenerCreateException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
    [Serializable()]
    public class MotionDetectorRecreateException : BaseApplicationException
    {
        /// <summary>
        /// The template receives the IP first and then the port, the reverse of the parameter
        /// order. A null connectionParams gives an empty IP, and no overload exists without an
        /// inner exception.
        /// </summary>
        public MotionDetectorRecreateException(ushort port, ConString connectionParams, Exception inner)
            : base(String.Format(ErrorMessages.MotionDetectorRecreationError, connectionParams == null ? "" : connectionParams.ip, port), inner)
        {
        }
        protected MotionDetectorRecreateException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
    [Serializable()]
    public class SearchException : DifferentPublishException
    {
        /// <summary>
        /// The message is the bare template with no arguments, so the cause is carried only by
        /// inner.
        /// </summary>
        public SearchException(Exception inner) : base(ErrorMessages.SearchException, inner)
        {
            publishVariant = PublishVariants.Log;
        }
        /// <summary>
        /// Does not assign publishVariant, so after deserialization its value depends on what the
        /// base restores.
        /// </summary>
        protected SearchException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
    [Serializable()]
    public class SendSearchRequestException : DifferentPublishException
    {
        /// <summary>
        /// host is formatted through its ToString text, and String.Format renders a null host as an
        /// empty string.
        /// </summary>
        public SendSearchRequestException(IPAddress host, Exception inner) : base(String.Format(ErrorMessages.SendSearchRequestException, host), inner)
        {
            publishVariant = PublishVariants.Log;
        }

        protected SendSearchRequestException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable()]
    public class StringBlockParseException : DifferentPublishException
    {
        /// <summary>
        /// The message uses conString.HttpHost rather than ip, with an empty string when conString
        /// is null.
        /// </summary>
        public StringBlockParseException(ConString conString, Exception inner)
            : base(String.Format(ErrorMessages.StringBlockParseException, conString != null ? conString.HttpHost : ""), inner)
        {
            publishVariant = PublishVariants.Log;
        }
        /// <summary>
        /// Unlike most serialization constructors here, this one assigns Log after the base
        /// restores state, so a deserialized instance always reports Log.
        /// </summary>
        protected StringBlockParseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            publishVariant = PublishVariants.Log;
        }
    }

    /// <summary>
    /// No constructor of this type assigns publishVariant, so it keeps whatever value
    /// DifferentPublishException gives it.
    /// </summary>
    [Serializable()]
    public class ParseFPSException : DifferentPublishException
    {
        public ParseFPSException() : base(ErrorMessages.ParseFPSException) { }
        public ParseFPSException(Exception inner) : base(ErrorMessages.ParseFPSException, inner) { }
        protected ParseFPSException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable()]
    public class DontSupportParamValueException : DifferentPublishException
    {
        /// <summary>
        /// Name and Value fill the template in that order, and publishVariant is left at the base
        /// value in every overload.
        /// </summary>
        public DontSupportParamValueException(string Name, string Value) : base(String.Format(ErrorMessages.DontSupportParamValueException, Name, Value)) { }
        public DontSupportParamValueException(string Name, string Value, Exception inner) : base(String.Format(ErrorMessages.DontSupportParamValueException, Name, Value), inner) { }
        protected DontSupportParamValueException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable()]
    public class ResponseOfMotionDetectionParametresException : DifferentPublishException
    {
        /// <summary>
        /// connection must not be null. connection.ip is read while the base message is built, so a
        /// null argument throws NullReferenceException before this exception exists.
        /// </summary>
        public ResponseOfMotionDetectionParametresException(string request, ConString connection) : base(String.Format(ErrorMessages.ResponseOfMotionDetectionParametresException, request, connection.ip))
        {
            publishVariant = PublishVariants.Log;
        }
        /// <summary>
        /// Takes the same arguments in the same order and has the same non-null precondition as the
        /// overload above, and also keeps the cause in inner.
        /// </summary>
        public ResponseOfMotionDetectionParametresException(string request, ConString connection, Exception inner) : base(String.Format(ErrorMessages.ResponseOfMotionDetectionParametresException, request, connection.ip), inner)
        {
            publishVariant = PublishVariants.Log;
        }
        protected ResponseOfMotionDetectionParametresException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable()]
    public class ErrorOfRequestCreationException : DifferentPublishException
    {
        /// <summary>
        /// Uses the same argument order and non-null precondition as the motion-detection
        /// exception, but marks the error Runtime instead of Log.
        /// </summary>
        public ErrorOfRequestCreationException(string request, ConString connection) : base(String.Format(ErrorMessages.ErrorOfRequestCreationException, request, connection.ip))
        {
            publishVariant = PublishVariants.Runtime;
        }
        public ErrorOfRequestCreationException(string request, ConString connection, Exception inner) : base(String.Format(ErrorMessages.ErrorOfRequestCreationException, request, connection.ip), inner)
        {
            publishVariant = PublishVariants.Runtime;
        }
        protected ErrorOfRequestCreationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    [Serializable()]
    public class ProcessSearchResponseException : DifferentPublishException
    {
        /// <summary>
        /// ep is formatted through its ToString text, which puts address and port together in the
        /// message.
        /// </summary>
        public ProcessSearchResponseException(IPEndPoint ep, Exception inner) : base(String.Format(ErrorMessages.ProcessSearchResponseException, ep), inner)
        {
            publishVariant = PublishVariants.Log;
        }

        protected ProcessSearchResponseException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
    [Serializable()]
    public class ResolutionsListLoadException : DifferentPublishException
    {
        /// <summary>
        /// type is passed before host, the reverse of the parameter order, so placeholder {0}
        /// receives type and {1} receives host.
        /// </summary>
        public ResolutionsListLoadException(string host, string type) : base(String.Format(ErrorMessages.ResolutionsListLoadException, type, host))
        {
            publishVariant = PublishVariants.Log;
        }

        protected ResolutionsListLoadException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable()]
    public class InvalidParametersException : DifferentPublishException
    {
        /// <summary>
        /// Reads conStr.Host without a null check and sets no publishVariant.
        /// </summary>
        public InvalidParametersException(ConString conStr, string requestString) : base(String.Format(ErrorMessages.InvalidParametersException, conStr.Host, requestString)) { }

        protected InvalidParametersException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable()]
    public class UnknownEncodeAudioFormatException : BaseApplicationException
    {
        /// <summary>
        /// Tolerates null in the same way as InvalidFirmwareFileException: a null connParams gives
        /// an empty IP, and format goes into the first placeholder.
        /// </summary>
        public UnknownEncodeAudioFormatException(string format, ConString connParams)
            : base(String.Format(ErrorMessages.UnknownEncodeAudioFormatException, format, connParams == null ? "" : connParams.ip))
        {
        }
        public UnknownEncodeAudioFormatException(string format, ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.UnknownEncodeAudioFormatException, format, connParams == null ? "" : connParams.ip), inner)
        {
        }
        protected UnknownEncodeAudioFormatException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable()]
    public class FisheyeInitializationException : DifferentPublishException
    {
        /// <summary>
        /// Without an inner exception publishVariant becomes the enum's zero value, whereas the
        /// overload with inner sets Log. Both overloads read connParams.ip with no null guard.
        /// </summary>
        public FisheyeInitializationException(ConString connParams) : base(String.Format(ErrorMessages.FisheyeInitializationException, connParams.ip))
        {
            publishVariant = default(PublishVariants);
        }
        public FisheyeInitializationException(ConString connParams, Exception inner) : base(String.Format(ErrorMessages.FisheyeInitializationException, connParams.ip), inner)
        {
            publishVariant = PublishVariants.Log;
        }
        protected FisheyeInitializationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable()]
    public class SetFishEyeParametrsException : DifferentPublishException
    {
        /// <summary>
        /// Both overloads assign the enum's zero value, so this type never selects Log or Runtime
        /// by itself.
        /// </summary>
        public SetFishEyeParametrsException(ConString connParams) : base(String.Format(ErrorMessages.SetFishEyeParametrsException, connParams.ip))
        {
            publishVariant = default(PublishVariants);
        }
        public SetFishEyeParametrsException(ConString connParams, Exception inner) : base(String.Format(ErrorMessages.SetFishEyeParametrsException, connParams.ip), inner)
        {
            publishVariant = default(PublishVariants);
        }
        protected SetFishEyeParametrsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable()]
    public class SetDewarpFishEyeImageException : DifferentPublishException
    {
        /// <summary>
        /// Carries the dewarp request rather than connection data. Width, height, pan, tilt and
        /// zoom fill placeholders {0} through {4} in that order.
        /// </summary>
        public SetDewarpFishEyeImageException(int destinationWidth, int destinationHeight, int pan, int tilt, float zoom)
            : base(String.Format(ErrorMessages.SetDewarpFishEyeImageException, destinationWidth, destinationHeight, pan, tilt, zoom))
        {
            publishVariant = default(PublishVariants);
        }
        public SetDewarpFishEyeImageException(int destinationWidth, int destinationHeight, int pan, int tilt, float zoom, Exception inner)
            : base(String.Format(ErrorMessages.SetDewarpFishEyeImageException, destinationWidth, destinationHeight, pan, tilt, zoom), inner)
        {
            publishVariant = default(PublishVariants);
        }
        protected SetDewarpFishEyeImageException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable()]
    public class DewarpFrameException : DifferentPublishException
    {
        /// <summary>
        /// Formats the DecodeAndDewarpFrameException template. As in
        /// FisheyeInitializationException, the plain overload uses the zero value and the overload
        /// with inner uses Log.
        /// </summary>
        public DewarpFrameException(ConString connParams) : base(String.Format(ErrorMessages.DecodeAndDewarpFrameException, connParams.ip))
        {
            publishVariant = default(PublishVariants);
        }
        public DewarpFrameException(ConString connParams, Exception inner) : base(String.Format(ErrorMessages.DecodeAndDewarpFrameException, connParams.ip), inner)
        {
            publishVariant = PublishVariants.Log;
        }
        protected DewarpFrameException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable()]
    public class EPTZWrapperDisposeException : DifferentPublishException
    {
        /// <summary>
        /// Both overloads read conParams.ip without a null check and mark the error for logging.
        /// </summary>
        public EPTZWrapperDisposeException(ConString conParams) : base(String.Format(ErrorMessages.EPTZWrapperDisposeException, conParams.ip))
        {
            publishVariant = PublishVariants.Log;
        }
        public EPTZWrapperDisposeException(ConString conParams, Exception inner) : base(String.Format(ErrorMessages.EPTZWrapperDisposeException, conParams.ip), inner)
        {
            publishVariant = PublishVariants.Log;
        }
        protected EPTZWrapperDisposeException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable()]
    public class ErrorOfParsePresetNumberException : DifferentPublishException
    {
        /// <summary>
        /// Only an overload with an inner exception exists, and the message itself takes no
        /// arguments.
        /// </summary>
        public ErrorOfParsePresetNumberException(Exception inner) : base(ErrorMessages.ErrorOfParsePresetNumberException, inner)
        {
            publishVariant = PublishVariants.Log;
        }
        protected ErrorOfParsePresetNumberException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable()]
    public class PtzCommandFailureException : DifferentPublishException
    {
        /// <summary>
        /// Takes no arguments at all, so the message is the fixed template and there is no inner
        /// exception.
        /// </summary>
        public PtzCommandFailureException() : base(ErrorMessages.PtzCommandFailureException)
        {
            publishVariant = PublishVariants.Log;
        }
        protected PtzCommandFailureException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
