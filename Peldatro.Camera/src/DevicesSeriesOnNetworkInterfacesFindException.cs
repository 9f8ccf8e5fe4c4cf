/*
 * Wraps an error raised while a network interface was searched for devices of a given series over
 * a given protocol. All three values go into the message, and the exception is flagged as an
 * alert.
 */
using System;
using System.Net;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class DevicesSeriesOnNetworkInterfacesFindException : DifferentPublishException
	{
		/// <summary>
		/// An inner exception is required; there is no constructor without a cause.
		/// </summary>
		public DevicesSeriesOnNetworkInterfacesFindException(CamType deviceSeries, IPAddress networkInterface, DeviceSearchProtocol protocol, Exception inner) : base(string.Format(ErrorMessages.DevicesSeriesOnNetworkInterfacesFindException, deviceSeries, networkInterface, protocol), inner)
		{
			publishVariant = PublishVariants.alert;
		}

		protected DevicesSeriesOnNetworkInterfacesFindException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		} 
	}
}
