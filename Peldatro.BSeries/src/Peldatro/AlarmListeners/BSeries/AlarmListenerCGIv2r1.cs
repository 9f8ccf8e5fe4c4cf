/*
 * Listens to a device's I/O monitor CGI through a long-running HTTP request obtained from
 * HttpDeviceRequest.GetShared. It turns each text line into status changes for a single AlarmType.
 * The first handler to see a line parses it into a table of statuses stored in e.UserData, and
 * later handlers reuse that table. Every event passes through one locked handler that drops events
 * from older requests and clears statuses when a newer request appears.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Camera;
using Peldatro.Net;
using Peldatro.Net.DeviceRequests;

namespace Peldatro.AlarmListeners.BSeries
{
  [AlarmListenerConnectionStatusChangedSupported]
  public class AlarmListenerCGIv2r1 : BaseAlarmListener
  {
    /// <summary>
    /// A line is a type letter, a decimal index, a colon, free extra text and a final slash or
    /// backslash; slash means on. For example, "I2:SOS/" gives type I, index 2, extra SOS, status
    /// on.
    /// </summary>
    static readonly System.Text.RegularExpressions.Regex generalRegex = new System.Text.RegularExpressions.Regex(@"^(?<type>[IODTX])(?<index>\d+):(?<extra>.*)(?<status>[/\\])$", System.Text.RegularExpressions.RegexOptions.ExplicitCapture);
    readonly HttpDeviceRequest request;
    /// <summary>
    /// The id returned by the last request.Run, handed back to Cancel in DoStop.
    /// </summary>
    int runRequestID = 0;
    readonly object eventHandlerSyncObject = new object();

    readonly AlarmType alarmType;
    /// <summary>
    /// Тип тревоги, за которым следит Прослушка. Реально - всегда равен параметру конструктора
    /// </summary>
    public override AlarmType AlarmType => alarmType;

    #region Основные методы
    /// <summary>
    /// Id of the newest request the handler has seen; 0 means none yet. Guarded by
    /// eventHandlerSyncObject.
    /// </summary>
    int latestRequestID = 0;
    /// <summary>
    /// Высокоуровневый метод запуска. Может выбрасывать исключение!
    /// </summary>
    protected override void DoStart()
    {
      runRequestID = request.Run();
      // If the request already has a status change recorded, it is replayed on a pool thread, so
      // this listener learns the connection state without waiting for the next change. The ?.
      // covers a request with no state.
      var args = request.GetRequestState()?.LastInnerRequestStatusChangedEventArgs;
      if (args != null)
        Task.Run(() => InnerRequestStatusChangedOrDataReceivedEventHandler(this, args));
    }
    /// <summary>
    /// Высокоуровневый метод остановки. Сбрасывает запрос
    /// </summary>
    protected override void DoStop()
    {
      request.Cancel(runRequestID);
    }

    /// <summary>
    /// Создает EventArgs для OFF-а, в соответствии c типом AlarmType.
    /// </summary>
    /// <returns></returns>
    protected override AlarmStatusChangedArgs CreateAlarmOffEventArgs(ushort alarmIndex) => AlarmType switch
    {
      AlarmType.IncomingCall => new IncomingCallEventArgs(AlarmType, false, alarmIndex, MUICallType.None, 0),
      AlarmType.LockOpen => new LockOpenEventArgs(AlarmType, false, alarmIndex, default, LockOpenMethod.Unknown, default, default),
      _ => new AlarmStatusChangedArgs(AlarmType, false, alarmIndex),
    };
    #endregion
    #region Доп методы
    /// <summary>
    /// Handles both status changes and data under one lock, so latestRequestID and the alarm
    /// statuses change on one thread at a time. With latestRequestID 5, an event from request 4 is
    /// dropped. An event from request 6 clears every status, sets 6, and is then dispatched.
    /// </summary>
    void InnerRequestStatusChangedOrDataReceivedEventHandler(object sender, RequestEventArgs e)
    {
      lock (eventHandlerSyncObject)
      {
        // Игнорируем события Request-ов, завершенных более новыми, чем данный, Request-ами
        if (latestRequestID != 0 && BaseDeviceRequest.CompareRequestID(e.RequestID, latestRequestID) < 0) 
          return;
        // при смене Request-а очищаем все AlarmStatus-ы
        if (latestRequestID != e.RequestID)
        {
          latestRequestID = e.RequestID;
          ClearAlarmStatuses(true);
        }
        // После проверок диспатчим, как обычно
        if (e is InnerRequestStatusChangedEventArgs)
          InnerRequestStatusChangedEventHandler(sender, (InnerRequestStatusChangedEventArgs)e);
        else
          DataReceivedEventHandler(sender, (DataReceivedEventArgs)e);
      }
    }

    void InnerRequestStatusChangedEventHandler(object sender, InnerRequestStatusChangedEventArgs e)
    {
      // If UpdateConnectionStatus rejects the event, the Initializing check is skipped.
      if (!UpdateConnectionStatus(sender, e)) return;
      if (e.Status == InnerRequestStatus.Initializing)
        // очищаем все алармы в случае окончательной попытки со стороны Request-а начать опрaшивать Device
        ClearAlarmStatuses(true);
    }
    void DataReceivedEventHandler(object sender, DataReceivedEventArgs e)
    {
      // Если e.UserData уже заполнена, то просто выбираем из неё Прослушиваемый Тревожный статус  
      if (!(e.UserData is Dictionary<AlarmType, AlarmStatusChangedArgs> statusTable))
      {
        // Data is cast to string; any other payload throws InvalidCastException here.
        var response = (string)e.Data;
        if (log.IsTraceEnabled) log.TraceFormat("{0} <<== {1}", GetLogPrefix(), response);
        // ответ ERR начинается с #
        if (response.StartsWith("#"))
        {
          // The line is reported and e.Cancel is set. No table is stored, so nothing is dispatched
          // for it.
          ExceptionManager.Publish(new RequestProtocolErrorException(sender, response), this, TimeSpan.FromMinutes(1)); 
          e.Cancel = true;
          return;
        }
        // Если ответ не ERR, то в любом случае он должен удовлетворять regexp-у
        var match = generalRegex.Match(response);
        // A line that fails the pattern, or whose index exceeds 65535, is reported as wrongly
        // formatted and cancelled the same way.
        if (!match.Success || !ushort.TryParse(match.Groups["index"].Value, out var index))
        {
          ExceptionManager.Publish(new RequestDataWrongFormatException(sender, response), this, TimeSpan.FromMinutes(1));
          e.Cancel = true;
          return;
        }
        var type = match.Groups["type"].Value;
        var status = match.Groups["status"].Value == "/";
        var extra = match.Groups["extra"].Value;

        // Теперь разбираем в соответствии с Type
        statusTable = [];
        // Adds an entry for every alarm type the line implies, so a handler watching any of them
        // finds its own. An unknown letter leaves the table empty.
        switch (type)
        {
          case "I":
            // With InputPinCount 4, index 2 yields Input and index 5 yields IncomingCall. With
            // InputPinCount 0, both entries are added for every index.
            if (InputPinCount <= 0 || index < InputPinCount)
              statusTable[AlarmType.Input] = new(AlarmType.Input, status, index);
            var mUICallType = MUICallType.None;
            var roomN = 0;
            // "SOS", in any case, marks an SOS call, and a number marks an apartment call with
            // that room. "I5:12/" gives Apartment with room 12. A failed parse leaves None with
            // roomN reset to 0.
            if (!string.IsNullOrEmpty(extra))
            {
              if (extra.ToUpper() == "SOS")
                mUICallType = MUICallType.SOS;
              else if (int.TryParse(extra, out roomN))
                mUICallType = MUICallType.Apartment;
            }
            if (InputPinCount <= 0 || index >= InputPinCount)
              statusTable[AlarmType.IncomingCall] = new IncomingCallEventArgs(AlarmType.IncomingCall, status, index, mUICallType, roomN);
            break;

          case "O":
            statusTable[AlarmType.Output] = new(AlarmType.Output, status, index);

            var lockOpenMethod = LockOpenMethod.Unknown;
            string rfid = null, bkey = null;
            if (!string.IsNullOrEmpty(extra))
            {
              // Exactly two parts of the upper-cased extra, "RFID:x" or "CODE:x", set the method
              // and the value. "O1:RFID:a1b2\" gives Rfid with A1B2 and status off. Other shapes
              // leave Unknown with null values.
              var splits = extra.ToUpper().Split([':'], StringSplitOptions.RemoveEmptyEntries);
              if (splits.Length == 2)
              {
                if (splits[0] == "RFID")
                {
                  lockOpenMethod = LockOpenMethod.Rfid;
                  rfid = splits[1];
                }
                else if (splits[0] == "CODE")
                {
                  lockOpenMethod = LockOpenMethod.Code;
                  bkey = splits[1];
                }
              }
            }
            statusTable[AlarmType.LockOpen] = new LockOpenEventArgs(AlarmType.LockOpen, status, index, default, lockOpenMethod, rfid, bkey);
            break;
          case "D":
            statusTable[AlarmType.Doorbell] = new(AlarmType.Doorbell, status, index);
            // Если нажатие было длинным или тревога снята, то добавляем MagicInput
            if (extra.ToUpper() == "LONG" || !status)
              statusTable[AlarmType.MagicInput] = new(AlarmType.MagicInput, status, index);
            break;
          case "T":
            statusTable[AlarmType.DeviceTamper] = new(AlarmType.DeviceTamper, status, index);
            break;
          case "X":
            statusTable[AlarmType.AudioDetector] = new(AlarmType.AudioDetector, status, index);
            break;
          default: break; // неизвестный тип
        }
        // Stored on the shared event args so later handlers skip parsing this line.
        e.UserData = statusTable;
      }
      // Диспатчим в соответствии с AlarmType 
      if (statusTable.TryGetValue(AlarmType, out var args))
        UpdateAlarmStatus(args);
    }
    #endregion
    #region Создание
    const string generalCgiFilename = "io/iodata.cgi?monitor";

    /// <summary>
    /// Фактическое число входов датчиков тревоги. Если больше нуля, входы с индексом не меньше этого числа
    /// сообщают только о входящих вызовах, меньше - только о тревогах входа; ноль - о том и другом.
    /// </summary>
    public int InputPinCount { get; }

    /// <summary>
    /// If anything throws, Dispose runs before the rethrow, so a request already obtained and
    /// subscribed is released.
    /// </summary>
    public AlarmListenerCGIv2r1(VideoSource.ConString conString, AlarmType alarmType, int inputPinCount = 0)
      : base(conString)
    {
      try
      {
        this.alarmType = alarmType;
        InputPinCount = inputPinCount;

        var uri = new Uri($"http://{conString.HttpHost}/cgi-bin/{generalCgiFilename}");
        VideoSource.IRequestTimeout timeout = new VideoSource.NetworkTimeoutAggregator();
        // Restarts on both error and success to keep the monitor stream running. The read/write
        // timeout is the connect timeout plus 10 seconds, so 5000 ms gives 15000 ms.
        var requestParams = new HttpDeviceRequestParams(
          restartOnError: true,
          restartOnSuccess: true,
          useBasicAuth: true,
          login: conString.login,
          password: conString.password,
          connectTimeout: TimeSpan.FromMilliseconds(timeout.GetRequestTimeoutByIP(conString.ip)),
          readWriteTimeout: TimeSpan.FromMilliseconds(timeout.GetRequestTimeoutByIP(conString.ip) + 10000),
          description: GetRequestDescription(uri));

        request = HttpDeviceRequest.GetShared(uri, requestParams);
        request.InnerRequestStatusChangedOrDataReceived += InnerRequestStatusChangedOrDataReceivedEventHandler;
      }
      catch
      {
        Dispose();
        throw;
      }
    }
    #endregion
    #region Реализация Dispose
    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
      // The handler is detached and the shared request released only on explicit disposal, and
      // only if the constructor obtained the request.
      if (disposing && request != null)
      {
        request.InnerRequestStatusChangedOrDataReceived -= InnerRequestStatusChangedOrDataReceivedEventHandler;
        request.ReleaseShared();
      }
    }
    #endregion
  }
}
