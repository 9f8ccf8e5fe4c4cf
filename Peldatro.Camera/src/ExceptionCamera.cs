/*
 * Defines the exceptions the camera layer raises. Nearly all of them build their message by
 * filling an ErrorMessages resource template with details such as a device IP, port, host, MAC
 * address or file path. Types derived from DifferentPublishException may also set the inherited
 * publishVariant, either from a caller argument or fixed to PublishVariants.Original. Types
 * derived from BaseApplicationException pass only a message and an optional inner exception. Most
 * types pair their message constructors with a protected SerializationInfo constructor that
 * forwards straight to the base, so the runtime can rebuild them after serialization.
 */
using System;
using System.Runtime.Serialization;
using System.Net;

using Peldatro.Camera.Properties;
using Peldatro.DifferentPublishExceptions;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Core;
using Peldatro.MotionDetection;

namespace Peldatro.Camera
{
    [Serializable]
    public class AssignIPsException : DifferentPublishException
    {
        /// <summary>
        /// The publishVariants argument defaults to Original. The ip and mac strings reach the
        /// template unchanged, so their format is whatever the caller supplies.
        /// </summary>
        public AssignIPsException(string ip, string mac, PublishVariants publishVariants = PublishVariants.Original)
            : base(string.Format(ErrorMessages.UnableToAssignIPs, ip, mac))
        {
            publishVariant = publishVariants;
        }

        /// <summary>
        /// Same as the form above, but the underlying failure is kept as InnerException, so its
        /// stack trace travels with this exception.
        /// </summary>
        public AssignIPsException(string ip, string mac, Exception inner, PublishVariants publishVariants = PublishVariants.Original)
            : base(string.Format(ErrorMessages.UnableToAssignIPs, ip, mac), inner)
        {
            publishVariant = publishVariants;
        }

        /// <summary>
        /// Adds nothing of its own, so any state restored on deserialization comes from the base
        /// type.
        /// </summary>
        protected AssignIPsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    [Serializable]
    public class GetUserSecurityLevelException : DifferentPublishException
    {
        /// <summary>
        /// conStr must not be null, because ip is read directly and a null argument throws
        /// NullReferenceException before this exception exists.
        /// </summary>
        public GetUserSecurityLevelException(VideoSource.ConString conStr)
            : base(string.Format(ErrorMessages.GetUserSecurityLevelException, conStr.ip))
        { publishVariant = PublishVariants.Original; }

        public GetUserSecurityLevelException(VideoSource.ConString conStr, Exception inner)
            : base(string.Format(ErrorMessages.GetUserSecurityLevelException, conStr.ip), inner)
        { publishVariant = PublishVariants.Original; }

        protected GetUserSecurityLevelException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    [Serializable]
    public class CameraAuthException : BaseApplicationException
    {
        /// <summary>
        /// Unlike the type above, conStr may be null. The ?. operator then passes null to
        /// string.Format, which formats that argument as an empty string.
        /// </summary>
        public CameraAuthException(VideoSource.ConString conStr)
            : base(string.Format(ErrorMessages.CameraAuthException, conStr?.ip))
        { }

        public CameraAuthException(VideoSource.ConString conStr, Exception inner)
            : base(string.Format(ErrorMessages.CameraAuthException, conStr?.ip), inner)
        { }

        protected CameraAuthException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    [Serializable]
    public class DevicePassWordChangeException : BaseApplicationException
    {
        /// <summary>
        /// The message names conStr.Host rather than ip. conStr must be non-null because the
        /// property is read directly.
        /// </summary>
        public DevicePassWordChangeException(VideoSource.ConString conStr)
            : base(string.Format(ErrorMessages.ChangePasswordFailed, conStr.Host))
        { }

        public DevicePassWordChangeException(VideoSource.ConString conStr, Exception inner)
            : base(string.Format(ErrorMessages.ChangePasswordFailed, conStr.Host), inner)
        { }

