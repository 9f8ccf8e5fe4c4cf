/*
 * Wraps an error raised while a stream state change on a camera was being processed, naming the
 * camera ip. Both public constructors flag it as an alert.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class StreamStateChangedProcessingException : DifferentPublishException
	{
		/// <summary>
		/// connParams must not be null, because its ip is read in the base call.
		/// </summary>
		public StreamStateChangedProcessingException(ConString connParams) : base(string.Format(ErrorMessages.StreamStateChangedProcessingException, connParams.ip))
		{
			publishVariant = PublishVariants.alert;
		}
		
		public StreamStateChangedProcessingException(ConString connParams, Exception inner) : base(string.Format(ErrorMessages.StreamStateChangedProcessingException, connParams.ip), inner)
		{
			publishVariant = PublishVariants.alert;
		}
		
		protected StreamStateChangedProcessingException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
