using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Peldatro.BSeries;
using Peldatro.BSeries.SDK.Definitions;
using log4net;
using VideoSource;
using Peldatro.BSeries.SDK.HelpersAndExtensions;

namespace Peldatro.Net.DeviceRequests
{
	/// <summary>
	/// Представляет средства подключения и отключения к/от SDK устройства просмотра видеопотока. 
	/// </summary>
	public class SDKDeviceConnection : SharedDeviceRequest
	{
		/// <summary>
		/// Период времени, в течение которого сбор данных с сокета должен быть завершён.
		/// </summary>
		protected static readonly TimeSpan ReadTimeout = TimeSpan.FromSeconds(10);

		/// <summary>
		/// Период времени, в течение которого отправка данных в сокет должна быть завершена.
		/// </summary>
		protected static readonly TimeSpan WriteTimeout = TimeSpan.FromSeconds(2);


		/// <summary>
		/// Получает конечную точку сервера.
		/// </summary>
		public IPEndPoint RemoteEndPoint { get; private set; }

		/// <summary>
		/// Получает тип запрашиваемого подключения SDK.
		/// </summary>
		public SOCK_TYPE ConnectionType { get; private set; }

		/// <summary>
		/// Получает или задаёт параметры подключения к устройству.
		/// </summary>
		public new SDKDeviceConnectionParams ConnectionParams
			=> (SDKDeviceConnectionParams)base.RequestParams;

		/// <summary>
		/// Получает данные о логон-сервере.
		/// </summary>
		public SDKPacket LogonServerInfo
			// при активном подключении получаем из его состояния связи
			=> GetConnectionState()?.LogonServerInfo;


		/// <summary>
		/// Осуществляет выполнение операции в синхронном режиме.
		/// </summary>
		/// <param name="requestState">Пользовательское состояние выполнения операции с устройством.</param>
		/// <param name="token">Токен отмены операции.</param>
		/// <returns>
		/// Значение <c>true</c>, если выполнение операции завершено, а значение <c>false</c> - если операция отменена или оборвалась.
		/// </returns>
		protected override bool DoRun(DeviceRequestState requestState, CancellationToken token)
		{
			DoRunAsync(requestState, token).GetAwaiter().GetResult();
			return !token.IsCancellationRequested;
		}

