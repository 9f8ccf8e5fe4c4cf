/*
 * Exception whose message is formatted from a connection's IP address, kept serializable through
 * the protected deserialization constructor.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class UnknownStreamParamException : BaseApplicationException
	{
		/// <summary>
		/// connParams.ip is read while building the base message, so a null connParams throws
		/// NullReferenceException.
		/// </summary>
		public UnknownStreamParamException(ConString connParams) : base(string.Format(ErrorMessages.UnknownStreamParamException, connParams.ip))
		{
		}

		protected UnknownStreamParamException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
