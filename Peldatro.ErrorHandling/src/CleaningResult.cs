using System;

namespace Peldatro.ErrorHandling
{
    /// <summary>
    /// Outcome of an error log clean-up.
    /// </summary>
    public enum CleaningResult
    {
        Success,
        Fail,
        Timeout
    }

    /// <summary>
    /// Removes the error log records of the period (DateTime.MinValue..MaxValue: the whole log).
    /// </summary>
    public delegate CleaningResult ErrorLogCleanUp(DateTime dtBegin, DateTime dtEnd);

    /// <summary>
    /// Gives a fresh copy of the error log to read, or null.
    /// </summary>
    public delegate TemporaryFileReader RefreshErrorLog();
}
