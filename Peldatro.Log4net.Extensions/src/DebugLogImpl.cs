/*
 * Wraps a log4net logger so callers can log at two extra levels, VERBOSE and TRACE, besides the
 * standard ILog levels inherited from LogImpl. ReloadLevels resolves both levels from the logger's
 * repository and keeps them in fields that every enabled check and log call reads. Plain calls
 * pass the message straight to the wrapped logger. The format calls first test the level and then
 * hand over a SystemStringFormat, which produces the text only when an appender renders it.
 * DebugLogManager creates these wrappers.
 */
using log4net.Core;
using log4net.Repository;
using log4net.Util;
using System;
using System.Globalization;

namespace Peldatro.Log4net.Extensions
{
    /// <summary>
    /// Inherits the standard ILog methods from LogImpl and adds the IDebugLog members; the class is
    /// internal, so callers reach it only through the IDebugLog that DebugLogManager returns.
    /// </summary>
    class DebugLogImpl : LogImpl, IDebugLog
    {
        /// <summary>
        /// Passed to every Logger.Log call as the stack boundary, so log4net's caller location info
        /// points at the code that called this wrapper rather than at these methods.
        /// </summary>
        static readonly Type ThisDeclaringType = typeof(DebugLogImpl);

        /// <summary>
        /// Fallback levels used when the repository has no level of that name. 10000 and 20000 lie
        /// below log4net's DEBUG (30000), so these messages pass only when a logger's threshold is
        /// set at or below them.
        /// </summary>
        private static readonly Level s_defaultLevelVerbose = new Level(10000, "VERBOSE");
        private static readonly Level s_defaultLevelTrace = new Level(20000, "TRACE");

        /// <summary>
        /// Levels actually in use, assigned only in ReloadLevels; a repository that maps VERBOSE or
        /// TRACE to other values overrides the defaults above.
        /// </summary>
        private Level m_levelVerbose;
        private Level m_levelTrace;

