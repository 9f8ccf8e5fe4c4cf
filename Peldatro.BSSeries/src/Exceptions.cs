/*
 * Defines the driver's exception types. Each builds its message by formatting a localized
 * ErrorMessages string with the device IP, endpoint, file name or class name it is given, and can
 * wrap an inner exception. Types derived from DifferentPublishException also set publishVariant to
 * PublishVariants.notExcMessageWindow in every message-building constructor. Each type keeps the
 * protected SerializationInfo constructor that a [Serializable] exception needs to be rebuilt
 * after deserialization.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using Peldatro.DifferentPublishExceptions;
using System.Net;

namespace Peldatro.BSSeries
{
	/// <summary>
	/// Исключение, возникающее при обработке метода GetAvailableCamerasList в параллельном потоке.
	/// </summary>
	[Serializable()]
	public class GetAvailableCamerasListException : BaseApplicationException
	{
		/// <summary>
		/// Uses the resource text as it is, because that text has no placeholders to fill.
		/// </summary>
		public GetAvailableCamerasListException() : base(ErrorMessages.GetAvailableCamerasListException) { }

		/// <summary>
		/// Gives the same message as the parameterless form, with the original failure attached as
		/// InnerException.
		/// </summary>
		public GetAvailableCamerasListException(Exception inner) : base(ErrorMessages.GetAvailableCamerasListException, inner) { }

		protected GetAvailableCamerasListException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	#region BSPlatform

	/// <summary>
	/// Исключение, возникающее при поиске устройств.
	/// </summary>
	[Serializable()]
	public class DeviceSearchException : BaseApplicationException
	{
		/// <summary>
		/// The only public constructor requires an inner exception, because the message sends the
		/// reader to it for details.
		/// </summary>
		public DeviceSearchException(Exception inner) : base(ErrorMessages.DeviceSearchException, inner) { }
		protected DeviceSearchException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	/// <summary>
	/// Исключение, возникающее при отправке запросов на поиск устройства при помощи выбранного сетевого адаптера.
	/// </summary>
	[Serializable()]
    public class DeviceSearchOnNetworkInterfaceException : DifferentPublishException
	{
		/// <summary>
		/// localIP fills the single {0} slot. A null address formats as an empty string, as
		/// String.Format does for null arguments.
		/// </summary>
		public DeviceSearchOnNetworkInterfaceException(IPAddress localIP, Exception inner)
			: base(string.Format(ErrorMessages.DeviceSearchOnNetworkInterfaceException, localIP), inner)
		{
			// This is assigned after the base constructor runs, so it overrides whatever value the
			// base left there.
			publishVariant = PublishVariants.notExcMessageWindow;
		}
		protected DeviceSearchOnNetworkInterfaceException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	/// <summary>
	/// Исключение, возникающее при попытке получить данные с камеры из ответного сообщения вебсервера камеры.
	/// </summary>
	[Serializable()]
	public class DataParseException : BaseApplicationException
	{
		/// <summary>
		/// objectClass names the source of the unreadable data and fills {0} in the message.
		/// </summary>
		public DataParseException(string objectClass)
			: base(string.Format(ErrorMessages.DataParseException, objectClass)) { }

		public DataParseException(string objectClass, Exception inner)
			: base(string.Format(ErrorMessages.DataParseException, objectClass), inner) { }

		protected DataParseException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	/// <summary>
	/// Исключение, возникающее при ошибочном получении или обработке сообщения с ответом на запрос поиска.
	/// </summary>
	[Serializable()]
    public class SearchRequestAnswerReceivingException : DifferentPublishException
	{
		/// <summary>
		/// The endpoint's ToString form, address and port, fills {0}. This overload has no inner
		/// exception.
		/// </summary>
		public SearchRequestAnswerReceivingException(IPEndPoint endPoint) : base(string.Format(ErrorMessages.SearchRequestAnswerReceivingException, endPoint))
		{
			publishVariant = PublishVariants.notExcMessageWindow;
		}
		public SearchRequestAnswerReceivingException(IPEndPoint endPoint, Exception inner)
			: base(string.Format(ErrorMessages.SearchRequestAnswerReceivingException, endPoint), inner)
		{
			// Gives the same message as the endpoint-only form, with the failure kept as
			// InnerException for the details the text refers to.
			publishVariant = PublishVariants.notExcMessageWindow;
		}
		protected SearchRequestAnswerReceivingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	/// <summary>
	/// Исключение, возникающее при ошибочном отправлении запроса на поиск.
	/// </summary>
	[Serializable()]
    public class SearchRequestSendingException : DifferentPublishException
	{
		/// <summary>
		/// remoteEndPoint fills {0} and localIP fills {1}, matching the order of the two
		/// placeholders in the resource text.
		/// </summary>
		public SearchRequestSendingException(IPEndPoint remoteEndPoint, IPAddress localIP, Exception inner)
			: base(string.Format(ErrorMessages.SearchRequestSendingException, remoteEndPoint, localIP), inner)
		{
			publishVariant = PublishVariants.notExcMessageWindow;
		}
		protected SearchRequestSendingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	#endregion

	#region BSCameraDriver

	/// <summary>
	/// Исключение, возникающее при опеределении неизвестного формата аудиопотока камеры при его обработке перед записью
	/// на запоминающие устройства.
	/// </summary>
	[Serializable()]
	public class UnknownEncodeAudioFormatException : BaseApplicationException
	{
		/// <summary>
		/// format fills {0} and the camera IP fills {1}. A null connParams gives an empty IP slot
		/// instead of a NullReferenceException.
		/// </summary>
		public UnknownEncodeAudioFormatException(string format, ConString connParams)
			: base(string.Format(ErrorMessages.UnknownEncodeAudioFormatException, format, connParams == null ? "" : connParams.ip))
		{ }
		public UnknownEncodeAudioFormatException(string format, ConString connParams, Exception inner)
			: base(string.Format(ErrorMessages.UnknownEncodeAudioFormatException, format, connParams == null ? "" : connParams.ip), inner)
		{ }
		protected UnknownEncodeAudioFormatException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	/// <summary>
	/// Исключение, возникающее при обработке метода ReceiveAndProcessFrame в параллельном потоке.
	/// </summary>
	[Serializable()]
    public class FrameReceivingException : DifferentPublishException
	{
		/// <summary>
		/// A null connParams and a null ip both give an empty device slot in the message.
		/// </summary>
		public FrameReceivingException(ConString connParams)
			: base(string.Format(ErrorMessages.FrameReceivingException, connParams != null && connParams.ip != null ? connParams.ip : ""))
		{
			publishVariant = PublishVariants.notExcMessageWindow;
		}
		public FrameReceivingException(ConString connParams, Exception inner)
			: base(string.Format(ErrorMessages.FrameReceivingException, connParams != null && connParams.ip != null ? connParams.ip : ""), inner)
		{
			publishVariant = PublishVariants.notExcMessageWindow;
		}

		protected FrameReceivingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	/// <summary>
	///  Исключение, возникающее при отсутствии ответа от устройства после обновления прошивки.
	/// </summary>
	[Serializable()]
    public class FirmwareUpdateResponseException : DifferentPublishException
	{
		/// <summary>
		/// file fills {0} with the firmware file name and connParams.ip fills {1}. A null
		/// connParams gives an empty address slot.
		/// </summary>
		public FirmwareUpdateResponseException(string file, ConString connParams)
			: base(string.Format(ErrorMessages.FirmwareUpdateResponseException, file, connParams == null ? "" : connParams.ip))
		{
			publishVariant = PublishVariants.notExcMessageWindow;
		}
		public FirmwareUpdateResponseException(string file, ConString connParams, Exception inner)
			: base(string.Format(ErrorMessages.FirmwareUpdateResponseException, file, connParams == null ? "" : connParams.ip), inner)
		{
			publishVariant = PublishVariants.notExcMessageWindow;
		}

		protected FirmwareUpdateResponseException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	#endregion
}
