/*
 * Groups remote records into per-device frame-stream sources and loads their first frames, used as
 * thumbnails, through one background loop. DistributeRecords sorts the records newest first and
 * gives each device's video and snapshot sources a descriptor table and a stream list. Each device
 * gets one FrameStreamPreloadedPool, shared by its video and snapshot sources.
 * SetRecordsToLoadThumbs stores the visible records and, after a short debounce delay, rebuilds
 * per-pool queues of streams that still lack a thumbnail; StartLoadingThumbnails builds the same
 * queues and starts the worker. The worker asks each idle pool to load the head of its queue, then
 * sleeps on two reset events until a pool event, a queue rebuild, a pause release or Dispose wakes
 * it. Pool and stream events move streams out of the in-flight and queued maps under their locks,
 * count the first frames received, and raise LoadStarted and LoadEnded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peldatro.RecordFileStream;
using Peldatro.RecordFileStreamBase;
using System.ComponentModel;
using System.Data;
using System.Timers;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.ApplicationEnviroment;
using log4net;
using System.Threading;

namespace Peldatro.Intercom.Components
{
    /// <summary>
    /// Owns the sources, the pools and the worker it creates. Dispose cancels the worker and
    /// disposes the sources.
    /// </summary>
    internal class SourceStreamCollection : IDisposable
    {
        /// <summary>
        /// Format for the first and last requested frame times that ResetThumbnailLoaderWorker
        /// writes to the debug log and to its published error.
        /// </summary>
        private const string _DATE_TIME_FORMAT = "yyyy.MM.dd HH:mm:ss";

        /// <summary>
        /// Priority value, compared as an int, that marks a preload as a primary read. When a pool
        /// reports one, pool_PreloadStarted asks every other pool for the frame at the same time.
        /// </summary>
        private const int _PRIMARY_THUMB_READ_PRIORITY = 1000000;

        /// <summary>
        /// Priority for those follow-up loads on the other pools. Because it differs from the
        /// primary value, a preload started with it fails the primary check in pool_PreloadStarted.
        /// </summary>
        private const FrameStreamPreloadedPool.PreloadPriority _FOREIGN_THUMB_READ_PRIORITY = (FrameStreamPreloadedPool.PreloadPriority)10000;

        private ILog _log = LogManager.GetLogger(typeof(SourceStreamCollection));

        /// <summary>
        /// Gate the worker waits on after each pass. The worker resets it at the start of a pass;
        /// ResetThumbnailLoaderWorker, pool_PreloadEnded, frameStream_GotFirstIntraFrame and
        /// Dispose set it.
        /// </summary>
        private ManualResetEvent _portionResetEvent = new ManualResetEvent(true);
        /// <summary>
        /// Pause gate. After PauseLoadingThumbnails resets it, the worker blocks after its current
        /// pass until ResetThumbnailLoaderWorker or Dispose sets it again.
        /// </summary>
        private ManualResetEvent _overallLoadResetEvent = new ManualResetEvent(true);

        /// <summary>
        /// Задержка перед загрузкой, при быстрой прокрутке
        /// </summary>
        private int _delayedLoadDelayMs = 500;

        /// <summary>
        /// Sources keyed by device name plus "_v" for video or "_s" for snapshots, as built by
        /// GetSourceStreamKey. GetSourceStream fills this lazily.
        /// </summary>
        private Dictionary<string, SourceStream> _sourceStreams = new Dictionary<string, SourceStream>();

        /// <summary>
        /// One pool per device name, shared by that device's video and snapshot sources.
        /// </summary>
        private Dictionary<string, FrameStreamPreloadedPool> _pools = new Dictionary<string, FrameStreamPreloadedPool>();

        /// <summary>
        /// Null while no worker exists. StartLoadingThumbnails creates a worker only when this is
        /// null, and RunWorkerCompleted clears it.
        /// </summary>
        private BackgroundWorker _thumbnailLoaderWorker = null;


        /// <summary>
        /// Streams each pool has in flight. pool_PreloadStarted adds them; pool_PreloadEnded and
        /// frameStream_GotFirstIntraFrame remove them.
        /// </summary>
        private Dictionary<FrameStreamPreloadedPool, List<FrameStream>> _currentlyLoadingStreams = new Dictionary<FrameStreamPreloadedPool, List<FrameStream>>();

        /// <summary>
        /// Per-pool queues of streams still waiting for a thumbnail. The worker loads the head of
        /// each queue, and the head stays queued until the pool ends its preload or the stream gets
        /// its first intra frame.
        /// </summary>
        private Dictionary<FrameStreamPreloadedPool, List<FrameStream>> _nextStreamsToLoad = new Dictionary<FrameStreamPreloadedPool, List<FrameStream>>();

        /// <summary>
        /// Records from the last SetRecordsToLoadThumbs call. The caller's list reference is stored
        /// as given, and ResetThumbnailLoaderWorker filters that list.
        /// </summary>
        private List<Recording.BaseRecord> _requestedRecordsToLoadThumbs = new List<Recording.BaseRecord>();

        /// <summary>
        /// Each lock guards the field with the matching name. Where locks nest, they are taken in
        /// the order records, then queues, then in-flight.
        /// </summary>
        private object _currentlyLoadingStreamsLock = new object();
        private object _nextStreamsToLoadLock = new object();
        private object _requestedRecordsToLoadThumbsLock = new object();


        /// <summary>
        /// Debounce timer created on the first SetRecordsToLoadThumbs call. Its Elapsed handler
        /// stops it, so it fires once per restart.
        /// </summary>
        private System.Timers.Timer _delayedLoadTimer = null;

        /// <summary>
        /// Sum of Files.Count over the sources filled by DistributeRecords. The worker stops once
        /// _streamGotFirstFrameCount reaches it.
        /// </summary>
        private int _streamTotalCount = 0;
        /// <summary>
        /// Incremented once for each hooked stream that reports its first intra frame.
        /// </summary>
        private int _streamGotFirstFrameCount = 0;

        /// <summary>
        /// While this is true, both StartLoadingThumbnails overloads return at once. The delayed
        /// start clears it on its pool thread before it starts loading.
        /// </summary>
        private bool _hasPendingStartLoadingThumbs = false;

        /// <summary>
        /// LoadStarted fires when a preload starts while no stream is in flight. LoadEnded fires
        /// when a preload ends and no stream is in flight or queued.
        /// </summary>
        public event EventHandler LoadStarted;
        public event EventHandler LoadEnded;
        public event EventHandler<FrameStreamPreloadedPool.ErrorArgs> PoolError;

        /// <summary>
        /// Handler exceptions are swallowed, so a subscriber cannot break the pool event that led
        /// here.
        /// </summary>
        protected void OnLoadStarted()
        {
            if (LoadStarted != null)
            {
                try
                {
                    LoadStarted(this, EventArgs.Empty);
                }
                catch { }
            }
        }

        protected void OnLoadEnded()
        {
            if (LoadEnded != null)
            {
                try
                {
                    LoadEnded(this, EventArgs.Empty);
                }
                catch { }
            }
        }

        /// <summary>
        /// Invokes each subscriber on its own, so an exception from one is swallowed and the
        /// remaining subscribers still run.
        /// </summary>
        protected void OnPoolError(FrameStreamPreloadedPool.ErrorArgs args)
        {
            if (PoolError != null)
            {
                foreach (var listener in PoolError.GetInvocationList())
                {
                    var handler = listener as EventHandler<FrameStreamPreloadedPool.ErrorArgs>;
                    try
                    {
                        handler(this, args);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// поддержка параллельной загрузки всех устройств
        /// </summary>
        public bool IsParallelLoadSupported
        {
            // True only when at least one pool exists and every pool reports support. With no
            // pools it is false.
            get
            {
                if (_pools == null || _pools.Count == 0)
                {
                    return false;
                }

                bool allSupport = true;
                foreach (FrameStreamPreloadedPool pool in _pools.Values)
                {
                    allSupport = allSupport && pool.IsParallelLoadSupperted;
                }

                return allSupport;
            }
            // Applies only to pools that exist now. Pools created later by GetSourceStream start
            // with support switched on.
            set
            {
                foreach (FrameStreamPreloadedPool pool in _pools.Values)
                {
                    pool.IsParallelLoadSupperted = value;
                }
            }
        }

        /// <summary>
        /// Получить признак загружаются ли записи с камер (для загрузки дескриптора или первого фрейма)
        /// </summary>
        /// <returns>true-если данные грузятся с камеры, false-если все загружено</returns>
        public bool IsDownloadingRemoteData
        {
            get
            {
                bool isDowloading = false;
                bool lstrms = false;

                try
                {
                    Monitor.Enter(_currentlyLoadingStreamsLock, ref lstrms);
                    // Counts the pools that have an entry, whether or not their in-flight list
                    // holds any stream.
                    isDowloading = _currentlyLoadingStreams.Count > 0;
                }
                finally
                {
                    if (lstrms)
                    {
                        Monitor.Exit(_currentlyLoadingStreamsLock);
                    }
                }

                return isDowloading;
            }
        }

        //отдача уникального ключа для источника на = записи
        private string GetSourceStreamKey(Recording.BaseRecord rec)
        {
            // Example: a remote record from device "Cam_1" with 5 s of duration yields "Cam_1_v",
            // and a snapshot record from it yields "Cam_1_s". An empty result means the record has
            // no source settings.
            string poolKey = GetPoolKey(rec);
            if (poolKey == "")
            {
                return "";
            }

            string suff = "_v";
            bool isVideo;

            if (rec is Recording.RemoteRecord)
            {
                // Remote records with 0.1 ms of duration or less get the snapshot suffix.
                isVideo = (rec as Recording.RemoteRecord).TotalDuration.TotalMilliseconds > 0.1;
            }
            else if (rec is Recording.SnapshotRecord)
            {
                isVideo = false;
            }
            else
            {
                isVideo = true; //иначе мы обязательно (см. SearchPanel.ConvertStreamIDsToRecords) имеем запись из файла
            }

            if (!isVideo)
            {
                suff = "_s";
            }
            return poolKey + suff;
        }

        private string GetPoolKey(Recording.BaseRecord rec)
        {
            // A null Source or Settings gives "". GetSourceStream and DistributeRecords treat that
            // as no source.
            if (rec.Source == null || rec.Source.Settings == null)
            {
                return "";
            }

            return rec.Source.Settings.Name;
        }

        private string GetPoolKey(string ssKey)
        {
            // This takes the text before the last underscore, the one GetSourceStreamKey puts before
            // its suffix, so a device name that itself contains '_' keeps its whole name.
            return ssKey.Substring(0, ssKey.LastIndexOf('_'));
        }

        /// <summary>
        /// Returns null for records without source settings. Otherwise it returns the cached or
        /// newly created source for the record's key.
        /// </summary>
        public SourceStream GetSourceStream(Recording.BaseRecord rec)
        {
            var srcKey = GetSourceStreamKey(rec);

            if (string.IsNullOrEmpty(srcKey))
            {
                return null;
            }

            return GetSourceStream(srcKey);
        }

        /// <summary>
        /// Получить источник потока кадров по ключу
        /// </summary>
        /// <param name="ssKey">Ключ источника поткоа кадров, рассчитывается через GetSourceStreamKey</param>
        /// <returns></returns>
        private SourceStream GetSourceStream(string ssKey)
        {
            // The cache is checked first, so repeated calls return the same SourceStream, whose
            // file list DistributeRecords fills.
            if (_sourceStreams.ContainsKey(ssKey))
            {
                return _sourceStreams[ssKey];
            }

            string key = GetPoolKey(ssKey);

            // A device's pool is created once and hooked to this collection's handlers, which
            // drive the in-flight and queue maps and wake the worker. It starts with parallel load
            // on and files sorted newest first.
            if (!_pools.ContainsKey(key))
            {
                FrameStreamPreloadedPool pool = new FrameStreamPreloadedPool(key)
                {
                    IsParallelLoadSupperted = true,
                    IsSortFilesDescending = true
                };

                pool.PreloadStarted += new EventHandler<FrameStreamPreloadedPool.PreloadStatusChangedArgs>(pool_PreloadStarted);
                pool.PreloadEnded += new EventHandler<FrameStreamPreloadedPool.PreloadStatusChangedArgs>(pool_PreloadEnded);
                pool.Error += new EventHandler<FrameStreamPreloadedPool.ErrorArgs>(pool_Error);

                _pools.Add(key, pool);
            }

            // The source wraps the shared pool. Its own file list also sorts newest first,
            // matching the record order from DistributeRecords.
            SourceStream res = new SourceStream(_pools[key]);
            res.Files.IsSortFilesDescending = true;
            _sourceStreams.Add(ssKey, res);
            return res;
        }

        /// <summary>
        /// Sorts the caller's list in place, newest begin date first. For each key it then builds
        /// one descriptor row and the first frame stream of each record, in that order.
        /// </summary>
        public void DistributeRecords(List<Recording.RemoteRecord> records)
        {
            records.Sort(new Recording.BaseRecordBeginDateComparer_DSC());

            Dictionary<string, DataTable> lists = new Dictionary<string, DataTable>();
            Dictionary<string, List<FrameStream>> streams = new Dictionary<string, List<FrameStream>>();

            for (int i = 0; i < records.Count; i++)
            {
                // Records with an empty key have no source settings and are left out.
                string key = GetSourceStreamKey(records[i]);

                if (!string.IsNullOrEmpty(key))
                {
                    if (!lists.ContainsKey(key))
                    {
                        lists.Add(key, GetEmptyDescTable());
                        streams.Add(key, new List<FrameStream>());
                    }

                    // Row items are placed by position, so their order must match the columns of
                    // GetEmptyDescTable. The stream list stays index-aligned with the rows.
                    lists[key].Rows.Add(records[i].GetDescriptorRowItems());
                    // Each record must return at least one frame stream, because First throws on
                    // an empty sequence.
                    streams[key].Add(records[i].GetFrameStreams().First());
                }
            }

            foreach (var key in streams.Keys)
            {
                GetSourceStream(key).LoadFileList(lists[key], streams[key]);
                // The total that bounds the worker loop grows by each source's file count after
                // its list is loaded.
                _streamTotalCount += GetSourceStream(key).Files.Count;
            }
        }

        /// <summary>
        /// With a positive delay, the start runs on a thread-pool thread after sleeping, so this
        /// method returns at once. A delay of zero or less starts on the caller's thread.
        /// </summary>
        public void StartLoadingThumbnails(int delayMs)
        {
            if (_hasPendingStartLoadingThumbs)
            {
                return;
            }

            if (delayMs > 0)
            {
                WaitCallback cbk = (obj) =>
                {
                    System.Threading.Thread.Sleep(delayMs);
                    // The flag is cleared before the call below, because StartLoadingThumbnails
                    // returns early while the flag is set.
                    _hasPendingStartLoadingThumbs = false;
                    StartLoadingThumbnails();
                };

                System.Threading.ThreadPool.QueueUserWorkItem(cbk);
            }
            else
            {
                StartLoadingThumbnails();
            }
        }

        /// <summary>
        /// Rebuilds the queues from the requested records and wakes any running worker. A new
        /// worker starts only when none exists, so repeated calls share one loop.
        /// </summary>
        public void StartLoadingThumbnails()
        {
            if (_hasPendingStartLoadingThumbs)
            {
                return;
            }

            ResetThumbnailLoaderWorker();

            if (_thumbnailLoaderWorker == null)
            {
                _thumbnailLoaderWorker = new BackgroundWorker();
                _thumbnailLoaderWorker.WorkerSupportsCancellation = true;

                _thumbnailLoaderWorker.DoWork += new DoWorkEventHandler(thumbnailLoaderWorker_DoWork);
                _thumbnailLoaderWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(thumbnailLoaderWorker_RunWorkerCompleted);

                _thumbnailLoaderWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Each call replaces the requested records and restarts the debounce timer. During fast
        /// scrolling, the queues are rebuilt only once the calls pause for _delayedLoadDelayMs.
        /// </summary>
        public void SetRecordsToLoadThumbs(List<Recording.BaseRecord> recs)
        {
            bool lstrs = false;
            try
            {
                Monitor.Enter(_requestedRecordsToLoadThumbsLock, ref lstrs);
                _requestedRecordsToLoadThumbs = recs;
            }
            finally
            {
                if (lstrs)
                {
                    Monitor.Exit(_requestedRecordsToLoadThumbsLock);
                }
            }

            if (_delayedLoadTimer == null)
            {
                _delayedLoadTimer = new System.Timers.Timer(_delayedLoadDelayMs);
                _delayedLoadTimer.Elapsed += new ElapsedEventHandler(delayedLoadTimer_Elapsed);
            }

            // Stop followed by Start restarts the countdown from zero.
            _delayedLoadTimer.Stop();
            _delayedLoadTimer.Start();
        }

        private void delayedLoadTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Skips an Elapsed event that arrives after the timer was stopped, which
            // System.Timers.Timer can deliver.
            if (!_delayedLoadTimer.Enabled)
            {
                return;
            }

            // Stopping here makes the auto-resetting timer fire once per restart.
            _delayedLoadTimer.Stop();
            ResetThumbnailLoaderWorker();
        }

        /// <summary>
        /// Rebuilds _nextStreamsToLoad from the requested records that still lack a thumbnail. It
        /// then signals both gates, so the worker runs a fresh pass even if it was paused.
        /// </summary>
        private void ResetThumbnailLoaderWorker()
        {
            DateTime min = DateTime.MinValue;
            DateTime max = DateTime.MinValue;

            // The culture is set on whichever thread calls this, which can be a timer or
            // thread-pool thread, so the logged dates use the application culture.
            Thread.CurrentThread.CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;

            try
            {
                bool lstrs = false;
                try
                {
                    Monitor.Enter(_requestedRecordsToLoadThumbsLock, ref lstrs);

                    bool l = false;

                    try
                    {
                        Monitor.Enter(_nextStreamsToLoadLock, ref l);

                        // Records that already have thumbnails drop out. tmp holds each remaining
                        // record's first stream in the same order.
                        List<Recording.BaseRecord> toLoad = _requestedRecordsToLoadThumbs.Where(r => !r.HasThumbnail).ToList();
                        List<FrameStream> tmp = toLoad.Select(r => r.GetFrameStreams().First()).ToList();

                        if (tmp.Count > 0)
                        {
                            // These two times are used only in the log line and the error message.
                            min = tmp[0].FirstFrameTime;
                            max = tmp[tmp.Count - 1].FirstFrameTime;

                            _log.Debug(string.Format(LogMessages.ResettingThumbLoader, min.ToString(_DATE_TIME_FORMAT), max.ToString(_DATE_TIME_FORMAT)));
                        }

                        var pools = new List<FrameStreamPreloadedPool>();

                        // Drops queued streams that are no longer requested. i steps back after
                        // each removal, so the element that shifts into slot i is checked too.
                        // Example: queue [A, B, C] with only C requested removes A at i=0, then B
                        // at i=0, and keeps [C].
                        foreach (var pair in _nextStreamsToLoad)
                        {
                            for (int i = 0; i < pair.Value.Count; i++)
                            {
                                if (!tmp.Contains(pair.Value[i]))
                                {
                                    pair.Value.Remove(pair.Value[i]);
                                    i--;
                                }
                            }

                            // Pools left with empty queues are collected and removed after the
                            // loop, because the dictionary cannot change while it is enumerated.
                            if (pair.Value.Count == 0)
                            {
                                pools.Add(pair.Key);
                            }
                        }

                        foreach (var pool in pools)
                        {
                            _nextStreamsToLoad.Remove(pool);
                        }

                        // Appends each stream still needed in requested order and skips
                        // duplicates. Streams that were already queued keep their places ahead of
                        // new ones.
                        if (tmp.Count > 0)
                        {
                            foreach (Recording.BaseRecord rec in _requestedRecordsToLoadThumbs)
                            {
                                if (!rec.HasThumbnail)
                                {
                                    FrameStream stream = rec.GetFrameStreams().First();
                                    // The record's device must already have a pool, created when
                                    // GetSourceStream built its source. Otherwise the indexer
                                    // throws, and the catch below publishes the error with the
                                    // queues partly rebuilt.
                                    FrameStreamPreloadedPool pool = _pools[GetPoolKey(rec)];

                                    if (!_nextStreamsToLoad.ContainsKey(pool))
                                    {
                                        _nextStreamsToLoad.Add(pool, new List<FrameStream>());
                                    }

                                    // An empty in-flight list is created so the worker treats this
                                    // pool as idle and ready to start. It is added under its lock,
                                    // which the worker and the pool events take to read and change it.
                                    lock (_currentlyLoadingStreamsLock)
                                        if (!_currentlyLoadingStreams.ContainsKey(pool))
                                        {
                                            _currentlyLoadingStreams.Add(pool, new List<FrameStream>());
                                        }

                                    if (!_nextStreamsToLoad[pool].Contains(stream))
                                    {
                                        _nextStreamsToLoad[pool].Add(stream);
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (l)
                        {
                            Monitor.Exit(_nextStreamsToLoadLock);
                        }
                    }
                }
                finally
                {
                    if (lstrs)
                    {
                        Monitor.Exit(_requestedRecordsToLoadThumbsLock);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are published, not rethrown, so the gates below are still set.
                ExceptionManager.Publish(new Exception(string.Format(ErrorMessages.ResettingThumbLoaderError,
                    min.ToString(_DATE_TIME_FORMAT), max.ToString(_DATE_TIME_FORMAT)), ex));
            }

            // Setting the pause gate here also ends any pause started by PauseLoadingThumbnails.
            _portionResetEvent.Set();
            _overallLoadResetEvent.Set();
        }

        /// <summary>
        /// Has effect only while a worker object exists. The worker finishes its current pass and
        /// then blocks on the pause gate.
        /// </summary>
        public void PauseLoadingThumbnails()
        {
            if (_thumbnailLoaderWorker != null)
            {
                _overallLoadResetEvent.Reset();
            }
        }

        /// <summary>
        /// Runs until it is cancelled or until every distributed stream has reported a first frame.
        /// The loop condition is checked only after both gates release, which is why Dispose sets
        /// both gates after cancelling.
        /// </summary>
        private void thumbnailLoaderWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // A thread-pool thread may already have a name, and a thread's name can be set only
            // once.
            if (System.Threading.Thread.CurrentThread.Name == null)
            {
                System.Threading.Thread.CurrentThread.Name = "Загрузка превью записей с SD карт";
            }

            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;

            while (!_thumbnailLoaderWorker.CancellationPending && _streamGotFirstFrameCount < _streamTotalCount)
            {
                try
                {
                    // Reset comes before the loads are issued, so a Set raised while Load is
                    // running or a preload ends in the meantime is kept and wakes the next pass.
                    _portionResetEvent.Reset();
                    // This count is read without taking _nextStreamsToLoadLock. The head of each
                    // pool's queue below is taken under that lock, as ResetThumbnailLoaderWorker
                    // and the pool events change the queues on other threads, and loaded outside it.
                    if (_nextStreamsToLoad.Count > 0)
                    {
                        List<FrameStreamPreloadedPool> pools = null;
                        
                        bool lstrms = false;

                        try 
                        {
                            Monitor.Enter(_currentlyLoadingStreamsLock, ref lstrms);
                            // Only pools whose in-flight list is empty are picked, so busy pools
                            // are skipped on this pass.
                            pools = _currentlyLoadingStreams.Where(pair => pair.Value.Count == 0).Select(pair => pair.Key).ToList();
                        }
                        finally 
                        {
                            if (lstrms)
                            {
                                Monitor.Exit(_currentlyLoadingStreamsLock);
                            }
                        }

                        foreach (var pool in pools)
                        {
                            FrameStream next = null;
                            lock (_nextStreamsToLoadLock)
                                if (_nextStreamsToLoad.ContainsKey(pool) && _nextStreamsToLoad[pool].Count > 0)
                                    next = _nextStreamsToLoad[pool][0];
                            if (next != null)
                            {
                                // The head is loaded by file name at Low priority, which makes
                                // pool_PreloadStarted hook its first-intra-frame event. It is not
                                // dequeued here, so if the pool is idle on the next pass and the
                                // head is still queued, the same file is requested again.
                                pool.Load(next.FileFullName, FrameStreamPreloadedPool.PreloadPriority.Low);
                            }
                        }
                    }
                    // Waits for a pool event, a stream event or a queue rebuild, then waits for
                    // the pause gate to be open.
                    _portionResetEvent.WaitOne();
                    _overallLoadResetEvent.WaitOne();
                }
                catch (Exception ex)
                {
                    // Errors are published, and the loop continues with the next pass.
                    ExceptionManager.Publish(new Exception(ErrorMessages.LoadNextThumbnailsError, ex));
                }
            }
        }

        /// <summary>
        /// Drops the finished worker so the next StartLoadingThumbnails call creates a new one.
        /// </summary>
        private void thumbnailLoaderWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _thumbnailLoaderWorker.Dispose();
            _thumbnailLoaderWorker = null;
        }

        private void pool_Error(object sender, FrameStreamPreloadedPool.ErrorArgs e)
        {
            OnPoolError(e);
        }

        /// <summary>
        /// Removes the finished stream from its pool's in-flight list and queue, and raises
        /// LoadEnded when no stream is in flight or queued anywhere. It always wakes the worker so
        /// an idle pool can take its next stream. The two totals are taken under separate locks,
        /// one after the other.
        /// </summary>
        private void pool_PreloadEnded(object sender, FrameStreamPreloadedPool.PreloadStatusChangedArgs e)
        {
            FrameStreamPreloadedPool pool = sender as FrameStreamPreloadedPool;

            int currStreamsToLoadCount = 0;
            int nextStreamsToLoadCount = 0;

            bool lock1 = false;

            try
            {
                Monitor.Enter(_currentlyLoadingStreamsLock, ref lock1);

                if (_currentlyLoadingStreams.ContainsKey(pool))
                {
                    _currentlyLoadingStreams[pool].Remove((FrameStream)e.FrameStream);
                }

                foreach (var pair in _currentlyLoadingStreams)
                {
                    currStreamsToLoadCount += pair.Value.Count;
                }
            }
            finally
            {
                if (lock1)
                {
                    Monitor.Exit(_currentlyLoadingStreamsLock);
                }
            }

            bool lock2 = false;
            try
            {
                Monitor.Enter(_nextStreamsToLoadLock, ref lock2);

                if (_nextStreamsToLoad.ContainsKey(pool))
                {
                    _nextStreamsToLoad[pool].Remove((FrameStream)e.FrameStream);
                }

                foreach (var pair in _nextStreamsToLoad)
                {
                    nextStreamsToLoadCount += pair.Value.Count;
                }
            }
            finally
            {
                if (lock2)
                {
                    Monitor.Exit(_nextStreamsToLoadLock);
                }
            }

            if (currStreamsToLoadCount == 0 && nextStreamsToLoadCount == 0)
            {
                OnLoadEnded();
            }

            _portionResetEvent.Set();
        }

        /// <summary>
        /// Records the started stream as in flight for its pool, and for a primary read it sends
        /// the same time to every other pool. Example: with nothing in flight, pool X starts a Low
        /// preload; the counted total is 0, the stream is added to X's list, its first-intra-frame
        /// event is hooked, and LoadStarted fires.
        /// </summary>
        private void pool_PreloadStarted(object sender, FrameStreamPreloadedPool.PreloadStatusChangedArgs e)
        {
            try
            {
                int currStreamsToLoadCount = 0;

                bool lockCSTL = false;
                try
                {
                    Monitor.Enter(_currentlyLoadingStreamsLock, ref lockCSTL);

                    foreach (var pair in _currentlyLoadingStreams)
                    {
                        currStreamsToLoadCount += pair.Value.Count;
                    }
                }
                finally
                {
                    if (lockCSTL)
                    {
                        Monitor.Exit(_currentlyLoadingStreamsLock);
                    }
                }

                // Walks every pool. The sender gets its in-flight bookkeeping, and each other pool
                // is checked for the primary-priority follow-up load.
                foreach (var pair in _pools)
                {
                    if (pair.Value == sender)
                    {
                        bool lockACSTL = false;
                        try
                        {
                            Monitor.Enter(_currentlyLoadingStreamsLock, ref lockACSTL);

                            if (!_currentlyLoadingStreams.ContainsKey(pair.Value))
                            {
                                _currentlyLoadingStreams.Add(pair.Value, new List<FrameStream>());
                            }
                        }
                        finally
                        {
                            if (lockACSTL)
                            {
                                Monitor.Exit(_currentlyLoadingStreamsLock);
                            }
                        }

                        bool lockSCSTL = false;
                        try
                        {
                            Monitor.Enter(_currentlyLoadingStreamsLock, ref lockSCSTL);
                            // A stream already in the list is not added or hooked again, so a
                            // repeated start event does not count it twice.
                            if (!_currentlyLoadingStreams[pair.Value].Contains((FrameStream)e.FrameStream))
                            {
                                _currentlyLoadingStreams[pair.Value].Add((FrameStream)e.FrameStream);

                                // Only Low-priority preloads, the priority the worker uses, are
                                // hooked, so only they count toward _streamGotFirstFrameCount.
                                if (e.Priority == FrameStreamPreloadedPool.PreloadPriority.Low)
                                {
                                    e.FrameStream.GotFirstIntraFrame += new EventHandler(frameStream_GotFirstIntraFrame);
                                }
                            }
                        }
                        finally
                        {
                            if (lockSCSTL)
                            {
                                Monitor.Exit(_currentlyLoadingStreamsLock);
                            }
                        }
                    }
                    if ((int)e.Priority == _PRIMARY_THUMB_READ_PRIORITY && pair.Value != sender)
                    {
                        // The other pool is asked for the frame at the started stream's first
                        // frame time, not by file name.
                        pair.Value.Load(e.FrameStream.FirstFrameTime, _FOREIGN_THUMB_READ_PRIORITY);
                    }
                }

                if (currStreamsToLoadCount == 0)
                {
                    OnLoadStarted();
                }
            }
            catch (Exception ex)
            {
                // Failures are published, so the exception does not propagate into the pool that
                // raised the event.
                ExceptionManager.Publish(new Exception(string.Format(ErrorMessages.PreloadStartedError,
                    (sender as FrameStreamPreloadedPool).PoolName), ex));
            }
        }

        /// <summary>
        /// Runs for each hooked stream. It unhooks itself, removes the stream from every pool's
        /// in-flight list and queue, counts it toward the worker's stop condition, and wakes the
        /// worker.
        /// </summary>
        private void frameStream_GotFirstIntraFrame(object sender, EventArgs e)
        {
            (sender as FrameStream).GotFirstIntraFrame -= new EventHandler(frameStream_GotFirstIntraFrame);
            bool lockCSTL = false;
            try
            {
                Monitor.Enter(_currentlyLoadingStreamsLock, ref lockCSTL);

                foreach (var pair in _currentlyLoadingStreams)
                {
                    pair.Value.Remove(sender as FrameStream);
                }
            }
            finally
            {
                if (lockCSTL)
                {
                    Monitor.Exit(_currentlyLoadingStreamsLock);
                }
            }

            bool lockNSTL = false;

            try
            {
                Monitor.Enter(_nextStreamsToLoadLock, ref lockNSTL);

                foreach (var pair in _nextStreamsToLoad)
                {
                    pair.Value.Remove(sender as FrameStream);
                }
            }
            finally
            {
                if (lockNSTL)
                {
                    Monitor.Exit(_nextStreamsToLoadLock);
                }
            }

            _streamGotFirstFrameCount++;

            _portionResetEvent.Set();
        }

        /// <summary>
        /// Nine columns added by name only, so each column holds strings.
        /// </summary>
        private DataTable GetEmptyDescTable()
        {
            return new DataTable
            {
                Columns = 
                { 
                    "TIMETAG", 
                    "DESTINATION",  
                    "FILENAME", 
                    "FILESIZE", 
                    "DEVICEIP", 
                    "DEVICETYPE",
                    "MOTIONDETECTION", 
                    "CLOSE_TIMETAG", 
                    "CHANNEL",
                }
            };
        }

        #region IDisposable Members

        /// <summary>
        /// Cancels a busy worker and sets both gates, so a worker blocked in either wait wakes,
        /// sees the cancellation and exits. Each source then disposes its external streams before
        /// disposing itself.
        /// </summary>
        public void Dispose()
        {
            if (_thumbnailLoaderWorker != null && _thumbnailLoaderWorker.IsBusy)
            {
                _thumbnailLoaderWorker.CancelAsync();
                _portionResetEvent.Set();
                _overallLoadResetEvent.Set();
            }

            foreach (var src in _sourceStreams.Values)
            {
                src.DisposeExternalStreams();
                src.Dispose();
            }
        }

        #endregion
    }
}
