using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Microsoft.ApplicationBlocks.ExceptionManagement;

using Peldatro.RecordFileStreamBase;

using VideoSource;

namespace Peldatro.NVR
{
	/// <summary>
	/// Класс, определяющий однозначность устройства (ключ равен тогда, когда оба свойства - <see cref="IP"/> и <see cref="Port"/> совпадают).
	/// </summary>
	public class CommonDeviceContextKey : IEquatable<CommonDeviceContextKey>
	{
		/// <summary>
		/// IP.
		/// </summary>
		public string IP { get; private set; }

		/// <summary>
		/// Port.
		/// </summary>
		public ushort Port { get; private set; }

		public CommonDeviceContextKey(ConString conString)
		{
			IP = conString.ip;
			Port = conString.port;
		}

		public static bool operator ==(CommonDeviceContextKey left, CommonDeviceContextKey right)
		{
			if (Object.Equals(left, null) || Object.Equals(right, null))
				return Object.Equals(left, right);

			return left.IP == right.IP && left.Port == right.Port;
		}
		
		public static bool operator !=(CommonDeviceContextKey left, CommonDeviceContextKey right)
		{
			return !(left == right);
		}

		public override bool Equals(object obj)
		{
			if (obj is CommonDeviceContextKey)
				return this == (CommonDeviceContextKey)obj;

			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return (IP != null ? IP.GetHashCode() : 0) ^ Port.GetHashCode();
		}

		public bool Equals(CommonDeviceContextKey other)
		{
			return this == other;
		}

		public override string ToString()
		{
			return String.Format("{0}({1})", IP, Port);
		}
	}

	/// <summary>
	/// Базовый контекст устройства
	/// </summary>
	[Serializable]
	public class CommonDeviceContext : ICommonDeviceContext
	{
		/// <summary>
		/// Параметры типа устройства.
		/// </summary>
		[NonSerialized]
		protected System.Object deviceTypeParameters;

		/// <summary>
		/// MAC адрес.
		/// </summary>
		public virtual byte[] MACAddress
		{
			get
			{
				return NetworkSettings?.MACAddress;
			}
			set
			{
				lock (SyncObject)
				{
					if (NetworkSettings != null)
						NetworkSettings.MACAddress = value;
				}
			}
		}

		/// <summary>
		/// Имя устройства.
		/// </summary>
		public virtual string DeviceName
		{
			get
			{
				return NetworkSettings == null ? "" : NetworkSettings.CameraName;
			}
			set
			{
				lock (SyncObject)
				{
					if (NetworkSettings != null)
						NetworkSettings.CameraName = value;
				}
			}
		}

		/// <summary>
		/// Модель устройства.
		/// </summary>
		public virtual string DeviceModel
		{
			get
			{
				FillDeviceInfo();
				return NetworkSettings.CameraModel;
			}
			set
			{
				NetworkSettings.CameraModel = value;
			}
		}

		/// <summary>
		/// Версия обеспечения устройства
		/// </summary>
		public virtual Peldatro.Camera.FirmwareVersion FirmwareVersion { get; set; }

		/// <summary>
		/// Версия встроенного web-сервера.
		/// </summary>
		public Peldatro.Camera.FirmwareVersion WebServerVersion { get; set; }

		/// <summary>
		/// Сетевые параметры устройства.
		/// </summary>
		public NVRNetworkSettings NetworkSettings { get; set; }

		/// <summary>
		/// Системные параметры устройства
		/// </summary>
		public virtual IAMSysOptions SysOptions { get; set; }

		/// <summary>
		/// Статус
		/// </summary>
		public ConStatus ConnectionStatus
		{
			get
			{
				return connectionStatus;
			}
			set
			{
				lock (SyncObject)
				{
					connectionStatus = value;
				}
			}
		}
		private ConStatus connectionStatus = ConStatus.Undefined;

		/// <summary>
		/// Количество каналов устройства.
		/// </summary>
		public uint ChannelTotal { get; set; }

		/// <summary>
		/// Список подключенных каналов.
		/// </summary>
		public virtual List<ChannelInfo> ConnectedChannels { get { return new List<ChannelInfo>(); } }

		/// <summary>
		/// Параметры типа устройства. Его значением может быть null.
		/// </summary>
		public virtual System.Object DeviceTypeParameters
		{
			get
			{
				return deviceTypeParameters;
			}
			set
			{
				lock (SyncObject)
				{
					deviceTypeParameters = value;
				}
			}
		}

		/// <summary>
		/// Объект синхронизации.
		/// </summary>
		public object SyncObject { get; private set; }

