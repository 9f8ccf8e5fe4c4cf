/*
 * Contract that DebugLogManager returns: ILog plus VERBOSE and TRACE enabled checks, plain and
 * exception overloads, and format methods.
 */
using log4net;
using log4net.Core;
using System;

namespace Peldatro.Log4net.Extensions
{
    public interface IDebugLog : ILog, ILoggerWrapper
    {
        bool IsVerboseEnabled { get; }
        bool IsTraceEnabled { get; }

        void Verbose(object message);
        void Verbose(object message, Exception exception);
        void VerboseFormat(string format, params object[] args);

        void Trace(object message);
        void Trace(object message, Exception exception);
        void TraceFormat(string format, params object[] args);
    }
}
