using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.BSeries.SDK.Definitions;
using log4net;
using Peldatro.BSeries.SDK.HelpersAndExtensions;

namespace Peldatro.Net.DeviceRequests
{
	/// <summary>
	/// Представляет средства TCP-подключения к SDK устройства, предоставляющие доступ к таким потокам данных, 
	/// как телеметрия и/или видео.
	/// </summary>
	public class SDKTcpMediaConnection : SDKDeviceConnection
	{
		/// <summary>
		/// Получает или задаёт параметры подключения к устройству.
		/// </summary>
		public new SDKMediaConnectionParams ConnectionParams
			=> (SDKMediaConnectionParams)base.RequestParams;


		/// <summary>
		/// Осуществляет чтение данных из подключённого сокета.
		/// </summary>
		/// <param name="state">
		/// Состояние SDK-подключения для последующей идентификации данных устройства после их загрузки из сети,
		/// и для взаимодействия с сетью.
		/// </param>
		/// <param name="socket">Сокет, уже установивший соединение с устройством.</param>
		/// <param name="ct">
		/// Токен, отменяющий операцию чтения из сокета; перехватывать <see cref="OperationCanceledException"/> клиенту не обязательно.
		/// </param>
		protected override Task ReadFromSocketAsync(SDKDeviceConnectionState state, Socket socket, CancellationToken ct)
			=> Task.Factory.StartNew(() =>
				{
					try
					{
						socket.ReceiveTimeout = (int)ReadTimeout.TotalMilliseconds;
						socket.SendTimeout = (int)WriteTimeout.TotalMilliseconds;

						var buffer = CreateBuffer();

						while (!ct.IsCancellationRequested)
						{
							SDKMediaPacket packet = ReceivePacket(state.RequestID, socket, buffer);
							if (ct.IsCancellationRequested)
								break;

							OnDataReceived(state, packet);
						}

						CloseMediaConnection(state, socket);
					}
					catch
					{
						if (!ct.IsCancellationRequested)
							throw;
					}
				}, TaskCreationOptions.LongRunning);


		/// <summary>
		/// Создаёт буфер для считывания структуры пакета SDK.
		/// </summary>
		/// <returns>Буфер, в котором может быть размещён заголовок пакета SDK.</returns>
		protected virtual byte[] CreateBuffer()
			=> new byte[Marshal.SizeOf(typeof(NET_PACKET_HEAD))];

		/// <summary>
		/// Принимает пакет SDK.
		/// </summary>
		/// <param name="requestID">Идентификатор операции с устройством, в рамках которой выполняется подключение к нему.</param>
		/// <param name="socket">Сокет, используемый для соединения с устройством и получения ответа от него.</param>
		/// <param name="buffer">Переиспользуемый буфер для принимаемого заголовка.</param>
		/// <returns>Данные SDK-ответа, принятые от устройства.</returns>
		protected virtual SDKMediaPacket ReceivePacket(int requestID, Socket socket, byte[] buffer)
		{
			socket.ReceiveFully(buffer);
			var header = buffer.ByteArrayToStructure<NET_PACKET_HEAD>();
			CheckPacketHeader(header);

			var data = new byte[header.nBufferSize];
			socket.ReceiveFully(data);

			return new SDKMediaPacket(header, data);
		}

