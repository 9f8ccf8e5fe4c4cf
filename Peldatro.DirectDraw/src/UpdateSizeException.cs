/*
 * Exception whose message is the ErrorMessages.UpdateSizeException string formatted with a display
 * ID and a size. Every constructor, the deserialization one included, sets publishVariant to
 * OnlyLogError, so a deserialized instance has the same publishing setting as one that was just
 * built.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.DifferentPublishExceptions;
using System.Drawing;

namespace Peldatro.DirectDraw
{
	[Serializable]
	public class UpdateSizeException : DifferentPublishException
	{
		public UpdateSizeException( uint displayID, Size size )
			: base( String.Format( ErrorMessages.UpdateSizeException, displayID, size ) )
		{
			publishVariant = PublishVariants.OnlyLogError;
		}

		public UpdateSizeException( uint displayID, Size size, System.Exception inner )
			: base( String.Format( ErrorMessages.UpdateSizeException, displayID, size ), inner )
		{
			publishVariant = PublishVariants.OnlyLogError;
		}

		protected UpdateSizeException( SerializationInfo info, StreamingContext context )
			: base( info, context )
		{
			publishVariant = PublishVariants.OnlyLogError;
		}
	}
}
