/*
 * Stores application events in a LOG table of a database and echoes them to log4net. The
 * constructor creates the database and table when needed, reconnects, starts one background task,
 * subscribes to AppEvents and starts the log cleaner. Event handlers push events into a locked
 * queue and set a manual-reset signal. The background task drains that queue, filters and
 * truncates each event, then inserts it. Dispose unsubscribes, cancels and waits for the task,
 * which writes any events still queued before it disconnects.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using DBManager;
using Peldatro;
using Peldatro.ApplicationLog;
using Peldatro.ApplicationEnviroment;
using VideoSource;
using LogCleaner;
using Peldatro.Camera;

namespace EventLogger
{
  public class Logger : IDisposable
  {
    /// <summary>
    /// Shared by the event handler and the worker task. Every access happens under a lock on this
    /// queue.
    /// </summary>
    private Queue<IAMAppEvent> eventQueue = new Queue<IAMAppEvent>();
    /// <summary>
    /// Stays set while the queue holds items: each enqueue sets it, and it is reset only when the
    /// last item is removed.
    /// </summary>
    private ManualResetEvent eventQueueHasPendingEvents = new ManualResetEvent(false);
    private CancellationTokenSource cts = new CancellationTokenSource();
    private Task eventProcessingTask;
    private DBManager.DBManager dbManager = new DBManager.DBManager();
    private string dbName;
    private bool isDisposed = false;
    /// <summary>
    /// This limit is used both for the EVDISCRIPTION column width and to truncate messages, so the
    /// two always agree.
    /// </summary>
    private const int msgMaxLength = 300;

    public Logger(string dbName)
    {
      this.dbName = dbName;
      // CreateDB always disconnects before it returns, so the connection has to be opened again
      // here before the worker task uses dbManager.
      CreateDB(dbName);
      dbManager.Connect(dbName, "");
      eventProcessingTask = Task.Factory.StartNew(() => ProcessEvents(cts.Token));
      AppEvents.AppEventOccur += new AppEvent(AppEvents_AppEventOccur);
      LogCleaner.LogCleaner.instance.Start(dbName);
    }

    private void CreateDB(string dbName)
    {
      try
      {
        DBManager.DBManager.CreateDB(dbName, "", "");
        dbManager.Connect(dbName, "");
      }
      catch(Exception ex) 
      {
        throw new LoggerDataBaseConnectionException(ex);
      }

      try
      {
        // Creation runs only for a database without a LOG table. The finally block disconnects in
        // either case.
        if (!dbManager.ExistsTable("LOG"))
        {
          // The generator, the table and both indexes are committed together, and only if every
          // statement returns zero. Any failure is wrapped as LoggerTableCreateException.
          dbManager.TransactBegin();
          try
          {
            string querry;

            querry = "CREATE GENERATOR GEN_LOG";
            // A nonzero result throws before commit; the finally still disconnects.
            if (dbManager.QuerryExecuteVoid(querry, null, -1) != 0)
              throw new InvalidOperationException(querry);

            // With the generator at zero, the first GEN_ID(GEN_Log,1) in an insert yields ID 1.
            querry = "SET GENERATOR GEN_LOG TO 0";
            if (dbManager.QuerryExecuteVoid(querry, null, -1) != 0)
              throw new InvalidOperationException(querry);

            querry = string.Format("create table LOG(" +
              "ID INTEGER NOT NULL PRIMARY KEY," +
              "EVDATE TIMESTAMP," +
              "EVNAME VARCHAR(50)," +
              "EVTYPE VARCHAR(50)," +
              "EVDISCRIPTION VARCHAR({0}), " +
              "EVIP VARCHAR(30)," +
              "EVCAMNAME VARCHAR(100))", msgMaxLength);
            if (dbManager.QuerryExecuteVoid(querry, null, -1) != 0)
              throw new InvalidOperationException(querry);

            querry = "create index idxEVIP on LOG(EVIP)";
            if (dbManager.QuerryExecuteVoid(querry, null, -1) != 0)
              throw new InvalidOperationException(querry);

            querry = "create index idxEVCAMNAME on LOG(EVCAMNAME)";
            if (dbManager.QuerryExecuteVoid(querry, null, -1) != 0)
              throw new InvalidOperationException(querry);

            dbManager.TransactCommit();
          }
          catch (Exception ex) 
          {
            throw new LoggerTableCreateException(ex);
          }
        }
      }
      finally
      {
        dbManager.Disconnect();
      }
    }

    public string CreateDBCopy(string folder)
    {
      try
      {
        string folderPath = folder + @"\";
        folderPath.Replace(@"\\", @"\");
        // For dbName C:\db\log.fdb and folder D:\bak, the file is copied to D:\bak\log_copy.fdb,
        // overwriting any earlier copy.
        string fileName = System.IO.Path.GetFileNameWithoutExtension(dbName);
        fileName = fileName + "_copy" +
          System.IO.Path.GetExtension(dbName);
        System.IO.File.Copy(dbName, folderPath + fileName, true);
        return (folderPath + fileName);
      }
      catch (Exception ex) 
      {
        throw new LoggerCopyDatabaseException(dbName, ex);
      }
    }

    private void AppEvents_AppEventOccur(IAMAppEvent appEvent)
    {
      // Runs on the thread that raises the event. Setting the signal under the same lock as the
      // worker's Reset keeps the signal consistent with the queue count.
      lock (eventQueue)
      {
        eventQueue.Enqueue(appEvent);
        eventQueueHasPendingEvents.Set();
      }
    }

    private void ProcessEvents(CancellationToken token)
    {
      // Gives the worker thread the application culture for culture-dependent formatting.
      Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
      while (true)
      {
        try
        {
          // Wakes on a pending event or on cancellation. The zero-timeout check lets pending
          // events take priority, so the loop exits only after cancellation once the queue is
          // empty.
          WaitHandle.WaitAny(new WaitHandle[] { eventQueueHasPendingEvents, token.WaitHandle });
          if (!eventQueueHasPendingEvents.WaitOne(0))
            break;
          IAMAppEvent ev;
          lock (eventQueue)
          {
            ev = eventQueue.Dequeue();
            if (eventQueue.Count == 0)
            {
              eventQueueHasPendingEvents.Reset();
            }
          }

          CamInfoForEvent camInfo = EventParamToCamInfo(ev.Param);
          string eIp = "";
          string eCamName = "";
          UInt32 eCamChannel = 0;
          string msg = ev.Message;
          // A 450-character message, for example, is stored as its first 300 characters so it fits
          // the column.
          if (msg.Length > msgMaxLength)
          {
            msg = msg.Substring(0, msgMaxLength);
          }
          if (camInfo != null)
          {
            eIp = camInfo.Ip;
            eCamName = camInfo.ChannelName;
            eCamChannel = camInfo.Channel;
            if (camInfo.MacAddress != null)
            {
              try
              {
                // If the MAC cannot be formatted, the error is swallowed and the plain channel
                // name is kept.
                eCamName += string.Format(" ({0})",
                  MACAddress.MacAddressToString(camInfo.MacAddress, "-"));
              }
              catch
              {
              }
            }
          }

          // AppExit events are taken off the queue but are neither stored nor logged.
          if (ev.Name == "AppExit")
          {
            continue;
          }
          // For these five types, an event with neither camera name nor IP is dropped. Other types
          // are stored even without a camera.
          if (ev.Type == EventType.Information | 
              ev.Type == EventType.Error   |
              ev.Type == EventType.DeviceAddRemove   |
              ev.Type == EventType.CamConnection  |
              ev.Type == EventType.CamFirmwareUpdateFinish)
          {
            if (eCamName == "" && eIp == "") //ошибки не привязанные к камере
              continue;
          }

          // GEN_ID advances the GEN_LOG generator to give each row its ID. The five values fill
          // the ? markers in order.
          dbManager.QuerryExecuteVoid(
              "insert into log (ID, EVDATE , EVNAME, EVTYPE, EVDISCRIPTION, EVIP, EVCAMNAME)" + 
              " values(GEN_ID(GEN_Log,1),CURRENT_TIMESTAMP,?,?,?,?,?)",
              new object[] { ev.Type.ToString(), EnumToStr.TypeToString(ev.Type), msg, eIp, eCamName }, -1);
          // The logger name is the namespace plus the event type, for example EventLogger.Error,
          // so log4net configuration can route each type separately.
          ILog log = log4net.LogManager.GetLogger(
            MethodBase.GetCurrentMethod().DeclaringType.Namespace + "." + ev.Type.ToString());
          if (ev.Name == EventName.AppStart)
          {
            log.Info("");
          }
          // Argument 1 is the prefix, giving "[ip/channel] message" when an IP is known and the
          // bare message otherwise.
          log.InfoFormat("{1}{0}", msg, 
            string.IsNullOrEmpty(eIp) ? "" : string.Format("[{0}/{1}] ", eIp, eCamChannel));
        }
        catch (Exception ex)
        {
          // A failure is published and the loop moves on, so one bad event does not stop the
          // worker.
          ExceptionManager.Publish(
            new LoggerDatabaseOperationException(dbManager.Database, "insert", ex));
        }
      }

      // Reached only after cancellation with an empty queue. The worker closes the connection it
      // used.
      dbManager.Disconnect();
    }

    /// <summary>
    /// A camera is converted, a CamInfoForEvent passes through unchanged, and anything else,
    /// including null, yields null.
    /// </summary>
    private CamInfoForEvent EventParamToCamInfo(object param)
    {
      if (param is IAMCamera)
      {
        IAMCamera cam = (IAMCamera)param;
        return new CamInfoForEvent(cam.conString.ip, cam.MacAddress, cam.ChannelName, cam.conString.channel);
      }
      else if (param is CamInfoForEvent)
      {
        return (CamInfoForEvent)param;
      }
      return null;
    }

    #region IDisposable Members

    public void Dispose()
    {
      if (isDisposed)
        return;

      Dispose(true);
      isDisposed = true;
    }

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Unsubscribing first stops new events from arriving. Cancelling and then waiting lets the
        // task write everything already queued before Dispose returns.
        AppEvents.AppEventOccur -= new AppEvent(AppEvents_AppEventOccur);
        LogCleaner.LogCleaner.instance.Dispose();

        cts.Cancel();
        eventProcessingTask.Wait();
      }
    }

    #endregion
  }
}
