/*
 * Turns the line-by-line data of its base request into blocks. Lines are collected in the run's
 * MultilineHttpDeviceRequestState until an empty line arrives, then raised to subscribers as one
 * data notification carrying the whole list. Status changes pass through, but Completing first
 * flushes any collected lines, so a block with no closing empty line still reaches subscribers.
 */
using System;

namespace Peldatro.Net.DeviceRequests
{
public class MultilineHttpDeviceRequest : HttpDeviceRequest
{
    /// <summary>
    /// Replaces the base dispatcher, so single lines never reach subscribers. The state must be the
    /// multiline type, which CreateRequestState provides.
    /// </summary>
    protected override void OnInnerRequestStatusChangedOrDataReceived(DeviceRequestState state, RequestEventArgs e)
    {
        if (e is InnerRequestStatusChangedEventArgs)
            InnerRequestStatusChangedEventHandler((MultilineHttpDeviceRequestState) state, (InnerRequestStatusChangedEventArgs) e);
        else
            DataReceivedEventHandler((MultilineHttpDeviceRequestState) state, (DataReceivedEventArgs) e);
    }

    private void InnerRequestStatusChangedEventHandler(MultilineHttpDeviceRequestState state, InnerRequestStatusChangedEventArgs e)
    {
        if (e.Status == InnerRequestStatus.Completing)
            ProcessLines(state, e);

        base.OnInnerRequestStatusChangedOrDataReceived(state, e);
    }

    private void DataReceivedEventHandler(MultilineHttpDeviceRequestState state, DataReceivedEventArgs e)
    {
        // Example: lines a, b and then an empty line give one notification carrying [a, b]; the
        // empty line itself is not kept.
        string line = (string) e.Data;
        if (line == "")
            ProcessLines(state, e);
        else
            state.Lines.Add(line);
    }

    private void ProcessLines(MultilineHttpDeviceRequestState state, RequestEventArgs e)
    {
        if (state.Lines.Count == 0)
            return;

        if (log.IsTraceEnabled)
            log.TraceFormat(LogMessages.DReq_ReceivedDataBlock, GetLogPrefix(e.RequestID), string.Join("\n", state.Lines));

        // Calls the base dispatcher directly so the block is not collected again. Subscribers get
        // the live Lines list, which is cleared right after they return, so one that keeps it must
        // copy it.
        base.OnInnerRequestStatusChangedOrDataReceived(state, new DataReceivedEventArgs(e.RequestID, state.Lines));
        state.Lines.Clear();
    }

    protected override DeviceRequestState CreateRequestState(int requestID)
    {
        return new MultilineHttpDeviceRequestState(requestID);
    }

    public MultilineHttpDeviceRequest(Uri uri, HttpDeviceRequestParams requestParams) : base(uri, requestParams)
    {
    }

    /// <summary>
    /// Equal type, parameter text and URI give the same shared instance.
    /// </summary>
    public new static MultilineHttpDeviceRequest GetShared(Uri uri, HttpDeviceRequestParams requestParams)
    {
        if (uri == null)
            throw new ArgumentNullException(nameof(uri));

        if (requestParams == null)
            throw new ArgumentNullException(nameof(requestParams));

        return (MultilineHttpDeviceRequest) GetShared(string.Format("{0}, {1}, {2}", typeof(MultilineHttpDeviceRequest).Name, requestParams, uri), () => new MultilineHttpDeviceRequest(uri, requestParams));
    }
}

}
