/*
 * Signals a template loading failure for a camera. The camera ip goes into the ErrorMessages
 * template, and an inner cause is optional.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class CameraTemplateLoadingException : BaseApplicationException
	{
		/// <summary>
		/// A null connParams throws NullReferenceException here, before this exception is created.
		/// </summary>
		public CameraTemplateLoadingException(ConString connParams) : base(string.Format(ErrorMessages.CameraTemplateLoadingException, connParams.ip))
		{
		}

		public CameraTemplateLoadingException(ConString connParams, Exception inner) : base(string.Format(ErrorMessages.CameraTemplateLoadingException, connParams.ip), inner)
		{
		}

		protected CameraTemplateLoadingException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
