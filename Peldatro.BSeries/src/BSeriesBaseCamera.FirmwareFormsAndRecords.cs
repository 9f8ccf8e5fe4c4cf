/*
 * Reads firmware and ActiveX client versions from a B-series device over HTTP. It builds the
 * settings dialogs for date/time, image, video and sensor options, and saves and restores the
 * device-specific parameter record with binary serialization. The static HTTP helpers fill empty
 * credentials on a cloned connection string and wrap every failure in an exception that carries
 * that connection. ReadCameraTypeParameters and WriteCameraTypeParameters each handle the
 * base-class block first and then the specific record on the same stream, so the two must keep
 * that order. FillCamInfo and FillCamInfoSlim read the system config before deriving support
 * functions and protocol defaults, because those depend on the model and firmware that the config
 * supplies.
 */
using Peldatro.AudioVideoFormats;
using Peldatro.BSeries.Support;
using Peldatro.Camera;
using Peldatro.Camera.NetworkSettings;
using Peldatro.Camera.Settings;
using Peldatro.Net;
using Peldatro.RecordFileStreamBase;
using Peldatro.WebSourceView;
using OEMResources;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using VideoSource;
using ConString = VideoSource.ConString;

namespace Peldatro.BSeries
{
    /// <summary> Базовый класс для Peldatro B-серии(все браузерные + mjpeg) </summary>
    public abstract partial class BSeriesBaseCamera : BaseCamera, ISerializable, ITransmittedParameters
    {
        /// <summary>
        /// Метод получения версий KernelVersion и WebVersion через ответ на HTTP-запрос.
        /// </summary>
        /// <param name="conString">ConString</param>
        /// <param name="kernelVersion">Возвращаемае значение KernelVersion</param>
        /// <param name="webVersion">Возвращаемае значение WebVersion</param>
        public static void GetFirmwareVersionByWebWithoutLock(ConString conString, out BSeriesFirmwareVersion kernelVersion, out BSeriesFirmwareVersion webVersion)
        {
            // Both outputs start as the empty firmware marker, so a page missing either version
            // still leaves defined values; each is replaced only after its text passes the regex
            // check.
            kernelVersion = BCamModels.FirmwareEmpty;
            webVersion = BCamModels.FirmwareEmpty;

            // Matches a digit group followed by one or more groups of any single character plus
            // digits, so "1.1.4" or "2-0" both match; IsMatch tests for a match anywhere inside
            // the extracted text, not the whole string.
            Regex versionToMatch = new Regex(@"\d{1,}(.\d{1,}){1,}", RegexOptions.Compiled);
            ConString conStr = (ConString)conString.Clone();
            // Empty login or password are replaced with a fixed default on conStr only, and those
            // values are used both for the request and for the exception message on failure.
            if (string.IsNullOrEmpty(conStr.login))
            {
                conStr.login = "admin";
            }
            if (string.IsNullOrEmpty(conStr.password))
            {
                conStr.password = "admin";
            }
            try
            {
                // The timeout set inside GetWebRequest is overwritten on the next line with three
                // times the per-IP request timeout from NetworkTimeoutAggregator.
                HttpWebRequest request = (HttpWebRequest)HttpSource.GetWebRequest($"http://{conStr.HttpHost}/sysinfo.asp", conStr, true, true, 100000, "GET");
                request.Timeout = NetworkTimeoutAggregator.Default.GetRequestTimeoutByIP(conStr.ip) * 3;
                request.Credentials = new NetworkCredential(conStr.login, conStr.password);
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                string htmlContent = string.Empty;
                using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                {
                    htmlContent = sr.ReadToEnd();
                }

                string tagSearch = "document.outcfg_frm.sys_ver.value='";
                int pos = htmlContent.IndexOf(tagSearch) + tagSearch.Length;
                var versionSubStr = htmlContent.Substring(pos, htmlContent.IndexOf("'", pos) - pos);
                if (versionToMatch.IsMatch(versionSubStr))
                {
                    kernelVersion = new BSeriesFirmwareVersion(versionSubStr);
                }

                // The first place the web version is looked for is the $s("page_ver") assignment,
                // read up to the next double quote; a match there returns at once and skips both
                // HTML fallbacks below.
                tagSearch = "$s(\"page_ver\").value=\"";
                pos = htmlContent.IndexOf(tagSearch) + tagSearch.Length;
                versionSubStr = htmlContent.Substring(pos, htmlContent.IndexOf("\"", pos) - pos);
                if (versionToMatch.IsMatch(versionSubStr))
                {
                    webVersion = new BSeriesFirmwareVersion(versionSubStr);
                    return;
                }

                // Line breaks are removed because "." in these patterns does not cross "\n", so an
                // input element split across lines could not match otherwise.
                string noNewLinesHtmlContent = htmlContent.Replace("\r\n", "");
                // The laWebVersion element is tried before the looser "WEB" label; whichever
                // matches first narrows htmlContent to that fragment, and if neither matches the
                // whole page stays in htmlContent.
                Match match = Regex.Match(noNewLinesHtmlContent, @"laWebVersion"".+value=""\d.+"" />", RegexOptions.None);
                if (match.Success)
                {
                    htmlContent = match.Value;
                }
                else
                {
                    match = Regex.Match(noNewLinesHtmlContent, @"WEB.+value=""\d.+"" />", RegexOptions.None);
                    if (match.Success)
                    {
                        htmlContent = match.Value;
                    }
                }

                // Takes the first value="..." attribute in htmlContent, which is either the
                // matched fragment or the first such attribute anywhere on the page.
                tagSearch = "value=\"";
                pos = htmlContent.IndexOf(tagSearch) + tagSearch.Length;
                versionSubStr = htmlContent.Substring(pos, htmlContent.IndexOf("\"", pos) - pos);
                if (versionToMatch.IsMatch(versionSubStr))
                {
                    webVersion = new BSeriesFirmwareVersion(versionSubStr);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the request, the response read or the substring extraction is
                // rethrown as GetFirmwareHttpException with the credential-filled connection
                // string.
                throw new GetFirmwareHttpException(conStr, ex);
            }
        }

        /// <summary>
        /// Downloads client installer files in turn and scans them line by line for a product name
        /// followed by a backslash. The first probe that completes without an exception ends the
        /// search, even if no version was found in it, and the empty firmware marker is then
        /// returned. An exception is thrown only when every probe failed, and it carries the last
        /// probe's error.
        /// </summary>
        public static BSeriesFirmwareVersion GetActivexVersion(ConString conString)
        {
            if (conString == null)
                throw new ArgumentNullException("conString");

            ConString conStr = (ConString)conString.Clone();
            if (string.IsNullOrEmpty(conStr.login))
            {
                conStr.login = "admin";
            }
            if (string.IsNullOrEmpty(conStr.password))
            {
                conStr.password = "admin";
            }

            // Each key is the file name requested as "{Key}.exe", and each value is the text
            // searched for inside that file; NetVideoX is tried before xdview.
            List<KeyValuePair<string, string>> serchStrings = new List<KeyValuePair<string, string>>();
            serchStrings.Add(new KeyValuePair<string, string>("NetVideoX", "NetVideoX"));
            serchStrings.Add(new KeyValuePair<string, string>("xdview", "XDView"));
            BSeriesFirmwareVersion version = BCamModels.FirmwareEmpty;
            Exception lastException = null;
            foreach (KeyValuePair<string, string> serchString in serchStrings)
            {
                HttpWebRequest request = null;
                WebResponse response = null;
                try
                {
                    request = (HttpWebRequest)HttpSource.GetWebRequest($"http://{conStr.HttpHost}/{serchString.Key}.exe", conStr, true, true, 100000, "GET");
                    // Five times the per-IP timeout is used here, against three for the sysinfo
                    // page, because the whole executable may be streamed before a match is found.
                    request.Timeout = NetworkTimeoutAggregator.Default.GetRequestTimeoutByIP(conStr.ip) * 5;
                    request.Credentials = new NetworkCredential(conStr.login, conStr.password);

                    response = request.GetResponse();
                    StreamReader curResponse = new StreamReader(response.GetResponseStream());
                    while (!curResponse.EndOfStream)
                    {
                        string strLine = curResponse.ReadLine();
                        if (strLine == null)
                            break;

                        if (strLine.Contains(serchString.Value))
                        {
                            int pos = strLine.IndexOf(serchString.Value);
                            // The version is the text from the product name up to the next
                            // backslash; for example "XDView1.2.3\lib" gives "XDView1.2.3". A line
                            // with no backslash after the name gives a negative length and is
                            // skipped.
                            int length = strLine.IndexOf("\\", pos) - pos;
                            if (length < 0)
                                continue;
                            BSeriesFirmwareVersion activexVer = new BSeriesFirmwareVersion(strLine.Substring(pos, length));
                            // An unparsable candidate does not stop the scan; reading continues
                            // with the next line of the same file.
                            if (activexVer.IsParseSuccess)
                            {
                                version = activexVer;
                                lastException = null;
                                break;
                            }
                        }
                    }
                    // Reached once the response has been read to its end without an exception, so
                    // the second file is not requested even if no version was found in the first.
                    lastException = null;
                    break;
                }
                catch (Exception ex)
                {
                    // Only the most recent failure is kept; a later successful probe clears it
                    // again at 162.
                    lastException = ex;
                    continue;
                }
                finally
                {
                    // Runs after success and after failure alike, so each probe's request and
                    // response are released before the next file is requested.
                    if (request != null)
                    {
                        request.Abort();
                    }

                    if (response != null)
                    {
                        response.Close();
                    }
                }
            }

            // Non-null only when the last probe attempted ended in an exception.
            if (lastException != null)
            {
                throw new GetActivexHttpException(conStr, lastException);
            }
            return version;
        }

        /// <summary>
        /// Makes up to three attempts to refresh ActivexVersion. An exception whose chain matches a
        /// WebException with status ConnectFailure is rethrown immediately without further
        /// attempts, and the exception from the third attempt is rethrown as well. Any other
        /// failure on the first or second attempt leads to another try.
        /// </summary>
        public virtual void UpdateActivexVersion()
        {
            Predicate<Exception> connectException = (item) =>
            {
                return item is WebException && ((WebException)item).Status == WebExceptionStatus.ConnectFailure;
            };
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    ActivexVersion = GetActivexVersion(_conString);
                }
                catch (Exception ex)
                {
                    if (i == 2)
                    {
                        throw ex;
                    }
                    if (ex.CheckInnerException(connectException))
                    {
                        throw ex;
                    }
                    continue;
                }
                // Reached only after a successful call, which ends the retry loop.
                break;
            }
        }

