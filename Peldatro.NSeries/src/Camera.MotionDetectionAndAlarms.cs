/*
 * Reads and writes an N-series camera's motion-detection areas and digital-input settings through
 * CGI param list, update, add and remove URLs, and starts and stops the listeners that turn camera
 * alarm messages into motion and input alarm events. The N37210 group uses operator param paths
 * and rebuilds its motion groups by removing, adding and then updating them. The other groups
 * overwrite fixed area slots in one update request, and the N13102 group uses slots M3 to M5. The
 * setters require Administrator level, which is looked up once and cached in securityLevel, and
 * after writing they call the matching alarm reconnect with the new settings. In this file the
 * listener fields are assigned and cleared only inside lockAlarmListener, and a shared listener,
 * when one is present, supplies them instead of a new one.
 */
using Peldatro.Camera;
using Peldatro.Log4net.Extensions;
using Peldatro.MotionDetection;
using Peldatro.WebSourceView;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using VideoSource;

namespace Peldatro.NSeries
{
    public partial class Camera : BaseCamera, ISerializable
    {
        /// <summary>
        /// Builds the config from the camera's Motion parameter group. The grid size and area limit
        /// are fixed per model group, and each area slot is read from the keys root.motion.m{i}.*.
        /// A missing key leaves its value at 0, and a non-numeric value makes Convert.ToInt32
        /// throw, which reaches the caller as CameraParamsReceptionException.
        /// </summary>
        public override MotionDetectorConfig GetMotionDetectorConfig()
        {
            Camera camera = this;
            HttpWebRequest request = null;
            CameraResponse response = null;
            MotionDetectorConfig config = new MotionDetectorConfig();
            try
            {
                // The default path lists the whole Motion group. N37210 uses the operator path.
                // N13102 lists only groups M3 to M5, which matches the startIndex of 3 set below.
                string param = "/cgi-bin/admin/param?action=list&group=Motion";
                if (IsN37210Group)
                {
                    param = "/cgi-bin/operator/param?action=list&group=Motion";
                }
                if (IsN13102Group)
                {
                    param = "/cgi-bin/admin/param?action=list&group=Motion.M3&group=Motion.M4&group=Motion.M5";
                }
                request = HttpSource.GetWebRequest("http://" + _conString.Host + param, _conString, NetworkTimeouts);
                // The response is parsed into BodyLines, a key/value map that every lookup below
                // reads from.
                response = new CameraResponse(request, null, NSeriesConstant.RequestLifetime, true, null, default(CancellationToken));
                if (camera.IsN37210Group)
                {
                    // N37210 uses a fixed 320x240 grid and a minimum area size of 74x55, and
                    // N35110 uses a fixed 1280x1024 grid. Every other model uses CamResolution, so
                    // its grid follows the resolution currently set.
                    config.MonitoredColumnCount = 320;
                    config.MonitoredRowCount = 240;
                    config.MinimumAreaSize = new Size(74, 55);
                }
                else if (camera.IsN35110Group)
                {
                    config.MonitoredColumnCount = 1280;
                    config.MonitoredRowCount = 1024;
                }
                else
                {
                    config.MonitoredColumnCount = CamResolution.Width;
                    config.MonitoredRowCount = CamResolution.Height;
                }
                config.IsScheduleEnabled = false;
                // The alarm delay is shared, so every area gets the same
                // ProgramMotionDetectionDelay below, and SetMotionDetectorConfig stores back only
                // the first area's delay.
                config.IsAlarmDelayShared = true;
                config.IsThresholdEnabled = true;
                if (IsN37210Group)
                {
                    config.MonitoredAreaMaxCount = 10;
                }
                else
                {
                    config.MonitoredAreaMaxCount = 3;
                }

                config.IsDetectorOn = true;
                int startIndex = 0;

                if (IsN13102Group)
                {
                    // With N13102 the loop reads slots 3, 4 and 5. With the other groups it reads
                    // slots 0 to MonitoredAreaMaxCount-1.
                    startIndex = 3;
                }

                for (int i = startIndex; i < (startIndex + (config.MonitoredAreaMaxCount)); i++)
                {
                    string key;
                    int left = 0;
                    int right = 0;
                    int bottom = 0;
                    key = "root.motion.m" + i + ".top";
                    int top = 0;
                    if (response.BodyLines.ContainsKey(key))
                    {
                        top = Convert.ToInt32(response.BodyLines[key]);
                    }
                    key = "root.motion.m" + i + ".left";
                    if (response.BodyLines.ContainsKey(key))
                    {
                        left = Convert.ToInt32(response.BodyLines[key]);
                    }
                    key = "root.motion.m" + i + ".right";
                    if (response.BodyLines.ContainsKey(key))
                    {
                        right = Convert.ToInt32(response.BodyLines[key]);
                    }
                    key = "root.motion.m" + i + ".bottom";
                    if (response.BodyLines.ContainsKey(key))
                    {
                        bottom = Convert.ToInt32(response.BodyLines[key]);
                    }
                    MonitoredArea item = new MonitoredArea { IsEnabled = false };

                    // The camera sends edges, which are turned into a position and a size. For
                    // example, top=10, left=20, right=120 and bottom=90 give Rectangle(20, 10,
                    // 100, 80). A zero-height or zero-width slot becomes an empty rectangle.
                    if (top != bottom && left != right)
                    {
                        item.Bounds = new Rectangle(left, top, right - left, bottom - top);
                    }
                    else
                    {
                        item.Bounds = new Rectangle();
                    }
                    // For N37210 an area counts as enabled when its name key exists at all. For
                    // the other groups the enabled value must be "yes".
                    if (IsN37210Group)
                    {
                        key = "root.motion.m" + i + ".name";
                        item.IsEnabled = response.BodyLines.ContainsKey(key);
                    }
                    else
                    {
                        key = "root.motion.m" + i + ".enabled";
                        item.IsEnabled = response.BodyLines.ContainsKey(key) && response.BodyLines[key].In("yes");
                    }
                    key = "root.motion.m" + i + ".threshold";
                    if (response.BodyLines.ContainsKey(key))
                    {
                        item.Threshold = Convert.ToInt32(response.BodyLines[key]);
                    }
                    key = "root.motion.m" + i + ".sensitivity";
                    if (response.BodyLines.ContainsKey(key))
                    {
                        item.Sensitivity = Convert.ToInt32(response.BodyLines[key]);
                    }
                    item.AlarmDelay = ProgramMotionDetectionDelay;
                    // These models report sensitivity on a 0..500 scale and threshold on a 0..1000
                    // scale. All the others use 0..100 for both.
                    if (camera.IsN1000Group || camera.IsN1250Group || camera.IsN6603Group || camera.CamModel == N6601)
                    {
                        item.SensitivityMin = 0;
                        item.SensitivityMax = 500;
                        item.ThresholdMin = 0;
                        item.ThresholdMax = 1000;
                    }
                    else
                    {
                        item.SensitivityMin = 0;
                        item.SensitivityMax = 100;
                        item.ThresholdMin = 0;
                        item.ThresholdMax = 100;
                    }
                    config.MonitoredAreas.Add(item);
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                // Any failure other than a thread abort is wrapped with the method name, so the
                // caller can see which read failed.
                throw new CameraParamsReceptionException(conString, "GetMotionDetectorConfig", ex);
            }
            finally
            {
                // Runs on success and on failure, so the request is aborted together with its
                // parsed response either way.
                if (request != null)
                {
                    request.Abort(response);
                }
            }
            return config;
        }

        /// <summary>
        /// Writes the areas to the camera, updates the shared alarm delay, replaces
        /// config.MonitoredAreas with the areas actually sent, and calls the motion alarm
        /// reconnect. A null config is rejected before any request is made.
        /// </summary>
        public override void SetMotionDetectorConfig(MotionDetectorConfig config)
        {
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }
            // The security level is fetched only while it is Unknown. After that the cached value
            // decides, and anything other than Administrator is refused.
            if (securityLevel == UserSecurityLevelType.Unknown)
            {
                securityLevel = GetUserSecurityLevel();
            }
            if (securityLevel != UserSecurityLevelType.Administrator)
            {
                throw new PermissionRestrictionException(_conString, securityLevel);
            }
            int monitoredAreaMaxCount = config.MonitoredAreaMaxCount;
            // Works on clones of the areas and keeps only those whose IsBoundSquare is true. Areas
            // that are filtered out are neither sent nor kept in config afterwards.
            List<MonitoredArea> list = (from item in config.MonitoredAreas select (MonitoredArea)item.Clone()).ToList<MonitoredArea>();
            list = list.Where<MonitoredArea>((MonitoredArea d) => d.IsBoundSquare).ToList<MonitoredArea>();
            try
            {
                if (IsN37210Group)
                {
                    // The order matters. All existing groups are removed, one group is added per
                    // area, and then the bounds are set. UpdateAreas addresses groups M0 to Mn-1
                    // by position, so it relies on the newly added groups taking those indices.
                    int areasCount = GetAreasCount();
                    RemoveAreas(areasCount);
                    AddAreas(list);
                    UpdateAreas(list);
                    // On CD models the memory-card event rules are also rewritten. If that fails,
                    // MotionAlarmReconnect is still called with the requested config before the
                    // exception is rethrown and wrapped below.
                    if (IsCDModel)
                    {
                        try
                        {
                            NetworkStorageConfig storageConfig = GetNetworkStorageConfig();
                            UpdateEvents(list, storageConfig);
                        }
                        catch
                        {
                            if (config != null)
                            {
                                MotionAlarmReconnect(config);
                            }
                            throw;
                        }
                    }
                }
                else
                {
                    HttpWebRequest request = null;
                    try
                    {
                        string url;
                        int areaIndex;
                        string prefix;
                        // Pads the list with default-constructed areas up to
                        // MonitoredAreaMaxCount, so every slot is written. For example, a max of 3
                        // with one kept area writes two default areas into slots 1 and 2.
                        for (int i = list.Count; i < monitoredAreaMaxCount; i++)
                        {
                            list.Add(new MonitoredArea());
                        }
                        url = "http://" + conString.Host + "/cgi-bin/admin/param?action=update";
                        areaIndex = 0;
                        if (IsN13102Group)
                        {
                            areaIndex = 3;
                        }
                        foreach (MonitoredArea area in list)
                        {
                            // One update URL carries every slot. For example, the first area
                            // produces "&Motion.M0.Enabled=yes&Motion.M0.Threshold=…". Right and
                            // Bottom come from Rectangle, so they are Left+Width and Top+Height,
                            // which is the inverse of the conversion in GetMotionDetectorConfig.
                            prefix = "&Motion.M" + areaIndex + ".";
                            url = url + prefix + "Enabled=" + (area.IsEnabled ? "yes" : "no") + prefix + "Threshold=" + area.Threshold + prefix + "Sensitivity=" + area.Sensitivity + prefix + "Top=" + area.Bounds.Top + prefix + "Left=" + area.Bounds.Left + prefix + "Right=" + area.Bounds.Right + prefix + "Bottom=" + area.Bounds.Bottom;
                            areaIndex++;
                        }
                        request = HttpSource.GetWebRequest(url, conString, NetworkTimeouts);
                        // The body is read and discarded. HttpWebRequest.GetResponse throws
                        // WebException for an error status, which reaches the outer catch.
                        using (WebResponse response = request.GetResponse())
                        {
                            using (Stream stream = response.GetResponseStream())
                            {
                                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                                {
                                    reader.ReadToEnd();
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (request != null)
                        {
                            request.Abort();
                        }
                    }
                }
                // Only the first area's delay is kept, because the camera-side delay is shared by
                // all areas.
                if (config.MonitoredAreas.Count != 0)
                {
                    ProgramMotionDetectionDelay = (ushort)config.MonitoredAreas[0].AlarmDelay;
                }
                // The caller's config is changed in place. It now holds the filtered clones, plus
                // the padding areas on the non-N37210 path.
                config.MonitoredAreas.Clear();
                config.MonitoredAreas.AddRange(list);
                if (config != null)
                {
                    MotionAlarmReconnect(config);
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                // Any failure except a thread abort is wrapped as CameraParamsSetException with
                // the method name.
                throw new CameraParamsSetException(_conString, "SetMotionDetectorConfig", ex);
            }
        }

        /// <summary>
        /// Estimates how many Motion groups exist by counting the lines of the list response, not
        /// by parsing keys. Exceptions other than a thread abort propagate to
        /// SetMotionDetectorConfig.
        /// </summary>
        private int GetAreasCount()
        {
            int count = 0;
            WebRequest request = null;
            try
            {
                request = HttpSource.GetWebRequest(string.Format("http://{0}:{1}/cgi-bin/operator/param?action=list&group=Motion", conString.ip, conString.port), conString, NetworkTimeouts);
                using (StreamReader reader = new StreamReader(request.GetResponse().GetResponseStream()))
                {
                    // For example, a 26-line response gives (26-5)/7 = 3. Split always returns at
                    // least one element, and integer division truncates toward zero, so a short
                    // response gives 0 and never a negative count.
                    count = (reader.ReadToEnd().Split(new char[] { '\n' }).Length - 5) / 7;
                }
            }
            catch (ThreadAbortException)
            {
            }
            finally
            {
                if (request != null)
                {
                    request.Abort();
                }
            }
            return count;
        }

        /// <summary>
        /// Sends one remove request per group, from M0 to M{slotCount-1}. A slotCount of 0 sends
        /// nothing.
        /// </summary>
        private void RemoveAreas(int slotCount)
        {
            WebRequest request = null;
            try
            {
                string url = string.Format("http://{0}:{1}/cgi-bin/operator/param?action=remove", conString.ip, conString.port);
                for (int i = 0; i < slotCount; i++)
                {
                    request = HttpSource.GetWebRequest(url + string.Format("&group=Motion.M{0}", i), conString, NetworkTimeouts);
                    using (WebResponse response = request.GetResponse())
                    {
                        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                        {
                            reader.ReadToEnd();
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            finally
            {
                if (request != null)
                {
                    request.Abort();
                }
            }
        }

        /// <summary>
        /// Adds one group per area from the Motion template, named Motion{i} and carrying its
        /// sensitivity and threshold. The bounds are not set here; UpdateAreas sets them
        /// afterwards.
        /// </summary>
        private void AddAreas(List<MonitoredArea> areas)
        {
            WebRequest request = null;
            try
            {

                int sensitivity;
                int threshold;
                string url = string.Format("http://{0}:{1}/cgi-bin/operator/param?action=add", conString.ip, conString.port);
                for (int i = 0; i < areas.Count; i++)
                {
                    sensitivity = areas[i].Sensitivity;
                    threshold = areas[i].Threshold;
                    request = HttpSource.GetWebRequest(url + string.Format("&group=Motion&template=Motion&Motion.M.Name=Motion{0}&Motion.M.Sensitivity={1}&Motion.M.Threshold={2}", i, sensitivity, threshold), conString, NetworkTimeouts);
                    using (WebResponse response = request.GetResponse())
                    {
                        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                        {
                            reader.ReadToEnd();
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            finally
            {
                if (request != null)
                {
                    request.Abort();
                }
            }
        }

        /// <summary>
        /// Sets the Left, Top, Right and Bottom of group M{i} for each area in list order, one
        /// request per area.
        /// </summary>
        private void UpdateAreas(List<MonitoredArea> areas)
        {
            WebRequest request = null;
            try
            {
                int top;
                int left;
                int right;
                int bottom;
                string url = string.Format("http://{0}:{1}/cgi-bin/operator/param?action=update", conString.ip, conString.port);
                for (int i = 0; i < areas.Count; i++)
                {
                    top = areas[i].Bounds.Top;
                    left = areas[i].Bounds.Left;
                    right = areas[i].Bounds.Right;
                    bottom = areas[i].Bounds.Bottom;
                    request = HttpSource.GetWebRequest(url + string.Format("&Motion.M{0}.Left={1}&Motion.M{0}.Top={2}&Motion.M{0}.Right={3}&Motion.M{0}.Bottom={4}", new object[] { i, left, top, right, bottom }), conString, NetworkTimeouts);
                    using (WebResponse response = request.GetResponse())
                    {
                        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                        {
                            reader.ReadToEnd();
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            finally
            {
                if (request != null)
                {
                    request.Abort();
                }
            }
        }

        /// <summary>
        /// Creates or updates event 0 on the camera, together with its server action, so that
        /// motion triggers memory-card recording. It then removes event groups 1 and up. Failures
        /// are wrapped as SetMotionDetectorEventsException.
        /// </summary>
        private void UpdateEvents(List<MonitoredArea> areas, NetworkStorageConfig storageConfig)
        {
            WebRequest request = null;
            string addEventFormat = "http://{0}:{1}/cgi-bin/admin/param?action=add&group=Event.List&template=Event&Event.List.E.Period=schedule&Event.List.E.Schedule=3&Event.List.E.Action.Server.MemoryCard.Enabled=on&Event.List.E.Enabled=on&Event.List.E.Trigger.Type=Motion&Event.List.E.Trigger.Param={2}&Event.List.E.Priority={3}&Event.List.E.Name=Event_Alarm_{2}&Event.List.E.Interval={4}&Event.List.E.Trigger.Condition={5}";
            string updateEventFormat = "http://{0}:{1}/cgi-bin/admin/param?action=update&Event.List.E{6}.Trigger.Param={2}&Event.List.E{6}.Priority={3}&Event.List.E{6}.Name=Event_Alarm_{2}&Event.List.E{6}.Interval={4}&Event.List.E{6}.Trigger.Condition={5}";
            string addServerFormat = "http://{0}:{1}//cgi-bin/admin/param?action=add&group=Event.List.E{2}.Action.Server&template=Server&Event.List.E{2}.Action.Server.S.Enabled=on&Event.List.E{2}.Action.Server.S.Server={3}&Event.List.E{2}.Action.Server.S.Media={3}";
            string updateServerFormat = "http://{0}:{1}//cgi-bin/admin/param?action=update&Event.List.E{2}.Action.Server.S0.Server={3}&Event.List.E{2}.Action.Server.S0.Media={3}";
            try
            {
                string url;
                int eventIndex = 0;
                // The loop body runs only for event index 0.
                while (eventIndex < 1)
                {
                    // EventsNumber holds the event indices the storage config already knows. If
                    // index 0 is missing a new event is added; otherwise the existing E0 is
                    // updated.
                    if (!storageConfig.EventsNumber.Contains(eventIndex))
                    {
                        // The priority is index+1, so 1, and the name becomes Event_Alarm_0. The
                        // interval and trigger condition come from storageConfig.
                        url = string.Format(addEventFormat, new object[] { conString.ip, conString.port, eventIndex, eventIndex + 1, storageConfig.Interval, storageConfig.TriggerCondition });
                    }
                    else
                    {
                        url = string.Format(updateEventFormat, new object[] { conString.ip, conString.port, eventIndex, eventIndex + 1, storageConfig.Interval, storageConfig.TriggerCondition, eventIndex });
                    }
                    request = HttpSource.GetWebRequest(url, conString, NetworkTimeouts);
                    using (WebResponse response = request.GetResponse())
                    {
                        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                        {
                            reader.ReadToEnd();
                        }
                    }
                    // The same membership test chooses between adding and updating the server
                    // action. It must run before the EventsNumber.Add below, because that add
                    // changes its result.
                    if (!storageConfig.EventsNumber.Contains(eventIndex))
                    {
                        url = string.Format(addServerFormat, new object[] { conString.ip, conString.port, eventIndex, storageConfig.ServerNumber });
                    }
                    else
                    {
                        url = string.Format(updateServerFormat, new object[] { conString.ip, conString.port, eventIndex, storageConfig.ServerNumber });
                    }
                    request = HttpSource.GetWebRequest(url, conString, NetworkTimeouts);
                    using (WebResponse response2 = request.GetResponse())
                    {
                        using (StreamReader reader2 = new StreamReader(response2.GetResponseStream()))
                        {
                            reader2.ReadToEnd();
                        }
                    }
                    if (!storageConfig.EventsNumber.Contains(eventIndex))
                    {
                        // Recording index 0 also guarantees that EventsNumber is not empty when
                        // Max() is called below.
                        storageConfig.EventsNumber.Add(eventIndex);
                    }
                    eventIndex++;
                }
                string removeEventFormat = "http://{0}:{1}//cgi-bin/operator/param?action=remove&group=Event.List.E{2}";
                // Removes every index from 1 to the highest known index, including gaps. For
                // example, EventsNumber {0, 2} sends removals for E1 and E2.
                for (int i = 1; i <= storageConfig.EventsNumber.Max(); i++)
                {
                    url = string.Format(removeEventFormat, conString.ip, conString.port, i);
                    request = HttpSource.GetWebRequest(url, conString, NetworkTimeouts);
                    using (WebResponse response3 = request.GetResponse())
                    {
                        using (StreamReader reader3 = new StreamReader(response3.GetResponseStream()))
                        {
                            reader3.ReadToEnd();
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exception)
            {
                throw new SetMotionDetectorEventsException(conString, exception);
            }
            finally
            {
                if (request != null)
                {
                    request.Abort();
                }
            }
        }

        /// <summary>
        /// Reads the Input parameter group into one Pin per reported input. Each pin gets its
        /// normal state from the .di key and its enabled flag from the .trig key.
        /// </summary>
        public PinOptions GetInputOptions()
        {
            List<Pin> list = new List<Pin>();
            try
            {
                CameraResponse response = new CameraResponse(HttpSource.GetWebRequest("http://" + conString.Host + "/cgi-bin/admin/param?action=list&group=Input", conString, NetworkTimeouts), null, 0, true, null, default(CancellationToken));
                int inputCount = 0;
                // The flag is reset before parsing, so a failed read, an excluded model or zero
                // inputs all leave sensor support off.
                isSensorSupport = false;
                string key = "root.input.nbrofinputs";
                // For the listed models the input count is ignored, so they report no pins and no
                // sensor support.
                if (response.BodyLines.ContainsKey(key) && !_camModel.In(new string[] { N100, N120, N13201, N600, N630 }))
                {
                    inputCount = Convert.ToInt32(response.BodyLines[key]);
                    isSensorSupport = inputCount > 0;
                }
                for (int i = 0; i < inputCount; i++)
                {
                    Pin item = new Pin();
                    key = string.Format("root.input.i{0}.di", i);
                    if (response.BodyLines.ContainsKey(key) && (((string)response.BodyLines[key]) != null))
                    {
                        // "l" maps to NormalClosed and "h" to NormalOpen, compared
                        // case-insensitively. Any other value leaves the Pin default.
                        if (((string)response.BodyLines[key]).ToLower() == "l")
                        {
                            item.NormalState = PinNormalState.NormalClosed;
                        }
                        else if (((string)response.BodyLines[key]).ToLower() == "h")
                        {
                            item.NormalState = PinNormalState.NormalOpen;
                        }
                    }
                    key = string.Format("root.input.i{0}.trig", i);
                    if (response.BodyLines.ContainsKey(key))
                    {
                        // A pin is enabled only when its trigger is exactly "open".
                        item.Enabled = ((string)response.BodyLines[key]) == "open";
                    }
                    list.Add(item);
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(conString, "GetInputOptions", ex);
            }
            return new PinOptions(list);
        }

        /// <summary>
        /// Writes each pin's state and trigger in one update request and returns NOT_EXIST when the
        /// camera answers with a non-OK status. A successful write triggers the input alarm
        /// reconnect. An empty pin list returns HHERR_NOERROR without sending anything.
        /// </summary>
        public HHERR_CODE SetInputOptions(PinOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException("value");
            }
            if (securityLevel == UserSecurityLevelType.Unknown)
            {
                securityLevel = GetUserSecurityLevel();
            }
            if (securityLevel != UserSecurityLevelType.Administrator)
            {
                throw new PermissionRestrictionException(_conString, securityLevel);
            }
            HttpWebRequest request = null;
            CameraResponse response = null;
            HHERR_CODE result = HHERR_CODE.HHERR_NOERROR;
            if (options.Pins?.Count != 0)
            {
                try
                {
                    bool allowAutoRedirect = true;
                    // Automatic redirects are turned off for N37210 and when IsEmptyWebProxyNeed
                    // is set. Otherwise they are followed.
                    if (IsN37210Group || IsEmptyWebProxyNeed)
                    {
                        allowAutoRedirect = false;
                    }
                    string url = string.Format("http://{0}/cgi-bin/admin/param?action=update", _conString.Host);
                    for (int i = 0; i < options.Pins.Count; i++)
                    {
                        // This is the inverse of GetInputOptions. For example, pin 0 set to
                        // NormalClosed and enabled adds "&Input.I0.DI=L&Input.I0.Trig=open".
                        url += string.Format("&Input.I{0}.DI={1}", i, (options.Pins[i].NormalState == PinNormalState.NormalClosed) ? "L" : "H");
                        url += string.Format("&Input.I{0}.Trig={1}", i, options.Pins[i].Enabled ? "open" : "closed");
                    }
                    request = HttpSource.GetWebRequest(url, _conString, NetworkTimeouts, allowAutoRedirect);
                    response = new CameraResponse(request, null, NSeriesConstant.RequestLifetime, true, null, default(CancellationToken));
                    // The reconnect runs only after an OK status, so a rejected write leaves the
                    // listener as it was.
                    if (response.ResponseCode != HttpStatusCode.OK)
                    {
                        result = HHERR_CODE.NOT_EXIST;
                    }
                    else
                    {
                        InputAlarmReconnect(options);
                    }
                }
                catch (ThreadAbortException)
                {
                    // A thread abort is reported as NOT_EXIST instead of being wrapped.
                    result = HHERR_CODE.NOT_EXIST;
                }
                catch (Exception ex)
                {
                    // Here the request is aborted only on failure, before the exception is wrapped
                    // with the method name.
                    if (request != null)
                    {
                        request.Abort(response);
                    }
                    throw new CameraParamsSetException(_conString, "SetInputOptions", ex);
                }
            }
            return result;
        }

        /// <summary>
        /// Supplies the N-series alarm implementation, giving it this camera and a log4net-backed
        /// logger.
        /// </summary>
        protected override DeviceAlarms CreateAlarmsImpl()
        {
            return new NSeriesAlarms(this, new Log4NetLoggerFactory().CreateLogger<DeviceAlarms>());
        }

        /// <summary>
        /// Creates the alarm listeners under the lock first, then connects the motion and input
        /// listeners where they are needed. Both calls pass true, so a connect failure reaches the
        /// caller instead of only being published.
        /// </summary>
        protected override void AlarmConnect()
        {
            lock (lockAlarmListener)
            {
                alarms.CreateAlarmListeners();
            }

            if (IsMotionAlarmListenerNeeded)
            {
                MotionAlarmConnect(null, true);
            }
            if (IsInputAlarmListenerNeeded)
            {
                InputAlarmConnect(null, true);
            }
        }

        /// <summary>
        /// Attaches a motion listener if none exists yet, taking it from the shared listener when
        /// one is set. Otherwise it builds one itself, but only when the detector is supported and
        /// reported on. Failures become AlarmOnException, which is thrown or published depending on
        /// throwException.
        /// </summary>
        protected override void MotionAlarmConnect(MotionDetectorConfig motionConfig = null, bool throwException = false)
        {
            try
            {
                lock (lockAlarmListener)
                {
                    if (jointUseAlarmListener != null)
                    {
                        if (motionAlarmListener == null)
                        {
                            // The shared listener supplies the motion listener. The config is
                            // applied only when one is given, so a null config keeps whatever the
                            // listener already holds.
                            motionAlarmListener = jointUseAlarmListener.GetMotionAlarmListener();
                            if (motionConfig != null)
                            {
                                motionAlarmListener.MotionDetectorConfig = motionConfig;
                            }
                            motionAlarmListener.MotionDetectionOn += AlarmOnOff;
                            motionAlarmListener.MotionDetectionOff += AlarmOnOff;
                            motionAlarmListener.MotionDetectorSignalGet += MotionAlarmListener_MotionDetectorSignalGet;
                            motionAlarmListener.Start();
                        }
                    }
                    else
                    {
                        // A new listener is built only while none exists, which makes repeated
                        // connect calls harmless.
                        if (IsMotionDetectorSupport && (motionAlarmListener == null))
                        {
                            bool detectorOn = false;
                            try
                            {
                                if (motionConfig == null)
                                {
                                    motionConfig = GetMotionDetectorConfig();
                                }
                                detectorOn = motionConfig.IsDetectorOn;
                            }
                            catch (Exception ex)
                            {
                                // A failed config read is published, not thrown. detectorOn then
                                // stays false, so no listener is created.
                                ExceptionManager.Publish(new MotionDetectorOnException(_conString, ex));
                            }
                            if (detectorOn)
                            {
                                // Megapixel cameras and the new detector format use the listener
                                // that takes group flags. All other cameras use the listener bound
                                // to the type-specific detector port.
                                if ((cameraSubtype == CameraSubtype.Megapixel) || IsMotionDetectorNewFormat)
                                {
                                    GroupCamera device = GroupCamera.None;
                                    if (IsN13102Group)
                                    {
                                        device |= GroupCamera.IsN13102Group;
                                    }
                                    if (IsN35110Group)
                                    {
                                        device |= GroupCamera.IsN35110Group;
                                    }
                                    if (IsN37210Group)
                                    {
                                        device |= GroupCamera.IsN37210Group;
                                    }
                                    if (IsN6603Group)
                                    {
                                        device |= GroupCamera.IsN6603Group;
                                    }
                                    // The IsNormal flag can be set here only when
                                    // IsMotionDetectorNewFormat is true, because Normal is not
                                    // Megapixel.
                                    if (cameraSubtype == CameraSubtype.Normal)
                                    {
                                        device |= GroupCamera.IsNormal;
                                    }
                                    motionAlarmListener = new NewMotionAlarmListener(_conString, NetworkTimeouts, motionConfig, device);
                                }
                                else
                                {
                                    motionAlarmListener = new MotionAlarmListener(_conString, cameraTypeSpecificParameters.detectorPort, NetworkTimeouts, motionConfig);
                                }
                                // Both the on and the off events go to AlarmOnOff, which reads the
                                // state from the message itself.
                                motionAlarmListener.MotionDetectionOn += AlarmOnOff;
                                motionAlarmListener.MotionDetectionOff += AlarmOnOff;
                                motionAlarmListener.MotionDetectorSignalGet += MotionAlarmListener_MotionDetectorSignalGet;
                                motionAlarmListener.Start();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AlarmOnException exception = new AlarmOnException(_conString, AlarmType.Motion.ToString(), ex);
                if (throwException)
                {
                    throw exception;
                }
                ExceptionManager.Publish(exception);
            }
        }

        /// <summary>
        /// Attaches a sensor listener the same way as the motion path. It uses the shared listener
        /// when one is set; otherwise it requires sensor support and at least one enabled pin.
        /// </summary>
        protected override void InputAlarmConnect(PinOptions inputOptions = null, bool throwException = false)
        {
            try
            {
                lock (lockAlarmListener)
                {
                    if (jointUseAlarmListener != null)
                    {
                        if (sensorAlarmListener == null)
                        {
                            sensorAlarmListener = jointUseAlarmListener.GetSensorAlarmListener();
                            if (inputOptions != null)
                            {
                                sensorAlarmListener.InputOptions = inputOptions;
                            }
                            sensorAlarmListener.SensorOn += new AlarmEventHandler(AlarmOnOff);
                            sensorAlarmListener.SensorOff += new AlarmEventHandler(AlarmOnOff);
                            sensorAlarmListener.Start();
                        }
                    }
                    else if (IsSensorSupport && (sensorAlarmListener == null))
                    {
                        bool enabledAny = false;
                        try
                        {
                            if (inputOptions == null)
                            {
                                inputOptions = GetInputOptions();
                            }
                            enabledAny = inputOptions.EnabledAny;
                        }
                        catch (Exception ex)
                        {
                            // Unlike the motion path, a failed options read is thrown. The outer
                            // catch then turns it into AlarmOnException.
                            throw new SensorOnException(_conString, ex);
                        }
                        if (enabledAny)
                        {
                            sensorAlarmListener = new SensorAlarmListener(_conString, NetworkTimeouts, inputOptions);
                            sensorAlarmListener.SensorOn += new AlarmEventHandler(AlarmOnOff);
                            sensorAlarmListener.SensorOff += new AlarmEventHandler(AlarmOnOff);
                            sensorAlarmListener.Start();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AlarmOnException exception = new AlarmOnException(_conString, AlarmType.Input.ToString(), ex);
                if (throwException)
                {
                    throw exception;
                }
                ExceptionManager.Publish(exception);
            }
        }

        /// <summary>
        /// Disposes the alarm listeners under the lock, tolerating a null alarms, then detaches the
        /// motion and input listeners.
        /// </summary>
        protected override void AlarmDisconnect()
        {
            lock (lockAlarmListener)
            {
                alarms?.DisposeAlarmListeners();
            }
            MotionAlarmDisconnect();
            InputAlarmDisconnect();
        }

        protected override void MotionAlarmDisconnect()
        {
            try
            {
                lock (lockAlarmListener)
                {
                    if (motionAlarmListener != null)
                    {
                        // Removing a newly created delegate works because delegates compare equal
                        // by target and method. The listener is then stopped and disposed.
                        motionAlarmListener.MotionDetectionOn -= new AlarmEventHandler(AlarmOnOff);
                        motionAlarmListener.MotionDetectionOff -= new AlarmEventHandler(AlarmOnOff);
                        motionAlarmListener.MotionDetectorSignalGet -= MotionAlarmListener_MotionDetectorSignalGet;
                        motionAlarmListener.Stop();
                        motionAlarmListener.Dispose();
                        // Clearing the field lets a later connect create a new listener, since
                        // connect checks for null.
                        motionAlarmListener = null;
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionManager.Publish(new AlarmOffException(_conString, exception));
            }
        }

        protected override void InputAlarmDisconnect()
        {
            try
            {
                lock (lockAlarmListener)
                {
                    if (sensorAlarmListener != null)
                    {
                        sensorAlarmListener.SensorOn -= new AlarmEventHandler(AlarmOnOff);
                        sensorAlarmListener.SensorOff -= new AlarmEventHandler(AlarmOnOff);
                        sensorAlarmListener.Stop();
                        sensorAlarmListener.Dispose();
                        // Cleared for the same reason as the motion listener. Failures during
                        // teardown are published, not thrown.
                        sensorAlarmListener = null;
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionManager.Publish(new AlarmOffException(_conString, exception));
            }
        }

        /// <summary>
        /// Turns a listener message into a motion or input alarm event. Any message that is not an
        /// ALARM_STATUS_OUTPUT is ignored.
        /// </summary>
        private void AlarmOnOff(object sender, object message)
        {
            try
            {
                if (!(message is ALARM_STATUS_OUTPUT))
                {
                    return;
                }
                ALARM_STATUS_OUTPUT alarmStatus = (ALARM_STATUS_OUTPUT)message;
                // The sender's type picks the event, and a status of 1 means the alarm is active.
                // Senders of any other type raise nothing.
                if (sender is MotionAlarmListener)
                {
                    OnMotionDetectorAlarm(this, new AlarmStatusChangedArgs(AlarmType.Motion, alarmStatus.statusMotionAlarm == 1, 0x00));
                    return;
                }
                if (sender is SensorAlarmListener)
                {
                    OnInputAlarm(this, new AlarmStatusChangedArgs(AlarmType.Input, alarmStatus.statusSensorAlarm == 1, 0x00));
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exception)
            {
                // Errors raised while handling an event are published, so they never escape into
                // the listener that called this handler.
                ExceptionManager.Publish(new EventProcessingException("AlarmOnOff", _conString, exception));
            }
        }
    }
}
