/*
 * Gets detection data over HTTP instead of raw TCP. It requests /cgi-bin/admin/detection for a
 * range of group numbers and reads the multipart response stream. The part boundary is fixed for
 * some camera groups and otherwise taken from the multipart Content-Type header. Each part is
 * matched for group/level/threshold triplets. Each level is passed to the inherited
 * DetectionLevelProcess after subtracting groupStartIndex. Threshold values reported by the camera
 * overwrite the configured thresholds through updateThresholdData, which reads the same
 * groupStartIndex set by WorkerThread.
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
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using VideoSource;
    internal class NewMotionAlarmListener : MotionAlarmListener
    {
        GroupCamera groupCamera;
        private static readonly ILog log =
            LogManager.GetLogger(typeof(NewMotionAlarmListener));

        /// <summary>
        /// Matches "group=N;level=N;threshold=N" regardless of case, and only the named groups are
        /// captured.
        /// </summary>
        private static Regex messageParser = new Regex(@"(?<group>group=\d*);(?<level>level=\d*);(?<threshold>threshold=\d*)",
  RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
        /// <summary>
        /// Any "#ERROR" text up to a line feed in the stream is treated as a camera error.
        /// </summary>
        private static Regex errorStringPattern = new Regex(@"#ERROR.+?(?=\n)", RegexOptions.Compiled);
        private const string tokenGroup = "group=";
        private const string tokenLevel = "level=";
        private const string tokenThreshold = "threshold=";
        private const string charSemicolon = ";";
        /// <summary>
        /// First group number requested from the camera. It is subtracted from reported group
        /// numbers to get the list index.
        /// </summary>
        int groupStartIndex;
        int groupStopIndex;

        /// <summary>
        /// Returns the integer after the first '=', or null when there is no '=', nothing follows
        /// it, or the text is not a number. For example "group=4" gives 4 and "level=" gives null.
        /// </summary>
        private int? extractIntegerValue(string rawParam)
        {
            var tokenIndex = rawParam.IndexOf('=');
            if (tokenIndex < 0 || tokenIndex >= rawParam.Length - 1)
                return null;
            string rawValue = rawParam.Substring(tokenIndex + 1);
            try
            {
                return Convert.ToInt32(rawValue);
            }
            catch { return null; }
        }

        /// <summary>
        /// Scans one chunk of received text, line by line. Example:
        /// "group=3;level=12;threshold=40\r" with groupStartIndex 3 sets the threshold of
        /// thresholds[0] to 40. DetectionLevelProcess then compares later levels against 40 instead
        /// of the configured value.
        /// </summary>
        private void updateThresholdData(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return;

            foreach (var el in value.Split(new char[] { '\n' }).Where(s => s.ToLower().Contains(tokenGroup)).Where(s => s.ToLower().Contains(tokenThreshold)))
            {
                // Element 0 is read as the group and element 2 as the threshold. Field order
                // follows the camera's line format.
                var elements = el.TrimEnd(new char[] { '\r' }).Split(charSemicolon.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                int? group = extractIntegerValue(elements[0]);
                if (group == null)
                    continue;
                int? detectValue = extractIntegerValue(elements[2]);
                if (!detectValue.HasValue)
                    continue;
                // With no thresholds there is nowhere to store values, so the remaining lines are
                // skipped too.
                if (thresholds == null || !thresholds.Any())
                    return;

                lock (thresholdsLocker)
                {
                    // Reported groups that go past the list are ignored.
                    if (group.Value - groupStartIndex < thresholds.Count)
                    {
                        thresholds[group.Value - groupStartIndex].MonitoredArea.Threshold = detectValue.Value;
                    }
                }
            }
        }

        protected override void WorkerThread()
        {
            if (log.IsDebugEnabled)
                PublishLogFormat(0, Peldatro.MotionDetection.Messages.Log_BeginMethod, "WorkerThread");

            try
            {
                while (isRunning)
                {
                    // The 1 KB buffer holds data from the current part onward. buffered counts the
                    // valid bytes. ind_boundary is the position of the current part's boundary, or
                    // -1 when none has been located yet.
                    int cnt_buffer = 1024;
                    byte[] data = new byte[cnt_buffer];
                    int buffered = 0;
                    int read = 0;
                    string Content_type = "multipart/x-mixed-replace";
                    byte[] boundary = null;
                    int ind_boundary = -1;
                    int cnt_boundary = 0;

                    string request_str;

                    HttpWebRequest request = null;
                    Stream response_stream = null;

                    try
                    {
                        if (log.IsDebugEnabled)
                            PublishLogFormat(0, Peldatro.MotionDetection.Messages.Log_ConnectingRequestMotionDetector);

                        // Cameras with any of these three flags number their groups starting at 3,
                        // and all others start at 0.
                        groupStartIndex = ((groupCamera).HasFlag(GroupCamera.IsN13102Group) ||
                            (groupCamera).HasFlag(GroupCamera.IsN6603Group) ||
                            (groupCamera).HasFlag(GroupCamera.IsNormal)) ? 3 : 0;
                        groupStopIndex = motionDetectorConfig.MonitoredAreaMaxCount;
                        // Range takes a start and a count. A start of 3 with a maximum of 4 areas
                        // requests "3,4,5,6".
                        string groups = Enumerable.Range(groupStartIndex, groupStopIndex).Select(i => i.ToString()).Aggregate((aggregator, iterator) => aggregator + "," + iterator);
                        request_str = @"/cgi-bin/admin/detection?type=motion&group=" + groups;

                        request = Peldatro.WebSourceView.HttpSource.GetWebRequest(@"http://" + conString.Host + request_str, conString, requestTimeout);
                        request.ProtocolVersion = HttpVersion.Version10;

                        var Response = request.GetResponse();

                        if (log.IsDebugEnabled)
                            PublishLogFormat(0, Peldatro.MotionDetection.Messages.Log_ConnectingDoneMotionDetector);

                        response_stream = Response.GetResponseStream();
                        var receiveTimeout = requestTimeout.GetRequestTimeoutByIP(conString.ip);
                        // A negative timeout from the provider leaves the stream's default read
                        // timeout in place.
                        if (receiveTimeout >= 0)
                        {
                            response_stream.ReadTimeout = receiveTimeout;
                        }

                        while (isRunning)
                        {

                            // A full buffer keeps only its last boundary-length bytes, so a
                            // boundary cut across the buffer end can still be found. If no
                            // boundary is known by then, the header is taken as invalid.
                            if (buffered >= cnt_buffer)
                            {
                                if (cnt_boundary == 0)
                                    throw new CameraResponseHeaderException(conString, @"Content-Type: " + Content_type);

                                buffered = cnt_boundary;
                                Array.Copy(data, cnt_buffer - cnt_boundary, data, 0, buffered);
                            }

                            read = response_stream.Read(data, buffered, cnt_buffer - buffered);
                            // End of stream breaks out. The finally block aborts the request and
                            // the outer loop reconnects without a pause.
                            if (read == 0)
                                break;

                            // Only the newly read bytes are decoded, for the error check and
                            // threshold scan.
                            string mdTrace = Encoding.Default.GetString(data, buffered, read);

                            var m = errorStringPattern.Match(mdTrace);
                            if (m.Success)
                            {
                                throw new CameraMotionDetectionSendErrorException(m.Value);
                            }

                            updateThresholdData(mdTrace);

                            buffered += read;

                            var ascii = new ASCIIEncoding();
                            // These camera groups use a fixed boundary, which is set again on
                            // every read. Other cameras parse it once from the header.
                            if ((groupCamera & GroupCamera.IsN13102Group) == GroupCamera.IsN13102Group ||
                                (groupCamera & GroupCamera.IsN35110Group) == GroupCamera.IsN35110Group ||
                                (groupCamera & GroupCamera.IsN37210Group) == GroupCamera.IsN37210Group)
                            {
                                boundary = ascii.GetBytes("--myboundary\r\n");
                                cnt_boundary = boundary.Length;
                            }
                            else if (cnt_boundary == 0)
                            {
                                var ind_ct = data.Find(ascii.GetBytes(Content_type), 0, buffered);

                                if (ind_ct != -1)
                                {
                                    // When the header end is not yet received, Find returns -1 and
                                    // len becomes 3 - ind_ct, which is below 4. The loop then
                                    // reads more data.
                                    var len = data.Find(ascii.GetBytes("\r\n\r\n"), ind_ct + 1, buffered - ind_ct) + 4 - ind_ct;
                                    if (len < 4)
                                        continue;

                                    string h = System.Text.Encoding.Default.GetString(data, ind_ct, len);
                                    if (h.IndexOf(Content_type) < 0)
                                    {
                                        buffered = 0;
                                        continue;
                                    }

                                    // Header bytes up to and including the blank line are dropped,
                                    // so the buffer starts with the body.
                                    buffered -= ind_ct + len;
                                    Array.Copy(data, ind_ct + len, data, 0, buffered);

                                    ind_ct = h.IndexOf(@"boundary=", 0);
                                    len = h.IndexOf('\r', ind_ct + 1) - ind_ct;
                                    // 9 is the length of "boundary=". The value up to CR plus CR
                                    // LF becomes the search pattern. For example "boundary=abc\r"
                                    // gives "abc\r\n".
                                    boundary = ascii.GetBytes(h.Substring(ind_ct + 9, len - 9) + "\r\n");
                                    cnt_boundary = boundary.Length;
                                }
                            }

                            if (cnt_boundary != 0)
                            {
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

                                while (true)
                                {

                                    // ind_boundary is kept across reads. A value of 0 means a
                                    // boundary is already aligned at the buffer start.
                                    if (ind_boundary < 0)
                                        ind_boundary = data.Find(boundary, 0, buffered);

                                    if (ind_boundary < 0)
                                        break;

                                    // Bytes before the first boundary are discarded so each part
                                    // starts at offset 0.
                                    if (ind_boundary > 0)
                                    {
                                        buffered -= ind_boundary;
                                        Array.Copy(data, ind_boundary, data, 0, buffered);
                                        ind_boundary = 0;
                                    }

                                    ind_boundary = data.Find(boundary, cnt_boundary, buffered - cnt_boundary);

                                    // The next boundary has not arrived, so the current part is
                                    // incomplete. Keep it aligned at 0 and read more.
                                    if (ind_boundary < 0)
                                    {
                                        ind_boundary = 0;
                                        break;
                                    }

                                    try
                                    {
                                        // The text runs from the leading boundary to the next one.
                                        // The regex picks out the triplets and ignores the
                                        // boundary bytes.
                                        request_str = Encoding.ASCII.GetString(data, 0, ind_boundary);

                                        MatchCollection sMatches = messageParser.Matches(request_str);
                                        // parsing detect value
                                        foreach (Match s in sMatches)
                                        {
                                            // Example: "group=5" with groupStartIndex 3 is passed
                                            // to DetectionLevelProcess as list index 2.
                                            var group = Int32.Parse(s.Groups["group"].Value.Substring(s.Groups["group"].Value.IndexOf("=") + 1)) - groupStartIndex;
                                            var level = Int32.Parse(s.Groups["level"].Value.Substring(s.Groups["level"].Value.IndexOf("=") + 1));
                                            lock (thresholdsLocker)
                                            {
                                                DetectionLevelProcess(group, level, alarmStatus);
                                            }

                                        }

                                    }
                                    catch (ThreadAbortException)
                                    {
                                        return;
                                    }
                                    catch (Exception ex)
                                    {
                                        // A part that fails to parse is published and skipped, and
                                        // the stream keeps being read.
                                        ExceptionManager.Publish(ex);
                                    }

                                    // The processed part is removed, leaving the next boundary at
                                    // offset 0 for the next iteration.
                                    buffered -= ind_boundary;
                                    Array.Copy(data, ind_boundary, data, 0, buffered);
                                    ind_boundary = 0;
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

                        // HTTP failures and camera-reported errors pause 2.5 s before the next
                        // request.
                        if ((ex is WebException) || (ex is CameraMotionDetectionSendErrorException))
                        {
                            Thread.Sleep(2500);
                        }
                    }
                    finally
                    {
                        // Aborting the request releases the connection before the next request is
                        // made.
                        if (request != null)
                            request.Abort();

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

        public NewMotionAlarmListener(ConString conString, IRequestTimeout requestTimeout, MotionDetectorConfig motionDetectorConfig, GroupCamera groupCamera = GroupCamera.None)
            : base(conString, 0, requestTimeout, motionDetectorConfig)
        {
            // The base receives port 0, and the connection's own port replaces it here.
            port = conString.port;
            this.groupCamera = groupCamera;
        }
    }
}
