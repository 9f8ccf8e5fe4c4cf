/*
 * Listens to an N-series camera's inputs over a long-lived HTTP multipart stream and turns
 * per-input state changes into SensorOn and SensorOff events. WorkerThread connects, asks the
 * camera to monitor every configured pin, reads the multipart boundary from the response header,
 * then splits the stream into parts and feeds each "inputN:S" or "ION:S" match to
 * SensorDataProcess. SensorDataProcess applies each pin's normal state and tracks active inputs in
 * a set, so SensorOn fires when the first input turns on and SensorOff when the last one turns
 * off. When a connection fails or ends, the request is aborted, the active set cleared, and the
 * loop reconnects while isRunning stays true.
 */
#region Using

using System;
using System.Text;
using System.Net;
using System.IO;
using System.Threading;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using log4net;
using Peldatro;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.WebSourceView;
using Peldatro.Camera;
using VideoSource;
using Peldatro.MotionDetection;

#endregion Using

namespace Peldatro.NSeries
{
    /// <summary>
    /// Слушатель сигналов от датчиков
    /// </summary>
    internal class SensorAlarmListener : AlarmListener
    {
        #region Fields

        /// <summary>
        /// Pin settings indexed by input number minus one; InputOptions guards it with
        /// inputConfigLocker, and SensorDataProcess reads it directly while WorkerThread holds that
        /// lock.
        /// </summary>
        private PinOptions inputOptions;

        protected object inputConfigLocker = new object();

        /// <summary>
        /// Numbers of inputs currently on; the alarm stays active while this set is non-empty.
        /// </summary>
        private readonly HashSet<int> activeInputs = new HashSet<int>();

        private AlarmEventHandler sensorOn;
        private AlarmEventHandler sensorOff;

        #endregion Fields

        #region Events