        /// <summary>
        /// Constructs a new wrapper for the specified logger.
        /// </summary>
        /// <param name="logger">The logger to wrap.</param>
        /// <remarks>
        /// <para>
        /// Constructs a new wrapper for the specified logger.
        /// </para>
        /// </remarks>
        public DebugLogImpl(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Reloads the levels for this logger from the current <see cref="ILoggerRepository"/>.
        /// </summary>
        /// <param name="repository">The <see cref="ILoggerRepository"/> containing the levels.</param>
        /// <remarks>
        /// <para>
        /// This method is called when the owning <see cref="ILoggerRepository"/> has had
        /// its levels changed.
        /// </para>
        /// </remarks>
        protected override void ReloadLevels(ILoggerRepository repository)
        {
            // The base call refreshes the standard ILog levels; this override only adds the two
            // extra ones.
            base.ReloadLevels(repository);

            // LookupWithDefault returns the level registered under the default's name and adds the
            // default to the map when that name is missing, so a configured TRACE value wins over
            // 20000.
            m_levelVerbose = repository.LevelMap.LookupWithDefault(s_defaultLevelVerbose);
            m_levelTrace = repository.LevelMap.LookupWithDefault(s_defaultLevelTrace);
        }
        /// <summary>
        /// Checks if the underlying <see cref="ILogger"/> is <c>VERBOSE</c> enabled for
        /// the <c>VERBOSE</c> level.
        /// </summary>
        /// <value>
        /// <c>true</c> if the underlying <see cref="ILogger"/> is <c>VERBOSE</c> enabled for
        /// the <c>VERBOSE</c> level, otherwise <c>false</c>.
        /// </value>
        /// <remarks>
        /// <para>
        /// Check this property before writing a message at the <c>VERBOSE</c> level.
        /// </para>
        /// </remarks>
        public bool IsVerboseEnabled => Logger.IsEnabledFor(m_levelVerbose);

        /// <summary>
        /// Checks if the underlying <see cref="ILogger"/> is <c>TRACE</c> enabled for
        /// the <c>TRACE</c> level.
        /// </summary>
        /// <value>
        /// <c>true</c> if the underlying <see cref="ILogger"/> is <c>TRACE</c> enabled for
        /// the <c>TRACE</c> level, otherwise <c>false</c>.
        /// </value>
        /// <remarks>
        /// <para>
        /// Check this property before writing a message at the <c>TRACE</c> level.
        /// </para>
        /// </remarks>
        public bool IsTraceEnabled => Logger.IsEnabledFor(m_levelTrace);


        /// <summary>
        /// Writes a message object to the log.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        /// <remarks>
        /// <para>
        /// This method first checks if this logger is <c>VERBOSE</c> enabled by comparing the 
        /// level of this logger with the <c>VERBOSE</c> level. If this logger is
        /// <c>VERBOSE</c> enabled, it will log message with the <c>VERBOSE</c> level.
        /// </para>
        /// </remarks>
        public void Verbose(object message)
        {
            // There is no enabled check here: Logger.Log itself compares m_levelVerbose with the
            // logger's effective level and drops the event when it is lower. The null argument
            // means no exception is attached.
            Logger.
Log(ThisDeclaringType, m_levelVerbose, message, null);
        }

        /// <summary>
        /// Writes a message object and exception to the log.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        /// <param name="exception">The exception to log, including its stack trace.</param>
        /// <remarks>
        /// <para>
        /// This method first checks if this logger is <c>VERBOSE</c> enabled by comparing the 
        /// level of this logger with the <c>VERBOSE</c> level. If this logger is
        /// <c>VERBOSE</c> enabled, it will log message with the <c>VERBOSE</c> level.
        /// </para>
        /// </remarks>
        public void Verbose(object message, Exception exception)
        {
            // The exception is passed along so layouts and renderers can write it, with its stack
            // trace, after the message.
            Logger.Log(ThisDeclaringType, m_levelVerbose, message, exception);
        }

        /// <overloads>
        /// Logs a formatted message string with the <c>VERBOSE</c> level.
        /// </overloads>
        /// <summary>
        /// Logs a formatted message string with the <c>VERBOSE</c> level.
        /// </summary>
        /// <param name="format">A String containing zero or more format items</param>
        /// <param name="args">An Object array containing zero or more objects to format</param>
        /// <remarks>
        /// <para>
        /// The message is formatted using the default object formatting
        /// mechanism and provider.
        /// </para>
        /// <para>
        /// This method first checks if this logger is <c>VERBOSE</c> enabled by comparing the 
        /// level of this logger with the <c>VERBOSE</c> level. If this logger is
        /// <c>VERBOSE</c> enabled, it will apply formatting to the message and log
        /// the result with the <c>VERBOSE</c> level.
        /// </para>
        /// </remarks>
        public void VerboseFormat(string format, params object[] args)
        {
            if (IsVerboseEnabled)
            {
                // SystemStringFormat keeps format and args and formats them with the invariant
                // culture only when rendered, so a value such as 1.5 prints as "1.5" whatever the
                // thread culture is.
                Logger.
Log(ThisDeclaringType, m_levelVerbose, new SystemStringFormat(CultureInfo.InvariantCulture, format, args), null);
            }
        }

        /// <overloads>
        /// Logs a formatted message string with the <c>VERBOSE</c> level.
        /// </overloads>
        /// <summary>
        /// Logs a formatted message string with the <c>VERBOSE</c> level.
        /// </summary>
        /// <param name="provider">An <see cref="IFormatProvider" /> that supplies culture-specific formatting information</param>
        /// <param name="format">A String containing zero or more format items</param>
        /// <param name="args">An Object array containing zero or more objects to format</param>
        /// <remarks>
        /// <para>
        /// The message is formatted using the default object formatting
        /// mechanism and provider.
        /// </para>
        /// <para>
        /// This method first checks if this logger is <c>VERBOSE</c> enabled by comparing the 
        /// level of this logger with the <c>VERBOSE</c> level. If this logger is
        /// <c>VERBOSE</c> enabled, it will apply formatting to the message and log
        /// the result with the <c>VERBOSE</c> level.
        /// </para>
        /// </remarks>
        public void VerboseFormat(IFormatProvider provider, string format, params object[] args)
        {
            if (IsVerboseEnabled)
            {
                // Same as the overload above, except that the caller's provider controls
                // formatting; with a German culture, 1.5 would render as "1,5".
                Logger.
Log(ThisDeclaringType, m_levelVerbose, new SystemStringFormat(provider, format, args), null);
            }
        }






        /// <summary>
        /// Writes a message object to the log.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        /// <remarks>
        /// <para>
        /// This method first checks if this logger is <c>TRACE</c> enabled by comparing the 
        /// level of this logger with the <c>TRACE</c> level. If this logger is
        /// <c>TRACE</c> enabled, it will log message with the <c>TRACE</c> level.
        /// </para>
        /// </remarks>
        public void Trace(object message)
        {
            // Goes straight to the wrapped logger, which discards the event when TRACE is below
            // the logger's effective level.
            Logger.
Log(ThisDeclaringType, m_levelTrace, message, null);
        }

        /// <summary>
        /// Writes a message object and exception to the log.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        /// <param name="exception">The exception to log, including its stack trace.</param>
        /// <remarks>
        /// <para>
        /// This method first checks if this logger is <c>TRACE</c> enabled by comparing the 
        /// level of this logger with the <c>TRACE</c> level. If this logger is
        /// <c>TRACE</c> enabled, it will log message with the <c>TRACE</c> level.
        /// </para>
        /// </remarks>
        public void Trace(object message, Exception exception)
        {
            // Same as Trace(object), but attaches the exception to the logging event.
            Logger.Log(ThisDeclaringType, m_levelTrace, message, exception);
        }

        /// <overloads>
        /// Logs a formatted message string with the <c>TRACE</c> level.
        /// </overloads>
        /// <summary>
        /// Logs a formatted message string with the <c>TRACE</c> level.
        /// </summary>
        /// <param name="format">A String containing zero or more format items</param>
        /// <param name="args">An Object array containing zero or more objects to format</param>
        /// <remarks>
        /// <para>
        /// The message is formatted using the default object formatting
        /// mechanism and provider.
        /// </para>
        /// <para>
        /// This method first checks if this logger is <c>TRACE</c> enabled by comparing the 
        /// level of this logger with the <c>TRACE</c> level. If this logger is
        /// <c>TRACE</c> enabled, it will apply formatting to the message and log
        /// the result with the <c>TRACE</c> level.
        /// </para>
        /// </remarks>
        public void TraceFormat(string format, params object[] args)
        {
            // Testing the level first means nothing is allocated or formatted when TRACE is off,
            // and the args are never touched in that case.
            if (IsTraceEnabled)
            {
                // The invariant culture makes the text independent of the thread's culture
                // settings.
                Logger.
Log(ThisDeclaringType, m_levelTrace, new SystemStringFormat(CultureInfo.InvariantCulture, format, args), null);
            }
        }

        /// <overloads>
        /// Logs a formatted message string with the <c>TRACE</c> level.
        /// </overloads>
        /// <summary>
        /// Logs a formatted message string with the <c>TRACE</c> level.
        /// </summary>
        /// <param name="provider">An <see cref="IFormatProvider" /> that supplies culture-specific formatting information</param>
        /// <param name="format">A String containing zero or more format items</param>
        /// <param name="args">An Object array containing zero or more objects to format</param>
        /// <remarks>
        /// <para>
        /// The message is formatted using the default object formatting
        /// mechanism and provider.
        /// </para>
        /// <para>
        /// This method first checks if this logger is <c>TRACE</c> enabled by comparing the 
        /// level of this logger with the <c>TRACE</c> level. If this logger is
        /// <c>TRACE</c> enabled, it will apply formatting to the message and log
        /// the result with the <c>TRACE</c> level.
        /// </para>
        /// </remarks>
        public void TraceFormat(IFormatProvider provider, string format, params object[] args)
        {
            // This guard matches the one in the invariant overload, so a disabled level costs only
            // the IsEnabledFor check.
            if (IsTraceEnabled)
            {
                // Formatting is deferred until rendering and uses the supplied provider.
                Logger.
Log(ThisDeclaringType, m_levelTrace, new SystemStringFormat(provider, format, args), null);
            }
        }
    }
}
