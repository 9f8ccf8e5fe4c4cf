/*
 * Defines the exception types the file player raises, one per kind of failure. Each takes its
 * message text from the ErrorMessages resources and fills placeholders such as an address,
 * operation name, method name, file name or player id with String.Format. All types derived from
 * DifferentPublishException except DontSupportTypeVeiwException set publishVariant to
 * GuiAndLogPublish in their ordinary constructors. Those derived from BaseApplicationException
 * carry only a message and an optional inner exception. Every type is marked Serializable and has
 * a protected serialization constructor, so an instance can be rebuilt after it is serialized.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.AudioVideoFormats;
using VideoSource;

namespace Peldatro.FilePlayerEx
{
	/// <summary>
	/// Исключение, произошедшее при создании плеера 
	/// </summary>
	[Serializable]
	public class CreationPlayerException : DifferentPublishException
	{
		/// <summary>
		/// The message is built by putting conString.ip into the resource text. A null conString
		/// gives an empty address instead of dereferencing null.
		/// </summary>
		public CreationPlayerException(ConString conString) : base(String.Format(ErrorMessages.CreationPlayerException, conString != null ? conString.ip : "")) 
		{			
			// Selects the GuiAndLogPublish variant. This assignment sits in the body rather than
			// the base call, so it runs after the base constructor has finished.
			publishVariant = PublishVariants.GuiAndLogPublish;
		}

		/// <summary>
		/// Gives the same message as the one-argument form and keeps the causing exception as
		/// InnerException, so its stack trace stays reachable.
		/// </summary>
		public CreationPlayerException(ConString conString, Exception inner) :
			base(String.Format(ErrorMessages.CreationPlayerException, conString != null ? conString.ip : ""), inner)
		{			
			publishVariant = PublishVariants.GuiAndLogPublish;
		}

		/// <summary>
		/// The runtime calls this during deserialization to rebuild the exception from
		/// SerializationInfo. It assigns nothing itself and leaves all state to the base
		/// constructor.
		/// </summary>
		protected CreationPlayerException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	} // class CreationPlayerException

    /// <summary>
	/// Исключение, произошедшее при удалении плеера 
	/// </summary>
	[Serializable]
	public class DeletingPlayerException : DifferentPublishException
	{
		/// <summary>
		/// The fixed text is read through the resource manager with ErrorMessages.Culture. The
		/// wording therefore follows that culture, or the current UI culture when Culture is null.
		/// </summary>
		public DeletingPlayerException() : base(ErrorMessages.DeletingPlayerException) 
		{			
			publishVariant = PublishVariants.GuiAndLogPublish;
		}

        /// <summary>
        /// Wraps the cause with the same fixed text as the parameterless form.
        /// </summary>
        public DeletingPlayerException(Exception inner) :
			base(ErrorMessages.DeletingPlayerException, inner)
		{			
			publishVariant = PublishVariants.GuiAndLogPublish;
		}

		protected DeletingPlayerException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	} // class DeletingPlayerException

    /// <summary>
	/// Исключение, произошедшее при вызове операции на плеере.
	/// </summary>
	[Serializable]
	public class OperationExecuteException : DifferentPublishException
	{
		/// <summary>
		/// The operation name fills placeholder {0}, so an operation "Play" appears there by name.
		/// A null name is rendered by String.Format as an empty string.
		/// </summary>
		public OperationExecuteException(string operation) : base(String.Format(ErrorMessages.OperationExecuteException, operation)) 
		{			
			publishVariant = PublishVariants.GuiAndLogPublish;
		}

		public OperationExecuteException(string operation, Exception inner) :
			base(String.Format(ErrorMessages.OperationExecuteException, operation), inner)
		{			
			publishVariant = PublishVariants.GuiAndLogPublish;
		}

		protected OperationExecuteException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	} // class OperationExecuteException

	/// <summary>
	/// Исключение, произошедшее при вызове групповой операции на плеерах
	/// </summary>
	[Serializable]
	public class GroupOperationExecuteException : DifferentPublishException
	{
		/// <summary>
		/// Built like OperationExecuteException, but takes its text from the
		/// GroupOperationExecuteException resource string.
		/// </summary>
		public GroupOperationExecuteException(string operation) : base(String.Format(ErrorMessages.GroupOperationExecuteException, operation)) 
		{			
			publishVariant = PublishVariants.GuiAndLogPublish;
		}

		public GroupOperationExecuteException(string operation, Exception inner) :
			base(String.Format(ErrorMessages.GroupOperationExecuteException, operation), inner)
		{			
			publishVariant = PublishVariants.GuiAndLogPublish;
		}

		protected GroupOperationExecuteException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	} // class GroupOperationExecuteException

	/// <summary>
	/// Исключение, произошедшее при обновлении списка временных интервалов
	/// числа кадров за них.
	/// </summary>
	[Serializable]
	public class TimeIntervalListUpdateException : DifferentPublishException
	{
		/// <summary>
		/// The resource text has no placeholder, so it is passed to the base unchanged.
		/// </summary>
		public TimeIntervalListUpdateException() : base(ErrorMessages.TimeIntervalListUpdateException) 
		{			
			publishVariant = PublishVariants.GuiAndLogPublish;
		}

		public TimeIntervalListUpdateException(Exception inner) :
			base(ErrorMessages.TimeIntervalListUpdateException, inner)
		{			
			publishVariant = PublishVariants.GuiAndLogPublish;
		}

		protected TimeIntervalListUpdateException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}//TimeIntervalListUpdateException

	/// <summary>
	/// Исключение, произошедшее при устaновке 
	/// разрешения кадров формы.
	/// </summary>
	[Serializable]
	public class PresentFormResolutionSetException : DifferentPublishException
	{
		/// <summary>
		/// Fixed resource text with no placeholder. Both constructors select the same publish
		/// variant.
		/// </summary>
		public PresentFormResolutionSetException() : base(ErrorMessages.PresentFormResolutionSetException) 
		{
			publishVariant = PublishVariants.GuiAndLogPublish;
		}

		public PresentFormResolutionSetException(Exception inner) :
			base(ErrorMessages.PresentFormResolutionSetException, inner)
		{			
			publishVariant = PublishVariants.GuiAndLogPublish;
		}

		protected PresentFormResolutionSetException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}//PresentFormResolutionSetException

	/// <summary>
	/// Исключение, произошедшее при обработки события смены разрешения кадров для OverlayLayer
	/// </summary>
	[Serializable]
	public class OnOverlayResolutionChangedException : DifferentPublishException
	{
		/// <summary>
		/// Fixed resource text. The inner-exception form below keeps the cause.
		/// </summary>
		public OnOverlayResolutionChangedException() : base(ErrorMessages.OnOverlayResolutionChangedException) 
		{
			publishVariant = PublishVariants.GuiAndLogPublish;
		}

		public OnOverlayResolutionChangedException(Exception inner) :
			base(ErrorMessages.OnOverlayResolutionChangedException, inner)
		{			
			publishVariant = PublishVariants.GuiAndLogPublish;
		}

		protected OnOverlayResolutionChangedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}//OnOverlayResolutionChangedException

	/// <summary>
	/// Исключение, произошедшее при выводе следующего кадра
	/// </summary>
	[Serializable]
	public class OnNextFramePresentException : DifferentPublishException
	{
		/// <summary>
		/// Fixed resource text with no placeholder, like the other parameterless forms in this
		/// file.
		/// </summary>
		public OnNextFramePresentException() : base(ErrorMessages.OnNextFramePresentException) 
		{
			publishVariant = PublishVariants.GuiAndLogPublish;
		}

		public OnNextFramePresentException(Exception inner) : base(ErrorMessages.OnNextFramePresentException, inner)
		{
			publishVariant = PublishVariants.GuiAndLogPublish;
		}

		protected OnNextFramePresentException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}//OnNextFramePresentException

	/// <summary>
	/// Исключение, произошедшее при переключении видеоплеера на другую видеокамеру.
	/// </summary>
	[Serializable]
	public class OnSwitchPlayerModeException : DifferentPublishException
	{
		/// <summary>
		/// Fixed resource text. Both constructors select GuiAndLogPublish.
		/// </summary>
		public OnSwitchPlayerModeException() : base(ErrorMessages.OnSwitchPlayerModeException) 
		{
			publishVariant = PublishVariants.GuiAndLogPublish;
		}

		public OnSwitchPlayerModeException(Exception inner) : base(ErrorMessages.OnSwitchPlayerModeException, inner)
		{
			publishVariant = PublishVariants.GuiAndLogPublish;
		}

		protected OnSwitchPlayerModeException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}//OnSwitchPlayerModeException

	/// <summary>
	/// Исключение, произошедшее при достижении верхней границы автоматического показа кадров
	/// </summary>
	[Serializable]
	public class OnHighBoundAutoPresentReachedException : DifferentPublishException
	{
		/// <summary>
		/// Fixed resource text. The inner-exception overload is built the same way.
		/// </summary>
		public OnHighBoundAutoPresentReachedException() : base(ErrorMessages.OnHighBoundAutoPresentReachedException) 
		{
			publishVariant = PublishVariants.GuiAndLogPublish;
		}

		public OnHighBoundAutoPresentReachedException(Exception inner) : base(ErrorMessages.OnHighBoundAutoPresentReachedException, inner)
		{
			publishVariant = PublishVariants.GuiAndLogPublish;
		}

		protected OnHighBoundAutoPresentReachedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}//OnHighBoundAutoPresentReachedException

	/// <summary>
	/// Derives from BaseApplicationException, so it sets no publish variant and has no
	/// inner-exception constructor. audioFormatTag and fileName are passed to String.Format as
	/// arguments 0 and 1, and a tag of 85 is written as "85".
	/// </summary>
	[Serializable]
	public class AudioFormatNotSupportedException : BaseApplicationException
	{
		public AudioFormatNotSupportedException(short audioFormatTag, string fileName) : base(String.Format(ErrorMessages.AudioFormatNotSupportedException, audioFormatTag, fileName)) {}

		protected AudioFormatNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	/// <summary>
	/// The file name fills {0}. The second constructor also keeps the cause as InnerException.
	/// </summary>
	[Serializable]
	public class FramePresentException : DifferentPublishException
	{
		public FramePresentException(string fileName) : base(String.Format(ErrorMessages.FramePresentException, fileName)) 
		{
			publishVariant = PublishVariants.GuiAndLogPublish;
		}

		public FramePresentException(string fileName, Exception inner) : base(String.Format(ErrorMessages.FramePresentException, fileName), inner) 
		{
			publishVariant = PublishVariants.GuiAndLogPublish;
		}

		protected FramePresentException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	} // class FramePresentException

	/// <summary>
	/// Derives from BaseApplicationException, so it carries only the fixed message and an optional
	/// inner exception, with no publish variant.
	/// </summary>
	[Serializable]
	public class ExportException : BaseApplicationException
	{
		public ExportException() : base(ErrorMessages.ExportException) { }

		public ExportException(Exception inner) : base(ErrorMessages.ExportException, inner) { }

		protected ExportException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	} // class ExportException

	/// <summary>
	/// Same shape as ExportException, with text from the ExportDoWorkException resource string.
	/// </summary>
	[Serializable]
	public class ExportDoWorkException : BaseApplicationException
	{
		public ExportDoWorkException() : base(ErrorMessages.ExportDoWorkException) { }

		public ExportDoWorkException(Exception inner) : base(ErrorMessages.ExportDoWorkException, inner) { }

		protected ExportDoWorkException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	} // class ExportDoWorkException

	/// <summary>
	/// Built like FramePresentException, taking the file name into {0} but using the
	/// DrawEndExportFrameException text.
	/// </summary>
	[Serializable]
	public class DrawEndExportFrameException : DifferentPublishException
	{
		public DrawEndExportFrameException(string fileName) : base(String.Format(ErrorMessages.DrawEndExportFrameException, fileName)) 
		{
			publishVariant = PublishVariants.GuiAndLogPublish;
		}

		public DrawEndExportFrameException(string fileName, Exception inner) : base(String.Format(ErrorMessages.DrawEndExportFrameException, fileName), inner) 
		{
			publishVariant = PublishVariants.GuiAndLogPublish;
		}

		protected DrawEndExportFrameException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	} // class DrawEndExportFrameException

	/// <summary>
	/// Исключение, произошедшее при задании времени
	/// </summary>
	[Serializable]
	public class SetTimeCompleteSubscriberException : DifferentPublishException
	{
		/// <summary>
		/// metodName fills {0}, the slot the resource text uses for the subscriber method name.
		/// </summary>
		public SetTimeCompleteSubscriberException(string metodName) : base(String.Format(ErrorMessages.SetTimeCompleteSubscriberException, metodName)) 
		{			
			publishVariant = PublishVariants.GuiAndLogPublish;
		}

		public SetTimeCompleteSubscriberException(string metodName, Exception inner) :
			base(String.Format(ErrorMessages.SetTimeCompleteSubscriberException, metodName), inner)
		{			
			publishVariant = PublishVariants.GuiAndLogPublish;;
		}

		protected SetTimeCompleteSubscriberException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	} // class SetTimeCompleteSubscriberException

	/// <summary>
	/// Исключение, произошедшее при сменe видеопотока на всех плеерах
	/// </summary>
	[Serializable]
	public class AllPlayersSwitchPlayerModeSubscriberException : DifferentPublishException
	{
		/// <summary>
		/// metodName fills {0} of the AllPlayersSwitchPlayerModeSubscriberException text.
		/// </summary>
		public AllPlayersSwitchPlayerModeSubscriberException(string metodName) :
			base(String.Format(ErrorMessages.AllPlayersSwitchPlayerModeSubscriberException, metodName)) 
		{			
			publishVariant = PublishVariants.GuiAndLogPublish;;
		}

		public AllPlayersSwitchPlayerModeSubscriberException(string metodName, Exception inner) :
			base(String.Format(ErrorMessages.AllPlayersSwitchPlayerModeSubscriberException, metodName), inner)
		{			
			publishVariant = PublishVariants.GuiAndLogPublish;;
		}

		protected AllPlayersSwitchPlayerModeSubscriberException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	} // class AllPlayersSwitchPlayerModeSubscriberException

	/// <summary>
	/// Исключение, произошедшее при показе
	/// </summary>
	[Serializable]
	public class AllPlayersInPositionSubscriberException : DifferentPublishException
	{
		/// <summary>
		/// Same pattern as the other subscriber exceptions, using the
		/// AllPlayersInPositionSubscriberException text.
		/// </summary>
		public AllPlayersInPositionSubscriberException(string metodName) :
			base(String.Format(ErrorMessages.AllPlayersInPositionSubscriberException, metodName)) 
		{			
			publishVariant = PublishVariants.GuiAndLogPublish;;
		}

		public AllPlayersInPositionSubscriberException(string metodName, Exception inner) :
			base(String.Format(ErrorMessages.AllPlayersInPositionSubscriberException, metodName), inner)
		{			
			publishVariant = PublishVariants.GuiAndLogPublish;;
		}

		protected AllPlayersInPositionSubscriberException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	} // class AllPlayersInPositionSubscriberException

	/// <summary>
	/// Исключение, возникшее при попытке задания позиции видеоплеера из множества видеоплееров,
	/// в то время как данный видеоплеер не содержится в множестве видеоплееров.
	/// </summary>
	[Serializable]
	public class PlayerNotContainedInCollectionException : BaseApplicationException
	{
		/// <summary>
		/// The int playerId is formatted into {0}, so player id 7 appears as "id=7". Derives from
		/// BaseApplicationException and sets no publish variant.
		/// </summary>
		public PlayerNotContainedInCollectionException(int playerId) : base(string.Format(ErrorMessages.PlayerNotContainedInCollectionException, playerId)) { }

		public PlayerNotContainedInCollectionException(int playerId, Exception inner) : base(string.Format(ErrorMessages.PlayerNotContainedInCollectionException, playerId), inner) { }

		protected PlayerNotContainedInCollectionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	} // class PlayerNotContainedInCollectionException

	/// <summary>
	/// Исключение, произошедшее при получении видеодекодера.
	/// </summary>
	[Serializable]
	public class GetVideoDecoderException : DifferentPublishException
	{
		/// <summary>
		/// This is the only public constructor, and it requires the causing exception. format fills
		/// {0} through its ToString, and resolution.Representation fills {1}, so resolution must
		/// not be null.
		/// </summary>
		public GetVideoDecoderException(StreamFormat format, VideoResolution resolution, Exception inner) : 
		base(String.Format(ErrorMessages.GetVideoDecoderException, format, resolution.Representation), inner) 
		{
			publishVariant = PublishVariants.GuiAndLogPublish;
		}

		protected GetVideoDecoderException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	} // class GetVideoDecoderException

	/// <summary>
	/// Исключение, возникающее, когда не поддерживается работа в режиме асинхронных операций.
	/// </summary>
	[Serializable]
	public class AsynchronousOperationSupportingException : DifferentPublishException
	{
		/// <summary>
		/// The resource text has no placeholder and is passed to the base unchanged.
		/// </summary>
		public AsynchronousOperationSupportingException() : base(ErrorMessages.AsynchronousOperationSupportingException) 
		{			
			publishVariant = PublishVariants.GuiAndLogPublish;
		}

		public AsynchronousOperationSupportingException(Exception inner) :
			base(ErrorMessages.AsynchronousOperationSupportingException, inner)
		{			
			publishVariant = PublishVariants.GuiAndLogPublish;
		}

		protected AsynchronousOperationSupportingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	} // class AsynchronousOperationSupportingException

	/// <summary>
	/// Исключение, возникающее, когда плеер не поддерживает указанный тип отображения формы.
	/// </summary>
	[Serializable]
	public class DontSupportTypeVeiwException : DifferentPublishException
	{
		/// <summary>
		/// Unlike the other DifferentPublishException types here, neither constructor assigns
		/// publishVariant, so the exception keeps whatever value the base class gives it.
		/// </summary>
		public DontSupportTypeVeiwException() : base(ErrorMessages.DontSupportTypeVeiwException) {}

		public DontSupportTypeVeiwException(Exception inner) : base(ErrorMessages.DontSupportTypeVeiwException, inner) {}

		protected DontSupportTypeVeiwException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	} // class DontSupportTypeVeiwException

	/// <summary>
	/// Исключение, произошедшее в блоке LoadChildren при загрузке дочерних уазлов.
	/// </summary>
	[Serializable]
	public class LoadChildrenNodesException : BaseApplicationException
	{
		/// <summary>
		/// Derives from BaseApplicationException and carries only the fixed message and an optional
		/// cause.
		/// </summary>
		public LoadChildrenNodesException() : base(ErrorMessages.LoadChildrenNodesException) { }

		public LoadChildrenNodesException(Exception inner) : base(ErrorMessages.LoadChildrenNodesException, inner) { }

		protected LoadChildrenNodesException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	} // class LoadChildrenNodesException

	/// <summary>
	/// Исключение, произошедшее при поиске серийника плеера по его ip
	/// </summary>
	[Serializable]
	public class SearchSNException : BaseApplicationException
	{
		/// <summary>
		/// Same shape as LoadChildrenNodesException, with the SearchSNException resource text.
		/// </summary>
		public SearchSNException() : base(ErrorMessages.SearchSNException) { }

		public SearchSNException(Exception inner) : base(ErrorMessages.SearchSNException, inner) { }

		protected SearchSNException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	} // class SearchSNException    
}