		/// <summary>
		/// Проверяет поля заголовка пакета, предназначенного для обработки как пакет видео- и/или аудиоданных.
		/// </summary>
		/// <param name="header">Заголовок пакета.</param>
		/// <exception cref="RequestDataWrongFormatException">Поля заголовка содержат неприемлемые значения.</exception>
		protected void CheckPacketHeader(NET_PACKET_HEAD header)
		{
			if (header.nNetFlag != 0x4567 || header.frameHead.zeroFlag != 0 || header.frameHead.oneFlag != 1)
				throw new RequestDataWrongFormatException(this, $"{header} => {nameof(NET_PACKET_HEAD.nNetFlag)}/{nameof(header.frameHead.zeroFlag)}/{nameof(header.frameHead.oneFlag)}");

			if (header.nBufferSize <= 0)
				throw new RequestDataWrongFormatException(this, $"{header} => {nameof(NET_PACKET_HEAD.nBufferSize)}");


			if (header.frameHead.streamFlag == FRAME_TYPE.FRAME_FLAG_A) // аудиопоток
			{
				if (header.nBufferSize > 1400)
					throw new RequestDataWrongFormatException(this, $"{header} => {nameof(NET_PACKET_HEAD.nBufferSize)}");

				if (header.nPacketNo != 0 || header.nPacketCount != 1) // пакет аудиоданных является и первым, и последним в порции передаваемого кадра, в отличие от видеоданных
					throw new RequestDataWrongFormatException(this, $"Audio {header} => {nameof(NET_PACKET_HEAD.nPacketNo)}/{nameof(NET_PACKET_HEAD.nPacketCount)}");
			}
			else // видеопоток
			{
				if (header.nBufferSize > 1024)
					throw new RequestDataWrongFormatException(this, $"{header} => {nameof(NET_PACKET_HEAD.nBufferSize)}");

				if (header.nPacketNo + 1 >= 1230)
					throw new RequestDataWrongFormatException(this, $"{header} => {nameof(NET_PACKET_HEAD.nPacketNo)}");
			}
		}

		/// <summary>
		/// Закрывает соединение сокета, если это требуется после завершения обработки SDK-потока мультимедиа.
		/// </summary>
		/// <param name="state">Состояние обработки SDK-подключения.</param>
		/// <param name="socket">Сокет подключения.</param>
		protected virtual void CloseMediaConnection(SDKDeviceConnectionState state, Socket socket)
		{
		}

		/// <inheritdoc />
		protected override string GetFormattedRequestQuery()
			=> $"SDK://{RemoteEndPoint}/{ConnectionType}/ch{ConnectionParams.Channel}/st{ConnectionParams.Stream}";

		/// <inheritdoc />
		public override string GetLogPrefix(int requestID)
		{
			var prefix = base.GetLogPrefix(requestID);
			return prefix.Insert(prefix.LastIndexOf(']'), $"/ch{ConnectionParams.Channel}/st{ConnectionParams.Stream}");
		}

		/// <inheritdoc />
		public override string ToString()
			=> $"{GetType().Name}(\"{GetFormattedRequestQuery()}\")";


		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="SDKTcpMediaConnection"/>.
		/// </summary>
		/// <param name="remoteEndPoint">Конечная точка сервера.</param>
		/// <param name="connectionParams">Параметры подключения к потоку мультимедиа устройства.</param>
		public SDKTcpMediaConnection(IPEndPoint remoteEndPoint, SDKMediaConnectionParams connectionParams)
			: base(remoteEndPoint, SOCK_TYPE.SOCK_DATA, connectionParams)
		{
		}


		/// <summary>
		/// Получает переиспользуемый экземпляр <see cref="SDKTcpMediaConnection"/> с указанными параметрами.
		/// </summary>
		/// <param name="remoteEndPoint">Конечная точка сервера.</param>
		/// <param name="connectionParams">Параметры подключения к потоку мультимедиа устройства.</param>
		/// <returns>Переиспользуемый экземпляр <see cref="SDKTcpMediaConnection"/> с указанными параметрами.</returns>
		public static SDKTcpMediaConnection GetShared(IPEndPoint remoteEndPoint, SDKMediaConnectionParams connectionParams)
		{
			if (remoteEndPoint == null)
				throw new ArgumentNullException(nameof(remoteEndPoint));
			if (connectionParams == null)
				throw new ArgumentNullException(nameof(connectionParams));

			return (SDKTcpMediaConnection)GetShared(
				$"{typeof(SDKTcpMediaConnection).Name}, {connectionParams}, {remoteEndPoint}",
				() => new SDKTcpMediaConnection(remoteEndPoint, connectionParams));
		}
	}
}
