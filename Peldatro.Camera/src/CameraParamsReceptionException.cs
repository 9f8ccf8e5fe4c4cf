/*
 * Signals that camera parameters could not be received. The template gets the parameter names, the
 * camera ip and an optional uri, which defaults to an empty string.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class CameraParamsReceptionException : DifferentPublishException
	{
		/// <summary>
		/// publishVariant is not set here, so it keeps whatever value the base constructor gives
		/// it.
		/// </summary>
		public CameraParamsReceptionException(ConString connParams, string paramNames, string uri = "") : base(string.Format(ErrorMessages.CameraParamsReceptionException, paramNames, connParams.ip, uri))
		{
		}

		/// <summary>
		/// The caller chooses the publish variant; if none is given it is NotPublish.
		/// </summary>
		public CameraParamsReceptionException(ConString connParams, string paramNames, Exception inner, string uri = "", PublishVariants pubVariant = PublishVariants.NotPublish) : base(string.Format(ErrorMessages.CameraParamsReceptionException, paramNames, connParams.ip, uri), inner)
		{
			publishVariant = pubVariant;
		}

		protected CameraParamsReceptionException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