		/// <summary>
		/// Осуществляет выполнение операции в асинхронном режиме.
		/// </summary>
		/// <param name="requestState">Состояние SDK-подключения.</param>
		/// <param name="token">Токен отмены операции.</param>
		private async Task DoRunAsync(DeviceRequestState requestState, CancellationToken token)
		{
			var state = (SDKDeviceConnectionState)requestState;
			var socket = CreateSocket();
			var socketArgs = new SocketAsyncEventArgs();

			using (var cts = CancellationTokenSource.CreateLinkedTokenSource(token))
			{
				try
				{
					var ct = cts.Token;

					// подключаемся
					await ConnectAsync(socket, socketArgs, ct).ConfigureAwait(false);
					if (ct.IsCancellationRequested)
						return;

					// отправляем учётные данные
					state.EncryptCredentials = ConnectionParams.EncryptCredentials;
					await SendAcceptHeadAsync(
							state.RequestID,
							socket,
							socketArgs,
							login: state.EncryptCredentials ? SDKUtils.EncryptString(ConnectionParams.Login) : ConnectionParams.Login,
							password: state.EncryptCredentials ? SDKUtils.EncryptString(ConnectionParams.Password) : ConnectionParams.Password,
							ct)
						.ConfigureAwait(false);
					if (ct.IsCancellationRequested)
						return;

					// получаем подтверждение входа
					SDKPacket logonServerInfoPacket;
					try
					{
						logonServerInfoPacket = await ReceivePacketAsync(state.RequestID, socket, socketArgs, ct).ConfigureAwait(false);
						if (ct.IsCancellationRequested)
							return;
					}
					catch (EndOfStreamException) // SDK-сервер многих устройств Peldatro игнорирует попытки входа вида ENCRYPT_LOGIN.ENCRYPT_PASSWORD и/или рвёт соединение
					{
						throw new RequestAuthErrorException(this);
					}
					// анализируем код ошибки входа
					if (state.EncryptCredentials && logonServerInfoPacket.Header.nErrorCode == HHERR_CODE.HHERR_SDK_ERR_VERIFYNOPASS) // SDK-сервер не принял шифрованные учётные данные
					{
						// отправляем обычные учётные данные
						state.EncryptCredentials = false;
						await SendAcceptHeadAsync(
								state.RequestID,
								socket,
								socketArgs,
								login: ConnectionParams.Login,
								password: ConnectionParams.Password,
								ct)
							.ConfigureAwait(false);
						if (ct.IsCancellationRequested)
							return;

						// опять получаем сообщение о входе
						logonServerInfoPacket = await ReceivePacketAsync(state.RequestID, socket, socketArgs, ct).ConfigureAwait(false);
						if (ct.IsCancellationRequested)
							return;

						if (logonServerInfoPacket.Header.nErrorCode == HHERR_CODE.HHERR_SDK_ERR_VERIFYNOPASS)
							throw new RequestAuthErrorException(this);
					}
					else if (logonServerInfoPacket.Header.nErrorCode == HHERR_CODE.HHERR_SDK_ERR_VERIFYNOPASS) // SDK-сервер не принял обычные учётные данные
						throw new RequestAuthErrorException(this);

					if (logonServerInfoPacket.Header.nErrorCode == HHERR_CODE.HHERR_NOACCESSRIGHTS) // у учётной записи отсутствуют средства просмотра видеопотоков
						throw new RequestAuthErrorException(this);

					if (logonServerInfoPacket.Header.nErrorCode != HHERR_CODE.HHERR_NOERROR) // если SDK-сервер возвращает иные ошибки входа
						throw new SDKResponseCodeException(RemoteEndPoint.Address.ToString(), RemoteEndPoint.Port, logonServerInfoPacket.Header.nErrorCode);


					// логируем данные логон-сервера
					object logonServerInfo = ExtractLogonServerInfo(logonServerInfoPacket);
					if (log.IsDebugEnabled && logonServerInfo != null)
						log.DebugFormat(LogMessages.DReq_ReceivedData, GetLogPrefix(state.RequestID), logonServerInfo);


					state.LogonServerInfo = logonServerInfoPacket;

					// начинаем с чистой очереди отправки
					state.ClearOutgoingPacketQueue();

					// интерфейсная информация о состоянии подключения
					OnInnerRequestRunning(state);

					// обработка полученного сообщения о входе через интерфейсный метод или с помощью событий
					OnDataReceived(state, logonServerInfoPacket);

					// теперь запускаем задачи получения и отправки сообщений
					var runningTasks = new List<Task>();
					try
					{
						// запускаем прослушивание сокета на наличие входящих от просматриваемого устройства данных
						runningTasks.Add(ReadFromSocketAsync(state, socket, ct));

						// запускаем асинхронную задачу перебора очереди отправки очередных сообщений на устройство
						runningTasks.Add(ProcessOutgoingPacketQueueAsync(state, socket, ct));

						var completedTask = await Task.WhenAny(runningTasks).ConfigureAwait(false);
						runningTasks.Remove(completedTask);

						if (!ct.IsCancellationRequested)
							// через ожидание нижеследующего кода приводим вызывающий код в не зависящее от токена состояние
							await completedTask.ConfigureAwait(false);
						else
							return;
					}
					finally
					{
						// кроме прослушивания сокета требуется учесть реальное завершение задачи получения сообщений, что осуществляется через изменение состояния исходного токена
						cts.Cancel();

						// предполагается опрос задачи чтения сообщений и по её завершении можно быть уверенным, что данные о подключении очищены
						await Task.WhenAny(Task.WhenAll(runningTasks)).ConfigureAwait(false);

						// теперь все задачи завершены

						// интерфейсная информация о состоянии подключения
						OnInnerRequestCompleting(state);

						// очищаем очередь отправки
						state.ClearOutgoingPacketQueue();
						state.LogonServerInfo = null;
					}
				}
				finally
				{
					cts.Cancel();
					// пытаемся нормально закрыть сокет после завершения его возможного использования
					socket.ShutdownAndCloseAsync();
				}
			}
		}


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
		protected virtual async Task ReadFromSocketAsync(SDKDeviceConnectionState state, Socket socket, CancellationToken ct)
		{
			var socketArgs = new SocketAsyncEventArgs();
			var nullBuffer = new byte[0];
			while (!ct.IsCancellationRequested)
			{
				socketArgs.SetBuffer(nullBuffer, 0, 0);
				await socket.ReceiveAsync(socketArgs, ct).CompleteOnCancel(ct).ConfigureAwait(false);
				if (ct.IsCancellationRequested)
					return;

				var packet = await ReceivePacketAsync(state.RequestID, socket, socketArgs, ct).ConfigureAwait(false);
				if (ct.IsCancellationRequested)
					return;

				OnDataReceived(state, packet);
			}
		}