        protected DevicePassWordChangeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    [Serializable]
    public class UnexpectedDeviceResponse : BaseApplicationException
    {
        /// <summary>
        /// The device is shown as ip then port in brackets, so a port of 8080 appears as the ip
        /// followed by " (8080)". A null conString yields "---". statusCode formats as its enum
        /// name, so HttpStatusCode.NotFound gives "NotFound". responseContent is inserted as it
        /// stands.
        /// </summary>
        public UnexpectedDeviceResponse(VideoSource.ConString conString, HttpStatusCode statusCode, string responseContent, Exception inner = null)
            : base(string.Format(ErrorMessages.UnexpectedDeviceResponse,
                conString != null ? string.Format("{0} ({1})", conString.ip, conString.port) : "---", statusCode, responseContent),
                inner)
        { }

        protected UnexpectedDeviceResponse(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    [Serializable]
    public class RefreshVpnIpException : BaseApplicationException
    {
        /// <summary>
        /// lanMac is rendered by MACAddress.MacAddressToString with "-" as the separator. The
        /// placeholder order differs from the parameter order: registrationIp is {0}, the MAC is
        /// {1} and oldVpnIp is {2}.
        /// </summary>
        public RefreshVpnIpException(string oldVpnIp, string registrationIp, Byte[] lanMac, Exception inner)
            : base(string.Format(ErrorMessages.RefreshVpnIpException, registrationIp, MACAddress.MacAddressToString(lanMac, "-"), oldVpnIp), inner)
        { }

        protected RefreshVpnIpException(SerializationInfo info, StreamingContext context)
          : base(info, context)
        { }
    }

    [Serializable]
    public class VpnIpChangedHandlerException : BaseApplicationException
    {
        /// <summary>
        /// These placeholders follow parameter order: oldVpnIp {0}, newVpnIp {1}, the
        /// dash-separated MAC {2} and registrationIp {3}.
        /// </summary>
        public VpnIpChangedHandlerException(string oldVpnIp, string newVpnIp, Byte[] lanMac, string registrationIp, Exception inner)
            : base(string.Format(ErrorMessages.VpnIpChangedHandlerException, oldVpnIp, newVpnIp, MACAddress.MacAddressToString(lanMac, "-"), registrationIp), inner)
        { }

        protected VpnIpChangedHandlerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    [Serializable]
    public class VpnDeviceNotRegisteredOnServerException : BaseApplicationException
    {
        /// <summary>
        /// No inner exception can be attached. The MAC is formatted the same way as in the other
        /// VPN exceptions.
        /// </summary>
        public VpnDeviceNotRegisteredOnServerException(Byte[] lanMac, string registrationIp)
            : base(string.Format(ErrorMessages.VpnDeviceNotRegisteredOnServerException, MACAddress.MacAddressToString(lanMac, "-"), registrationIp))
        { }

        protected VpnDeviceNotRegisteredOnServerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    [Serializable]
    public class XmlCurruptedException : DifferentPublishException
    {
        /// <summary>
        /// The inner exception is required, and path is the sole format argument. publishVariant is
        /// not assigned, so the base's own default applies.
        /// </summary>
        public XmlCurruptedException(string path, Exception inner)
            : base(string.Format(ErrorMessages.XmlCurruptedException, path), inner)
        { }

        protected XmlCurruptedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    public class XmlFileNotFoundException : DifferentPublishException
    {
        /// <summary>
        /// firmware and path are format arguments {0} and {1}. publishVariant is left at the base's
        /// default.
        /// </summary>
        public XmlFileNotFoundException(string firmware, string path)
            : base(string.Format(ErrorMessages.XmlFileNotFound, firmware, path))
        { }
    }

    [Serializable]
    public class TalkHandlerInitException : BaseApplicationException
    {
        /// <summary>
        /// A null connParams is replaced by an empty string, so the message is still built when no
        /// connection details are at hand.
        /// </summary>
        public TalkHandlerInitException(VideoSource.ConString connParams)
            : base(string.Format(ErrorMessages.TalkHandlerInitException, connParams == null ? "" : connParams.ip))
        { }

        public TalkHandlerInitException(VideoSource.ConString connParams, Exception inner)
            : base(string.Format(ErrorMessages.TalkHandlerInitException, connParams == null ? "" : connParams.ip), inner)
        { }

        protected TalkHandlerInitException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    [Serializable]
    public class TalkHandlerException : DifferentPublishException
    {
        /// <summary>
        /// Same null handling as TalkHandlerInitException, but this type derives from
        /// DifferentPublishException and fixes publishVariant to Original.
        /// </summary>
        public TalkHandlerException(VideoSource.ConString connParams)
            : base(string.Format(ErrorMessages.TalkHandlerException, connParams == null ? "" : connParams.ip))
        { publishVariant = PublishVariants.Original; }

        public TalkHandlerException(VideoSource.ConString connParams, Exception inner)
            : base(string.Format(ErrorMessages.TalkHandlerException, connParams == null ? "" : connParams.ip), inner)
        { publishVariant = PublishVariants.Original; }

        protected TalkHandlerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    [Serializable]
    public class TalkHandlerDisposeException : DifferentPublishException
    {
        /// <summary>
        /// Same null-to-empty handling and fixed publishVariant as TalkHandlerException, with its
        /// own template.
        /// </summary>
        public TalkHandlerDisposeException(VideoSource.ConString connParams)
            : base(string.Format(ErrorMessages.TalkHandlerDisposeException, connParams == null ? "" : connParams.ip))
        { publishVariant = PublishVariants.Original; }

        public TalkHandlerDisposeException(VideoSource.ConString connParams, Exception inner)
            : base(string.Format(ErrorMessages.TalkHandlerDisposeException, connParams == null ? "" : connParams.ip), inner)
        { publishVariant = PublishVariants.Original; }

        protected TalkHandlerDisposeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    [Serializable]
    public class VpnIpToMacCacheUpdateException : DifferentPublishException
    {
        /// <summary>
        /// The template is passed as the message without string.Format, so any placeholders in it
        /// appear literally.
        /// </summary>
        public VpnIpToMacCacheUpdateException(Exception inner)
            : base(ErrorMessages.VpnIpToMacCacheUpdateException, inner)
        { publishVariant = PublishVariants.Original; }

        protected VpnIpToMacCacheUpdateException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    [Serializable]
    public class VpnIpToMacMappingException : DifferentPublishException
    {
        /// <summary>
        /// vpnIp is the only format argument. The inner exception is required.
        /// </summary>
        public VpnIpToMacMappingException(string vpnIp, Exception inner)
            : base(string.Format(ErrorMessages.VpnIpToMacMappingException, vpnIp), inner)
        { publishVariant = PublishVariants.Original; }

        protected VpnIpToMacMappingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    [Serializable]
    public class UpdateStreamInfoException : DifferentPublishException
    {
        /// <summary>
        /// connectionParams must be non-null because HttpHost is read directly.
        /// </summary>
        public UpdateStreamInfoException(VideoSource.ConString connectionParams)
            : base(string.Format(ErrorMessages.UpdateStreamInfoException, connectionParams.HttpHost))
        { publishVariant = PublishVariants.Original; }
        /// <summary>
        /// Same message as above, with the causing failure kept as InnerException.
        /// </summary>
        public UpdateStreamInfoException(VideoSource.ConString connectionParams, Exception inner)
            : base(string.Format(ErrorMessages.UpdateStreamInfoException, connectionParams.HttpHost), inner)
        { publishVariant = PublishVariants.Original; }
        protected UpdateStreamInfoException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }



    public class InvalidDtmfCharException : BaseApplicationException
    {
        /// <summary>
        /// symbol is boxed as a char, so it prints as the character itself; for example, '*'
        /// appears as *.
        /// </summary>
        public InvalidDtmfCharException(char symbol)
            : base(String.Format(ErrorMessages.InvalidDtmfCharException, symbol))
        { }

        protected InvalidDtmfCharException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    public class MaintenanceException : BaseApplicationException
    {
        /// <summary>
        /// The only type here whose message comes verbatim from the caller rather than from an
        /// ErrorMessages template.
        /// </summary>
        public MaintenanceException(String message, Exception inner = null)
            : base(message, inner)
        { }

        protected MaintenanceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    public class SettingsBackupIncompatibleException : BaseApplicationException
    {
        /// <summary>
        /// reason is appended after a single space. For example, reason "x" gives the formatted
        /// template plus " x", and the default "" gives the template plus a trailing " ". A null
        /// conString gives an empty host through ?.
        /// </summary>
        public SettingsBackupIncompatibleException(VideoSource.ConString conString, string reason = "", Exception inner = null)
            : base(string.Format(ErrorMessages.SettingsBackupIncompatibleException, conString?.HttpHost) + " " + reason, inner)
        { }

        protected SettingsBackupIncompatibleException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    public class SettingsBackupInvalidException : DifferentPublishException
    {
        /// <summary>
        /// With no argument, both the inner exception and any format values are absent, and the
        /// template text is used unformatted.
        /// </summary>
        public SettingsBackupInvalidException(Exception inner = null)
            : base(ErrorMessages.SettingsBackupInvalidException, inner)
        { }

        protected SettingsBackupInvalidException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    [Serializable]
    public class SettingNotEnabledException : DifferentPublishException
    {
        /// <summary>
        /// Holds the raw setting name apart from the formatted message, so code can read it without
        /// parsing text.
        /// </summary>
        public string SettingName { get; }

        public SettingNotEnabledException(string settingsName)
            : base(string.Format(ErrorMessages.SettingNotEnabledException, settingsName))
        {
            SettingName = settingsName;
            publishVariant = PublishVariants.Original;
        }

        /// <summary>
        /// Nothing is read from info for SettingName, so a deserialized instance has SettingName
        /// null.
        /// </summary>
        protected SettingNotEnabledException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    [Serializable]
    public class ServiceUnreachableException : DifferentPublishException
    {
        /// <summary>
        /// serviceName, host and port fill placeholders {0} to {2} of
        /// ErrorMessages.ServerUnreachableException. The int port formats as plain digits.
        /// </summary>
        public ServiceUnreachableException(string serviceName, string host, int port, Exception inner)
            : base(string.Format(ErrorMessages.ServerUnreachableException, serviceName, host, port), inner)
        { publishVariant = PublishVariants.Original; }

        protected ServiceUnreachableException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    [Serializable]
    public class HttpServerUnreachableException : ServiceUnreachableException
    {
        /// <summary>
        /// Fixes serviceName to "HTTP", so host h with port 80 formats as the base would for
        /// ("HTTP", h, 80). The base constructor also sets publishVariant to Original.
        /// </summary>
        public HttpServerUnreachableException(string host, int port, Exception inner)
            : base("HTTP", host, port, inner)
        { }

        protected HttpServerUnreachableException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    [Serializable]
    public class DeviceHttpWebResponseTimeout : BaseApplicationException
    {
        /// <summary>
        /// TimeSpan values use their default constant format, so 30 seconds prints as 00:00:30 and
        /// 1.5 seconds as 00:00:01.5000000. query is inserted unchanged.
        /// </summary>
        public DeviceHttpWebResponseTimeout(string query, TimeSpan timeout, TimeSpan queryTime, Exception inner = null)
            : base(string.Format(ErrorMessages.DeviceHttpWebResponseTimeout, query, timeout, queryTime), inner)
        { }

        protected DeviceHttpWebResponseTimeout(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
