/*
 * Applies a list of named setting items to the camera through one method, LoadTemplate, and only
 * for a user at Administrator level. A first pass tags each item with a group prefix chosen by its
 * name and collects the tagged items into a dictionary keyed by that prefix. Up to four passes
 * then copy each group's values onto a freshly cloned or freshly read configuration object and
 * call the matching setters in a fixed order. Network settings come last, followed by an optional
 * reboot and reconnect. After the passes, a change of stream format reconnects the video, and
 * progress and finished events are raised on both the template and file-upload channels.
 */
namespace Peldatro.BDSeries
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	using VideoSource;
	using Peldatro.Camera;
	using Peldatro.RTP;
	using Peldatro.Core;
	using Peldatro.NetworkDeviceInfo;
	using System.Linq;
	using Peldatro.NVR;

	/// <summary>
	/// Native peldatro series video camera
	/// </summary>
	public partial class Camera : BaseCamera, IJointUseElementProvider, ISerializable

	{
		#region Template methods
		/// <summary>
		/// Load settings from template
		/// </summary>
		/// <param name="template"></param>
		/// <returns></returns>
		public override HHERR_CODE LoadTemplate(List<SettingsItemDescription> template)
		{
			// Returns the HHERR_CODE left by the last setter that assigned err, or HHERR_NOERROR
			// when none did. The securityLevel field is asked of the camera only while it is still
			// Unknown, so later calls on the same object reuse the first answer.
			if (securityLevel == UserSecurityLevelType.Unknown)
			{
				securityLevel = GetUserSecurityLevel();
			}

			// Any level other than Administrator throws before any event is raised, before the
			// reconnect event is touched and before any item is tagged or sent.
			if (securityLevel != UserSecurityLevelType.Administrator)
			{
				throw new PermissionRestrictionException(_conString, securityLevel);
			}


			// Clears any earlier signal before work starts, so no stale Set can release a later
			// Wait in this call.
			awaitReconnectEvent.Reset();
			// Holds the last exception caught in a pass. If every pass fails it becomes the inner
			// exception of the final throw, and it stays null if no pass threw.
			Exception templateLoadingException = null;
			// Pass counter for the retry loop. The post-increment in the loop condition leaves it
			// one past the last value checked, which the final failure test relies on.
			int step = 0;
			// Starting at needpolling makes the retry loop run at least once. The loop reads this
			// value as a request for another pass, whether it comes from the catch or from a
			// setter's returned code.
			var err = HHERR_CODE.hherr_code_needpolling;

            // Maps a group prefix such as "Video." to the template items tagged with it, each list
            // kept in template order.
            var dict = new Dictionary<string, List<SettingsItemDescription>>();

            // Progress percentage shared by the progress events. It is set to 30 once items are
            // grouped and rises by 10 at five checkpoints of the first pass only, so it reaches at
            // most 80.
            int i;

            try
            {
                // First pass: each item gets a group prefix chosen only by its name. Names not
                // listed keep whatever groupReal they already carry, so an unknown name with a
                // null groupReal is later dropped, while one with a preset groupReal is still
                // grouped under it. The tag is written onto the caller's items, so the input list
                // is changed as a side effect.
                foreach (var it in template)
                {
                    switch (it.name)
                    {
                        #region IAMVideoSetting

                        // These names go to "Video." and are applied to the cloned settings
                        // container and its BD video settings, not to a separately read camera
                        // configuration.
                        case "Resolution_H264":
                        case "Resolution_MJPEG":
                        case "Resolution_MPEG4":
                        case "Bitrate_H264":
                        case "Bitrate_MPEG4":
                        case "Compression_H264":
                        case "Compression_MPEG4":
                        case "MjpegQfactor": // Качество J-картинки
                        case "RTSPPort": // Порт RTSP
                        case "MjpegHttpPort": // Порт MJGPEG
                        case "CompressionLevel": // Качество кодирования
                        case "AudioFormat": // Аудиокодек
                        case "AudioBitrate": // Битрейт аудио
                        case "AudioMode": // Аудиорежим
                        case "AudioInputGain": // Усиление входного аудиосигнала
                        case "AudioOutputGain": // Усиление выходного аудиосигнала
                        case "FrameSkip": // Пропуск кадров
                        case "Frameskip_H264": // Пропуск кадров H264
                        case "Frameskip_MJPEG": // Пропуск кадров MJPEG
                        case "Frameskip_MPEG4": // Пропуск кадров MPEG4
                        case "FrameRate_H264": // Частота кадров H264
                        case "FrameRate_H264_2": // Частота кадров H264 второго поток
                        case "FrameRate_MJPEG": // Частота кадров MJPEG
                        case "VideoFormat": // Формат видео
                        case "Rotation": // Поворот изображения
                        case "Exposure": // Выдержка
                        case "ManualExposure": // Экспозиция (при ручном режиме)
                        case "ShutterPriority": // Экспозиция (при приоритетном затворе)
                        case "FixedShutter": // Выдержка затвора (при фиксированном затворе)
                        case "MinShutterSpeed": // Мин скорость затвора
                        case "MaxShutterGain": // Мах усиление при макс. скорости затвора
                        case "Video.Contrast": // Контрастность
                        case "WhiteBalance": // Белый баланс
                        case "WhiteBalanceManual": // Красное смешивание (при ручном режиме)
                        case "NoiseReduction": // Шумоподавление 3D
                        case "3DNR": // Power Filter
                        case "IR": // Инфракрасный режим
                        case "Deinterlace": // Деинтерлейсинг
                        case "WBRedGain": // Уровень красного (при ручном режиме)
                        case "WBBlueGain": // Уровень синего (при ручном режиме)
                        case "DigitalZoom": // Коэффициент цифрового увеличения
                        case "Flip": // Отразить вертикально
                        case "Freeze": // Стоп кадр
                        case "2DNR": // Шумоподавление 2D
                        case "Inversion": // Инвертировать цвета
                        case "AutoCalibration": // Автоматическая калибровка IR
                        case "BLC": // Компенсация фоновой засветки кадра
                        case "WDR": // Широкий динамический диапазон
                        case "TvStandart": // Телевизионный стандарт
                        case "RateControl": // Режим битрейта CBR, VBR
                        case "Resolution": // Разрешение
                            it.groupReal = "Video.";
                            break;

                        #endregion

                        #region IAMNetworkOptions
                        // Connection items are applied to a network configuration read fresh from
                        // the camera on each pass, and that group is sent after every other
                        // setter.
                        case "IP":
                        case "Mask":
                        case "Gateway":
                        case "DNS":
                        case "DNS2":
                        case "DHCPOn":
                        case "DDNSOn":
                        case "DDNSProvider":
                        case "DomainName":
                        case "RegName":
                    case "RegPwd":
                    case "WebPort":
                    case "PPPOELogin":
                    case "PPPOEPwd":
                            it.groupReal = "Connection.";
                            break;

                        #endregion

                        #region IAMImageOptions
                        // Image items are written onto the image settings of the cloned container
                        // rather than onto a freshly read object.
                        case "Brightness":
                        case "Contrast":
                        case "Saturation":
                        case "Sharpness":
                        case "Expcomp":
                        case "Hue":
                            it.groupReal = "Image.";
                            break;

                        #endregion

                        #region IAMSysOptions
                        // Both names end up in the same system name field, so when both are
                        // present the one later in the template wins.
                        case "CameraTitle":
                    case "Name":
                            it.groupReal = "System.";
                            break;

                        #endregion

                        #region IAMEmailOptions - MailOptions
                        // Mail items cover alarm flags, two SMTP accounts, server choices per
                        // alarm source and the five best-effort fields for inputs 1 to 4 and
                        // motion.
                        case "MailTamper":
                        case "MailMotion":
                        case "MailInput":
                        case "MailInput2":
                        case "MailInput3":
                        case "MailInput4":
                        case "Sender":
                        case "Receiver":
                        case "SMTPServer":
                        case "SMTPLogin":
                        case "SMTPPwd":
                        case "SMTPPort":
                        case "Receiver2":
                        case "SMTPServer2":
                        case "SMTPLogin2":
                        case "SMTPPwd2":
                        case "SMTPPort2":
                        case "FirstInputServer":
                        case "FirstInputServer2":
                        case "FirstInputServer3":
                        case "FirstInputServer4":
                        case "SecondInputServer":
                        case "FirstMotionServer":
                        case "SecondMotionServer":
                        case "FirstTamperServer":
                        case "SecondTamperServer":
                        case "MailInputBestEffort":
                        case "MailInputPreFrame":
                        case "MailInputPostFrame":
                        case "MailInputEffortDuration":
                        case "MailInputEffortInterval":
                        case "MailInputBestEffort2":
                        case "MailInputPreFrame2":
                        case "MailInputPostFrame2":
                        case "MailInputEffortDuration2":
                        case "MailInputEffortInterval2":
                        case "MailInputBestEffort3":
                        case "MailInputPreFrame3":
                        case "MailInputPostFrame3":
                        case "MailInputEffortDuration3":
                        case "MailInputEffortInterval3":
                        case "MailInputBestEffort4":
                    case "MailInputPreFrame4":
                    case "MailInputPostFrame4":
                    case "MailInputEffortDuration4":
                    case "MailInputEffortInterval4":
                    case "MailMotionBestEffort":
                    case "MailMotionPreFrame":
                    case "MailMotionPostFrame":
                    case "MailMotionEffortDuration":
                    case "MailMotionEffortInterval":
                            it.groupReal = "Mail.";
                            break;
                        #endregion

                        #region IAMUrlOptions - FtpOptions
                        // FTP items mirror the Mail group: alarm flags, two server accounts,
                        // server choices per alarm source and the same best-effort fields.
                        case "FTPTamper":
                        case "FTPMotion":
                        case "FTPInput":
                        case "FTPInput2":
                        case "FTPInput3":
                        case "FTPInput4":
                        case "FTPUrl":
                        case "FTPUser":
                        case "FTPPwd":
                        case "FTPPath":
                        case "FTPPort":
                        case "FTPPassive":
                        case "FTPUrl2":
                        case "FTPUser2":
                        case "FTPPwd2":
                        case "FTPPath2":
                        case "FTPPort2":
                        case "FTPPassive2":
                        case "InputServer":
                        case "InputServer2":
                        case "InputServer3":
                        case "InputServer4":
                        case "MotionServer":
                        case "TamperServer":
                        case "FTPInputBestEffort":
                        case "FTPInputPreFrame":
                        case "FTPInputPostFrame":
                        case "FTPInputEffortDuration":
                        case "FTPInputEffortInterval":
                        case "FTPInputBestEffort2":
                    case "FTPInputPreFrame2":
                    case "FTPInputPostFrame2":
                    case "FTPInputEffortDuration2":
                    case "FTPInputEffortInterval2":
                    case "FTPInputBestEffort3":
                    case "FTPInputPreFrame3":
                    case "FTPInputPostFrame3":
                    case "FTPInputEffortDuration3":
                    case "FTPInputEffortInterval3":
                    case "FTPInputBestEffort4":
                    case "FTPInputPreFrame4":
                    case "FTPInputPostFrame4":
                    case "FTPInputEffortDuration4":
                    case "FTPInputEffortInterval4":
                    case "FTPMotionBestEffort":
                    case "FTPMotionPreFrame":
                    case "FTPMotionPostFrame":
                    case "FTPMotionEffortDuration":
                    case "FTPMotionEffortInterval":
                            it.groupReal = "FTP.";
                            break;
                        #endregion

                        #region IAMTimeOptions
                        // Time items are copied onto a time configuration read fresh from the
                        // camera.
                        case "DateTime":
                        case "NTPServer":
                        case "UpdateInterval":
                        case "SyncSource":
                    case "NTPTimeZone":
                            it.groupReal = "Time.";
                            break;
                        #endregion

                        #region IAMUserData
                        // The single UserList item carries the whole user list as its values
                        // array.
                        case "UserList":
                            it.groupReal = "Users.";
                            break;
                        #endregion

                        #region RTPOptions
                        // RTP items are addresses and port numbers for the video and audio
                        // streams.
                        case "VideoIP":
                        case "AudioIP":
                        case "AudioPort":
                        case "TTL":
                        case "H264Port":
                        case "H264Port2":
                        case "MPEGPort":
                    case "MJPEGPort":
                            it.groupReal = "RTP.";
                            break;
                        #endregion

                        #region BDSeriesOSDOptions
                        // OSD items cover the date, time and title overlays and their colours.
                        case "OSDDate":
                        case "OSDTime":
                        case "OSDTitle":
                        case "OSDBackColor":
                        case "OSDTextColor":
                    case "Title":
                            it.groupReal = "OSD.";
                            break;
                        #endregion

                        #region BDSeriesUPNPOptions
                        // UPNP items are two flags and a friendly name.
                        case "UPNPOn":
                    case "UPNPNATOn":
                    case "UPNPName":
                            it.groupReal = "UPNP.";
                            break;
                        #endregion

                        #region BDSeriesEventOptions
                        // Event items cover input levels, per-source recording, pre-record timing
                        // and the PTZ action per input.
                        case "HighInput":
                        case "HighInput2":
                        case "HighInput3":
                        case "HighInput4":
                        case "HighOutput":
                        case "InputEventEnabled":
                        case "InputEventOutTrigger":
                        case "InputEventRecording":
                        case "InputEventFileName":
                        case "InputEventFileSuffix":
                        case "InputEventMaxFileNumber":
                        case "InputEventEnabled2":
                        case "InputEventOutTrigger2":
                        case "InputEventRecording2":
                        case "InputEventFileName2":
                        case "InputEventFileSuffix2":
                        case "InputEventMaxFileNumber2":
                        case "InputEventEnabled3":
                        case "InputEventOutTrigger3":
                        case "InputEventRecording3":
                        case "InputEventFileName3":
                        case "InputEventFileSuffix3":
                        case "InputEventMaxFileNumber3":
                        case "InputEventEnabled4":
                        case "InputEventOutTrigger4":
                        case "InputEventRecording4":
                        case "InputEventFileName4":
                        case "InputEventFileSuffix4":
                        case "InputEventMaxFileNumber4":
                        case "MotionEventEnabled":
                        case "MotionEventOutTrigger":
                        case "MotionEventRecording":
                        case "MotionEventFileName":
                        case "MotionEventFileSuffix":
                        case "MotionEventMaxFileNumber":
                        case "TamperEventEnabled":
                        case "TamperEventOutTrigger":
                        case "TamperEventRecording":
                        case "TamperEventFileName":
                        case "TamperEventFileSuffix":
                        case "TamperEventMaxFileNumber":
                        case "InputRecordPreTime":
                        case "InputRecordFrameInterval":
                        case "InputRecordPreTime2":
                        case "InputRecordFrameInterval2":
                        case "InputRecordPreTime3":
                        case "InputRecordFrameInterval3":
                        case "InputRecordPreTime4":
                        case "InputRecordFrameInterval4":
                        case "MotionRecordPreTime":
                        case "MotionRecordFrameInterval":
                        case "InputPTZEnabled":
                        case "InputPTZFunction":
                        case "InputPTZLine":
                        case "InputPTZTime":
                        case "InputPTZEnabled2":
                        case "InputPTZFunction2":
                        case "InputPTZLine2":
                    case "InputPTZTime2":
                    case "InputPTZEnabled3":
                    case "InputPTZFunction3":
                    case "InputPTZLine3":
                    case "InputPTZTime3":
                    case "InputPTZEnabled4":
                    case "InputPTZFunction4":
                    case "InputPTZLine4":
                    case "InputPTZTime4":
                            it.groupReal = "Events.";
                            break;
                        // Schedule has its own group because it is applied immediately while the
                        // groups are walked, not in the ordered setter block that follows.
                        case "Schedule":
                            it.groupReal = "Schedule.";
                            break;
                        #endregion

                        // InputTrigMode goes to "Input.", which edits only the first pin of the
                        // input options.
                        case "InputTrigMode":
                            it.groupReal = "Input.";
                            break;

                    }
                }

                // Progress starts at 0 on both channels; the file-upload channel also carries
                // templateName.
                OnTemplateLoadingInProgress(this, 0);
                OnFileUploadInProgress(this, this.templateName, 0);

                // Second pass builds dict: the first item of a group creates its list and later
                // ones append, so each group keeps template order. Items whose groupReal is still
                // null are skipped.
                foreach (SettingsItemDescription it in template)
                {
                    if (it.groupReal != null)
                    {
                        if (!dict.ContainsKey(it.groupReal))
                        {
                            var list = new List<SettingsItemDescription>();
                            list.Add(it);
                            dict.Add(it.groupReal, list);
                        }
                        else
                            dict[it.groupReal].Add(it);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while tagging or grouping is not retried; it propagates to the caller
                // before anything is sent to the camera and before any finished event.
                err = HHERR_CODE.hherr_code_needpolling;
                throw;
            }



            // Grouping is done, so progress jumps to 30 before the first pass.
            i = 30;
            OnTemplateLoadingInProgress(this, i);
            OnFileUploadInProgress(this, this.templateName, i);

            // Retry loop. The counter is tested before the increment, so passes run with step 1 to
            // 4, and step++ runs even when err already ends the loop. Example: a first pass that
            // succeeds leaves step at 2; four failed passes leave it at 5, since the fifth test
            // sees 4 <= 3 as false.
            while (step++ <= 3 && err == HHERR_CODE.hherr_code_needpolling)
			{

				try
				{
                    // Each pass starts at HHERR_NOERROR. err is then overwritten by setters and by
                    // the catch, so only the last assignment in a pass decides whether another
                    // pass runs.
                    err = HHERR_CODE.HHERR_NOERROR;
                    // Each pass clones currentSettings afresh, so a retry never starts from the
                    // half-edited copy of a failed pass. Video and image edits go to this clone
                    // and its sub-objects.
                    var settings_copy = (BDSettingsContainer)currentSettings.Clone();
                    var settings_video_copy = settings_copy.BDVideoSettings;

					// Each group has a configuration variable and a flag. The object is fetched or
					// taken from the clone while the groups are walked, and the flag, raised only
					// when that object is non-null, decides whether its setter runs after the
					// walk.
					var NeedVideoSettingsUpdate = false;

					var networkOptions = (IAMNetworkOptions)null;
					var NeedNetworkOptionsUpdate = false;

					// The explicit cast throws InvalidCastException if ImageSettings holds an
					// unrelated type, which the pass catch turns into a retry. A null passes the
					// cast and makes the Image group do nothing.
					var option_imagesettings = (Peldatro.BDSeries.BDSeriesImageSettings)settings_copy.ImageSettings;
					var option_NeedImageOptionsUpdate = false;

					var sysoptions = (IAMSysOptions)null;
					var NeedSysOptionsUpdate = false;

					var mailoptions = (MailOptions)null;
					var NeedMailOptionsUpdate = false;

					var ftpoptions = (FtpOptions)null;
					var NeedFtpOptionsUpdate = false;

					var rtpOptions = (RTPOptions)null;
					var NeedRtpOptionsUpdate = false;

					var timeOptions = (TimeOptions)null;
					var NeedTimeOptionsUpdate = false;

					// The user list is read from the camera and then rebuilt in place from the
					// template.
					var userOptions = (List<UserOptions>)null;
					var NeedUserOptionsUpdate = false;

					var OSDOptions = (OSDOptions)null;
                    var NeedOSDOptionsUpdate = false;

					var UPNPOptions = (UPNPOptions)null;
					var NeedUPNPOptionsUpdate = false;

					var eventOptions = (EventIOptions)null;
					var NeedEventOptionsUpdate = false;

					// Input pin options. Unlike the other groups, their flag is raised only when a
					// value actually changes.
					var options = (PinOptions)null;
					var NeedOptionsUpdate = false;

                    // Groups are walked in dictionary order, but apart from Schedule nothing is
                    // sent here. The setters run afterwards in a fixed order, so group order only
                    // decides when SetSchedule is called.
                    foreach (var groupName in dict.Keys)
                    {
                        switch (groupName)
                        {
                            #region IAMVideoSettings

                            case "Video.":

                                // If the clone has no BD video settings, the whole Video group is
                                // skipped, including the fields it would write on settings_copy
                                // itself, and no video update is sent.
                                if (settings_video_copy != null)
                                {
                                    // Параметры экспозиции, передаваемые в камеру
                                    var exposureMode = "";
                                    // The exposure mode and its parameter arrive as separate items
                                    // in any order, so they are collected as text here and
                                    // combined once all items are read.
                                    var fixedShutterSpeed = "";
                                    var fixedMaxShutterSpeed = "";
                                    var fixedMinGainValue = "";

                                    // Параметры экспозиции, передаваемые в камеру
                                    var WhiteBalance_Mode = "";
                                    // White balance mode and gain are likewise collected first and
                                    // combined after the loop.
                                    var WhiteBalance_RB_Gain = "";

                                    // Raised by a VideoFormat item and cleared by any Resolution_
                                    // item, so the last of these in the template decides. Example:
                                    // VideoFormat followed by Resolution_H264 leaves it false;
                                    // Resolution_H264 followed by VideoFormat leaves it true.
                                    var NeedUpdateResolutionRepresentation = false;

                                    foreach (SettingsItemDescription it in dict[groupName])
                                    {
                                        switch (it.name)
                                        {
                                            case "RateControl": // Режим битрейта CBR, VBR
                                                // The text is lowercased and parsed with the
                                                // case-sensitive TryParse overload, so it matches
                                                // only an enum member whose name is exactly that
                                                // lowercase text. On a miss the profile keeps its
                                                // RateControl. it.values[it.selvalIndex] here and
                                                // below throws IndexOutOfRangeException for an index
                                                // outside the array, which fails the pass.
                                                if (Enum.TryParse<VideoSource.RateControl>(it.values[it.selvalIndex].ToLower(), out VideoSource.RateControl ratecontrol))
                                                    settings_video_copy.Profiles.Current.RateControl = ratecontrol;
                                                break;
                                            case "VideoFormat": // Формат видео

                                                // Any value containing "264", such as "H.264",
                                                // selects H264; only the exact text MPEG4 selects
                                                // MPEG4; anything else falls back to MJPEG. The same
                                                // mapping runs again after the retry loop.
                                                if (it.values[it.selvalIndex].Contains("264"))
                                                    settings_video_copy.Profiles.Current.VideoFormat = Peldatro.AudioVideoFormats.StreamFormat.H264;
                                                else if (it.values[it.selvalIndex] == "MPEG4")
                                                    settings_video_copy.Profiles.Current.VideoFormat = Peldatro.AudioVideoFormats.StreamFormat.MPEG4;
                                                else
                                                    settings_video_copy.Profiles.Current.VideoFormat = Peldatro.AudioVideoFormats.StreamFormat.MJPEG;

                                                NeedUpdateResolutionRepresentation = true;
                                                break;

                                            case "Resolution": // Разрешение, которое будет использовано, если не получится определить разрешение, указанное для выбранного формата видео
                                                // The selected text is passed as the first
                                                // constructor argument, with an empty second
                                                // argument.
                                                settings_video_copy.Profiles.Current.Resolution = new BDSeriesVideoResolutionFps(it.values[it.selvalIndex], "");
                                                break;

                                            case "Resolution_H264": // Разрешение RESOLUTION рекомендуется применять к потоку H.264, MPEG4 или MJPEG
                                                // An explicit per-format resolution cancels the
                                                // derived one that would be computed after the loop.
                                                settings_copy.ResolutionRepresentation_H264 = it.values[it.selvalIndex];
                                                NeedUpdateResolutionRepresentation = false;
                                                break;
                                            case "Resolution_MJPEG":
                                                settings_copy.ResolutionRepresentation_MJPEG = it.values[it.selvalIndex];
                                                NeedUpdateResolutionRepresentation = false;
                                                break;
                                            case "Resolution_MPEG4":
                                                settings_copy.ResolutionRepresentation_MPEG4 = it.values[it.selvalIndex];
                                                NeedUpdateResolutionRepresentation = false;
                                                break;

                                            case "CompressionLevel":
                                                // Stores the index of the selected entry, not its
                                                // text; for example, the third entry gives 2.
                                                // Convert.ToUInt32 throws OverflowException on a
                                                // negative index, which fails the pass.
                                                settings_copy.CompressionLevel = Convert.ToUInt32(it.selvalIndex);
                                                break;
                                            case "Bitrate_H264":
                                                // Bitrates take the numeric defval rather than a
                                                // list choice. A negative value overflows UInt32 and
                                                // fails the pass.
                                                settings_copy.Bitrate_H264 = Convert.ToUInt32(it.defval);
                                                break;
                                            case "Bitrate_MPEG4":
                                                settings_copy.Bitrate_MPEG4 = Convert.ToUInt32(it.defval);
                                                break;

                                            case "AudioFormat": // Аудиокодек
                                                // Maps the codec name: G726 gives an empty codec
                                                // value, a-law gives alaw, and any other text gives
                                                // ulaw. An AudioBitrate item later in the template
                                                // can overwrite this codec value.
                                                if (it.values[it.selvalIndex] == "G726")
                                                    settings_copy.BDAudioSettings.AudioCodec.Value = "";
                                                else if (it.values[it.selvalIndex] == "a-law")
                                                    settings_copy.BDAudioSettings.AudioCodec.Value = "alaw";
                                                else
                                                    settings_copy.BDAudioSettings.AudioCodec.Value = "ulaw";
                                                break;
                                            case "AudioBitrate": // Битрейт аудио
                                                // The bitrate list mixes codec names and numbers.
                                                // u-law or a-law fixes the bitrate text at 64000 and
                                                // sets the codec; any other entry is copied as the
                                                // bitrate with an empty codec. Because this also
                                                // writes the codec, whichever of AudioFormat and
                                                // AudioBitrate comes later decides it.
                                                if (it.values[it.selvalIndex] == "u-law")
                                                {
                                                    settings_copy.BDAudioSettings.Bitrate.Value = "64000";
                                                    settings_copy.BDAudioSettings.AudioCodec.Value = "ulaw";
                                                }
                                                else if (it.values[it.selvalIndex] == "a-law")
                                                {
                                                    settings_copy.BDAudioSettings.Bitrate.Value = "64000";
                                                    settings_copy.BDAudioSettings.AudioCodec.Value = "alaw";
                                                }
                                                else
                                                {
                                                    settings_copy.BDAudioSettings.Bitrate.Value = it.values[it.selvalIndex];
                                                    settings_copy.BDAudioSettings.AudioCodec.Value = "";
                                                }
                                                break;
                                            case "AudioMode": // Аудиорежим
                                                // Unlike RateControl, this parse ignores case; an
                                                // unmatched name leaves the mode unchanged.
                                                if (Enum.TryParse<Peldatro.Camera.AudioModes>(it.values[it.selvalIndex], true, out Peldatro.Camera.AudioModes audiorate))
                                                    settings_copy.BDAudioSettings.AudioMode.Value = audiorate;
                                                break;
                                            case "AudioInputGain": // Усиление входного аудиосигнала
                                                // The selected text must parse as Int32, otherwise
                                                // FormatException fails the pass; the output gain
                                                // below follows the same rule.
                                                settings_copy.BDAudioSettings.AudioInputGain.Value = Convert.ToInt32(it.values[it.selvalIndex]);
                                                break;
                                            case "AudioOutputGain": // Усиление выходного аудиосигнала
                                                settings_copy.BDAudioSettings.AudioOutputGain.Value = Convert.ToInt32(it.values[it.selvalIndex]);
                                                break;
                                            case "FrameSkip": // Пропуск кадров
                                                // Sets all three formats from defval, while the
                                                // per-format items below use the selected index.
                                                // Whichever item comes later in the template
                                                // overrides the earlier one for its format.
                                                settings_copy.FrameSkip_H264 = it.defval;
                                                settings_copy.FrameSkip_MJPEG = it.defval;
                                                settings_copy.FrameSkip_MPEG4 = it.defval;
                                                break;
                                            case "Frameskip_H264": // Пропуск кадров H264
                                                settings_copy.FrameSkip_H264 = it.selvalIndex;
                                                break;
                                            case "Frameskip_MJPEG": // Пропуск кадров MJPEG
                                                settings_copy.FrameSkip_MJPEG = it.selvalIndex;
                                                break;
                                            case "Frameskip_MPEG4": // Пропуск кадров MPEG4
                                                settings_copy.FrameSkip_MPEG4 = it.selvalIndex;
                                                break;
                                            case "FrameRate_H264": // Частота кадров H264
                                                // Frame rates come straight from defval, one field
                                                // per stream.
                                                settings_copy.FrameRate_h264_1 = it.defval;
                                                break;
                                            case "FrameRate_H264_2": // Частота кадров H264 второго поток
                                                settings_copy.FrameRate_h264_2 = it.defval;
                                                break;
                                            case "FrameRate_MJPEG": // Частота кадров MJPEG
                                                settings_copy.FrameRate_mjpeg = it.defval;
                                                break;
                                            case "Rotation": // Поворот изображения
                                                // Rotation is stored as the selected text.
                                                settings_video_copy.Rotation.Value = it.values[it.selvalIndex];
                                                break;
                                            case "Exposure": // Выдержка
                                                // Only remembered here; the Exposure value is built
                                                // after the loop from this mode and the matching
                                                // parameter.
                                                exposureMode = it.values[it.selvalIndex];
                                                break;
                                            case "ManualExposure": // Экспозиция (при ручном режиме)
                                                // Parameter used only when the mode is manual.
                                                fixedMaxShutterSpeed = it.values[it.selvalIndex];
                                                break;
                                            case "ShutterPriority": // Экспозиция (при приоритетном затворе)
                                                // Parameter used only when the mode is
                                                // shutterpriority.
                                                fixedMinGainValue = it.values[it.selvalIndex];
                                                break;
                                            case "FixedShutter": // Выдержка затвора (при фиксированном затворе)
                                                // Parameter used only when the mode is fixedshutter.
                                                fixedShutterSpeed = it.values[it.selvalIndex];
                                                break;
                                            case "MinShutterSpeed": // Мин скорость затвора
                                                // MinShutterSpeed and MaxShutterGain both write
                                                // Shutter.RequestValue, so the later of the two in
                                                // the template wins.
                                                settings_video_copy.Shutter.RequestValue = it.values[it.selvalIndex];
                                                break;
                                            case "MaxShutterGain": // Мах усиление при макс. скорости затвора
                                                // Keeps only the text after the first slash, so
                                                // "1/30" gives "30". A value without a slash throws
                                                // IndexOutOfRangeException and fails the pass.
                                                settings_video_copy.Shutter.RequestValue = it.values[it.selvalIndex].Split('/')[1];
                                                break;
                                            case "WhiteBalance": // Белый баланс
                                                WhiteBalance_Mode = it.values[it.selvalIndex];
                                                break;
                                            case "WhiteBalanceManual": // Красное смешивание (при ручном режиме)
                                                // The gain comes from defval and is turned into text
                                                // so it can be appended to the mode.
                                                WhiteBalance_RB_Gain = it.defval.ToString();
                                                break;
                                            case "NoiseReduction": // Шумоподавление 3D
                                                // NoiseReduction copies the selected text, while
                                                // 3DNR writes on or off from its checkbox. Both
                                                // target ThreeDNR.Value, so the later item wins.
                                                settings_video_copy.ThreeDNR.Value = it.values[it.selvalIndex];
                                                break;
                                            case "3DNR": // Power Filter
                                                settings_video_copy.ThreeDNR.Value = it.Check ? "on" : "off";
                                                break;
                                            case "IR": // Инфракрасный режим
                                                settings_video_copy.FunctionIR.Value = it.values[it.selvalIndex];
                                                break;
                                            case "BLC": // Компенсация фоновой засветки кадра
                                                // BLC stores the checkbox as a bool, while WDR below
                                                // maps it to on or off text.
                                                settings_video_copy.BLC.Value = it.Check;
                                                break;
                                            case "WDR": // Широкий динамический диапазон
                                                settings_video_copy.FunctionWDR.Value = it.Check ? "on" : "off";
                                                break;
                                            case "WBRedGain": // Уровень красного (при ручном режиме)
                                                // Convert.ToByte throws OverflowException outside
                                                // 0..255, which fails the pass; the blue gain and
                                                // the byte fields below follow the same rule.
                                                settings_video_copy.WBRedGain.Value = Convert.ToByte(it.defval);
                                                break;
                                            case "WBBlueGain": // Уровень синего (при ручном режиме)
                                                settings_video_copy.WBBlueGain.Value = Convert.ToByte(it.defval);
                                                break;
                                            case "Compression_H264":
                                                // Compression stores the selected index, not the
                                                // entry text.
                                                settings_copy.H264Compression = Convert.ToByte(it.selvalIndex);
                                                break;
                                            case "Compression_MPEG4":
                                                settings_copy.Mpeg4Compression = Convert.ToByte(it.selvalIndex);
                                                break;
                                            case "MjpegQfactor": // Качество J-картинки
                                                // The Q factor comes from defval and must fit a
                                                // byte.
                                                settings_copy.MjpegQFactor = Convert.ToByte(it.defval);
                                                break;
                                            case "RTSPPort": // Порт RTSP
                                                // The port must fit UInt16 (0..65535), or the pass
                                                // fails.
                                                settings_copy.RtspPort = Convert.ToUInt16(it.defval);
                                                break;
                                            case "TvStandart": // Телевизионный стандарт
                                                // Only a case-insensitive match of pal selects PAL;
                                                // any other text selects NTSC.
                                                settings_video_copy.TVSystem = it.values[it.selvalIndex].ToString().ToLower() == "pal" ? Peldatro.AudioVideoFormats.TVSystem.PAL : Peldatro.AudioVideoFormats.TVSystem.NTSC;
                                                break;
                                        }
                                    }

                                    // Вычислим представление разрешений для потоков видеоинформации
                                    if (NeedUpdateResolutionRepresentation)
                                    {
                                        // Copies settings_copy.Resolution.Representation into the
                                        // field that matches settings_copy.VideoFormat. At most
                                        // one of the three branches applies because the format
                                        // holds a single value.
                                        if (settings_copy.VideoFormat == Peldatro.AudioVideoFormats.StreamFormat.H264)
                                            settings_copy.ResolutionRepresentation_H264 = settings_copy.Resolution.Representation;
                                        if (settings_copy.VideoFormat == Peldatro.AudioVideoFormats.StreamFormat.MJPEG)
                                            settings_copy.ResolutionRepresentation_MJPEG = settings_copy.Resolution.Representation;
                                        if (settings_copy.VideoFormat == Peldatro.AudioVideoFormats.StreamFormat.MPEG4)
                                            settings_copy.ResolutionRepresentation_MPEG4 = settings_copy.Resolution.Representation;
                                    }


                                    // Builds the Exposure string from the mode and its parameter.
                                    // When no parameter was given, a fixed default text is filled
                                    // in: "100" for fixedshutter and manual, "10" for
                                    // shutterpriority.
                                    if (exposureMode != "")
                                    {
                                        if (exposureMode == "fixedshutter")
                                        {
                                            if (fixedShutterSpeed == "")
                                                fixedShutterSpeed = "100";
                                            // fixedshutter is joined to its parameter without a
                                            // space when CamModel contains BD4070 or BD2070, and
                                            // with one otherwise. Example: FixedShutter 50 gives
                                            // "fixedshutter50" on those models and "fixedshutter
                                            // 50" elsewhere.
                                            settings_video_copy.Exposure.Value = exposureMode + ((CamModel.Contains(BD4070) || CamModel.Contains(BD2070)) ? "" : " ") + fixedShutterSpeed;
                                        }
                                        else if (exposureMode == "manual")
                                        {
                                            if (fixedMaxShutterSpeed == "")
                                                fixedMaxShutterSpeed = "100";
                                            // Manual mode always uses a space separator, on every
                                            // model.
                                            settings_video_copy.Exposure.Value = exposureMode + " " + fixedMaxShutterSpeed;
                                        }
                                        else if (exposureMode == "shutterpriority")
                                        {
                                            if (fixedMinGainValue == "")
                                                fixedMinGainValue = "10";
                                            settings_video_copy.Exposure.Value = exposureMode + " " + fixedMinGainValue;
                                        }
                                        else
                                        {
                                            // Modes other than the three with parameters are sent
                                            // as the bare mode text.
                                            settings_video_copy.Exposure.Value = exposureMode;
                                        }
                                    }

                                    // Обработка случаев, когда в режиме настройки не передается режим, но передаются параметры
                                    // Для последующей обработки в камере
                                    if (fixedShutterSpeed != "" && exposureMode == "" && settings_video_copy.Exposure.Value.Contains("fixedshutter"))
                                        settings_video_copy.Exposure.Value = "fixedshutter" + ((CamModel.Contains(BD4070) || CamModel.Contains(BD2070)) ? "" : " ") + fixedShutterSpeed;

                                    // When a parameter arrives without an Exposure item, it is
                                    // applied to the mode already in the clone's Exposure value,
                                    // matched by substring. Example: a current "manual 100" with
                                    // ManualExposure 200 becomes "manual 200". A parameter whose
                                    // mode is not current is dropped; the fixedshutter case just
                                    // above works the same way, with its model-dependent
                                    // separator.
                                    if (fixedMaxShutterSpeed != "" && exposureMode == "" && settings_video_copy.Exposure.Value.Contains("manual"))
                                        settings_video_copy.Exposure.Value = "manual" + " " + fixedMaxShutterSpeed;

                                    // Same fallback for shutterpriority, joined with a space.
                                    if (fixedMinGainValue != "" && exposureMode == "" && settings_video_copy.Exposure.Value.Contains("shutterpriority"))
                                        settings_video_copy.Exposure.Value = "shutterpriority" + " " + fixedMinGainValue;

                                    // Builds the white balance string. A mode other than manual is
                                    // sent bare. If only a gain arrives and the clone's current
                                    // value contains manual, the value becomes "manual" plus the
                                    // new gain.
                                    if (WhiteBalance_Mode != "")
                                    {
                                        // Manual white balance appends the gain text straight to
                                        // the mode with no separator, so gain 6 gives "manual6".
                                        if (WhiteBalance_Mode == "manual")
                                        {
                                            // Корректировка случая, когда значения усиления не передается камерой в случае ручного баланса белого на моделях BD3070
                                            if (WhiteBalance_RB_Gain == "" && CamModel.Contains(BD3070))
                                                WhiteBalance_RB_Gain = "6";

                                            // When CamModel contains BD3070 and no gain was given,
                                            // the gain text "6" is filled in just above; on other
                                            // models an empty gain leaves just "manual".
                                            settings_video_copy.WhiteBalance.Value = WhiteBalance_Mode + WhiteBalance_RB_Gain;
                                        }
                                        else
                                        {
                                            settings_video_copy.WhiteBalance.Value = WhiteBalance_Mode;
                                        }
                                    }

                                    // Обработка случаев, когда в режиме настройки не передается режим, но передаются параметры
                                    // Для последующей обработки в камере
                                    if (WhiteBalance_RB_Gain != "" && WhiteBalance_Mode == "" && settings_video_copy.WhiteBalance.Value.Contains("manual"))
                                        settings_video_copy.WhiteBalance.Value = "manual" + WhiteBalance_RB_Gain;


                                    // Raised whenever the video settings exist, even if no item
                                    // matched a case, so SetVideoSettings runs for any non-empty
                                    // Video group.
                                    NeedVideoSettingsUpdate = true;
                                }

                                break;
                            #endregion

                            #region IAMNetworkOptions
                            case "Connection.":
                                // Read from the camera on each pass; a null result skips the
                                // group, and no network change is sent.
                                networkOptions = GetNetworkConfig();

                                if (networkOptions != null)
                                {
                                    foreach (SettingsItemDescription it in dict[groupName])
                                    {
                                        switch (it.name)
                                        {
                                            // Text fields come from defstrval, flags from Check
                                            // and the provider from the selected list entry.
                                            case "IP": networkOptions.IP = it.defstrval; break;
                                            case "Mask": networkOptions.Subnet = it.defstrval; break;
                                            case "Gateway": networkOptions.Gateway = it.defstrval; break;
                                            case "DNS": networkOptions.DNS = it.defstrval; break;
                                            case "DNS2": networkOptions.DNS = it.defstrval; break;
                                            case "DHCPOn": networkOptions.DHCPOn = it.Check; break;
                                            case "DDNSOn": networkOptions.DDNSOn = it.Check; break;
                                            case "DDNSProvider": networkOptions.DDNSProvider = it.values[it.selvalIndex]; break;
                                            case "DomainName": networkOptions.DDNSDomainName = it.defstrval; break;
                                            case "RegName": networkOptions.DDNSRegname = it.defstrval; break;
                                            case "RegPwd": networkOptions.DDNSPass = it.defstrval; break;
                                            case "PPPOELogin": networkOptions.PPPOELogin = it.defstrval; break;
                                            case "PPPOEPwd": networkOptions.PPPOEPwd = it.defstrval; break;
                                            case "WebPort":
                                                // The web port must fit UInt16, or the pass fails.
                                                networkOptions.WebPort = Convert.ToUInt16(it.defval);
                                                break;
                                        }
                                    }
                                    // Raising this flag routes the pass through the network, wait
                                    // and reconnect block at the end.
                                    NeedNetworkOptionsUpdate = true;
                                }

                                break;
                            #endregion

                            #region IAMImageOptions

                            case "Image.":

                                // A null image settings object from the cast leaves the flag down,
                                // and SetImageSettings is not called.
                                if (option_imagesettings != null)
                                {
                                    foreach (SettingsItemDescription it in dict[groupName])
                                    {
                                        switch (it.name)
                                        {
                                            // All six image values come from defval as Int32;
                                            // Saturation is stored as ColorLevel.
                                            case "Brightness": option_imagesettings.Brightness.Value = Convert.ToInt32(it.defval); break;
                                            case "Contrast": option_imagesettings.Contrast.Value = Convert.ToInt32(it.defval); break;
                                            case "Saturation": option_imagesettings.ColorLevel.Value = Convert.ToInt32(it.defval); break;
                                            case "Sharpness": option_imagesettings.Sharpness.Value = Convert.ToInt32(it.defval); break;
                                            case "Expcomp": option_imagesettings.ExposureCompensation.Value = Convert.ToInt32(it.defval); break;
                                            case "Hue": option_imagesettings.Hue.Value = Convert.ToInt32(it.defval); break;
                                        }
                                    }

                                    option_NeedImageOptionsUpdate = true;
                                }
                                break;
                            #endregion

                            #region IAMSystemOptions
                            case "System.":
                                // System options are read fresh from the camera; a null result
                                // skips the group.
                                sysoptions = GetSysConfig();

                                if (sysoptions != null)
                                {
                                    foreach (SettingsItemDescription it in dict[groupName])
                                    {
                                        switch (it.name)
                                        {
                                            case "Name":
                                            case "CameraTitle":
                                                sysoptions.SysName = it.defstrval;
                                                break;
                                        }
                                    }

                                    NeedSysOptionsUpdate = true;
                                }

                                break;
                            #endregion

                            #region IAMEmailOptions - MailOptions
                            case "Mail.":

                                // Mail options are read fresh from the camera on each pass; a null
                                // result skips the group.
                                mailoptions = GetMailConfig();

                                if (mailoptions != null)
                                {
                                    foreach (SettingsItemDescription it in dict[groupName])
                                    {
                                        switch (it.name)
                                        {
                                            // Alarm flags come from Check, addresses and
                                            // credentials from defstrval, and ports from defval as
                                            // UInt16.
                                            case "MailTamper": mailoptions.TamperAlarm = it.Check; break;
                                            case "MailMotion": mailoptions.MotionAlarm = it.Check; break;
                                            case "MailInput": mailoptions.InputAlarm = it.Check; break;
                                            case "MailInput2": mailoptions.InputAlarm2 = it.Check; break;
                                            case "MailInput3": mailoptions.InputAlarm3 = it.Check; break;
                                            case "MailInput4": mailoptions.InputAlarm4 = it.Check; break;
                                            case "Sender": mailoptions.FromMailAddress = it.defstrval; break;
                                            case "Receiver": mailoptions.ToMailAddress = it.defstrval; break;
                                            case "SMTPServer": mailoptions.MailServer = it.defstrval; break;
                                            case "SMTPLogin": mailoptions.MailLogin = it.defstrval; break;
                                            case "SMTPPwd": mailoptions.MailPwd = it.defstrval; break;
                                            case "SMTPPort": mailoptions.MailPort = Convert.ToUInt16(it.defval); break;
                                            case "Receiver2": mailoptions.ToMailAddress2 = it.defstrval; break;
                                            case "SMTPServer2": mailoptions.MailServer2 = it.defstrval; break;
                                            case "SMTPLogin2": mailoptions.MailLogin2 = it.defstrval; break;
                                            case "SMTPPwd2": mailoptions.MailPwd2 = it.defstrval; break;
                                            case "SMTPPort2": mailoptions.MailPort2 = Convert.ToUInt16(it.defval); break;
                                            
                                            // Server choices are stored one-based: the first list
                                            // entry (index 0) becomes 1. The FTP group stores its
                                            // server choices zero-based.
                                            case "FirstInputServer": mailoptions.FirstInputServer = Convert.ToByte(it.selvalIndex + 1); break;
                                            case "FirstInputServer2": mailoptions.FirstInputServer2 = Convert.ToByte(it.selvalIndex + 1); break;
                                            case "FirstInputServer3": mailoptions.FirstInputServer3 = Convert.ToByte(it.selvalIndex + 1); break;
                                            case "FirstInputServer4": mailoptions.FirstInputServer4 = Convert.ToByte(it.selvalIndex + 1); break;
                                            case "SecondInputServer": mailoptions.SecondInputServer = Convert.ToByte(it.selvalIndex + 1); break;

                                            case "FirstTamperServer": mailoptions.FirstTamperServer = Convert.ToByte(it.selvalIndex + 1); break;
                                            case "SecondTamperServer": mailoptions.SecondTamperServer = Convert.ToByte(it.selvalIndex + 1); break;

                                            case "FirstMotionServer": mailoptions.FirstMotionServer = Convert.ToByte(it.selvalIndex + 1); break;
                                            case "SecondMotionServer": mailoptions.SecondMotionServer = Convert.ToByte(it.selvalIndex + 1); break;

                                            // Each alarm source (inputs 1 to 4 and motion) has the
                                            // same five fields: a best-effort flag from Check,
                                            // pre-frame, post-frame and interval as bytes from
                                            // defval, and duration as Int32.
                                            case "MailInputBestEffort": mailoptions.InputBestEffort = it.Check; break;
                                            case "MailInputPreFrame": mailoptions.InputPreFrame = Convert.ToByte(it.defval); break;
                                            case "MailInputPostFrame": mailoptions.InputPostFrame = Convert.ToByte(it.defval); break;
                                            case "MailInputEffortDuration": mailoptions.InputEffortDuration = Convert.ToInt32(it.defval); break;
                                            case "MailInputEffortInterval": mailoptions.InputEffortInterval = Convert.ToByte(it.defval); break;

                                            case "MailInputBestEffort2": mailoptions.InputBestEffort2 = it.Check; break;
                                            case "MailInputPreFrame2": mailoptions.InputPreFrame2 = Convert.ToByte(it.defval); break;
                                            case "MailInputPostFrame2": mailoptions.InputPostFrame2 = Convert.ToByte(it.defval); break;
                                            case "MailInputEffortDuration2": mailoptions.InputEffortDuration2 = Convert.ToInt32(it.defval); break;
                                            case "MailInputEffortInterval2": mailoptions.InputEffortInterval2 = Convert.ToByte(it.defval); break;

                                            case "MailInputBestEffort3": mailoptions.InputBestEffort3 = it.Check; break;
                                            case "MailInputPreFrame3": mailoptions.InputPreFrame3 = Convert.ToByte(it.defval); break;
                                            case "MailInputPostFrame3": mailoptions.InputPostFrame3 = Convert.ToByte(it.defval); break;
                                            case "MailInputEffortDuration3": mailoptions.InputEffortDuration3 = Convert.ToInt32(it.defval); break;
                                            case "MailInputEffortInterval3": mailoptions.InputEffortInterval3 = Convert.ToByte(it.defval); break;

                                            case "MailInputBestEffort4": mailoptions.InputBestEffort4 = it.Check; break;
                                            case "MailInputPreFrame4": mailoptions.InputPreFrame4 = Convert.ToByte(it.defval); break;
                                            case "MailInputPostFrame4": mailoptions.InputPostFrame4 = Convert.ToByte(it.defval); break;
                                            case "MailInputEffortDuration4": mailoptions.InputEffortDuration4 = Convert.ToInt32(it.defval); break;
                                            case "MailInputEffortInterval4": mailoptions.InputEffortInterval4 = Convert.ToByte(it.defval); break;

                                            case "MailMotionBestEffort": mailoptions.MotionBestEffort = it.Check; break;
                                            case "MailMotionPreFrame": mailoptions.MotionPreFrame = Convert.ToByte(it.defval); break;
                                            case "MailMotionPostFrame": mailoptions.MotionPostFrame = Convert.ToByte(it.defval); break;
                                            case "MailMotionEffortDuration": mailoptions.MotionEffortDuration = Convert.ToInt32(it.defval); break;
                                            case "MailMotionEffortInterval": mailoptions.MotionEffortInterval = Convert.ToByte(it.defval); break;
                                        };
                                    }

                                    NeedMailOptionsUpdate = true;
                                }

                                break;
                            #endregion

                            #region IAMUrlOptions - FtpOptions
                            case "FTP.":

                                    // FTP options are read fresh from the camera on each pass; a
                                    // null result skips the group.
                                    ftpoptions = GetFTPConfig();

                                if (ftpoptions != null)
                                {
                                    foreach (SettingsItemDescription it in dict[groupName])
                                    {
                                        switch (it.name)
                                        {
                                            case "FTPTamper": ftpoptions.TamperAlarm = it.Check; break;
                                            case "FTPMotion": ftpoptions.MotionAlarm = it.Check; break;
                                            case "FTPInput": ftpoptions.InputAlarm = it.Check; break;
                                            case "FTPInput2": ftpoptions.InputAlarm2 = it.Check; break;
                                            case "FTPInput3": ftpoptions.InputAlarm3 = it.Check; break;
                                            case "FTPInput4": ftpoptions.InputAlarm4 = it.Check; break;
                                            case "FTPUrl": ftpoptions.FTPAddress = it.defstrval; break;
                                            case "FTPUser": ftpoptions.FTPLogin = it.defstrval; break;
                                            case "FTPPwd": ftpoptions.FTPPassword = it.defstrval; break;
                                            case "FTPPath": ftpoptions.FTPPath = it.defstrval; break;
                                            // Both FTP ports must fit UInt16, or the pass fails.
                                            case "FTPPort": ftpoptions.FTPPort = Convert.ToUInt16(it.defval); break;
                                            case "FTPPassive": ftpoptions.FTPPassive = it.Check; break;
                                            case "FTPUrl2": ftpoptions.FTPAddress2 = it.defstrval; break;
                                            case "FTPUser2": ftpoptions.FTPLogin2 = it.defstrval; break;
                                            case "FTPPwd2": ftpoptions.FTPPassword2 = it.defstrval; break;
                                            case "FTPPath2": ftpoptions.FTPPath2 = it.defstrval; break;
                                            case "FTPPort2": ftpoptions.FTPPort2 = Convert.ToUInt16(it.defval); break;
                                            case "FTPPassive2": ftpoptions.FTPPassive2 = it.Check; break;
                                            // Server choices here keep the zero-based index,
                                            // unlike the Mail group.
                                            case "InputServer": ftpoptions.InputServer = Convert.ToByte(it.selvalIndex); break;
                                            case "InputServer2": ftpoptions.InputServer2 = Convert.ToByte(it.selvalIndex); break;
                                            case "InputServer3": ftpoptions.InputServer3 = Convert.ToByte(it.selvalIndex); break;
                                            case "InputServer4": ftpoptions.InputServer4 = Convert.ToByte(it.selvalIndex); break;
                                            case "MotionServer": ftpoptions.MotionServer = Convert.ToByte(it.selvalIndex); break;
                                            case "TamperServer": ftpoptions.TamperServer = Convert.ToByte(it.selvalIndex); break;

                                            // The best-effort fields follow the same five-field
                                            // pattern and conversions as in the Mail group.
                                            case "FTPInputBestEffort": ftpoptions.InputBestEffort = it.Check; break;
                                            case "FTPInputPreFrame": ftpoptions.InputPreFrame = Convert.ToByte(it.defval); break;
                                            case "FTPInputPostFrame": ftpoptions.InputPostFrame = Convert.ToByte(it.defval); break;
                                            case "FTPInputEffortDuration": ftpoptions.InputEffortDuration = Convert.ToInt32(it.defval); break;
                                            case "FTPInputEffortInterval": ftpoptions.InputEffortInterval = Convert.ToByte(it.defval); break;

                                            case "FTPInputBestEffort2": ftpoptions.InputBestEffort2 = it.Check; break;
                                            case "FTPInputPreFrame2": ftpoptions.InputPreFrame2 = Convert.ToByte(it.defval); break;
                                            case "FTPInputPostFrame2": ftpoptions.InputPostFrame2 = Convert.ToByte(it.defval); break;
                                            case "FTPInputEffortDuration2": ftpoptions.InputEffortDuration2 = Convert.ToInt32(it.defval); break;
                                            case "FTPInputEffortInterval2": ftpoptions.InputEffortInterval2 = Convert.ToByte(it.defval); break;

                                            case "FTPInputBestEffort3": ftpoptions.InputBestEffort3 = it.Check; break;
                                            case "FTPInputPreFrame3": ftpoptions.InputPreFrame3 = Convert.ToByte(it.defval); break;
                                            case "FTPInputPostFrame3": ftpoptions.InputPostFrame3 = Convert.ToByte(it.defval); break;
                                            case "FTPInputEffortDuration3": ftpoptions.InputEffortDuration3 = Convert.ToInt32(it.defval); break;
                                            case "FTPInputEffortInterval3": ftpoptions.InputEffortInterval3 = Convert.ToByte(it.defval); break;

                                            case "FTPInputBestEffort4": ftpoptions.InputBestEffort4 = it.Check; break;
                                            case "FTPInputPreFrame4": ftpoptions.InputPreFrame4 = Convert.ToByte(it.defval); break;
                                            case "FTPInputPostFrame4": ftpoptions.InputPostFrame4 = Convert.ToByte(it.defval); break;
                                            case "FTPInputEffortDuration4": ftpoptions.InputEffortDuration4 = Convert.ToInt32(it.defval); break;
                                            case "FTPInputEffortInterval4": ftpoptions.InputEffortInterval4 = Convert.ToByte(it.defval); break;

                                            case "FTPMotionBestEffort": ftpoptions.MotionBestEffort = it.Check; break;
                                            case "FTPMotionPreFrame": ftpoptions.MotionPreFrame = Convert.ToByte(it.defval); break;
                                            case "FTPMotionPostFrame": ftpoptions.MotionPostFrame = Convert.ToByte(it.defval); break;
                                            case "FTPMotionEffortDuration": ftpoptions.MotionEffortDuration = Convert.ToInt32(it.defval); break;
                                            case "FTPMotionEffortInterval": ftpoptions.MotionEffortInterval = Convert.ToByte(it.defval); break;
                                        };
                                    }

                                    NeedFtpOptionsUpdate = true;
                                }

                                break;
                            #endregion

                            #region IAMTimeOptions
                            case "Time.":

                                // Time options are read fresh from the camera on each pass; a null
                                // result skips the group.
                                timeOptions = GetTimeConfig();

                                if (timeOptions != null)
                                {
                                    foreach (SettingsItemDescription it in dict[groupName])
                                    {
                                        switch (it.name)
                                        {
                                            // Parsed by Convert.ToDateTime under the current
                                            // culture; a string it cannot parse throws
                                            // FormatException and fails the pass.
                                            case "DateTime": timeOptions.SysTime = Convert.ToDateTime(it.defstrval); break;
                                            case "NTPServer": timeOptions.NTPServer = it.defstrval; break;
                                            // Interval, sync source and time zone are stored as
                                            // the selected list text.
                                            case "UpdateInterval": timeOptions.UpdateInterval = it.values[it.selvalIndex]; break;
                                            case "SyncSource": timeOptions.SyncSource = it.values[it.selvalIndex]; break;
                                            case "NTPTimeZone": timeOptions.TimeZone = it.values[it.selvalIndex]; break;
                                        }
                                    }
                                    NeedTimeOptionsUpdate = true;
                                }

                                break;
                            #endregion

                            #region IAMUserData
                            case "Users.":

                                // The user list is read fresh from the camera on each pass; a null
                                // result skips the group.
                                userOptions = GetUserConfig();

                                if (userOptions != null)
                                {
                                    foreach (SettingsItemDescription it in dict[groupName])
                                    {
                                        if (it.name == "UserList")
                                        {
                                            // The template's list replaces the camera's list
                                            // entirely, so users not in the template are dropped.
                                            userOptions.Clear();

                                            int count = 10;
                                            // At most 10 entries are read: 12 values keep the
                                            // first 10, and 3 values keep all 3.
                                            count = Math.Min(count, it.values.Length);
                                            for (int index = 0; index < count; index++)
                                            {
                                                var userOpt = new UserOptions();
                                                // Each entry has the form name:password:level, so
                                                // "op:x:2" gives Username op, Password x and Level
                                                // 2. Fewer than three parts throw
                                                // IndexOutOfRangeException, and a third part that is
                                                // not an integer throws FormatException; either
                                                // fails the pass.
                                                string[] news = it.values[index].Split(':');
                                                userOpt.Username = news[0];
                                                userOpt.Password = news[1];
                                                userOpt.Level = Convert.ToInt32(news[2]);
                                                userOptions.Add(userOpt);
                                            }
                                        }
                                    }

                                    NeedUserOptionsUpdate = true;
                                }

                                break;
                            #endregion

                            #region RTPOptions
                            case "RTP.":
                                // RTP options are read fresh from the camera on each pass; a null
                                // result skips the group.
                                rtpOptions = GetRTPConfig();

                                if (rtpOptions != null)
                                {
                                    foreach (SettingsItemDescription it in dict[groupName])
                                    {
                                        switch (it.name)
                                        {
                                            case "VideoIP": rtpOptions.VideoIP = it.defstrval; break;
                                            case "AudioIP": rtpOptions.AudioIP = it.defstrval; break;
                                            // Port and TTL values come from defval and must fit
                                            // UInt16, or the pass fails.
                                            case "AudioPort": rtpOptions.AudioPort = Convert.ToUInt16(it.defval); break;
                                            case "TTL": rtpOptions.TTL = Convert.ToUInt16(it.defval); break;
                                            case "H264Port": rtpOptions.H264Port = Convert.ToUInt16(it.defval); break;
                                            case "H264Port2": rtpOptions.H264Port2 = Convert.ToUInt16(it.defval); break;
                                            case "MPEGPort": rtpOptions.MpegPort = Convert.ToUInt16(it.defval); break;
                                            case "MJPEGPort": rtpOptions.MjpegPort = Convert.ToUInt16(it.defval); break;
                                        }
                                    }

                                    NeedRtpOptionsUpdate = true;
                                }
                                break;
                            #endregion

                            #region BDSeriesOSDOptions
                            case "OSD.":
                                // OSD options are read fresh from the camera on each pass; a null
                                // result skips the group.
                                OSDOptions = GetNOSDConfig();

                                if (OSDOptions != null)
                                {
                                    foreach (SettingsItemDescription it in dict[groupName])
                                    {
                                        switch (it.name)
                                        {
                                            // Colours are stored as the selected list text, and
                                            // the overlay switches come from Check.
                                            case "OSDBackColor": OSDOptions.BGColor = it.values[it.selvalIndex]; break;
                                            case "OSDTextColor": OSDOptions.Color = it.values[it.selvalIndex]; break;
                                            case "OSDDate": OSDOptions.DateOn = it.Check; break;
                                            case "OSDTime": OSDOptions.ClockOn = it.Check; break;
                                            case "Title": OSDOptions.Text = it.defstrval; break;
                                            case "OSDTitle": OSDOptions.TextOn = it.Check; break;
                                        }
                                    }
                                    NeedOSDOptionsUpdate = true;
                                }
                                break;
                            #endregion

                            #region BDSeriesUPNPOptions
                            case "UPNP.":
                                // UPNP options are read fresh from the camera on each pass; a null
                                // result skips the group.
                                UPNPOptions = GetUPNPConfig();

                                if (UPNPOptions != null)
                                {
                                    foreach (SettingsItemDescription it in dict[groupName])
                                    {
                                        switch (it.name)
                                        {
                                            // The friendly name comes from defstrval.
                                            case "UPNPName": UPNPOptions.FriendlyName = it.defstrval; break;
                                            case "UPNPOn": UPNPOptions.UPNPOn = it.Check; break;
                                            case "UPNPNATOn": UPNPOptions.UPNPOn = it.Check; break;
                                        }
                                    }
                                    NeedUPNPOptionsUpdate = true;
                                }
                                break;
                            #endregion

                            #region BDSeriesEventOptions
                            case "Events.":
                                // Event options are read fresh from the camera on each pass; a
                                // null result skips the group.
                                eventOptions = GetEventConfig();
                                if (eventOptions != null)
                                {
                                    foreach (SettingsItemDescription it in dict[groupName])
                                    {
                                        switch (it.name)
                                        {
                                            // Input and output levels come from the checkboxes.
                                            case "HighInput": eventOptions.HighInput = it.Check; break;
                                            case "HighInput2": eventOptions.HighInput2 = it.Check; break;
                                            case "HighInput3": eventOptions.HighInput3 = it.Check; break;
                                            case "HighInput4": eventOptions.HighInput4 = it.Check; break;
                                            case "HighOutput": eventOptions.HighOutput = it.Check; break;
                                            // Входной сигнал - серверная запись
                                            case "InputEventEnabled": eventOptions.InputOn = it.Check; break;
                                            case "InputEventOutTrigger": eventOptions.InputOutTrigger = it.Check; break;
                                            case "InputEventRecording": eventOptions.InputRecording = it.Check; break;
                                            case "InputEventFileName": eventOptions.InputFile = it.defstrval; break;
                                            // File suffix choices store the zero-based selected
                                            // index.
                                            case "InputEventFileSuffix": eventOptions.InputSuffix = Convert.ToByte(it.selvalIndex); break;
                                            // The maximum file count comes from defval as UInt32,
                                            // so a negative value fails the pass.
                                            case "InputEventMaxFileNumber": eventOptions.InputMaxNubmer = Convert.ToUInt32(it.defval); break;
                                            case "InputEventEnabled2": eventOptions.InputOn2 = it.Check; break;
                                            case "InputEventOutTrigger2": eventOptions.InputOutTrigger2 = it.Check; break;
                                            case "InputEventRecording2": eventOptions.InputRecording2 = it.Check; break;
                                            case "InputEventFileName2": eventOptions.InputFile2 = it.defstrval; break;
                                            case "InputEventFileSuffix2": eventOptions.InputSuffix2 = Convert.ToByte(it.selvalIndex); break;
                                            case "InputEventMaxFileNumber2": eventOptions.InputMaxNubmer2 = Convert.ToUInt32(it.defval); break;
                                            case "InputEventEnabled3": eventOptions.InputOn3 = it.Check; break;
                                            case "InputEventOutTrigger3": eventOptions.InputOutTrigger3 = it.Check; break;
                                            case "InputEventRecording3": eventOptions.InputRecording3 = it.Check; break;
                                            case "InputEventFileName3": eventOptions.InputFile3 = it.defstrval; break;
                                            case "InputEventFileSuffix3": eventOptions.InputSuffix3 = Convert.ToByte(it.selvalIndex); break;
                                            case "InputEventMaxFileNumber3": eventOptions.InputMaxNubmer3 = Convert.ToUInt32(it.defval); break;
                                            case "InputEventEnabled4": eventOptions.InputOn4 = it.Check; break;
                                            case "InputEventOutTrigger4": eventOptions.InputOutTrigger4 = it.Check; break;
                                            case "InputEventRecording4": eventOptions.InputRecording4 = it.Check; break;
                                            case "InputEventFileName4": eventOptions.InputFile4 = it.defstrval; break;
                                            case "InputEventFileSuffix4": eventOptions.InputSuffix4 = Convert.ToByte(it.selvalIndex); break;
                                            case "InputEventMaxFileNumber4": eventOptions.InputMaxNubmer4 = Convert.ToUInt32(it.defval); break;
                                            // Детектор перемещений - серверная запись
                                            case "MotionEventEnabled": eventOptions.MotionOn = it.Check; break;
                                            case "MotionEventOutTrigger": eventOptions.MotionOutTrigger = it.Check; break;
                                            case "MotionEventRecording": eventOptions.MotionRecording = it.Check; break;
                                            case "MotionEventFileName": eventOptions.MotionFile = it.defstrval; break;
                                            case "MotionEventFileSuffix": eventOptions.MotionSuffix = Convert.ToByte(it.selvalIndex); break;
                                            case "MotionEventMaxFileNumber": eventOptions.MotionMaxNubmer = Convert.ToUInt32(it.defval); break;
                                            // Детектор закрытия - серверная запись
                                            case "TamperEventEnabled": eventOptions.TamperOn = it.Check; break;
                                            case "TamperEventOutTrigger": eventOptions.TamperOutTrigger = it.Check; break;
                                            case "TamperEventRecording": eventOptions.TamperRecording = it.Check; break;
                                            case "TamperEventFileName": eventOptions.TamperFile = it.defstrval; break;
                                            case "TamperEventFileSuffix": eventOptions.TamperSuffix = Convert.ToByte(it.selvalIndex); break;
                                            case "TamperEventMaxFileNumber": eventOptions.TamperMaxNubmer = Convert.ToUInt32(it.defval); break;
                                            // Входной сигнал
                                            case "InputRecordPreTime": eventOptions.InputRecordPreTime = Convert.ToByte(it.defval); break;
                                            // Frame intervals are stored as defval without
                                            // conversion, while pre-record times must fit a byte.
                                            case "InputRecordFrameInterval": eventOptions.InputRecordFrameInterval = it.defval; break;
                                            case "InputRecordPreTime2": eventOptions.InputRecordPreTime2 = Convert.ToByte(it.defval); break;
                                            case "InputRecordFrameInterval2": eventOptions.InputRecordFrameInterval2 = it.defval; break;
                                            case "InputRecordPreTime3": eventOptions.InputRecordPreTime3 = Convert.ToByte(it.defval); break;
                                            case "InputRecordFrameInterval3": eventOptions.InputRecordFrameInterval3 = it.defval; break;
                                            case "InputRecordPreTime4": eventOptions.InputRecordPreTime4 = Convert.ToByte(it.defval); break;
                                            case "InputRecordFrameInterval4": eventOptions.InputRecordFrameInterval4 = it.defval; break;
                                            // Детектор перемещений
                                            case "MotionRecordPreTime": eventOptions.MotionRecordPreTime = Convert.ToByte(it.defval); break;
                                            case "MotionRecordFrameInterval": eventOptions.MotionRecordFrameInterval = it.defval; break;
                                            // Выходное событие - действие PTZ-команды
                                            case "InputPTZEnabled": eventOptions.InputPTZEnabled = it.Check; break;
                                            // The PTZ function is stored one-based like the Mail
                                            // server choices, so index 0 becomes 1.
                                            case "InputPTZFunction": eventOptions.InputPTZFunction = Convert.ToByte(it.selvalIndex + 1); break;
                                            // The PTZ line comes from defval as UInt32, and the
                                            // time must fit a byte.
                                            case "InputPTZLine": eventOptions.InputPTZLine = Convert.ToUInt32(it.defval); break;
                                            case "InputPTZTime": eventOptions.InputPTZTime = Convert.ToByte(it.defval); break;
                                            case "InputPTZEnabled2": eventOptions.InputPTZEnabled2 = it.Check; break;
                                            case "InputPTZFunction2": eventOptions.InputPTZFunction2 = Convert.ToByte(it.selvalIndex + 1); break;
                                            case "InputPTZLine2": eventOptions.InputPTZLine2 = Convert.ToUInt32(it.defval); break;
                                            case "InputPTZTime2": eventOptions.InputPTZTime2 = Convert.ToByte(it.defval); break;
                                            case "InputPTZEnabled3": eventOptions.InputPTZEnabled3 = it.Check; break;
                                            case "InputPTZFunction3": eventOptions.InputPTZFunction3 = Convert.ToByte(it.selvalIndex + 1); break;
                                            case "InputPTZLine3": eventOptions.InputPTZLine3 = Convert.ToUInt32(it.defval); break;
                                            case "InputPTZTime3": eventOptions.InputPTZTime3 = Convert.ToByte(it.defval); break;
                                            case "InputPTZEnabled4": eventOptions.InputPTZEnabled4 = it.Check; break;
                                            case "InputPTZFunction4": eventOptions.InputPTZFunction4 = Convert.ToByte(it.selvalIndex + 1); break;
                                            case "InputPTZLine4": eventOptions.InputPTZLine4 = Convert.ToUInt32(it.defval); break;
                                            case "InputPTZTime4": eventOptions.InputPTZTime4 = Convert.ToByte(it.defval); break;
                                        }
                                    }
                                    NeedEventOptionsUpdate = true;
                                }
                                break;
                            #endregion
                            case "Schedule.":
                                // SetSchedule runs right here, before the ordered setter block.
                                // varObj must hold a CamSchedule or the cast throws
                                // InvalidCastException. Any later setter that assigns err in this
                                // pass overwrites this result.
                                foreach (SettingsItemDescription it in dict[groupName])
                                {
                                    if (it.name == "Schedule") err = SetSchedule((CamSchedule)it.varObj);
                                }

                                break;
                            // Input options are read with a null argument on every pass and used
                            // without a null check, so a null result throws NullReferenceException
                            // and fails the pass.
                            case "Input.":

                                // Получили перечень настроек
                                options = GetInputOptions(null);

                                foreach (SettingsItemDescription it in dict[groupName])
                                {

                                    if (it.name == "InputTrigMode")
                                    {
                                        // A defval above 0 means NormalOpen; 0 or below means
                                        // NormalClosed. This applies to the first pin only.
                                        PinNormalState normalState = (it.defval > 0) ? PinNormalState.NormalOpen : PinNormalState.NormalClosed;
                                        // The flag is raised only on a change: a pin already
                                        // NormalOpen with defval 1 sends nothing.
                                        if (options.Pins[0].NormalState != normalState)
                                        {
                                            options.Pins[0].NormalState = (it.defval > 0) ? PinNormalState.NormalOpen : PinNormalState.NormalClosed;
                                            NeedOptionsUpdate = true;
                                        }
                                    }
                                }
                                break;
                        }
                    }


                    // Progress advances only on the first pass. Retries repeat the work without
                    // moving it, so it never exceeds 80 before the final 100.
                    if (step == 1)
					{
						i += 10;
						OnTemplateLoadingInProgress(this, i);
						OnFileUploadInProgress(this, this.templateName, i);
					}


					// Setters run in this fixed order whatever the template order. The video,
					// image and system setters do not assign err, so only the later setters can
					// make a pass end with needpolling.
					if (NeedVideoSettingsUpdate)
						SetVideoSettings(settings_copy);

					if (option_NeedImageOptionsUpdate)
						SetImageSettings(option_imagesettings);

                    if (NeedSysOptionsUpdate)
						SetSysConfig(sysoptions);

					if (step == 1)
					{
						i += 10;
						OnTemplateLoadingInProgress(this, i);
						OnFileUploadInProgress(this, this.templateName, i);
					}

					// Each setter from here on assigns err, so err holds the result of the last
					// one that ran. A needpolling result followed by a later success does not
					// cause a retry.
					if (NeedMailOptionsUpdate)
						err = SetMailConfig(mailoptions);

					if (NeedFtpOptionsUpdate)
						err = SetFTPConfig(ftpoptions);

					if (step == 1)
					{
						i += 10;
						OnTemplateLoadingInProgress(this, i);
						OnFileUploadInProgress(this, this.templateName, i);
					}

					if (NeedTimeOptionsUpdate)
						err = SetTimeConfig(timeOptions);

					if (NeedUserOptionsUpdate)
						err = SetUserConfig(userOptions);

					if (step == 1)
					{
						i += 10;
						OnTemplateLoadingInProgress(this, i);
						OnFileUploadInProgress(this, this.templateName, i);
					}

					if (NeedRtpOptionsUpdate)
						err = SetRTPConfig(rtpOptions);

					if (NeedOSDOptionsUpdate)
						err = SetNOSDConfig(OSDOptions);

					if (NeedUPNPOptionsUpdate)
						err = SetUPNPConfig(UPNPOptions);

					if (NeedEventOptionsUpdate)
						err = SetEventConfig(eventOptions);

					// Sent only when the first pin's normal state actually differed from the
					// template.
					if (NeedOptionsUpdate)
						err = SetInputOptions(options);

					if (step == 1)
					{
						i += 10;
						OnTemplateLoadingInProgress(this, i);
						OnFileUploadInProgress(this, this.templateName, i);
					}

					// Applied after every other setter in the pass and followed by a wait and
					// reconnect, so the earlier setters all run on the existing connection.
					if (NeedNetworkOptionsUpdate)
					{
						// Copy of the connection string taken before the network change.
						var cs = (ConString)conString.Clone();

						// Cleared so that the Wait below is released only by a Set that happens
						// after the new configuration is sent.
						awaitReconnectEvent.Reset();

						// Its return value is not assigned, so the err tested next is the one left
						// by the earlier setters in this pass.
						SetNetworkConfig(networkOptions);

						// Если мы сохранили IP, тогда ждём, пока камера восстановится
						// Дополнительно, необходимо переподключиться и оставить параметры подключения, чтобы получить задержку восстановления работы
						if (err == HHERR_CODE.HHERR_NOERROR)
						{
							// csbuf keeps conString as it stands after SetNetworkConfig. The
							// pre-change copy is put back for the reboot call, and csbuf is
							// restored before the wait and reconnect.
							var csbuf = (ConString)conString.Clone();
							conString = cs;

							// Если необходимо перезагрузить камеру
							if (NeedReboot)
							{
								try
								{
									// The template channel receives -1 rather than a percentage
									// while rebooting; the file-upload channel keeps the current
									// value of i.
									OnTemplateLoadingInProgress(this, -1);
									OnFileUploadInProgress(this, this.templateName, i);
									// Reboot failures are swallowed by the empty catch so the wait
									// and reconnect below still run.
									Reboot(RebootInterval, ConnectInterval, true, true);
								}
								catch { }
							}

							conString = csbuf;
							// Waits on the reconnect event with a 90000 argument, then connects
							// whether or not the event was signalled.
							awaitReconnectEvent.Wait(90000);
							Connect();
							// Cleared so the general reboot block below does not reboot a second
							// time in this pass.
							NeedReboot = false;
						}
					}

					// Если необходимо перезагрузить камеру
					if (NeedReboot)
					{
						// Reached when NeedReboot is still set: no network change was sent, or err
						// was not HHERR_NOERROR so the block above skipped its reboot.
						try
						{
							OnTemplateLoadingInProgress(this, -1);
							OnFileUploadInProgress(this, this.templateName, i);
							// Cleared just before the reboot so only a signal raised after it can
							// end the Wait below.
							awaitReconnectEvent.Reset();
							Reboot(RebootInterval, ConnectInterval, true, true);
						}
						catch { }
						// As above, the connect runs whether or not the event was signalled within
						// the wait.
						awaitReconnectEvent.Wait(90000);
						Connect();
					}

					if (NeedReconnect)
					{
						// When NeedReconnect is set, the session is dropped and reopened with the
						// PullPoint additional function and a 30-second TimeSpan.
						Disconnect();
						ConnectWithAdditionalFunction(Peldatro.Camera.ConnectAdditionalFunction.PullPoint, new TimeSpan(0, 0, 30));
					}
				}
				catch (Exception e)
				{
					// An exception from any step of this pass is kept and turns the pass into a
					// retry instead of propagating. After the fourth failed pass it becomes the
					// inner exception of the final throw.
					templateLoadingException = e;
					err = HHERR_CODE.hherr_code_needpolling;
				}

			}

			// Обработка смены формата потока видеоинформации
			try
			{
                // Runs after the retry loop whether the passes succeeded or not. It compares the
                // template's VideoFormat choice with currentSettings, not with the clones the
                // passes edited, and on a difference stores the new format and reconnects the
                // video stream with a 30-second TimeSpan. Any failure here is wrapped as
                // CameraStreamReceivingException, and no finished event is raised.
                foreach (SettingsItemDescription item in template)
                {
                    if (item.name == "VideoFormat")
                    {
                        Peldatro.AudioVideoFormats.StreamFormat format = Peldatro.AudioVideoFormats.StreamFormat.H264;

                        // Same mapping as in the Video group: "264" anywhere gives H264, exact
                        // MPEG4 gives MPEG4, and anything else gives MJPEG.
                        if (item.values[item.selvalIndex].Contains("264"))
                            format = Peldatro.AudioVideoFormats.StreamFormat.H264;
                        else if (item.values[item.selvalIndex] == "MPEG4")
                            format = Peldatro.AudioVideoFormats.StreamFormat.MPEG4;
                        else
                            format = Peldatro.AudioVideoFormats.StreamFormat.MJPEG;

                        if (currentSettings.VideoFormat != format)
                        {
                            currentSettings.VideoFormat = format;
                            ReconnectVideoStream(new TimeSpan(0, 0, 30));
                        }
                    }
                }
			}
			catch (Exception e) { throw new CameraStreamReceivingException(conString, e); }


			// The template channel receives 100, while the file-upload channel receives i, which
			// is at most 80.
			OnTemplateLoadingInProgress(this, 100);
			OnFileUploadInProgress(this, this.templateName, i);

			// Given the loop arithmetic, err can still be needpolling here only after the fourth
			// failed pass, with step at 5, so the step test always holds in that case.
			if (step > 3 && err == HHERR_CODE.hherr_code_needpolling)
			{
				// Failure is reported on both channels before the throw.
				OnTemplateLoadingFinished(this, false);
				OnFileUploadFinished(this, this.templateName, false);
				throw new CameraTemplateLoadingException(conString, templateLoadingException);
			}


			// Success is reported on both channels, even when err holds a code other than
			// HHERR_NOERROR that is not needpolling.
			OnTemplateLoadingFinished(this, true);
			OnFileUploadFinished(this, this.templateName, true);

			// The caller gets the last code assigned in the final pass, which may come from
			// SetSchedule or any setter that assigns err.
			return err;
		}
		#endregion
	}
}