		/// <summary>
		/// Список каналов <see cref="ChannelListItem"/>
		/// </summary>
		[NonSerialized]
		private List<ChannelListItem> channels = new List<ChannelListItem>();

		/// <summary>
		/// Событие начала обслуживания устройства.
		/// </summary>
		public event BeginDeviceMaintenanceEventHandler BeginDeviceMaintenance;

		/// <summary>
		/// Событие окончания обслуживания устройства.
		/// </summary>
		public event EndDeviceMaintenanceEventHandler EndDeviceMaintenance;

		/// <summary>
		/// Событие отключения от устройства.
		/// </summary>
		public event DeviceDisconnectEventHandler DeviceDisconnect;

		public CommonDeviceContext(ConString conString)
		{
			SyncObject = new object();

			ConnectionStatus = ConStatus.ConnectionError;

			NetworkSettings = new NVRNetworkSettings { conString = (ConString)conString.Clone() };
			SysOptions = new SysOptions();
		}

		/// <summary>
		/// Установить новое значение для параметров подключения. Если устройство подключено - отключиться от него.
		/// Для всех каналов из списка обновляются параметры подключения.
		/// </summary>
		/// <param name="conString"></param>
		/// <returns>true если параметры соединения сменились.</returns>
		public virtual bool ResetConnectParams(ConString conString)
		{
			var result = false;
			lock (SyncObject)
			{
				var newConString = (ConString)conString.Clone();

				if (NetworkSettings.conString != null)
					newConString.channel = NetworkSettings.conString.channel;

				if (newConString != NetworkSettings.conString)
				{
					if (ConnectionStatus == ConStatus.Connected || ConnectionStatus == ConStatus.Reconnect
						|| ConnectionStatus == ConStatus.Connecting || ConnectionStatus == ConStatus.VideoLost)
						Disconnect();
					NVRProvider.ResetChannelConnectParams(NetworkSettings.conString, newConString);

					NetworkSettings.conString = newConString;
					NetworkSettings.Port = newConString.port;
					NetworkSettings.WebPort = newConString.HttpPort;
					deviceTypeParameters = null;
					result = true;
				}
			}

			if (result)
			{
				lock (channels)
				{
					foreach (var channel in channels)
					{
						channel.Channel.conString.login = NetworkSettings.conString.login;
						channel.Channel.conString.password = NetworkSettings.conString.password;
						channel.Channel.conString.ip = NetworkSettings.conString.ip;
						channel.Channel.conString.port = NetworkSettings.conString.port;
						channel.Channel.conString.HttpPort = NetworkSettings.conString.HttpPort;
						channel.Channel.conString.RtspPort = NetworkSettings.conString.RtspPort;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Добавить канал в список каналов.
		/// </summary>
		/// <param name="channel">Новый канал</param>
		/// <returns>true если канал добавлен в список, или false если такой канал уже есть в списке.</returns>
		public bool AddChannel(IAMNVR channel)
		{
			var channelListItem = new ChannelListItem(channel);

			lock (channels)
			{
				var result = !channels.Contains(channelListItem);
				if (result)
					channels.Add(channelListItem);
				return result;
			}
		}

		/// <summary>
		/// Удалить канал из списка каналов.
		/// </summary>
		/// <param name="channel">Удаляемый канал</param>
		/// <returns>Количество оставшихся в списке каналов</returns>
		public int RemoveChannel(IAMNVR channel)
		{
			var channelListItem = new ChannelListItem(channel);

			lock (channels)
			{
				if (channels.Contains(channelListItem))
				{
					channels.Remove(channelListItem);
				}

				return channels.Count;
			}
		}

		/// <summary>
		/// Активен ли канал. Реализация по умолчанию возвращает false.
		/// </summary>
		/// <param name="channel">Номер канала</param>
		public virtual bool IsChannelActive(int channel)
		{
			return false;
		}

		/// <summary>
		/// Подключиться к устройству.
		/// </summary>
		public virtual void Connect()
		{
		}

		/// <summary>
		/// Отключиться от устройства.
		/// </summary>
		/// <param name="channel">Номер канала, передаётся в событие <see cref="DeviceDisconnect"/>.</param>
		public virtual void Disconnect(int channel = -1)
		{
			OnDeviceDisconnect(channel);
			ConnectionStatus = ConStatus.ConnectionError;
			if (NetworkSettings != null)
			{
				NetworkSettings.infoFilled = false;
				NetworkSettings.networkFilled = false;
			}
		}

		/// <summary>
		/// Выполняет перезагрузку устройства. Реализация по умолчанию возвращает false.
		/// </summary>
		/// <param name="channel">Номер канала.</param>
		/// <returns>true - операция выполнена успешно; false - ошибка.</returns>
		public virtual bool Reboot(int channel)
		{
			return false;
		}

		public virtual void FillDeviceInfo()
		{ }

		/// <summary>
		/// Загрузить настройки по умолчанию в устройство. Реализация по умолчанию возвращает false.
		/// </summary>
		/// <param name="saveNetworkSettings">if true сохранять сетевые параметры</param>
		/// <param name="channel">Номер канала.</param>
		/// <returns>true - операция выполнена успешно; false - ошибка.</returns>
		public virtual bool SetDefaultParameter(bool saveNetworkSettings, int channel)
		{
			return false;
		}

		/// <summary>
		/// Get network config of the device.
		/// </summary>
		/// <returns></returns>
		public virtual IAMNetworkOptions GetNetworkConfig()
		{
			return null;
		}

		/// <summary>
		/// Set network config of the device.
		/// </summary>
		/// <returns>true - success operation; false - fail operation.</returns>
		public virtual bool SetNetworkConfig(IAMNetworkOptions networkOptions)
		{
			return false;
		}

		/// <summary>
		/// Returns streams info from NVR by the channel and period
		/// </summary>
		/// <param name="channel"></param>
		/// <param name="interval"></param>
		/// <param name="descriptor"></param>
		/// <param name="snapshot"></param>
		/// <returns>Null if error occured.</returns>
		public virtual List<Peldatro.RecordFileStreamBase.FrameStream> GetFrameStreams(int channel, TimeSpanBound interval, DataTable descriptor, bool snapshot)
		{
			return null;
		}

		///<summary>
		/// Бросить событие - вызывается из классов-НАСЛЕДНИКОВ, поэтому protected.
		/// Обрабатываются все исключения, что бы операции не блокировалась.
		/// </summary>
		protected virtual void OnBeginDeviceMaintenance(DeviceMaintenanceOperation operation, int channel, object operationContext = null)
		{
			var handler = BeginDeviceMaintenance;
			if (handler != null)
			{
				try
				{
					handler(this, new BeginDeviceMaintenanceEventArgs(operation, channel, operationContext));
				}
				catch (System.Threading.ThreadAbortException)
				{ }
				catch (Exception e)
				{
					ExceptionManager.Publish(new OnEventHandlingException("BeginDeviceMaintenance", NetworkSettings != null ? NetworkSettings.conString : null, e));
				}
			}
		}

		/// <summary>
		/// Бросить событие - вызывается из классов-НАСЛЕДНИКОВ, поэтому protected.
		/// Обрабатываются все исключения, что бы операции не блокировалась.
		/// </summary>
		protected virtual void OnEndDeviceMaintenance(DeviceMaintenanceOperation operation, int channel, bool success = true, object operationContext = null)
		{
			var handler = EndDeviceMaintenance;
			if (handler != null)
			{
				try
				{
					handler(this, new EndDeviceMaintenanceEventArgs(operation, channel, success, operationContext));
				}
				catch (System.Threading.ThreadAbortException)
				{ }
				catch (Exception e)
				{
					ExceptionManager.Publish(new OnEventHandlingException("EndDeviceMaintenance", NetworkSettings != null ? NetworkSettings.conString : null, e));
				}
			}
		}

		/// <summary>
		/// Бросить событие - вызывается из классов-НАСЛЕДНИКОВ, поэтому protected.
		/// Обрабатываются все исключения, что бы операции не блокировалась.
		/// </summary>
		/// <param name="channel">Channel number.</param>
		protected virtual void OnDeviceDisconnect(int channel = -1)
		{
			var handler = DeviceDisconnect;
			if (handler != null)
			{
				try
				{
					handler(this, new DeviceDisconnectEventArgs(channel));
				}
				catch (System.Threading.ThreadAbortException)
				{ }
				catch (Exception e)
				{
					ExceptionManager.Publish(new OnEventHandlingException("DeviceDisconnect", NetworkSettings != null ? NetworkSettings.conString : null, e));
				}
			}
		}

		/// <summary>
		/// Элемент списка <see cref="CommonDeviceContext.channels"/>, содержащий <see cref="IAMNVR"/>.
		/// </summary>
		private class ChannelListItem
		{
			/// <summary>
			/// Канал.
			/// </summary>
			public IAMNVR Channel { get; private set; }

			public ChannelListItem(IAMNVR channel)
			{
				Channel = channel;
			}

			public override bool Equals(object obj)
			{
				if (obj is ChannelListItem)
					return Channel == ((ChannelListItem)obj).Channel;

				return base.Equals(obj);
			}

			public override int GetHashCode()
			{
				return base.GetHashCode();
			}
		}
	}
}
