/*
 * Defines serializable exception types whose messages come from ErrorMessages templates, most of
 * them formatted with the ip of the ConString they receive. Types deriving from
 * DifferentPublishException also set the inherited publishVariant in each public constructor,
 * choosing OnlyFile for some and Both for others. Types deriving from BaseApplicationException set
 * nothing beyond the message and the inner exception. Each type has a protected serialization
 * constructor that passes straight to its base, so the exception can be rebuilt after being
 * serialized.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Runtime.Serialization;
using System;
using Peldatro.DifferentPublishExceptions;
using VideoSource;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// The attribute and the protected SerializationInfo constructor work together to let the
    /// exception be serialized and rebuilt; dropping either one breaks that round trip.
    /// </summary>
    [Serializable]
    public class CloseChannelException : DifferentPublishException
    {
        /// <summary>
        /// string.Format puts conStr.ip into the {0} placeholder of the template; a template that
        /// used {1} or higher would throw FormatException while the exception is still being built.
        /// </summary>
        public CloseChannelException(ConString conStr)
            :
            base(string.Format(ErrorMessages.CloseChannelException, conStr.ip))
        {
            // publishVariant is assigned only after the base constructor has finished, so the base
            // constructor never sees OnlyFile, and both public constructors must repeat the
            // assignment.
            publishVariant = PublishVariants.OnlyFile;
        }

        public CloseChannelException(ConString conStr, Exception inner)
            :
            base(string.Format(ErrorMessages.CloseChannelException, conStr.ip), inner)
        {
            publishVariant = PublishVariants.OnlyFile;
        }

        /// <summary>
        /// publishVariant is not assigned here, so after deserialization it holds whatever the base
        /// serialization constructor restores or leaves.
        /// </summary>
        protected CloseChannelException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class ConfigureVideoException : BaseApplicationException
    {
        public ConfigureVideoException(ConString connectionParams)
            :
            base(string.Format(ErrorMessages.ConfigureVideoException, connectionParams.ip))
        {

        }

        public ConfigureVideoException(ConString connectionParams, Exception inner)
            :
            base(string.Format(ErrorMessages.ConfigureVideoException, connectionParams.ip), inner)
        {

        }

        protected ConfigureVideoException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class SensorFormLoadException : BaseApplicationException
    {
        /// <summary>
        /// The template is passed unformatted, so any placeholder in it shows up literally in the
        /// message.
        /// </summary>
        public SensorFormLoadException()
            :
            base(ErrorMessages.SensorFormLoadException)
        {

        }

        public SensorFormLoadException(ConString connectionParams, string protocolName, Exception inner)
            :
            base(ErrorMessages.SensorFormLoadException, inner)
        {

        }

        protected SensorFormLoadException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class GetAlarmDelayForCameraException : DifferentPublishException
    {
        public GetAlarmDelayForCameraException(ConString connectionParams)
            :
            base(string.Format(ErrorMessages.GetAlarmDelayForCameraException, connectionParams.ip))
        {
            // Both is used here and by ReconnectException and SDKMessageProcessingException, while
            // CloseChannelException and LogoffException use OnlyFile.
            publishVariant = PublishVariants.Both;
        }

        public GetAlarmDelayForCameraException(ConString connectionParams, Exception inner)
            :
            base(string.Format(ErrorMessages.GetAlarmDelayForCameraException, connectionParams.ip), inner)
        {
            publishVariant = PublishVariants.Both;
        }

        protected GetAlarmDelayForCameraException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class CameraConnectCamIDInvalidException : BaseApplicationException
    {
        public CameraConnectCamIDInvalidException(ConString connectionParams)
            :
            base(string.Format(ErrorMessages.CameraConnectCamIDInvalidException, connectionParams.ip))
        {

        }

        public CameraConnectCamIDInvalidException(ConString connectionParams, Exception inner)
            :
            base(string.Format(ErrorMessages.CameraConnectCamIDInvalidException, connectionParams.ip), inner)
        {

        }

        protected CameraConnectCamIDInvalidException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class LogoffException : DifferentPublishException
    {
        public LogoffException(ConString conStr)
            :
            base(string.Format(ErrorMessages.LogoffException, conStr.ip))
        {
            publishVariant = PublishVariants.OnlyFile;
        }

        public LogoffException(ConString conStr, Exception inner)
            :
            base(string.Format(ErrorMessages.LogoffException, conStr.ip), inner)
        {
            publishVariant = PublishVariants.OnlyFile;
        }

        protected LogoffException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class ReconnectException : DifferentPublishException
    {
        /// <summary>
        /// String.Format is the same method as string.Format, since string is the C# alias for
        /// System.String.
        /// </summary>
        public ReconnectException(ConString conStr)
            :
            base(String.Format(ErrorMessages.ReconnectException, conStr.ip))
        {
            publishVariant = PublishVariants.Both;
        }

        public ReconnectException(ConString conStr, Exception inner)
            :
            base(String.Format(ErrorMessages.ReconnectException, conStr.ip), inner)
        {
            publishVariant = PublishVariants.Both;
        }

        protected ReconnectException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class SDKMessageProcessingException : DifferentPublishException
    {
        /// <summary>
        /// No ConString is taken, so the message is the plain template with no ip in it.
        /// </summary>
        public SDKMessageProcessingException()
            :
            base(ErrorMessages.SDKMessageProcessingException)
        {
            publishVariant = PublishVariants.Both;
        }

        public SDKMessageProcessingException(Exception inner)
            :
            base(ErrorMessages.SDKMessageProcessingException, inner)
        {
            publishVariant = PublishVariants.Both;
        }

        protected SDKMessageProcessingException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
