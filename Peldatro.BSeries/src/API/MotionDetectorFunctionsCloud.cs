/*
 * Reads and writes the device's motion detector settings through the motion_cgi endpoint for the
 * channel in ConnectionString. GetMotionDetectorConfig sends a get request and fills a
 * MotionDetectorConfigExtended with fixed capability values plus the parsed reply, turning each
 * non-empty numbered detect area into a MonitoredArea. SetMotionDetectorConfig works from an
 * extended config, fetching the current one when given a plain config. It rescales the areas when
 * the config's ResolutionBased differs from MaxVideoResolution, clamps record times and sizes to
 * per-model limits with a logged warning, and writes every area slot in one set request. The alarm
 * delay is not stored on the device: Set keeps the first area's AlarmDelay in
 * ProgramMotionDetectionDelay, and Get copies that value back into each area it builds.
 */
using System.Collections.Generic;
using Peldatro.BSeries.ZenroRel;
using VideoSource;
using Peldatro.Camera;
using Peldatro.Net;
using Peldatro.MotionDetection;
using Peldatro.AudioVideoFormats;
using Peldatro.WebSourceView;
using System;
using log4net;
using OEMResources;
using System.Collections.Concurrent;
using System.Drawing;

namespace Peldatro.BSeries.API
{
    /// <summary>
    /// Реализует функции работы детектора движения для Cloud.
    /// </summary>
    public class MotionDetectorFunctionsCloud : MotionDetectorFunctionsBase
    {
        /// <summary>
        /// One logger shared by all instances, named after this type. It is used for the
        /// recalculation info message and the clamping warnings.
        /// </summary>
        protected static readonly log4net.ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Получить параметры детектора движения.
        /// </summary>
        /// <returns>Параметры детектора движения.</returns>
        public override MotionDetectorConfig GetMotionDetectorConfig()
        {
            System.Net.HttpWebRequest request = null;

            WebSourceView.CameraResponse webResp = null;

            ZenroRel.MotionDetectorConfigExtended config = new ZenroRel.MotionDetectorConfigExtended();
            try
            {
                string httpReqStr = string.Format("http://{0}/cgi-bin/{1}?action={2}&channel={3}", ConnectionString.HttpHost, "motion_cgi", "get", ConnectionString.channel);
                // Создаем HTTP запрос.
                request = Peldatro.WebSourceView.HttpSource.GetWebRequest(httpReqStr, this.ConnectionString, this.NetworkTimeouts, true, true);
                // Отправляем HTTP запрос и принимаем ответ.
                webResp = new Peldatro.WebSourceView.CameraResponse(request, null, 0);
                // A reply counts as failed when the status is not 200 or when the body text
                // contains "Request failed", even with status 200.
                if (webResp.ResponseCode != System.Net.HttpStatusCode.OK || webResp.BodyLinesStr.IndexOf("Request failed") >= 0)
                    throw new RequestFailedException(httpReqStr);

                // для всех камер подтвержден 4 количество областей, но функционал может расширится
                config.MonitoredAreaMaxCount = 4;
                // These fixed row and column counts are set for every device; they are not read
                // from the reply.
                config.MonitoredRowCount = 576;
                config.MonitoredColumnCount = 704;

                // These capability flags are constants for this implementation, not values
                // reported by the device.
                config.ScheduleOnOff = true;

                config.IsScheduleEnabled = false;
                config.IsThresholdEnabled = true;
                config.IsSensitivityShared = false;
                config.IsThresholdShared = false;
                config.IsAlarmDelayShared = true;
                config.IsAreaIntersectPossible = false;
                string paramName = string.Empty;
                paramName = "motionswitch";
                if (webResp.BodyLines.Contains(paramName))
                    config.IsDetectorOn = webResp.BodyLines[paramName].ToString() == "open";
                paramName = "recordswitch";
                if (webResp.BodyLines.Contains(paramName))
                    config.RecordSwitch = webResp.BodyLines[paramName].ToString() == "open";
                paramName = "recordsavemode";
                if (webResp.BodyLines.Contains(paramName))
                {
                    // Matching ignores case. "ftp" maps to 1, and every other value, including
                    // unknown ones, maps to 0 (local).
                    switch (webResp.BodyLines[paramName].ToString().ToLower())
                    {
                        case "ftp":
                            config.RecordSaveMode = 1;
                            break;
                        case "local":
                        default:
                            config.RecordSaveMode = 0;
                            break;
                    }
                }
                paramName = "maxrecordtime";
                if (webResp.BodyLines.Contains(paramName))
                    config.MaxRecordTime = System.Convert.ToInt32(webResp.BodyLines[paramName]);
                paramName = "maxrecordsize";
                if (webResp.BodyLines.Contains(paramName))
                    config.MaxRecordSize = System.Convert.ToInt64(webResp.BodyLines[paramName]);
                paramName = "recordlimittype";
                if (webResp.BodyLines.Contains(paramName))
                {
                    // Only "size" maps to Size. Both "length" and "duration" map to Duration, so
                    // either token that Set may send is read back the same way.
                    switch (webResp.BodyLines[paramName].ToString().ToLower())
                    {
                        case "size":
                            config.RecordLimitType = DeviceStreamReceptionInterface.RecordLimitType.Size;
                            break;
                        case "length":
                        case "duration":
                        default:
                            config.RecordLimitType = DeviceStreamReceptionInterface.RecordLimitType.Duration;
                            break;
                    }
                }

                paramName = "prerecordtime";
                if (webResp.BodyLines.Contains(paramName))
                    config.PreRecordTime = System.Convert.ToInt32(webResp.BodyLines[paramName]);
                paramName = "postrecordtime";
                if (webResp.BodyLines.Contains(paramName))
                    config.PostRecordTime = System.Convert.ToInt32(webResp.BodyLines[paramName]);

                // Area keys are numbered from 0, e.g. "detectarea0_x" to "detectarea3_h" for the
                // four slots.
                for (int i = 0; i < config.MonitoredAreaMaxCount; i++)
                {
                    Rectangle bounds = new Rectangle();
                    paramName = string.Format("detectarea{0}_x", i);
                    if (webResp.BodyLines.Contains(paramName))
                        bounds.X = System.Convert.ToInt32(webResp.BodyLines[paramName].ToString());
                    paramName = string.Format("detectarea{0}_y", i);
                    if (webResp.BodyLines.Contains(paramName))
                        bounds.Y = System.Convert.ToInt32(webResp.BodyLines[paramName].ToString());
                    paramName = string.Format("detectarea{0}_w", i);
                    if (webResp.BodyLines.Contains(paramName))
                        bounds.Width = System.Convert.ToInt32(webResp.BodyLines[paramName].ToString());
                    paramName = string.Format("detectarea{0}_h", i);
                    if (webResp.BodyLines.Contains(paramName))
                        bounds.Height = System.Convert.ToInt32(webResp.BodyLines[paramName].ToString());

                    // Slots with zero width or height are skipped, so list positions close up. For
                    // example, an empty slot 0 and a set slot 1 make MonitoredAreas[0] hold slot
                    // 1, and Set later writes list index i to slot i.
                    if (bounds.Height != 0 && bounds.Width != 0)
                    {
                        MonitoredArea monitoredArea = new MonitoredArea();

                        monitoredArea.Bounds = bounds;
                        monitoredArea.IsEnabled = true;
                        // The delay comes from the value kept in this program by the last
                        // successful SetMotionDetectorConfig, not from the reply.
                        monitoredArea.AlarmDelay = ProgramMotionDetectionDelay;

                        paramName = string.Format("sensitivity{0}", i);
                        if (webResp.BodyLines.Contains(paramName))
                            monitoredArea.Sensitivity = System.Convert.ToInt32(webResp.BodyLines[paramName].ToString());
                        paramName = string.Format("threshold{0}", i);
                        if (webResp.BodyLines.Contains(paramName))
                            monitoredArea.Threshold = System.Convert.ToInt32(webResp.BodyLines[paramName].ToString());

                        config.MonitoredAreas.Add(monitoredArea);
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (System.Exception e)
            {
                // The request is aborted only on failure here; on success it is left as is.
                if (request != null)
                    request.Abort(webResp);
                throw new Peldatro.Camera.CameraParamsReceptionException(ConnectionString, "GetMotionDetectorConfig", e);
            }
            return config;
        }

        /// <summary>
        /// Установить параметры детектора движения.
        /// </summary>
        /// <param name="config">Параметры детектора движения.</param>
        public override void SetMotionDetectorConfig(MotionDetectorConfig config)
        {
            System.Net.HttpWebRequest request = null;

            WebSourceView.CameraResponse webResp = null;
            try
            {
                MotionDetectorConfigExtended configEx = null;
                // A plain MotionDetectorConfig lacks the recording fields, so the current device
                // values are fetched to fill them.
                if (config is MotionDetectorConfigExtended)
                    configEx = (MotionDetectorConfigExtended)config;
                if (configEx == null)
                {
                    // This costs an extra get request. Only IsDetectorOn and the areas come from
                    // the caller; the area objects themselves are shared, not copied.
                    configEx = (MotionDetectorConfigExtended)GetMotionDetectorConfig();
                    configEx.IsDetectorOn = config.IsDetectorOn;
                    configEx.MonitoredAreas.Clear();
                    configEx.MonitoredAreas.AddRange(config.MonitoredAreas);
                }

                // Areas stored for another resolution are rescaled to MaxVideoResolution. Because
                // MonitoredArea is a class, rescaling config.MonitoredAreas also changes the areas
                // in configEx and the caller's objects.
                if (config.ResolutionBased != null && !config.ResolutionBased.IsEmpty)
                {
                    VideoResolution oldVideoResolution = config.ResolutionBased;
                    VideoResolution newVideoResolution = this.MaxVideoResolution;
                    if (newVideoResolution != oldVideoResolution)
                    {
                        bool recalculated = RecalculateMonitoredAreas(config.MonitoredAreas, oldVideoResolution, newVideoResolution);
                        // RecalculateMonitoredAreas returns false when it changed nothing, so the
                        // message is logged only for a real rescale.
                        if (log.IsInfoEnabled && recalculated)
                            log.InfoFormat(LogMessages.Log_RecalculateMotionDetectionSettings, GetIdentificator(), oldVideoResolution.Representation, newVideoResolution.Representation);
                    }
                }


                string httpReqStr = string.Format("http://{0}/cgi-bin/{1}?action={2}&channel={3}", ConnectionString.HttpHost, "motion_cgi", "set", ConnectionString.channel);
                // Limits depend on the device model and firmware; each *Supported flag decides
                // whether that parameter is sent at all.
                Support.MotionDetectorOptionsStandart limits = Support.MotionDetectorOptionsStandart.Distribute(DeviceModel, FirmwareVersion as BSeriesFirmwareVersion);

                httpReqStr += string.Format("&MotionSwitch={0}", configEx.IsDetectorOn ? "open" : "close");
                httpReqStr += string.Format("&RecordSwitch={0}", configEx.RecordSwitch ? "open" : "close");

                // Only 1 means FTP; any other value is sent as Local, which mirrors the parsing in
                // GetMotionDetectorConfig.
                if (configEx.RecordSaveMode == 1)
                    httpReqStr += string.Format("&RecordSaveMode={0}", "Ftp");
                else
                    httpReqStr += string.Format("&RecordSaveMode={0}", "Local");

                if (limits.MaxRecordTimeSupported)
                {
                    // Out-of-range values are clamped, not rejected. For example, with limits
                    // 10..300 a value of 600 is sent as 300 and a warning is logged.
                    int maxRecordTime = MathEx.Clamp<int>(configEx.MaxRecordTime, limits.MaxRecordTimeMin, limits.MaxRecordTimeMax);
                    if (maxRecordTime != configEx.MaxRecordTime)
                        log.WarnFormat(LogMessages.Log_ArgumentOutOfRange, GetIdentificator(), "MaxRecordTime", configEx.MaxRecordTime, limits.MaxRecordTimeMin, limits.MaxRecordTimeMax, maxRecordTime);
                    httpReqStr += string.Format("&MaxRecordTime={0}", maxRecordTime);
                }
                if (limits.MaxRecordSizeSupported)
                {
                    // Clamped as long because MaxRecordSize is long, with the limits widened to
                    // match.
                    long maxRecordSize = MathEx.Clamp<long>(configEx.MaxRecordSize, (long)limits.MaxRecordSizeMin, (long)limits.MaxRecordSizeMax);
                    if (maxRecordSize != configEx.MaxRecordSize)
                        log.WarnFormat(LogMessages.Log_ArgumentOutOfRange, GetIdentificator(), "MaxRecordSize", configEx.MaxRecordSize, limits.MaxRecordSizeMin, limits.MaxRecordSizeMax, maxRecordSize);
                    httpReqStr += string.Format("&MaxRecordSize={0}", maxRecordSize);
                }

                if (configEx.RecordLimitType == DeviceStreamReceptionInterface.RecordLimitType.Size)
                {
                    httpReqStr += string.Format("&RecordLimitType={0}", "size");
                }
                else
                {
                    BSeriesFirmwareVersion bSeriesFirmware = FirmwareVersion as BSeriesFirmwareVersion;
                    // Whether duration-limited recording is sent as "duration" or "length" depends
                    // on the firmware platform and version; GetMotionDetectorConfig reads both
                    // back as Duration.
                    if (bSeriesFirmware != null
                        && ((bSeriesFirmware.Platform == 18 && FirmwareVersion >= BCamModels.FirmwareVersionCD1_0_0_0_3_18)
                            || (bSeriesFirmware.Platform == 18 && FirmwareVersion >= BCamModels.FirmwareVersion3_1_0_0_4_18)
                            || (bSeriesFirmware.Platform == 17 && FirmwareVersion >= BCamModels.FirmwareVersion3_1_0_0_3_17)
                            || bSeriesFirmware.Platform.In(new uint[] { 25, 27 })))
                        httpReqStr += string.Format("&RecordLimitType={0}", "duration");
                    else
                        httpReqStr += string.Format("&RecordLimitType={0}", "length");
                }

                if (limits.PreRecordTimeSupported)
                {
                    int preRecordTime = MathEx.Clamp<int>(configEx.PreRecordTime, limits.PreRecordTimeMin, limits.PreRecordTimeMax);
                    if (preRecordTime != configEx.PreRecordTime)
                        log.WarnFormat(LogMessages.Log_ArgumentOutOfRange, GetIdentificator(), "PreRecordTime", configEx.PreRecordTime, limits.PreRecordTimeMin, limits.PreRecordTimeMax, preRecordTime);
                    httpReqStr += string.Format("&PreRecordTime={0}", preRecordTime);
                }
                if (limits.PostRecordTimeSupported)
                {
                    int postRecordTime = MathEx.Clamp<int>(configEx.PostRecordTime, limits.PostRecordTimeMin, limits.PostRecordTimeMax);
                    if (postRecordTime != configEx.PostRecordTime)
                        log.WarnFormat(LogMessages.Log_ArgumentOutOfRange, GetIdentificator(), "PostRecordTime", configEx.PostRecordTime, limits.PostRecordTimeMin, limits.PostRecordTimeMax, postRecordTime);
                    httpReqStr += string.Format("&PostRecordTime={0}", postRecordTime);
                }

                // Every slot up to MonitoredAreaMaxCount is written, so any slot without an
                // enabled area at the same list index is reset on the device.
                for (int i = 0; i < configEx.MonitoredAreaMaxCount; i++)
                {
                    if (i < configEx.MonitoredAreas.Count && configEx.MonitoredAreas[i].IsEnabled)
                    {
                        MonitoredArea area = configEx.MonitoredAreas[i];
                        // Negative coordinates and sizes are sent as 0, a sensitivity of 0 or
                        // below is sent as 1, and a negative threshold is sent as 0.
                        httpReqStr += string.Format("&DetectArea{0}_x={1}", i, area.Bounds.X > 0 ? area.Bounds.X : 0);
                        httpReqStr += string.Format("&DetectArea{0}_y={1}", i, area.Bounds.Y > 0 ? area.Bounds.Y : 0);
                        httpReqStr += string.Format("&DetectArea{0}_w={1}", i, area.Bounds.Width > 0 ? area.Bounds.Width : 0);
                        httpReqStr += string.Format("&DetectArea{0}_h={1}", i, area.Bounds.Height > 0 ? area.Bounds.Height : 0);
                        httpReqStr += string.Format("&Sensitivity{0}={1}", i, area.Sensitivity > 0 ? area.Sensitivity : 1);
                        httpReqStr += string.Format("&Threshold{0}={1}", i, area.Threshold > 0 ? area.Threshold : 0);
                    }
                    else
                    {
                        // Empty slots get a zero-size rectangle with sensitivity 80 and threshold
                        // 30.
                        httpReqStr += string.Format("&DetectArea{0}_x={1}", i, 0);
                        httpReqStr += string.Format("&DetectArea{0}_y={1}", i, 0);
                        httpReqStr += string.Format("&DetectArea{0}_w={1}", i, 0);
                        httpReqStr += string.Format("&DetectArea{0}_h={1}", i, 0);
                        httpReqStr += string.Format("&Sensitivity{0}={1}", i, 80);
                        httpReqStr += string.Format("&Threshold{0}={1}", i, 30);
                    }
                }

                // Создаем HTTP запрос.
                request = Peldatro.WebSourceView.HttpSource.GetWebRequest(httpReqStr, this.ConnectionString, this.NetworkTimeouts, true, true);
                // Отправляем HTTP запрос и принимаем ответ.
                webResp = new Peldatro.WebSourceView.CameraResponse(request, null, 0);
                // Same failure rule as in GetMotionDetectorConfig: status other than 200, or
                // "Request failed" in the body.
                if (webResp.ResponseCode != System.Net.HttpStatusCode.OK || webResp.BodyLinesStr.IndexOf("Request failed") >= 0)
                    throw new RequestFailedException(httpReqStr);

                // Runs only after the device accepted the request. The first area's delay becomes
                // the shared delay that GetMotionDetectorConfig assigns to every area, and the
                // cast to ushort keeps only the low 16 bits.
                if (config.MonitoredAreas.Count > 0)
                    ProgramMotionDetectionDelay = (ushort)config.MonitoredAreas[0].AlarmDelay;
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                // Every failure, including a failed resolution recalculation or a rejected
                // request, reaches the caller as CameraParamsSetException.
                throw new Peldatro.Camera.CameraParamsSetException(ConnectionString, "SetMotionDetectorConfig", e);
            }
            finally
            {
                // Unlike Get, the request is passed to Abort with the response in every outcome
                // once it has been created.
                if (request != null)
                    request.Abort(webResp);
            }
        }

        /// <summary>
        /// Builds the "host [mac]" tag used in log messages, with placeholder values when the
        /// connection string or MAC address is unknown.
        /// </summary>
        private string GetIdentificator()
        {
            string address = ConnectionString != null ? ConnectionString.HttpHost : "0.0.0.0:0";
            string mac = MacAddress != null ? Peldatro.MACAddress.MacAddressToString(MacAddress, ":") : "00:00:00:00:00:00";
            return string.Format("{0} [{1}]", address, mac);
        }

        /// <summary>
        /// Перерачет координат расположения зон детектора с пересчетом относительно разрешения.
        /// </summary>
        /// <param name="areas">Список зон детекторов.</param>
        /// <param name="oldResolution">Исходное разрешение, подобранное для координат расположения зон.</param>
        /// <param name="newResolution">Новое разрешение.</param>
        private bool RecalculateMonitoredAreas(List<MonitoredArea> areas, VideoResolution oldResolution, VideoResolution newResolution)
        {
            if (areas == null)
                throw new ArgumentNullException("areas");
            if (oldResolution == null)
                throw new ArgumentNullException("oldResolution");
            if (newResolution == null)
                throw new ArgumentNullException("newResolution");

            // Returns false without touching the areas when there is nothing to scale or either
            // resolution is empty; the empty check also keeps the division below from using a zero
            // width or height.
            if (areas.Count == 0
                || newResolution.IsEmpty
                || oldResolution.IsEmpty
                || newResolution == oldResolution)
                return false;
            try
            {
                // Scale factors per axis. For example, going from width 640 to 1280 gives 2.0, so
                // X=100 becomes 200 and Width=400 becomes 800.
                double widthCoeff = (double)newResolution.Width / oldResolution.Width;
                double heightCoeff = (double)newResolution.Height / oldResolution.Height;
                foreach (MonitoredArea area in areas)
                {
                    Rectangle bounds = area.Bounds;
                    // Zero values are left as they are. Every other value is rounded, then clamped
                    // on its own to the range 0 to the new width or height.
                    if (bounds.X != 0)
                    {
                        bounds.X = (int)Math.Round(bounds.X * widthCoeff);
                        if (bounds.X < 0)
                            bounds.X = 0;
                        if (bounds.X > newResolution.Width)
                            bounds.X = newResolution.Width;
                    }
                    if (bounds.Y != 0)
                    {
                        bounds.Y = (int)Math.Round(bounds.Y * heightCoeff);
                        if (bounds.Y < 0)
                            bounds.Y = 0;
                        if (bounds.Y > newResolution.Height)
                            bounds.Y = newResolution.Height;
                    }
                    if (bounds.Width != 0)
                    {
                        bounds.Width = (int)Math.Round(bounds.Width * widthCoeff);
                        if (bounds.Width < 0)
                            bounds.Width = 0;
                        if (bounds.Width > newResolution.Width)
                            bounds.Width = newResolution.Width;
                    }
                    if (bounds.Height != 0)
                    {
                        bounds.Height = (int)Math.Round(bounds.Height * heightCoeff);
                        if (bounds.Height < 0)
                            bounds.Height = 0;
                        if (bounds.Height > newResolution.Height)
                            bounds.Height = newResolution.Height;
                    }
                    // Bounds is a Rectangle struct, so the edited copy must be assigned back for
                    // the change to take effect.
                    area.Bounds = bounds;
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new RecalculateMotionDetectionSettingsException(ConnectionString, oldResolution, newResolution, e);
            }
            // Returns true whenever the scaling pass ran, even if no area actually changed, e.g.
            // when all bounds were zero.
            return true;
        }
    }
}