		/// <summary>
		/// Перебирает очередь отправки очередных сообщений на устройство.
		/// </summary>
		/// <param name="state">
		/// Состояние SDK-подключения для последующей идентификации данных устройства после их загрузки из сети,
		/// и для взаимодействия с сетью.
		/// </param>
		/// <param name="socket">Сокет, уже установивший соединение с устройством.</param>
		/// <param name="ct">Токен, отменяющий операцию перебора очереди.</param>
		private async Task ProcessOutgoingPacketQueueAsync(SDKDeviceConnectionState state, Socket socket, CancellationToken ct)
		{
			var socketArgs = new SocketAsyncEventArgs();

			while (!ct.IsCancellationRequested)
			{
				// ожидаем появления элементов в очереди отправки
				await state.OutgoingPacketQueue.OutputAvailableAsync(ct).CompleteOnCancel().ConfigureAwait(false);
				if (ct.IsCancellationRequested)
					break;

				var queuedPacket = state.OutgoingPacketQueue.Receive(); // синхронный Receive() можно, т.к. элементы в очереди обработки есть
				if (queuedPacket.CancellationToken.IsCancellationRequested) // также следим за отдельным токеном, созданным вызывающим кодом
				{
					queuedPacket.TaskCompletionSource?.SetCanceled();
					continue;
				}

				try
				{
					await SendPacketAsync(state.RequestID, socket, socketArgs, queuedPacket.Packet, ct)
						.ConfigureAwait(false);
					if (ct.IsCancellationRequested)
						queuedPacket.TaskCompletionSource?.SetCanceled();
					else
						queuedPacket.TaskCompletionSource?.SetResult(true);
				}
				catch (Exception exc)
				{
					queuedPacket.TaskCompletionSource?.SetException(exc);
					throw;
				}
			}
		}

		/// <summary>
		/// Создаёт сокет для соединения с устройством.
		/// </summary>
		/// <returns>Созданный сокет.</returns>
		protected virtual Socket CreateSocket()
			=> new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

		/// <summary>
		/// Устанавливает соединение сокета с конечной точкой устройства.
		/// </summary>
		/// <param name="socket">Сокет, который необходимо соединить с конечной точкой устройства.</param>
		/// <param name="socketArgs">Аргументы для осуществления операции сокета.</param>
		/// <param name="ct">Токен, отменяющий операцию соединения; перехватывать <see cref="OperationCanceledException"/> клиенту не обязательно.</param>
		protected virtual Task ConnectAsync(Socket socket, SocketAsyncEventArgs socketArgs, CancellationToken ct)
		{
			socket.SetKeepAlive(true, 10000, 1000);
			socketArgs.RemoteEndPoint = RemoteEndPoint;

			return socket.ConnectAsync(socketArgs, ct).CompleteOnCancel(ct);
		}

