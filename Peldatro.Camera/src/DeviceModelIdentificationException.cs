/*
 * Wraps a failure to identify a device model, putting the connection and the device type into the
 * ErrorMessages template.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class DeviceModelIdentificationException : BaseApplicationException
	{
		/// <summary>
		/// A null conString shows as "---". Otherwise the connection reads "ip (port)", so port
		/// 8000 gives "ip (8000)".
		/// </summary>
		public DeviceModelIdentificationException(ConString conString, CamType deviceType, Exception inner) : base(string.Format(ErrorMessages.DeviceModelIdentificationException, conString != null ? string.Format("{0} ({1})", conString.ip, conString.port) : "---", deviceType), inner)
		{
		}

		protected DeviceModelIdentificationException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		} 
	}
}
