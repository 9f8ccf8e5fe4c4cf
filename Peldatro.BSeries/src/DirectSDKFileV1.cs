/*
 * Keeps one SDK connection to a device open for the lifetime of the object and drives a single
 * remote file through it with blocking request/response commands. The constructor starts the
 * connection and keeps the run ID that Dispose later passes to Cancel. It then opens the file at
 * once, so an instance that exists already has its file open. Each file command sends one packet,
 * waits synchronously on the async request using the file's socket timeout, checks the error code
 * of the last reply header and then the payload length before decoding. Other exceptions are
 * wrapped into SDKFunctionCallException, and a static helper turns a recording's path into a
 * DateTime.
 */
using Peldatro.Net;
using Peldatro.Net.DeviceRequests;
using log4net;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using VideoSource;
using Definitions = Peldatro.BSeries.SDK.Definitions;
using Peldatro.BSeries.SDK.HelpersAndExtensions;

namespace Peldatro.BSeries
{
	/// <summary>
	/// Прямое и полное подключение к устройству по SDK-протоколу для управления файлом устройства.
	/// </summary>
	public class DirectSDKFileV1 : CheckDisposable
	{
		/// <summary>
		/// Абстрактное подключение.
		/// </summary>
		private SDKFileConnection connection;
		/// <summary>
		/// ID подключения/попытки подключения.
		/// </summary>
		private int runConnectionID;
		/// <summary>
		/// Аргументы подключения.
		/// </summary>
		public ConString ConString { get; private set; }
		/// <summary>
		/// Информация о физическом файле.
		/// </summary>
		public Definitions.HHOPEN_FILE_INFO FileInfo { get; private set; }
		/// <summary>
		/// Конструктор объекта, который предпринимает попытку установить подключение к файлу.
		/// </summary>
		/// <param name="conString">Аргументы подключения.</param>
		/// <param name="fileInfo">Информация о физическом файле.</param>
		public DirectSDKFileV1(ConString conString, Definitions.HHOPEN_FILE_INFO fileInfo)
		{
			// Both arguments are checked before anything is created, so a null here throws with no
			// connection to clean up.
			ConString = conString ?? throw new ArgumentNullException(nameof(conString));
			FileInfo = fileInfo ?? throw new ArgumentNullException(nameof(fileInfo));
			/* ========== */
			try
			{
				// Only login and password come from the connection string; the other two
				// connection parameters are fixed.
				SDKDeviceConnectionParams connectionParams = new SDKDeviceConnectionParams(conString.login, conString.password, null, false);
				// IPAddress.Parse throws on a host name or a malformed address, and the port field
				// is cast to int.
				connection = new SDKFileConnection(new IPEndPoint(IPAddress.Parse(conString.ip), (int)conString.port), connectionParams);
				// The returned ID identifies this run of the connection and is the handle Dispose
				// uses to stop it.
				runConnectionID = connection.Run();
				/* ---------- */
				Open();
			}
			catch
			{
				// If connecting or opening fails, the started connection is cancelled before the
				// exception propagates, because the caller never receives the instance to dispose
				// it.
				Dispose();
				throw;
			}
		}
		/// <summary>
		/// Открытие файла.
		/// </summary>
		public void Open()
		{
			if (log.IsDebugEnabled)
			{
				// The ==>> and <<== markers pair the request line with the reply line of the same
				// call in the log.
				log.DebugFormat("{0} {1}() ==>> {2}", GetLogPrefix(), MethodBase.GetCurrentMethod().Name, FileInfo);
			}
			/* ========== */
			try
			{
				// The file description is serialized as the payload and its length is written into
				// the header, the same pattern Seek and Read use.
				byte[] requestData = FileInfo.StructureToByteArray();
				SDKPacket requestCommand = new SDKPacket(new Definitions.COMM_HEAD(Definitions.HHNET_CMD_TYPE.HHNET_FILE_OPEN, 0, 0, 0, (uint)requestData.Length), requestData);
				// Blocks the calling thread until the reply sequence arrives or the file's socket
				// timeout, in milliseconds, runs out.
				SDKPacketSequence responseSequence = SDKDeviceRequest.SendCommandAsync(connection, requestCommand, new SDKDeviceRequestParams(false, false, null, null, false, false, true, 0, TimeSpan.FromMilliseconds(FileInfo.dwSocketTimeOut))).GetAwaiter().GetResult();
				/* ---------- */
				HHERR_CODE nErrorCode = responseSequence.LastHeader.nErrorCode;
				// The device status is taken from the last header of the reply sequence; anything
				// but HHERR_NOERROR is reported with the code's name.
				if (nErrorCode != HHERR_CODE.HHERR_NOERROR)
				{
					throw new SDKFunctionCallException($"{GetCurrentMethodName()}({FileInfo})", ConString.ip, nErrorCode.ToString());
				}
				// The open reply payload must be exactly 20 bytes before it is mapped onto the
				// response structure; any other length is treated as a failed open.
				if (responseSequence.DataLength != 20)
				{
					throw new SDKFunctionCallException($"{GetCurrentMethodName()}({FileInfo})", ConString.ip, "DataLength != 20");
				}
				/* ---------- */
				var response = responseSequence.GetCombinedData().ByteArrayToStructure<Definitions.HHOPEN_FILE_RESPONSE>();
				// FileInfo is updated in place from the reply, so later log lines and error
				// messages show the values the device returned.
				FileInfo.UpdateFromDeviceResponse(response);
			}
			catch (Exception ex)
			{
				// SDKFunctionCallException passes through unchanged; any other exception, such as
				// a parse or network error, is wrapped with an empty description and kept as the
				// inner exception, so callers catch one type.
				if (!(ex is SDKFunctionCallException))
				{
					ex = new SDKFunctionCallException($"{GetCurrentMethodName()}({FileInfo})", ConString.ip, "", ex);
				}
				throw ex;
			}
			if (log.IsDebugEnabled)
			{
				log.DebugFormat("{0} {1}() <<== {2}", GetLogPrefix(), MethodBase.GetCurrentMethod().Name, FileInfo);
			}
		}
		/// <summary>
		/// Закрытие файла.
		/// </summary>
		public void Close()
		{
			if (log.IsDebugEnabled)
			{
				log.DebugFormat("{0} {1}()", GetLogPrefix(), MethodBase.GetCurrentMethod().Name);
			}
			/* ========== */
			try
			{
				// Close carries no payload, so the header's length is 0 and the data is null.
				SDKPacket requestCommand = new SDKPacket(new Definitions.COMM_HEAD(Definitions.HHNET_CMD_TYPE.HHNET_FILE_CLOSE, 0, 0, 0, 0), null);
				// Only the error code of the reply is checked; any payload it carries is ignored.
				HHERR_CODE nErrorCode = SDKDeviceRequest.SendCommandAsync(connection, requestCommand, new SDKDeviceRequestParams(false, false, null, null, false, false, true, 0, TimeSpan.FromMilliseconds(FileInfo.dwSocketTimeOut))).GetAwaiter().GetResult().LastHeader.nErrorCode;
				/* ---------- */
				if (nErrorCode != HHERR_CODE.HHERR_NOERROR)
				{
					throw new SDKFunctionCallException($"{GetCurrentMethodName()}({FileInfo})", ConString.ip, nErrorCode.ToString());
				}
			}
			catch (Exception ex)
			{
				if (!(ex is SDKFunctionCallException))
				{
					ex = new SDKFunctionCallException($"{GetCurrentMethodName()}({FileInfo})", ConString.ip, "", ex);
				}
				throw ex;
			}
		}
		/// <summary>
		/// Передвижение внутреннего указателя файла на произвольный адрес.
		/// </summary>
		/// <param name="offset">Смещение в байтах реально существующего файла.</param>
		/// <param name="origin">Начиная с какого места происходит перемещение.</param>
		/// <exception cref="SDKFunctionCallException"/>
		public void Seek(int offset, SeekOrigin origin = SeekOrigin.Begin)
		{
			if (log.IsDebugEnabled)
			{
				log.DebugFormat("{0} {1}({2}={3}, {4}={5})", GetLogPrefix(), MethodBase.GetCurrentMethod().Name, nameof(offset), offset, nameof(origin), origin);
			}
			/* ========== */
			try
			{
				// The offset and origin are serialized into the seek structure with no range check
				// on this side.
				byte[] requestData = new Definitions.FILE_SEEK(offset, origin).StructureToByteArray();
				SDKPacket requestCommand = new SDKPacket(new Definitions.COMM_HEAD(Definitions.HHNET_CMD_TYPE.HHNET_FILE_SEEK, 0, 0, 0, (uint)requestData.Length), requestData);
				HHERR_CODE nErrorCode = SDKDeviceRequest.SendCommandAsync(connection, requestCommand, new SDKDeviceRequestParams(false, false, null, null, false, false, true, 0, TimeSpan.FromMilliseconds(FileInfo.dwSocketTimeOut))).GetAwaiter().GetResult().LastHeader.nErrorCode;
				/* ---------- */
				if (nErrorCode != HHERR_CODE.HHERR_NOERROR)
				{
					throw new SDKFunctionCallException($"{GetCurrentMethodName()}({nameof(offset)}={offset}, {nameof(origin)}={origin}, {FileInfo})", ConString.ip, nErrorCode.ToString());
				}
			}
			catch (Exception ex)
			{
				if (!(ex is SDKFunctionCallException))
				{
					ex = new SDKFunctionCallException($"{GetCurrentMethodName()}({nameof(offset)}={offset}, {nameof(origin)}={origin}, {FileInfo})", ConString.ip, "", ex);
				}
				throw ex;
			}
		}
		/// <summary>
		/// Позиция внутреннего указателя.
		/// </summary>
		public int Tell()
		{
			if (log.IsDebugEnabled)
			{
				log.DebugFormat("{0} {1}()", GetLogPrefix(), MethodBase.GetCurrentMethod().Name);
			}
			/* ========== */
			try
			{
				SDKPacket requestCommand = new SDKPacket(new Definitions.COMM_HEAD(Definitions.HHNET_CMD_TYPE.HHNET_FILE_TELL, 0, 0, 0, 0), null);
				SDKPacketSequence responseSequence = SDKDeviceRequest.SendCommandAsync(connection, requestCommand, new SDKDeviceRequestParams(false, false, null, null, false, false, true, 0, TimeSpan.FromMilliseconds(FileInfo.dwSocketTimeOut))).GetAwaiter().GetResult();
				/* ---------- */
				HHERR_CODE nErrorCode = responseSequence.LastHeader.nErrorCode;
				if (nErrorCode != HHERR_CODE.HHERR_NOERROR)
				{
					throw new SDKFunctionCallException($"{GetCurrentMethodName()}({FileInfo})", ConString.ip, nErrorCode.ToString());
				}
				// The position arrives as a 4-byte payload read with BitConverter, so the
				// machine's byte order applies; any other length is rejected.
				if (responseSequence.DataLength != 4)
				{
					throw new SDKFunctionCallException($"{GetCurrentMethodName()}({FileInfo})", ConString.ip, "DataLength != 4");
				}
				/* ---------- */
				int currentOffset = BitConverter.ToInt32(responseSequence.GetCombinedData(), 0);
				if (log.IsDebugEnabled)
				{
					log.DebugFormat("{0} {1}() <<== {2}={3}/{4}", GetLogPrefix(), MethodBase.GetCurrentMethod().Name, "offset", currentOffset, FileInfo.dwFileSize);
				}
				return currentOffset;
			}
			catch (Exception ex)
			{
				if (!(ex is SDKFunctionCallException))
				{
					ex = new SDKFunctionCallException($"{GetCurrentMethodName()}({FileInfo})", ConString.ip, "", ex);
				}
				throw ex;
			}
		}
		/// <summary>
		/// Проверка достижения конца файла.
		/// </summary>
		public bool Eof()
		{
			if (log.IsDebugEnabled)
			{
				log.DebugFormat("{0} {1}()", GetLogPrefix(), MethodBase.GetCurrentMethod().Name);
			}
			/* ========== */
			try
			{
				SDKPacket requestCommand = new SDKPacket(new Definitions.COMM_HEAD(Definitions.HHNET_CMD_TYPE.HHNET_FILE_EOF, 0, 0, 0, 0), null);
				SDKPacketSequence responseSequence = SDKDeviceRequest.SendCommandAsync(connection, requestCommand, new SDKDeviceRequestParams(false, false, null, null, false, false, true, 0, TimeSpan.FromMilliseconds(FileInfo.dwSocketTimeOut))).GetAwaiter().GetResult();
				/* ---------- */
				HHERR_CODE nErrorCode = responseSequence.LastHeader.nErrorCode;
				if (nErrorCode != HHERR_CODE.HHERR_NOERROR)
				{
					throw new SDKFunctionCallException($"{GetCurrentMethodName()}({FileInfo})", ConString.ip, nErrorCode.ToString());
				}
				if (responseSequence.DataLength != 4)
				{
					throw new SDKFunctionCallException($"{GetCurrentMethodName()}({FileInfo})", ConString.ip, "DataLength != 4");
				}
				/* ---------- */
				int eofStatus = BitConverter.ToInt32(responseSequence.GetCombinedData(), 0);
				// Any nonzero status counts as end of file: 1 gives true, 0 gives false.
				bool isEofReached = eofStatus != 0;
				if (log.IsDebugEnabled)
				{
					log.DebugFormat("{0} {1}() <<== {2} ({3})", GetLogPrefix(), MethodBase.GetCurrentMethod().Name, isEofReached, eofStatus);
				}
				return isEofReached;
			}
			catch (Exception ex)
			{
				if (!(ex is SDKFunctionCallException))
				{
					ex = new SDKFunctionCallException($"{GetCurrentMethodName()}({FileInfo})", ConString.ip, "", ex);
				}
				throw ex;
			}
		}
		/// <summary>
		/// Считывание файла в объем не более 1259520 байт.
		/// </summary>
		/// <param name="size">Размер.</param>
		/// <param name="count">Количество.</param>
		/// <returns>Массив байт, считанных с устройства.</returns>
		/// <exception cref="SDKFunctionCallException"/>
		/// <exception cref="ArgumentOutOfRangeExceptionWithRange"/>
		public byte[] Read(uint size, uint count)
		{
			if (log.IsDebugEnabled)
			{
				log.DebugFormat("{0} {1}({2}={3}, {4}={5})", GetLogPrefix(), MethodBase.GetCurrentMethod().Name, nameof(size), size, nameof(count), count);
			}
			// The product of size and count is limited to 1259520 bytes: size 1024 with count 1000
			// gives 1024000 and passes, while count 1300 gives 1331200 and throws. This check sits
			// outside the try, so the range exception reaches the caller unwrapped.
			if (size * count > 1259520)
			{
				throw new ArgumentOutOfRangeExceptionWithRange($"{nameof(size)} * {nameof(count)}", size * count, 0, 1259520);
			}
			try
			{
				// FILE_READ takes count first and size second, the reverse order of this method's
				// parameters.
				byte[] requestData = new Definitions.FILE_READ(count, size).StructureToByteArray();
				SDKPacket requestCommand = new SDKPacket(new Definitions.COMM_HEAD(Definitions.HHNET_CMD_TYPE.HHNET_FILE_READ, 0, 0, 0, (uint)requestData.Length), requestData);
				SDKPacketSequence responseSequence = SDKDeviceRequest.SendCommandAsync(connection, requestCommand, new SDKDeviceRequestParams(false, false, null, null, false, false, true, 0, TimeSpan.FromMilliseconds(FileInfo.dwSocketTimeOut))).GetAwaiter().GetResult();
				/* ---------- */
				HHERR_CODE nErrorCode = responseSequence.LastHeader.nErrorCode;
				if (nErrorCode != HHERR_CODE.HHERR_NOERROR)
				{
					throw new SDKFunctionCallException($"{GetCurrentMethodName()}({nameof(size)}={size}, {nameof(count)}={count}, {FileInfo})", ConString.ip, nErrorCode.ToString());
				}
				// The reply payload is returned as is, with no length check, so it can hold fewer
				// bytes than size times count.
				byte[] fileBytes = responseSequence.GetCombinedData();
				if (log.IsDebugEnabled)
				{
					log.DebugFormat("{0} {1}({2}={3}, {4}={5}) <<== {6} byte(s)", GetLogPrefix(), MethodBase.GetCurrentMethod().Name, nameof(size), size, nameof(count), count, fileBytes.Length);
				}
				return fileBytes;
			}
			catch (Exception ex)
			{
				if (!(ex is SDKFunctionCallException))
				{
					ex = new SDKFunctionCallException($"{GetCurrentMethodName()}({nameof(size)}={size}, {nameof(count)}={count}, {FileInfo})", ConString.ip, "", ex);
				}
				throw ex;
			}
		}
		/// <summary>
		/// Считывание фрейма локального файла.
		/// </summary>
		/// <param name="remainedBytes">Количество оставшихся байт в файле после чтения.</param>
		/// <param name="firstFrame">Флаг принудительного считывания первого фрейма.</param>
		/// <returns>Массив байт, считанных с устройства.</returns>
		/// <exception cref="SDKFunctionCallException"/>
		public byte[] ReadFrame(out int remainedBytes, bool firstFrame = false)
		{
			if (log.IsDebugEnabled)
			{
				log.DebugFormat("{0} {1}({2}={3})", GetLogPrefix(), MethodBase.GetCurrentMethod().Name, nameof(firstFrame), firstFrame);
			}
			// Assigned before the try so the out parameter has a value on every path; it stays 0
			// when the request throws.
			remainedBytes = 0;
			try
			{
				// firstFrame selects between the first-frame and next-frame commands, so a caller
				// starts with true and then steps forward with false.
				SDKPacket requestCommand = new SDKPacket(new Definitions.COMM_HEAD(firstFrame ? Definitions.HHNET_CMD_TYPE.HHNET_READ_FIRST_FRAME : Definitions.HHNET_CMD_TYPE.HHNET_READ_NEXT_FRAME, 0, 0, 0, 0), null);
				SDKPacketSequence responseSequence = SDKDeviceRequest.SendCommandAsync(connection, requestCommand, new SDKDeviceRequestParams(false, false, null, null, false, false, true, 0, TimeSpan.FromMilliseconds(FileInfo.dwSocketTimeOut))).GetAwaiter().GetResult();
				/* ---------- */
				HHERR_CODE nErrorCode = responseSequence.LastHeader.nErrorCode;
				if (nErrorCode != HHERR_CODE.HHERR_NOERROR)
				{
					throw new SDKFunctionCallException($"{GetCurrentMethodName()}({nameof(firstFrame)}={firstFrame}, {FileInfo})", ConString.ip, nErrorCode.ToString());
				}
				// The payload must carry at least the 4-byte remaining count; a payload of exactly
				// 4 bytes gives an empty frame.
				if (responseSequence.DataLength < 4)
				{
					throw new SDKFunctionCallException($"{GetCurrentMethodName()}({nameof(firstFrame)}={firstFrame}, {FileInfo})", ConString.ip, "DataLength < 4");
				}
				/* ---------- */
				byte[] frameDataWithRemainedBytes = responseSequence.GetCombinedData();
				// A 1004-byte payload yields remainedBytes from its first 4 bytes and a 1000-byte
				// frame from the rest.
				remainedBytes = BitConverter.ToInt32(frameDataWithRemainedBytes, 0);
				byte[] frameData = frameDataWithRemainedBytes.Skip(4).ToArray();
				if (log.IsDebugEnabled)
				{
					log.DebugFormat("{0} {1}({2}={3}) <<== {4} byte(s), {5} byte(s) remained", GetLogPrefix(), MethodBase.GetCurrentMethod().Name, nameof(firstFrame), firstFrame, frameData.Length, remainedBytes);
				}
				return frameData;
			}
			catch (Exception ex)
			{
				if (!(ex is SDKFunctionCallException))
				{
					ex = new SDKFunctionCallException($"{GetCurrentMethodName()}({nameof(firstFrame)}={firstFrame}, {FileInfo})", ConString.ip, "", ex);
				}
				throw ex;
			}
		}
		/// <summary>
		/// Извлечение даты/времени из пути стандартного имени файла записи устройства.
		/// </summary>
		/// <param name="filePath">Путь к файлу, из которого нужно извлечь дату/время.</param>
		/// <returns>Результат извлечения.</returns>
		/// <exception cref="FileTimeParsingException"/>
		public static DateTime ExtractDateTimeFromFilePath(string filePath)
		{
			try
			{
				string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filePath);
				// The first 8 characters of the file name are the time in HH_mm_ss form; a shorter
				// name makes Substring throw, and that exception is wrapped below.
				var fileDateTime = DateTime.ParseExact(fileNameWithoutExtension.Substring(0, 8), "HH_mm_ss", Thread.CurrentThread.CurrentCulture);
				// Characters after the time are read as hundredths of a second: the name
				// 08_15_3025 gives 08:15:30 plus 25 × 10 = 250 ms.
				if (fileNameWithoutExtension.Length > 8)
				{
					fileDateTime = fileDateTime.AddMilliseconds(Convert.ToDouble(fileNameWithoutExtension.Substring(8)) * 10.0);
				}
				// The date is searched in the whole path, not only the file name, as a yyyy-MM-dd
				// group with a non-digit on each side; the first match is used.
				Match dateMatch = dateRegex.Match(filePath);
				if (!dateMatch.Success)
				{
					throw new FileTimeParsingException(filePath);
				}
				// DateTime.Parse gives the captured date at midnight, and the hour, minute, second
				// and millisecond from the file name are added to it.
				DateTime pathDate = DateTime.Parse(dateMatch.Groups[1].Value);
				return pathDate.AddHours(fileDateTime.Hour).AddMinutes(fileDateTime.Minute).AddSeconds(fileDateTime.Second).AddMilliseconds(fileDateTime.Millisecond);
			}
			catch (Exception ex)
			{
				// Any failure other than FileTimeParsingException, such as a bad time or date
				// format, is wrapped with the path so callers catch one type.
				if (!(ex is FileTimeParsingException))
				{
					ex = new FileTimeParsingException(filePath, ex);
				}
				throw ex;
			}
		}
		/// <summary>
		/// Получить префикс для лога.
		/// </summary>
		/// <returns>Префикс для лога.</returns>
		private string GetLogPrefix()
		{
			return $"[{ConString}\\{FileInfo.hhFile.szFileName}]";
		}
		/// <summary>
		/// Получить имя метода, из которого вызывается данный метод.
		/// </summary>
		/// <param name="callerName">Имя вызывающего метода.</param>
		/// <returns>Имя метода.</returns>
		private string GetCurrentMethodName([CallerMemberName] string callerName = "")
		{
			// GetCurrentMethod returns this helper, whose declaring type is this class, and the
			// compiler fills callerName, so a call from Seek yields DirectSDKFileV1.Seek.
			return $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{callerName}";
		}
		/// <summary>
		/// Освобождение занятых ресурсов.
		/// </summary>
		/// <param name="disposing">Флаг, указывающий на вызов метода из интерфейса <see cref="IDisposable"/>. При значении <see langword="true"/> возможен доступ к managed-элементам объекта.</param>
		protected override void Dispose(bool disposing)
		{
			// Only the connection is released: it is cancelled by its run ID and set to null, so a
			// second Dispose does nothing. A connection still null, as when the constructor failed
			// before creating it, is skipped.
			if (disposing)
			{
				if (connection != null)
				{
					connection.Cancel(runConnectionID);
					connection = null;
				}
			}
		}
		/// <summary>
		/// Регулярное выражение для поиска даты в пути к файлу записи.
		/// </summary>
		private static readonly Regex dateRegex = new Regex(@"\D(\d{4}-\d{2}-\d{2})\D", RegexOptions.Compiled);
		/// <summary>
		/// Логгер класса.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
