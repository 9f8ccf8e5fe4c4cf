/*
 * Wraps an error raised while a device search response was being read. The message records the
 * series, the network interface, the protocol and a numeric error code, and the exception is
 * flagged as an alert.
 */
using System;
using System.Net;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class DeviceSearchReadResponseException : DifferentPublishException
	{
		/// <summary>
		/// errorCode appears only in the message text; unlike CameraErrorResponseException, this
		/// class keeps no property for it.
		/// </summary>
		public DeviceSearchReadResponseException(CamType deviceSeries, IPAddress networkInterface, DeviceSearchProtocol protocol, int errorCode, Exception inner) : base(string.Format(ErrorMessages.DeviceSearchReadResponseException, deviceSeries, networkInterface, protocol, errorCode), inner)
		{
			publishVariant = PublishVariants.alert;
		}

		protected DeviceSearchReadResponseException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		} 
	}
}