        /// <summary>
        /// Возникает при включении датчика
        /// </summary>
        public event Peldatro.MotionDetection.AlarmEventHandler SensorOn
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // Removing first makes subscription idempotent: adding the same handler twice
                // still leaves it invoked once per signal.
                sensorOn -= value;
                sensorOn += value;
                if (log.IsDebugEnabled)
                    PublishLogFormat(0, Peldatro.MotionDetection.Messages.Log_SubscribeToEvent, "SensorOn", value.Method.Name);
            }
            // Synchronized locks on the instance, so concurrent add and remove calls cannot lose a
            // handler from the combined delegate.
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                sensorOn -= value;
                if (log.IsDebugEnabled)
                    PublishLogFormat(0, Peldatro.MotionDetection.Messages.Log_UnSubscribeToEvent, "SensorOn", value.Method.Name);
            }
        }

        /// <summary>
        /// Возникает при выключении датчика
        /// </summary>
        public event Peldatro.MotionDetection.AlarmEventHandler SensorOff
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                sensorOff -= value;
                sensorOff += value;
                if (log.IsDebugEnabled)
                    PublishLogFormat(0, Peldatro.MotionDetection.Messages.Log_SubscribeToEvent, "SensorOff", value.Method.Name);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                sensorOff -= value;
                if (log.IsDebugEnabled)
                    PublishLogFormat(0, Peldatro.MotionDetection.Messages.Log_UnSubscribeToEvent, "SensorOff", value.Method.Name);
            }
        }

        #endregion Events

        /// <summary>
        /// True from the first input turning on until the active set empties again or
        /// ClearAlarmStatus runs.
        /// </summary>
        public bool IsInputActivated { get; private set; } = false;

        public PinOptions InputOptions
        {
            get { lock (inputConfigLocker) { return inputOptions; } }
            set { lock (inputConfigLocker) { inputOptions = value; } }
        }

        #region Methods

        /// <summary>
        /// Обработка сигнала от датчика
        /// </summary>
        /// <param name="inputNum">Номер входа</param>
        /// <param name="inputState">Состояние</param>
        protected virtual void SensorDataProcess(string inputNum, string inputState, ALARM_STATUS_OUTPUT alarmStatus)
        {
            try
            {
                // Input numbers are 1-based: input 1 maps to Pins[0]. A non-numeric value or a
                // number beyond the pin count throws, and the outer catch publishes it.
                int num = Convert.ToInt32(inputNum);
                // For a normally closed pin the raw state is inverted, so a reading of "0" counts
                // as on and "1" as off.
                if (inputOptions.Pins[num - 1].NormalState == PinNormalState.NormalClosed)
                    inputState = (inputState == "0" ? "1" : "0");

                //первичная проверка
                // Сигнал по датчику включен
                if ((inputState == "1") && activeInputs.Add(num) && (!IsInputActivated))
                {
                    IsInputActivated = true;

                    alarmStatus.statusSensorAlarm = 1;
                    alarmStatus.SensorAlarmRec = new Byte[] { 1 };

                    try
                    {
                        // Copying the delegate keeps the null check and the call on the same
                        // snapshot if a handler is removed in between.
                        AlarmEventHandler temp = sensorOn;
                        if (temp != null)
                            temp(this, alarmStatus);
                    }
                    catch (System.Threading.ThreadAbortException)
                    {
                    }
                    catch (Exception ex)
                    {
                        // Handler failures are wrapped here and then published by the outer catch,
                        // so they never leave this method.
                        throw new OnAlarmProcessingException(conString, ex);
                    }
                }

                // Сигнал по датчику выключен
                if ((inputState == "0") && activeInputs.Remove(num) && (activeInputs.Count == 0) && (IsInputActivated))
                {
                    IsInputActivated = false;
                    alarmStatus.statusSensorAlarm = 2;
                    alarmStatus.SensorAlarmRec = new Byte[] { 2 };

                    try
                    {
                        AlarmEventHandler temp = sensorOff;
                        if (temp != null)
                            temp(this, alarmStatus);
                    }
                    catch (System.Threading.ThreadAbortException)
                    {
                    }
                    catch (Exception ex)
                    {
                        throw new OffAlarmProcessingException(conString, ex);
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new SensorDataProcessingException(conString, ex));
            }
        }

        /// <summary>
        /// Resets tracking without raising SensorOff; WorkerThread calls it after each connection
        /// so the next one starts with no inputs marked on.
        /// </summary>
        protected virtual void ClearAlarmStatus()
        {
            activeInputs.Clear();
            IsInputActivated = false;
        }

        protected override void WorkerThread()
        {
            if (log.IsDebugEnabled)
                PublishLogFormat(0, Peldatro.MotionDetection.Messages.Log_BeginMethod, "WorkerThread");
            try
            {
                // Each pass is one connection, with a fresh 512 KiB buffer and parser state.
                while (isRunning)
                {
                    #region Data variables

                    int dataBufferMax = 524288;
                    byte[]  dataBuffer = new byte[dataBufferMax];

                    // At most this many bytes are read per call, so a read needs 1024 plus one
                    // bytes free at the end of the buffer.
                    int maxReadSize = 1024;

                    // Индекс начала обработанных данных
                    int bufIndex = 0;
                    // Индекс конца данных
                    int bufEnd = 0;
                    int bytesRead;

                    // The response header must contain this content type before any part is
                    // parsed; until it is found postfixLength stays 0.
                    string contentType = "multipart/x-mixed-replace";

                    byte[] postfix = null;
                    int postfixIndex = 0;
                    int postfixLength = 0;
                    string data;
                    #region Regular expressions
                    // Group 2 captures the input number and group 3 its single-digit state, so
                    // "input2:1" reports input 2 on and "IO3:0" input 3 off.
                    string strRegExp = @"(input|IO)(\d+):(\d)";
                    #endregion

                    #endregion Data variables

                    HttpWebRequest request = null;

                    Stream responseStream = null;

                    try
                    {
                        // With no pins configured nothing is requested and this pass ends without
                        // reading.
                        if (InputOptions.Pins.Count > 0)
                        {
                            if (log.IsDebugEnabled)
                                PublishLogFormat(0, Peldatro.MotionDetection.Messages.Log_ConnectingRequestInputDetection);
                            #region Создание запроса
                            // The query lists every pin number; for example, three pins give
                            // "/cgi-bin/admin/input?monitor=1,2,3".
                            string uri = "/cgi-bin/admin/input?monitor=" + string.Join(",", ( System.Linq.Enumerable.Range(1, InputOptions.Pins.Count).ToList() ));
                                request = HttpSource.GetWebRequest("http://" + conString.Host + uri, conString, true, true, 100000, "GET");
                                request.ProtocolVersion = HttpVersion.Version10;

                                WebResponse response = request.GetResponse();
                                if (log.IsDebugEnabled)
                                    PublishLogFormat(0, Peldatro.MotionDetection.Messages.Log_ConnectingDoneInputDetection);
                                responseStream = response.GetResponseStream();
                                // A negative per-IP timeout leaves the stream's default read
                                // timeout in place.
                                int timeout = requestTimeout.GetRequestTimeoutByIP(conString.ip);
                                if (timeout >= 0)
                                {
                                    responseStream.ReadTimeout = timeout;
                                }
                                #endregion
                            while (isRunning)
                            {
                                //для кольцевого буфера
                                if (bufEnd + maxReadSize + 1 > dataBufferMax)
                                {
                                    if (postfixLength == 0)
                                        throw new CameraResponseHeaderException(conString, "Content-Type: " + contentType);
                                    else
                                    {
                                        Array.Copy(dataBuffer, bufIndex, dataBuffer, 0, bufEnd - bufIndex + 1);
                                        bufEnd -= bufIndex;
                                        bufIndex = 0;
                                    }
                                }

                                bytesRead = responseStream.Read(dataBuffer, bufEnd, maxReadSize); //file read 
                                // Zero bytes means the camera closed the stream; the inner loop
                                // ends and the outer loop reconnects.
                                if (bytesRead == 0) //end of file
                                    break;

                                bufEnd += bytesRead;

                                if (postfixLength == 0)
                                {
                                    ASCIIEncoding AE = new ASCIIEncoding();
                                    int pos = dataBuffer.Find(AE.GetBytes(contentType), bufIndex, bufEnd); //ищем заголовок в принятых данных                                    
                                    if (pos != -1)
                                    {
                                        //ищем конец http header
                                        int length = dataBuffer.Find(new Byte[] { Convert.ToByte('\r'), Convert.ToByte('\n'), Convert.ToByte('\r'), Convert.ToByte('\n') }, pos + 1, bufEnd - pos) + 4 - pos;
                                        if (length < 4)
                                            continue;

                                        String header = System.Text.Encoding.Default.GetString(dataBuffer, pos, length);
                                        // A header without the multipart content type discards all
                                        // buffered data.
                                        if (header.IndexOf(contentType) < 0)
                                        {
                                            bufEnd = 0;
                                            continue;
                                        }

                                        // Bytes after the header are moved to the buffer start so
                                        // parsing continues from index 0.
                                        bufIndex = pos + length;

                                        //для кольцевого буфера
                                        Array.Copy(dataBuffer, bufIndex, dataBuffer, 0, bufEnd - bufIndex + 1);
                                        bufEnd -= bufIndex;
                                        bufIndex = 0;

                                        //получаем знаечение boundary из заголовка запроса
                                        pos = header.IndexOf("boundary=", 0);
                                        length = header.IndexOf('\r', pos + 1) - pos;
                                        // Takes the text between "boundary=" and the next carriage
                                        // return: for "boundary=xyz\r\n" the postfix becomes
                                        // "xyz\r\n", the byte sequence parts are split on.
                                        postfix = AE.GetBytes(header.Substring(pos + 9, length - 9) + "\r\n");
                                        postfixLength = postfix.Length;
                                    }
                                }

                                if (postfixLength != 0)
                                {
                                    // One timestamp is shared by every part parsed after this
                                    // read; the year keeps only its low four bits.
                                    DateTime date = DateTime.Now;
                                    ALARM_STATUS_OUTPUT alarmStatus = new ALARM_STATUS_OUTPUT()
                                    {
                                        year = (byte)(date.Year & 0x000F),
                                        month = (byte)date.Month,
                                        week = (byte)((int)date.DayOfWeek - 1),
                                        day = (byte)date.Day,
                                        hour = (byte)date.Hour,
                                        minute = (byte)date.Minute,
                                        second = (byte)date.Second
                                    };

                                    postfixIndex = dataBuffer.Find(postfix, bufIndex, bufEnd - bufIndex);
                                    while (postfixIndex != -1)
                                    {
                                        // A part is parsed only when it starts at bufIndex and the
                                        // following boundary is already buffered; otherwise the
                                        // loop waits for more data.
                                        if (postfixIndex == bufIndex) //если начало части - boundary, тогда циклически пытаемся читать потом
                                        {
                                            postfixIndex = dataBuffer.Find(postfix, bufIndex + postfixLength + 1, bufEnd - bufIndex);
                                            if (postfixIndex <= 0)
                                                break;
                                            //
                                            data = System.Text.Encoding.ASCII.GetString(dataBuffer, bufIndex, postfixIndex - bufIndex);
                                            if (Regex.IsMatch(data, strRegExp))
                                            {
                                                // Holding the lock stops InputOptions being replaced
                                                // while pin normal states are read.
                                                lock (inputConfigLocker)
                                                {
                                                    Regex regEx = new Regex(strRegExp);
                                                    //find all pots in current data part:
                                                    foreach (Match curentMatch in regEx.Matches(data))
                                                    {
                                                        SensorDataProcess(curentMatch.Groups[2].Value, curentMatch.Groups[3].Value, alarmStatus);
                                                    }
                                                }
                                            }
                                            // Moves past the boundary that closed the parsed part.
                                            bufIndex = postfixIndex + postfixLength;
                                        }
                                        else
                                            bufIndex = postfixIndex;

                                        //для кольцевого буфера
                                        Array.Copy(dataBuffer, bufIndex, dataBuffer, 0, bufEnd - bufIndex + 1);
                                        bufEnd -= bufIndex;
                                        bufIndex = 0;

                                        postfixIndex = dataBuffer.Find(postfix, bufIndex, bufEnd - bufIndex);
                                    }
                                }
                            }
                        }
                    }
                    catch (System.Threading.ThreadAbortException) { }
                    catch (Exception ex)
                    {
                        // A WebException also waits 2.5 seconds before reconnecting, so an
                        // unreachable camera is not retried in a tight loop.
                        if (IsAllowedToPublishException(ex))
                            ExceptionManager.Publish(new CameraSensorSignalReceivingException(conString, ex));

                        if (ex is WebException)
                            Thread.Sleep(2500);
                    }
                    finally
                    {
                        // Runs on every exit path: the connection is aborted and ClearAlarmStatus
                        // drops any inputs still marked on.
                        if (request != null)
                            request.Abort();
                        ClearAlarmStatus();
                    }
                }
            }
            catch (System.Threading.ThreadAbortException) { }
            catch { }
            if (log.IsDebugEnabled)
                PublishLogFormat(0, Peldatro.MotionDetection.Messages.Log_EndMethod, "WorkerThread");
        }

        #endregion Methods

        /// <summary>
        /// A null inputOptions is rejected because WorkerThread and SensorDataProcess dereference
        /// it without checks.
        /// </summary>
        public SensorAlarmListener(ConString conString, IRequestTimeout requestTimeout, PinOptions inputOptions)
            : base(conString, requestTimeout)
        {
            this.inputOptions = inputOptions ?? throw new ArgumentNullException(nameof(inputOptions));
        }

        #region static fields

        private static readonly ILog log = LogManager.GetLogger(typeof(SensorAlarmListener));

        #endregion static fields
    }
}