		/// <summary>
		/// Отправляет устройству запрос на установку SDK-подключения.
		/// </summary>
		/// <param name="requestID">Идентификатор операции с устройством, в рамках которой выполняется подключение к нему.</param>
		/// <param name="socket">Сокет, который необходимо соединить с конечной точкой устройства.</param>
		/// <param name="socketArgs">Аргументы для осуществления операции сокета.</param>
		/// <param name="login">Логин для входа.</param>
		/// <param name="password">Пароль для входа.</param>
		/// <param name="ct">
		/// Токен, отменяющий операцию отправки ответа; перехватывать <see cref="OperationCanceledException"/> клиенту не обязательно.
		/// </param>
		protected virtual Task SendAcceptHeadAsync(int requestID, Socket socket, SocketAsyncEventArgs socketArgs, string login, string password, CancellationToken ct)
		{
			var acceptHead = new ACCEPT_HEAD(login, password, "");

			acceptHead.nSockType = ConnectionType;
			acceptHead.nMisc = ConnectionParams.Misc;

			if (log.IsDebugEnabled)
				log.DebugFormat(LogMessages.DReq_SendingData, GetLogPrefix(requestID), acceptHead);

			byte[] acceptHeadArray = acceptHead.StructureToByteArray();
			socketArgs.SetBuffer(acceptHeadArray, 0, acceptHeadArray.Length);
			return socket.SendAsync(socketArgs, ct)
				.CompleteOnCancel(ct, WriteTimeout);
		}

		/// <summary>
		/// Создаёт данные о логон-сервере из SDK-пакета.
		/// </summary>
		/// <param name="packet">SDK-пакет для создания данных о логон-сервере.</param>
		/// <returns>Данные о логон-сервере.</returns>
		protected virtual object ExtractLogonServerInfo(SDKPacket packet)
			=> packet.Data.ByteArrayToStructure<LOGON_SERVER_INFO>();

		/// <summary>
		/// Отправляет устройству SDK-пакет.
		/// </summary>
		/// <param name="requestID">Идентификатор операции с устройством, в рамках которой выполняется подключение к нему.</param>
		/// <param name="socket">Сокет, используемый для соединения с устройством.</param>
		/// <param name="socketArgs">Аргументы для осуществления операции сокета.</param>
		/// <param name="packet">SDK-пакет, подлежащий отправке.</param>
		/// <param name="ct">
		/// Токен, отменяющий операцию отправки; перехватывать <see cref="OperationCanceledException"/> клиенту не обязательно.
		/// </param>
		private Task SendPacketAsync(int requestID, Socket socket, SocketAsyncEventArgs socketArgs, SDKPacket packet, CancellationToken ct)
		{
			if (log.IsDebugEnabled)
				// логируем потенциально отправленные данные
				log.DebugFormat(LogMessages.DReq_SendingData, GetLogPrefix(requestID), packet.Header);

			var buffer = new List<ArraySegment<byte>>();
			buffer.Add(new ArraySegment<byte>(packet.Header.StructureToByteArray()));
			if (packet.Data.Length != 0)
				buffer.Add(new ArraySegment<byte>(packet.Data));
			socketArgs.BufferList = buffer;

			return socket.SendAsync(socketArgs, ct)
				.CompleteOnCancel(ct, WriteTimeout);
		}

