/*
 * Pushes network-storage and memory-card recording settings to the camera over HTTP, and reads
 * memory-card settings and capacity back. Every method here first resolves the caller's security
 * level, caching it in a field, and refuses callers without administrator rights. The setters
 * build "&key=value" query strings for the camera's /cgi-bin/admin/param endpoint. They compare
 * each field of the new options with an optional earlier snapshot, so update requests carry only
 * changed keys, or every key when no snapshot is given. Setter failures are published through
 * ExceptionManager and returned as HHNET_COM_ERROR, while the getter rethrows them wrapped. On CD
 * models, updating the event list also calls SetMotionDetectorEvents.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Net;
using System.Runtime.Serialization;
using System.Net.Sockets;
using System.Threading;
using System.Text.RegularExpressions;
using Peldatro.Camera;
using VideoSource;
using Peldatro.DifferentPublishExceptions;
using Peldatro.Core;
using Peldatro.Log4net.Extensions;
using Peldatro.WebSourceView;
using log4net;

namespace Peldatro.NSeries
{

    public partial class Camera: BaseCamera, ISerializable
    {
        #region New methods

        /// <summary>
        /// Has two modes chosen by options.RequestType. For any value other than "event", changed
        /// NetworkStorage.* keys go out in up to four separate update requests. For "event" with On
        /// set, the method writes to the event server, media, scheduled-recording and event-list
        /// entries, updating those that exist and adding those that do not. In event mode with On
        /// false, nothing is sent and HHERR_NOERROR is returned. A null options object throws
        /// inside the try, so it is published and reported as HHNET_COM_ERROR.
        /// </summary>
        public VideoSource.HHERR_CODE SetNetworkStorageConfig(NetworkStorageConfig options, NetworkStorageConfig optionsOld = null)
        {
            // The level is fetched only once, while still Unknown, and then reused by later calls
            // on this instance. The "<" test relies on the enum's order placing every level below
            // Administrator before it.
            if (securityLevel == UserSecurityLevelType.Unknown)
                securityLevel = GetUserSecurityLevel();
            if (securityLevel < UserSecurityLevelType.Administrator)
                throw new PermissionRestrictionException(_conString, securityLevel);
            
            // Starts as no-error, and each batch whose reply is not 200 OK overwrites it with
            // HHNET_COM_ERROR. Nothing resets it, so one failed batch makes the whole call report
            // an error even when later batches succeed. Batches that were already accepted stay
            // applied on the camera.
            VideoSource.HHERR_CODE result = HHERR_CODE.HHERR_NOERROR;
            // Declared outside the try so the catch block can abort whichever request was created
            // last.
            HttpWebRequest requestDur = null;
            CameraResponse responseObj = null;
            // Collects "&key=value" pairs that are appended straight after "action=update". For
            // example, when only On changed to true, the URL ends in
            // "param?action=update&NetworkStorage.Enabled=on".
            string str = string.Empty;

            try
            {
                // An ordinal string comparison, so a null or differently cased RequestType takes
                // the NetworkStorage branch.
                if (options.RequestType != "event")
                {
                    // A null optionsOld makes every condition in the batch true, so all of its
                    // keys are sent.
                    if (optionsOld == null || options.On != optionsOld.On)
                        str += "&" + "NetworkStorage.Enabled=" + (options.On ? "on" : "off");

                    // VideoRecord selects the stored image type: true sends "mpeg4", false sends
                    // "jpeg".
                    if (optionsOld == null || options.VideoRecord != optionsOld.VideoRecord)
                        str += "&" + "NetworkStorage.ImageType=" + (options.VideoRecord ? "mpeg4" : "jpeg");

                    if (optionsOld == null || options.FsType != optionsOld.FsType)
                        str += "&" + "NetworkStorage.Type=" + options.FsType;

                    // Path, workgroup, password and login are percent-encoded, so characters such
                    // as '&', '=' or spaces cannot split the query. A null value is sent as an
                    // empty value.
                    if (optionsOld == null || options.Path != optionsOld.Path)
                        str += "&" + "NetworkStorage.Location=" + Uri.EscapeDataString(options.Path ?? string.Empty);

                    if (optionsOld == null || options.Workgroup != optionsOld.Workgroup)
                        str += "&" + "NetworkStorage.Workgroup=" + Uri.EscapeDataString(options.Workgroup ?? string.Empty);

                    if (optionsOld == null || options.Password != optionsOld.Password)
                        str += "&" + "NetworkStorage.Password=" + Uri.EscapeDataString(options.Password ?? string.Empty);

                    if (optionsOld == null || options.Login != optionsOld.Login)
                        str += "&" + "NetworkStorage.Username=" + Uri.EscapeDataString(options.Login ?? string.Empty);

                    // Skips the request when nothing in this batch changed, so an unchanged group
                    // costs no round trip.
                    if (!string.IsNullOrWhiteSpace(str))
                    {
                        requestDur = HttpSource.GetWebRequest("http://" + conString.ip + ((conString.port > 0 && conString.port != 80) ? ":" + conString.port.ToString() : "") +
                                    "/cgi-bin/admin/param?action=update" + str, conString, NetworkTimeouts, true, true);
                        responseObj = new CameraResponse(requestDur);
                        // Only the HTTP status decides success. The reply body is not inspected
                        // here.
                        if (responseObj.ResponseCode != HttpStatusCode.OK) result = HHERR_CODE.HHNET_COM_ERROR;
                    }

                    // Cleared between batches so each request carries only its own group of keys.
                    str = string.Empty;

                    // Second batch: alarm-triggered storage settings.
                    if (optionsOld == null || options.AlarmReact != optionsOld.AlarmReact)
                        str += "&" + "NetworkStorage.Alarm.Enabled=" + (options.AlarmReact ? "on" : "off");

                    if (optionsOld == null || options.AlarmFile != optionsOld.AlarmFile)
                        str += "&" + "NetworkStorage.Alarm.FileName=" + options.AlarmFile;

                    // Periodical true sends "period", false sends "always".
                    if (optionsOld == null || options.Periodical != optionsOld.Periodical)
                        str += "&" + "NetworkStorage.Alarm.Period=" + (options.Periodical ? "period" : "always");

                    if (optionsOld == null || options.AlarmSuffix != optionsOld.AlarmSuffix)
                        str += "&" + "NetworkStorage.Alarm.Suffix=" + options.AlarmSuffix;

                    // Numeric values use ToString() with the current culture.
                    if (optionsOld == null || options.RecordTime != optionsOld.RecordTime)
                        str += "&" + "NetworkStorage.Alarm.RecordTime=" + options.RecordTime.ToString();

                    if (!string.IsNullOrWhiteSpace(str))
                    {
                        requestDur = HttpSource.GetWebRequest("http://" + conString.ip + ((conString.port > 0 && conString.port != 80) ? ":" + conString.port.ToString() : "") +
                                    "/cgi-bin/admin/param?action=update" + str, conString, NetworkTimeouts, true, true);
                        responseObj = new CameraResponse(requestDur);
                        if (responseObj.ResponseCode != HttpStatusCode.OK) result = HHERR_CODE.HHNET_COM_ERROR;
                    }

                    // Third batch: which trigger sources start alarm recording.
                    str = string.Empty;

                    if (optionsOld == null || options.AlarmMotion != optionsOld.AlarmMotion)
                        str += "&" + "NetworkStorage.Alarm.Motion=" + (options.AlarmMotion ? "on" : "off");

                    if (optionsOld == null || options.AlarmSensor != optionsOld.AlarmSensor)
                        str += "&" + "NetworkStorage.Alarm.SensorIn=" + (options.AlarmSensor ? "on" : "off");

                    if (optionsOld == null || options.AlarmBuffer != optionsOld.AlarmBuffer)
                        str += "&" + "NetworkStorage.Alarm.BufferEnabled=" + (options.AlarmBuffer ? "on" : "off");

                    // The audio key is sent only for the Megapixel subtype. On other subtypes an
                    // AlarmAudio change is never written.
                    if (cameraSubtype == CameraSubtype.Megapixel && (optionsOld == null || options.AlarmAudio != optionsOld.AlarmAudio))
                        str += "&" + "NetworkStorage.Alarm.Audio=" + (options.AlarmAudio ? "on" : "off");

                    if (!string.IsNullOrWhiteSpace(str))
                    {
                        requestDur = HttpSource.GetWebRequest("http://" + conString.ip + ((conString.port > 0 && conString.port != 80) ? ":" + conString.port.ToString() : "") +
                                    "/cgi-bin/admin/param?action=update" + str, conString, NetworkTimeouts, true, true);
                        responseObj = new CameraResponse(requestDur);
                        if (responseObj.ResponseCode != HttpStatusCode.OK) result = HHERR_CODE.HHNET_COM_ERROR;
                    }

                    // Fourth batch: continuous-recording settings plus the AlarmBuffer pre- and
                    // post-alarm times, which go together in the same request.
                    str = string.Empty;

                    if (optionsOld == null || options.RecordEnabled != optionsOld.RecordEnabled)
                        str += "&" + "NetworkStorage.Record.Enabled=" + (options.RecordEnabled ? "on" : "off");

                    if (optionsOld == null || options.RecordPeriodical != optionsOld.RecordPeriodical)
                        str += "&" + "NetworkStorage.Record.Period=" + (options.RecordPeriodical ? "period" : "always");

                    if (optionsOld == null || options.RecordSuffix != optionsOld.RecordSuffix)
                        str += "&" + "NetworkStorage.Record.Suffix=" + options.RecordSuffix;

                    if (optionsOld == null || options.RecordFile != optionsOld.RecordFile)
                        str += "&" + "NetworkStorage.Record.FileName=" + options.RecordFile;

                    if (optionsOld == null || options.RecordSize != optionsOld.RecordSize)
                        str += "&" + "NetworkStorage.Record.FileSize=" + options.RecordSize.ToString();

                    if (optionsOld == null || options.RecordFullSize != optionsOld.RecordFullSize)
                        str += "&" + "NetworkStorage.Record.CyclicSize=" + options.RecordFullSize.ToString();

                    if (optionsOld == null || options.PreAlarm != optionsOld.PreAlarm)
                        str += "&" + "AlarmBuffer.RecordTime.PreAlarm=" + options.PreAlarm.ToString();

                    if (optionsOld == null || options.PostAlarm != optionsOld.PostAlarm)
                        str += "&" + "AlarmBuffer.RecordTime.PostAlarm=" + options.PostAlarm.ToString();

                    if (!string.IsNullOrWhiteSpace(str))
                    {
                        requestDur = HttpSource.GetWebRequest("http://" + conString.ip + ((conString.port > 0 && conString.port != 80) ? ":" + conString.port.ToString() : "") +
                                    "/cgi-bin/admin/param?action=update" + str, conString, NetworkTimeouts, true, true);
                        responseObj = new CameraResponse(requestDur);
                        if (responseObj.ResponseCode != HttpStatusCode.OK) result = HHERR_CODE.HHNET_COM_ERROR;
                    }
                }
                else if (options.On)
                {
                    // Event mode. When the server entry exists it is updated under ServerPrifix
                    // followed by ServerNumber. With a prefix "S" and number 0, for instance, keys
                    // read "Event.Server.S0.Protocol".
                    if (options.IsEventServerExist)
                    {
                        // Reset because str may still hold nothing or stale data from an earlier
                        // branch.
                        str = string.Empty;

                        if (optionsOld == null || options.FsType != optionsOld.FsType)
                            str += "&" + "Event.Server." + options.ServerPrifix + options.ServerNumber.ToString() + ".Protocol=" + options.FsType;

                        if (optionsOld == null || options.Path != optionsOld.Path)
                            str += "&" + "Event.Server." + options.ServerPrifix + options.ServerNumber.ToString() + ".Location=" + Uri.EscapeDataString(options.Path ?? string.Empty);

                        if (optionsOld == null || options.Workgroup != optionsOld.Workgroup)
                            str += "&" + "Event.Server." + options.ServerPrifix + options.ServerNumber.ToString() + ".Workgroup=" + Uri.EscapeDataString(options.Workgroup ?? string.Empty);

                        if (optionsOld == null || options.Password != optionsOld.Password)
                            str += "&" + "Event.Server." + options.ServerPrifix + options.ServerNumber.ToString() + ".Password=" + Uri.EscapeDataString(options.Password ?? string.Empty);

                        if (optionsOld == null || options.Login != optionsOld.Login)
                            str += "&" + "Event.Server." + options.ServerPrifix + options.ServerNumber.ToString() + ".Username=" + Uri.EscapeDataString(options.Login ?? string.Empty);

                        if (!string.IsNullOrWhiteSpace(str))
                        {
                            // Sent only if at least one server field changed.
                            requestDur = HttpSource.GetWebRequest("http://" + conString.ip + ((conString.port > 0 && conString.port != 80) ? ":" + conString.port.ToString() : "") +
                                        "/cgi-bin/admin/param?action=update" + str, conString, NetworkTimeouts, true, true);
                            responseObj = new CameraResponse(requestDur);
                            if (responseObj.ResponseCode != HttpStatusCode.OK) result = HHERR_CODE.HHNET_COM_ERROR;
                        }
                    }
                    else
                    {
                        // Creates the server entry using ServerPrifix without a number. Every
                        // current value is sent regardless of optionsOld, together with fixed Name
                        // "MediaServer", Type "ns" and Path "none". After the server fields, the
                        // query carries two group/template pairs, Event.Media/Media and
                        // Seqno.Media/Seqno.
                        requestDur = HttpSource.GetWebRequest("http://" + conString.ip + ((conString.port > 0 && conString.port != 80) ? ":" + conString.port.ToString() : "") +
                                        "/cgi-bin/admin/param?action=add" +
                                        "&" + "Event.Server." + options.ServerPrifix + ".Name=" + "MediaServer" +
                                        "&" + "Event.Server." + options.ServerPrifix + ".Type=" + "ns" +
                                        "&" + "Event.Server." + options.ServerPrifix + ".Protocol=" + options.FsType +
                                        "&" + "Event.Server." + options.ServerPrifix + ".Location=" + Uri.EscapeDataString(options.Path ?? string.Empty) +
                                        "&" + "Event.Server." + options.ServerPrifix + ".Path=" + "none" +
                                        "&" + "Event.Server." + options.ServerPrifix + ".Workgroup=" + Uri.EscapeDataString(options.Workgroup ?? string.Empty) +
                                        "&" + "Event.Server." + options.ServerPrifix + ".Username=" + Uri.EscapeDataString(options.Login ?? string.Empty) +
                                        "&" + "Event.Server." + options.ServerPrifix + ".Password=" + Uri.EscapeDataString(options.Password ?? string.Empty) +
                                        "&group=Event.Media" +
                                        "&template=Media" +
                                        "&" + "group=" + "Seqno.Media" +
                                        "&" + "template=" + "Seqno", conString, NetworkTimeouts, true, true);
                        responseObj = new CameraResponse(requestDur);
                        if (responseObj.ResponseCode != HttpStatusCode.OK) result = HHERR_CODE.HHNET_COM_ERROR;
                    }

                    // The media section is always sent as an update under MediaPrefix plus
                    // ServerNumber, whether the server entry was just added or already existed.
                    str = string.Empty;

                    if (optionsOld == null || options.VideoRecord != optionsOld.VideoRecord)
                        str += "&" + "Event.Media." + options.MediaPrefix + options.ServerNumber.ToString() + ".Type=" + (options.VideoRecord ? "video" : "snapshot");

                    // Picks ImageName. A non-blank RecordFile wins and is sent only if it changed.
                    // Only when RecordFile is blank is a non-blank, changed AlarmFile used.
                    // Example: RecordFile "" with AlarmFile changed to "alarm" sends
                    // ImageName=alarm. If RecordFile is non-blank but unchanged, nothing is sent
                    // even when AlarmFile changed.
                    if (string.IsNullOrWhiteSpace(options.RecordFile))
                    {
                        if (!string.IsNullOrWhiteSpace(options.AlarmFile) && (optionsOld == null || options.AlarmFile != optionsOld.AlarmFile))
                            str += "&" + "Event.Media." + options.MediaPrefix + options.ServerNumber.ToString() + ".ImageName=" + options.AlarmFile;
                    }
                    else if (optionsOld == null || options.RecordFile != optionsOld.RecordFile)
                        str += "&" + "Event.Media." + options.MediaPrefix + options.ServerNumber.ToString() + ".ImageName=" + options.RecordFile;

                    if (optionsOld == null || options.AlarmSuffix != optionsOld.AlarmSuffix)
                        str += "&" + "Event.Media." + options.MediaPrefix + options.ServerNumber.ToString() + ".Suffix=" + options.AlarmSuffix;

                    if (optionsOld == null || options.PreAlarm != optionsOld.PreAlarm)
                        str += "&" + "Event.Media." + options.MediaPrefix + options.ServerNumber.ToString() + ".PreAlarm=" + options.PreAlarm.ToString();

                    if (optionsOld == null || options.PostAlarm != optionsOld.PostAlarm)
                        str += "&" + "Event.Media." + options.MediaPrefix + options.ServerNumber.ToString() + ".PostAlarm=" + options.PostAlarm.ToString();

                    if (!string.IsNullOrWhiteSpace(str))
                    {
                        requestDur = HttpSource.GetWebRequest("http://" + conString.ip + ((conString.port > 0 && conString.port != 80) ? ":" + conString.port.ToString() : "") +
                                     "/cgi-bin/admin/param?action=update" + str, conString, NetworkTimeouts, true, true);
                        responseObj = new CameraResponse(requestDur);
                        if (responseObj.ResponseCode != HttpStatusCode.OK) result = HHERR_CODE.HHNET_COM_ERROR;

                        // Only this media batch is logged. The message gets the camera IP, the
                        // sent key string and the status code.
                        if (log.IsDebugEnabled) 
                            log.Debug(string.Format(Messages.Log_DeviceParamsUpdate, conString.ip, str, responseObj.ResponseCode));
                    }

                    // Scheduled-recording section, updated when it exists and created otherwise.
                    if (options.IsScheduledExist)
                    {
                        str = string.Empty;

                        // Scheduled keys use SchedulePrifix plus ServerNumber and mirror the
                        // Record* fields written to NetworkStorage.Record.* in the other mode.
                        if (optionsOld == null || options.RecordEnabled != optionsOld.RecordEnabled)
                            str += "&" + "Event.Scheduled." + options.SchedulePrifix + options.ServerNumber.ToString() + ".Enabled=" + (options.RecordEnabled ? "on" : "off");

                        if (optionsOld == null || options.RecordSuffix != optionsOld.RecordSuffix)
                            str += "&" + "Event.Scheduled." + options.SchedulePrifix + options.ServerNumber.ToString() + ".Suffix=" + options.RecordSuffix;

                        if (optionsOld == null || options.RecordSize != optionsOld.RecordSize)
                            str += "&" + "Event.Scheduled." + options.SchedulePrifix + options.ServerNumber.ToString() + ".FileSize=" + options.RecordSize.ToString();

                        if (optionsOld == null || options.RecordFullSize != optionsOld.RecordFullSize)
                            str += "&" + "Event.Scheduled." + options.SchedulePrifix + options.ServerNumber.ToString() + ".CyclicSize=" + options.RecordFullSize.ToString();

                        if (optionsOld == null || options.RecordPeriodical != optionsOld.RecordPeriodical)
                            str += "&" + "Event.Scheduled." + options.SchedulePrifix + options.ServerNumber.ToString() + ".Period=" + (options.RecordPeriodical ? "period" : "always");

                        if (!string.IsNullOrWhiteSpace(str))
                        {
                            requestDur = HttpSource.GetWebRequest("http://" + conString.ip + ((conString.port > 0 && conString.port != 80) ? ":" + conString.port.ToString() : "") +
                                         "/cgi-bin/admin/param?action=update" + str, conString, NetworkTimeouts, true, true);
                            responseObj = new CameraResponse(requestDur);
                            if (responseObj.ResponseCode != HttpStatusCode.OK) result = HHERR_CODE.HHNET_COM_ERROR;
                        }
                    }
                    else
                    {
                        // Creates the scheduled entry from the EvtScheduled template with fixed
                        // Name "Periodical", ServerType "NS" and Schedule "-1". All current
                        // Record* values are sent regardless of optionsOld.
                        requestDur = HttpSource.GetWebRequest("http://" + conString.ip + ((conString.port > 0 && conString.port != 80) ? ":" + conString.port.ToString() : "") +
                                     "/cgi-bin/admin/param?action=add" +
                                     "&" + "group=" + "Event.Scheduled" +
                                     "&" + "template=" + "EvtScheduled" +
                                     "&" + "Event.Scheduled." + options.SchedulePrifix + ".Name=" + "Periodical" +
                                     "&" + "Event.Scheduled." + options.SchedulePrifix + ".Enabled=" + (options.RecordEnabled ? "on" : "off") +
                                     "&" + "Event.Scheduled." + options.SchedulePrifix + ".Suffix=" + options.RecordSuffix +
                                     "&" + "Event.Scheduled." + options.SchedulePrifix + ".FileSize=" + options.RecordSize.ToString() +
                                     "&" + "Event.Scheduled." + options.SchedulePrifix + ".CyclicSize=" + options.RecordFullSize.ToString() +
                                     "&" + "Event.Scheduled." + options.SchedulePrifix + ".ServerType=" + "NS" +
                                     "&" + "Event.Scheduled." + options.SchedulePrifix + ".Period=" + (options.RecordPeriodical ? "period" : "always") +
                                     "&" + "Event.Scheduled." + options.SchedulePrifix + ".Schedule=" + "-1", conString, NetworkTimeouts, true, true);
                        responseObj = new CameraResponse(requestDur);
                        if (responseObj.ResponseCode != HttpStatusCode.OK) result = HHERR_CODE.HHNET_COM_ERROR;
                    }

                    // Event-list section. Update keys use EventPrefix followed by a literal "0",
                    // not ServerNumber.
                    if (options.IsEventExist)
                    {
                        str = string.Empty;

                        if (optionsOld == null || options.AlarmReact != optionsOld.AlarmReact)
                            str += "&" + "Event.List." + options.EventPrefix + "0.Enabled=" + (options.AlarmReact ? "on" : "off");

                        // AlarmMotion true sets the trigger to "Motion", false to "Periodical".
                        if (optionsOld == null || options.AlarmMotion != optionsOld.AlarmMotion)
                            str += "&" + "Event.List." + options.EventPrefix + "0.Trigger.Type=" + (options.AlarmMotion ? "Motion" : "Periodical");

                        // Here Periodical maps to "schedule" or "always", unlike the
                        // "period"/"always" values used in the NetworkStorage keys.
                        if (optionsOld == null || options.Periodical != optionsOld.Periodical)
                            str += "&" + "Event.List." + options.EventPrefix + "0.Period=" + (options.Periodical ? "schedule" : "always");

                        if (optionsOld == null || options.Interval != optionsOld.Interval)
                            str += "&" + "Event.List." + options.EventPrefix + "0.Interval=" + options.Interval.ToString();

                        if (optionsOld == null || options.TriggerCondition != optionsOld.TriggerCondition)
                            str += "&" + "Event.List." + options.EventPrefix + "0.Trigger.Condition=" + options.TriggerCondition;

                        if (!string.IsNullOrWhiteSpace(str))
                        {
                            requestDur = HttpSource.GetWebRequest("http://" + conString.ip + ((conString.port > 0 && conString.port != 80) ? ":" + conString.port.ToString() : "") +
                                        "/cgi-bin/admin/param?action=update" + str, conString, NetworkTimeouts, true, true);
                            responseObj = new CameraResponse(requestDur);
                            if (responseObj.ResponseCode != HttpStatusCode.OK) result = HHERR_CODE.HHNET_COM_ERROR;
                            // Runs only when an event-list update was actually sent, and it runs
                            // whatever the response code was. The security check inside it already
                            // passed above, and it publishes its own failures instead of throwing
                            // them here.
                            if (IsCDModel)
                                SetMotionDetectorEvents(options);
                        }
                    }
                    else
                    {
                        // Creates the event from the Event template with Priority 1 and Name
                        // "Event_Alarm". Period is fixed to "schedule" regardless of
                        // options.Periodical, and the L0 and L3 local actions are switched off.
                        requestDur = HttpSource.GetWebRequest("http://" + conString.ip + ((conString.port > 0 && conString.port != 80) ? ":" + conString.port.ToString() : "") +
                                     "/cgi-bin/admin/param?action=add" +
                                     "&" + "group=" + "Event.List" +
                                     "&" + "template=" + "Event" +
                                     "&" + "Event.List." + options.EventPrefix + ".Priority=" + "1" +
                                     "&" + "Event.List." + options.EventPrefix + ".Name=" + "Event_Alarm" +
                                     "&" + "Event.List." + options.EventPrefix + ".Enabled=" + (options.AlarmReact ? "on" : "off") +
                                     "&" + "Event.List." + options.EventPrefix + ".Trigger.Type=" + (options.AlarmMotion ? "Motion" : "Periodical") +
                                     "&" + "Event.List." + options.EventPrefix + ".Interval=" + options.Interval.ToString() +
                                     "&" + "Event.List." + options.EventPrefix + ".Trigger.Param=" + "0" +
                                     "&" + "Event.List." + options.EventPrefix + ".Trigger.Condition=" + options.TriggerCondition +
                                     "&" + "Event.List." + options.EventPrefix + ".Action.Local.L0.Enabled=" + "off" + 
                                     "&" + "Event.List." + options.EventPrefix + ".Action.Local.L3.Enabled=" + "off" + 
                                     "&" + "Event.List." + options.EventPrefix + ".Period=" + "schedule" +
                                     "&" + "Event.List." + options.EventPrefix + ".Schedule=" + "-1", conString, NetworkTimeouts, true, true);
                        responseObj = new CameraResponse(requestDur);
                        if (responseObj.ResponseCode != HttpStatusCode.OK) result = HHERR_CODE.HHNET_COM_ERROR;

                        // Second add: attaches a server action under
                        // Event.List.<EventPrefix><ServerNumber>.Action.Server, pointing both its
                        // Server and Media values at ServerNumber. It is sent even when the first
                        // add failed.
                        requestDur = HttpSource.GetWebRequest("http://" + conString.ip + ((conString.port > 0 && conString.port != 80) ? ":" + conString.port.ToString() : "") +
                                     "/cgi-bin/admin/param?action=add" +
                                     "&" + "group=" + "Event.List." + options.EventPrefix + options.ServerNumber.ToString() + ".Action.Server" +
                                     "&" + "template=" + "Server" +
                                     "&" + "Event.List." + options.EventPrefix + options.ServerNumber.ToString() + ".Action.Server." + options.ServerPrifix + ".Enabled=" + "on" +
                                     "&" + "Event.List." + options.EventPrefix + options.ServerNumber.ToString() + ".Action.Server." + options.ServerPrifix + ".Server=" + options.ServerNumber.ToString() +
                                     "&" + "Event.List." + options.EventPrefix + options.ServerNumber.ToString() + ".Action.Server." + options.ServerPrifix + ".Media=" + options.ServerNumber.ToString(), conString, NetworkTimeouts, true, true);
                        responseObj = new CameraResponse(requestDur);
                        if (responseObj.ResponseCode != HttpStatusCode.OK) result = HHERR_CODE.HHNET_COM_ERROR;
                    }
                }
            }
            catch (Exception e)
            {
                // requestDur holds the most recently created request, which may already have
                // finished. Aborting it releases any connection still in use.
                if (requestDur != null)
                    requestDur.Abort();
                // A ThreadAbortException is not published. The runtime raises it again at the end
                // of the catch block, so the return below is not reached in that case.
                if (!(e is ThreadAbortException))
                    ExceptionManager.Publish(new CameraParamsSetException(conString, "NetworkStorageParams", e));
                result = HHERR_CODE.HHNET_COM_ERROR;
            }

            return result;
        }

        /// <summary>
        /// Reads memory-card event settings and card capacity in two requests. Unlike the setters,
        /// the test here is equality, so only exactly Administrator passes. Failures are thrown as
        /// CameraParamsReceptionException instead of being returned as a code.
        /// </summary>
        public MemoryCardConfig GetMemoryCardConfig()
        {
            if (securityLevel == UserSecurityLevelType.Unknown)
                securityLevel = GetUserSecurityLevel();
            if (securityLevel != UserSecurityLevelType.Administrator)
                throw new PermissionRestrictionException(_conString, securityLevel);

            // Fields stay at this new object's defaults when a request fails or a key is missing.
            MemoryCardConfig result = new MemoryCardConfig();
            HttpWebRequest request = null;
            try
            {
                // Lists the whole Event group. The parsed BodyLines are then looked up by
                // lowercase "root.event..." keys.
                request = HttpSource.GetWebRequest("http://" + conString.ip + ((conString.port > 0 && conString.port != 80) ? ":" + conString.port.ToString() : "") +
                                "/cgi-bin/admin/param?action=list&group=Event", conString, NetworkTimeouts, true, true);
                CameraResponse response = new CameraResponse(request);

                if (response.ResponseCode == HttpStatusCode.OK && response.BodyLines.Count > 0)
                {
                    string cKey = "root.event.memorycard.media.prealarm";

                    if (response.BodyLines.ContainsKey(cKey))
                        result.PreAlarm = Convert.ToInt32(response.BodyLines[cKey]);
                    else
                        result.PreAlarm = 0;

                    cKey = "root.event.memorycard.media.postalarm";

                    if (response.BodyLines.ContainsKey(cKey))
                        result.PostAlarm = Convert.ToInt32(response.BodyLines[cKey]);
                    else
                        result.PostAlarm = 0;

                    cKey = "root.event.memorycard.overwrite";

                    if (response.BodyLines.ContainsKey(cKey))
                        result.Overwrite = (string)response.BodyLines[cKey];
                    else
                        result.Overwrite = "off";

                    cKey = "root.event.memorycard.enabled";

                    if (response.BodyLines.ContainsKey(cKey))
                        result.Enabled = ((string)response.BodyLines[cKey] == "on");
                    else
                        result.Enabled = false;
                }

                // Sent even when the first request failed or returned nothing, so capacity can be
                // filled in on its own.
                request = HttpSource.GetWebRequest("http://" + conString.ip + ((conString.port > 0 && conString.port != 80) ? ":" + conString.port.ToString() : "") +
                                "/cgi-bin/admin/sdstate?action=cardsize", conString, NetworkTimeouts, true, true);
                response = new CameraResponse(request);

                if (response.ResponseCode == HttpStatusCode.OK && !string.IsNullOrEmpty(response.BodyLinesStr))
                {
                    // memoryCardResponseTemplate is a regex field with named groups FreeSize and
                    // TotalSize. A group that does not match leaves its field untouched.
                    Match match = memoryCardResponseTemplate.Match(response.BodyLinesStr);
                    if(match.Groups["FreeSize"].Success)
                        result.FreeSize = Convert.ToInt64(match.Groups["FreeSize"].Value) * 1024;
                    if(match.Groups["TotalSize"].Success)
                        result.TotalSize = Convert.ToInt64(match.Groups["TotalSize"].Value) * 1024;
                }
            }
            catch (Exception e)
            {
                if(request != null)
                    request.Abort();

                // "throw;" re-raises the abort unchanged. Every other error is wrapped with the
                // connection string and the "MemoryCardParams" label.
                if(e is ThreadAbortException)
                    throw;
                else
                    throw new CameraParamsReceptionException(_conString, "MemoryCardParams", e);
            }

            return result;
        }

        /// <summary>
        /// Only models in the N37210 group build any keys. On other models nothing is sent and
        /// HHERR_NOERROR is returned. The reply's status code is only logged, so a non-OK reply
        /// still returns HHERR_NOERROR. Only exceptions produce HHNET_COM_ERROR.
        /// </summary>
        public VideoSource.HHERR_CODE SetMemoryCardConfig(MemoryCardConfig options, MemoryCardConfig optionsOld = null)
        {
            if(securityLevel == UserSecurityLevelType.Unknown)
                securityLevel = GetUserSecurityLevel();
            if (securityLevel < UserSecurityLevelType.Administrator)
                throw new PermissionRestrictionException(_conString, securityLevel);
            
            VideoSource.HHERR_CODE result = HHERR_CODE.HHERR_NOERROR;
            HttpWebRequest request = null;
            try
            {
                string str = "";

                if (IsN37210Group)
                {
                    if (optionsOld == null || options.PreAlarm != optionsOld.PreAlarm)
                        str += "&Event.MemoryCard.Media.PreAlarm=" + options.PreAlarm.ToString();

                    if (optionsOld == null || options.PostAlarm != optionsOld.PostAlarm)
                        str += "&Event.MemoryCard.Media.PostAlarm=" + options.PostAlarm.ToString();

                    if (optionsOld == null || options.Overwrite != optionsOld.Overwrite)
                        str += "&Event.MemoryCard.Overwrite=" + options.Overwrite;

                    // Enabled is read through .Value. If it is null when this line runs, including
                    // whenever optionsOld is null, an InvalidOperationException is caught below
                    // and the call returns HHNET_COM_ERROR.
                    if (optionsOld == null || options.Enabled != optionsOld.Enabled)
                        str += string.Format("&Event.MemoryCard.Enabled={0}", options.Enabled.Value ? "on" : "off");
                }

                // Also covers models outside the N37210 group, for which str stays empty and no
                // request is made.
                if (!string.IsNullOrWhiteSpace(str))
                {
                    request = HttpSource.GetWebRequest("http://" + conString.ip + ((conString.port > 0 && conString.port != 80) ? ":" + conString.port.ToString() : "") +
                                 "/cgi-bin/admin/param?action=update" + str, conString, NetworkTimeouts, true, true);
                    var response = new CameraResponse(request);
                    if (log.IsDebugEnabled) 
                        log.Debug(string.Format(Messages.Log_DeviceParamsUpdate, conString.ip, str, response.ResponseCode));
                }
            }
            catch (Exception e)
            {
                if (request != null)
                    request.Abort();

                // Other errors are published with the "MemoryCardParams" label. A
                // ThreadAbortException is re-raised by the runtime once the catch block ends.
                if(!(e is ThreadAbortException))
                   ExceptionManager.Publish(new CameraParamsSetException(conString, "MemoryCardParams", e));

                result = HHERR_CODE.HHNET_COM_ERROR;
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Reads the motion-detector configuration, keeps only areas whose IsBoundSquare is true,
        /// and hands them with the storage options to UpdateEvents. Failures never reach the
        /// caller. An exception that is already a SetMotionDetectorEventsException is published as
        /// it is, any other exception is wrapped first, and a thread abort is left for the runtime
        /// to re-raise.
        /// </summary>
        private void SetMotionDetectorEvents(NetworkStorageConfig storageConfig)
        {
            if (securityLevel == UserSecurityLevelType.Unknown)
                securityLevel = GetUserSecurityLevel();
            if (securityLevel < UserSecurityLevelType.Administrator)
                throw new PermissionRestrictionException(_conString, securityLevel);

            try
            {
                // ToList materialises the filtered areas before UpdateEvents runs, so the
                // configuration is read once.
                var areasList = GetMotionDetectorConfig().MonitoredAreas.Where( item => item.IsBoundSquare ).ToList();
                UpdateEvents(areasList, storageConfig);
            }
            catch (ThreadAbortException) {}
            catch (SetMotionDetectorEventsException parexc)
            {
                ExceptionManager.Publish(parexc);
            }
            catch (Exception exc)
            {
                ExceptionManager.Publish(new SetMotionDetectorEventsException(_conString, exc));
            }

        }
    }
}
