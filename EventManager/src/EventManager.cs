/*
 * Keeps one lazily created instance that turns rows of the camera and intercom action tables into
 * CamEvent objects holding their actions, and starts or stops monitoring them. LoadSettings
 * rebuilds the whole event list and swaps it under eventsLock, and readers work on copies taken by
 * GetEvents. StartMonitoring, called on the window thread, creates the control that InvokeOnUI
 * uses to move alarm work onto that thread. The events dialog edits a merged copy from GetSettings
 * and returns it to UpdateSettings, which writes changes into the right table by key and reloads.
 * Dispose stops all events and releases the control.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Camera;
using Peldatro.CamManager;

namespace EventManager
{
    /// <summary>
    /// Менеджер событий: действия, настроенные на тревожные сигналы камер, и их выполнение.
    /// Настройки — строки таблиц CameraSignalAction (камеры) и CameraSignalAction2 (домофоны) базы
    /// настроек (CameraID, CameraSignalType, SignalActionType, Parameters, PlaySoundDuration); таблицы
    /// загружает и записывает в базу менеджер раскладок, здесь они правятся на месте.
    /// Камеры берутся по CameraID из пула подключений.
    /// </summary>
    public class EventManager : IDisposable
    {
        /// <summary>
        /// Lazy with its default mode builds the instance once even when first accessed from
        /// several threads.
        /// </summary>
        private static readonly Lazy<EventManager> instance = new Lazy<EventManager>(() => new EventManager());

        /// <summary>
        /// Guards only the swap and copying of the events list; the tables and the monitoring flag
        /// are not accessed under it.
        /// </summary>
        private readonly object eventsLock = new object();
        /// <summary>
        /// Replaced whole by LoadSettings and Dispose rather than edited in place, so a copy taken
        /// by GetEvents stays consistent.
        /// </summary>
        private List<CamEvent> events = new List<CamEvent>();
        private DataTable dataSource;
        private DataTable intercomDataSource;
        /// <summary>
        /// Set by StartMonitoring and cleared by Dispose; LoadSettings reads it to decide whether
        /// the newly built events start at once.
        /// </summary>
        private bool monitoring;
        /// <summary>
        /// Hidden control whose handle, created on the thread that called StartMonitoring, makes
        /// BeginInvoke run work on that thread.
        /// </summary>
        private Control uiInvoker;

        public static EventManager Instance => instance.Value;

        public event EventHandler Disposed;

        /// <summary>
        /// Таблица действий камер
        /// </summary>
        public void SetDataSource(DataTable table)
        {
            dataSource = table;
        }

        /// <summary>
        /// Таблица действий домофонов
        /// </summary>
        public void SetDataSource2(DataTable table)
        {
            intercomDataSource = table;
        }

        /// <summary>
        /// Строит события и действия из таблиц; идущее наблюдение переходит на новые события
        /// </summary>
        public void LoadSettings()
        {
            // Each row becomes one action attached to the event for its camera and signal type,
            // created on first use; for example, rows for camera 5 with CGF/OutAudio and
            // CGF/PopupWindow give one CamEvent holding two actions.
            var loaded = new List<CamEvent>();
            foreach (DataTable table in new[] { dataSource, intercomDataSource })
            {
                if (table == null)
                {
                    continue;
                }
                foreach (DataRow row in table.Rows)
                {
                    // Reading fields of a deleted row throws DeletedRowInaccessibleException, so
                    // such rows are skipped until the table accepts changes.
                    if (row.RowState == DataRowState.Deleted)
                    {
                        continue;
                    }
                    try
                    {
                        IAMCamera camera = FindCamera(Convert.ToInt32(row["CameraID"]));
                        // Rows for cameras that are not in the connection pool are skipped but
                        // stay in the table.
                        if (camera == null)
                        {
                            continue;
                        }
                        // Enum.Parse throws on a name that is not a member; the catch below
                        // publishes it and skips only that row.
                        var signalType = (CameraSignalType)Enum.Parse(typeof(CameraSignalType), Convert.ToString(row["CameraSignalType"]));
                        var actionType = (SignalActionType)Enum.Parse(typeof(SignalActionType), Convert.ToString(row["SignalActionType"]));
                        CamEvent camEvent = loaded.FirstOrDefault(e => e.Camera == camera && e.Type == signalType);
                        if (camEvent == null)
                        {
                            // For an intercom the new event already holds a ShowMessageAction
                            // added by CreateEventByType.
                            camEvent = (CamEvent)CreateEventByType(signalType, camera);
                            loaded.Add(camEvent);
                        }
                        IEventAction action = CreateActionByType(actionType, camEvent);
                        action.LoadSettings(row);
                        camEvent.AddAction(action);
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(ex);
                    }
                }
            }

            List<CamEvent> old;
            lock (eventsLock)
            {
                // The swap happens under the lock; the old events are stopped afterwards, outside
                // it, and the new ones start only if monitoring is on, so a load before
                // StartMonitoring just prepares the list.
                old = events;
                events = loaded;
            }
            foreach (CamEvent camEvent in old)
            {
                camEvent.StopMonitoring();
            }
            if (monitoring)
            {
                foreach (CamEvent camEvent in loaded)
                {
                    camEvent.StartMonitoring();
                }
            }
        }

        /// <summary>
        /// Начинает следить за тревогами камер. Окна тревог создаются в потоке, который вызвал
        /// этот метод (поток окон программы).
        /// </summary>
        public void StartMonitoring()
        {
            // Created once; creating the handle here binds it to the calling thread for
            // InvokeOnUI.
            if (uiInvoker == null)
            {
                uiInvoker = new Control();
                uiInvoker.CreateControl();
            }
            monitoring = true;
            foreach (CamEvent camEvent in GetEvents())
            {
                camEvent.StartMonitoring();
            }
        }

        internal void InvokeOnUI(Action action)
        {
            Control invoker = uiInvoker;
            // Exceptions from the action are published instead of escaping to the message loop or
            // to the caller.
            Action guarded = () =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(ex);
                }
            };
            // Without a live handle, before StartMonitoring or after Dispose, the action runs
            // synchronously on the caller's thread.
            if (invoker != null && invoker.IsHandleCreated && !invoker.IsDisposed)
            {
                invoker.BeginInvoke(guarded);
            }
            else
            {
                guarded();
            }
        }

        public IEnumerable<IEventAction> GetActionsForCam(IAMCamera camera)
        {
            // Cameras are matched with ==, and ToList returns a snapshot independent of later
            // reloads.
            return GetEvents().Where(e => e.Camera == camera).SelectMany(e => e.GetActions()).ToList();
        }

        public void StopActionForCamera(IAMCamera camera, SignalActionType type)
        {
            foreach (IEventAction action in GetActionsForCam(camera).Where(a => a.Type == type))
            {
                try
                {
                    action.Stop();
                }
                catch (Exception ex)
                {
                    // Each failure is wrapped with camera and type and published, and the loop
                    // goes on to stop the remaining actions.
                    ExceptionManager.Publish(new EventActionException(camera, type, ex));
                }
            }
        }

        /// <summary>
        /// Копия настроек для окна событий: строки обеих таблиц в одной
        /// </summary>
        public DataTable GetSettings()
        {
            // Returns null when the camera table is not set, even if the intercom table is.
            if (dataSource == null)
            {
                return null;
            }
            // Copy keeps the camera rows' states; ImportRow keeps each intercom row's state too,
            // and deleted intercom rows are left out.
            DataTable settings = dataSource.Copy();
            if (intercomDataSource != null)
            {
                foreach (DataRow row in intercomDataSource.Rows)
                {
                    if (row.RowState != DataRowState.Deleted)
                    {
                        settings.ImportRow(row);
                    }
                }
            }
            return settings;
        }

        /// <summary>
        /// Переносит правки окна событий (копия из GetSettings) в таблицы и применяет их
        /// </summary>
        public void UpdateSettings(DataTable settings)
        {
            if (settings == null || dataSource == null)
            {
                return;
            }
            foreach (DataRow row in settings.Rows)
            {
                // Only rows the dialog added, changed or deleted are applied back.
                if (row.RowState == DataRowState.Unchanged)
                {
                    continue;
                }
                // A deleted row can only be read through its Original version.
                DataRowVersion version = row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current;
                int cameraID = Convert.ToInt32(row["CameraID", version]);
                string signalType = Convert.ToString(row["CameraSignalType", version]);
                string actionType = Convert.ToString(row["SignalActionType", version]);
                IAMCamera camera = FindCamera(cameraID);
                // The target table follows the camera's IsIntercom; an unknown camera or a missing
                // intercom table falls back to the camera table.
                DataTable target = camera != null && camera.IsIntercom && intercomDataSource != null ? intercomDataSource : dataSource;
                // Matched by the key of camera, signal and action, because the edited table is a
                // copy with separate row objects.
                DataRow existing = FindRow(target, cameraID, signalType, actionType);
                if (row.RowState == DataRowState.Deleted)
                {
                    // Deleting a row that no longer exists in the target does nothing.
                    existing?.Delete();
                    continue;
                }
                if (existing == null)
                {
                    existing = target.NewRow();
                    existing["CameraID"] = cameraID;
                    existing["CameraSignalType"] = signalType;
                    existing["SignalActionType"] = actionType;
                    CopyValues(row, existing);
                    target.Rows.Add(existing);
                }
                else
                {
                    CopyValues(row, existing);
                }
            }
            // Rebuilds the events so the running actions reflect the new rows.
            LoadSettings();
        }

        private static DataRow FindRow(DataTable table, int cameraID, string signalType, string actionType)
        {
            foreach (DataRow row in table.Rows)
            {
                if (row.RowState != DataRowState.Deleted && Convert.ToInt32(row["CameraID"]) == cameraID
                    && Convert.ToString(row["CameraSignalType"]) == signalType && Convert.ToString(row["SignalActionType"]) == actionType)
                {
                    return row;
                }
            }
            return null;
        }

        private static void CopyValues(DataRow from, DataRow to)
        {
            // Only these two columns are copied; the key columns are set separately for new rows.
            foreach (string column in new[] { "Parameters", "PlaySoundDuration" })
            {
                // Unchanged values are not reassigned, so a row is not marked Modified without
                // need; byte arrays are compared by content, since Equals on arrays compares
                // references, so two arrays holding the same XML bytes count as equal.
                if (from.Table.Columns.Contains(column) && to.Table.Columns.Contains(column) && !Equals(from[column], to[column])
                    && !(from[column] is byte[] a && to[column] is byte[] b && a.SequenceEqual(b)))
                {
                    to[column] = from[column];
                }
            }
        }

        public List<IEventAction> GetAvaliableActionsForCamEvent(ICamEvent camEvent)
        {
            var types = new List<SignalActionType> { SignalActionType.EnableAlarmRecord, SignalActionType.OutAudio, SignalActionType.ShowMessage, SignalActionType.PopupWindow };
            if (camEvent.Type == CameraSignalType.AudioDetect && camEvent.Camera.IsAudioSupported)
            {
                // Index 2 puts it after OutAudio, giving EnableAlarmRecord, OutAudio,
                // OutAudioDetection, ShowMessage, PopupWindow.
                types.Insert(2, SignalActionType.OutAudioDetection);
            }
            return types.Select(t => CreateActionByType(t, camEvent)).ToList();
        }

        /// <summary>
        /// У домофона сообщение о вызове есть всегда (CreateEventByType), добавляются прочие действия
        /// </summary>
        public List<IEventAction> GetAvaliableActionsForIntercomEvent(ICamEvent camEvent)
        {
            // ShowMessage is not offered because every intercom event gets one when it is created.
            var types = new[] { SignalActionType.PopupWindow, SignalActionType.OutAudio, SignalActionType.EnableAlarmRecord };
            return types.Select(t => CreateActionByType(t, camEvent)).ToList();
        }

        public IEventAction CreateActionByType(SignalActionType type, ICamEvent parent)
        {
            switch (type)
            {
                case SignalActionType.EnableAlarmRecord:
                    return new EnableAlarmRecordAction(parent);
                case SignalActionType.OutAudio:
                    return new OutAudioAction(parent);
                case SignalActionType.OutAudioDetection:
                    return new OutAudioDetectionAction(parent);
                case SignalActionType.ShowMessage:
                    return new ShowMessageAction(parent);
                case SignalActionType.PopupWindow:
                    // IsAudioSupported comes from the camera's IsOutAudioSupported and is false
                    // when the parent or its camera is null; unlisted types return null.
                    return new PopupWindowAction(parent) { IsAudioSupported = parent?.Camera != null && parent.Camera.IsOutAudioSupported };
                default:
                    return null;
            }
        }

        public ICamEvent CreateEventByType(CameraSignalType type, IAMCamera camera)
        {
            var camEvent = new CamEvent(type, camera);
            if (camera.IsIntercom)
            {
                camEvent.AddAction(new ShowMessageAction(camEvent));
            }
            return camEvent;
        }

        /// <summary>
        /// События, которые камера может подать: тревога (движение, вход) и детектор звука
        /// </summary>
        public List<ICamEvent> GetAvailableEventsForCam(IAMCamera camera)
        {
            var result = new List<ICamEvent>();
            // A camera supporting none of motion detection, sensors, intercom or audio gets an
            // empty list.
            if (camera.IsMotionDetectorSupport || camera.IsSensorSupport || camera.IsIntercom)
            {
                result.Add(CreateEventByType(CameraSignalType.CGF, camera));
            }
            if (camera.IsAudioSupported)
            {
                result.Add(CreateEventByType(CameraSignalType.AudioDetect, camera));
            }
            return result;
        }

        private List<CamEvent> GetEvents()
        {
            lock (eventsLock)
            {
                // The copy is taken under the lock so callers can iterate without holding it.
                return events.ToList();
            }
        }

        private static IAMCamera FindCamera(int cameraID)
        {
            // LoadSettings and UpdateSettings treat a null result as an unknown camera.
            return CamConnectionPool.instance.GetDeviceById(cameraID);
        }

        /// <summary>
        /// Прекращает наблюдение и действия; по окончании — событие Disposed
        /// </summary>
        public void Dispose()
        {
            // The event list is replaced with an empty one, so later lookups such as
            // GetActionsForCam find nothing.
            monitoring = false;
            List<CamEvent> old;
            lock (eventsLock)
            {
                old = events;
                events = new List<CamEvent>();
            }
            foreach (CamEvent camEvent in old)
            {
                try
                {
                    // Each stop is guarded so one failure does not leave the rest running.
                    camEvent.StopMonitoring();
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(ex);
                }
            }
            // Окна тревог закрыты (AlarmFormController.Dispose) — поток окон больше не нужен
            Control invoker = uiInvoker;
            // Cleared first so that InvokeOnUI called afterwards runs actions synchronously.
            uiInvoker = null;
            if (invoker != null && invoker.IsHandleCreated && !invoker.IsDisposed)
            {
                // Dispose is posted through BeginInvoke so the control is destroyed on its own
                // thread, after work already queued to it.
                invoker.BeginInvoke(new Action(invoker.Dispose));
            }
            // Raised only after every event has been stopped.
            Disposed?.Invoke(this, EventArgs.Empty);
        }
    }
}
