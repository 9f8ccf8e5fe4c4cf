namespace Peldatro.Intercom.Components {

    using System;
    using System.ComponentModel;
    using Peldatro.Intercom;
    using Microsoft.ApplicationBlocks.ExceptionManagement;
    using System.Timers;
    using System.Security.Permissions;
    
    /// <summary>
    /// Предоставляет функционал для выполенния методов с возожностью ограничения по времени.
    /// </summary>
    public class ThreadController {

        /// <summary>
        /// Содержит параментры события об окончании операции.
        /// </summary>
        public class JobFinishedArgs {
            /// <summary>
            /// Получает значение, указывающее, завершилась ли фоновая операция без ошибок.
            /// </summary>
            public bool Success { get; private set; }
            /// <summary>
            /// Получает значение, указывающее, выполнялась ли фоновая опарация в течение заданного интервала.
            /// </summary>
            public bool TimedOut { get; private set; }
            /// <summary>
            /// Получает ошибки, возникшие при выполнении фоновой операции.
            /// </summary>
            public Exception Error { get; private set; }
            /// <summary>
            /// Получает строку с описанием результатов выполнения операции.
            /// </summary>
            public string Message { get; private set; }
            /// <summary>
            /// Получает результат операции.
            /// </summary>
            public object Result { get; private set; }
            /// <summary>
            /// Создает новый объект, содержащий параметры события об окончании операции.
            /// </summary>
            /// <param name="success">Состояние выполнения операции (завершилась ли она без ошибок).</param>
            /// <param name="timedOut">Состояние выполнения операции по времени.</param>
            /// <param name="error">Ошибка, возникшая во время выполнения операции.</param>
            public JobFinishedArgs(bool success, bool timedOut, Exception error)
            {
                // Message and Result stay null when this overload is used.
                Success = success;
                TimedOut = timedOut;
                Error = error;
            }
            /// <summary>
            /// Создает новый объект, содержащий параметры события об окончании операции.
            /// </summary>
            /// <param name="success">Состояние выполнения операции (завершилась ли она без ошибок).</param>
            /// <param name="timedOut">Состояние выполнения операции по времени.</param>
            /// <param name="error">Ошибка, возникшая во время выполнения операции.</param>
            /// <param name="message">Строка с описанием результатов выполнения операции.</param>
            /// <param name="result">Результат операции.</param>
            public JobFinishedArgs(bool success, bool timedOut, Exception error, string message, object result)
                : this(success, timedOut, error)
            {
                Message = message;
                Result = result;
            }
        }

        /// <summary>
        /// Содержит сведения о контексте выполнения фоновой операции. Используется для взаимодействия с <see cref="ThreadController"/>.
        /// </summary>
        public class Context
        {

            private ThreadController _parentController;

            /// <summary>
            /// Получает аргумент, переданный фоновой операции.
            /// </summary>
            public object Argument { get; private set; }
            /// <summary>
            /// Получает или задает строку с описанием результатов выполнения фоновой операции.
            /// </summary>
            public string JobFinishedMessage { get; set; }
            /// <summary>
            /// Получает ограничение по времени выполнения фоновой операции в миллисекундах.
            /// </summary>
            public int TimeoutMs { get; private set; }

            /// <summary>
            /// Создает новый объект, содержащий сведения о контексте выполнения фоновой операции.
            /// </summary>
            /// <param name="parent">Активный объект <see cref="ThreadController"/>, использующийся для выполнения фоновой операции.</param>
            /// <param name="timeoutMs">Ограничение по времени выполнения фоновой операции в миллисекундах.</param>
            public Context(ThreadController parent, int timeoutMs)
            {
                _parentController = parent;
                // This value is for the job to read; the limit itself is enforced by the
                // controller's timer.
                TimeoutMs = timeoutMs;
            }
            /// <summary>
            /// Создает новый объект, содержащий сведения о контексте выполнения фоновой операции.
            /// </summary>
            /// <param name="parent">Активный объект <see cref="ThreadController"/>, использующийся для выполнения фоновой операции.</param>
            /// <param name="timeoutMs">Ограничение по времени выполнения фоновой операции в миллисекундах.</param>
            /// <param name="doWorkArgument">Аргументы, передаваемые фоновой операции.</param>
            public Context(ThreadController parent, int timeoutMs, object doWorkArgument)
                : this(parent, timeoutMs)
            {
                // Argument stays null when the two-argument constructor is used.
                Argument = doWorkArgument;
            }
            /// <summary>
            /// Генерирует событие <see cref="ThreadController.ReportProgress"/>.
            /// </summary>
            /// <param name="message">Строка, содержащая информацию о ходе выполнения фоновой операции.</param>
            public void ReportProgress(string message)
            {
                // Runs synchronously; subscriber exceptions are published and never thrown back
                // into the job.
                _parentController.OnReportProgress(message);
            }

        }

        /// <summary>
        /// Представляет метод, обрабатывающий событие <see cref="ThreadController.JobFinished"/> класса <see cref="ThreadController"/>. 
        /// </summary>
        /// <param name="controllerContext">Контекст выполнения фоновой операции.</param>
        /// <param name="args">Параметры события об окончании фоновой операции.</param>
        public delegate void JobFinishedHandler(Context controllerContext, JobFinishedArgs args);
        /// <summary>
        /// Представляет метод, обрабатывающий событие <see cref="ThreadController.ReportProgress"/> класса <see cref="ThreadController"/>.
        /// </summary>
        /// <param name="controllerContext">Контекст выполнения фоновой операции.</param>
        /// <param name="message">Строка, содержащая информацию о ходе выполнения фоновой операции.</param>
        public delegate void ReportProgressHandler(Context controllerContext, string message);

        /// <summary>
        /// Происходит в момент окончания фоновой операции.
        /// </summary>
        public event JobFinishedHandler JobFinished;
        /// <summary>
        /// Происходит в ходе выполнения фоновой операции.
        /// </summary>
        public event ReportProgressHandler ReportProgress;

        private bool _timedOut;

        private void OnJobFinished(JobFinishedArgs args)
        {
            if (JobFinished != null)
            {
                // Each subscriber is called on its own, so an exception from one is published and
                // the rest still run.
                foreach (JobFinishedHandler h in JobFinished.GetInvocationList())
                {
                    try
                    {
                        h.Invoke(_context, args);
                    }
                    catch (Exception exc)
                    {
                        ExceptionManager.Publish(
                            new Exception(
                                "ThreadController.JobFinishedHandler: ",
                                exc));
                    }
                }
            }
        }
        /// <summary>
        /// Reached through Context.ReportProgress on the calling thread. When called from the
        /// DoWork handler, subscribers run on the background thread and must marshal to the UI
        /// themselves.
        /// </summary>
        private void OnReportProgress(string message)
        {
            if (ReportProgress != null)
            {
                foreach (ReportProgressHandler h in ReportProgress.GetInvocationList())
                {
                    try
                    {
                        h.Invoke(_context, message);
                    }
                    catch (Exception exc)
                    {
                        ExceptionManager.Publish(
                            new Exception(
                                "ThreadController.ReportProgressHandler: ",
                                exc));
                    }
                }
            }
        }


        private System.Timers.Timer _timer;
        private AbortableBackgroundWorker _worker;

        /// <summary>
        /// Создает новый объект, предоставляющий функционал для выполенния методов с возожностью ограничения по времени.
        /// </summary>
        /// <param name="timeout">Ограничение по времени.</param>
        /// <param name="doWork">Обработчик, вызываемый для выполнения фоновой операции.</param>
        public ThreadController(TimeSpan timeout, DoWorkEventHandler doWork)
        {
            // System.Timers.Timer raises Elapsed on a pool thread, so Timer_Elapsed can run while
            // the job is still executing.
            _timer = new Timer();
            // The interval must be positive; a zero or negative timeout makes the Timer setter
            // throw. Example: 30 seconds gives 30000 ms.
            _timer.Interval = timeout.TotalMilliseconds;
            _timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);

            _worker = new AbortableBackgroundWorker();
            // Required for cancellation requests; without it BackgroundWorker.CancelAsync throws.
            _worker.WorkerSupportsCancellation = true;
            // The handler receives the Context as e.Argument, so the caller's argument must be
            // read from Context.Argument. The value it stores in e.Result becomes
            // JobFinishedArgs.Result.
            _worker.DoWork += doWork;
            _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);
        }

        /// <summary>
        /// Disposal errors are swallowed and the event is raised from finally, so JobFinished fires
        /// even if cleanup fails.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                try
                {
                    _timer.Stop();
                    _timer.Dispose();
                    _worker.Dispose();
                }
                catch
                { }
            }
            finally
            {
                // Success is true only when the job neither failed nor was cancelled. Result is
                // read only in that case, because RunWorkerCompletedEventArgs.Result throws when
                // Error is set or Cancelled is true.
                OnJobFinished(new JobFinishedArgs(
                    !e.Cancelled && (e.Error == null),
                    _timedOut,
                    e.Error,
                    _context.JobFinishedMessage,
                    (e.Cancelled || e.Error != null) ? null : e.Result));
            }
        }
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (_worker.IsBusy)
            {
                // Set before Abort so that the finish report carries TimedOut.
                _timedOut = true;
                // Elapsed repeats until the timer is stopped, so it is stopped first and the job
                // is aborted only once.
                _timer.Stop();
                Abort();
            }
        }
        /// <summary>
        /// Начинает выполнение фоновой операции.
        /// </summary>
        /// <exception cref="InvalidOperationException"/>
        public void Start()
        {
            CheckStart();
            // The timer starts before RunWorkerAsync, so the limit counts from this call,
            // including the time the worker waits for a pool thread.
            _timer.Start();
            // A fresh context is created for each start; both events pass this instance to their
            // subscribers.
            _context = new Context(this, _timer.Interval.Floor());
            _worker.RunWorkerAsync(_context);
        }
        /// <summary>
        /// Начинает выполнение фоновой операции с заданными параметрами.
        /// </summary>
        /// <param name="doWorkArgument">Аргументы, передаваемые фоновой операции.</param>
        /// <exception cref="InvalidOperationException"/>
        public void Start(object doWorkArgument)
        {
            CheckStart();
            _timer.Start();
            _context = new Context(this, _timer.Interval.Floor(), doWorkArgument);
            _worker.RunWorkerAsync(_context);
        }
        /// <summary>
        /// Abort background worker
        /// </summary>
        public void Abort()
        {
            _timer.Stop();
            _timer.Dispose();
            _worker.Abort();
            _worker.Dispose();
        }

        /// <summary>
        /// Запрашивает отмену фоновой операции.
        /// </summary>
        /// <param name="cancellationTimeout">Ограничение по времени для отмены фоновой операции. По истечении указанного времени операция будет прервана.</param>
        public void CancelAsync(int cancellationTimeout = 5000)
        {
            // Requests cooperative cancellation, then rearms the timer with cancellationTimeout. A
            // job that ignores the request is then aborted by Timer_Elapsed and flagged as timed
            // out; with the default, that happens 5000 ms after this call. Failures here, such as
            // a timer already disposed after the job ended, are swallowed and never reach the
            // caller.
            try
            {
                if (_worker.WorkerSupportsCancellation)
                {
                    _worker.CancelAsync();
                }
                _timer.Stop();
                _timer.Interval = cancellationTimeout;
                _timer.Start();
            }
            catch
            {

            }
        }

        //Проверка состояния рабочих функций класса перед запуском объекта ThreadController
        private void CheckStart()
        {
            if ((_worker == null) || (_timer == null))
                throw new InvalidOperationException(ErrorMessages.WorkerWasDisposed);
            // Checked before the timer is started, so a refused start leaves the running job's
            // timer untouched.
            if (_worker.IsBusy)
                throw new InvalidOperationException(ErrorMessages.WorkerWasBusy);
        }

        /// <summary>
        /// Null until the first Start.
        /// </summary>
        private Context _context;
    }
}
