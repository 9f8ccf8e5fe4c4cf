/*
 * Connects over TCP to a camera port and reads a stream of ASCII records, each ending in a blank
 * line (CR LF CR LF). Each record is split on commas, equals signs and line breaks, and the field
 * at each odd position becomes the detection level of the group with the same index.
 * DetectionLevelProcess compares each level with the threshold of the matching monitored area. It
 * raises MotionDetectionOn when a level first goes above the threshold, and MotionDetectionOff
 * when the level falls back or the area is disabled. MotionDetectorSignalGet fires for every
 * sample. The configuration setter and the worker thread share thresholdsLocker. Each time a
 * connection ends, the alarm state is cleared and the outer loop reconnects while isRunning is
 * set.
 */
namespace Peldatro.NSeries
{
    using Peldatro.Camera;
    using Peldatro.CameraStream;
    using Peldatro.MotionDetection;
    using Peldatro.WebSourceView;
    using log4net;
    using Microsoft.ApplicationBlocks.ExceptionManagement;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using VideoSource;
    internal class MotionAlarmListener : AlarmListener
    {
        private static readonly ILog log =
            LogManager.GetLogger(typeof(MotionAlarmListener));

        public event AlarmEventHandler MotionDetectionOn
        {
            // Removing the handler before adding it means a delegate passed twice is still invoked
            // only once per raise. Synchronized serialises add and remove on this instance. The
            // same pattern is used for all three events.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                motionDetectionOn -= value;
                motionDetectionOn += value;
                if (log.IsDebugEnabled)
                    PublishLogFormat(0, Peldatro.MotionDetection.Messages.Log_SubscribeToEvent, "MotionDetectionOn", value.Method.Name);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                motionDetectionOn -= value;
                if (log.IsDebugEnabled)
                    PublishLogFormat(0, Peldatro.MotionDetection.Messages.Log_UnSubscribeToEvent, "MotionDetectionOn", value.Method.Name);
            }
        }

