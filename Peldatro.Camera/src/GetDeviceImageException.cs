/*
 * Wraps a failure to get an image from a device.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class GetDeviceImageException : BaseApplicationException
	{
		/// <summary>
		/// The message is the ErrorMessages.GetDeviceImageException text, passed to the base
		/// without string.Format and together with the inner cause.
		/// </summary>
		public GetDeviceImageException(ConString conString, byte[] macAddress, System.Drawing.Imaging.ImageFormat imageFormat, Peldatro.AudioVideoFormats.VideoResolution resolution, Exception inner)
			: base(ErrorMessages.GetDeviceImageException, inner)
		{
		}

		protected GetDeviceImageException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
