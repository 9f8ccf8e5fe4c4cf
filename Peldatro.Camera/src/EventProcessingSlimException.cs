/*
 * A lighter form of the event processing exception: the message names only the event, with no
 * camera or sender. Both public constructors flag it as an alert.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using VideoSource;


namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение, возвращаемое в случае наличия ошибки обработки подписчиком события
	/// из-за невыполнения пользовательским кодом
	/// </summary>
	[Serializable]
	public class EventProcessingSlimException : DifferentPublishException
	{
		/// <summary>
		/// eventName is the only value passed to the ErrorMessages template; a null name prints as
		/// empty text.
		/// </summary>
		public EventProcessingSlimException(string eventName) : base(string.Format(ErrorMessages.EventProcessingSlimException, eventName))
		{
			publishVariant = PublishVariants.alert;
		}

		public EventProcessingSlimException(string eventName, Exception inner) : base(string.Format(ErrorMessages.EventProcessingSlimException, eventName), inner)
		{
			publishVariant = PublishVariants.alert;
		}

		protected EventProcessingSlimException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