		/// <summary>
		/// Принимает SDK-пакет.
		/// </summary>
		/// <param name="requestID">Идентификатор операции с устройством, в рамках которой выполняется подключение к нему.</param>
		/// <param name="socket">Сокет, используемый для соединения с устройством и получения ответа от него.</param>
		/// <param name="socketArgs">Аргументы для осуществления операции сокета.</param>
		/// <param name="ct">
		/// Токен, отменяющий операцию получения SDK-пакета; перехватывать <see cref="OperationCanceledException"/> клиенту не обязательно.
		/// </param>
		/// <returns>Данные SDK-ответа, принятые от устройства.</returns>
		protected virtual async Task<SDKPacket> ReceivePacketAsync(int requestID, Socket socket, SocketAsyncEventArgs socketArgs, CancellationToken ct)
		{
			// принимаем заголовок пакета
			var buffer = new byte[Marshal.SizeOf(typeof(COMM_HEAD))];
			socketArgs.SetBuffer(buffer, 0, buffer.Length);
			await socket.ReceiveFullyAsync(socketArgs, ct).CompleteOnCancel(ct, ReadTimeout).ConfigureAwait(false);
			if (ct.IsCancellationRequested)
				return null;

			var header = buffer.ByteArrayToStructure<COMM_HEAD>();
			if (log.IsDebugEnabled)
				log.DebugFormat(LogMessages.DReq_ReceivedData, GetLogPrefix(requestID), header);

			CheckPacketHeader(header);

			byte[] data = new byte[header.nBufSize];
			if (header.nBufSize > 0)
			{
				try
				{
					socketArgs.SetBuffer(data, 0, data.Length);
					await socket.ReceiveFullyAsync(socketArgs, ct).CompleteOnCancel(ct, ReadTimeout).ConfigureAwait(false);
					if (ct.IsCancellationRequested)
						return null;
				}
				// для SDK-протокола заголовок и данные идут сразу подряд, без наполнителей, т.е. если нам не дали данных, то значит, что-то пошло не так
				catch (EndOfStreamException exc)
				{
					throw new SDKPacketDataTooShortException(header, exc);
				}
			}

			return new SDKPacket(header, data);
		}

		/// <summary>
		/// Проверяет поля заголовка данных, принятых от устройства.
		/// </summary>
		/// <param name="header">Заголовок SDK-пакета.</param>
		/// <exception cref="RequestDataWrongFormatException">Поля заголовка содержат неприемлемые значения.</exception>
		protected virtual void CheckPacketHeader(COMM_HEAD header)
		{
			// нулевой флаг также допускается
			if (header.nFlag != 0x4567 && header.nFlag != 0)
				throw new RequestDataWrongFormatException(this, $"{header} => {nameof(header.nFlag)}");

			if (header.nBufSize > 12270)
				throw new RequestDataWrongFormatException(this, $"{header} => {nameof(header.nBufSize)}");
		}

		/// <summary>
		/// Помещает в очередь отправки указанного подключения устройства данные для их отправки.
		/// </summary>
		/// <param name="requestID">Идентификатор операции, от которой ожидается передача данных устройству.</param>
		/// <param name="packet">Данные для передачи устройству.</param>
		/// <returns>Значение <c>true</c>, если пакет успешно помещён в очередь отправки, а значение <c>false</c> - если
		/// операция уже закрыта.</returns>
		internal bool EnqueueOutgoingPacket(int requestID, SDKPacket packet)
		{
			if (packet == null)
				throw new ArgumentNullException(nameof(packet));

			var state = GetConnectionState();

			// проверяем также идентификатор, т.к. после закрытия конкретного подключения новое может занять его место,
			// тогда потребуется найти «обновлённое подключение»
			if (state == null || state.RequestID != requestID)
				return false;

			return state.EnqueueOutgoingPacket(packet);
		}

