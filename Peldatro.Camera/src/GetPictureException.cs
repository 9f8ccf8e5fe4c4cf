/*
 * Signals a failure to get a picture from a camera, with its ip in the ErrorMessages template,
 * optionally together with the inner cause.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class GetPictureException : BaseApplicationException
	{
		/// <summary>
		/// connParams must not be null, because ip is read while the message is built.
		/// </summary>
		public GetPictureException(ConString connParams) : base(string.Format(ErrorMessages.GetPictureException, connParams.ip))
		{
		}

		public GetPictureException(ConString connParams, Exception inner) : base(string.Format(ErrorMessages.GetPictureException, connParams.ip), inner)
		{
		}

		protected GetPictureException(SerializationInfo info, StreamingContext context) : base(info, context)
		{

		}
	}
}
