/*
 * Keeps a set of preloadable frame streams keyed by full file name and schedules their background
 * loads around an anchor file chosen by the caller. The public Load overloads pick that file by
 * name or by start time, then end in-progress loads that are not wanted and have no higher
 * priority. They then start the anchor and a limited number of files that follow it in name order,
 * and StartPreloading continues the chain from each LoadComplete callback. Three collections are
 * shared across threads and guarded by locking each collection object: sources, in-progress loads
 * with their priorities, and files marked corrupted. Streams must be added with AddSource before
 * any Load call can reach them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peldatro.RecordFileStreamBase;

namespace Peldatro.RecordFileStream
{
    public class FrameStreamPreloadedPool : IDisposable
    {
        #region Fields
        static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(FrameStreamPreloadedPool));
        /// <summary>
        /// All registered streams keyed by FileFullName; every stream here was checked to implement
        /// IPreloaded when added.
        /// </summary>
        IDictionary<string, IFrameStream> sources = new Dictionary<string, IFrameStream>();
        /// <summary>
        /// Files whose load is in progress, mapped to the priority they were started or raised
        /// with; an entry is added before IPreloaded.BeginLoad is called and removed on completion
        /// or forced termination.
        /// </summary>
        Dictionary<string, PreloadPriority> loadingSources = new Dictionary<string, PreloadPriority>();
        /// <summary>
        /// Files whose streams failed to open; they are never loaded again. BindCorruptedFilesList
        /// can replace this list with one shared with the caller.
        /// </summary>
        List<string> corruptedSources = new List<string>();
        /// <summary>
        /// The anchor file that preloading counts forward from; empty until the first load is
        /// started, and StartPreloading does nothing while it is empty.
        /// </summary>
        string initialLoadingFileName = "";
        /// <summary>
        /// At priorities above Low, GetNextUnloadedSources examines only this many files after the
        /// anchor, so with 1 only the immediate next file can be preloaded.
        /// </summary>
        int preloadedSourcesCount = 1;
        /// <summary>
        /// Upper bound on entries in loadingSources when starting new loads; the int constructor
        /// only accepts values of at least 1.
        /// </summary>
        int maxParallelLoadCount = 2;
        /// <summary>
        /// Set by Dispose and read without a lock; once true, BeginLoad and StartPreloading start
        /// nothing new.
        /// </summary>
        volatile bool isDisposed = false;
        #endregion //Fields

        #region Properties
        /// <summary>
        /// Preloading pool's name, useful in the threading context
        /// </summary>
        public String PoolName { get; private set; }

        /// <summary>
        /// Source's files to load. 
        /// If false file will be loaded in the single mode. In this case file will be loaded after previous file load is complete. 
        /// If true file will be loaded in the parallel mode. In this case file will be loaded without any dependencies from the previous files load.
        /// </summary>
        public bool IsParallelLoadSupperted { get; set; }

        /// <summary>
        /// Maximum simultaneously load source's files count. 
        /// It's important for the stability of the memory usage. 
        /// If maximum files count will be loadedthe third file would be loaded after the first file is fully loaded.
        /// Means in the memory simultaneously stored files will be limited.
        /// Applicable only for the IsParallelLoadSupperted == true
        /// </summary>
        public int MaxParallelLoadCount
        {
            get { return maxParallelLoadCount; }
            // No range check here, unlike the constructor; a value of 0 or less means no new load
            // is ever started.
            set { maxParallelLoadCount = value; }
        }

        /// <summary>
        /// Sort in the descending order or the files in the load/change queue
        /// </summary>
        public bool IsSortFilesDescending { get; set; }
        #endregion //Properties

        #region Events
        /// <summary>
        /// Event triggered when load in the pool is started
        /// </summary>
        public event EventHandler<PreloadStatusChangedArgs> PreloadStarted;
        protected void OnPreloadStarted(PreloadStatusChangedArgs args)
        {
            // Handlers are invoked one by one on the calling thread from a snapshot of the
            // delegate, so handlers added or removed during the raise do not affect this call.
            var handler = PreloadStarted;
            if (handler != null)
                foreach (EventHandler<PreloadStatusChangedArgs> h in handler.GetInvocationList())
                    h(this, args);
        }

        /// <summary>
        /// Event triggered when load in the pool is finished
        /// </summary>
        public event EventHandler<PreloadStatusChangedArgs> PreloadEnded;
        protected void OnPreloadEnded(PreloadStatusChangedArgs args)
        {
            var handler = PreloadEnded;
            if (handler != null)
                foreach (EventHandler<PreloadStatusChangedArgs> h in handler.GetInvocationList())
                    h(this, args);
        }

        /// <summary>
        /// Error occurred on source file streaming
        /// </summary>
        public event EventHandler<ErrorArgs> Error;
        protected void OnError(ErrorArgs args)
        {
            var handler = Error;
            if (handler != null)
                foreach (EventHandler<ErrorArgs> h in handler.GetInvocationList())
                    h(this, args);
        }
        #endregion

        #region Constructors
        public FrameStreamPreloadedPool()
        {
            PoolName = "Default";
        }

        /// <param name="maxParallelLoadCount">Maximum simultaneously load count. If count should be >= 1</param>
        public FrameStreamPreloadedPool(int maxParallelLoadCount) : this()
        {
            // Values of 0 or less are ignored and the default of 2 is kept.
            if (maxParallelLoadCount > 0)
                this.maxParallelLoadCount = maxParallelLoadCount;
        }

        /// <summary>
        /// Does not chain to the parameterless constructor; the other fields still take their
        /// initializer values.
        /// </summary>
        public FrameStreamPreloadedPool(string poolName)
        {
            PoolName = poolName;
        }
        #endregion // Constructors

        public void BindCorruptedFilesList(List<string> corruptedFiles)
        {
            // The pool keeps the caller's list itself, locks on it and adds newly corrupted files
            // to it, so files the caller lists beforehand are skipped by every load.
            this.corruptedSources = corruptedFiles;
        }

        public void AddSource(IFrameStream source)
        {
            // Null streams, streams without a name, streams that are not IPreloaded and names
            // already registered are silently ignored, so the first stream added under a name
            // wins.
            if(source == null
                || String.IsNullOrEmpty(source.FileFullName)
                || !(source is IPreloaded)
                || sources.ContainsKey(source.FileFullName))
                return;

            lock (sources)
                sources.Add(source.FileFullName, source);
            // Subscribed only for accepted streams; Dispose unsubscribes all of them.
            source.Error += Source_Error;
        }

        private void Source_Error(object sender, FrameStreamErrorArgs e)
        {
            // The sender must be a FrameStream, otherwise this cast throws inside the stream's
            // error event.
            var errorSource = (FrameStream)sender;
            Predicate<Exception> isCorrupted = item => item is TmpFileStreamOpenException;
            // A file counts as corrupted when GeneralExtensions.CheckInnerException finds a
            // TmpFileStreamOpenException for the error; any other error is only forwarded.
            if(global::GeneralExtensions.CheckInnerException(e.Error, isCorrupted))
            {
                RegisterCorruptedSource(errorSource.FileFullName);
            }
            OnError(new ErrorArgs(errorSource, e));
        }

        private void RegisterCorruptedSource(string fileName)
        {
            bool fileHasBeenCorrupted = false;
            if (!string.IsNullOrEmpty(fileName))
                lock (corruptedSources)
                    if (!corruptedSources.Contains(fileName))
                    {
                        fileHasBeenCorrupted = true;
                        corruptedSources.Add(fileName);
                    }
            // Logs only the first time a name is registered, so repeated errors from the same file
            // produce one log entry.
            if (fileHasBeenCorrupted)
                log.Error(string.Format(Messages.Log_CorruptedFileDetected, fileName));
        }

        public bool IsLoadRequired(string fileName)
        {
            // Returns true only for a registered file that is not loaded, not loading and not
            // corrupted; an unknown name gives false. The two locks are taken in the same order as
            // in Load and BeginLoad: loadingSources, then corruptedSources.
            bool isLoadRequired = true;

            lock (loadingSources)
            {
                isLoadRequired = !loadingSources.ContainsKey(fileName);
                if (isLoadRequired)
                    lock (corruptedSources)
                        isLoadRequired = !corruptedSources.Contains(fileName);
            }
            if (isLoadRequired)
                lock (sources)
                {
                    isLoadRequired = sources.ContainsKey(fileName) && !((IPreloaded)sources[fileName]).IsLoaded;
                }
            return isLoadRequired;
        }

        /// <summary>
        /// Terminates current preloading downloads if needed. Begin load specified file if it is not loaded or load is not in progress
        /// </summary>
        /// <param name="fileName">File name to load</param>
        public void Load(String fileName, PreloadPriority priority = PreloadPriority.High)
        {
            // Unknown names are ignored.
            if (!sources.ContainsKey(fileName))
                return;

            // If this file is already the anchor and still loading, RisePriority only adjusts
            // priorities and no reload or termination happens.
            if (RisePriority(fileName, priority))
                return;

            Load(priority, fileName);
        }

        public void Load(DateTime startTime, PreloadPriority priority)
        {
            IEnumerable<IFrameStream> startedSources = null;
            // Descending mode picks the newest file starting at or before startTime. Ascending
            // mode takes any file starting at or after startTime in the dictionary's enumeration
            // order. For example, with files starting at 10:00 and 11:00 and startTime 10:30,
            // descending picks the 10:00 file.
            if(IsSortFilesDescending)
                startedSources = from source in sources.Values
                              where startTime.CompareTo(source.FirstFrameTime) >= 0
                              orderby source.FirstFrameTime descending
                              select source;
            else
                startedSources = from source in sources.Values
                              where startTime.CompareTo(source.FirstFrameTime) <= 0
                              select source;

            if (startedSources == null || startedSources.Count() == 0)
                return;

            IFrameStream startedSource = startedSources.First();

            if(startedSource != null)
            {
                if (!sources.ContainsKey(startedSource.FileFullName))
                    return;

                if (RisePriority(startedSource.FileFullName, priority))
                    return;

                Load(priority, startedSource.FileFullName);
            }
        }

        private void Load(PreloadPriority priority, String fileName)
        {
            List<string> nextSourceList = null;
            try
            {
                // A file already loading or marked corrupted leaves all current loads untouched.
                lock (loadingSources)
                {
                    lock (corruptedSources)
                        if(loadingSources.ContainsKey(fileName) || corruptedSources.Contains(fileName))
                            return;
                }

                var unloadedSources = new Dictionary<string, PreloadPriority>();

                bool isLoadRequired = IsLoadRequired(fileName);

                // In parallel mode the anchor takes one slot and the rest go to following files,
                // e.g. max 2 with the anchor unloaded gives 1. In single mode a following file is
                // looked for only when the anchor needs no load.
                int nextUnloadedSourcesCount = IsParallelLoadSupperted ? maxParallelLoadCount - (isLoadRequired ? 1 : 0) : (isLoadRequired ? 0 : 1);
                // withoutDownloads is true so files already loading are included; they form the
                // set of loads to keep.
                nextSourceList = GetNextUnloadedSources(fileName, nextUnloadedSourcesCount, priority, true);

                lock (loadingSources)
                    foreach (var loadingSource in loadingSources)
                        if (nextSourceList == null || !nextSourceList.Contains(loadingSource.Key))
                            if (loadingSource.Value <= priority)
                                unloadedSources.Add(loadingSource.Key, loadingSource.Value);

                foreach (var unloadedSource in unloadedSources)
                {
                    IPreloaded source = null;

                    lock (sources)
                        if (sources.ContainsKey(unloadedSource.Key))
                            source = (IPreloaded)sources[unloadedSource.Key];
                    lock (loadingSources)
                        loadingSources.Remove(unloadedSource.Key);

                    if (source != null)
                    {
                        // The handler is detached and the entry removed before EndLoad, so
                        // preloaded_OnLoadComplete does not start new preloading for a terminated
                        // load.
                        source.LoadComplete -= preloaded_OnLoadComplete;
                        source.EndLoad(0);
                    }

                    if (log.IsDebugEnabled)
                    {
                        string namePriorityPattern = Messages.Log_NamePriorityPattern;
                        log.Debug(string.Format(Messages.Log_PreloadPoolLoadForcedTermination,
                            string.Format(namePriorityPattern, unloadedSource.Key, unloadedSource.Value),
                                string.Format(namePriorityPattern, fileName, priority), PoolName));
                    }
                }

                // The anchor moves only when a load is actually started; a request for an
                // already-loaded file keeps the previous anchor.
                if (isLoadRequired && loadingSources.Count < maxParallelLoadCount)
                {
                    initialLoadingFileName = fileName;
                    BeginLoad(initialLoadingFileName, priority);
                }
                if (loadingSources.Count < maxParallelLoadCount)
                {
                    // Follow-up files are never preloaded above Normal, so a High request yields
                    // High for the anchor and Normal for what follows.
                    StartPreloading((int)priority > (int)PreloadPriority.Normal ? PreloadPriority.Normal : priority);
                };

                // PreloadEnded for terminated loads is raised only after the new loads have begun.
                foreach (var unloadedSource in unloadedSources)
                {
                    PreloadStatusChangedArgs args = null;
                    lock (sources)
                        if (sources.ContainsKey(unloadedSource.Key))
                            args = new PreloadStatusChangedArgs(sources[unloadedSource.Key], null, unloadedSource.Value);
                    if (args != null)
                        OnPreloadEnded(args);
                }
            }
            catch (Exception ex)
            {
                string nextSourceFileNames = "";
                if (nextSourceList != null && nextSourceList.Count > 0)
                {
                    foreach (var source in nextSourceList)
                    {
                        nextSourceFileNames += source + " ";
                    }
                }
                // Any failure is rethrown wrapped, carrying the pool name, anchor, space-separated
                // next file names and priority.
                throw new PreloadedPoolPreloadingException(PoolName, initialLoadingFileName, nextSourceFileNames, priority.ToString(), ex);
            }
        }

        /// <summary>
        /// Returns true when the call needs no further work, i.e. fileName is the current anchor
        /// and is still loading. A higher request raises the anchor to that priority and lifts
        /// every other loading file below Normal up to Normal; for example, anchor Normal plus a
        /// Low preload, requested High, becomes High and Normal. A non-anchor or finished file
        /// returns false so a full Load runs.
        /// </summary>
        private bool RisePriority(string fileName, PreloadPriority priority)
        {
            // исключая ошибку перетирания loadingSource по fileName при быстрой перемотке назад
            if(initialLoadingFileName == fileName)
            {
                lock (loadingSources)
                {
                    if (!loadingSources.ContainsKey(fileName))
                        return false;
                    if (priority <= loadingSources[fileName])
                        return true;
                    foreach (var loadingSourcesKey in loadingSources.Keys.ToList())
                    {
                        if (loadingSourcesKey == fileName)
                            loadingSources[loadingSourcesKey] = priority;
                        else if (loadingSources[loadingSourcesKey] < PreloadPriority.Normal)
                            loadingSources[loadingSourcesKey] = PreloadPriority.Normal;
                    }
                }
                return true;
            }
            return false;
        }

        private void BeginLoad(String fileName, PreloadPriority priority)
        {
            // After Dispose this returns at once and no event is raised.
            if (isDisposed)
                return;
            try
            {
                if (!sources.ContainsKey(fileName))
                    return;

                lock (loadingSources)
                {
                    lock (corruptedSources)
                        if(loadingSources.ContainsKey(fileName) || corruptedSources.Contains(fileName))
                            return;
                }

                IPreloaded source = sources[fileName] as IPreloaded;
                // Subscribed before IPreloaded.BeginLoad so a completion reported during that call
                // still reaches the pool.
                source.LoadComplete += new LoadCompleteDelegate(preloaded_OnLoadComplete);

                lock (loadingSources)
                {
                    if (!loadingSources.ContainsKey(fileName))
                        loadingSources.Add(fileName, priority);
                }

                try
                {
                    source.BeginLoad();
                }
                catch
                {
                    // The entry is removed so the file can be retried, and the rethrow is caught
                    // below, which publishes it instead of letting it reach the caller.
                    lock (loadingSources)
                        loadingSources.Remove(fileName);
                    throw;
                }

                IEnumerable<IFrameStream> nextSources = null;
                // The next file is taken only to fill PreloadStarted's NextFrameStream; it uses
                // the same name ordering as GetNextUnloadedSources.
                if(IsSortFilesDescending)
                    nextSources = from source_ in sources.Values
                                      where fileName.CompareTo(source_.FileFullName) > 0
                                      orderby source_.FileFullName descending
                                      select source_;
                else
                    nextSources = from source_ in sources.Values
                                      where fileName.CompareTo(source_.FileFullName) < 0
                                      select source_;

                PreloadStatusChangedArgs args = null;
                lock (sources)
                    if (sources.ContainsKey(fileName))
                        args = new PreloadStatusChangedArgs(sources[fileName],
                                (nextSources.Count() > 0 ? nextSources.First() : null)
                            , priority);
                if (args != null)
                    OnPreloadStarted(args);
                if (log.IsDebugEnabled)
                {
                    string namePriorityPattern = Messages.Log_NamePriorityPattern;
                    log.DebugFormat(Messages.Log_PreloadPoolLoadInit, string.Format(namePriorityPattern, fileName, priority), PoolName);
                }
            }
            catch (Exception ex)
            {
                // Failures are reported through ExceptionManager and never propagate, so Load and
                // StartPreloading continue with the remaining files.
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(
                    new PreloadedPoolBeginLoadFileException(fileName, PoolName, priority.ToString(), ex));
            }
        }
        /// <summary>
        /// Fills free load slots with unloaded files that follow the anchor.
        /// </summary>
        private void StartPreloading(PreloadPriority priority)
        {
            if(isDisposed || String.IsNullOrEmpty(initialLoadingFileName))
                return;

            List<string> sourceList = null;
            // Parallel mode uses every free slot, e.g. max 2 with 1 loading gives 1; single mode
            // starts one file only when nothing is loading.
            int nextUnloadedSourcesCount = IsParallelLoadSupperted ? maxParallelLoadCount - loadingSources.Count : (1 - loadingSources.Count > 0 ? 1 - loadingSources.Count : 0);
            lock (loadingSources)
            {
                // withoutDownloads is false so files already loading are skipped.
                sourceList = GetNextUnloadedSources(initialLoadingFileName, nextUnloadedSourcesCount, priority);
            }
            if (sourceList != null)
                foreach (string fileName in sourceList)
                    BeginLoad(fileName, priority);
        }

        /// <summary>
        /// Runs for each load that was not forcibly terminated; it frees the slot and chains the
        /// next preload.
        /// </summary>
        private void preloaded_OnLoadComplete(object sender, LoadCompleteEventArgs args)
        {
            IFrameStream source = null;
            lock (sources)
                if (sources.ContainsKey(args.FileName))
                {
                    source = sources[args.FileName];
                    ((IPreloaded)source).LoadComplete -= preloaded_OnLoadComplete;
                }

            bool isLoadingSourceRemoved = false;
            PreloadPriority sourcePriority = PreloadPriority.None;
            lock (loadingSources)
            {
                if (loadingSources.ContainsKey(args.FileName))
                {
                    sourcePriority = loadingSources[args.FileName];
                    // If the entry is already gone, e.g. after termination, nothing below runs, so
                    // no duplicate PreloadEnded is raised.
                    isLoadingSourceRemoved = loadingSources.Remove(args.FileName);
                }
            }
            if (isLoadingSourceRemoved)
            {
                if (log.IsDebugEnabled && !args.IsLoggingDone)
                {
                    string loadedFileName = string.Format(Messages.Log_NamePriorityPattern, args.FileName, sourcePriority);
                    // Equal byte counts are logged as a full load, a partial nonzero count as an
                    // early end, and zero bytes are not logged.
                    if (args.DownloadedBytes == args.TotalBytes)
                        log.Debug(string.Format(Messages.Log_FileLoadSuccessful, loadedFileName, args.TotalBytes, PoolName));
                    else if (args.DownloadedBytes > 0)
                        log.Debug(string.Format(Messages.Log_FileLoadTermination,
                            loadedFileName, args.DownloadedBytes, args.TotalBytes, PoolName));
                }

                // Completion of a Low load does not trigger more preloading, which stops
                // Low-priority chains after one step.
                if (sourcePriority != PreloadPriority.Low)
                    StartPreloading(PreloadPriority.Normal);
                if (source != null)
                    OnPreloadEnded(new PreloadStatusChangedArgs(source, null, sourcePriority));
            }
        }

        /// <summary>
        /// Returns up to count names of unloaded, non-corrupted files after fileName in name order,
        /// or null when count is 0 or less or none qualify. Callers hold the loadingSources lock or
        /// pass withoutDownloads as true; with withoutDownloads false, files already loading are
        /// excluded.
        /// </summary>
        private List<string> GetNextUnloadedSources(string fileName, int count, PreloadPriority priority, bool withoutDownloads = false)
        {
            List<string> unloadedSourceList = null;
            if (count > 0)
            {
                lock (sources)
                {
                    IEnumerable<IFrameStream> beforeSources = null;
                    if(IsSortFilesDescending)
                        beforeSources = from preloadedSource in sources.Values
                                        where fileName.CompareTo(preloadedSource.FileFullName) > 0
                                        orderby preloadedSource.FileFullName descending
                                        select preloadedSource;
                    else
                        beforeSources = from preloadedSource in sources.Values
                                        where fileName.CompareTo(preloadedSource.FileFullName) < 0
                                        select preloadedSource;
                    if (beforeSources != null)
                    {
                        int loadingSourseCount = 0;
                        foreach (IFrameStream source in beforeSources)
                        {
                            // Above Low, examination stops after preloadedSourcesCount files, so
                            // only the file right after fileName can be returned; Low and None
                            // scan all following files.
                            if (priority > PreloadPriority.Low && loadingSourseCount >= preloadedSourcesCount)
                                break;
                            
                            bool isCorrupted;
                            lock (corruptedSources)
                                isCorrupted = corruptedSources.Contains(source.FileFullName);
                            if (!((IPreloaded)source).IsLoaded
                                && !isCorrupted
                                )
                            {
                                if (withoutDownloads
                                    || !loadingSources.ContainsKey(source.FileFullName)
                                )
                                {
                                    if (unloadedSourceList == null)
                                        unloadedSourceList = new List<string>(1);
                                    unloadedSourceList.Add(source.FileFullName);
                                    // Single mode never returns more than one name.
                                    if (!IsParallelLoadSupperted)
                                        break;
                                    if (unloadedSourceList.Count == count)
                                        break;
                                }
                            }
                            // The counter rises for every file examined, loaded or not; so at
                            // Normal, if the next file is already loaded, the loop stops and null
                            // is returned.
                            loadingSourseCount++;
                        }

                    }
                }
            }
            return unloadedSourceList;
        }

        public void Dispose()
        {
            // Set first so loads that complete during disposal do not start new preloading.
            isDisposed = true;
            lock (loadingSources)
            {
                foreach (var kvp in loadingSources)
                {
                    // Errors while ending a load are swallowed so the remaining loads still get
                    // ended and PreloadEnded.
                    try
                    {
                        IFrameStream source = null;
                        lock (sources)
                            if (sources.ContainsKey(kvp.Key))
                                source = sources[kvp.Key];
                        if (source != null)
                        {
                            ((IPreloaded)source).LoadComplete -= preloaded_OnLoadComplete;
                            ((IPreloaded)source).EndLoad(0);
                            OnPreloadEnded(new PreloadStatusChangedArgs(source, null, kvp.Value));
                        }
                    }
                    catch
                    {
                    }

                }
            }
            // Unsubscribes error handlers before clearing, so registered streams stop reporting
            // into this pool.
            lock (sources)
                foreach (var source in sources.Values)
                    source.Error -= Source_Error;
            lock (sources)
                sources.Clear();
        }


        #region Nested Types
        public class PreloadStatusChangedArgs : EventArgs
        {
            public IFrameStream FrameStream { get; private set; }
            public IFrameStream NextFrameStream { get; private set; }
            public PreloadPriority Priority { get; private set; }
            public PreloadStatusChangedArgs(IFrameStream frameStream, IFrameStream nextFrameStream, PreloadPriority priority)
            {
                FrameStream = frameStream;
                NextFrameStream = nextFrameStream;
                Priority = priority;
            }
        }

        public class ErrorArgs : EventArgs
        {
            public FrameStream ErrorSource { get; private set; }
            public EventArgs InnerErrorArgs { get; private set; }
            public ErrorArgs(FrameStream errorSource, EventArgs innerErrorArgs)
            {
                ErrorSource = errorSource;
                InnerErrorArgs = innerErrorArgs;
            }
        }

        /// <summary>
        /// Values are compared numerically, so Low &lt; Normal &lt; Sync &lt; High. Load terminates
        /// in-progress loads whose value is at or below the request.
        /// </summary>
        public enum PreloadPriority : int
        {
            None = 0,
            Low = 1,
            Normal = 100,
            Sync = 10000,
            High = 1000000
        }
        #endregion // Nested Types
    }
}
