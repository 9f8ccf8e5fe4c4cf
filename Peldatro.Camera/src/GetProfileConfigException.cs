/*
 * Wraps a failure to get profile configuration from a camera and flags it as an alert.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class GetProfileConfigException : DifferentPublishException
	{
		/// <summary>
		/// The target reads ip:HttpPort, so HTTP port 80 gives "ip:80"; it shows "---" when
		/// conString is null.
		/// </summary>
		public GetProfileConfigException(ConString conString, Exception inner) : base(string.Format(ErrorMessages.GetProfileConfigException, conString != null ? string.Format("{0}:{1}", conString.ip, conString.HttpPort) : "---"), inner)
		{
			publishVariant = PublishVariants.alert;
		}

		protected GetProfileConfigException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		} 
	}
}
