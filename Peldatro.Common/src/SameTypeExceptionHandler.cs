using System;
using System.Reflection;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using log4net;

namespace Peldatro
{
    /// <summary>
    /// Обработчик ошибок одного типа.
    /// </summary>
    public class SameTypeExceptionHandler : ISameTypeExceptionHandler
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private Func<Exception, Exception> createFirstExceptionFunction;
        private Func<string, int, string> createLogMessageFunction;
        private Exception collectedException;
        private int collectedExceptionTotal;
        private SameTypeExceptionHandlerFlags flags;
        private TimeSpan republishInterval = TimeSpan.MaxValue;
        private DateTime collectedTime;

        /// <summary>
        /// Публикует само исключение при первом улавливании и пишет в лог число его повторов.
        /// </summary>
        public SameTypeExceptionHandler(SameTypeExceptionHandlerFlags flags = SameTypeExceptionHandlerFlags.NONE)
            : this(exception => exception, (message, total) => string.Format("Исключение \"{0}\" повторилось ещё {1} раз(а).", message, total))
        {
            this.flags = flags;
        }

        /// <summary>
        /// As the constructor above; an exception of the collected type that comes more than
        /// republishInterval after the published one starts a new series and is published again.
        /// </summary>
        public SameTypeExceptionHandler(SameTypeExceptionHandlerFlags flags, TimeSpan republishInterval)
            : this(flags)
        {
            this.republishInterval = republishInterval;
        }

        /// <summary>
        /// Конструктор с параметрами.
        /// </summary>
        /// <param name="createFirstExceptionFunction">Функция, возвращающая тип исключения для отправки в ExceptionManager,
        /// при первом улавливании исключения.</param>
        /// <param name="createLogMessageFunction">Функция, возвращающая текст для записи в лог, при последующих перехватах
        /// исключений, одного типа.</param>
        public SameTypeExceptionHandler(Func<Exception, Exception> createFirstExceptionFunction, Func<string, int, string> createLogMessageFunction)
        {
            this.createFirstExceptionFunction = createFirstExceptionFunction;
            this.createLogMessageFunction = createLogMessageFunction;
        }

        /// <summary>
        /// Выполняет обработку ошибки.
        /// </summary>
        public void HandleException(Exception exception)
        {
            // A new series starts on the first exception, when the type changes or after
            // republishInterval; an exception of the same type only increments the repeat counter.
            if (collectedException == null || (collectedException != null && exception.GetType() != collectedException.GetType())
                || DateTime.Now - collectedTime > republishInterval)
            {
                // Reset logs the repeats of the previous type before that type is replaced.
                // Example: three IOExceptions followed by a TimeoutException publish the first
                // IOException, log a count of 2, then publish the TimeoutException.
                Reset();

                if (createFirstExceptionFunction != null)
                {
                    Exception publicException = createFirstExceptionFunction.Invoke(exception);
                    if (publicException != null)
                    {
                        try
                        {
                            // Failures of the publisher are swallowed so that reporting an error
                            // cannot raise a new one inside error handling.
                            ExceptionManager.Publish(publicException);
                        }
                        catch
                        {

                        }
                    }

                }
                // The first exception is stored even when nothing was published, so later
                // same-type ones are still counted.
                collectedException = exception;
                collectedTime = DateTime.Now;
            }
            else
            {
                collectedExceptionTotal++;
            }
        }

        /// <summary>
        /// Записывает в лог сведения о повторных исключениях данного типа
        /// и сбрасывает накопленное состояние.
        /// </summary>
        public void Reset()
        {
            // Nothing is logged if only the first exception occurred: the count excludes it, so 0
            // means no repeats.
            if (collectedException != null && collectedExceptionTotal > 0 && createLogMessageFunction != null
                && (flags & SameTypeExceptionHandlerFlags.BriefReset) == 0)
            {
                string logMessage = createLogMessageFunction.Invoke(collectedException.Message, collectedExceptionTotal);
                if (!string.IsNullOrEmpty(logMessage))
                {
                    try
                    {
                        // Logging failures are ignored; the state is cleared below either way.
                        log.Warn(logMessage);
                    }
                    catch
                    {

                    }
                }
            }

            collectedException = null;
            collectedExceptionTotal = 0;
        }
    }
}
