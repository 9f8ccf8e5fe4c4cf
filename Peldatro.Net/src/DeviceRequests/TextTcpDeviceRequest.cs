/*
 * Connects over TCP to a fixed endpoint, reads UTF-8 text, splits it into lines at the configured
 * separators and raises each line as data. Each attempt is one connection: it reports Running once
 * connected and Completing when reading ends, and returns true when the peer closes the stream.
 * Cancellation disposes the client to unblock connect or read, and the exception this causes
 * becomes a false return. GetShared shares instances by endpoint and parameters.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Peldatro.Net.DeviceRequests
{

public class TextTcpDeviceRequest : SharedDeviceRequest
{
    public IPEndPoint EndPoint { get; private set; }
    public new TextTcpDeviceRequestParams RequestParams
    {
        get { return (TextTcpDeviceRequestParams) base.RequestParams; }
    }

    protected override bool DoRun(DeviceRequestState state, CancellationToken token)
    {
        try
        {
            using (var tcpClient = new TcpClient())
            {
                // A zero ReadWriteTimeout gives 0, which the socket treats as no timeout. A read
                // that times out throws and ends the attempt as an error.
                tcpClient.ReceiveTimeout = (int) RequestParams.ReadWriteTimeout.TotalMilliseconds;
                tcpClient.SendTimeout = (int) RequestParams.ReadWriteTimeout.TotalMilliseconds;

                // Disposing the client on cancellation breaks off a blocking connect or Read; the
                // catch below then reports cancellation instead of the resulting exception.
                using (token.Register(() => tcpClient.Dispose()))
                {
                    // A zero ConnectTimeout means waiting without a limit.
                    tcpClient.ConnectAsync(EndPoint.Address, EndPoint.Port)
                        .WaitAsync(token, RequestParams.ConnectTimeout == TimeSpan.Zero ? Timeout.InfiniteTimeSpan : RequestParams.ConnectTimeout).GetAwaiter().GetResult();

                    using (var ns = tcpClient.GetStream())
                    using (var sr = new StreamReader(ns, UTF8Encoding.UTF8))
                    {
                        OnInnerRequestRunning(state);

                        try
                        {
                            int minSepLength = RequestParams.LineSeparators.Min(x => x.Length);

                            // Chars from begin to end are not yet consumed, and index is where the
                            // next separator may start. A line with no separator that fills all
                            // 4096 chars raises BufferOverflowException.
                            var buffer = new char[0x1000];
                            int begin = 0, index = 0, end = 0;
                            for (;;)
                            {
                                if (token.IsCancellationRequested)
                                    return false;

                                if (end == buffer.Length)
                                    throw new BufferOverflowException(buffer.Length);

                                // Returns 0 only at end of stream, when the peer has closed the
                                // connection.
                                int count = sr.Read(buffer, end, buffer.Length - end);
                                if (token.IsCancellationRequested)
                                    return false;

                                end += count;

                                // Scanning stops once fewer chars remain than the shortest
                                // separator.
                                while (index <= end - minSepLength)
                                {
                                    // While more data may come, a tail that is only the start of a
                                    // longer separator waits for the next read: with \r last in
                                    // the buffer, \n may still follow. At end of stream the check
                                    // is skipped, so that \r counts as a separator.
                                    if (count > 0 && IsPartialSeparator(buffer, index, end))
                                        break;

                                    // Separators are sorted longest first, so \r\n wins over \r
                                    // when both match.
                                    string actualSeparator = ExtractAnySeparator(buffer, index, end);
                                    if (actualSeparator != null)
                                    {
                                        index += actualSeparator.Length;
                                        // Example: for ok\r\n with begin 0, \r\n is found at index
                                        // 2, index becomes 4 and the line is ok, or ok\r\n with
                                        // ReturnSeparators.
                                        string line = new string(buffer, begin, index - begin - (RequestParams.ReturnSeparators ? 0 : actualSeparator.Length));
                                        if (log.IsVerboseEnabled)
                                            log.VerboseFormat(LogMessages.DReq_ReceivedData, GetLogPrefix(state.RequestID), line);

                                        OnDataReceived(state, line);
                                        begin = index;
                                    }
                                    else index++;
                                }

                                // At end of stream the loop ends after the last scan; chars after
                                // the last separator are not raised.
                                if (count == 0)
                                    break;

                                // Moves the unconsumed chars to the front so the next Read has
                                // room: with begin 10 and end 15, five chars move to 0 and end
                                // becomes 5.
                                if (begin > 0)
                                {
                                    Array.Copy(buffer, begin, buffer, 0, end - begin);
                                    end -= begin;
                                    index -= begin;
                                    begin = 0;
                                }
                            }
                        }
                        finally
                        {
                            // Raised however reading ends, whether at end of stream, on
                            // cancellation or on error, and always after Running.
                            OnInnerRequestCompleting(state);
                        }
                    }
                }
            }

            return true;
        }
        catch
        {
            if (token.IsCancellationRequested)
                return false;

            throw;
        }
    }

    private string ExtractAnySeparator(char[] buffer, int index, int end)
    {
        foreach (var sep in RequestParams.LineSeparators)
            if (ExtractSeparator(sep, buffer, index, end))
                return sep;

        return null;
    }

    /// <summary>
    /// True when the chars from index to end form a proper prefix of some longer separator.
    /// </summary>
    private bool IsPartialSeparator(char[] buffer, int index, int end)
    {
        foreach (var sep in RequestParams.LineSeparators)
        {
            if (sep.Length <= end - index)
                continue;

            bool prefix = true;
            for (int i = 0; i < end - index; i++)
                if (sep[i] != buffer[index + i])
                {
                    prefix = false;
                    break;
                }

            if (prefix)
                return true;
        }

        return false;
    }

    private bool ExtractSeparator(string separator, char[] buffer, int index, int end)
    {
        if (separator.Length > end - index)
            return false;

        for (int i = 0; i < separator.Length; i++)
            if (separator[i] != buffer[index + i])
                return false;

        return true;
    }

    protected override string GetFormattedRequestQuery()
    {
        return EndPoint.ToString();
    }

    /// <summary>
    /// Puts the endpoint before the closing bracket, so the prefix holds the ID, a slash and the
    /// endpoint inside one pair of brackets.
    /// </summary>
    public override string GetLogPrefix(int requestID)
    {
        string logPrefix = base.GetLogPrefix(requestID);
        return logPrefix.Insert(logPrefix.LastIndexOf(']'), string.Format("/{0}", EndPoint));
    }

    public override string ToString()
    {
        return string.Format("{0}(\"{1}\")", GetType().Name, EndPoint);
    }

    public TextTcpDeviceRequest(IPEndPoint endPoint, TextTcpDeviceRequestParams requestParams) : base(requestParams)
    {
        EndPoint = endPoint ?? throw new ArgumentNullException(nameof(endPoint));
    }

    /// <summary>
    /// The key joins the type name, the parameters' ToString and the endpoint, so requests to one
    /// endpoint with equal settings share an instance.
    /// </summary>
    public new static TextTcpDeviceRequest GetShared(IPEndPoint endPoint, TextTcpDeviceRequestParams requestParams)
    {
        if (endPoint == null)
            throw new ArgumentNullException(nameof(endPoint));

        if (requestParams == null)
            throw new ArgumentNullException(nameof(requestParams));

        return (TextTcpDeviceRequest) GetShared(string.Format("{0}, {1}, {2}", typeof(TextTcpDeviceRequest).Name, requestParams, endPoint), () => new TextTcpDeviceRequest(endPoint, requestParams));
    }
}

}