        /// <summary>
        /// The base implementation always throws NotImplementedException, so any type that needs
        /// file upload has to override this method.
        /// </summary>
        public virtual void UploadFile(FileInfo fileInfo, CancellationTokenSource cancelSource = null, string requestStr = null)
        {
            throw new NotImplementedException($"Метод {nameof(UploadFile)} не реализован для типа {GetType().Name}.");
        }

        /// <summary>
        /// Sends data only when the argument is a BSettingsContainer whose date/time settings
        /// report changes; any other object, or null, does nothing.
        /// </summary>
        public override void ConfigureVideo(object settings)
        {
            BSettingsContainer newSettings = settings as BSettingsContainer;
            if (newSettings != null)
            {
                try
                {
                    if (newSettings.DateTimeSettings.HasChanges)
                    {
                        this.SendDateTimeSettingsToDevice(newSettings);
                    }
                }
                catch (Exception ex)
                {
                    // A failure while sending date/time settings is wrapped with the connection
                    // string, so the caller sees it as a date/time configuration error.
                    throw new ConfigureDateTimeException(conString, ex);
                }
            }
        }

        /// <summary>
        /// Метод конфигурации входного сенсорного контакта камеры.
        /// </summary>
        public override HHERR_CODE ConfigureSensor(IntPtr parent)
        {
            // Throws PermissionRestrictionException before any dialog is shown unless the user's
            // level is Administrator.
            CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator, true);
            // size holds the result code, which stays HHNET_COM_ERROR when the dialog is
            // cancelled, when nothing changed, or when the thread is aborted.
            HHERR_CODE size = HHERR_CODE.HHNET_COM_ERROR;

