/*
 * Wraps an error raised while a device search response was being processed. The message records
 * the device series, the network interface address and the search protocol, and the exception is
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
	public class DeviceSearchProcessResponseException : DifferentPublishException
	{
		/// <summary>
		/// networkInterface is formatted through its ToString, and a null value prints as empty
		/// text.
		/// </summary>
		public DeviceSearchProcessResponseException(CamType deviceSeries, IPAddress networkInterface, DeviceSearchProtocol protocol, Exception inner) : base(string.Format(ErrorMessages.DeviceSearchProcessResponseException, deviceSeries, networkInterface, protocol), inner)
		{
			publishVariant = PublishVariants.alert;
		}

		protected DeviceSearchProcessResponseException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		} 
	}
}
