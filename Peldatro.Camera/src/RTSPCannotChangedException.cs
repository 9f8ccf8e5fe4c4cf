/*
 * Exception for a refused change of RTSP settings, with a message built from the
 * RTSPCannotChangedException resource template and the camera ip.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение, возникающее в случае невозможности изменения настроек RTSP
	/// </summary>
	[Serializable()]
	public class RTSPCannotChangedException : BaseApplicationException
	{
		/// <summary>
		/// connParams must not be null, because its ip is read while the message is built. A null
		/// ip inside it is formatted as an empty string.
		/// </summary>
		public RTSPCannotChangedException(ConString connParams) : base(string.Format(ErrorMessages.RTSPCannotChangedException, connParams.ip))
		{
		}

		public RTSPCannotChangedException(ConString connParams, Exception inner) : base( string.Format(ErrorMessages.RTSPCannotChangedException, connParams.ip), inner)
		{
		}

		protected RTSPCannotChangedException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
