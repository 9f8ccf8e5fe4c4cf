/*
 * Event types for the application log. Each formats a LogEventMessages resource string with its
 * arguments and passes it to Events.Event with type RECORD_STORAGE and an empty last argument. Run
 * and stop pairs mark the start and end of an auto-clean or a lost-file registration pass.
 * CleanEvent reports how many files were removed.
 */
using System;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Events = Peldatro.ApplicationLog;

namespace Peldatro.RecordStorage
{
    public class AutoCleanRunEvent : Events.Event
    {
        /// <summary>
        /// cleanType is turned into display text by SmallHelpMethods.TransformAutoCleanType before
        /// it fills {1}.
        /// </summary>
        public AutoCleanRunEvent(string folder, AutoCleanType cleanType) :
        base(String.Format(LogEventMessages.AutoCleanRunEvent, folder, SmallHelpMethods.TransformAutoCleanType(cleanType)), Events.EventType.RECORD_STORAGE, String.Empty) { }
    }

    public class AutoCleanStopEvent : Events.Event
    {
        public AutoCleanStopEvent(string folder, AutoCleanType cleanType) :
        base(String.Format(LogEventMessages.AutoCleanStopEvent, folder, SmallHelpMethods.TransformAutoCleanType(cleanType)), Events.EventType.RECORD_STORAGE, String.Empty) { }
    }

    public class RegisterLostFilesRunEvent : Events.Event
    {
        public RegisterLostFilesRunEvent(string folder) :
        base(String.Format(LogEventMessages.RegisterLostFilesRunEvent, folder), Events.EventType.RECORD_STORAGE, String.Empty) { }
    }

    /// <summary>
    /// The int cast drops the fraction rather than rounding, so a duration of 90.9 seconds is
    /// logged as 90.
    /// </summary>
    public class RegisterLostFilesStopEvent : Events.Event
    {
        /// <summary>
        /// The duration is given in whole seconds.
        /// </summary>
        public RegisterLostFilesStopEvent(string folder, TimeSpan duration) :
        base(String.Format(LogEventMessages.RegisterLostFilesStopEvent, folder, (int)duration.TotalSeconds), Events.EventType.RECORD_STORAGE, String.Empty) { }
    }

    public class CleanEvent : Events.Event
    {
        public CleanEvent(string folder, int filesDeleted) :
        base(String.Format(LogEventMessages.CleanEvent, folder, filesDeleted), Events.EventType.RECORD_STORAGE, String.Empty)
        { }

        /// <summary>
        /// size is in bytes and is integer-divided by 1048576. So 5,000,000 bytes is logged as 4
        /// megabytes, and anything under one megabyte as 0.
        /// </summary>
        public CleanEvent(string folder, int filesDeleted, long size) :
        base(String.Format(LogEventMessages.CleanEventWithSize, folder, filesDeleted, size / (1024 * 1024)), Events.EventType.RECORD_STORAGE, String.Empty)
        { }
    }
}
