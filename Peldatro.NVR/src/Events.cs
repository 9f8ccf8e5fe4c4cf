using System;

using Peldatro.DifferentPublishExceptions;

using VideoSource;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.NVR
{
	/// <summary>
	/// Delegate на событие обрыва соединения с устройством.
	/// </summary>
	/// <param name="sender">Отправитель</param>
	/// <param name="e"><see cref="DeviceDisconnectEventArgs"/></param>
	public delegate void DeviceDisconnectEventHandler(object sender, DeviceDisconnectEventArgs e);

	/// <summary>
	/// Delegate on BeginDeviceMaintenance event.
	/// </summary>
	/// <param name="sender">Источник</param>
	/// <param name="e"><see cref="BeginDeviceMaintenanceEventArgs"/></param>
	public delegate void BeginDeviceMaintenanceEventHandler(object sender, BeginDeviceMaintenanceEventArgs e);

	/// <summary>
	/// Delegate on EndDeviceMaintenance event.
	/// </summary>
	/// <param name="sender">Источник</param>
	/// <param name="e"><see cref="EndDeviceMaintenanceEventArgs"/></param>
	public delegate void EndDeviceMaintenanceEventHandler(object sender, EndDeviceMaintenanceEventArgs e);

	/// <summary>
	/// Аргумент для события обрыва соединения с устройством.
	/// </summary>
	public class DeviceDisconnectEventArgs : EventArgs
	{
		/// <summary>
		/// Номер канала, на котором произошло событие.
		/// </summary>
		public int Channel { get; private set; }

		public DeviceDisconnectEventArgs(int channel)
		{
			Channel = channel;
		}
	}

	/// <summary>
	/// Аргументы передаваемые в <see cref="BeginDeviceMaintenanceEventHandler"/>.
	/// </summary>
	public class BeginDeviceMaintenanceEventArgs : EventArgs
	{
		/// <summary>
		/// Обслуживаемая операция.
		/// </summary>
		public DeviceMaintenanceOperation Operation { get; private set; }

		/// <summary>
		/// Номер канала, на котором производится обслуживание.
		/// </summary>
		public int Channel { get; private set; }

		/// <summary>
		/// Контекст операции.
		/// </summary>
		public object OperationContext { get; set; }

		/// <summary>
		/// Признак отмены операции.
		/// </summary>
		public bool Cancel { get; set; }

		public BeginDeviceMaintenanceEventArgs(DeviceMaintenanceOperation operation, int channel, object operationContext = null)
		{
			Operation = operation;
			Channel = channel;
			OperationContext = operationContext;
		}
	}

	/// <summary>
	/// Аргументы передаваемые в EndDeviceMaintenanceEventHandler.
	/// </summary>
	public class EndDeviceMaintenanceEventArgs : EventArgs
	{
		/// <summary>
		/// Обслуживаемая операция.
		/// </summary>
		public DeviceMaintenanceOperation Operation { get; private set; }

		/// <summary>
		/// Номер канала, на котором производилось обслуживание.
		/// </summary>
		public int Channel { get; private set; }

		/// <summary>
		/// Контекст операции.
		/// </summary>
		public object OperationContext { get; set; }

		/// <summary>
		/// Успешно ли выполнена операция.
		/// </summary>
		public bool Success { get; private set; }

		public EndDeviceMaintenanceEventArgs(DeviceMaintenanceOperation operation, int channel, bool success = true, object operationContext = null)
		{
			Operation = operation;
			Channel = channel;
			Success = success;
			OperationContext = operationContext;
		}
	}


	/// <summary>
	/// Истёк таймаут подключения к устройству.
	/// </summary>
	[Serializable]
	public class DeviceConnectTimeoutException : DifferentPublishException
	{
		public DeviceConnectTimeoutException(ConString conString)
			: base(String.Format(ErrorMessages.DeviceConnectTimeoutException, conString != null ? String.Format("{0}:{1}", conString.ip, conString.port) : "---"))
		{
			publishVariant = PublishVariants.AloneWithInner;
		}

		protected DeviceConnectTimeoutException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}

	/// <summary>
	/// Ошибка указывающая на то, что прибор не подключен для выполнения обслуживания.
	/// </summary>
	[Serializable]
	public class MaintenanceDeviceNotConnectException : DifferentPublishException
	{
		public MaintenanceDeviceNotConnectException(ConString conString)
			: base(String.Format(ErrorMessages.MaintenanceDeviceNotConnectException, conString != null ? String.Format("{0}:{1}", conString.ip, conString.port) : "---"))
		{
			publishVariant = PublishVariants.AloneWithInner;
		}

		protected MaintenanceDeviceNotConnectException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}

	/// <summary>
	/// Не назначен обработчик одного из обязательных событий поиска.
	/// </summary>
	[Serializable]
	public class MissingSearchEventSubcriberException : BaseApplicationException
	{
		public MissingSearchEventSubcriberException(string eventName) : base(String.Format(ErrorMessages.MissingSearchEventSubcriberException, eventName)) {}

		protected MissingSearchEventSubcriberException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}

	[Serializable]
	public class ModelAssemblyNotFoundException : DifferentPublishException
	{
		public ModelAssemblyNotFoundException(string model)
			: base(String.Format(ErrorMessages.ModelAssemblyNotFoundException, model))
		{
			publishVariant = PublishVariants.AloneWithInner;
		}

		protected ModelAssemblyNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}

	/// <summary>
	/// Ошибка при выполнении синхронного поиска NVR.
	/// </summary>
	[Serializable]
	public class NVRSyncFindException : DifferentPublishException
	{
		public NVRSyncFindException(Exception inner)
			: base(String.Format(ErrorMessages.NVRSyncFindException), inner)
		{
			publishVariant = PublishVariants.AloneWithInner;
		}

		protected NVRSyncFindException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}

	/// <summary>
	/// Ошибка указывающая на то, что канал не подключен для выполнения обслуживания.
	/// </summary>
	[Serializable]
	public class NotActiveChannelException : DifferentPublishException
	{
		public NotActiveChannelException(ConString conString)
			: base(String.Format(ErrorMessages.NotActiveChannelException, conString != null ? conString.channel.ToString() : "-", conString != null ? String.Format("{0}:{1}", conString.ip, conString.port) : "---"))
		{
			publishVariant = PublishVariants.AloneWithInner;
		}

		protected NotActiveChannelException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}

	/// <summary>
	/// Базовое исключение для обработчиков события
	/// </summary>
	[Serializable]
	public class OnEventHandlingException : DifferentPublishException
	{
		public OnEventHandlingException(string eventId, ConString conString, Exception inner)
			: base(String.Format(ErrorMessages.OnEventHandlingException, eventId, conString != null ? String.Format("{0}:{1}", conString.ip, conString.port) : "---"), inner)
		{
			publishVariant = PublishVariants.AloneWithInner;
		}

		protected OnEventHandlingException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}

	[Serializable]
	public class SearchAlreadyInProgressException : BaseApplicationException
	{
		public SearchAlreadyInProgressException() : base(String.Format(ErrorMessages.SearchAlreadyInProgressException)) {}

		protected SearchAlreadyInProgressException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
}