        public event AlarmEventHandler MotionDetectionOff
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                motionDetectionOff -= value;
                motionDetectionOff += value;
                if (log.IsDebugEnabled)
                    PublishLogFormat(0, Peldatro.MotionDetection.Messages.Log_SubscribeToEvent, "MotionDetectionOff", value.Method.Name);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                motionDetectionOff -= value;
                if (log.IsDebugEnabled)
                    PublishLogFormat(0, Peldatro.MotionDetection.Messages.Log_UnSubscribeToEvent, "MotionDetectionOff", value.Method.Name);
            }
        }

        public event AlarmEventHandler MotionDetectorSignalGet
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                motionDetectorSignalGet -= value;
                motionDetectorSignalGet += value;
                if (log.IsDebugEnabled)
                    PublishLogFormat(0, Peldatro.MotionDetection.Messages.Log_SubscribeToEvent, "MotionDetectorSignalGet", value.Method.Name);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                motionDetectorSignalGet -= value;
                if (log.IsDebugEnabled)
                    PublishLogFormat(0, Peldatro.MotionDetection.Messages.Log_UnSubscribeToEvent, "MotionDetectorSignalGet", value.Method.Name);
            }
        }

        /// <summary>
        /// TCP port of the detection stream. The derived HTTP listener overwrites it with the
        /// connection's port after construction.
        /// </summary>
        protected ushort port;

        protected MotionDetectorConfig motionDetectorConfig;

        /// <summary>
        /// One entry per monitored area, in configuration order, so a group number from the camera
        /// is used directly as an index into this list.
        /// </summary>
        protected List<ThresholdDefinition> thresholds;

        /// <summary>
        /// Guards thresholds and motionDetectorConfig so that a configuration swap cannot replace
        /// the list while a record is being processed. Monitor locks are reentrant, so
        /// RaisedAtLeastOne and ClearAlarmStatus can take it again from code already holding it.
        /// </summary>
        protected object thresholdsLocker = new object();

        /// <summary>
        /// Sequence number stamped on each MotionDetectorPacket. It advances only when someone is
        /// subscribed to MotionDetectorSignalGet, and it restarts at 0 once it reaches
        /// long.MaxValue - 1.
        /// </summary>
        protected long packetNumber;

        /// <summary>
        /// True while at least one enabled area is in the raised state. It is recomputed whenever
        /// an area drops out of that state.
        /// </summary>
        protected bool isDetectionRaised;

        private AlarmEventHandler motionDetectionOn;
        private AlarmEventHandler motionDetectionOff;
        private AlarmEventHandler motionDetectorSignalGet;

        public virtual ushort Port
        {
            get
            {
                return port;
            }
        }

        public bool IsDetectionRaised
        {
            get
            {
                return isDetectionRaised;
            }
        }

        public MotionDetectorConfig MotionDetectorConfig
        {
            get
            {
                lock (thresholdsLocker)
                {
                    return motionDetectorConfig;
                }
            }

            set
            {
                // Validation and the rebuild both happen inside the lock, so readers never see a
                // new config paired with the old thresholds list.
                lock (thresholdsLocker)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("MotionDetectorConfig");
                    }
                    if (value.MonitoredAreas == null)
                    {
                        throw new ArgumentNullException("MotionDetectorConfig.MonitoredAreas");
                    }

                    motionDetectorConfig = value;
                    UpdateThresholds(motionDetectorConfig);
                }
            }
        }

        /// <summary>
        /// Builds a fresh list rather than editing the old one, so any raised flags held by the
        /// previous entries are discarded with it. The constructor calls this without the lock,
        /// before the worker thread can run.
        /// </summary>
        protected virtual void UpdateThresholds(MotionDetectorConfig value)
        {
            if (log.IsDebugEnabled)
                PublishLogFormat(0, Peldatro.MotionDetection.Messages.Log_BeginMethod, "UpdateThresholds");

            if (log.IsDebugEnabled)
                PublishLogFormat(0, Peldatro.MotionDetection.Messages.Log_TotalDetectionArea, (value.MonitoredAreas.Where(a => a.IsEnabled).Count()));

            thresholds = new List<ThresholdDefinition>();

            // Disabled areas still get an entry, which keeps list indexes aligned with group
            // numbers.
            foreach (MonitoredArea area in value.MonitoredAreas)
            {
                thresholds.Add(new ThresholdDefinition() { IsEnabled = area.IsEnabled, MonitoredArea = (MonitoredArea)area.Clone() });
            }

            if (log.IsDebugEnabled)
                PublishLogFormat(0, Peldatro.MotionDetection.Messages.Log_EndMethod, "UpdateThresholds");
        }

        /// <summary>
        /// Only enabled areas count. This is why disabling a raised area clears isDetectionRaised
        /// once no other enabled area is raised.
        /// </summary>
        private bool RaisedAtLeastOne()
        {
            if (thresholds != null)
            {
                lock (thresholdsLocker)
                {
                    foreach (ThresholdDefinition threshold in thresholds)
                    {
                        if (threshold.IsEnabled && threshold.IsRaised)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Handles one sample for one group, and the caller holds thresholdsLocker. Worked example
        /// with threshold 50 and levels 40, 60, 70, 50: nothing happens at 40, On fires at 60,
        /// nothing at 70 because the area is already raised, and Off fires at 50 because the
        /// comparison for the upper side is strictly greater.
        /// </summary>
        protected virtual void DetectionLevelProcess(int group, int detectValue, ALARM_STATUS_OUTPUT alarmStatus)
        {
            try
            {
                // Groups the camera reports beyond the configured areas are ignored.
                if (group >= thresholds.Count)
                {
                    return;
                }
                AlarmEventHandler OnMotionDetectorSignalGet = motionDetectorSignalGet;
                if (OnMotionDetectorSignalGet != null)
                {
                    if (packetNumber == long.MaxValue - 1)
                    {
                        packetNumber = 0;
                    }
                    MotionDetectorPacket msg = new MotionDetectorPacket(packetNumber, group, detectValue);
                    OnMotionDetectorSignalGet(this, msg);
                    packetNumber++;
                }

                // An area that was disabled while raised is lowered and reported as off. This
                // keeps subscribers from seeing an On with no matching Off.
                if (!thresholds[group].IsEnabled && thresholds[group].IsRaised)
                {
                    // The state changes before the handler runs, so the flags stay consistent even
                    // if the handler throws.
                    thresholds[group].IsRaised = false;
                    isDetectionRaised = RaisedAtLeastOne();

                    // notify about off event
                    AlarmEventHandler OnMotionDetectionOff = motionDetectionOff;
                    if (OnMotionDetectionOff != null)
                    {
                        // The off notification carries status 2, and the on notification below
                        // carries 1.
                        alarmStatus.statusMotionAlarm = 2;
                        alarmStatus.MotionAlarmRec = new byte[] { 2 };
                        try
                        {
                            OnMotionDetectionOff(this, alarmStatus);
                        }
                        catch (ThreadAbortException)
                        {
                        }

                        catch (Exception ex)
                        {
                            // A failing handler is wrapped here and then published by the outer
                            // catch of this method, so it never stops the worker loop.
                            throw new OffAlarmProcessingException(conString, ex);
                        }
                    }
                }

                if (thresholds[group].IsEnabled)
                {
                    if (detectValue > thresholds[group].MonitoredArea.Threshold && !thresholds[group].IsRaised)
                    {
                        // The area is marked raised before notifying, so later samples above the
                        // threshold do not repeat the On event.
                        thresholds[group].IsRaised = true;
                        isDetectionRaised = true;

                        // notify about on event
                        AlarmEventHandler OnMotionDetectionOn = motionDetectionOn;
                        if (OnMotionDetectionOn != null)
                        {
                            alarmStatus.statusMotionAlarm = 1;
                            alarmStatus.MotionAlarmRec = new byte[] { 1 };
                            try
                            {
                                OnMotionDetectionOn(this, alarmStatus);
                            }

                            catch (ThreadAbortException)
                            {
                            }

                            catch (Exception ex)
                            {
                                throw new OnAlarmProcessingException(conString, ex);
                            }
                        }
                    }
                    if (detectValue <= thresholds[group].MonitoredArea.Threshold && thresholds[group].IsRaised)
                    {
                        thresholds[group].IsRaised = false;
                        isDetectionRaised = RaisedAtLeastOne();

                        // notify about off event
                        AlarmEventHandler OnMotionDetectionOff = motionDetectionOff;
                        if (OnMotionDetectionOff != null)
                        {
                            alarmStatus.statusMotionAlarm = 2;
                            alarmStatus.MotionAlarmRec = new byte[] { 2 };
                            try
                            {
                                OnMotionDetectionOff(this, alarmStatus);
                            }

                            catch (ThreadAbortException)
                            {
                            }

                            catch (Exception ex)
                            {
                                throw new OffAlarmProcessingException(conString, ex);
                            }
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                // Every non-abort failure during processing, including handler failures wrapped
                // above, is published and swallowed so the caller moves on to the next group.
                ExceptionManager.Publish(new MotionDetectionProcessingException(conString, ex));
            }
        }

        /// <summary>
        /// Resets all raised flags without firing any Off events. After a reconnect, the first
        /// level above a threshold produces a fresh On.
        /// </summary>
        protected virtual void ClearAlarmStatus()
        {
            if (thresholds != null)
            {
                lock (thresholdsLocker)
                {
                    thresholds.ForEach(th => th.IsRaised = false);
                }
            }

            isDetectionRaised = false;
        }

        /// <summary>
        /// Each pass of the outer loop opens one TCP connection and parses records until an error
        /// or shutdown. The finally block then clears the alarm state before the next connection
        /// attempt.
        /// </summary>
        protected override void WorkerThread()
        {
            if (log.IsDebugEnabled)
                PublishLogFormat(0, Peldatro.MotionDetection.Messages.Log_BeginMethod, "WorkerThread");

            try
            {
                while (isRunning)
                {
                    try
                    {

                        // data is a 64-byte window. i is the count of bytes filled, and consumed
                        // is where unparsed bytes begin. Reads take at most 24 bytes at a time.
                        byte[] data = new byte[64];
                        int cnt_buffer = 24;
                        int consumed = 0;
                        int i = 0;
                        int ind_boundary = 0;
                        int read_cnt = 0;

                        string[] guid;
                        int di = 0;

                        char[] sep = new char[4] { ',', '=', '\n', '\r' };


                        byte[] boundary = new ASCIIEncoding().GetBytes(new char[] { '\r', '\n', '\r', '\n' });
                        int cnt_boundary = boundary.Length;

                        if (log.IsDebugEnabled)
                            PublishLogFormat(0, Peldatro.MotionDetection.Messages.Log_ConnectingRequestMotionDetectorPort, port);

                        using (TcpClient tcpClient = new TcpClient(conString.ip, port))
                        {

                            if (log.IsDebugEnabled)
                                PublishLogFormat(0, Peldatro.MotionDetection.Messages.Log_ConnectingDoneMotionDetectorPort, port);

                            NetworkStream stream = tcpClient.GetStream();
                            // Detecting Loop
                            while (isRunning)
                            {
                                // When the window is full, unparsed bytes are moved to the front.
                                // If nothing was consumed, no boundary fitted in 64 bytes and the
                                // whole window is dropped.
                                if (i == data.Length)
                                {
                                    Buffer.BlockCopy(data, consumed, data, 0, i - consumed);
                                    i = (consumed == 0) ? 0 : i - consumed;
                                    consumed = 0;
                                }
                                if (stream.DataAvailable)
                                {
                                    read_cnt = stream.Read(data, i, Math.Min(cnt_buffer, data.Length - i));
                                }
                                else
                                {
                                    // Readable with zero bytes available means the peer closed the
                                    // connection. Raising ConnectionReset routes this into the
                                    // reconnect path with its 2.5 s pause.
                                    if (tcpClient.Client.Poll(0, SelectMode.SelectRead) && tcpClient.Client.Available == 0)
                                    {
                                        throw new SocketException((int)SocketError.ConnectionReset);
                                    }
                                    Thread.Sleep(250);
                                    continue;
                                }


                                if (read_cnt == 0)
                                    continue;

                                i += read_cnt;

                                // Wait until there are at least as many unparsed bytes as the
                                // 4-byte boundary before searching.
                                if (i - consumed < cnt_boundary)
                                    continue;


                                // One timestamp is taken per read and shared by every record
                                // parsed from that read.
                                var now = DateTime.Now;

                                ALARM_STATUS_OUTPUT alarmStatus = new ALARM_STATUS_OUTPUT
                                {
                                    year = (byte)(now.Year & 0xf),
                                    month = (byte)now.Month,
                                    week = (byte)((byte)now.DayOfWeek - 1),
                                    day = (byte)now.Day,
                                    hour = (byte)now.Hour,
                                    minute = (byte)now.Minute,
                                    second = (byte)now.Second
                                };

                                ind_boundary = data.Find(boundary, consumed, i - consumed);

                                while (ind_boundary != -1)
                                {

                                    // A boundary right at the parse position is an empty record,
                                    // for example from consecutive blank lines, and is skipped.
                                    if (ind_boundary == consumed)
                                    {
                                        consumed += cnt_boundary;
                                        ind_boundary = (i - consumed < cnt_boundary) ? -1 : data.Find(boundary, consumed, i - consumed);
                                        continue;
                                    }

                                    // Example: "a=10,b=20,c=30" splits into six fields. Group 0
                                    // gets 10 and group 1 gets 20.
                                    guid = Encoding.ASCII.GetString(data, consumed, ind_boundary - consumed).Split(sep);

                                    // Records with fewer than six fields are skipped. The lock is
                                    // held across all groups of one record so they are checked
                                    // against the same thresholds list.
                                    if (guid.Length > 5)
                                    {
                                        lock (thresholdsLocker)
                                        {
                                            for (int j = 0; j < thresholds.Count; j++)
                                            {
                                                // Empty fields come from adjacent separators such as
                                                // CR LF. That group is left unchanged for this
                                                // record.
                                                if (guid[j * 2 + 1].Length == 0)
                                                    continue;

                                                // A non-numeric field throws here. The outer catch
                                                // publishes it, and the connection is dropped and
                                                // reopened.
                                                di = Convert.ToInt32(guid[j * 2 + 1]);
                                                DetectionLevelProcess(j, di, alarmStatus);
                                            }
                                        }
                                    }
                                    // The record ended exactly at the end of received data, so the
                                    // window is reset and the next read starts at offset 0.
                                    if (ind_boundary + cnt_boundary == i)
                                    {
                                        consumed = 0;
                                        i = 0;
                                        break;
                                    }

                                    // Bytes after the boundary are moved to the front, and the
                                    // search continues for further complete records in the same
                                    // data.
                                    consumed = ind_boundary + cnt_boundary;
                                    Buffer.BlockCopy(data, consumed, data, 0, i - consumed);
                                    i -= consumed;
                                    consumed = 0;
                                    ind_boundary = (i - consumed < cnt_boundary) ? -1 : data.Find(boundary, consumed, i - consumed);
                                }
                            }
                        }
                    }
                    catch (ThreadAbortException)
                    {
                    }
                    catch (Exception ex)
                    {
                        if (IsAllowedToPublishException(ex))
                        {
                            ExceptionManager.Publish(new CameraMotionDetectionSignalReceivingException(conString, ex));
                        }

                        // Network failures, including the ConnectionReset raised above, pause 2.5
                        // s before reconnecting. Other errors reconnect immediately.
                        if (ex is WebException || ex is SocketException)
                        {
                            Thread.Sleep(2500);
                        }
                    }
                    finally
                    {
                        ClearAlarmStatus();
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch
            {
            }

            if (log.IsDebugEnabled)
                PublishLogFormat(0, Peldatro.MotionDetection.Messages.Log_EndMethod, "WorkerThread");
        }

        public MotionAlarmListener(ConString conString, ushort port, IRequestTimeout requestTimeout, MotionDetectorConfig motionDetectorConfig)
            : base(conString, requestTimeout)
        {
            // Applies the same checks as the MotionDetectorConfig setter, so thresholds always
            // exist once construction succeeds.
            if (motionDetectorConfig == null)
            {
                throw new ArgumentNullException("motionDetectorConfig");
            }
            if (motionDetectorConfig.MonitoredAreas == null)
            {
                throw new ArgumentNullException("motionDetectorConfig.MonitoredAreas");
            }

            this.port = port;
            this.motionDetectorConfig = motionDetectorConfig;
            UpdateThresholds(motionDetectorConfig);
        }
    }
}
