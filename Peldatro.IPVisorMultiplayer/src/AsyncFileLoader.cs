/*
 * Runs record searches on cameras in background threads and reports their progress and their
 * combined results through two events. StartTask stores the requests and groups them by camera MAC
 * address, so that requests for the same camera run one after another on one thread. Each group is
 * an AsyncFileLoaderTaskItem keyed by its thread in curTask. PerformTask calls GetFrameStreams for
 * each request in its group, forwards camera progress through Progress and fills the result entry
 * for that request. A separate checker thread waits on every group's IsCompleateAwait event,
 * collects the results, clears the shared state and isBusy, and then raises Complete. ReleaseTask
 * sets those events early, so Complete fires before slow cameras answer.
 */
using System;
using System.Collections.Generic;
using Peldatro.Camera;
using VideoSource;
using System.Threading;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.IO;
using System.Data;
using Peldatro.RecordFileStreamBase;
using Peldatro.ApplicationEnviroment;


namespace Peldatro.IPVisorMultiplayer
{
    /// <summary>
    /// Only one instance exists, obtained through Instance, so every caller shares one search at a
    /// time. isBusy turns away a second StartTask until the current one completes.
    /// </summary>
    public class AsyncFileLoader
    {
        #region Fields

        /// <summary>
        /// Set to true by StartTask and set back to false by CheckComplete once every group has
        /// signalled.
        /// </summary>
        private bool isBusy = false;
        /// <summary>
        /// Возвращает состояние занятости получателя файлов
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
        }

        /// <summary>
        /// Waits for all groups of the current search and raises Complete. A new thread is created
        /// for each StartTask.
        /// </summary>
        private Thread isCompleateCheckerThread = null;
        private static AsyncFileLoader instance;

        public static AsyncFileLoader Instance
        {
            get
            {
                // Created on first access. The private constructor makes this the only way to get
                // an instance.
                if (instance == null)
                {
                    instance = new AsyncFileLoader();
                }

                return instance;
            }
        }

        /// <summary>
        /// Holds the same list object that was passed to StartTask, not a copy. CompareTasks
        /// compares against it, and the Clear in CheckComplete therefore empties the caller's own
        /// list.
        /// </summary>
        private List<SearchRecordRequest> sourceTask = new List<SearchRecordRequest>();

        /// <summary>
        /// One entry per distinct camera MAC address in the current search. Each thread runs
        /// PerformTask on its item. The table is emptied in CheckComplete.
        /// </summary>
        private Dictionary<Thread, AsyncFileLoaderTaskItem> curTask = new Dictionary<Thread, AsyncFileLoaderTaskItem>();

        #endregion

        #region Events

        private  ProgressHandler progress;
        /// <summary>
        /// Событие "Прогресс поиска при помощи не синхронизирующего получателя файлов"
        /// </summary>
        public event ProgressHandler Progress
        {
            // Removing before adding means that subscribing the same handler twice leaves a single
            // entry. For example, two `new ProgressHandler(fileLoader_Progress)` on one controller
            // compare equal by target and method.
            add
            {
                lock(this)
                {
                    progress -= value;
                    progress += value;
                }
            }
            remove
            {
                lock (this)
                    progress -= value;
            }
        }
        /// <summary>
        /// Runs on the worker thread of the camera that reported. Each subscriber is invoked
        /// separately, so an exception from one is published and the rest still run. Exceptions
        /// thrown through MethodInfo.Invoke arrive wrapped in a TargetInvocationException.
        /// </summary>
        private void OnProgress(AsyncFileLoader sender,AsyncFileLoaderProgressArgs args)
        {
            if( progress != null)
            {
                // Worker threads that read the same delegate instance deliver their progress one
                // at a time.
                lock (progress)
                {
                    foreach (Delegate handler in progress.GetInvocationList())
                    {
                        try
                        {
                            object[] _args = { sender, args };
                            handler.Method.Invoke(handler.Target, _args);
                        }
                        catch (ThreadAbortException)
                        {
                        }
                        catch (Exception ex)
                        {
                            // When args or its camera is null, the published exception carries an
                            // empty ConString.
                            ExceptionManager.Publish(new AsyncFileLoaderProgressSubscriberException((args!= null && args.Camera != null? args.Camera.conString: new ConString()),handler.Method.Name, ex));
                        }
                    }
                }
            }
        }

