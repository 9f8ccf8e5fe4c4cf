/*
 * Signals a request for a video stream from a device that is not connected. The device is named as
 * "ip (port)", or "---" when conString is null.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class GetVideoStreamFromUnconnectedDeviceException : BaseApplicationException
	{
		public GetVideoStreamFromUnconnectedDeviceException(ConString conString) : base(string.Format(ErrorMessages.GetVideoStreamFromUnconnectedDeviceException, conString != null ? string.Format("{0} ({1})", conString.ip, conString.port) : "---"))
		{
		}

		protected GetVideoStreamFromUnconnectedDeviceException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		} 
	}
}
