/*
 * Wraps an inner exception under a formatted resource message and sets the Web publish variant.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using VideoSource;

namespace Peldatro.DirectDraw
{
	[Serializable]
	public class WriteDataIntoSurfaceException : DifferentPublishException
	{
		public WriteDataIntoSurfaceException(Int32 length, Int32 stride,
			VideoResolution resolution, Exception inner)
			: base(
				String.Format(
					ErrorMessages.WriteDataIntoSurfaceException,
					length, stride, resolution.Representation), inner)
		{
            publishVariant = PublishVariants.Web;
		}

		protected WriteDataIntoSurfaceException(SerializationInfo info,
			StreamingContext context) : base(info, context) { }
	}
}