        private  CompleteHandler complete;
        /// <summary>
        /// Событие "Поиск по файлам синхронно завершен"
        /// </summary>
        public event CompleteHandler Complete
        {
            add
            {
                lock (this)
                {
                    complete -= value;
                    complete += value;
                }
            }
            remove
            {
                lock (this)
                    complete -= value;
            }
        }
        /// <summary>
        /// Raised on the checker thread. Subscribers are invoked one by one, as in OnProgress, but
        /// without a lock.
        /// </summary>
        private void OnComplete(AsyncFileLoader sender, List<CameraRecordList> args)
        {
            if (complete != null)
            {
               foreach(Delegate handler in complete.GetInvocationList())
               {
                   try
                   {
                       object[] _args = { sender, args };
                       handler.Method.Invoke(handler.Target, _args);
                   }
                   catch (ThreadAbortException)
                   {
                   }
                   catch (Exception ex)
                   {
                        ExceptionManager.Publish(new AsyncFileLoaderCompleteSubscriberException( handler.Method.Name, ex));
                   }
               }

            }
        }
        #endregion

        #region Constructor
        private AsyncFileLoader()
        {}
        #endregion
        
        #region Methods

        /// <summary>
        /// Запускает задачу синхронного поиска записей на камерах
        /// </summary>
        /// <param name="task">Задачи на поиск записей.</param>
        /// <returns></returns>
        public bool StartTask(List<SearchRecordRequest> task)
        {
            if (isBusy || task == null || task.Count == 0)
                return false;

            try
            {
                isBusy = true;
                sourceTask = task;

                PrepareTasks(task);

                // The checker copies the wait handles from curTask as soon as it runs.
                // PrepareTasks has already filled the table, so every group is included even
                // though no worker has started yet.
                isCompleateCheckerThread = new Thread(this.CheckComplete);
                isCompleateCheckerThread.IsBackground = true;
                isCompleateCheckerThread.Name = "Complete search operation CheckThread";
                isCompleateCheckerThread.Start();

                // Workers start only after the checker thread, each running PerformTask for its
                // own group.
                foreach(Thread thr in curTask.Keys)
                {
                    thr.Start();
                }                

                return true;
            }
            catch (Exception ex)
            {
                throw new AsyncFileLoaderStartTasksException(ex);
            }
        }

        /// <summary>
        /// Сбрасывет операции поиска (работает когда получатели будут, наконец, доступны и вернут 
        /// какие либо результаты)
        /// </summary>
        public void ReleaseTask()
        {
            if (curTask == null)
                return;
            
            lock (curTask)
            foreach (AsyncFileLoaderTaskItem task in curTask.Values)
            {
                if (task != null)
                {
                    task.CompleteRequired = true;
                    task.IsCompleateAwait.Set();
                }
            }
        }


