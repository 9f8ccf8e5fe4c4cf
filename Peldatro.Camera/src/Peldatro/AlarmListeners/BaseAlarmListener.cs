/*
 * Base for listeners of a single alarm type. It keeps the on/off state of each alarm index and
 * turns state changes into AlarmStatusChanged events, maps request status changes into
 * ConnectionStatusChanged events, and hands out packet numbers. Derived classes feed it through
 * UpdateAlarmStatus (one index), ReplaceAlarmStatuses (a full snapshot) or ClearAlarmStatuses.
 * Each of these changes the index map while holding a lock on it and raises events only after the
 * lock is released. Alarm and raw data events are dropped while the listener is not running, so
 * data reported before Start or after Stop never reaches subscribers. The same lock also guards
 * the one-time connection status flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;

using Microsoft.ApplicationBlocks.ExceptionManagement;

using Peldatro.Camera;

using VideoSource;
using Peldatro.Net.DeviceRequests;

namespace Peldatro.AlarmListeners
{
    /// <summary>
    /// Абстрактный класс прослушки тревог видеовисточника.
    /// </summary>
    public abstract class BaseAlarmListener : AbstractAlarmListener
    {
        #region Constructors

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="conString">Строка соединения.</param>
        protected BaseAlarmListener(ConString conString)
            : base(conString)
        {
        }

        #endregion

        #region Alarms

        /// <summary>
        /// Возвращает тип тревоги.
        /// </summary>
        public abstract AlarmType AlarmType { get; }

        /// <summary>
        /// Maps alarm index to its active flag, and an absent index reads as off everywhere below.
        /// Every access locks this dictionary itself.
        /// </summary>
        private Dictionary<ushort, bool> AlarmStatuses { get; } = new Dictionary<ushort, bool>();

        /// <summary>
        /// Возвращает признак активности тревоги с указанным индексом.
        /// </summary>
        /// <param name="alarmIndex">Индекс тревоги.</param>
        public bool IsAlarmOn(ushort alarmIndex)
        {
            lock (AlarmStatuses)
            {
                // TryGetValue leaves false for an unknown index, so an index that was never
                // reported counts as off.
                AlarmStatuses.TryGetValue(alarmIndex, out var isAlarmOn);

                return isAlarmOn;
            }
        }

        /// <summary>
        /// Возвращает признак активности хотя бы одной тревоги.
        /// </summary>
        /// <returns>true, если хотя бы одна тревога активна, иначе - false.</returns>
        public bool IsAlarmOn()
        {
            lock (AlarmStatuses)
            {
                // Entries stored as false do not count, and an empty map gives false.
                return AlarmStatuses.Any(item => item.Value);
            }
        }

        /// <summary>
        /// Обновляет статус указанной тревоги.
        /// </summary>
        /// <param name="args">Параметры события.</param>
        protected bool UpdateAlarmStatus(AlarmStatusChangedArgs args)
        {
            lock (AlarmStatuses)
            {
                // An unknown index is taken as off, so a first "off" report for it changes nothing
                // and raises no event. Only real transitions get past this check.
                AlarmStatuses.TryGetValue(args.AlarmIndex, out var isAlarmOn);

                if (isAlarmOn == args.IsAlarmOn)
                {
                    return false;
                }

                // The new state is stored inside the lock, but the event below is raised after
                // leaving it, so handlers never run while the map is locked.
                AlarmStatuses[args.AlarmIndex] = args.IsAlarmOn;
            }

            OnAlarmStatusChanged(args);

            return true;
        }

        /// <summary>
        /// Заменяет состояния тревог, порождая необходимые события.
        /// </summary>
        /// <param name="newAlarmStatuses">Список со статусами новых тревоги.</param>
        protected void ReplaceAlarmStatuses(IEnumerable<AlarmStatusChangedArgs> newAlarmStatuses)
        {
            // Duplicate indices in the input are reduced to one entry per index by
            // ToDictionaryFilterDuplicates. The list is rebuilt from that dictionary so the loops
            // below see each index once.
            var newAlarmStatusesDict = newAlarmStatuses.ToDictionaryFilterDuplicates(x => x.AlarmIndex);

            newAlarmStatuses = newAlarmStatusesDict.Values.ToList();

            var modifiedAlarmStatusList = new List<AlarmStatusChangedArgs>();
            var disabledAlarmStatusList = new List<ushort>();

            lock (AlarmStatuses)
            {
                // Collects entries that differ from the stored state, counting a missing stored
                // index as off. A new "off" entry for an unknown index is therefore not reported.
                foreach (var newAlarmStatus in newAlarmStatuses)
                {
                    AlarmStatuses.TryGetValue(newAlarmStatus.AlarmIndex, out var isAlarmOn);

                    if (newAlarmStatus.IsAlarmOn != isAlarmOn)
                    {
                        modifiedAlarmStatusList.Add(newAlarmStatus);
                    }
                }

                // Indices that are on now but absent from the snapshot get an off event later.
                // Absent indices that were already off vanish silently.
                foreach (var alarmStatus in AlarmStatuses)
                {
                    if (alarmStatus.Value)
                    {
                        if (!newAlarmStatusesDict.ContainsKey(alarmStatus.Key))
                        {
                            disabledAlarmStatusList.Add(alarmStatus.Key);
                        }
                    }
                }

                // The map becomes exactly the snapshot, including its off entries.
                AlarmStatuses.Clear();

                foreach (var newAlarmStatus in newAlarmStatuses)
                {
                    AlarmStatuses.Add(newAlarmStatus.AlarmIndex, newAlarmStatus.IsAlarmOn);
                }
            }

            // Example: stored {1:on, 2:on, 3:off}, snapshot {2:off, 4:on}. Changed entries are 2
            // (off) and 4 (on), index 1 is on but missing, and index 3 is dropped without an
            // event. The map ends as {2:off, 4:on}, and events go out as 2 off, 4 on, then 1 off.
            foreach (var args in modifiedAlarmStatusList)
            {
                OnAlarmStatusChanged(args);
            }

            foreach (var alarmIndex in disabledAlarmStatusList)
            {
                // Indices missing from the snapshot have no args of their own, so off args are
                // built for them.
                OnAlarmStatusChanged(CreateAlarmOffEventArgs(alarmIndex));
            }
        }

        /// <summary>
        /// Builds the args for every generated off event. Derived classes may override it to return
        /// another args type or to delegate, as MergingAlarmListener does.
        /// </summary>
        internal protected virtual AlarmStatusChangedArgs CreateAlarmOffEventArgs(ushort alarmIndex)
        {
            return new AlarmStatusChangedArgs(AlarmType, false, alarmIndex);
        }

        /// <summary>
        /// Сбрасывает статусы тревог.
        /// </summary>
        /// <param name="raiseAlarmStatusChanged">Признак необходимости порождения события <see cref="AbstractAlarmListener.AlarmStatusChanged"/>.</param>
        protected void ClearAlarmStatuses(bool raiseAlarmStatusChanged = true)
        {
            List<ushort> disabledAlarmStatusList;

            lock (AlarmStatuses)
            {
                // Only indices that were on get an off event. The list is copied so the events can
                // be raised after the lock is released.
                disabledAlarmStatusList =
                    AlarmStatuses
                        .Where(item => item.Value)
                        .Select(item => item.Key)
                        .ToList();

                AlarmStatuses.Clear();
            }

            // With false, the states are forgotten without events, so subscribers keep the last on
            // states they saw.
            if (raiseAlarmStatusChanged)
            {
                foreach (var alarmIndex in disabledAlarmStatusList)
                {
                    OnAlarmStatusChanged(CreateAlarmOffEventArgs(alarmIndex));
                }
            }
        }

        #endregion

        #region Events

        #region AlarmStatusChanged

        /// <summary>
        /// Выбрасывает событие <see cref="AbstractAlarmListener.AlarmStatusChanged"/>.
        /// </summary>
        /// <param name="sender">Объект, выбрасывший событие.</param>
        /// <param name="args">Параметры события.</param>
        protected override void OnAlarmStatusChanged(object sender, AlarmStatusChangedArgs args)
        {
            // Alarm events raised while not running are discarded, although the state map was
            // already updated by the caller. During Stop, DoStop runs before IsRunning is reset,
            // so events raised from DoStop still get through.
            if (!IsRunning)
            {
                return;
            }

            if (log.IsDebugEnabled)
            {
                log.DebugFormat(@"{0} {1}: {2}", GetLogPrefix(), MethodBase.GetCurrentMethod().Name, args);
            }

            base.OnAlarmStatusChanged(sender, args);
        }

        #endregion

        #region RawDataReceived

        /// <summary>
        /// Выбрасывает событие <see cref="AbstractAlarmListener.RawDataReceived"/>.
        /// </summary>
        /// <param name="sender">Объект, выбрасывший событие.</param>
        /// <param name="data">Данные.</param>
        protected override void OnRawDataReceived(object sender, object data)
        {
            // Raw data follows the same running gate, and it is logged only at trace level because
            // it may be frequent.
            if (!IsRunning)
            {
                return;
            }

            if (log.IsTraceEnabled)
            {
                log.TraceFormat(@"{0} {1}: {2}", GetLogPrefix(), MethodBase.GetCurrentMethod().Name, data);
            }

            base.OnRawDataReceived(sender, data);
        }

        #endregion

        #region ConnectionStatusChanged

        /// <summary>
        /// Выбрасывает событие <see cref="AbstractAlarmListener.ConnectionStatusChanged"/>.
        /// </summary>
        /// <param name="sender">Объект, выбрасывший событие.</param>
        /// <param name="args">Параметры события.</param>
        protected override void OnConnectionStatusChanged(object sender, AlarmConnectionStatusChangedEventArgs args)
        {
            // Connection status events are not gated on IsRunning, so they are forwarded even
            // before Start and after Stop.
            if (log.IsDebugEnabled)
            {
                log.DebugFormat(@"{0} {1}: {2}", GetLogPrefix(), MethodBase.GetCurrentMethod().Name, args);
            }

            base.OnConnectionStatusChanged(sender, args);
        }

        #endregion

        #endregion

        #region Common

        /// <summary>
        /// Возвращает текстовое представление текущего объекта.
        /// </summary>
        /// <returns>Текстовое представление текущего объекта.</returns>
        public override string ToString()
        {
            var result = base.ToString();

            // Inserts the alarm type before the last ')' of the base text, so Type("ip/chN")
            // becomes Type("ip/chN", AlarmType).
            return result.Insert(result.LastIndexOf(')'), $", {AlarmType}");
        }

        #endregion

        #region Connection statuses

        /// <summary>
        /// Обновляет статус соединения указанной тревоги, порождои необходимое событие.
        /// </summary>
        /// <param name="sender">Объект-отправитель.</param>
        /// <param name="args">Параметры события.</param>
        /// <returns>true, если порождено событие <see cref="AbstractAlarmListener.ConnectionStatusChanged"/>.</returns>
        protected bool UpdateConnectionStatus(object sender, InnerRequestStatusChangedEventArgs args)
        {
            // Request statuses not listed in the switch leave the status as Unknown with no error.
            var status = ConnectionStatus.Unknown;
            Exception error = null;

            switch (args.Status)
            {
                case InnerRequestStatus.Completed:
                    // A completed request means the connection is down. The error is the request's
                    // own error when it completed with an error, an OperationCanceledException
                    // when it was cancelled, and null otherwise.
                    status = ConnectionStatus.Disconnected;
                    if (args.CompletionStatus == RequestCompletionStatus.Error)
                    {
                        error = args.Error;
                    }
                    else if (args.CompletionStatus == RequestCompletionStatus.Cancel)
                    {
                        error = new OperationCanceledException();
                    }
                    break;

                case InnerRequestStatus.Waiting:
                    status = ConnectionStatus.Waiting;
                    break;

                case InnerRequestStatus.Initializing:
                    status = ConnectionStatus.Connecting;
                    break;

                case InnerRequestStatus.Running:
                    status = ConnectionStatus.Connected;
                    break;

                case InnerRequestStatus.Completing:
                    status = ConnectionStatus.Disconnecting;
                    break;
            }

            // The change type is Load when the sender is a BaseAlarmListener and Unload for any
            // other sender. That choice decides below whether the event may be suppressed.
            return UpdateConnectionStatus(new AlarmConnectionStatusChangedEventArgs(AlarmType, sender is BaseAlarmListener ? ConnectionStatusChangeType.Load : ConnectionStatusChangeType.Unload, status, error));
        }

        /// <summary>
        /// Set by the first UpdateConnectionStatus call and never cleared in this class. It is
        /// guarded by the AlarmStatuses lock.
        /// </summary>
        private bool connectionStatusHandled;

        /// <summary>
        /// Обновляет статус соединения указанной тревоги, порождои необходимое событие.
        /// </summary>
        /// <param name="args">Параметры события.</param>
        /// <returns>true, если порождено событие <see cref="AbstractAlarmListener.ConnectionStatusChanged"/>.</returns>
        protected bool UpdateConnectionStatus(AlarmConnectionStatusChangedEventArgs args)
        {
            lock (AlarmStatuses)
            {
                // Once any connection status has been handled, further Load changes are dropped
                // and return false. Unload changes always pass and also set the flag.
                if (args.ChangeType == ConnectionStatusChangeType.Load && connectionStatusHandled)
                {
                    return false;
                }

                connectionStatusHandled = true;
            }

            OnConnectionStatusChanged(args);

            return true;
        }

        #endregion

        #region Packet numbers

        /// <summary>
        /// Starts at long.MaxValue as a marker so that the first GetNextPacketNumber call returns
        /// 0.
        /// </summary>
        private long packetNumber = long.MaxValue;

        private readonly object packetNumberSyncObject = new object();

        /// <summary>
        /// Возвращает номер следующего пакета.
        /// </summary>
        /// <returns>Номер следующего пакета.</returns>
        protected long GetNextPacketNumber()
        {
            lock (packetNumberSyncObject)
            {
                // Example: calls return 0, 1, 2 and so on. After long.MaxValue - 1, the next call
                // returns long.MaxValue and the one after that wraps to 0 instead of overflowing.
                if (packetNumber == long.MaxValue)
                {
                    packetNumber = 0;
                }
                else
                {
                    ++packetNumber;
                }

                return packetNumber;
            }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Возвращает описание для соединения.
        /// </summary>
        /// <param name="uri">Uri запроса.</param>
        /// <returns>Описание для соедeинения.</returns>
        protected static string GetRequestDescription(Uri uri)
        {
            // Only host, port, path and query are kept, unescaped, after a fixed text prefix.
            // Scheme, user info and fragment are dropped.
            return "прослушка " + uri.GetComponents(UriComponents.Host | UriComponents.Port | UriComponents.Path | UriComponents.Query, UriFormat.Unescaped);
        }

        /// <summary>
        /// Возвращает описание для соединения.
        /// </summary>
        /// <param name="endPoint">Конечная точка.</param>
        /// <returns>Описание для соедeинения.</returns>
        protected static string GetRequestDescription(IPEndPoint endPoint)
        {
            // Uses the endpoint's own text form, which holds address and port.
            return "прослушка " + endPoint;
        }

        #endregion
    }
}
