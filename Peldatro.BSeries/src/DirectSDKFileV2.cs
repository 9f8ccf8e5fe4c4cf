/*
 * Downloads one recorded file over a fresh SDK connection that is created, run and torn down
 * within a single call. The open command is not sent directly. A handler on the connection's
 * combined status/data event enqueues it once the connection reports Running, then passes each
 * replay data packet to the caller's delegate and adds its length to a running total. An
 * end-of-replay packet completes the task with that total. A device error code, a connection
 * error, or a connection that completes first fails it instead. A lock object guards the
 * completion source, send flag, run ID and counter shared by the handler and the awaiting method.
 */
using Peldatro.Net;
using Peldatro.Net.DeviceRequests;
using log4net;
using System;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using VideoSource;
using Definitions = Peldatro.BSeries.SDK.Definitions;
using Peldatro.BSeries.SDK.HelpersAndExtensions;

namespace Peldatro.BSeries
{
	/// <summary>
	/// Второй вариант (псевдо)прямого и полного подключения к устройству по SDK-протоколу для управления файлом устройства.
	/// </summary>
	/// <remarks>
	/// Операция выполнения команд запрашивается устройством по подключению, а не по команде запроса пользователя API.
	/// </remarks>
	public static class DirectSDKFileV2
	{
		/// <summary>
		/// Делегат обработчика данных потока данных по SDK-протоколу.
		/// </summary>
		/// <param name="data">Данные, полученные с устройства.</param>
		public delegate void DataHandler(byte[] data);
		/// <summary>
		/// Асинхронно считать данные файла.
		/// </summary>
		/// <param name="conString">Объект подключения к устройству.</param>
		/// <param name="fileInfo">Экстраполяция имени файла в информационную запись.</param>
		/// <param name="dataHandler">Обработчик потока данных с устройства.</param>
		/// <param name="totalTimeout">Предельное время, в течение которого должна быть выполнена даже успешная попытка загрузки файла.</param>
		/// <param name="ct">Токен отмены операции.</param>
		/// <returns>Количество загруженных байт.</returns>
		/// <exception cref="RequestNetworkErrorException"/>
		public static async Task<int> DownloadFileAsync(ConString conString, Definitions.FILE_INFO_EX fileInfo, DataHandler dataHandler, TimeSpan? totalTimeout = null, CancellationToken ct = default(CancellationToken))
		{
			/* ========== */
			if (conString == null)
			{
				throw new ArgumentNullException(nameof(conString));
			}
			if (fileInfo == null)
			{
				throw new ArgumentNullException(nameof(fileInfo));
			}
			if (dataHandler == null)
			{
				throw new ArgumentNullException(nameof(dataHandler));
			}
			if (totalTimeout == null)
			{
				// A null limit becomes TimeSpan.MaxValue before it is passed to CompleteOnCancel.
				totalTimeout = TimeSpan.MaxValue;
			}
			if (log.IsDebugEnabled)
			{
				log.DebugFormat("[{0}\\{1}] {2}() ==>> {3}", conString, fileInfo.GetFileName(), nameof(DownloadFileAsync), fileInfo);
			}
			/* ========== */
			object lockObject = new object();
			// These locals are captured by the handler, which reads and writes them under
			// lockObject.
			bool isCommandSent = false;
			TaskCompletionSource<int> requestCompleted = null;
			int runConnectionID = 0;
			int fileSize = 0;
			EventHandler<RequestEventArgs> requestHandler = null;
			/* ---------- */
			byte[] requestData = new Definitions.INNER_OPEN_FILE_INFO_EX
			{
				nOpenChannel = fileInfo.nOpenChannel,
				nSubChannel = fileInfo.nSubChannel,
				nPlayMode = 1,
				nPlaySpeed = 0,
				nRecType = fileInfo.nRecType.HasFlag(Definitions.HIDISK_RECTYPE_EX.HIDISK_RECTYPE_PHOTO) ? 1 : 0,
				tmStart = fileInfo.tmStart,
				tmEnd = fileInfo.tmEnd
			}.StructureToByteArray();
			// The payload above fixes play mode and speed, and sets the record type to 1 only when
			// the photo flag is present, else 0.
			SDKPacket requestCommand = new SDKPacket(new Definitions.COMM_HEAD(Definitions.HHNET_CMD_TYPE.HHNET_FILE_OPEN_NEW, 0, 1, 0, (uint)requestData.Length), requestData);
			SDKDeviceConnectionParams connectionParams = new SDKDeviceConnectionParams(conString.login, conString.password, null, false);
			var connection = new SDKFileConnection(new IPEndPoint(IPAddress.Parse(conString.ip), (int)conString.port), connectionParams);
			try
			{
				// Subscribing and starting inside the lock means an event raised on another thread
				// during Run waits on the same lock, so runConnectionID is assigned before the
				// handler enqueues with it.
				lock (lockObject)
				{
					requestCompleted = new TaskCompletionSource<int>();
					requestHandler = (sender, e) =>
					{
						if (e is InnerRequestStatusChangedEventArgs)
						{
							var ea = (InnerRequestStatusChangedEventArgs)e;
							if (ea.Status.In(InnerRequestStatus.Running, InnerRequestStatus.Completed))
							{
								lock (lockObject)
								{
									// A null or finished completion source means the call has
									// ended or already has its outcome, so late events are
									// ignored.
									if ((requestCompleted == null) || requestCompleted.Task.IsCompleted)
									{
										return;
									}
									if (ea.Status != InnerRequestStatus.Completed)
									{
										// A Running notification that arrives before the outcome
										// enqueues the open command; if it cannot be enqueued, the
										// download fails at once.
										isCommandSent = connection.EnqueueOutgoingPacket(runConnectionID, requestCommand);
										if (!isCommandSent)
										{
											requestCompleted.SetException(new SDKPacketSendException(requestCommand.Header.nCommand.ToString()));
										}
									}
									else if (ea.CompletionStatus == RequestCompletionStatus.Error)
									{
										requestCompleted.SetException(ea.Error);
									}
									else
									{
										// A connection that completes without error before the
										// replay end packet yields EndOfStreamException.
										requestCompleted.SetException(new System.IO.EndOfStreamException());
									}
								}
							}
						}
						else
						{
							var ed = (DataReceivedEventArgs)e;
							if (ed.Data is SDKPacket)
							{
								var sdkPacket = (SDKPacket)ed.Data;
								lock (lockObject)
								{
									if ((requestCompleted == null) || requestCompleted.Task.IsCompleted)
									{
										return;
									}
									// Packets that arrive before the open command was enqueued are
									// dropped.
									if (!isCommandSent)
									{
										return;
									}
									if (sdkPacket.Header.nCommand == Definitions.HHNET_CMD_TYPE.HHNET_NETREPLAY_END)
									{
										// The end packet completes the task with the bytes counted
										// so far: data packets of 8192 and 4000 bytes give 12192.
										requestCompleted.SetResult(fileSize);
									}
									else
									{
										if (sdkPacket.Header.nErrorCode != 0)
										{
											requestCompleted.SetException(new SDKResponseCodeException(conString.ip, (int)conString.port, sdkPacket.Header.nErrorCode));
										}
										else if (sdkPacket.Header.nCommand == Definitions.HHNET_CMD_TYPE.HHNET_NETREPLAY_DATA)
										{
											// The delegate runs inside the lock, so its calls are
											// serialized in arrival order and a slow delegate
											// holds up the handling of later events.
											dataHandler(sdkPacket.Data);
											fileSize += sdkPacket.Data.Length;
										}
									}
								}
							}
						}
					};
					connection.InnerRequestStatusChangedOrDataReceived += requestHandler;
					runConnectionID = connection.Run();
				}
				// When the await returns and cancellation was requested, 0 is returned instead of
				// the byte count.
				await requestCompleted.Task.CompleteOnCancel(ct, totalTimeout.Value).ConfigureAwait(false);
				if (ct.IsCancellationRequested)
				{
					return 0;
				}
				if (log.IsDebugEnabled)
				{
					log.DebugFormat("[{0}\\{1}] {2}() <<== {3} byte(s)", conString, fileInfo.GetFileName(), nameof(DownloadFileAsync), fileSize);
				}
				return fileSize;
			}
			catch (Exception ex)
			{
				// Authentication errors pass through unchanged; any other failure is wrapped with
				// the connection and file name.
				if (!(ex is RequestAuthErrorException))
				{
					ex = new RequestNetworkErrorException($"{connection}.{nameof(DownloadFileAsync)}(\"{fileInfo.GetFileName()}\")", ex);
				}
				throw ex;
			}
			finally
			{
				lock (lockObject)
				{
					// Clearing the completion source under the lock makes any event still in
					// flight return early; the run is then cancelled and the handler detached.
					requestCompleted = null;
					connection.Cancel(runConnectionID);
					connection.InnerRequestStatusChangedOrDataReceived -= requestHandler;
				}
			}
		}
		/// <summary>
		/// Логгер класса.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