		/// <summary>
		/// Помещает в очередь отправки указанного подключения устройства данные для их отправки на устройство и сразу же
		/// отправляет данные на устройство.
		/// </summary>
		/// <param name="requestID">Идентификатор операции, от которой ожидается передача данных устройству.</param>
		/// <param name="packet">Данные для передачи устройству.</param>
		/// <param name="ct">Токен, отменяющий операции.</param>
		/// <returns>Задача, представляющая асинхронную операцию отправки данных устройству.</returns>
		internal Task EnqueueAndSendOutgoingPacketAsync(int requestID, SDKPacket packet, CancellationToken ct = default)
		{
			if (packet == null)
				throw new ArgumentNullException(nameof(packet));

			var state = GetConnectionState();

			// проверяем также идентификатор, т.к. после закрытия конкретного подключения новое может занять его место,
			// тогда потребуется найти «обновлённое подключение»
			if (state == null || state.RequestID != requestID)
				return null;

			return state.EnqueueAndSendOutgoingPacketAsync(packet, ct);
		}


		/// <inheritdoc />
		protected override DeviceRequestState CreateRequestState(int requestID)
			=> new SDKDeviceConnectionState(requestID);

		/// <summary>
		/// Получает состояние осуществления операции.
		/// </summary>
		/// <returns>Состояние осуществления операции SDK или <c>null</c>, если операция не выполняется.</returns>
		protected SDKDeviceConnectionState GetConnectionState()
			=> GetRequestState() as SDKDeviceConnectionState;


		/// <inheritdoc />
		protected override string GetFormattedRequestQuery()
			=> $"SDK://{RemoteEndPoint}/{ConnectionType}";

		/// <inheritdoc />
		public override string GetLogPrefix(int requestID)
		{
			var prefix = base.GetLogPrefix(requestID);
			return prefix.Insert(prefix.LastIndexOf(']'), $"/{RemoteEndPoint}");
		}

		/// <inheritdoc />
		public override string ToString()
			=> $"{GetType().Name}(\"{RemoteEndPoint}\", {ConnectionType})";


		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="SDKDeviceConnection"/>.
		/// </summary>
		/// <param name="remoteEndPoint">Конечная точка сервера.</param>
		/// <param name="connectionType">Тип подключения SDK к устройству.</param>
		/// <param name="connectionParams">Параметры подключения к устройству.</param>
		protected SDKDeviceConnection(IPEndPoint remoteEndPoint, SOCK_TYPE connectionType, SDKDeviceConnectionParams connectionParams)
			: base(connectionParams)
		{
			RemoteEndPoint = remoteEndPoint ?? throw new ArgumentNullException(nameof(remoteEndPoint));
			ConnectionType = connectionType;
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="SDKDeviceConnection"/>.
		/// </summary>
		/// <param name="remoteEndPoint">Конечная точка сервера.</param>
		/// <param name="connectionParams">Параметры подключения к устройству.</param>
		public SDKDeviceConnection(IPEndPoint remoteEndPoint, SDKDeviceConnectionParams connectionParams)
			: this(remoteEndPoint, SOCK_TYPE.SOCK_LOGON, connectionParams)
		{
		}


		/// <summary>
		/// Получает переиспользуемый экземпляр <see cref="SDKDeviceConnection"/> с указанными параметрами.
		/// </summary>
		/// <param name="remoteEndPoint">Конечная точка сервера.</param>
		/// <param name="connectionParams">Параметры подключения к устройству.</param>
		/// <returns>Переиспользуемый экземпляр <see cref="SDKDeviceConnection"/> с указанными параметрами.</returns>
		public static SDKDeviceConnection GetShared(IPEndPoint remoteEndPoint, SDKDeviceConnectionParams connectionParams)
		{
			if (remoteEndPoint == null)
				throw new ArgumentNullException(nameof(remoteEndPoint));
			if (connectionParams == null)
				throw new ArgumentNullException(nameof(connectionParams));

			return (SDKDeviceConnection)GetShared(
				$"{typeof(SDKDeviceConnection).Name}, {connectionParams}, {remoteEndPoint}",
				() => new SDKDeviceConnection(remoteEndPoint, connectionParams));
		}
	}
}
