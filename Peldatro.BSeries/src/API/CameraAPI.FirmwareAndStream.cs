/*
 * Sends HTTP CGI requests for TV system, NTP and PTZ serial settings, uploads firmware and PTZ
 * protocol files, and runs the RTSP video stream with its error recovery. Each CGI getter and
 * setter builds a URL with credentials in the query and treats a non-200 reply or a body
 * containing "Request failed" as failure. On an exception it aborts the request before wrapping
 * the error. Uploads share _uploadPath, _uploadPercent, updateInProgress and a one-shot progress
 * timer. The timer advances a time-based percentage while the file is posted, then the device is
 * disconnected and awaitReconnectEvent is awaited until it returns. The stream methods share
 * videoStreamLockObject, and a stream error starts a background thread that deletes and reopens
 * the source.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using Peldatro.AudioVideoFormats;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.Camera;
using Peldatro.CameraStream;
using Peldatro.WebSourceView;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using Timer = System.Timers.Timer;

namespace Peldatro.BSeries.API
{
	/// <summary>
	/// класс IP - камер с API (серия B85)
	/// </summary>
	public partial class CameraAPI: BSeriesBaseCamera, IAPITransmittedParameters
	{
		/// <summary>
		/// Returns PAL when the reply lacks the videoformat key, when its value does not parse
		/// (parsing ignores case), or when the thread is aborted.
		/// </summary>
		public TVSystem GetTVSystem()
		{
			HttpWebRequest request = null;
			CameraResponse response = null;
			TVSystem videoFormat = TVSystem.PAL;
			try
			{
				string reqString = string.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}", _conString.HttpHost, "videoformat_cgi", "get", _conString.login, _conString.password);
				request = HttpSource.GetWebRequest(reqString, _conString, NetworkTimeouts, true);
				response = new CameraResponse(request);
				if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed")>=0)
					throw new CameraErrorResponseException(_conString, response.BodyLinesStr.Replace('\n', ' '), response.ResponseCode);
				const string responceKey = "videoformat";
				if (response.BodyLines.Contains(responceKey))
				{
					TVSystem formt = TVSystem.PAL;
					Enum.TryParse<TVSystem>(response.BodyLines[responceKey].ToString(), true, out formt);
					videoFormat = formt;
				}
			}
			catch (ThreadAbortException) { }
			catch (Exception ex)
			{
				if (request != null)
					request.Abort(response);
				throw new CameraParamsReceptionException(_conString, "GetTVSystem", ex);
			}
			return videoFormat;
		}
		/// <summary>
		/// Administrator only. The format name is sent upper-cased.
		/// </summary>
		public void SetTVSystem(TVSystem value)
		{
			CheckSecurityLevel((UserSecurityLevelType userLevel) => userLevel == UserSecurityLevelType.Administrator);

			HttpWebRequest request = null;
			CameraResponse response = null;
			try
			{
				string reqString = string.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}", _conString.HttpHost, "videoformat_cgi", "set", _conString.login, _conString.password) + string.Format("&Videoformat={0}", value.ToString().ToUpper());
				request = HttpSource.GetWebRequest(reqString, _conString, NetworkTimeouts, true);
				response = new CameraResponse(request);
				if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
					throw new CameraErrorResponseException(_conString, response.BodyLinesStr.Replace('\n', ' '), response.ResponseCode);
				// A connected camera that answers "Device is rebooting" sets _needReboot. If the
				// flag is set while connected, whether here or earlier, the camera is disconnected
				// and waited for, and the flag is then cleared.
				if (response.ResponseCode == HttpStatusCode.OK && status == ConStatus.Connected &&
					 response.BodyLinesStr.IndexOf("Device is rebooting") >= 0)//Если камера подсоединена, то значит камера сама перезагружается по этой команде
					_needReboot = true;

				if (status == ConStatus.Connected && _needReboot)//если камера ранее была подключена
				{
					DisconnectAndStartWaitingForAvialability(RebootInterval, ConnectInterval);
					_needReboot = false;
				}
			}
			catch (ThreadAbortException) { }
			catch (Exception ex)
			{
				if (request != null)
					request.Abort(response);
				throw new CameraParamsSetException(_conString, "SetTVSystem", ex);
			}
		}

		#region NTP Configuration

		/// <summary>
		/// Returns a default NTPConfig when the reply does not match datetimeTemplate. On a match
		/// NTP is marked enabled, and the zone and server come from the ntp and server groups.
		/// </summary>
		public NTPConfig GetNTPConfig()
		{
			HttpWebRequest request = null;
			CameraResponse response = null;
			NTPConfig result = new NTPConfig();

			try
			{
				string reqString = string.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}", _conString.HttpHost, "date_cgi", "get", _conString.login, _conString.password);
				request = HttpSource.GetWebRequest(reqString, _conString, NetworkTimeouts, true);
				response = new CameraResponse(request);
				if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
					throw new CameraErrorResponseException(_conString, response.BodyLinesStr.Replace('\n', ' '), response.ResponseCode);

				//результат
				Match m = datetimeTemplate.Match(response.BodyLinesStr);
				if (m.Success)
				{
					result.Enabled = true;
					result.TimeZone = Convert.ToInt32(m.Groups["ntp"].Value);
					result.ServerURL = Convert.ToString(m.Groups["server"].Value);
				}
			}
			catch (ThreadAbortException) { }
			catch (Exception ex)
			{
				if (request != null)
					request.Abort(response);
				throw new CameraParamsReceptionException(_conString, "GetNTPConfig", ex);
			}
			return result;
		}

		/// <summary>
		/// Throws on null before the security check. A failed reply or a thread abort gives
		/// HHNET_COM_ERROR instead of an exception, while transport errors still throw
		/// CameraParamsSetException.
		/// </summary>
		public HHERR_CODE SetNTPConfig(NTPConfig value)
		{
			if (value == null) throw new ArgumentNullException("value");
			CheckSecurityLevel((UserSecurityLevelType userLevel) => userLevel == UserSecurityLevelType.Administrator);

			HttpWebRequest request = null;
			CameraResponse response = null;
			HHERR_CODE result = HHERR_CODE.HHERR_NOERROR;
			try
			{
				// The server name is URL-escaped, and null is sent as an empty value.
				string reqString = string.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}", _conString.HttpHost, "date_cgi", "set", _conString.login, _conString.password) + string.Format("&timezone={0}", value.TimeZone)
											  + string.Format("&ntpHost={0}", Uri.EscapeDataString(value.ServerURL ?? string.Empty));
				request = HttpSource.GetWebRequest(reqString, _conString, NetworkTimeouts, true);
				response = new CameraResponse(request);
				if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
					result = HHERR_CODE.HHNET_COM_ERROR;
			}
			catch (ThreadAbortException)
			{
				result = HHERR_CODE.HHNET_COM_ERROR;
			}
			catch (Exception ex)
			{
				if (request != null)
					request.Abort(response);
				throw new CameraParamsSetException(_conString, "SetNTPConfig", ex);
			}
			return result;
		}
		#endregion

		#region UpdateFirmware
		/// <summary>
		/// Validates in this order: non-empty path, administrator level, file exists, model check
		/// (skipped when checkFirmware is false), and no upload already running, shown by a
		/// non-empty _uploadPath. Model B85(54)-x-IP2 without intermediate firmware takes the SDK
		/// path; every other case takes the HTTP upload.
		/// </summary>
		public override void UpdateFirmware(string fullPath, CancellationTokenSource cancelSource = null, bool checkFirmware = true)
		{
			if (string.IsNullOrEmpty(fullPath))
				throw new ArgumentNullException("fullPath");
			CheckSecurityLevel((UserSecurityLevelType userLevel) => userLevel == UserSecurityLevelType.Administrator);
			FileInfo fileInfo = new FileInfo(fullPath);
			if (!fileInfo.Exists)
				throw new FileNotFoundException(string.Format(Messages.MSG_FileNotFound, fullPath));
			if (checkFirmware && this.CheckFirmwareModel(fileInfo.FullName) != CheckFirmwareStates.OK)
				throw new UnknownFirmwareTypeException("*." + fileInfo.Extension);
			if (!string.IsNullOrEmpty(_uploadPath))
				throw new BeingCurrentlyUpgradedException(_conString);
			if (_camModel == "B85(54)-x-IP2" && !this.isIntermediateFirmware)
				UpdateFirmwareForB8554xIP2(fileInfo, cancelSource);
			else
				UpdateFirmware(fileInfo, cancelSource);
		}

		/// <summary>
		/// Cancellation ends the update quietly, and any other error becomes
		/// FirwareUpdateException. The finally block disposes the timer and clears the upload
		/// state. It also signals awaitReconnectEvent if the device did not come back and raises
		/// OnFileUploadFinished with the outcome.
		/// </summary>
		private void UpdateFirmware(FileInfo fileInfo, CancellationTokenSource cancelSource = null)
		{
			var token = cancelSource != null ? cancelSource.Token : CancellationToken.None;
			bool rebootResult = false;
			try
			{
				token.ThrowIfCancellationRequested();
				// While updateInProgress is set, the progress handler holds the percentage at 80.
				updateInProgress = true;

				_uploadPath = fileInfo.FullName;
				_uploadPercent = 0;
				// One-shot one-second timer: each tick adds 1% and the handler restarts the timer,
				// so progress follows elapsed time, not bytes sent. For example, a 100 s upload
				// reaches 80% after 80 s and then waits there.
				fileUploadProgressTimer = new Timer(1000.0) { AutoReset = false };
				fileUploadProgressTimer.Elapsed += fileUploadProgressTimer_Elapsed;
				fileUploadProgressTimer.Start();

				UploadFile(fileInfo, cancelSource);

				// UploadFile swallows cancellation, so the token is checked again here to stop
				// before the reboot wait.
				token.ThrowIfCancellationRequested();
				updateInProgress = false;
				TimeSpan timeout = new TimeSpan(RebootInterval.Ticks * 3);		//отчет как при настройке регистрации - предполагалось таймаутом обновления у веб - приложения - 3 раза RebootInterval
				// Spreads the remaining percent over the timeout. With a 60 s RebootInterval the
				// timeout is 180000 ms, so at 80% each tick is 180000 / 20 = 9000 ms and 100%
				// arrives about when the timeout ends.
				fileUploadProgressTimer.Interval = timeout.TotalMilliseconds / (100 - _uploadPercent);	//отталкиваемся от текущего процента закачки
				// Start is needed because the handler stopped restarting the timer when it held at
				// 80.
				fileUploadProgressTimer.Start();

				//ждем реакции
				DisconnectAndStartWaitingForAvialability(timeout, ConnectInterval);

				TimeSpan rebootTimeout = timeout;
				if (rebootInfo != null)
					rebootTimeout = rebootInfo.TotalInterval + TimeSpan.FromMilliseconds(5000); 
				// When rebootInfo is present, its total interval plus 5 s replaces the timeout.
				// The result is true only if the reconnect event fired in time.
				rebootResult = awaitReconnectEvent.Wait(rebootTimeout, token);
			}
			catch (ThreadAbortException) { }
			catch (OperationCanceledException) { }
			catch (Exception ex)
			{
				throw new FirwareUpdateException(_conString, ex);
			}
			finally
			{
				if (fileUploadProgressTimer != null)
				{
					fileUploadProgressTimer.Stop();
					fileUploadProgressTimer.Elapsed -= fileUploadProgressTimer_Elapsed;
					fileUploadProgressTimer.Dispose();
					fileUploadProgressTimer = null;
				}
				updateInProgress = false;
				_uploadPath = string.Empty;
				_uploadPercent = 0;
				// Signalled when the device did not return, so other waiters on the event are
				// released.
				if (!rebootResult)
					awaitReconnectEvent.Set();
				OnFileUploadFinished(this, fileInfo.FullName, rebootResult);
			}
		}

		/// <summary>
		/// Follows the HTTP path's flow but sends the file through the SDK. The update type comes
		/// from the extension, compared case-insensitively, and an unknown extension throws.
		/// </summary>
		private void UpdateFirmwareForB8554xIP2(FileInfo fileInfo, CancellationTokenSource cancelSource = null)
		{
			var token = cancelSource != null ? cancelSource.Token : CancellationToken.None;
			bool rebootResult = false;
			try
			{
				token.ThrowIfCancellationRequested();
				UPDATE_TYPE type;
				switch (fileInfo.Extension.ToLower())
				{
					case ".uke":
						type = UPDATE_TYPE.UPDATE_KERNEL;
						break;
					case ".uot":
						type = UPDATE_TYPE.UPDATE_PATHFILE;
						break;
					case ".uwe":
						type = UPDATE_TYPE.UPDATE_WEBPAGE;
						break;
					case ".uoc":
						type = UPDATE_TYPE.UPDATE_OCX;
						break;
					case ".udx":
						type = UPDATE_TYPE.UPDATE_UDX;
						break;
					default:
						throw new UnknownFirmwareTypeException("*." + fileInfo.Extension);
				}
				updateInProgress = true;
				_uploadPath = fileInfo.FullName;
				_uploadPercent = 0;
				fileUploadProgressTimer = new Timer(1000.0);
				fileUploadProgressTimer.AutoReset = false;
				fileUploadProgressTimer.Elapsed += fileUploadProgressTimer_Elapsed;
				fileUploadProgressTimer.Start();
				HHERR_CODE lastErrCode = HHERR_CODE.HHERR_NOERROR;
				// An SDK error becomes SDKFunctionCallException in finally, which the outer catch
				// wraps in FirwareUpdateException. On success the code sleeps 10 s before clearing
				// updateInProgress.
				try
				{
					var updateProgress = new Progress<int>();
					DirectSDK.UpdateFile(_conString, type, fileInfo.FullName, updateProgress);
				}
				catch
				{
					lastErrCode = HHERR_CODE.HHNET_COM_ERROR;
				}
				finally
				{
					if (lastErrCode != HHERR_CODE.HHERR_NOERROR)
						throw new SDKFunctionCallException("HHNET_Update", _conString.ip, lastErrCode.ToString());
					token.ThrowIfCancellationRequested();
					Thread.Sleep(10 * 1000);		//ожидание завершения закачки на камеру
					updateInProgress = false;
				}
				TimeSpan timeout = new TimeSpan(RebootInterval.Ticks * 3);		//отчет как при настройке регистрации - предполагалось таймаутом обновления у веб - приложения - 3 раза RebootInterval
				fileUploadProgressTimer.Interval = timeout.TotalMilliseconds/(100 - _uploadPercent);	//отталкиваемся от текущего процента закачки
				
				
				// Unlike the HTTP path, the disconnect wait below is given RebootInterval itself,
				// while the event wait still uses the longer timeout.
				fileUploadProgressTimer.Start();

				//ждем реакции
				DisconnectAndStartWaitingForAvialability(RebootInterval, ConnectInterval);

				TimeSpan rebootTimeout = timeout;
				if (rebootInfo != null)
					rebootTimeout = rebootInfo.TotalInterval + TimeSpan.FromMilliseconds(5000);

				rebootResult = awaitReconnectEvent.Wait(rebootTimeout, token);
			}
			catch (OperationCanceledException) { }
			catch (Exception ex)
			{
				throw new FirwareUpdateException(_conString, ex);
			}
			finally
			{
				if (fileUploadProgressTimer != null)
				{
					fileUploadProgressTimer.Stop();
					fileUploadProgressTimer.Elapsed -= fileUploadProgressTimer_Elapsed;
					fileUploadProgressTimer.Dispose();
					fileUploadProgressTimer = null;
				}
				updateInProgress = false;
				_uploadPath = string.Empty;
				_uploadPercent = 0;


				if (!rebootResult)
					awaitReconnectEvent.Set();
				OnFileUploadFinished(this, fileInfo.FullName, rebootResult);
			}
		}
		#endregion


		/// <summary>
		/// закачивает обновленное ПО в камеру
		/// </summary>
		/// <param name="fileInfo">файл закачиваемой прошивки</param>
		/// <param name="requestStr">запрос камере: обычно (пусто)</param>
		/// <param name="cancelSource"></param>
		public override void UploadFile(FileInfo fileInfo, CancellationTokenSource cancelSource = null, string requestStr = null)
		{
			// Posts the file as a single multipart/form-data part to upgrade_cgi unless requestStr
			// gives another URL. Cancellation and thread abort return quietly, and other errors
			// become CameraUploadFileException. The request, once created, is aborted in every
			// outcome.
			var token = cancelSource != null ? cancelSource.Token : CancellationToken.None;

			HttpWebRequest request = null;
			try
			{
				token.ThrowIfCancellationRequested();

				if (string.IsNullOrEmpty(requestStr))
				{
					requestStr = String.Format("http://{0}/cgi-bin/{1}?user={2}&pwd={3}", _conString.HttpHost, "upgrade_cgi",
													   _conString.login, _conString.password);
				}

				request = (HttpWebRequest) (WebRequest.Create(requestStr));
				request.Method = "POST";
				request.ProtocolVersion = HttpVersion.Version11;
				// The Basic header is set directly, so the credentials go with the first request.
				string authInfo = "Basic " + Convert.ToBase64String(Encoding.Default.GetBytes(_conString.login + ":" + _conString.password));
				request.Headers.Set("Authorization", authInfo);

				// A GUID string of 36 characters serves as the part boundary.
				var boundaryStr = System.Guid.NewGuid().ToString();
				request.ContentType = "multipart/form-data; boundary=" + boundaryStr;

				Encoding encoding = Encoding.UTF8;
				string beginningBoundaryStr = "--" + boundaryStr + "\r\n";
				beginningBoundaryStr += "Content-Disposition: form-data; name=\"" + fileInfo.Name + "\"; filename=\"" + fileInfo.Name + "\"\r\n";
				beginningBoundaryStr += "Content-Type: application/octet-stream\r\n\r\n";
				byte[] beginningBoundaryBytes = encoding.GetBytes(beginningBoundaryStr);
				string endBoundarySrt = "\r\n--" + boundaryStr + "--\r\n";
				byte[] endBoundaryBtytes = encoding.GetBytes(endBoundarySrt);
				// The length must be exact because the body is streamed without buffering. The
				// trailer is 2 + 2 + 36 + 2 + 2 = 44 bytes, so a 1000000-byte file with a 200-byte
				// header gives 1000244.
				request.ContentLength = beginningBoundaryBytes.Length + fileInfo.Length + endBoundaryBtytes.Length;
				
				// With write buffering off and no Expect: 100-continue, the body is written
				// straight out as it is produced. Both timeouts allow seven minutes.
				request.ServicePoint.Expect100Continue = false;
				request.AllowWriteStreamBuffering = false;
				request.KeepAlive = true;
				request.Timeout = 7 * 60 * 1000;            //7min
				request.ReadWriteTimeout = 7 * 60 * 1000;   //7min

				DateTime start = DateTime.UtcNow;
				if (log.IsDebugEnabled)
					log.DebugFormat(LogMessages.Log_FirmwareFileUploadStart, conString.ip, (MacAddress != null ? MACAddress.MacAddressToString(MacAddress, ":") : "---"), fileInfo.Name);

				Stream stream = request.GetRequestStream();
				stream.Write(beginningBoundaryBytes, 0, beginningBoundaryBytes.Length);		//записываем заголовок для передачи
				// Copies the file in 4 KB chunks and checks for cancellation before each write.
				using (var fileStream = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read))
				{
					byte[] buf = new byte[4096]; //4kB
					int len = fileStream.Read(buf, 0, buf.Length);
					while (len > 0)
					{
						token.ThrowIfCancellationRequested();
						stream.Write(buf, 0, len);  //запись передаваемого файла 4 Kb
						len = fileStream.Read(buf, 0, buf.Length);
					}
				}

				stream.Write(endBoundaryBtytes, 0, endBoundaryBtytes.Length);				//записываем завершающий заголовок

				// The reply is read in full. A "Request failed" text raises RequestFailedException
				// even under a 200 status. The finish is logged with the elapsed time either way.
				try
				{
					using (WebResponse wr = request.GetResponse())
					{
						token.ThrowIfCancellationRequested();
						using (StreamReader sr = new StreamReader(wr.GetResponseStream()))
						{
							string res = sr.ReadToEnd();
							token.ThrowIfCancellationRequested();
							if (res.IndexOf("Request failed") >= 0)
								throw new RequestFailedException(requestStr, res);
						}
					}
				}
				finally
				{
					if (log.IsDebugEnabled)
						log.DebugFormat(LogMessages.Log_FirmwareFileUploadFinish, conString.ip, (MacAddress != null ? MACAddress.MacAddressToString(MacAddress, ":") : "---"), fileInfo.Name, DateTime.UtcNow - start);
				}
			}
			catch (OperationCanceledException) { }
			catch (ThreadAbortException) { }
			catch (Exception ex)
			{
				throw new CameraUploadFileException(fileInfo.Name, _conString, ex);
			}
			finally
			{
				if (request != null)
					request.Abort();
			}
		}

		/// <summary>
		/// Runs on a timer thread. Adds 1% per tick up to 100 and restarts the one-shot timer.
		/// While updateInProgress is set, it stops at 80 without restarting, so callers must start
		/// the timer again after the upload. Errors from progress subscribers are published and do
		/// not stop the count.
		/// </summary>
		private void fileUploadProgressTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			try
			{
				if (_uploadPercent < 100)
				{
					if (!(updateInProgress && _uploadPercent == 80))	//пауза тут при обновлении прошивки - после закачки на камеру идет обновление встроенного ПО
					{
						_uploadPercent++;
						try
						{
							OnFileUploadInProgress(this, _uploadPath, _uploadPercent);
						}
						catch(Exception ex)
						{
							ExceptionManager.Publish(new EventProcessingException("FileUploadInProgress", _conString, ex));
						}
						if (fileUploadProgressTimer != null)
							fileUploadProgressTimer.Start();
					}
				}
			}
			catch (ThreadAbortException) { }
		}


		/// <summary>
		/// Only UDX files are offered.
		/// </summary>
		public override FirmwareFileType[] GetFirmwareFileTypes()
		{
			return new FirmwareFileType[] { 
				new FirmwareFileType("UDX file (*.udx)", "*.udx")
			};
		}
		/// <summary>
		/// Checks only the extension, and the comparison is case-sensitive: ".udx" is OK, while
		/// ".UDX" or any other extension gives UnknownFileType.
		/// </summary>
		public override CheckFirmwareStates CheckFirmwareModel(string fullPath)
		{
			if (string.IsNullOrEmpty(fullPath))
				throw new ArgumentNullException("file");

			if (!File.Exists(fullPath))
				throw new FileNotFoundException(string.Format(Messages.MSG_FileNotFound, fullPath));
			if (Path.GetExtension(fullPath) == ".udx")
				return CheckFirmwareStates.OK;
			return CheckFirmwareStates.UnknownFileType;
		}


		/// <summary>
		/// Third-generation firmware gets PTZFW3 without a request, except model B85-20H. That
		/// model and older firmware query ptzsetting_cgi for the channel and build PTZ from the
		/// reply. Returns null on thread abort.
		/// </summary>
		protected virtual IAMPTZ getPtzCtrl()
		{
			bool isFw3 = false;
			if (_camModel != "B85-20H")
				if (_FirmwareVersion != null)
					if (_FirmwareVersion >= BCamModels.FirmwareVersion3Gen)
						isFw3 = true;

			if (isFw3) 
				return new PTZFW3(this);
			
			HttpWebRequest request = null;
			CameraResponse response = null;
			IAMPTZ ptz = null;
			try
			{
				string reqString = string.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}&channel={5}", _conString.HttpHost, "ptzsetting_cgi", "get", _conString.login, _conString.password, _conString.channel);
				request = HttpSource.GetWebRequest(reqString, _conString, NetworkTimeouts, true);
				response = new CameraResponse(request);
				if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
					throw new CameraErrorResponseException(_conString, response.BodyLinesStr.Replace('\n', ' '), response.ResponseCode);
				ptz = new PTZ(this, response);

			}
			catch (ThreadAbortException) { }
			catch (Exception ex)
			{
				if (request != null)
					request.Abort(response);
				throw new CameraParamsReceptionException(_conString, "getPtzCtrl", ex);
			}
			return ptz;
		}


		/// <summary>
		/// Unsupported configurations return ERR_NOT_IMPL before the security check. Only the first
		/// port configuration is sent, as the parameters ending in 1. An empty list makes First
		/// throw, which is wrapped as CameraParamsSetException.
		/// </summary>
		public override HHERR_CODE SetPTZProtocolConfig(PTZProtocolConfig value)
		{
			if (value == null) throw new ArgumentNullException("value");
			if (!value.IsUpdatePTZProtocolSettingsSupported)
				return HHERR_CODE.ERR_NOT_IMPL;
			CheckSecurityLevel((UserSecurityLevelType userLevel) => userLevel == UserSecurityLevelType.Administrator);

			HttpWebRequest request = null;
			CameraResponse response = null;
			HHERR_CODE result = HHERR_CODE.HHERR_NOERROR;
			try
			{
				string reqString = string.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}&channel={5}", _conString.HttpHost, "com_cgi", "set", _conString.login, _conString.password, _conString.channel);
				PortConfiguration pc = value.PortConfigurationList.First();
				// Parity is sent as its numeric value and flow control as its enum name.
				reqString += string.Format("&Baudrate1={0}", pc.BaudRate) +
							 string.Format("&DataBits1={0}", pc.DataBit) +
							 string.Format("&CheckType1={0}", (int)pc.Check) +
							 string.Format("&StopBits1={0}", pc.StopBit) +
							 string.Format("&FlowCtrl1={0}", pc.FlowCtrl.ToString());
				request = HttpSource.GetWebRequest(reqString, _conString, NetworkTimeouts, true);
				response = new CameraResponse(request);
				if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
					result = HHERR_CODE.HHNET_COM_ERROR;
			}
			catch (ThreadAbortException)
			{
				result = HHERR_CODE.HHNET_COM_ERROR;
			}
			catch (Exception ex)
			{
				if (request != null)
					request.Abort(response);
				throw new CameraParamsSetException(_conString, "SetPTZProtocolConfig", ex);
			}
			return result;
		}
		/// <summary>
		/// Uses the same timer and reboot-wait sequence as the firmware upload but has no
		/// cancellation. Any failure, including one from the wait, is wrapped in
		/// CameraParamsSetException, and a call that does not throw returns HHERR_NOERROR.
		/// </summary>
		public override HHERR_CODE UploadPTZProtocol(string fullPath)
		{
			if (string.IsNullOrEmpty(fullPath))
				throw new ArgumentNullException("fullPath");
			CheckSecurityLevel((UserSecurityLevelType userLevel) => userLevel == UserSecurityLevelType.Administrator);
			FileInfo fileInfo = new FileInfo(fullPath);
			if (!fileInfo.Exists)
				throw new FileNotFoundException(string.Format(Messages.MSG_FileNotFound, fullPath));
			if (!string.IsNullOrEmpty(_uploadPath))
				throw new BeingCurrentlyUpgradedException(_conString);

			HHERR_CODE result = HHERR_CODE.HHERR_NOERROR;
			try
			{
				bool rebootResult = false;
				updateInProgress = true;
				_uploadPath = fileInfo.FullName;
				_uploadPercent = 0;
				fileUploadProgressTimer = new Timer(1000.0);
				fileUploadProgressTimer.AutoReset = false;
				fileUploadProgressTimer.Elapsed += fileUploadProgressTimer_Elapsed;
				fileUploadProgressTimer.Start();
				try
				{
					UploadFile(fileInfo);
					updateInProgress = false;
					TimeSpan timeout = new TimeSpan(RebootInterval.Ticks * 3);		//отчет как при настройке регистрации - предполагалось таймаутом обновления у веб - приложения - 3 раза RebootInterval
					fileUploadProgressTimer.Interval = timeout.TotalMilliseconds / (100 - _uploadPercent);	//отталкиваемся от текущего процента закачки
					fileUploadProgressTimer.Start();


					DisconnectAndStartWaitingForAvialability(RebootInterval, ConnectInterval);

					TimeSpan rebootTimeout = timeout;
					if (rebootInfo != null)
						rebootTimeout = rebootInfo.TotalInterval + TimeSpan.FromMilliseconds(5000);

					rebootResult = awaitReconnectEvent.Wait(rebootTimeout);
				}
				finally
				{
					if (fileUploadProgressTimer != null)
					{
						fileUploadProgressTimer.Stop();
						fileUploadProgressTimer.Elapsed -= fileUploadProgressTimer_Elapsed;
						fileUploadProgressTimer.Dispose();
						fileUploadProgressTimer = null;
					}
					updateInProgress = false;
					_uploadPath = string.Empty;
					_uploadPercent = 0;
					if (!rebootResult)
						awaitReconnectEvent.Set();
					OnFileUploadFinished(this, fileInfo.FullName, rebootResult);
				}
			}
			catch (Exception ex)
			{
				throw new CameraParamsSetException(_conString, "UploadPTZProtocol", ex);
			}
			return result;
		}



		/// <summary>
		/// Waits up to 10 s for the stream lock. During Reconnect it returns a communication error.
		/// In any state other than Connected or Error it records _needGetVideoStreamFl, closes the
		/// stream and throws. An existing source means the stream is already open.
		/// </summary>
		public override HHERR_CODE GetVideoStream()
		{
			bool lockTaken = Monitor.TryEnter(videoStreamLockObject, 10000);	//10 sec
			if (!lockTaken)
				throw new CameraStreamReceivingException(_conString, new TimeoutException());
			try
			{
				if (status == ConStatus.Reconnect)
					return HHERR_CODE.HHNET_COM_ERROR;

				if (status != ConStatus.Connected && status != ConStatus.Error)
				{
					_needGetVideoStreamFl = true;
					// CloseVideoStream takes the same lock; Monitor is reentrant, so this thread
					// enters it again without blocking.
					CloseVideoStream();
					throw new GetVideoStreamFromUnconnectedDeviceException(_conString);
				}
				if (cameraSource != null)
					return HHERR_CODE.HHERR_NOERROR;

				RefreshAvailableProfiles();
				BSeriesVideoOptions options = ((BSeriesProfile)Profiles.Current).ProfileOptions;
					UpdateStreamInfo(new[] { options });
					// Tests the RTSP port over TCP before creating the source, using the
					// accessibility timeout for this host.
					int timeout = NetworkTimeouts.GetHostAccessibleTimeoutByIP(_conString.ip);
					ConString.IsHostAndPortAccessible(_conString.ip, (ushort)streamInfo.RtspPort, timeout, System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp, true);

					cameraSource = new RTSPSourceAPI(string.Format(CamSupportFunctions.RtspUriPattern, _conString.channel, _conString.ProfileKey), _conString, streamInfo);
					// The stream info is taken back from the source. Handlers are attached and
					// counters reset, and Start comes last.
					streamInfo = cameraSource.StreamInfo;
					cameraSource.NewFrame += newFrameReceived;
					cameraSource.CameraStreamStateChanged += CameraStreamStateChanged;
					streamInfo.InitCounts();
					cameraSource.Start();
					if (cameraSettingsChanged != null)
						SendCameraSettingsChanged(options, _protocol);
					status = ConStatus.Connected;
			}
			catch (ThreadAbortException) 
			{
				return HHERR_CODE.HHNET_COM_ERROR;
			}
			catch (Exception ex)
			{
				// Any failure sets Error and closes the stream, so a partly built source is
				// deleted.
				status = ConStatus.Error;
				CloseVideoStream();
				throw new CameraStreamReceivingException(_conString, ex);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(videoStreamLockObject);
			}
			return HHERR_CODE.HHERR_NOERROR;
		}
		
		/// <summary>
		/// Holds the same lock as GetVideoStream, so opening and closing do not overlap. The state
		/// becomes Stopped after the source is deleted.
		/// </summary>
		public override void CloseVideoStream()
		{
			bool lockTaken = Monitor.TryEnter(videoStreamLockObject, 10000);	//10 sec
			if (!lockTaken)
				throw new CameraStreamDisconnectionException(_conString, new TimeoutException());
			try
			{
				base.CloseVideoStream();
				cameraSourceDelete();
				VideoStreamState = CameraStream.StreamState.Stopped;
			}
			catch (ThreadAbortException) { }
			catch (Exception ex)
			{
				throw new CameraStreamDisconnectionException(_conString, ex);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(videoStreamLockObject);
			}
		}
		/// <summary>
		/// обработчик события инициируемого плагином - изменения состояния потока камеры
		/// </summary>
		/// <param name="state">текущее состояние потока камеры</param>
		/// <param name="note">описание состояния</param>
		protected override void CameraStreamStateChanged(CameraStream.StreamState state, string note)
		{
			// On Error, unless isSourceDisconnected is set, the camera is marked Disconnected with
			// _needReconnect. The source reset runs on a background thread, outside this callback.
			// VideoStreamState is updated last in every case.
			base.CameraStreamStateChanged(state, note);
			if (state == CameraStream.StreamState.Error && !isSourceDisconnected)
			{
				try
				{
					Note.CameraStatusChangeNote = note;
					status = ConStatus.Disconnected;
					_needReconnect = true;
					Thread thrdCameraSourceReset = new Thread(new ThreadStart(ResetCameraSourceMethod));
					thrdCameraSourceReset.Name = "Source reset thread for camera " + _conString.ip;
					thrdCameraSourceReset.IsBackground = true;
					thrdCameraSourceReset.Start();
				}
				catch { }
			}
			VideoStreamState = state;
		}
		/// <summary>
		/// FatalError is read before the source is deleted. A fatal error is reported through the
		/// async exception event if it has subscribers, otherwise published, and status becomes
		/// Error. Without a fatal error, GetVideoStreamWithConnect is called with TimeSpan.Zero to
		/// reopen the stream. A failure of the reset also sets Error and is published.
		/// </summary>
		private void ResetCameraSourceMethod()
		{
			try
			{
				Exception isHostAccessibleException = null;
				if (cameraSource != null)
				{
					isHostAccessibleException = cameraSource.FatalError;
					cameraSourceDelete();
				}
				if (isHostAccessibleException != null)
				{
					if (asyncCallException != null)
						OnAsyncCallException(this, new ExceptionDescription("ResetCameraSourceMethod",
						   new CameraStreamFatalException(_conString, isHostAccessibleException)));
					else
						ExceptionManager.Publish(new CameraStreamFatalException(_conString, isHostAccessibleException));
					status = ConStatus.Error;
				}
				else
					GetVideoStreamWithConnect(TimeSpan.Zero);
			}
			catch (Exception ex)
			{
				status = ConStatus.Error;
				ExceptionManager.Publish(new CameraStreamFatalException(_conString, ex));
			}
		}
	}
}
