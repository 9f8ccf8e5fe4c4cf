using System;
using System.Threading;

using log4net;

using Microsoft.ApplicationBlocks.ExceptionManagement;

using Peldatro.Camera;
using Peldatro.Log4net.Extensions;

using VideoSource;

namespace Peldatro.AlarmListeners
{
    /// <summary>
    /// Абстрактный класс прослушки тревог видеовисточника.
    /// </summary>
    public abstract class AbstractAlarmListener : CheckDisposable
    {
        private IDebugLog _log;
        /// <summary>
        /// Логгер.
        /// </summary>
        protected IDebugLog log
        {
            get
            {
                return _log ?? (_log = DebugLogManager.GetLogger(GetType()));
            }
        }

        private int isRunning;
        /// <summary>
        /// Возвращает или устанавливает состояние прослушки.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return Interlocked.CompareExchange(ref isRunning, 0, 0) != 0;
            }
            private set
            {
                Interlocked.Exchange(ref isRunning, Convert.ToInt32(value));
            }
        }
        public ConString ConString { get; }

        #region AlarmStatusChanged

        /// <summary>
        /// Событие, которое возникает при изменении статуса тревоги.
        /// </summary>
        public event EventHandler<AlarmStatusChangedArgs> AlarmStatusChanged;

        /// <summary>
        /// Выбрасывает событие <see cref="AlarmStatusChanged"/>.
        /// </summary>
        /// <param name="args">Параметры события.</param>
        protected void OnAlarmStatusChanged(AlarmStatusChangedArgs args)
        {
            OnAlarmStatusChanged(this, args);
        }

        /// <summary>
        /// Выбрасывает событие <see cref="AlarmStatusChanged"/>.
        /// </summary>
        /// <param name="sender">Объект, выбрасывший событие.</param>
        /// <param name="args">Параметры события.</param>
        protected virtual void OnAlarmStatusChanged(object sender, AlarmStatusChangedArgs args)
        {
            var events = AlarmStatusChanged;
            if (events != null)
            {
                var handlers = events.GetInvocationList();
                foreach (EventHandler<AlarmStatusChangedArgs> handler in handlers)
                {
                    try
                    {
                        handler(sender, args);
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new GeneralEventProcessingException(nameof(AlarmStatusChanged), sender, ex));
                    }
                }
            }
        }

        #endregion

        #region RawDataReceived

        /// <summary>
        /// Событие, которое возникает при получении сырых данных.
        /// </summary>
        public event EventHandler<object> RawDataReceived;

        /// <summary>
        /// Выбрасывает событие <see cref="RawDataReceived"/>.
        /// </summary>
        /// <param name="data">Данные.</param>
        protected void OnRawDataReceived(object data)
        {
            OnRawDataReceived(this, data);
        }

        /// <summary>
        /// Выбрасывает событие <see cref="RawDataReceived"/>.
        /// </summary>
        /// <param name="sender">Объект, выбрасывший событие.</param>
        /// <param name="data">Данные.</param>
        protected virtual void OnRawDataReceived(object sender, object data)
        {
            var events = RawDataReceived;
            if (events != null)
            {
                var handlers = events.GetInvocationList();
                foreach (EventHandler<object> handler in handlers)
                {
                    try
                    {
                        handler(sender, data);
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new GeneralEventProcessingException(nameof(RawDataReceived), sender, ex));
                    }
                }
            }
        }

        #endregion

        #region ConnectionStatusChanged

        /// <summary>
        /// Событие, которое возникает при изменении статуса соединения.
        /// </summary>
        public event EventHandler<AlarmConnectionStatusChangedEventArgs> ConnectionStatusChanged;

        /// <summary>
        /// Выбрасывает событие <see cref="ConnectionStatusChanged"/>.
        /// </summary>
        /// <param name="args">Параметры события.</param>
        protected void OnConnectionStatusChanged(AlarmConnectionStatusChangedEventArgs args)
        {
            OnConnectionStatusChanged(this, args);
        }

        /// <summary>
        /// Выбрасывает событие <see cref="ConnectionStatusChanged"/>.
        /// </summary>
        /// <param name="sender">Объект, выбрасывший событие.</param>
        /// <param name="args">Параметры события.</param>
        protected virtual void OnConnectionStatusChanged(object sender, AlarmConnectionStatusChangedEventArgs args)
        {
            var events = ConnectionStatusChanged;
            if (events != null)
            {
                var handlers = events.GetInvocationList();
                foreach (EventHandler<AlarmConnectionStatusChangedEventArgs> handler in handlers)
                {
                    try
                    {
                        handler(sender, args);
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new GeneralEventProcessingException(nameof(ConnectionStatusChanged), sender, ex));
                    }
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="conString">Строка соединения.</param>
        protected AbstractAlarmListener(ConString conString)
        {
            this.ConString = conString ?? throw new ArgumentNullException(nameof(conString));
        }

        #endregion

        #region Main Methods

        /// <summary>
        /// Начинает прослушку.
        /// </summary>
        public void Start()
        {
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(GetType().FullName);
                }

                if (IsRunning)
                {
                    return;
                }

                if (log.IsDebugEnabled)
                {
                    log.DebugFormat(LogMessages.Alarm_StartingAlarmListener, GetLogPrefix(), this);
                }

                IsRunning = true;

                try
                {
                    DoStart();
                }
                catch
                {
                    IsRunning = false;
                    throw;
                }
            }
        }

        /// <summary>
        /// При переопределении в потомке производит действия по началу прослушки.
        /// </summary>
        protected virtual void DoStart()
        {
        }

        /// <summary>
        /// Заканчивает прослушку.
        /// </summary>
        public void Stop()
        {
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                {
                    return;
                }

                StopInternal();
            }
        }

        private void StopInternal()
        {
            if (!IsRunning)
            {
                return;
            }

            if (log.IsDebugEnabled)
            {
                log.DebugFormat(LogMessages.Alarm_StoppingAlarmListener, GetLogPrefix(), this);
            }

            DoStop();

            IsRunning = false;
        }

        /// <summary>
        /// При переопределении в потомке производит действия по окончании прослушки.
        /// </summary>
        protected virtual void DoStop()
        {
        }

        #endregion

        #region Common

        /// <summary>
        /// Возвращает префикс для журналирования в формате "[IP/chNN]".
        /// </summary>
        /// <returns>Префих для журналирования.</returns>
        protected string GetLogPrefix()
        {
            return $"[{ConString.ip}/ch{ConString.channel}]";
        }

        /// <summary>
        /// Возвращает текстовое представление текущего объекта.
        /// </summary>
        /// <returns>Текстовое представление текущего объекта.</returns>
        public override string ToString()
        {
            return $@"{GetType().FullName}(""{ConString.ip}/ch{ConString.channel}"")";
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Выполняет освобождение неуправляемых ресурсов, занятых объектом.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                StopInternal();
            }
        }

        #endregion
    }
}
