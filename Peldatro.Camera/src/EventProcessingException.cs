/*
 * Reports a failure inside an event subscriber, naming the event and its source. Each of the three
 * public constructors sets the publish variant to alert; they differ only in how the source is
 * described.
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
	public class EventProcessingException : DifferentPublishException
	{
		/// <summary>
		/// The source is the camera ip from connParams, which must not be null.
		/// </summary>
		public EventProcessingException(string eventName, ConString connParams) : base(string.Format(ErrorMessages.EventProcessingException, eventName, connParams.ip))
		{
			publishVariant = PublishVariants.alert;
		}

		public EventProcessingException(string eventName, ConString connParams, Exception inner) : base(string.Format(ErrorMessages.EventProcessingException, eventName, connParams.ip), inner)
		{
			publishVariant = PublishVariants.alert;
		}

		/// <summary>
		/// sender is formatted through its ToString, so the message shows whatever text the sender
		/// object gives; a null sender prints as empty.
		/// </summary>
		public EventProcessingException(string eventName, object sender, Exception inner) : base(string.Format(ErrorMessages.EventProcessingException, eventName, sender), inner)
		{
			publishVariant = PublishVariants.alert;
		}

		protected EventProcessingException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
