/*
 * Uploads firmware files, settings templates and PTZ protocol files to a B-series camera, writes
 * PTZ serial-port settings, manages the live media stream and applies combined settings and
 * settings forms. UpdateFirmware and UploadPTZProtocol share one upload state: _uploadPercent,
 * _uploadPath, updateInProgress and fileUploadProgressTimer. Both start a 100 ms timer whose
 * Elapsed handler steps _uploadPercent through a disconnect, wait and reconnect sequence. On a
 * final outcome it raises FileUploadFinished, and CameraSDK_FileUploadFinished then clears that
 * state. GetVideoStream creates an SDKMediaSource under videoStreamLockObject and subscribes the
 * frame, parameter and state handlers. On a stream error, CameraStreamStateChanged starts a
 * background thread running ResetCameraSource, which deletes the source and either reports its
 * fatal error or reconnects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading;
using System.Timers;
using System.Reflection;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Newtonsoft.Json;
using Peldatro.Core;
using Peldatro.UPnP;
using Peldatro.ApplicationEnviroment;
using Peldatro.TemplateRepositor;
using Peldatro.Camera;
using Peldatro.WebSourceView;
using Peldatro.AudioVideoFormats;
using Peldatro.RecordFileStream;
using VideoSource;
using Peldatro.BSeries.SDK.MediaStream;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.CameraStream;

namespace Peldatro.BSeries.SDK
{
	/// <summary>
	/// Класс камеры B-серии
	/// </summary>
	public partial class CameraSDK : BSeriesBaseCamera, ITransmittedParameters
	{
		#region Firmware
		/// <summary>
		/// Requires a non-empty path, a connected camera and administrator level. A .bst file is a
		/// settings template that is parsed and applied at once, with no progress timer. Every
		/// other extension maps to an UPDATE_TYPE and is sent with DirectSDK.UpdateFile, and
		/// completion is reported later by the timer. Passing checkFirmware as false skips the
		/// marker check, but an unsupported extension still throws in the switch below.
		/// </summary>
		public override void UpdateFirmware(String fullPath, CancellationTokenSource cancelSource = null, Boolean checkFirmware = true)
		{
            if (String.IsNullOrEmpty(fullPath))
                throw new ArgumentNullException("fullPath");
            if (status != ConStatus.Connected)
                throw new CameraConnectionException(_conString.ip, _conString.login);
            CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator);
			
			FileInfo updateFile = new FileInfo(fullPath);
			if (!updateFile.Exists)
				throw new FileNotFoundException(String.Format(Messages.MSG_FileNotFound, fullPath));
			// CheckFirmwareModel returns UnknownFileType for any extension outside its six, and
			// for binary files whose trailing marker bytes do not match this camera.
			if (checkFirmware && CheckFirmwareModel(updateFile.FullName) != CheckFirmwareStates.OK)
				throw new UnknownFirmwareTypeException("*." + updateFile.Extension);
			if (updateFile.Extension.ToLower() == ".bst")
			{
				try
				{
					List<SettingsItemDescription> paramsList = new List<SettingsItemDescription>();
					String cname = String.Empty, ccomments = String.Empty;
					Guid Id = Guid.Empty;
					Boolean withNetParams = false;
					String IP = String.Empty;
					// The template repository fills paramsList and the name, comments, network
					// flag and IP by reference. Only paramsList is used afterwards; Id is passed
					// as Guid.Empty.
					TextTemplateRepositor textTemplateRepository = new TextTemplateRepositor { Filename = updateFile.FullName };
					textTemplateRepository.LoadParamsFromRepository(paramsList, ref cname, ref ccomments, Id, ref withNetParams, ref IP);
					// templateName is recorded before LoadTemplate runs, so it is already set even
					// if applying the parameters fails.
					templateName = updateFile.FullName;
					LoadTemplate(paramsList);
				}
				catch (Exception err)
				{
					throw new FirwareUpdateException(_conString, err);
				}
			}
			else
			{
				try
				{
					UPDATE_TYPE uType;
					// The extension is lower-cased so ".UKE" and ".uke" select the same update
					// type.
					switch (updateFile.Extension.ToLower())
					{
						case ".uke":
							uType = UPDATE_TYPE.UPDATE_KERNEL;
							break;
						case ".uot":
							uType = UPDATE_TYPE.UPDATE_PATHFILE;
							break;
						case ".uwe":
							uType = UPDATE_TYPE.UPDATE_WEBPAGE;
							break;
						case ".uoc":
							uType = UPDATE_TYPE.UPDATE_OCX;
							break;
						case ".udx":
							uType = UPDATE_TYPE.UPDATE_UDX;
							break;
						default:
							throw new UnknownFirmwareTypeException("*." + updateFile.Extension);
					}
					// Upload state is reset before the timer starts, because the timer handler
					// reads _uploadPercent and _uploadPath on every tick.
					_uploadPercent = 0;
					_uploadPath = fullPath;
					updateInProgress = true;
					// The cleanup handler is subscribed once per upload and removes itself when it
					// runs, so handlers do not pile up across uploads.
					FileUploadFinished += this.CameraSDK_FileUploadFinished;
					fileUploadProgressTimer = new System.Timers.Timer();
					fileUploadProgressTimer.Interval = 100;
					fileUploadProgressTimer.Elapsed += this.fileUploadProgressTimer_Elapsed;
					fileUploadProgressTimer.Start();
					// Progress<T> invokes UpdateSavePercent on the synchronization context
					// captured here, or on the thread pool when there is none. The timer handler
					// never increments values below 50, so the state machine only advances once
					// _uploadPercent is set to 50 or more from elsewhere.
					Progress<Int32> progress = new Progress<Int32>(this.UpdateSavePercent);
					DirectSDK.UpdateFile(_conString, uType, fullPath, progress);
				}
				catch (Exception err)
				{
					_uploadPath = String.Empty;
					updateInProgress = false;
					FileUploadFinished -= this.CameraSDK_FileUploadFinished;
					if (fileUploadProgressTimer != null)
					{
						fileUploadProgressTimer.Stop();
						fileUploadProgressTimer.Elapsed -= this.fileUploadProgressTimer_Elapsed;
						fileUploadProgressTimer.Dispose();
						fileUploadProgressTimer = null;
					}
					throw new FirwareUpdateException(_conString, err);
				}
			}
		}
		/// <summary>
		/// Промежуток времени до переподключения после обновления прошивки.
		/// </summary>
		private TimeSpan getRebootIntervalByCamModelForUpdateFirmware()
		{
			// Most models wait 45 seconds before reconnecting after an update; "B-10xx" and
			// "unknown" wait one minute.
			TimeSpan waitingInterval = new TimeSpan(0, 0, 45);
			if (_camModel.In("B-10xx", "unknown"))
			{
				waitingInterval = new TimeSpan(0, 1, 0);
			}
			return waitingInterval;
		}

		/// <summary>
		/// Ждет окончания загрузки файла и ставит аттрибут конца операции в соответствии с полученным результатом
		/// </summary>
		private void fileUploadProgressTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// Each tick first reports the current percent. A value of 50 moves to 51, slows the
			// tick to one second and starts the reboot wait. Values from 51 to 94 rise by one per
			// tick, so reaching 95 takes 44 one-second ticks. At 95 the handler waits for
			// Connected, which gives 100. It gives -1 once the camera is neither connected nor
			// connecting, no reboot info is pending and FinishConnectTime has passed. A value of
			// 100 or -1 stops the timer and raises the finish event with the matching result.
			OnFileUploadInProgress(this, _uploadPath, _uploadPercent);
			if (_uploadPercent > 50 && _uploadPercent < 95)//загрузка файла в камеру
				_uploadPercent++;
			else if (_uploadPercent == 50)//переподключение, после чего загрузка считается завершенной
			{
				_uploadPercent++;
				fileUploadProgressTimer.Interval = 1000;
                // This call runs inside the timer tick; the reboot interval depends on the camera
                // model.
                DisconnectAndStartWaitingForAvialability(getRebootIntervalByCamModelForUpdateFirmware(), ConnectInterval);
			}
			else if (_uploadPercent == 95)//ожидание готовности камеры после переподключения
			{
				if (status == ConStatus.Connected)
					_uploadPercent = 100;
				else if (status != ConStatus.Connecting && rebootInfo == null && DateTime.Compare(DateTime.Now, FinishConnectTime) >= 0)
				{
					_uploadPercent = -1;
				}
			}
			else if (_uploadPercent == 100)
			{
				fileUploadProgressTimer.Stop();
                OnFileUploadInProgress(this, _uploadPath, _uploadPercent);
				OnFileUploadFinished(this, _uploadPath, true);
			}
			else if (_uploadPercent == -1)
			{
				fileUploadProgressTimer.Stop();
                OnFileUploadFinished(this, _uploadPath, false);
			}
		}

		/// <summary>
		/// Событие окончания загрузки файла
		/// </summary>
		/// <param name="sender">объект события</param>
		/// <param name="path">результат загрузки файла в камеру (путь к файлу)</param>
		/// <param name="status">результат загрузки файла в камеру (успешно/неуспешно)</param>
		private void CameraSDK_FileUploadFinished(IAMCamera sender, string path, Boolean status)
		{
			// Runs as the FileUploadFinished handler for both firmware and PTZ uploads. The timer
			// is stopped, unhooked, disposed and nulled so the null checks on the error paths stay
			// valid.
			_uploadPercent = 0;
			_uploadPath = String.Empty;
			updateInProgress = false;
			FileUploadFinished -= this.CameraSDK_FileUploadFinished;
			if (fileUploadProgressTimer != null)
			{
				fileUploadProgressTimer.Stop();
				fileUploadProgressTimer.Elapsed -= this.fileUploadProgressTimer_Elapsed;
				fileUploadProgressTimer.Dispose();
				fileUploadProgressTimer = null;
			}
		}
		#endregion

		#region ITransmittedParameters Members
        public override FirmwareFileType[] GetFirmwareFileTypes()
        {
            // The six entries are in the order shown to the user. Their patterns are the same
            // extensions that CheckFirmwareModel and UpdateFirmware accept.
            FirmwareFileType[] firmwareTypes = new FirmwareFileType[6];
            firmwareTypes[0] = new FirmwareFileType("Kernel (*.uke)", "*.uke");
            firmwareTypes[1] = new FirmwareFileType("Special file (*.uot)", "*.uot");
            firmwareTypes[2] = new FirmwareFileType("Web (*.uwe)", "*.uwe");
            firmwareTypes[3] = new FirmwareFileType("ActiveX (*.uoc)", "*.uoc");
            firmwareTypes[4] = new FirmwareFileType("Settings template (*.bst)", "*.bst");
            firmwareTypes[5] = new FirmwareFileType("UDX file (*.udx)", "*.udx");
            return firmwareTypes;
        }

        /// <summary>
        /// An empty path or a missing file throws, while an unsupported extension returns
        /// UnknownFileType instead. A .bst template passes on its extension alone; the other five
        /// types are checked against the last six bytes of the file.
        /// </summary>
        public override CheckFirmwareStates CheckFirmwareModel(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath))
                throw new ArgumentNullException("fullPath");
            string extension = Path.GetExtension(fullPath).ToLower();
            if (!extension.In(".bst", ".uke", ".uot", ".uwe", ".uoc", ".udx"))
                return CheckFirmwareStates.UnknownFileType;
            if (!File.Exists(fullPath))
                throw new FileNotFoundException(string.Format(Messages.MSG_FileNotFound, fullPath));
            if (extension.In(".uke", ".uot", ".uwe", ".uoc", ".udx"))
            {
                // The file is opened read-only and released by the using block even when an early
                // return leaves the method.
                using (Stream updateFileStream = new FileStream(fullPath, FileMode.Open, FileAccess.Read))
                {
                    byte[] bMarkerBytes = new byte[6];
                    // Seeks six bytes back from the end. For a file shorter than six bytes this
                    // seek lands before the start of the stream, and FileStream throws an
                    // IOException.
                    updateFileStream.Seek(-bMarkerBytes.Length, SeekOrigin.End);
                    updateFileStream.Read(bMarkerBytes, 0, bMarkerBytes.Length);
                    //Проверка сигнатуры файла.
                    if (bMarkerBytes[0] != 0x48 || bMarkerBytes[1] != 0x48 || bMarkerBytes[2] != 0x44 || bMarkerBytes[3] != 0x56)
                        return CheckFirmwareStates.UnknownFileType;
                    //Проверка соответствия файла модели камеры.
                    switch (extension)
                    {
                        case ".uke":
                            // The device type is derived from the model name, and the >= test
                            // relies on the numeric order of DVS_MACHINE_TYPE. HH5301 and HH5700
                            // need an exact match in byte 5. Later types compare only the upper
                            // four bits: a device value of 0x62 accepts any byte 5 from 0x60 to
                            // 0x6F. Earlier types need byte 4 to equal the channel count and byte
                            // 5 to match exactly.
                            DVS_MACHINE_TYPE dvs_magic = BSeriesBaseCamera.CalculateDeviceType(_camModel);
                            if (dvs_magic >= DVS_MACHINE_TYPE.HH5301)
                            {
                                if ((dvs_magic == DVS_MACHINE_TYPE.HH5301 || dvs_magic == DVS_MACHINE_TYPE.HH5700))
                                {
                                    if (bMarkerBytes[5] != (byte)dvs_magic)
                                        return CheckFirmwareStates.UnknownFileType;
                                }
                                else if ((bMarkerBytes[5] & 0xf0) != ((byte)dvs_magic & 0xf0))
                                    return CheckFirmwareStates.UnknownFileType;
                            }
                            else if ((bMarkerBytes[4] != channelNum) || (bMarkerBytes[5] != (byte)dvs_magic))
                                return CheckFirmwareStates.UnknownFileType;
                            break;
                        // A special file must carry the B-series magic value in byte 5. Web files
                        // must be marked channel-independent in byte 4, and ActiveX files
                        // channel-dependent. UDX files need only the signature.
                        case ".uot":
                            if (bMarkerBytes[5] != (byte)UPDATE_MAGIC_NUMBER.B_SERIES)
                                return CheckFirmwareStates.UnknownFileType;
                            break;
                        case ".uwe":
                            if (bMarkerBytes[4] != (byte)IsChanelFile.NotChanelDependent)
                                return CheckFirmwareStates.UnknownFileType;
                            break;
                        case ".uoc":
                            if (bMarkerBytes[4] != (byte)IsChanelFile.ChanelDependent)
                                return CheckFirmwareStates.UnknownFileType;
                            break;
                        case ".udx":
                            break;
                    }
                }
            }
            return CheckFirmwareStates.OK;
        }
        #endregion
		#region Video
		/// <summary>
		/// Установка параметров конфигурации PTZ-протокола
		/// </summary>
		/// <param name="value">Параметры протокола PTZ</param>
		public override HHERR_CODE SetPTZProtocolConfig(PTZProtocolConfig value)
		{
			if (value == null)
				throw new ArgumentNullException("value");
            CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator);
			HHERR_CODE retVal = HHERR_CODE.HHERR_NOERROR;
			if (_conString.channel >= 4)
				return HHERR_CODE.ERR_SDK_PARAM;
			try
			{
				COM_CONFIG Com_Para2 = new COM_CONFIG();
				COM_CONFIG Com_Para = new COM_CONFIG();
				if (this.IsNewModel)
				{
					DVS_Parameter_New DVS_Para_New = this.getDVSParameterNew();
					// On multi-channel cameras each channel gets its own address from
					// DevicesAddresses. _conString.channel is switched to each channel in turn,
					// with a 100 ms pause between writes. If any channel throws, the loop ends,
					// the remaining channels are not written and the error is discarded. The saved
					// channel is restored afterwards in every case.
					if (channelNum > 1)
					{
						uint ch = _conString.channel;
						try
						{
							for (uint chnl = 0; chnl < channelNum; chnl++)
							{
								_conString.channel = chnl;
								DVS_Para_New.sysVideo[chnl].YTAddr = Convert.ToInt16(value.DevicesAddresses[(int)chnl]);
								this.setVideoConfigNew(DVS_Para_New.sysVideo[chnl]);
								Thread.Sleep(100);
							}
						}
						catch { } //если 900-я, то попадаем в исключение в строке setVideoConfigNew(DVS_Para_New.sysVideo[chnl]); с exception.HResult == -2147024809 = 0x80070057
						_conString.channel = ch;
					}
					else
					{
						// Single-channel cameras use the one DeviceAddress. Newer models store it
						// as a short and older ones as a byte.
						DVS_Para_New.sysVideo[_conString.channel].YTAddr = (short)value.DeviceAddress;
						this.setVideoConfigNew(DVS_Para_New.sysVideo[_conString.channel]);
					}
					// Index 0 holds the port configured from the RS-485 entry and index 1 the port
					// configured from the RS-232 entry.
					Com_Para2 = DVS_Para_New.sysCom[0];
					Com_Para = DVS_Para_New.sysCom[1];
				}
				else
				{
                    DVS_Parameter DVS_Para = this.getDVSParameter();
					DVS_Para.sysVideo[_conString.channel].YTAddr = (byte)value.DeviceAddress;
					this.setVideoConfig(DVS_Para.sysVideo[_conString.channel]);
					Com_Para2 = DVS_Para.sysCom[0];
					Com_Para = DVS_Para.sysCom[1];
				}
				PortConfiguration firstPort = null;
				PortConfiguration secondPort = null;
				// If the list has several entries of one port type, the last one wins.
				foreach (PortConfiguration port in value.PortConfigurationList)
				{
					if (port.Type == PortType.RS485)
						firstPort = port;
					if (port.Type == PortType.RS232)
						secondPort = port;
				}
				// The RS-485 entry is required. Without an RS-232 entry, only the first port is
				// written.
				if (firstPort == null)
					throw new CameraParamsSetException(_conString, "rs485Conf");
				Com_Para2.Baudrate = firstPort.BaudRate;
				// Parity is mapped to the codes NONE 0, ODD 1, EVEN 2, MARK 3 and SPACE 4. Flow
				// control below uses NONE 0, hardware 1 and software 2. Any other enum value
				// leaves the code read from the camera unchanged.
				switch (firstPort.Check)
				{
					case CheckType.NONE:
						Com_Para2.CheckType = 0;
						break;
					case CheckType.ODD:
						Com_Para2.CheckType = 1;
						break;
					case CheckType.EVEN:
						Com_Para2.CheckType = 2;
						break;
					case CheckType.MARK:
						Com_Para2.CheckType = 3;
						break;
					case CheckType.SPACE:
						Com_Para2.CheckType = 4;
						break;
				}
				switch (firstPort.FlowCtrl)
				{
					case FlowControl.NONE:
						Com_Para2.Flowctrl = 0;
						break;
					case FlowControl.HardFlowControl:
						Com_Para2.Flowctrl = 1;
						break;
					case FlowControl.SoftFlowControl:
						Com_Para2.Flowctrl = 2;
						break;
				}
				Com_Para2.Databit = firstPort.DataBit;
				Com_Para2.Stopbit = firstPort.StopBit;

				if (secondPort != null)
				{
					Com_Para.Baudrate = secondPort.BaudRate;
					Com_Para.Databit = secondPort.DataBit;
					Com_Para.Stopbit = secondPort.StopBit;
					switch (secondPort.Check)
					{
						case CheckType.NONE:
							Com_Para.CheckType = 0;
							break;
						case CheckType.ODD:
							Com_Para.CheckType = 1;
							break;
						case CheckType.EVEN:
							Com_Para.CheckType = 2;
							break;
						case CheckType.MARK:
							Com_Para.CheckType = 3;
							break;
						case CheckType.SPACE:
							Com_Para.CheckType = 4;
							break;
					}
					switch (secondPort.FlowCtrl)
					{
						case FlowControl.NONE:
							Com_Para.Flowctrl = 0;
							break;
						case FlowControl.HardFlowControl:
							Com_Para.Flowctrl = 1;
							break;
						case FlowControl.SoftFlowControl:
							Com_Para.Flowctrl = 2;
							break;
					}
					// The second port is written with index 1 before the first port is written
					// with the default index.
					DirectSDK.SetServerConfig(_conString, HHCMD_NET.HHCMD_SET_COM_CONFIG, Com_Para, 1);
				}
				DirectSDK.SetServerConfig(_conString, HHCMD_NET.HHCMD_SET_COM_CONFIG, Com_Para2);
			}
			catch (ThreadAbortException) { }
			catch (Exception err)
			{
				throw new CameraParamsSetException(_conString, MethodBase.GetCurrentMethod().Name, err);
			}
			return retVal;

		}
		/// <summary>
		/// Sends a PTZ protocol file as UPDATE_YUNTAI1 with the same timer state machine as
		/// firmware updates, so it also goes through the disconnect and reboot wait at 50 percent.
		/// Unlike UpdateFirmware, there is no file existence or marker check here.
		/// </summary>
		public override HHERR_CODE UploadPTZProtocol(String fullPath)
		{
			if (String.IsNullOrEmpty(fullPath))
				throw new ArgumentNullException("file");
            if (status != ConStatus.Connected)
                throw new CameraConnectionException(_conString.ip, _conString.login);
            CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator);
            HHERR_CODE retVal = HHERR_CODE.HHERR_NOERROR;
			try
			{
				_uploadPercent = 0;
				_uploadPath = fullPath;
				updateInProgress = true;
				FileUploadFinished += this.CameraSDK_FileUploadFinished;
				fileUploadProgressTimer = new System.Timers.Timer();
				fileUploadProgressTimer.Interval = 100;
				fileUploadProgressTimer.Elapsed += this.fileUploadProgressTimer_Elapsed;
				fileUploadProgressTimer.Start();
				Progress<Int32> progress = new Progress<Int32>(this.UpdateSavePercent);
				DirectSDK.UpdateFile(_conString, UPDATE_TYPE.UPDATE_YUNTAI1, fullPath, progress);
			}
			catch (Exception err)
			{
				_uploadPath = String.Empty;
				updateInProgress = false;
				FileUploadFinished -= this.CameraSDK_FileUploadFinished;
				if (fileUploadProgressTimer != null)
				{
					fileUploadProgressTimer.Stop();
					fileUploadProgressTimer.Elapsed -= this.fileUploadProgressTimer_Elapsed;
					fileUploadProgressTimer.Dispose();
					fileUploadProgressTimer = null;
				}
				throw new CameraParamsSetException(_conString, "UploadPTZProtocol", err);
			}
			return retVal;
		}
        #endregion
		#region Stream
		/// <summary>
		/// Waits up to ten seconds for videoStreamLockObject and throws a timeout-wrapped exception
		/// if it is not acquired. Calling it while a source already exists returns success without
		/// changes. A new source is fully subscribed before Start so that early frames and
		/// parameter changes are not missed.
		/// </summary>
		public override HHERR_CODE GetVideoStream()
		{
			Boolean isLockObjGot = Monitor.TryEnter(videoStreamLockObject, 10000);
			if (!isLockObjGot)
				throw new CameraStreamReceivingException(_conString, new TimeoutException());
			try
			{
				// During Reconnect an error code is returned instead of an exception.
				if (status == ConStatus.Reconnect)
					return HHERR_CODE.ERR_SDK_PARAM;
				// Error is allowed through so a failed stream can be restarted. For other states
				// the request flag is set and any partial stream is closed before throwing.
				// CloseVideoStream re-enters the same Monitor on this thread, which Monitor
				// allows.
				if (status != ConStatus.Connected && status != ConStatus.Error)
				{
					_needGetVideoStreamFl = true;
					CloseVideoStream();
					throw new GetVideoStreamFromUnconnectedDeviceException(_conString);
				}
				if (cameraSource != null)
					return HHERR_CODE.HHERR_NOERROR;
                RefreshAvailableProfiles();
				// The current profile must be a BSeriesProfile; its options set up streamInfo
				// before the source is created.
				var videoOptions = ((BSeriesProfile)Profiles.Current).ProfileOptions;
				UpdateStreamInfo(videoOptions);
				cameraSource = new SDKMediaSource(_conString, streamInfo);
				cameraSource.AudioStreamParametersChanged += this.CameraSource_AudioStreamParametersChanged;
				cameraSource.VideoStreamParametersChanged += this.CameraSource_VideoStreamParametersChanged;
				cameraSource.NewFrame += this.CameraSource_NewFrame;
				cameraSource.CameraStreamStateChanged += this.CameraStreamStateChanged;
				cameraSource.Start();
				streamInfo.InitCounts();
				if (cameraSettingsChanged != null)
                    base.SendCameraSettingsChanged(videoOptions, this._protocol);
				// A successful start also moves the camera out of Error status.
				status = ConStatus.Connected;
			}
			catch (ThreadAbortException) { return HHERR_CODE.ERR_SDK_PARAM; }
			catch (Exception err)
			{
				// On failure, status becomes Error and the half-built source is closed before the
				// wrapped exception is thrown.
				status = ConStatus.Error;
				CloseVideoStream();
				throw new CameraStreamReceivingException(_conString, err);
			}
			finally
			{
				if (isLockObjGot)
					Monitor.Exit(videoStreamLockObject);
			}
			return HHERR_CODE.HHERR_NOERROR;
		}

		/// <summary>
		/// Uses the same ten-second lock as GetVideoStream, so opening and closing never overlap.
		/// The base stream is closed before the media source is deleted.
		/// </summary>
		public override void CloseVideoStream()
		{
            Boolean isLockObjGot = Monitor.TryEnter(videoStreamLockObject, 10000);
			if (!isLockObjGot)
				throw new CameraStreamDisconnectionException(_conString, new TimeoutException());
			try
			{
				base.CloseVideoStream();
				this.CameraSourceDelete();
			}
			catch (ThreadAbortException) { }
			catch (Exception err)
			{
				throw new CameraStreamDisconnectionException(_conString, err);
			}
			finally
			{
				if (isLockObjGot)
					Monitor.Exit(videoStreamLockObject);
			}
		}

		/// <summary>
		/// Закрывает видео-поток
		/// </summary>
		private void CameraSourceDelete()
		{
			try
			{
				lock (cameraCloseChannelLockObj)
				{
					if (cameraSource != null)
					{
						isSourceDisconnected = true;
						// Frame and parameter handlers are removed first. The state handler is
						// removed only after SignalToStop, so state changes raised while stopping
						// still arrive and are filtered by the flag.
						cameraSource.NewFrame -= this.CameraSource_NewFrame;
						cameraSource.AudioStreamParametersChanged -= this.CameraSource_AudioStreamParametersChanged;
						cameraSource.VideoStreamParametersChanged -= this.CameraSource_VideoStreamParametersChanged;
						cameraSource.SignalToStop();
						cameraSource.CameraStreamStateChanged -= this.CameraStreamStateChanged;
						cameraSource.Dispose();
						cameraSource = null;
					}
				}
			}
			catch (Exception err)
			{
				throw new CloseChannelException(_conString, err);
			}
			finally
			{
				// The flag is cleared in finally, even when there was no source or disposal threw.
				isSourceDisconnected = false;
			}
		}

		/// <summary>
		/// Runs on the background thread started by CameraStreamStateChanged. The source's
		/// FatalError is read before the source is deleted, because the reference is gone
		/// afterwards. A fatal error is reported and leaves status as Error; otherwise the stream
		/// is reopened immediately. There is no caller to catch exceptions here, so they are
		/// published and set status to Error.
		/// </summary>
		private void ResetCameraSource()
		{
			try
			{
				Exception excpt = null;
				if (cameraSource != null)
				{
					excpt = cameraSource.FatalError;
					this.CameraSourceDelete();
				}
				if (excpt != null)
				{
					// Subscribers of the async-exception event get the error; without subscribers
					// it is published through the exception manager.
					if (asyncCallException != null)
						base.OnAsyncCallException(this, new ExceptionDescription("ResetCameraSource", new CameraStreamFatalException(_conString, excpt)));
					else
						ExceptionManager.Publish(new CameraStreamFatalException(_conString, excpt));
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

		/// <summary>
		/// Событие при изменении аудио-параметров камеры
		/// </summary>
		/// <param name="audioParams">Новые аудио-параметры</param>
		private void CameraSource_AudioStreamParametersChanged(object sender, AudioStreamParams audioParams)
		{
			// Builds audio settings from the current model and firmware. The on flag comes from
			// the device setting, and the format and sample rate come from the stream.
			BSeriesAudioSettings audioSettings = new BSeriesAudioSettings(CamModel, (BSeriesFirmwareVersion)FirmwareVersion, CloudType.None);
			audioSettings.AudioOn.Value = isAudioEnabledOnDevice;
			audioSettings.AudioFormat = audioParams.Format;
			audioSettings.SampleRateValue = audioParams.Samplerate;
			UpdateStreamInfo(audioSettings);
		}

		/// <summary>
		/// Событие при изменении видео-параметров камеры
		/// </summary>
		/// <param name="videoParams">Новые видео-параметры</param>
		private void CameraSource_VideoStreamParametersChanged(object sender, VideoStreamParams videoParams)
		{
			// Only format and resolution come from the stream; every other option keeps the
			// default of a new BSeriesVideoOptions.
			BSeriesVideoOptions boptions = new BSeriesVideoOptions();
			boptions.VideoFormat = videoParams.Format;
			boptions.Resolution = videoParams.Resolution;
            UpdateStreamInfo(boptions);
		}

		/// <summary>
		/// Событие при получении нового стрим-фрейма
		/// </summary>
		private void CameraSource_NewFrame(object sender, StreamFrame frame)
		{
			// Audio frames are dropped unless listening or talk is enabled; video frames are
			// always passed on.
			if (frame.IsAudio && !isAudioEnabled && !isTalkEnabled)
				return;
			try
			{
				OnFrameRecived(this, frame);
				if (isPictureCapturingOn && frame.IsVideo)
				{
					// An I-frame clears the buffer, so after the first I-frame the buffer starts
					// with the latest I-frame followed by the frames after it. Before any I-frame
					// arrives, frames accumulate.
					lock (pictureBuffer)
					{
						if (frame.Type == FrameType.VideoI && pictureBuffer.Count > 0)
							pictureBuffer.Clear();
						// Exactly frame.Length bytes are copied into a new array, so the buffered
						// entry does not share the frame's content array.
						byte[] content = new byte[frame.Length];
						Array.Copy(frame.Content, content, frame.Length);
						pictureBuffer.Add(content);
					}
				}
			}
			catch (ThreadAbortException) { }
			catch (Exception err)
			{
				throw new FrameReceivingException(_conString, err);
			}
		}

		/// <summary>
		/// Изменяет статус камера при ошибке получения видео-потока (оповещение об изменении хранится в Note)
		/// </summary>
		protected override void CameraStreamStateChanged(CameraStream.StreamState state, string note)
		{
			// The base handler runs first. An Error state that arrives while the source is not
			// being torn down sets ConnectionError, marks a reconnect as needed and starts
			// ResetCameraSource. The reset runs on a separate background thread because it
			// disposes the same source that raised this event. VideoStreamState is updated for
			// every state.
			base.CameraStreamStateChanged(state, note);

            if (state == StreamState.Error && !isSourceDisconnected)
            {
				try
				{
					Note.CameraStatusChangeNote = note;
					status = ConStatus.ConnectionError;
					_needReconnect = true;
					Thread resetCameraSource = new Thread(ResetCameraSource);
					resetCameraSource.Name = "Source reset thread for camera " + _conString.ip;
					resetCameraSource.IsBackground = true;
					resetCameraSource.Start();
				}
				catch { }
            }
			VideoStreamState = state;
        }
        #endregion
		#region Other configurations
		/// <summary>
		/// Requires administrator level and lets the base class apply its part first. Settings that
		/// are not BSeriesOptions stop there. Each section is applied only when its changed flag is
		/// set, and failures are wrapped in ConfigureVideoException.
		/// </summary>
		public override void ConfigureVideo(Object settings)
		{
            CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator);
            base.ConfigureVideo(settings);
			BSeriesOptions bSeriesOtions = settings as BSeriesOptions;
			if (bSeriesOtions == null)
				return;
			try
			{
                // Active washer settings are either created from the configuration values or
                // saved, depending on WasherIsCreate. Inactive washer settings are deleted.
                if (bSeriesOtions.WasherOptionsChanged)
				{
                    WasherConfiguration = bSeriesOtions.WasherConfiguration;
                    if (bSeriesOtions.WasherIsActive)
                    {
                        if (bSeriesOtions.WasherIsCreate)
                            CreateNewWasherOptions(WasherConfiguration.NumP, WasherConfiguration.WasherDelay, WasherConfiguration.WasherDuration, WasherConfiguration.WasherQuanto, WasherConfiguration.WasherInterval, WasherConfiguration.BrushDelay, WasherConfiguration.BrushDuration);
                        else
                            SaveWasherOptions();
                    }
                    else
                        DellWasherOptions();
                }
                if (bSeriesOtions.SystemOptionsChanged)
                    SetSysConfig(bSeriesOtions.SystemOptions);
                if (bSeriesOtions.ProfilesChanged)
                {
                    // The new profile set replaces the old one and the current profile is chosen
                    // again by the connection's profile key before all profiles are written.
                    profiles = bSeriesOtions.Profiles;
                    profiles.Current = (BSeriesProfile)profiles.GetProfileByKey(_conString.ProfileKey);
                    SetVideoConfigAll(bSeriesOtions.Profiles);
                }
                // Audio changes are applied only when the camera reports audio settings support.
                if (Capabilities.Audio.AudioSettingsSupported && bSeriesOtions.AudioSettings.HasChanges)
                {
                    AudioSettings.Set(bSeriesOtions.AudioSettings, false);
                }

                if (bSeriesOtions.VideoStreamDisplayStateChanged)
                    this.SpecialParams.StreamDisplayState = bSeriesOtions.VideoStreamDisplayState;
                if (bSeriesOtions.ImageCropChanged)
                    this.SpecialParams.IsImageCropEnabled = bSeriesOtions.ImageCrop;
            }
            catch (ThreadAbortException) { }
            catch (Exception err)
            {
                throw new ConfigureVideoException(_conString, err);
            }
        }
        #endregion

        #region Main event
        /// <summary>
        /// Returns false and no form while settings are being changed; any error is wrapped in
        /// GetFormException.
        /// </summary>
        public override bool TryGetForm(SettingsCategory type, out ISettingsChangedNotifier form)
        {
            form = null;
            if (isChangingSettings)
                return false;
            try
            {
                switch (type)
                {
                    case SettingsCategory.ImageOptions:
                        // The model checks run in order: the two megapixel models and
                        // multi-channel cameras use the base form. B130 gets its own form, and
                        // other single-channel cameras get ImageSettingsForm. The B130 check comes
                        // before the channel count, so a B130 gets its own form whatever its
                        // channel count.
                        if (_camModel.In(BCamModels.B900Megapixel) || _camModel.In(BCamModels.B2980Megapixel))
                        {
							return base.TryGetForm(type, out form);
						}						
						if (_camModel.In("B130"))
						{
							B130ImageSettingsForm imageSettingsForm = new B130ImageSettingsForm(this);
							imageSettingsForm.SaveSettingsNeeded += this.SaveSettingsNeeded;
							form = imageSettingsForm;
							return true;
						}
						if (channelNum < 2)
                        {
                            ImageSettingsForm imageSettingsForm = new ImageSettingsForm(this);
                            imageSettingsForm.SaveSettingsNeeded += this.SaveSettingsNeeded;
                            form = imageSettingsForm;
                            return true;
                        }
                        else
						{
							return base.TryGetForm(type, out form);
						}						
					case SettingsCategory.VideoOptions:                        
		                    // The form from the base class is cast to BSeriesVideoSettingsForm and
		                    // marked as megapixel for newer models. True is returned whatever the
		                    // base call returned.
		                    base.TryGetForm(type, out form);
                            ((BSeriesVideoSettingsForm)form).IsMegaPixelCamera = IsNewModel;
                            return true;
                    default:
                        return base.TryGetForm(type, out form);
                }
            }
            catch (Exception err)
            {
                throw new GetFormException(conString, type, err);
            }
        }
        #endregion
    }
}
