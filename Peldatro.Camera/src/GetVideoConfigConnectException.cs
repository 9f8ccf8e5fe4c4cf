/*
 * Declares an exception type whose only constructor is the protected deserialization one, so
 * instances come only from deserialization or from subclasses.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;


namespace Peldatro.Camera
{
	[Serializable]
	public class GetVideoConfigConnectException : DifferentPublishException
	{
		protected GetVideoConfigConnectException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		} 
	}
}
