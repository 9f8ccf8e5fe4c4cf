/*
 * Reads and writes settings of a BD-series camera over HTTP, mostly through param.cgi list and
 * update queries whose response lines are looked up by lowercase dotted keys. It covers the
 * recording schedule, text overlay, input pins, device identity, date and time, reboot,
 * firmware-upload progress and serialisation. Getters usually collect absent keys into a list and
 * throw CameraParamsReceptionException naming them. Setters check administrator rights first and
 * either throw or publish failures and return HHNET_COM_ERROR. Input options are kept in a
 * 60-second cache that both the getter and the setter refresh. Date setting and reboot send their
 * requests asynchronously and do not wait for the camera's answer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net;
using VideoSource;
using System.Runtime.Serialization;
using System.Reflection;
using System.Threading;
using System.Linq;
using System.Drawing;
using Peldatro.Net;
using Peldatro.DifferentPublishExceptions;
using Peldatro.Camera;
using Microsoft.ApplicationBlocks.ExceptionManagement;


using Peldatro.Camera;
using Peldatro.CameraStream;
using Peldatro.WebSourceView;
using ScheduleElement = Peldatro.Camera.ScheduleElement;
using HttpAuthentication = Peldatro.Net.HttpAuthentication;

namespace Peldatro.BDSeries
{
	public partial class Camera : BaseCamera, IJointUseElementProvider, ISerializable
	{
        #region Schedule
		/// <summary>
		/// Builds a CamSchedule from the Recording.R0 group with a single request. Absent keys do
		/// not stop parsing; their names are joined into missingParams and thrown together after
		/// the try block, for example "ScheduleInterval, ScheduleDays". Parse errors such as a
		/// non-numeric hour are wrapped in CameraParamsReceptionException and not published.
		/// </summary>
		private CamSchedule GetSchedule()
		{
			CamSchedule camSchedule = new CamSchedule();
            string missingParams = "";
			try
			{
                CameraResponse response = HttpSource.GetCameraResponse(
                    @"/cgi-bin/admin/param.cgi?action=list&group=Recording.R0",
                    conString, NetworkTimeouts);
                if (response.BodyLines.Contains("root.recording.r0.enabled"))
				{
                    // Any value other than cYes, including an unexpected string, yields Enabled =
                    // false.
                    if ( (string)response.BodyLines["root.recording.r0.enabled"] == cYes)
						camSchedule.Enabled = true;
					else
						camSchedule.Enabled = false;
				}
				else
                    missingParams += (missingParams.Length == 0 ? "" : ", ") + "ScheduleEnabled";
				
				// Both times are offsets from DateTime.MinValue. start holds the time of day and
				// finish holds the duration, so "08:30" with "09:15" gives start = 08:30 and
				// finish = 09:15 on day one.
				DateTime start = DateTime.MinValue;
				DateTime finish = DateTime.MinValue;
                if (response.BodyLines.Contains("root.recording.r0.starttime")
                    && response.BodyLines.Contains("root.recording.r0.duration"))
				{
					string[] temp = ((string)response.BodyLines["root.recording.r0.starttime"]).Split(':');
					// Convert.ToByte throws on values above 255 or non-numeric text, and a value
					// without ':' fails on temp[1]. Both cases end in the catch below.
					byte hour = Convert.ToByte(temp[0]);
					byte minute = Convert.ToByte(temp[1]);
					start = start.AddHours(hour);
					start = start.AddMinutes(minute);
					
					temp = ((string)response.BodyLines["root.recording.r0.duration"]).Split(':');
					hour = Convert.ToByte(temp[0]);
					minute = Convert.ToByte(temp[1]);
					finish = finish.AddHours(hour);
					finish = finish.AddMinutes(minute);
				}
				else
                    missingParams += (missingParams.Length == 0 ? "" : ", ") + "ScheduleInterval";
				
				if (response.BodyLines.Contains("root.recording.r0.weekdays"))
				{
					// The weekdays value is a string of seven 0/1 digits, Sunday first, read as a
					// decimal integer, so leading zeros vanish: "0111110" becomes 111110.
					int days = Convert.ToInt32(response.BodyLines["root.recording.r0.weekdays"]);
					// An Everyday element carrying the parsed start and duration is added only
					// when all seven days are set. Otherwise the time interval is not stored
					// anywhere in the result.
					if (days == 1111111)
						camSchedule.Everyday.Add(new ScheduleElement(start, finish, true));

                    // Each digit is peeled off from the highest place down. When the digit is 1
                    // its place value is subtracted, so the next division sees only lower digits.
                    // Example 111110: Sunday 111110/1000000 = 0 gives false; Monday 111110/100000
                    // = 1 gives true and leaves 11110.
                    if (Math.Floor((double)(days / 1000000)) == 1)
                    {
                        // Per-day elements carry only the Active flag. Their start and finish are
                        // always MinValue, and SetSchedule reads only element [0].Active.
                        camSchedule.Sunday.Add(new ScheduleElement(DateTime.MinValue, DateTime.MinValue, true));
                        days -= 1000000;
                    }
                    else
                        camSchedule.Sunday.Add(new ScheduleElement(DateTime.MinValue, DateTime.MinValue, false));

                    if (Math.Floor((double)(days / 100000)) == 1)
                    {
                        camSchedule.Monday.Add(new ScheduleElement(DateTime.MinValue, DateTime.MinValue, true));
                        days -= 100000;
                    }
                    else
                        camSchedule.Monday.Add(new ScheduleElement(DateTime.MinValue, DateTime.MinValue, false));

                    if (Math.Floor((double)(days / 10000)) == 1)
                    {
                        camSchedule.Tuesday.Add(new ScheduleElement(DateTime.MinValue, DateTime.MinValue, true));
                        days -= 10000;
                    }
                    else
                        camSchedule.Tuesday.Add(new ScheduleElement(DateTime.MinValue, DateTime.MinValue, false));

                    if (Math.Floor((double)(days / 1000)) == 1)
                    {
                        camSchedule.Wednesday.Add(new ScheduleElement(DateTime.MinValue, DateTime.MinValue, true));
                        days -= 1000;
                    }
                    else
                        camSchedule.Wednesday.Add(new ScheduleElement(DateTime.MinValue, DateTime.MinValue, false));

                    if (Math.Floor((double)(days / 100)) == 1)
                    {
                        camSchedule.Thursday.Add(new ScheduleElement(DateTime.MinValue, DateTime.MinValue, true));
                        days -= 100;
                    }
                    else
                        camSchedule.Thursday.Add(new ScheduleElement(DateTime.MinValue, DateTime.MinValue, false));

                    if (Math.Floor((double)(days / 10)) == 1)
                    {
                        camSchedule.Friday.Add(new ScheduleElement(DateTime.MinValue, DateTime.MinValue, true));
                        days -= 10;
                    }
                    else
                        camSchedule.Friday.Add(new ScheduleElement(DateTime.MinValue, DateTime.MinValue, false));

                    // After the six subtractions only the Saturday digit remains, so days is 0 or
                    // 1 here for well-formed input.
                    if (days == 1)
                        camSchedule.Saturday.Add(new ScheduleElement(DateTime.MinValue, DateTime.MinValue, true));
                    else
                        camSchedule.Saturday.Add(new ScheduleElement(DateTime.MinValue, DateTime.MinValue, false));
				}
				else
                    missingParams += (missingParams.Length == 0 ? "" : ", ") + "ScheduleDays";
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
                throw new CameraParamsReceptionException(_conString, "ScheduleParams", ex, "", PublishVariants.NotPublish);
			}
            if (missingParams.Length > 0)
                throw new CameraParamsReceptionException(_conString, missingParams, "");
			return camSchedule;
		}
		/// <summary>
		/// Writes enabled state, weekdays and, when present, start time and duration in one update
		/// request. Unlike GetSchedule, communication failures are published and reported through
		/// the returned code rather than thrown. The permission check is the only path that throws.
		/// </summary>
		private HHERR_CODE SetSchedule(CamSchedule schedule)
		{
            if (securityLevel < UserSecurityLevelType.Administrator)
                throw new PermissionRestrictionException(_conString, securityLevel);
			HHERR_CODE err = HHERR_CODE.HHERR_NOERROR;
            string request = "";
			try
			{
                request += "/cgi-bin/admin/param.cgi?action=update";
				
                request += "&Recording.R0.Enabled=" + (schedule.Enabled == true ? cYes : cNo);
                // Digits are emitted Sunday to Saturday, the same order GetSchedule decodes. A day
                // with an empty list is written as "0".
                string weekDaysStr = (schedule.Sunday.Count > 0 ? (schedule.Sunday[0].Active ? "1" : "0") : "0")
                    + (schedule.Monday.Count > 0 ? (schedule.Monday[0].Active ? "1" : "0") : "0")
                    + (schedule.Tuesday.Count > 0 ? (schedule.Tuesday[0].Active ? "1" : "0") : "0")
                    + (schedule.Wednesday.Count > 0 ? (schedule.Wednesday[0].Active ? "1" : "0") : "0")
                    + (schedule.Thursday.Count > 0 ? (schedule.Thursday[0].Active ? "1" : "0") : "0")
                    + (schedule.Friday.Count > 0 ? (schedule.Friday[0].Active ? "1" : "0") : "0")
                    + (schedule.Saturday.Count > 0 ? (schedule.Saturday[0].Active ? "1" : "0") : "0");
                request += "&Recording.R0.Weekdays=" + weekDaysStr;

                // Without an Everyday element neither start time nor duration is sent, so the
                // camera keeps its current interval.
                if (schedule.Everyday.Count > 0)
                {
                    request += "&Recording.R0.Starttime=" + schedule.Everyday[0].Start.ToString("HH:mm");

                    // days holds whole hours: (Finish.Day - 1) * 24 plus the finish hour minus the
                    // start hour. Example: Start 08:30, Finish on day one at 17:45 gives 9 hours
                    // and 15 minutes, sent as "9:15".
                    int days = (schedule.Everyday[0].Finish.Day - 1) * 24 + schedule.Everyday[0].Finish.Hour -
                        schedule.Everyday[0].Start.Hour;
                    int minutes = schedule.Everyday[0].Finish.Minute - schedule.Everyday[0].Start.Minute;
                    if (minutes < 0)
                    {
                        days++;
                        minutes = minutes + 60;
                    }
                    // The minute count is formatted through a DateTime so that it always has two
                    // digits, for example 5 becomes "05".
                    DateTime s = new DateTime();
                    s = s.AddMinutes(minutes);
                    request += "&Recording.R0.Duration=" + days.ToString() + ":" + s.ToString("mm");
                }

                HttpSource.GetCameraResponse(request, conString, NetworkTimeouts);
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(new CameraParamsSetException(conString, "ScheduleParams", ex));
				err = HHERR_CODE.HHNET_COM_ERROR;
			}
			return err;
		}
        #endregion

        #region OSD Config    

        #region New

        /// <summary>
        /// Reads the Image.I0.Text group into an OSDOptions. Keys that are absent simply leave the
        /// corresponding property at its default; no missing-field error is raised, unlike the
        /// schedule and info readers. Failures are wrapped without publishing.
        /// </summary>
        public OSDOptions GetNOSDConfig()
        {
            OSDOptions options = new OSDOptions();
            try
            {
                CameraResponse response = HttpSource.GetCameraResponse(
                    @"/cgi-bin/admin/param.cgi?action=list&group=Image.I0.Text",
                    _conString, NetworkTimeouts);
                if (response.BodyLines.ContainsKey("root.image.i0.text.dateenabled"))
                {
                    if ((string)response.BodyLines["root.image.i0.text.dateenabled"] == cYes)
                        options.DateOn = true;
                    else
                        options.DateOn = false;
                }

                if (response.BodyLines.ContainsKey("root.image.i0.text.clockenabled"))
                {
                    if ((string)response.BodyLines["root.image.i0.text.clockenabled"] == cYes)
                        options.ClockOn = true;
                    else
                        options.ClockOn = false;
                }

                if (response.BodyLines.ContainsKey("root.image.i0.text.textenabled"))
                {
                    if ((string)response.BodyLines["root.image.i0.text.textenabled"] == cYes)
                        options.TextOn = true;
                    else
                        options.TextOn = false;
                }

                if (response.BodyLines.ContainsKey("root.image.i0.text.string"))
                    options.Text = (string)response.BodyLines["root.image.i0.text.string"];
                if (response.BodyLines.ContainsKey("root.image.i0.text.color"))
                    options.Color = (string)response.BodyLines["root.image.i0.text.color"];
                if (response.BodyLines.ContainsKey("root.image.i0.text.bgcolor"))
                    options.BGColor = (string)response.BodyLines["root.image.i0.text.bgcolor"];
            }
            catch (ThreadAbortException ex)
            {
                // A thread abort is passed on to the caller instead of being wrapped as a
                // reception error.
                throw ex;
            }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(_conString, "OSDConfig", e, "", PublishVariants.NotPublish);
            }
            return options;
        }


        /// <summary>
        /// Sends all six overlay values in one update request. Only the text is URL-escaped, with
        /// null sent as empty; the colour strings are appended as they are. A thread abort is
        /// swallowed and still reports HHERR_NOERROR.
        /// </summary>
        public HHERR_CODE SetNOSDConfig(OSDOptions options)
        {
            try
            {
                HttpSource.GetCameraResponse("/cgi-bin/admin/param.cgi?action=update"
                    + "&Image.I0.Text.Color="
                    + options.Color + "&Image.I0.Text.BGColor="
                    + options.BGColor + "&Image.I0.Text.String="
                    + Uri.EscapeDataString(options.Text ?? string.Empty) + "&Image.I0.Text.DateEnabled=" + (options.DateOn ? cYes : cNo)
                    + "&Image.I0.Text.ClockEnabled=" + (options.ClockOn ? cYes : cNo) +
                    "&Image.I0.Text.TextEnabled=" + (options.TextOn ? cYes : cNo),
                    _conString, NetworkTimeouts);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception e)
            {
                throw new CameraParamsSetException(conString, "SetOSDConfig", e);
            }

            return HHERR_CODE.HHERR_NOERROR;
        }

        /// <summary>
        /// Returns a copy of the locally held overlay so that callers cannot change curTextOverlay
        /// through the returned object.
        /// </summary>
        public override IAMTextOverlay GetOSDConfig()
        {
            return (TextOverlay)curTextOverlay.Clone();
        }
        /// <summary>
        /// Only updates local state and contacts no device. It stores a copy of the options and
        /// mirrors each visibility flag into cameraTypeSpecificParameters as a byte, where
        /// Convert.ToByte maps true to 1 and false to 0. It always returns HHERR_NOERROR.
        /// </summary>
        public override HHERR_CODE SetOSDConfig(IAMTextOverlay options)
        {
            HHERR_CODE err = HHERR_CODE.HHERR_NOERROR;
            curTextOverlay = (TextOverlay)options.Clone();

            cameraTypeSpecificParameters.DateOSD = Convert.ToByte(curTextOverlay.IsVisibleDate);
            cameraTypeSpecificParameters.TimeOSD = Convert.ToByte(curTextOverlay.IsVisibleTime);
            cameraTypeSpecificParameters.WeekOSD = Convert.ToByte(curTextOverlay.IsVisibleWeek);
            cameraTypeSpecificParameters.TitleOSD = Convert.ToByte(curTextOverlay.IsVisibleTitle);
            cameraTypeSpecificParameters.BitrateOSD = Convert.ToByte(curTextOverlay.IsVisibleBitrate);
            cameraTypeSpecificParameters.Title = curTextOverlay.Title;
            return err;
        }

        #endregion

        #endregion

        /// <summary>
        /// When no response is passed, a cached copy younger than 60 seconds is returned. Otherwise
        /// the Input and Event groups are fetched. A caller that passes its own response bypasses
        /// the cache but still refreshes it. Each returned or cached value is a clone, so later
        /// edits by the caller don't change the cache.
        /// </summary>
        private PinOptions GetInputOptions(CameraResponse response = null)
        {
            List<Pin> pins = new List<Pin>();
            try
            {
                if (response == null)
                {
                    if (inputOptionsCache != null && settingsUpdateTimestamps.ContainsKey("inputOptionsCache"))
                    {
                        TimeSpan timeSpan = DateTime.Now - settingsUpdateTimestamps["inputOptionsCache"];
                        if (timeSpan.TotalSeconds <= 60)
                            return (PinOptions)inputOptionsCache.Clone();
                    }

                    response = HttpSource.GetCameraResponse(
                        @"/cgi-bin/admin/param.cgi?action=list&group=" + GetInputOptionsGroupRequestString(),
                        conString, NetworkTimeouts);
                }

                // If the input count key is absent the count stays 0 and an empty PinOptions is
                // returned and cached.
                int inputsNumber = 0;
                var key = @"root.input.nbrofinputs";
                if (response.BodyLines.Contains(key))
                    inputsNumber = Convert.ToInt32(response.BodyLines[key]);

                for (int i = 0; i < inputsNumber; i++)
                {
                    BDSeriesInputPin pin = new BDSeriesInputPin();

                    key = string.Format(@"root.input.i{0}.trig", i);
                    if (response.BodyLines.ContainsKey(key))
                    {
                        // NormalState is left at its default unless the value is exactly "closed"
                        // or "open".
                        if ((string)response.BodyLines[key] == @"closed")
                            pin.NormalState = PinNormalState.NormalClosed;
                        else if ((string)response.BodyLines[key] == @"open")
                            pin.NormalState = PinNormalState.NormalOpen;
                    }

                    // Input 0 is tied to event E0 and input i > 0 to event E(i+2), so inputs 1, 2
                    // and 3 use E3, E4 and E5. These are the event entries requested by
                    // GetInputOptionsGroupRequestString.
                    int eNum = i != 0 ? i + 2 : 0;
                    key = string.Format(@"root.event.e{0}.enabled", eNum);
                    if (response.BodyLines.ContainsKey(key))
                    {
                        // "scheduled" enables the pin and reads its schedule index. cYes enables
                        // it without a schedule. Any other value leaves the pin's defaults.
                        if ((string)response.BodyLines[key] == @"scheduled")
                        {
                            pin.Enabled = true;

                            key = string.Format(@"root.event.e{0}.schedule", eNum);
                            if (response.BodyLines.ContainsKey(key))
                                pin.ScheduleIndex = Convert.ToInt32(response.BodyLines[key]);
                        }
                        else if ((string)response.BodyLines[key] == cYes)
                            pin.Enabled = true;
                    }

                    pins.Add(pin);
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(conString, "GetInputOptions", ex, "", PublishVariants.NotPublish);
            }
            // The timestamp and cache are refreshed on every successful parse, including calls
            // that were given a ready response.
            var result = new PinOptions(pins);
            settingsUpdateTimestamps["inputOptionsCache"] = DateTime.Now;
            inputOptionsCache = (PinOptions)result.Clone();
            return result;
        }
        /// <summary>
        /// Lists the groups fetched by GetInputOptions. It must stay in step with the event numbers
        /// computed there.
        /// </summary>
        private string GetInputOptionsGroupRequestString()
        {
            return "Input,Event.E0.Enabled,Event.E0.Schedule,Event.E3.Enabled,Event.E3.Schedule,Event.E4.Enabled,Event.E4.Schedule,Event.E5.Enabled,Event.E5.Schedule";
        }

        /// <summary>
        /// Writes every pin in one update request, using the same input-to-event numbering as
        /// GetInputOptions. An empty pin list returns success without contacting the camera. Pins
        /// must be BDSeriesInputPin; any other type causes a cast failure that is published and
        /// reported as HHNET_COM_ERROR.
        /// </summary>
        private HHERR_CODE SetInputOptions(PinOptions options)
        {
            if (securityLevel < UserSecurityLevelType.Administrator)
                throw new PermissionRestrictionException(_conString, securityLevel);

            HHERR_CODE err = HHERR_CODE.HHERR_NOERROR;

            if (options.Pins.Count == 0)
                return err;

            try
            {
                string request = @"/cgi-bin/admin/param.cgi?action=update";
                for (int i = 0; i < options.Pins.Count; i++)
                {
                    BDSeriesInputPin pin = (BDSeriesInputPin)options.Pins[i];
                    // Pins with an undefined normal state are not sent, so the camera keeps its
                    // current trigger setting for them.
                    if (pin.NormalState != PinNormalState.Undefined)
                    {
                        var trig = pin.NormalState == PinNormalState.NormalOpen ? "closed" : "open";
                        request += string.Format(@"&root.input.i{0}.trig={1}", i, trig);
                    }

                    int eNum = i != 0 ? i + 2 : 0;
                    // A non-negative ScheduleIndex takes priority over Enabled: the event is set
                    // to scheduled mode and pin.Enabled is not sent.
                    if (pin.ScheduleIndex >= 0)
                    {
                        request += string.Format(@"&root.event.e{0}.enabled=scheduled", eNum);
                        request += string.Format(@"&root.event.e{0}.schedule={1}", eNum, pin.ScheduleIndex);
                    }
                    else
                        request += string.Format(@"&root.event.e{0}.enabled={1}", eNum, pin.Enabled ? cYes : cNo);
                }

                HttpSource.GetCameraResponse(request, conString, NetworkTimeouts);

                // Once the request succeeds, the sent options become the cached value. A
                // GetInputOptions call within 60 seconds returns them without asking the camera.
                settingsUpdateTimestamps["inputOptionsCache"] = DateTime.Now;
                inputOptionsCache = (PinOptions)options.Clone();

                // Runs only after the update request and cache refresh have succeeded.
                AlarmReconnect();
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new CameraParamsSetException(conString, "SetInputOptions", ex));
                err = HHERR_CODE.HHNET_COM_ERROR;
            }
            return err;
        }

        /// <summary>
        /// Returns false without a form while a settings change is in progress. The video, image
        /// and date-time categories share one form object, currentSettings. Its image and date-time
        /// data are refreshed on every call, and the save handler is attached only if none is
        /// attached yet, so repeated calls don't subscribe it twice. Any failure is wrapped in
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
                    case SettingsCategory.VideoOptions:
                    case SettingsCategory.ImageOptions:
                    case SettingsCategory.DateTimeOptions:
                        if (currentSettings == null)
                            return false;

                        GetImageSettings();
                        if (!currentSettings.ImageSettings.HasEvent)
                            currentSettings.ImageSettings.SaveSettingsNeeded += new EventHandler<SaveSettingsNeededArgs>(SaveSettingsNeeded);

                        FillDateTimeSettings();
                        if (!currentSettings.HasEvent)
                            currentSettings.SaveSettingsNeeded += new EventHandler<SaveSettingsNeededArgs>(SaveSettingsNeeded);

                        // Tells the shared form which of the three categories to show first.
                        currentSettings.InitiallySelectedSettingsCategory = type;
                        form = currentSettings;
                        return true;
                    case SettingsCategory.NetworkOptions:
                        // The detector port is copied onto the base network form only when the
                        // base call succeeded and the camera-specific parameters exist.
                        bool result = base.TryGetForm(type, out form);
                        if (result && cameraTypeSpecificParameters != null)
                            ((ConnectConfigForm)form).Options.DetectorPort = cameraTypeSpecificParameters.detectorPort;
                            
                        return result;
                    default:
					return base.TryGetForm(type, out form);
				}
			}
            catch (Exception e)
            {
                throw new GetFormException(conString, type, e);
            }
		}

        /// <summary>
        /// Reports every file as OK without reading it.
        /// </summary>
        public override CheckFirmwareStates CheckFirmwareVersion(string file)
		{
			return CheckFirmwareStates.OK;
		}

		/// <summary>
		/// Contains exactly one entry, the current model name.
		/// </summary>
		private string[] camVariantsList()
		{
            return new string[] { CamModel};
        }

        /// <summary>
        /// Runs on its own thread with the uploaded file name as the argument. It starts a
        /// one-second timer and blocks until fwProgressTick signals timerStopEvent, after which the
        /// timer is disposed. sharedFileName and timerCounter are shared with the tick callback.
        /// </summary>
        private void CameraProgressWatcher(object fileNameObj)
        {
            sharedFileName = (string)fileNameObj;

            timerCounter = 0;
            using (System.Threading.Timer timer = new System.Threading.Timer(fwProgressTick, null, 1000, 1000))
            {
                timerStopEvent.Wait();
            }
        }

        /// <summary>
        /// Progress is simulated from elapsed ticks over a fixed 110 ticks of about one second
        /// each, not read from the camera. Example: tick 55 reports 50 percent, and tick 110
        /// reports 100. The tick after that resets the counter and releases CameraProgressWatcher.
        /// </summary>
        private void fwProgressTick(object state)
        {
            try
            {
                if (timerCounter < 110)
                {
                    timerCounter++;
                    OnFileUploadInProgress(this, sharedFileName, Convert.ToInt32(((double)timerCounter / 110.0) * 100));
                }
                else if (timerCounter == 110)
                {
                    timerCounter = 0;
                    timerStopEvent.Set();
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }

		/// <summary>
		/// Skips the HTTP query when FillDeviceByJointParameters reports that it has filled the
		/// device. Otherwise it fetches firmware, model, MAC, host name and resolution in one
		/// request, parses them, then lets the base class complete its part. Errors other than
		/// thread aborts are wrapped without publishing.
		/// </summary>
		public override HHERR_CODE FillCamInfo()
		{
            if (!FillDeviceByJointParameters())
            {
                try
                {
                    CameraResponse response = HttpSource.GetCameraResponse(
                        @"/cgi-bin/admin/param.cgi?action=list&group=Properties.Firmware.Version&group=Brand.ProdShortName&group=Network.eth0.MACAddress"
                        + "&group=Network.HostName&group=Properties.Image.Resolution",
                        _conString, NetworkTimeouts);
                    FillCamInfo(response);
                    return base.FillCamInfo();
                }
                catch (ThreadAbortException ex)
                {
                    throw ex;
                }
                catch (Exception e)
                {
                    throw new CameraParamsReceptionException(_conString, "CamInfo", e, "", PublishVariants.NotPublish);
                }
            }
            else
                return HHERR_CODE.HHERR_NOERROR;
		}

        /// <summary>
        /// Firmware version is mandatory and its absence throws at once. Model, MAC and host name
        /// fall back to "", six zero bytes and "" when absent, and their names are collected. The
        /// exception for them is thrown only after every field has been tried, so GetNetworkConfig
        /// and infoFilled are reached only when all three are present.
        /// </summary>
        private void FillCamInfo(CameraResponse response)
        {
            List<string> missingFields = new List<string>();

            string firmRev = response["root.properties.firmware.version"];
            if (String.IsNullOrEmpty(firmRev))
                throw new CameraParamsReceptionException(_conString, "root.properties.firmware.version", "");

            // The firmware version object is created only once; later calls keep the first value
            // even if the camera reports a different one.
            if (_FirmwareVersion == null)
                FirmwareVersion = new BDFirmwareVersion(firmRev);

            if (response.BodyLines.ContainsKey("root.audio.duplexmode")
                && (string)response.BodyLines["root.audio.duplexmode"] == "disable")
            {
                isAudioEnabled = false;
            }

            if (response.BodyLines.ContainsKey("root.brand.prodshortname"))
            {
                _camModel = (string)response.BodyLines["root.brand.prodshortname"];
                // Some reported product names are replaced by model constants. The firmware
                // comparison picks the H and ZH variants only for that one exact firmware version.
                if (_camModel == NV103)
                    _camModel = BD4330DM;

                if (_camModel == BD4330RVD)
                    _camModel = BD4330RVD;

                if (_camModel == BD4330RV  && FirmwareVersion==new BDFirmwareVersion("bw20120815NSA"))
                    _camModel = BD4330RVH;
                else if (_camModel == BD4330RVD && FirmwareVersion == new BDFirmwareVersion("bw20120815NSA"))
                    _camModel = BD4330RVZH;


                this.NetworkSettings.CameraModel = _camModel;

                // Runs only when a model name was received, after the name rewrites above. It also
                // gets the full response for further detail.
                UpdateCamModelFromMarketingModel(_camModel, FirmwareVersion, response);

                UpdateJointUseElement();
            }
            else
            {
                _camModel = "";
                missingFields.Add("Brand.ProdShortName");
            }

            if (response.BodyLines.ContainsKey("root.network.eth0.macaddress"))
            {
                _macAddress = MACAddress.StringToMacAddress((string)response.BodyLines["root.network.eth0.macaddress"]);
                this.NetworkSettings.MACAddress = _macAddress;
            }
            else
            {
                _macAddress = new byte[6];
                missingFields.Add("MACAddress");
            }

            if (response.BodyLines.ContainsKey("root.network.hostname"))
            {
                DeviceName = (string)response.BodyLines["root.network.hostname"];
                this.NetworkSettings.CameraName = DeviceName;
            }
            else
            {
                DeviceName = "";
                missingFields.Add("Network.HostName");
            }

            // Set before the missing-field check, so it holds 1 even when the call ends with an
            // exception.
            channelNum = 1;

            if (missingFields.Count > 0)
            {
                // Joins the collected names with commas, for example "MACAddress,
                // Network.HostName".
                string fields = missingFields.Aggregate((i, a) => i += ", " + a);
                throw new CameraParamsReceptionException(_conString, fields, "");
            }

            GetNetworkConfig();

            NetworkSettings.infoFilled = true;
        }

        /// <summary>
        /// Alarm and I/O-controller support follow the model's motion and sensor flags. Settings
        /// export and import and all three RTSP transport modes are always reported as supported.
        /// </summary>
        protected override Capabilities GetCapabilities()
        {
            return new Capabilities()
            {
                Alarms =
                {
                    MotionDetectorSupported = IsMotionDetectorSupport,
                    InputSupported = IsSensorSupport
                },
                Maintenance =
                {
                    ExportSettingsSupported = true,
                    ImportSettingsSupported = true
                },
                MediaReceivingProtocols =
                {
                    RtspTcpSupported = true,
                    RtspUdpSupported = true,
                    RtspMulticastSupported = true
                },
                IOControllerManagerSupported = IsSensorSupport
            };
        }

        /// <summary>
        /// Sends the date and time components of dt exactly as given, with no time-zone conversion
        /// in this method. The request is started asynchronously, so HHERR_NOERROR means only that
        /// it was sent. Failures of the reply are published later by DateTimeSetCallback, and a
        /// thread abort yields HHNET_COM_ERROR.
        /// </summary>
        public override HHERR_CODE SetDateTime(DateTime dt)
        {
            HHERR_CODE err = HHERR_CODE.HHERR_NOERROR;

            HttpWebRequest request = null;
            try
            {
                Dictionary<string, string> authParams = AuthenticationCache.Instance.GetAuthParameters(conString.HttpHost);
                string path = string.Format(@"/cgi-bin/admin/date.cgi?action=set&year={0}&month={1}&day={2}&hour={3}&minute={4}&second={5}",
                          dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
                // The port is left out of the URL when it is zero or negative. The last argument
                // tells GetWebRequest whether cached authentication parameters are missing.
                request = HttpSource.GetWebRequest(
                    @"http://" + _conString.ip + (_conString.port > 0 ? @":" + _conString.port : @"") + path,
                    _conString, NetworkTimeouts, true, authParams == null);


                // With cached parameters the Authorization header is computed here from the path
                // and HTTP method, so the first request already carries credentials.
                if (authParams != null)
                {
                    string header = HttpAuthentication.GetAuthorizationHeadValue(authParams, conString, path, request.Method);
                    if (!String.IsNullOrEmpty(header))
                        request.Headers.Add("Authorization", header);
                }

                request.BeginGetResponse(new AsyncCallback(DateTimeSetCallback), request);
            }
            catch (ThreadAbortException)
            {
                if (request != null)
                    request.Abort();
                err = HHERR_CODE.HHNET_COM_ERROR;
            }
            catch (Exception ex)
            {
                if (request != null)
                    request.Abort();
                throw new CameraParamsSetException(conString, "DateTime", ex);
            }
            return err;
        }
        

        private void DateTimeSetCallback(IAsyncResult asynchronousResult)
        {
            ParameterSetCallback(asynchronousResult, "DateTime");
        }

        private void PortraitModeSetCallback(IAsyncResult asynchronousResult)
        {
            ParameterSetCallback(asynchronousResult, "PortraitMode");
        }

        /// <summary>
        /// Completes an asynchronous parameter request started with the request itself as state.
        /// Failures are published with the parameter name and not rethrown, because no caller is
        /// waiting. The finally block aborts the request whether it succeeded or not.
        /// </summary>
        private void ParameterSetCallback(IAsyncResult asynchronousResult, string parameter)
        {
            HttpWebRequest request = null;
            try
            {
                request = (HttpWebRequest)asynchronousResult.AsyncState;
                if (request != null)
                    request.EndGetResponse(asynchronousResult);
            }
            catch (ThreadAbortException)
            {
                return;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new CameraParamsSetException(conString, parameter, ex));
            }
            finally
            {
                if (request != null)
                    request.Abort();
            }
        }

        /// <summary>
        /// The restart request is sent only when asked and when the old connection answers the
        /// IsAccessible check with its 800 argument. It is fire-and-forget: the callback is empty
        /// and the response is never read. Afterwards the camera is disconnected, with or without
        /// waiting for it to come back, whether or not the request was sent.
        /// </summary>
        public override void Reboot(TimeSpan rebootInterval, TimeSpan connectInterval, bool sendRequestToDevice = true, bool waitForAvialability = true)
        {
            if (sendRequestToDevice && OldConString.IsAccessible(800, false))
            {
                Dictionary<string, string> authParams = AuthenticationCache.Instance.GetAuthParameters(OldConString.HttpHost);
                string path = @"/cgi-bin/admin/restart.cgi";
                // Host and port always appear in the URL here, even when the port is 0, unlike the
                // URL built in SetDateTime.
                HttpWebRequest request = HttpSource.GetWebRequest(String.Format(@"http://{0}:{1}{2}", OldConString.ip, OldConString.port, path), OldConString, NetworkTimeouts, true, authParams == null);
                if (authParams != null)
                {
                    string header = HttpAuthentication.GetAuthorizationHeadValue(authParams, conString, path, request.Method);
                    if (!String.IsNullOrEmpty(header))
                        request.Headers.Add("Authorization", header);
                }

                try
                {
                    request.BeginGetResponse(
                        result =>
                        {
                        }, null);
                }
                catch (ThreadAbortException)
                {
                    // A thread abort passes unchanged, while other send failures become
                    // CameraRebootException for the old connection.
                    throw;
                }
                catch (Exception ex)
                {
                    throw new CameraRebootException(OldConString, ex);
                }
            }
            if (waitForAvialability)
            {
                DisconnectAndStartWaitingForAvialability(rebootInterval, connectInterval);
            }
            else
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Serialises by reflection: every instance field of the runtime type not marked
        /// NonSerialized is stored under its own name. Type.GetFields with these flags does not
        /// return private fields declared in base classes.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.SetType(this.GetType());
            foreach (FieldInfo f in info.ObjectType.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                if (f.IsNotSerialized == false)
                    info.AddValue(f.Name, f.GetValue(this));
            }
        }

        /// <summary>
        /// For NSX cameras whose firmware can be compared with the bw20130712NSX version and is at
        /// or above it, the reconnect delay is raised to at least 10 * 1000. Example: 3000 becomes
        /// 10000, while 15000 stays 15000. Every other camera keeps the given delay.
        /// </summary>
        protected override int ChangeReconnectDelayIfNeed(int delay)
        {
            if (IsNSX && FirmwareVersion.IsComparable(new BDFirmwareVersion("bw20130712NSX")))
            {
                if (FirmwareVersion >= new BDFirmwareVersion("bw20130712NSX"))
                    return Math.Max(10 * 1000, delay);
            }
            return delay;
        }
    }
}
