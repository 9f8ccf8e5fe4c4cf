/*
 * Groups several BaseAlarmListener instances for one connection string, at most one per alarm
 * type, and acts as a single listener for them. Children can be added or removed only while the
 * group is stopped. Each added child's AlarmStatusChanged and RawDataReceived events are re-raised
 * through this object's events, with the child as sender. Start and Stop fan out to every child,
 * and a failure while starting stops all children again. Disposing the group disposes every child
 * still in it, so adding a child hands its lifetime to the group.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Peldatro.Camera;

using VideoSource;

namespace Peldatro.AlarmListeners
{
    /// <summary>
    /// Комбинированный клиент прослушки тревог видеовисточника.
    /// </summary>
    public sealed class CombinedAlarmListener : AbstractAlarmListener
    {
        #region Associations

        /// <summary>
        /// Keyed by each child's AlarmType. It is locked on itself, separately from
        /// InternalDisposeLockObject.
        /// </summary>
        private readonly Dictionary<AlarmType, BaseAlarmListener> alarmListeners = new Dictionary<AlarmType, BaseAlarmListener>();

        /// <summary>
        /// Возвращает подчиненную прослушку тревог для указанного типа тревоги.
        /// </summary>
        /// <param name="alarmType">Тип тревоги.</param>
        /// <returns>Прослушка тревог.</returns>
        public BaseAlarmListener this[AlarmType alarmType]
        {
            get
            {
                lock (alarmListeners)
                {
                    // Returns null when no child has that alarm type.
                    alarmListeners.TryGetValue(alarmType, out var result);

                    return result;
                }
            }
        }

        /// <summary>
        /// Возвращает подчиненные прослушки.
        /// </summary>
        public List<BaseAlarmListener> Children
        {
            get
            {
                lock (alarmListeners)
                {
                    // Returns a copy, so callers can iterate it without holding the lock and
                    // without seeing later changes.
                    return alarmListeners.Values.ToList();
                }
            }
        }

        #endregion

        #region Alarms

        /// <summary>
        /// Возвращает признак активности тревоги с указанным типом.
        /// </summary>
        /// <param name="alarmType">Тип тревоги.</param>
        public bool IsAlarmOn(AlarmType alarmType)
        {
            lock (alarmListeners)
            {
                alarmListeners.TryGetValue(alarmType, out var alarmListener);

                // A missing alarm type counts as off. Otherwise the result is true if any index of
                // that child is on.
                return alarmListener?.IsAlarmOn() ?? false;
            }
        }

        /// <summary>
        /// Добавляет прослушку тревог в коллекцию подчиненных объектов.
        /// </summary>
        public void Add(BaseAlarmListener alarmListener)
        {
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(GetType().FullName);
                }

                // Changing children is refused while running, so the set started by DoStart is the
                // same set that DoStop stops.
                if (IsRunning)
                {
                    throw new ObjectAlreadyRunningException(this);
                }

                if (alarmListener == null)
                {
                    throw new ArgumentNullException(nameof(alarmListener));
                }

                // A child whose ConString compares unequal by != to this listener's is rejected
                // with ArgumentInvalidException.
                if (alarmListener.ConString != ConString)
                {
                    throw new ArgumentInvalidException(nameof(alarmListener));
                }

                lock (alarmListeners)
                {
                    // A second listener for the same alarm type is rejected rather than replacing
                    // the first.
                    if (alarmListeners.ContainsKey(alarmListener.AlarmType))
                    {
                        throw new ObjectAlreadyExistsException();
                    }

                    alarmListeners[alarmListener.AlarmType] = alarmListener;

                    // These handlers are the base raise methods that take a sender, so subscribers
                    // see the child as sender. The child's ConnectionStatusChanged is not
                    // subscribed here.
                    alarmListener.AlarmStatusChanged += OnAlarmStatusChanged;
                    alarmListener.RawDataReceived += OnRawDataReceived;
                }
            }
        }

        /// <summary>
        /// Удаляет прослушку из коллекции подчиненных объектов.
        /// </summary>
        /// <param name="alarmListener">Прослушка снимков.</param>
        public bool Remove(BaseAlarmListener alarmListener)
        {
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(GetType().FullName);
                }

                if (IsRunning)
                {
                    throw new ObjectAlreadyRunningException(this);
                }

                if (alarmListener == null)
                {
                    throw new ArgumentNullException(nameof(alarmListener));
                }

                lock (alarmListeners)
                {
                    // Returns false when no child has that type or a different instance holds it.
                    if (!alarmListeners.TryGetValue(alarmListener.AlarmType, out var alarmListener1) || !ReferenceEquals(alarmListener1, alarmListener))
                    {
                        return false;
                    }

                    // Handlers are detached so the child stops feeding this group. The removed
                    // child is not disposed, so the caller owns it again.
                    alarmListener.RawDataReceived -= OnRawDataReceived;
                    alarmListener.AlarmStatusChanged -= OnAlarmStatusChanged;

                    alarmListeners.Remove(alarmListener.AlarmType);

                    return true;
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="conString">Строка соединения.</param>
        public CombinedAlarmListener(ConString conString)
            : base(conString)
        {
        }

        #endregion

        #region Main Methods

        /// <summary>
        /// Начинает прослушку.
        /// </summary>
        protected override void DoStart()
        {
            lock (alarmListeners)
            {
                try
                {
                    // Children start in dictionary order, and Start on an already running child
                    // returns at once.
                    foreach (var alarmListener in alarmListeners.Values)
                    {
                        alarmListener.Start();
                    }
                }
                catch
                {
                    // On any failure every child is stopped, and Stop does nothing for children
                    // that never started. The exception is rethrown so that Start resets this
                    // group's IsRunning.
                    foreach (var alarmListener in alarmListeners.Values)
                    {
                        alarmListener.Stop();
                    }

                    throw;
                }
            }
        }

        /// <summary>
        /// Заканчивает прослушку.
        /// </summary>
        protected override void DoStop()
        {
            lock (alarmListeners)
            {
                foreach (var alarmListener in alarmListeners.Values)
                {
                    // Each child's Stop returns early if that child is not running or is already
                    // disposed.
                    alarmListener.Stop();
                }
            }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Выполняет освобождение неуправляемых ресурсов, занятых объектом.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // base.Dispose runs first and stops the group, which stops the children through DoStop
            // before they are detached and disposed.
            base.Dispose(disposing);

            if (disposing)
            {
                lock (alarmListeners)
                {
                    foreach (var alarmListener in alarmListeners.Values)
                    {
                        alarmListener.RawDataReceived -= OnRawDataReceived;
                        alarmListener.AlarmStatusChanged -= OnAlarmStatusChanged;

                        alarmListener.Dispose();
                    }

                    // After this, the indexer returns null and Children returns an empty list.
                    alarmListeners.Clear();
                }
            }
        }

        #endregion
    }
}
