/*
 * Wraps one alarm type of one camera. A listener made by a subclass feeds alarm and connection
 * events in, and this class fans them out through lazily created asynchronous invokers to two
 * alarm events and one connection event. It stamps each alarm-on with a new ID and keeps the
 * alarms that are on, by index, in ActiveAlarms. It replays those alarms and the latest connection
 * status to each new subscriber. Only AlarmStatusChanged subscribers decide whether the listener
 * runs: the first one starts it, and losing the last one stops it and raises off events for every
 * alarm still on. Members that take InternalDisposeLockObject run one at a time.
 */
using System.Reflection;
using Peldatro.AlarmListeners;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;


namespace Peldatro.Camera
{
  public class DeviceAlarm<T> : CheckDisposable, IDeviceAlarm<T>
    where T : AlarmStatusChangedArgs
  {
    #region Fields

    /// <summary>
    /// Created on first subscription, so raising checks IsValueCreated and skips work when nobody
    /// ever subscribed. The two alarm invokers are separate so that observers get events without
    /// keeping the listener running.
    /// </summary>
    readonly Lazy<AsyncEventInvoker<T>> alarmStatusChangedInvoker;
    readonly Lazy<AsyncEventInvoker<T>> alarmStatusChangedObserveInvoker;

    #endregion Fields

    #region Public Events

    /// <summary>
    /// Event fires when an alarm listener detects an alarm.
    /// </summary>
    public event EventHandler<T> AlarmStatusChanged
    {
      add
      {
        lock (InternalDisposeLockObject)
        {
          if (IsDisposed)
            return;

          // Order matters: subscribing first makes AlarmListenerHasSubscribers true when Start
          // runs below, and the replay then sends the currently-on alarms to the new handler.
          alarmStatusChangedInvoker.Value.Subscribe(value);
          // При подключении нового подписчика вызываем обработчики для всех оставшихся активных тревог, чтобы все подписчики получили актуальный список
          RaiseAlarmStatusChangedForActiveAlarms(value);
          // Returns early while no listener exists; CreateAlarmListeners in DeviceAlarms calls
          // Start again after creation for that case.
          Start();
        }
      }
      remove
      {
        lock (InternalDisposeLockObject)
        {
          if (IsDisposed)
            return;

          alarmStatusChangedInvoker.Value.Unsubscribe(value);
          // Stop acts only when this was the last handler; it then also raises off events for the
          // active alarms, which observers still receive.
          Stop();
        }
      }
    }

    /// <summary>
    /// Event fires when an alarm listener detects an alarm.
    /// </summary>
    public event EventHandler<T> AlarmStatusChangedObserve
    {
      add
      {
        lock (InternalDisposeLockObject)
        {
          if (IsDisposed)
            return;

          // No Start here: observers receive live events only while some AlarmStatusChanged
          // subscriber keeps the listener running.
          alarmStatusChangedObserveInvoker.Value.Subscribe(value);
          // При подключении нового подписчика вызываем обработчики для всех оставшихся активных тревог, чтобы все подписчики получили актуальный список
          RaiseAlarmStatusChangedObserveForActiveAlarms(value);
        }
      }
      remove
      {
        lock (InternalDisposeLockObject)
        {
          if (IsDisposed)
            return;

          alarmStatusChangedObserveInvoker.Value.Unsubscribe(value);
        }
      }
    }

    #endregion Public Events

    #region Protected Properties

    protected AlarmType AlarmType { get; }
    protected IAMCamera Camera { get; private set; }
    protected BaseAlarmListener AlarmListener { get; private set; }
    /// <summary>
    /// Counts only AlarmStatusChanged handlers, and checks IsValueCreated first so that reading the
    /// count never creates an invoker. It is virtual so a subclass can widen the rule.
    /// </summary>
    protected virtual bool AlarmListenerHasSubscribers
    {
      get
      {
        return alarmStatusChangedInvoker.IsValueCreated && alarmStatusChangedInvoker.Value.Subscribers.Count > 0;
      }
    }


    #endregion Protected Properties

    #region Private Properties

    /// <summary>
    /// Список всех активных тревог
    /// BW_SUPL-8056
    /// </summary>
    private Dictionary<ushort, T> ActiveAlarms { get; set; } = new Dictionary<ushort, T>();
    /// <summary>
    /// Copy with change type Current, replayed to each new ConnectionStatusChanged subscriber; it
    /// starts as Unknown with no error.
    /// </summary>
    private AlarmConnectionStatusChangedEventArgs CurrentConnectionStatus { get; set; }

    /// <summary>
    /// Счетчик для формирования уникального AlarmID
    /// </summary>
    private uint AlarmIDCounter { get; set; }

    #endregion Private Properties

    #region Constructors

    public DeviceAlarm(AlarmType alarmType, IAMCamera camera, ILogger logger)
    {
      AlarmType = alarmType;
      Camera = camera ?? throw new ArgumentNullException(nameof(camera));

      // Invoker names are built from the alarm type, e.g. a Motion alarm gets
      // Motion.AlarmStatusChanged.
      alarmStatusChangedInvoker = new Lazy<AsyncEventInvoker<T>>(() =>
        new AsyncEventInvoker<T>(logger, alarmType + ".AlarmStatusChanged", 30));
      alarmStatusChangedObserveInvoker = new Lazy<AsyncEventInvoker<T>>(() =>
        new AsyncEventInvoker<T>(logger, alarmType + ".AlarmStatusChangedObserve", 30));

      connectionStatusChangedInvoker = new Lazy<AsyncEventInvoker<AlarmConnectionStatusChangedEventArgs>>(() =>
        new AsyncEventInvoker<AlarmConnectionStatusChangedEventArgs>(logger, alarmType + ".ConnectionStatusChanged", 30));
      CurrentConnectionStatus = new AlarmConnectionStatusChangedEventArgs(AlarmType, ConnectionStatusChangeType.Current, ConnectionStatus.Unknown, null);
    }

    #endregion Constructors

    #region Public Methods

    /// <summary>
    /// Does nothing when disposed or when a listener already exists, so repeated calls are
    /// harmless. DeviceAlarm's own CreateAlarmListenerImpl returns null, which leaves AlarmListener
    /// null until a subclass overrides it.
    /// </summary>
    public void CreateAlarmListener()
    {
      lock (InternalDisposeLockObject)
      {
        if (IsDisposed || AlarmListener != null)
          return;

        try
        {
          AlarmListener = CreateAlarmListenerImpl();

          if (AlarmListener != null)
          {
            AlarmListener.AlarmStatusChanged += AlarmListener_AlarmStatusChanged;
            AlarmListener.ConnectionStatusChanged += AlarmListener_ConnectionStatusChanged;
            DoAfterAlarmListenerCreated();
          }
        }
        catch (Exception x)
        {
          // The error is published, not rethrown. If CreateAlarmListenerImpl itself threw,
          // AlarmListener is still null, so the unwind below runs only when wiring or
          // DoAfterAlarmListenerCreated failed.
          ExceptionManager.Publish(new AlarmListenerCreateException(Camera.conString, x));
          if (AlarmListener != null)
          {
            AlarmListener.AlarmStatusChanged -= AlarmListener_AlarmStatusChanged;
            AlarmListener.ConnectionStatusChanged -= AlarmListener_ConnectionStatusChanged;
            AlarmListener.Dispose();
            AlarmListener = null;
          }
        }
      }
    }

    /// <summary>
    /// Feeds ConnectionStatusChangedSupported; null here makes that property false.
    /// </summary>
    protected virtual Type GetAlarmListenerType()
    {
      return null;
    }

    protected virtual BaseAlarmListener CreateAlarmListenerImpl()
    {
      return null;
    }

    protected virtual void DoAfterAlarmListenerCreated()
    {
    }

    public void DisposeAlarmListener()
    {
      lock (InternalDisposeLockObject)
      {
        if (IsDisposed || AlarmListener == null)
          return;

        DoBeforeAlarmListenerDisposed();

        AlarmListener.Stop();
        // Must run before AlarmListener is set to null, because off events are built by
        // AlarmListener.CreateAlarmOffEventArgs; subscribers get an off event for every alarm
        // still on.
        ClearActiveAlarms();

        AlarmListener.AlarmStatusChanged -= AlarmListener_AlarmStatusChanged;
        AlarmListener.ConnectionStatusChanged -= AlarmListener_ConnectionStatusChanged;
        AlarmListener.Dispose();
        AlarmListener = null;
      }
    }

    protected virtual void DoBeforeAlarmListenerDisposed()
    {
    }

    public void Start()
    {
      lock (InternalDisposeLockObject)
      {
        try
        {
          if (IsDisposed || AlarmListener == null)
            return;

          // A listener with no AlarmStatusChanged subscribers stays idle; exceptions from starting
          // are published, not thrown.
          if (AlarmListenerHasSubscribers)
          {
            DoBeforeAlarmListenerStarted();
            AlarmListener.Start();
          }
        }
        catch (Exception x)
        {
          ExceptionManager.Publish(new AlarmListenerStartException(Camera.conString, x));
        }
      }
    }

    protected virtual void DoBeforeAlarmListenerStarted()
    {
    }

    protected void Stop()
    {
      lock (InternalDisposeLockObject)
      {
        if (IsDisposed || AlarmListener == null)
          return;

        if (!AlarmListenerHasSubscribers)
        {
          AlarmListener.Stop();
          ClearActiveAlarms();
        }
      }
    }

    private string GenerateAlarmID()
    {
      // Millisecond timestamp, underscore, then the counter value before the increment. With
      // AlarmIDCounter at 5 the suffix is _5 and the counter becomes 6, so two alarms in the same
      // millisecond still get distinct IDs.
      return DateTime.Now.ToString("yyyyMMddHHmmssfff") + "_" + AlarmIDCounter++;
    }

    /// <summary>
    /// Это единственная точка, где выбрасывается событие AlarmStatusChanged
    /// Дополнительно к передаваемым параметрам, контролируется и генерируется значение AlarmID
    /// </summary>
    private void RaiseAlarmStatusChanged(T args)
    {
#region Генерируем AlarmID

      if (args.IsAlarmOn)
      {
        args.AlarmID = GenerateAlarmID();
        // An on event for an index already on replaces the stored args, so the newer ID wins and
        // the older one gets no off event.
        ActiveAlarms[args.AlarmIndex] = args;
      }
      else
      {
        // Для отключения обязательно присутствует AlarmID
        ActiveAlarms.TryGetValue(args.AlarmIndex, out T value);
        ActiveAlarms.Remove(args.AlarmIndex);
        // If the index was not active, value is null and AlarmID ends up null.
        args.AlarmID = value?.AlarmID;
      }

#endregion Генерируем AlarmID

      // Both events receive the same args object, now carrying its AlarmID.
      if (alarmStatusChangedInvoker.IsValueCreated)
        alarmStatusChangedInvoker.Value.InvokeAsync(this.Camera, args);

      if (alarmStatusChangedObserveInvoker.IsValueCreated)
        alarmStatusChangedObserveInvoker.Value.InvokeAsync(this.Camera, args);
    }

    private void RaiseAlarmStatusChangedForActiveAlarms(EventHandler<T> subscriber)
    {
      // Passes the new handler as the target, replaying each alarm that is on with its stored
      // AlarmID.
      foreach (T args in ActiveAlarms.Values)
        alarmStatusChangedInvoker.Value.InvokeAsync(this.Camera, args, subscriber);
    }

    private void RaiseAlarmStatusChangedObserveForActiveAlarms(EventHandler<T> subscriber)
    {
      foreach (T args in ActiveAlarms.Values)
        alarmStatusChangedObserveInvoker.Value.InvokeAsync(this.Camera, args, subscriber);
    }

    /// <summary>
    /// Создает для каждой тревоги ее противоположность и обрабатывает стандартным для RaiseAlarmStatusChanged способом
    /// </summary>
    private void ClearActiveAlarms()
    {
      // Keys are copied with ToList because RaiseAlarmStatusChanged removes entries, and removing
      // while enumerating the live dictionary would throw InvalidOperationException. The cast to T
      // throws if the listener builds args of another type.
      foreach (ushort alarmIndex in ActiveAlarms.Keys.ToList())
        RaiseAlarmStatusChanged((T)AlarmListener.CreateAlarmOffEventArgs(alarmIndex));
    }

    /// <summary>
    /// Event fires when an alarm listener detects a connection status changed.
    /// </summary>
    public event EventHandler<AlarmConnectionStatusChangedEventArgs> ConnectionStatusChanged
    {
      add
      {
        lock (InternalDisposeLockObject)
        {
          if (IsDisposed)
            return;

          connectionStatusChangedInvoker.Value.Subscribe(value);

          // Подключить подписчику текущее состояние подключения
          RaiseConnectionStatusChangedWithCurrentConnectionStatus(value);
        }
      }
      remove
      {
        lock (InternalDisposeLockObject)
        {
          if (IsDisposed)
            return;

          connectionStatusChangedInvoker.Value.Unsubscribe(value);
        }
      }
    }

    private void RaiseConnectionStatusChanged(AlarmConnectionStatusChangedEventArgs args)
    {
      // Stores a Current-type copy of status and error for later replay, while live subscribers
      // get the original args with their own change type.
      CurrentConnectionStatus = new AlarmConnectionStatusChangedEventArgs(AlarmType, ConnectionStatusChangeType.Current, args.Status, args.Error);
      if (connectionStatusChangedInvoker.IsValueCreated)
        connectionStatusChangedInvoker.Value.InvokeAsync(Camera, args);
    }

    private void RaiseConnectionStatusChangedWithCurrentConnectionStatus(EventHandler<AlarmConnectionStatusChangedEventArgs> subscriber)
    {
      connectionStatusChangedInvoker.Value.InvokeAsync(Camera, CurrentConnectionStatus, subscriber);
    }

    /// <summary>
    /// True only when the type from GetAlarmListenerType carries
    /// AlarmListenerConnectionStatusChangedSupportedAttribute; a null type yields false.
    /// </summary>
    public bool ConnectionStatusChangedSupported
    {
      get
      {
        Type type = GetAlarmListenerType();
        AlarmListenerConnectionStatusChangedSupportedAttribute attribute = type?.GetCustomAttribute<AlarmListenerConnectionStatusChangedSupportedAttribute>();
        return attribute != null;
      }
    }
    private readonly Lazy<AsyncEventInvoker<AlarmConnectionStatusChangedEventArgs>> connectionStatusChangedInvoker;

    #endregion Public Methods
    #region Event Handlers

    private void AlarmListener_AlarmStatusChanged(object sender, AlarmStatusChangedArgs args)
    {
      lock (InternalDisposeLockObject)
      {
        // Events arriving after the listener stops are dropped by the IsRunning check. Off events
        // from ClearActiveAlarms bypass this handler, so they still go out.
        if (IsDisposed || AlarmListener == null || !AlarmListener.IsRunning)
          return;

        RaiseAlarmStatusChanged((T)args);
      }
    }

    private void AlarmListener_ConnectionStatusChanged(object sender, AlarmConnectionStatusChangedEventArgs args)
    {
      lock (InternalDisposeLockObject)
      {
        if (IsDisposed || AlarmListener == null)
          return;

        RaiseConnectionStatusChanged(args);
      }
    }

    #endregion Event Handlers

    #region IDisposable

    /// <summary>
    /// Detaches and disposes the listener without stopping it or raising off events, then drops
    /// ActiveAlarms, the connection status and Camera.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Если это явный вызов из пользовательского кода
      if (disposing)
      {
        if (AlarmListener != null)
        {
          AlarmListener.AlarmStatusChanged -= AlarmListener_AlarmStatusChanged;
          AlarmListener.ConnectionStatusChanged -= AlarmListener_ConnectionStatusChanged;
          AlarmListener.Dispose();
          AlarmListener = null;
        }

        ActiveAlarms.Clear();
        ActiveAlarms = null;
        CurrentConnectionStatus = null;
        Camera = null;
      }
    }

    #endregion IDisposable
  }
}
