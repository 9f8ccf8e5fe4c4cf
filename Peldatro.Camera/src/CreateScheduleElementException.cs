/*
 * Wraps the cause of a failed attempt to create a schedule element on a camera, names the camera
 * ip, and flags it as an alert.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class CreateScheduleElementException : DifferentPublishException
	{
		/// <summary>
		/// The only public constructor requires an inner exception.
		/// </summary>
		public CreateScheduleElementException(ConString connParams, Exception inner) : base(string.Format(ErrorMessages.CreateScheduleElementException, connParams.ip), inner)
		{
			publishVariant = PublishVariants.alert;
		}

		protected CreateScheduleElementException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		} 
	}
}