            try
            {
                PinOptions currentSensorConfig = GetSensorConfig();
                BSeriesSensorForm form = new BSeriesSensorForm();
                // The form edits a clone, so the Equals test against currentSensorConfig at 259
                // can tell whether the user changed anything.
                form.SensorConfig = (PinOptions)currentSensorConfig.Clone();
                form.SensorOptionsSupport = Peldatro.BSeries.Support.SensorOptionsStandart.Distribute(_camModel);
                form.StartPosition = FormStartPosition.CenterParent;

                // The device is written only when the dialog returns OK and the edited
                // configuration differs from what was read.
                if (form.ShowDialog(Control.FromHandle(parent)) == DialogResult.OK && !form.SensorConfig.Equals(currentSensorConfig))
                {
                    size = SetSensorConfig(form.SensorConfig);
                }

            }
            catch (ThreadAbortException)
            { }
            catch (Exception ex)
            {
                throw new ConfigureSensorException(_conString, ex);
            }

            // A ThreadAbortException is swallowed above, so execution reaches this return with the
            // default error code.
            return size;
        }

        /// <summary>
        /// Returns false without building anything while isChangingSettings is set. Date/time,
        /// image and video categories get forms built here, and every other category is passed to
        /// the base class. Any exception raised while building a form is rethrown as
        /// GetFormException for that category.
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
                    case SettingsCategory.DateTimeOptions:
                        // общие настройки
                        BSettingsContainer container = new BSettingsContainer();
                        container.SaveSettingsNeeded += SaveSettingsNeeded;
                        container.Init(this);
                        FillDateTimeSettings(container);
                        form = container;
                        return true;
                    case SettingsCategory.ImageOptions:
                        // IMG
                        var standartImageOptions = Peldatro.BSeries.Support.ImageOptionsStandart.Distribute(_camModel, FirmwareVersion as BSeriesFirmwareVersion);
                        // Image option limits are chosen by model and firmware, and
                        // maxValueParamImageOptions is passed to the form as an upper bound.
                        form = new BSeriesImageSettingsForm(this, standartImageOptions, maxValueParamImageOptions);
                        form.SaveSettingsNeeded += SaveSettingsNeeded;
                        return true;
                    case SettingsCategory.VideoOptions:
                        // VIDEO
                        BSeriesOptions videoSysOptions = new BSeriesOptions((SysOptions)GetSysConfig(), AudioSettings?.Get(), GetAvaliableProfiles(), SpecialParams.StreamDisplayState, SpecialParams.IsImageCropEnabled, IsOutputSensorSettingSupported || CamModel.In("B2530RZQ-LP") ? outputContactProgramList : null);
                        // Intercom models get AllowedChangeAudioOn set to false, so the form does
                        // not offer to change audio on/off for them.
                        BSeriesVideoSettingsForm videoSettingsForm = new BSeriesVideoSettingsForm(videoSysOptions) { Model = CamModel, AllowedChangeAudioOn = !IsIntercom };

                        if (IsOutputSensorSupported)
                        {
                            videoSettingsForm.OutputContactProgramParams = Peldatro.BSeries.Support.OutputContactProgramStandart.Distribute(specificParams.controllerType, _camModel);
                        }
                        if (isBrushSupported)
                        {
                            // The washer queries run only after GetData has been called on the PTZ
                            // controller with a new, empty DataSet.
                            ptzController.GetData(new DataSet(), this);
                            videoSettingsForm.WasherConfigurationOptions = ptzController.GetWasherConfigurationOptions(this);
                            WasherConfiguration value = ptzController.GetWasherConfiguration(this);
                            // When the device returns no washer configuration, a default is built
                            // from the options and WasherIsCreate is set to mark it as new.
                            if (value == null)
                            {
                                value = new WasherConfiguration(videoSettingsForm.WasherConfigurationOptions);
                                videoSysOptions.WasherIsCreate = true;
                            }
                            videoSysOptions.WasherConfiguration = value;
                            videoSettingsForm.PresetNameList = ptzController.GetPresetNameList(this);
                        }
                        videoSettingsForm.SystemOptionsParameters = BSeries.Support.SystemOptionsStandart.Distribute(_camModel, FirmwareVersion as BSeriesFirmwareVersion);
                        // Find returns null when no profile matches the current profile's key, and
                        // CurrentProfile is then left null.
                        videoSettingsForm.CurrentProfile = (BSeriesProfile)videoSysOptions.Profiles.Find(x => x.ProfileKey == Profiles.Current.ProfileKey);

                        // Загрузка видеокодировок для каждого TVSystemFormat
                        Dictionary<TVSystem, List<VcsListItem>> availableTVandVCS = new Dictionary<TVSystem, List<VcsListItem>>();
                        TVSystem[] formats;
                        // Every TVSystem value is tried when TV system switching is supported;
                        // otherwise only the standard currently set on the device is tried.
                        if (videoSettingsForm.SystemOptionsParameters.TVSystemSupported)
                            formats = (TVSystem[])Enum.GetValues(typeof(TVSystem));
                        else
                            formats = new TVSystem[] { videoSysOptions.SystemOptions.SysStandart };

                        // The main profile's resolution is taken from the profile with key 0
                        // before any list is restricted below; First throws if no profile has that
                        // key, which ends in GetFormException.
                        var mainProfileResolutionOnDevice = ((BSeriesProfile)videoSysOptions.Profiles.Where(i => Convert.ToUInt32(i.ProfileKey) == 0).First()).ProfileOptions.Resolution;

                        foreach (var format in formats)
                        {
                            // Only PAL and NTSC get coding lists; any other enum value is skipped.
                            if (!format.In(TVSystem.PAL, TVSystem.NTSC))
                                continue;
                            availableTVandVCS.Add(format, VideoCodingStandart.CreateVcsListForTVSystem(format, _camModel, (BSeriesFirmwareVersion)FirmwareVersion, videoSysOptions.Profiles.Count));
                        }

                        // ограничиваем доступные разрешения выбранной видеокодировки
                        var currentVcs = availableTVandVCS[videoSysOptions.SystemOptions.SysStandart].Where(item => item.ProfileIndex == 0);
                        foreach (var item in currentVcs)
                        {
                            // Each profile-index-0 entry of the current standard has its
                            // resolution list replaced with the profile's possible resolutions
                            // from the device.
                            RegulateResolutionInVideoCodingStandart(item.VideoCodingStandart, (BSeriesProfile)videoSysOptions.Profiles[item.ProfileIndex]);
                        }

                        // оставляем в списке видеокодировки, соответствующие текущему профилю
                        // (только те, индекс ключа которых совпадает с индексом текущего)
                        currentVcs = currentVcs.Where(item => item.ProfileIndex == Convert.ToInt32(_conString.ProfileKey));
                        videoSettingsForm.VideoCodingParameters = availableTVandVCS;
                        videoSettingsForm.CurentVideoCodingParameters = currentVcs.First().VideoCodingStandart;
                        videoSettingsForm.CurrentMainProfileResolution = mainProfileResolutionOnDevice;
                        videoSettingsForm.IsMegaPixelCamera = true;
                        videoSettingsForm.SaveSettingsNeeded += SaveSettingsNeeded;
                        
                        form = videoSettingsForm;
                        return true;
                }

                // Categories not handled by the switch fall through to the base implementation.
                return base.TryGetForm(type, out form);
            }
            catch (Exception ex)
            {
                throw new GetFormException(conString, type, ex);
            }
        }

        /// <summary>
        /// Replaces a coding standard's resolution list with the profile's comma-separated
        /// PossibleResolution rewritten with semicolons; for example "1920x1080,1280x720" becomes
        /// "1920x1080;1280x720". Nothing happens when the profile list is empty or the lists are
        /// already equal.
        /// </summary>
        private void RegulateResolutionInVideoCodingStandart(VideoCodingStandart vcStandart, BSeriesProfile profile)
        {
            string possibleResolution = profile.ProfileOptions.PossibleResolution;
            if (!string.IsNullOrEmpty(possibleResolution))
            {
                string vcsResolutionList = string.Join(";", possibleResolution.Split(','));
                if (vcStandart.ResolutionAvailable != vcsResolutionList)
                {
                    // переопределяем доступные разрешения для текущего профиля
                    vcStandart.SetValue("resolution", true, vcsResolutionList, 0);
                }
            }
        }

        /// <summary>
        /// Reads the base block first, then the specific record through a custom binder. A
        /// new-format record is kept with null textOverlay and networkTimeouts filled with
        /// defaults. An old-format record gives a fresh new record whose text overlay comes from
        /// the device's hardware OSD, or from the old fields when that is not available. Any other
        /// failure resets to a default record. The record's fields are then copied onto the
        /// instance.
        /// </summary>
        public override void ReadCameraTypeParameters(MemoryStream value)
        {
            try
            {
                // сначала пробуем достать специфичные для BСерии параметры
                base.ReadCameraTypeParameters(value);
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new CameraTypeSpecificParametersDeserializationBinder();
                var val = formatter.Deserialize(value);
                if (val is CameraTypeSpecificParametersNew)
                {
                    var paramsNew = (CameraTypeSpecificParametersNew)val;
                    if (paramsNew.textOverlay == null)
                    {
                        paramsNew.textOverlay = new TextOverlay();
                    }
                    if (paramsNew.networkTimeouts == null)
                    {
                        // Records saved without timeouts get
                        // NetworkTimeoutAggregator.MaximumDefault instead of null, because
                        // NetworkTimeouts is assigned from this field at 439.
                        paramsNew.networkTimeouts = NetworkTimeoutAggregator.MaximumDefault;
                    }
                    specificParams = paramsNew;
                }
                else
                {
                    specificParams = new CameraTypeSpecificParametersNew();
                    try
                    {
                        if (IsHardwareTitleUsing)
                        {
                            specificParams.textOverlay = (TextOverlay)GetOSDConfigHardware();
                        }
                        else
                        {
                            // This throw sends the non-hardware case into the catch below, so it
                            // shares the old-record conversion with a failed hardware OSD read.
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        // If val is not an old-format record, the cast throws and the outer catch
                        // replaces specificParams with a default record.
                        CameraTypeSpecificParameters oldParams = (CameraTypeSpecificParameters)val;
                        // The old boolean-like OSD fields are converted with Convert.ToBoolean,
                        // and the second constructor argument is always 0.
                        specificParams.textOverlay = new TextOverlay(oldParams.Title, 0, Convert.ToBoolean(oldParams.TitleOSD), Convert.ToBoolean(oldParams.DateOSD),
                            Convert.ToBoolean(oldParams.TimeOSD), Convert.ToBoolean(oldParams.WeekOSD), Convert.ToBoolean(oldParams.BitrateOSD));
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // On thread abort the method returns before the instance fields below are updated,
                // so they keep their previous values.
                return;
            }
            catch (Exception)
            {
                // An unreadable stream leaves a default record, whose values are still applied
                // below.
                specificParams = new CameraTypeSpecificParametersNew();
            }
            // Only the first entry of the motion delay list is restored, matching the single entry
            // that WriteCameraTypeParameters saves.
            this.ProgramMotionDetectionDelayList[0] = specificParams.motionAlarmDelay;
            this.programInputDetectionDelay = specificParams.sensorAlarmDelay;
            this.outputContactProgramList = specificParams.outputContactProgramList;
            _protocol = specificParams.transportProtocolType;
            NetworkTimeouts = specificParams.networkTimeouts;
            channelNum = specificParams.channelNum;

            // The camera title is restored from the overlay, so CameraTitle shows the saved title
            // before the device is queried.
            cameraTitle = specificParams.textOverlay.Title;
        }

        /// <summary>
        /// Mirrors ReadCameraTypeParameters: the base block is written first, then specificParams
        /// is refreshed from live fields and serialized after it. textOverlay and controllerType
        /// are not refreshed here and keep whatever UpdateParams or the last read set.
        /// </summary>
        public override void WriteCameraTypeParameters(MemoryStream value)
        {
            base.WriteCameraTypeParameters(value);
            specificParams.transportProtocolType = _protocol;
            specificParams.networkTimeouts = NetworkTimeouts;
            specificParams.channelNum = channelNum;
            specificParams.motionAlarmDelay = this.ProgramMotionDetectionDelayList[0];
            specificParams.sensorAlarmDelay = this.programInputDetectionDelay;
            specificParams.outputContactProgramList = this.outputContactProgramList;

            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(value, specificParams);
        }

        /// <summary>
        /// The base result is replaced by the SD card searcher's result whenever a preferred
        /// searcher exists, and its progress is forwarded as this camera's event. A
        /// RemoteFileSearchException is rethrown as is, and other errors are wrapped in one. The
        /// searcher is disposed in every case, and the descriptor is then trimmed to match the
        /// returned list.
        /// </summary>
        public override List<FrameStream> GetFrameStreams(TimeSpanBound interval, out DataTable descriptor, bool snapshot)
        {
            List<FrameStream> result = base.GetFrameStreams(interval, out descriptor, snapshot);
            SDCard.ISDFileSearcher searcher = null;
            try
            {
                searcher = SDCard.SDFileSearcherFactory.CreatePreferred(this);
                if (searcher != null)
                {
                    searcher.ProgressChanged += loader_ProgressChanged;
                    result = searcher.GetFrameStreams(interval, snapshot, descriptor);
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (RemoteFileSearchException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RemoteFileSearchException(conString, interval, ex);
            }
            finally
            {
                if (searcher != null)
                {
                    searcher.Dispose();
                }
            }

            return CheckRemainingFrameAfterEnd(result, ref descriptor);
        }

        /// <summary>
        /// Согласует результат поиска с описанием: поиск, прерванный на середине, оставляет в описании строки
        /// файлов, потоки которых в список не попали. Такие строки после конца списка удаляются.
        /// </summary>
        private static List<FrameStream> CheckRemainingFrameAfterEnd(List<FrameStream> frameStreams, ref DataTable descriptor)
        {
            // A null result becomes an empty list, which removes every descriptor row; with 5 rows
            // and 3 streams, the last two rows are removed.
            if (frameStreams == null)
                frameStreams = new List<FrameStream>();
            if (descriptor != null)
            {
                while (descriptor.Rows.Count > frameStreams.Count)
                    descriptor.Rows.RemoveAt(descriptor.Rows.Count - 1);
            }
            return frameStreams;
        }

        private void loader_ProgressChanged(object sender, GetFrameStreamsInProgressArgs args)
        {
            // Progress from the searcher is re-raised with this camera as the sender.
            OnGetFrameStreamsInProgress(this, args);
        }

        /// <summary>
        /// Maps a settings object to log descriptions by its runtime type: video options give three
        /// entries, the protocol enum gives one, system options give two or three, and a VPN
        /// connection string gives one. Any other type gives an empty list, and null gives null.
        /// </summary>
        protected override List<SettingsItemDescription> GetDescriptionsForSettingsObject(object settingsObject)
        {
            if (settingsObject == null)
                return null;
            var descriptions = new List<SettingsItemDescription>();
            SettingsItemDescription description = null;
            BSeriesVideoOptions options = settingsObject as BSeriesVideoOptions;
            if (options != null)
            {
                description = new SettingsItemDescription("Video.", "Resolution", SettingsItemTypes.Str);
                description.defstrval = options.ResolutionRepresentation.ToString();
                descriptions.Add(description);
                description = new SettingsItemDescription("Video.", "FrameRate", SettingsItemTypes.Str);
                description.defstrval = options.FrameRate.ToString();
                descriptions.Add(description);
                description = new SettingsItemDescription("Video.", "VideoFormat", SettingsItemTypes.Str);
                description.defstrval = options.VideoFormat.ToString();
                descriptions.Add(description);
            }
            else if (settingsObject is NET_PROTOCOL_TYPE)
            {
                string enumRepresentation = ((NET_PROTOCOL_TYPE)settingsObject).ToString();
                description = new SettingsItemDescription("Video.", "Transport", SettingsItemTypes.Str);
                // The enum name loses its "NET_PROTOCOL_" prefix if it has one, so TCP gives "RTSP
                // (TCP)".
                description.defstrval = "RTSP (" + enumRepresentation.Replace("NET_PROTOCOL_", "") + ")";
                descriptions.Add(description);
            }
            else
            {
                SysOptions sysOptions = settingsObject as SysOptions;
                if (sysOptions != null)
                {
                    description = new SettingsItemDescription("System.", "Firmware", SettingsItemTypes.Str);
                    description.defstrval = sysOptions.SysVer;
                    descriptions.Add(description);
                    description = new SettingsItemDescription("System.", "CamModel", SettingsItemTypes.Str);
                    description.defstrval = sysOptions.SysModel;
                    descriptions.Add(description);
                    // The name entry is added only when SysNameChanged is set, and it goes under
                    // the "ConnectConfig" group, which has no trailing dot unlike the other
                    // groups.
                    if (sysOptions.SysNameChanged)
                    {
                        description = new SettingsItemDescription("ConnectConfig", "Name", SettingsItemTypes.Str);
                        description.defstrval = sysOptions.SysName;
                        descriptions.Add(description);
                    }
                }
                else
                {
                    VpnConString vpnConString = settingsObject as VpnConString;
                    if (vpnConString != null)
                    {
                        description = new SettingsItemDescription("Connection.", "IP", SettingsItemTypes.Str);
                        description.defstrval = vpnConString.ip;
                        descriptions.Add(description);
                    }
                }
            }
            return descriptions;
        }

        /// <summary>
        /// Reads the device in a fixed order: security level; system config, which sets model and
        /// firmware; support functions and the protocol default derived from them; IO controller or
        /// output contacts; OSD; network settings; and Wi-Fi and Ethernet. Only then are the
        /// networkSettings flags set and the base class called. A thread abort returns
        /// HHNET_COM_ERROR, and any other failure is wrapped with the method name.
        /// </summary>
        public override HHERR_CODE FillCamInfo()
        {
            try
            {
                securityLevel = GetUserSecurityLevel();

                IAMSysOptions sysOptions = GetSysConfig();
                UpdateParams(sysOptions);
                UpdateCamSupportFunctions(_camModel, _FirmwareVersion);
                RegulateTransportProtocolType(_camModel);
                // When an IO controller manager is supported, only its first controller's settings
                // are applied; otherwise output contacts come from model defaults when an output
                // sensor is supported.
                if (Capabilities.IOControllerManagerSupported)
                {
                    UpdateParams(IOControllerManager.GetIOControllerSettings().FirstOrDefault());
                }
                else if (CamSupportFunctions.OutputSensorSupported)
                {
                    RefreshOutputContactProgramList(BSeries.Support.ControllerOptionsStandart.Distribute(CamModel, CamSupportFunctions.OutputSensorSupported));
                }
                UpdateParams(GetOSDConfig());

                IAMNetworkOptions networkOptions = GetNetworkConfig();
                UpdateParams(networkOptions);
                // The field is tested rather than the networkSettingsNew property, so Wi-Fi and
                // Ethernet are read only if the new settings object already exists; the property
                // would create it.
                if (_networkSettingsNew != null)
                {
                    if (networkSettingsNew.IsWiFiSupported)
                    {
                        UpdateParams(networkSettingsNew.GetWiFiSettings());
                    }
                    if (networkSettingsNew.IsEthernetSupported)
                    {
                        UpdateParams(networkSettingsNew.GetEthernetSettings());
                    }
                }
                // The filled flags are set only after every read above has succeeded, because any
                // exception skips these lines.
                networkSettings.CameraSeries = _type;
                networkSettings.networkFilled = true;

                networkSettings.infoFilled = true;

                return base.FillCamInfo();
            }
            catch (ThreadAbortException)
            {
                return HHERR_CODE.HHNET_COM_ERROR;
            }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(_conString, "FillCamInfo", ex);
            }
        }

        /// <summary>
        /// Метод заполнения экземпляра БСерийкой камеры, с попыткой не делать лишних запросов в сеть, что позволит существенно ускорить процедуру проверки доступности прибора, при этом в некоторых случая получение polling ivent может оказываться неработпособным.
        /// </summary>
        public virtual HHERR_CODE FillCamInfoSlim()
        {
            try
            {
                // Skips the OSD, network, Wi-Fi and Ethernet reads and leaves the networkSettings
                // flags unset; MAC settings are read only when Network.MacSettings is not null.
                securityLevel = GetUserSecurityLevel();
                UpdateParams(GetSysConfig());
                UpdateCamSupportFunctions(_camModel, _FirmwareVersion);
                RegulateTransportProtocolType(_camModel);
                Network.MacSettings?.Get();
                if (Capabilities.IOControllerManagerSupported)
                {
                    UpdateParams(IOControllerManager.GetIOControllerSettings().FirstOrDefault());
                }
                else if (CamSupportFunctions.OutputSensorSupported)
                {
                    RefreshOutputContactProgramList(BSeries.Support.ControllerOptionsStandart.Distribute(CamModel, CamSupportFunctions.OutputSensorSupported));
                }

                return base.FillCamInfo();
            }
            catch (ThreadAbortException)
            {
                return HHERR_CODE.HHNET_COM_ERROR;
            }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(_conString, nameof(FillCamInfoSlim), ex);
            }

        }
    }
}
