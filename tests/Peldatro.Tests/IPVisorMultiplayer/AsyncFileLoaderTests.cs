/*
 * Tests the shared AsyncFileLoader, which runs memory card searches for a list of requests and
 * reports progress and a final list of results. SearchedDevice stands in for a camera. It lists
 * the named files one by one, reports each, then blocks on Release and throws Failure if one is
 * set, counting its threads and concurrent calls under a lock. Search starts a task, waits for
 * Complete and removes its handlers in finally. The loader is a single instance, so handlers left
 * behind would fire in later tests. Tests that hold Release closed check joining a running search,
 * early release and a late failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Peldatro.Camera;
using Peldatro.IPVisorMultiplayer;
using Peldatro.RecordFileStreamBase;
using Peldatro.SharpAviExtension.FrameStreamAVI;
using Peldatro.Tests.CameraDevice;
using VideoSource;
using Xunit;

namespace Peldatro.Tests.IPVisorMultiplayer
{
    public class AsyncFileLoaderTests
    {
        private static readonly DateTime Start = new DateTime(2024, 5, 6, 7, 0, 0);
        /// <summary>
        /// One hour from Start, the interval of every request except the one built to differ.
        /// </summary>
        private static readonly TimeSpanBound Hour = new TimeSpanBound(Start, Start.AddHours(1));

        /// <summary>
        /// A device whose memory card search lists the named files (video or snapshots), reporting
        /// each, and notes on which thread and how many at a time its searches ran.
        /// </summary>
        private class SearchedDevice : TestDevice
        {
            /// <summary>
            /// The snapshot flag of a search picks which of these lists is reported.
            /// </summary>
            public readonly List<string> Video = new List<string>(), Snapshots = new List<string>();
            /// <summary>
            /// One thread id per search call; a lock on this list also guards Running and
            /// MaxRunning.
            /// </summary>
            public readonly List<int> SearchThreads = new List<int>();
            /// <summary>
            /// Set by default so searches end at once; an unset event holds a search open after it
            /// has reported its files.
            /// </summary>
            public ManualResetEvent Release = new ManualResetEvent(true);
            /// <summary>
            /// Thrown only after Release opens, so files already reported are still known to the
            /// loader.
            /// </summary>
            public Exception Failure;
            /// <summary>
            /// Running counts searches in progress and MaxRunning keeps its peak; one door search
            /// at a time keeps it at 1.
            /// </summary>
            public int Running, MaxRunning;

            /// <summary>
            /// Only the last of the six bytes varies, and a device with the same ip but another
            /// last byte does not match in CompareTasks.
            /// </summary>
            public SearchedDevice(string ip, byte last) : base(ip, 0, new byte[] { 0, 1, 2, 3, 4, last }, ip) { }

            public override List<FrameStream> GetFrameStreams(TimeSpanBound interval, out DataTable descriptor, bool snapshot)
            {
                lock (SearchThreads)
                {
                    SearchThreads.Add(Thread.CurrentThread.ManagedThreadId);
                    MaxRunning = Math.Max(MaxRunning, ++Running);
                }
                try
                {
                    // The base call assigns the descriptor table that the rows below go into; its
                    // returned list is not used.
                    base.GetFrameStreams(interval, out descriptor, snapshot);
                    var result = new List<FrameStream>();
                    foreach (string name in snapshot ? Snapshots : Video)
                    {
                        // The 20 ms per file spreads progress over time, so searches of different
                        // devices overlap.
                        Thread.Sleep(20);
                        var stream = new FrameStreamAVI("/card/" + name);
                        result.Add(stream);
                        // One descriptor row per file, in the column order of the record table;
                        // the size is always 1.
                        DataRow row = descriptor.Rows.Add(interval.lowBound, "/card", name, 1, conString.ip, "", (short)0, interval.lowBound, (short)0);
                        // Reports the count found so far, the new stream and its row.
                        OnGetFrameStreamsInProgress(this, new GetFrameStreamsInProgressArgs(result.Count, stream, row, snapshot));
                    }
                    // Waits here only after every file has been reported, so a held search already
                    // shows its results.
                    Release.WaitOne();
                    if (Failure != null)
                        throw Failure;
                    return result;
                }
                finally
                {
                    // Runs on failure too, so Running returns to 0 once a thrown search ends.
                    lock (SearchThreads)
                        Running--;
                }
            }
        }

        private static List<CameraRecordList> Search(List<SearchRecordRequest> requests, List<AsyncFileLoaderProgressArgs> progress = null)
        {
            var done = new ManualResetEvent(false);
            List<CameraRecordList> found = null;
            // Progress can arrive from search threads, hence the lock when a list is given.
            ProgressHandler onProgress = (s, a) => { if (progress != null) lock (progress) progress.Add(a); };
            CompleteHandler onComplete = (s, a) => { found = a; done.Set(); };
            AsyncFileLoader.Instance.Progress += onProgress;
            AsyncFileLoader.Instance.Complete += onComplete;
            try
            {
                // StartTask returns true when it accepts the requests; the wait gives up after 10
                // seconds.
                Assert.True(AsyncFileLoader.Instance.StartTask(requests));
                Assert.True(done.WaitOne(10000));
                return found;
            }
            finally
            {
                AsyncFileLoader.Instance.Progress -= onProgress;
                AsyncFileLoader.Instance.Complete -= onComplete;
            }
        }

        private static IEnumerable<string> Names(CameraRecordList list) => list.Streams.Select(s => s.FileName);

        // Searches on one device run one after another on one thread (not to overload it), other
        // devices in parallel; the video and the snapshots of a device are kept apart per request.
        [Fact]
        public void StartTask_RequestsOfOneDeviceRunInTurn_ResultsKeptPerRequest()
        {
            var door = new SearchedDevice("10.0.0.1", 1) { Video = { "07-00-00.264", "07-30-00.264" }, Snapshots = { "07-10-00.jpg" } };
            var gate = new SearchedDevice("10.0.0.2", 2) { Video = { "07-20-00.264" } };
            var found = Search(new List<SearchRecordRequest>
            {
                new SearchRecordRequest(door, Hour, StorageType.SDCard),
                new SearchRecordRequest(gate, Hour, StorageType.SDCard),
                new SearchRecordRequest(door, Hour, StorageType.StorageOnDeviceSnapShot),
            });

            // The door's two requests ran on a single thread and never overlapped, while the gate
            // ran on another thread.
            Assert.Equal(2, door.SearchThreads.Count);
            Assert.Single(door.SearchThreads.Distinct());
            Assert.Equal(1, door.MaxRunning);
            Assert.NotEqual(door.SearchThreads[0], gate.SearchThreads.Single());

            var doorResults = found.Where(r => ReferenceEquals(r.Camera, door)).ToList();
            // The door's results follow its request order: video first, then snapshots, each in
            // its own list.
            Assert.Equal(new[] { "07-00-00.264", "07-30-00.264" }, Names(doorResults[0]));
            Assert.Equal(new[] { "07-10-00.jpg" }, Names(doorResults[1]));
            Assert.Equal(new[] { "07-20-00.264" }, Names(found.Single(r => ReferenceEquals(r.Camera, gate))));
            // The video result carries one descriptor row per file found.
            Assert.Equal(2, doorResults[0].Description.Rows.Count);
        }

        // A device whose search fails keeps its error in its result and is reported as failed
        // (progress without search progress); the others' records still come.
        [Fact]
        public void StartTask_FailedDeviceSearch_ReportedWhileOthersComplete()
        {
            var door = new SearchedDevice("10.0.0.1", 1) { Failure = new TimeoutException("no answer") };
            var gate = new SearchedDevice("10.0.0.2", 2) { Video = { "07-20-00.264" } };
            var progress = new List<AsyncFileLoaderProgressArgs>();
            var found = Search(new List<SearchRecordRequest>
            {
                new SearchRecordRequest(door, Hour, StorageType.SDCard),
                new SearchRecordRequest(gate, Hour, StorageType.SDCard),
            }, progress);

            CameraRecordList failed = found.Single(r => ReferenceEquals(r.Camera, door));
            // The failed search keeps the thrown exception itself and no stream list.
            Assert.Same(door.Failure, failed.SearchException);
            Assert.Null(failed.Streams);
            AsyncFileLoaderProgressArgs report = progress.Single(p => ReferenceEquals(p.Camera, door));
            // The door gets a single report, carrying the error and no search progress.
            Assert.Null(report.CameraInProgressArgs);
            Assert.Same(door.Failure, report.SearchError);
            Assert.Equal(new[] { "07-20-00.264" }, Names(found.Single(r => ReferenceEquals(r.Camera, gate))));
        }

        // A second progress window may join the running search only when it asks for the same
        // device, channel, interval and kind; closing it early releases the search at once with
        // what was found so far.
        [Fact]
        public void RunningSearch_ComparedWithNewRequests_ReleasedEarlyWithFoundSoFar()
        {
            // The unset event holds the search after its one file is reported.
            var door = new SearchedDevice("10.0.0.1", 1) { Video = { "07-00-00.264" }, Release = new ManualResetEvent(false) };
            var done = new ManualResetEvent(false);
            List<CameraRecordList> found = null;
            CompleteHandler onComplete = (s, a) => { found = a; done.Set(); };
            AsyncFileLoader.Instance.Complete += onComplete;
            try
            {
                Assert.True(AsyncFileLoader.Instance.StartTask(new List<SearchRecordRequest> { new SearchRecordRequest(door, Hour, StorageType.SDCard) }));
                // A second start while a search runs is refused.
                Assert.False(AsyncFileLoader.Instance.StartTask(new List<SearchRecordRequest> { new SearchRecordRequest(door, Hour, StorageType.SDCard) }));

                var sameDevice = new SearchedDevice("10.0.0.1", 1);
                // A request matches when it names an equal device with the same interval and
                // storage kind, even as another object.
                Assert.True(AsyncFileLoader.Instance.CompareTasks(new List<SearchRecordRequest> { new SearchRecordRequest(sameDevice, Hour, StorageType.SDCard) }));
                // A different kind, a longer interval or another device byte gives no match.
                Assert.False(AsyncFileLoader.Instance.CompareTasks(new List<SearchRecordRequest> { new SearchRecordRequest(sameDevice, Hour, StorageType.StorageOnDeviceSnapShot) }));
                Assert.False(AsyncFileLoader.Instance.CompareTasks(new List<SearchRecordRequest>
                    { new SearchRecordRequest(sameDevice, new TimeSpanBound(Start, Start.AddHours(2)), StorageType.SDCard) }));
                Assert.False(AsyncFileLoader.Instance.CompareTasks(new List<SearchRecordRequest>
                    { new SearchRecordRequest(new SearchedDevice("10.0.0.1", 9), Hour, StorageType.SDCard) }));

                // Waits up to 2 s for the first file to show in the running result.
                for (int i = 0; i < 100 && AsyncFileLoader.Instance.GetCurrentOperationResult().Single().Streams.Count == 0; i++)
                    Thread.Sleep(20);
                // Release completes at once with what was found, while the device is still
                // blocked.
                AsyncFileLoader.Instance.ReleaseTask();
                Assert.True(done.WaitOne(5000));
                Assert.False(AsyncFileLoader.Instance.IsBusy);
                Assert.Equal(new[] { "07-00-00.264" }, Names(found.Single()));
            }
            finally
            {
                // Opens the event in any case, so the held search thread can end.
                door.Release.Set();
                AsyncFileLoader.Instance.Complete -= onComplete;
            }
        }

        // A search released early hands out what was found so far, and the device's search failing
        // later (a timeout after the window was closed) leaves those results as they were handed out.
        [Fact]
        public void ReleasedSearch_DeviceFailingLater_LeavesHandedOutResults()
        {
            var door = new SearchedDevice("10.0.0.1", 1) { Video = { "07-00-00.264" }, Release = new ManualResetEvent(false) };
            var done = new ManualResetEvent(false);
            List<CameraRecordList> found = null;
            CompleteHandler onComplete = (s, a) => { found = a; done.Set(); };
            AsyncFileLoader.Instance.Complete += onComplete;
            try
            {
                Assert.True(AsyncFileLoader.Instance.StartTask(new List<SearchRecordRequest> { new SearchRecordRequest(door, Hour, StorageType.SDCard) }));
                for (int i = 0; i < 100 && AsyncFileLoader.Instance.GetCurrentOperationResult().Single().Streams.Count == 0; i++)
                    Thread.Sleep(20);
                AsyncFileLoader.Instance.ReleaseTask();
                Assert.True(done.WaitOne(5000));

                // The failure is set before the device is let go, so the still-running search ends
                // by throwing.
                door.Failure = new TimeoutException("no answer");
                door.Release.Set();
                // Waits until the search has ended, then 200 ms more for the loader to handle it.
                for (int i = 0; i < 100 && door.Running > 0; i++)
                    Thread.Sleep(20);
                Thread.Sleep(200);

                CameraRecordList result = found.Single();
                Assert.Equal(new[] { "07-00-00.264" }, Names(result));
                Assert.Equal(1, result.Description.Rows.Count);
                // The results handed out earlier are unchanged: one file, one row and no
                // exception.
                Assert.Null(result.SearchException);
            }
            finally
            {
                door.Release.Set();
                AsyncFileLoader.Instance.Complete -= onComplete;
            }
        }

        // The progress window of a search where one device failed stays open with the failure
        // shown after the search completes, though a later device reported its records.
        [Fact]
        public void ProgressForm_SearchWithAFailedDevice_StaysOpenAfterComplete()
        {
            var door = new SearchedDevice("10.0.0.1", 1) { Failure = new TimeoutException("no answer") };
            var gate = new SearchedDevice("10.0.0.2", 2) { Video = { "07-10-00.264", "07-20-00.264" } };
            using (var form = new AsyncFileLoaderProgressForm(new List<SearchRecordRequest>
            {
                new SearchRecordRequest(door, Hour, StorageType.SDCard),
                new SearchRecordRequest(gate, Hour, StorageType.SDCard),
            }))
            {
                form.Show();
                // Waits up to 4 s, pumping UI messages, until the form holds found records.
                for (int i = 0; i < 200 && form.FoundRecords.Count == 0; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                Application.DoEvents();

                // The gate's two files arrive even though the door failed.
                Assert.Equal(2, form.FoundRecords.Count);
                Assert.False(form.IsDisposed);
                // The form is still shown after completion because one device failed.
                Assert.True(form.Visible);
                form.Close();
            }
        }
    }
}
