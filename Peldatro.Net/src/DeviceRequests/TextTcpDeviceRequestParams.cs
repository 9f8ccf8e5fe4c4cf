/*
 * Holds the TCP settings for TextTcpDeviceRequest on top of the general request parameters,
 * filling defaults and rejecting invalid values in the constructor. Its ToString includes every
 * setting, so equal settings yield the same text in the shared-request key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Peldatro.Net.DeviceRequests
{

public class TextTcpDeviceRequestParams : DeviceRequestParams
{
    public TimeSpan ConnectTimeout { get; }
    public TimeSpan ReadWriteTimeout { get; }
    public List<string> LineSeparators { get; }
    public bool ReturnSeparators { get; }

    /// <summary>
    /// Inserts the extra settings before the last ')' of the base text, with separators joined by |
    /// and \r and \n written as escapes.
    /// </summary>
    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.AppendFormat(", {0}={1}", nameof(ConnectTimeout), ConnectTimeout);
        sb.AppendFormat(", {0}={1}", nameof(ReadWriteTimeout), ReadWriteTimeout);
        sb.AppendFormat(", {0}={1}", nameof(LineSeparators), string.Join("|", LineSeparators).Replace("\r", @"\r").Replace("\n", @"\n"));
        sb.AppendFormat(", {0}={1}", nameof(ReturnSeparators), ReturnSeparators);

        string requestParams = base.ToString();
        return requestParams.Insert(requestParams.LastIndexOf(')'), sb.ToString());
    }

    public TextTcpDeviceRequestParams(
        bool restartOnError = false,
        bool restartOnSuccess = false,
        TimeSpan? restartMinInterval = null,
        TimeSpan? runDelay = null,
        TimeSpan? connectTimeout = null,
        TimeSpan? readWriteTimeout = null,
        Func<InnerRequestErrorInfo, TimeSpan?> getRestartMinInterval = null,
        string description = null,
        List<string> lineSeparators = null,
        bool returnSeparators = false)
        : base(restartOnError, restartOnSuccess, restartMinInterval ?? TimeSpan.FromSeconds(2), runDelay ?? TimeSpan.Zero, restartOnSuccess, true, getRestartMinInterval, description)
    {
        // Both timeouts default to 30 s. Negative values are rejected, while zero is allowed and
        // means no limit where DoRun uses it.
        if (connectTimeout == null)
            connectTimeout = TimeSpan.FromSeconds(30);
        else if (connectTimeout < TimeSpan.Zero)
            throw new ArgumentInvalidException(nameof(connectTimeout));

        if (readWriteTimeout == null)
            readWriteTimeout = TimeSpan.FromSeconds(30);
        else if (readWriteTimeout < TimeSpan.Zero)
            throw new ArgumentInvalidException(nameof(readWriteTimeout));

        // Defaults to \r, \n and \r\n. An empty list or an empty separator is rejected, since
        // DoRun needs at least one separator of one or more chars to scan for.
        if (lineSeparators == null)
            lineSeparators = new List<string> { "\r", "\n", "\r\n" };
        else if (lineSeparators.Count == 0 || lineSeparators.Any(x => string.IsNullOrEmpty(x)))
            throw new ArgumentInvalidException(nameof(lineSeparators));

        ConnectTimeout = connectTimeout.Value;
        ReadWriteTimeout = readWriteTimeout.Value;
        // Sorted longest first so ExtractAnySeparator tries \r\n before \r; the sorted copy also
        // gives ToString a fixed order.
        LineSeparators = lineSeparators.OrderByDescending(x => x.Length).ThenBy(x => x).ToList();
        ReturnSeparators = returnSeparators;
    }
}

}
