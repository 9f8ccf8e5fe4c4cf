/*
 * Signals that a template could not be got from a camera. The camera ip goes into the
 * ErrorMessages template, and the cause can optionally be wrapped.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class CameraTemplateGettingException : BaseApplicationException
	{
		/// <summary>
		/// connParams must not be null, because its ip is read while the base message is built.
		/// </summary>
		public CameraTemplateGettingException(ConString connParams) : base(string.Format(ErrorMessages.CameraTemplateGettingException, connParams.ip))
		{
		}

		public CameraTemplateGettingException(ConString connParams, Exception inner) : base(string.Format(ErrorMessages.CameraTemplateGettingException, connParams.ip), inner)
		{
		}

		protected CameraTemplateGettingException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