        /// <summary>
        /// Groups requests by camera. For example, A (camera 1, records), B (camera 2) and C
        /// (camera 1, snapshots) give two threads: one runs {A, C}, the other runs {B}. The first
        /// request of a group gets an empty stream list and an empty DataTable; later requests get
        /// nulls, which the progress handler creates when the first file arrives.
        /// </summary>
        private void PrepareTasks(List<SearchRecordRequest> task)
        {
            try
            {
                // Анализируем список запросов на поиск записей. Если несколько запросов относятся к одной
                // камере, то они должны выполняться последовательно во избежание перегрузок. Поэтому для них
                // определяется единый поток выполнения
                foreach (SearchRecordRequest currentRequest in task)
                {
                    AsyncFileLoaderTaskItem curTaskItem = null;
                    foreach (AsyncFileLoaderTaskItem asyncTask in curTask.Values)
                    {    
                        foreach (SearchRecordRequest requested in asyncTask.RequestList)
                        {
                            // The match is searched among requests already grouped in this same
                            // call, because curTask starts empty for each StartTask.
                            if ( ToolsClass.CompareMac( requested.Camera.MacAddress, currentRequest.Camera.MacAddress) )
                            {
                                curTaskItem = asyncTask;
                                break;
                            }
                        }
                        if (curTaskItem != null)
                            break;
                    }

                    if (curTaskItem != null)
                    {
                        curTaskItem.RequestList.Add(currentRequest);
                        // ResultList and RequestList grow together, so result i always belongs to
                        // request i.
                        curTaskItem.ResultList.Add(new CameraRecordList(currentRequest.Camera, null, null, null));
                    }
                    else
                    {
                        AsyncFileLoaderTaskItem newTaskItem = new AsyncFileLoaderTaskItem();
                        newTaskItem.RequestList.Add(currentRequest);
                        newTaskItem.ResultList.Add(new CameraRecordList(currentRequest.Camera, new List<FrameStream>(), new System.Data.DataTable(), null));
                        // newTaskItem is declared inside the loop, so each thread's closure
                        // captures its own item.
                        Thread thr = new Thread(() =>
                            {
                                this.PerformTask(newTaskItem);
                            }
                            );
                        thr.IsBackground = true;
                        // The thread name uses the address and channel of the first request in the
                        // group.
                        thr.Name = "Get record list for device " + currentRequest.Camera.conString.ip + "_" + currentRequest.Camera.conString.channel.ToString();

                        curTask.Add(thr, newTaskItem);
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                throw new AsyncFileLoaderPrepareTasksException(ex);
            }
        }

        private void PerformTask(AsyncFileLoaderTaskItem workParams)
        {
            // Worker threads take the application culture, so that formatting matches the UI
            // thread.
            Thread.CurrentThread.CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            Thread.CurrentThread.CurrentUICulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            if( workParams != null )
            {
                #region Обработчик события получения файлов из камеры

                // One handler serves every request of the group. It is subscribed only around each
                // GetFrameStreams call.
                GetFrameStreamsInProgressHandler progressHandler = delegate(IAMCamera sender, GetFrameStreamsInProgressArgs args)
                {
                    // After ReleaseTask, progress is neither reported nor stored, because the
                    // results have already been handed out.
                    if (workParams.CompleteRequired)
                    {
                        return;
                    }
                    
                    // Отражаем прогресс поиска записи на конкретной камере
                    AsyncFileLoaderProgressArgs progressArgs = new AsyncFileLoaderProgressArgs();
                    progressArgs.Camera = sender;
                    progressArgs.CameraInProgressArgs = args;
                    this.OnProgress(this, progressArgs);

                    // обновляем результаты по записям камер
                    // Так как теоретически могут быть несколько запросов к одной камере, то попытаемся отыскать такой
                    for(int i=0;i< workParams.ResultList.Count;i++)
                    {
                        CameraRecordList result = workParams.ResultList[i];
                        SearchRecordRequest req = workParams.RequestList[i];

                        // Progress that carries no file, such as the zero-count report sent after
                        // an empty search, only updates the UI and leaves the results unchanged.
                        if (result.Camera == sender &&
                            args != null && args.FileContent != null && args.IsSnapshot == (req.RecordsType == StorageType.StorageOnDeviceSnapShot))
                        {
                            if (result.Streams == null)
                                result.Streams = new List<FrameStream>();

                            result.Streams.Add(args.FileContent);

                            if (result.Description == null)
                                result.Description = new DataTable();
                            // The columns are created once, when the first file arrives for this
                            // entry. Later rows are imported into that schema.
                            if (result.Description.Columns.Count == 0)
                            {
                                result.Description.Columns.Add("TIMETAG", typeof(DateTime));
                                result.Description.Columns.Add("DESTINATION");
                                result.Description.Columns.Add("FILENAME");
                                result.Description.Columns.Add("FILESIZE", typeof(Int32));
                                result.Description.Columns.Add("DEVICEIP");
                                result.Description.Columns.Add("DEVICETYPE");
                                result.Description.Columns.Add("MOTIONDETECTION", typeof(Int16));
                                result.Description.Columns.Add("CLOSE_TIMETAG", typeof(DateTime));
                                result.Description.Columns.Add("CHANNEL", typeof(Int16));
                            }
                            result.Description.ImportRow(args.FileInfo);
                            break;
                        }
                    }
                };

                #endregion

                // Requests of one group run strictly one after another on this thread, which keeps
                // a single camera to one search at a time.
                foreach (SearchRecordRequest request in workParams.RequestList)
                {
                    List<FrameStream> framestreams = null;
                    DataTable descriptionTable = null;
                    try
                    {
                        // Subscribed before the call, so that files reported while GetFrameStreams
                        // runs are seen. The finally block unsubscribes the handler.
                        request.Camera.GetFrameStreamsInProgress += progressHandler;

                        bool isSnapshot = (request.RecordsType == StorageType.StorageOnDeviceSnapShot);
                        framestreams = request.Camera.GetFrameStreams(request.Interval, out descriptionTable, isSnapshot);
                        // When nothing is found, a progress with zero and no file is sent. Its
                        // CameraInProgressArgs is not null, so the controller shows 0 for this
                        // camera instead of an error.
                        if (framestreams == null || framestreams.Count == 0  || descriptionTable == null)
                        {
                            progressHandler(request.Camera, new GetFrameStreamsInProgressArgs(0, null, null, isSnapshot));
                        }
                    }
                    catch (ThreadAbortException)
                    {
                    }
                    catch (Exception ex)
                    {
                        // CompleteRequired is set only by ReleaseTask, which has already signalled
                        // IsCompleateAwait. Returning here therefore does not leave CheckComplete
                        // waiting.
                        if (workParams.CompleteRequired)
                        {
                            return;
                        }

                        #region if error, update exception and invoke event

                        // Установка информации об ошибке
                        workParams.ResultList[workParams.RequestList.IndexOf(request)].SearchException = ex;
                        // Сообщения пользователю об ошибке
                        AsyncFileLoaderProgressArgs cameraProgressArgs = new AsyncFileLoaderProgressArgs();
                        cameraProgressArgs.Camera = request.Camera;
                        cameraProgressArgs.CameraInProgressArgs = null;
                        // A null CameraInProgressArgs together with SearchError is what the
                        // controller reads as a failed camera.
                        cameraProgressArgs.SearchError = ex;
                        
                        OnProgress(this, cameraProgressArgs);

                        #endregion
                    }
                    finally
                    {
                        #region Updating records and event unsubscription

                        // обновляем результаты по записям камер
                        // The values returned by GetFrameStreams replace whatever the progress
                        // handler accumulated. After an exception both are null. After ReleaseTask
                        // the results have already been handed out and are left as they were.
                        if (!workParams.CompleteRequired)
                        {
                            workParams.ResultList[workParams.RequestList.IndexOf(request)].Streams = framestreams;
                            workParams.ResultList[workParams.RequestList.IndexOf(request)].Description = descriptionTable;
                        }

                        request.Camera.GetFrameStreamsInProgress -= progressHandler;
                        #endregion
                    }
                }

                // Signalled only after every request in the group has finished, whether it
                // succeeded or failed.
                workParams.IsCompleateAwait.Set();
            }
        }

        /// <summary>
        /// Runs on the checker thread. The handles are copied under the lock, and then the thread
        /// blocks until every group is done or ReleaseTask signals them all. WaitHandle.WaitAll
        /// accepts at most 64 handles, so a search can cover at most 64 distinct cameras.
        /// </summary>
        private void CheckComplete()
        {
            Thread.CurrentThread.CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            Thread.CurrentThread.CurrentUICulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;

            ManualResetEvent[] mr = null;
            List<CameraRecordList> results;
            lock (curTask)
            {
                mr = new ManualResetEvent[curTask.Count];
                int i = 0;
                foreach (AsyncFileLoaderTaskItem loaderTask in curTask.Values)
                {
                    mr[i] = loaderTask.IsCompleateAwait;
                    ++i;
                }
            }
            // Array covariance lets the ManualResetEvent array pass as a WaitHandle array without
            // copying.
            WaitHandle[] targetHandle = (WaitHandle[])mr;
            WaitHandle.WaitAll(targetHandle);

            // Results are read before curTask is cleared, because GetCurrentOperationResult reads
            // them from that table.
            results = this.GetCurrentOperationResult();
            // isBusy is cleared before Complete is raised, so a Complete handler can start a new
            // search. The controller relies on this when it waits for a previous search.
            isBusy = false;

            // under the lock: the first signal of ReleaseTask wakes this thread while it still walks the table
            if(curTask != null)
                lock (curTask) curTask.Clear();

            if(sourceTask != null)
                sourceTask.Clear();

            this.OnComplete(this, results);
        }

        
        /// <summary>
        /// Сравнение переданного в параметрах задания на получение данных с текущим. 
        /// Если необходимо получить тот же список записей то возвращается true, иначе - false
        /// </summary>
        /// <returns>Результат сравнения.</returns>
        public bool CompareTasks(List<SearchRecordRequest> newTask)
        {
            bool result = true;

            if (this.sourceTask == null || newTask == null)
                return object.Equals(this.sourceTask, newTask);

            foreach (SearchRecordRequest task in this.sourceTask)
            {
                bool isTaskFound = false;
                foreach (SearchRecordRequest targetTask in newTask)
                {
                     if (VideoSource.ToolsClass.CompareMac(task.Camera.MacAddress, targetTask.Camera.MacAddress) &&
                        task.Camera.conString.channel == targetTask.Camera.conString.channel &&
                        new TimeSpanBoundComparer().Compare(task.Interval, targetTask.Interval) == 0 &&
                        task.RecordsType == targetTask.RecordsType)
                    {
                        isTaskFound = true;
                        break;
                    }
                }

                if (!isTaskFound)
                    result = false;
            }

            return result;
        }


        ///// <summary>
        ///// Enter point for the getting search results from all tasks.
        ///// </summary>
        ///// <returns>List of results objects</returns>
        public List<CameraRecordList> GetCurrentOperationResult()
        {
            List<CameraRecordList> results = new List<CameraRecordList>();

            lock (curTask)
            {
                foreach (AsyncFileLoaderTaskItem item in curTask.Values)
                {
                    results.AddRange(item.ResultList);
                }
            }

            return results;
        } 
        #endregion
    }
}
