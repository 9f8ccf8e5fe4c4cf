/*
 * Finds frame streams within a time interval, optionally snapshots only, and reports progress
 * through an event; it is disposable.
 */
using Peldatro.Camera;
using Peldatro.RecordFileStreamBase;
using System;
using System.Collections.Generic;
using System.Data;
using VideoSource;

namespace Peldatro.BSeries.SDCard
{
    public interface ISDFileSearcher : IDisposable
    {
        event EventHandler<GetFrameStreamsInProgressArgs> ProgressChanged;

        List<FrameStream> GetFrameStreams(TimeSpanBound interval, bool snapshot, DataTable descriptions);
    }
}
