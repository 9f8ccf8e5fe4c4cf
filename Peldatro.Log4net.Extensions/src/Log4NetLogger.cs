using log4net.Core;
using Microsoft.Extensions.Logging;
using System;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace Peldatro.Log4net.Extensions
{
    class Log4NetLogger : ILogger
    {
        readonly log4net.Core.ILogger logger;

        public Log4NetLogger(string name)
        {
            logger = log4net.LogManager.GetLogger(name).Logger;
        }

#if NETCOREAPP3_1 || NET5_0 || NETCOREAPP3_0
        public IDisposable BeginScope<TState>(TState state)
#else
        public IDisposable BeginScope<TState>(TState state) where TState : notnull
#endif
        {
            return null;
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            return logLevel != LogLevel.None && logger.IsEnabledFor(ConvertToLog4NetLevel(logLevel));
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            var log4NetLevel = ConvertToLog4NetLevel(logLevel);
            if (logLevel == LogLevel.None || !logger.IsEnabledFor(log4NetLevel))
            {
                return;
            }

            string message = formatter?.Invoke(state, exception);
            logger.Log(null, log4NetLevel, message, exception);
        }

        static Level ConvertToLog4NetLevel(LogLevel logLevel)
        {
            switch (logLevel)
            {
                case LogLevel.Trace:
                    return Level.Trace;

                case LogLevel.Debug:
                    return Level.Debug;

                case LogLevel.Information:
                    return Level.Info;

                case LogLevel.Warning:
                    return Level.Warn;

                case LogLevel.Error:
                    return Level.Error;

                case LogLevel.Critical:
                    return Level.Fatal;

                default:
                    return Level.Off;
            }
        }
    }
}
