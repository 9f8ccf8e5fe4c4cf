/*
 * Connects the shared AsyncFileLoader to a progress form, so the loader never touches the form
 * directly. The controller subscribes to Progress and Complete, moves each update onto the form's
 * UI thread with Invoke, keeps one grid row per camera and record kind, and counts elapsed
 * seconds. If the loader is already running the same search, the controller attaches to it and
 * replays the current counts. If the loader is busy with a different search, it waits for that
 * search's Complete and then starts its own. The operationInProgress event serializes progress
 * handling, completion and EndTask, and isWaitingForClose marks closing: after that point the
 * handlers detach or close the form instead of updating it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using Peldatro.Camera;
using Peldatro.RecordFileStreamBase;

namespace Peldatro.IPVisorMultiplayer
{
    /// <summary>
    /// Reased in asynchronous work on __AsyncFileLoadProgressForm__. 
    /// Used for the searching process control with no effect on the Multiplayer form, has no side effects.
    /// </summary>
    public class AsyncFileLoaderController
    {
        IAsyncFileLoaderProgressForm progressForm = null;
        List<SearchRecordRequest> searchTaskList = null;

        /// <summary>
        /// A WinForms timer, so Tick runs on the UI thread.
        /// </summary>
        private System.Windows.Forms.Timer timeElapsedTimer = new System.Windows.Forms.Timer();
        private TimeSpan elapsedTime = new TimeSpan(0, 0, 0);
        private bool isHaveErrors = false;
        /// <summary>
        /// True while this controller waits for another search to finish before starting its own.
        /// </summary>
        private bool isWaitingPrevious = false;
        public bool IsComplete { get; private set; }

        /// <summary>
        /// Starts signalled. A progress update holds it while it writes to the grid. Completion
        /// waits for it while pumping messages. EndTask tests it without waiting to decide whether
        /// the form may close now.
        /// </summary>
        AutoResetEvent operationInProgress = new AutoResetEvent(true);
        private bool isWaitingForClose = false;
        /// <summary>
        /// Replaced by the loader's results on completion, or by partial results in EndTask.
        /// </summary>
        private List<CameraRecordList> foundRecords = new List<CameraRecordList>();
        public List<CameraRecordList> FoundRecords
        {
            get { return foundRecords; }
        }

        AsyncFileLoader fileLoader = null;

        /// <summary>
        /// AsyncFileLoadController - class constructor.
        /// </summary>
        /// <param name="reportProgressForm">FormProgress link</param>
        /// <param name="searchTaskList">List of the camera records of specific time</param>
        public AsyncFileLoaderController(IAsyncFileLoaderProgressForm reportProgressForm, List<SearchRecordRequest> searchTaskList)
        {
            // Both checks throw ArgumentException with the parameter name as the message.
            if (reportProgressForm == null)
                throw new ArgumentException("reportProgressForm");
            if (searchTaskList == null || searchTaskList.Count == 0)
                throw new ArgumentException("searchTaskList");

            // Every controller works with the same loader instance.
            fileLoader = AsyncFileLoader.Instance;

            this.progressForm = reportProgressForm;
            this.searchTaskList = searchTaskList;
        }

        /// <summary>
        /// Ивент - секундный таймер на прогрессе отчёта. Обновляет информацию по состоянию
        /// (cколько по времени ведется получение улов по камерам).
        /// </summary>
        private void timeElapsedTimer_Tick(object sender, EventArgs e)
        {
            if(progressForm != null)
                progressForm.SetElapsedTime(elapsedTime);

            elapsedTime = elapsedTime.Add(new TimeSpan(0, 0, 1));
        }

        private  delegate void fileLoader_CompleteDelegate(AsyncFileLoader sender, List<CameraRecordList> args);
        /// <summary>
        /// Ивент завершения работы по получению информации о данных CFileLoader, закрывает форму.
        /// <see cref="AsyncFileLoaderProgressForm"/> form closes.
        /// </summary>
        private void fileLoader_Complete(AsyncFileLoader sender, List<CameraRecordList> args)
        {
            // A Complete arriving after close only detaches the handlers, before any marshalling.
            if (isWaitingForClose)
            {
                // New delegate instances remove the earlier subscriptions because delegates
                // compare equal by target and method.
                fileLoader.Progress -= new ProgressHandler(fileLoader_Progress);
                fileLoader.Complete -= new CompleteHandler(fileLoader_Complete);
                return;
            }

            if (progressForm.InvokeRequired)
            {
                progressForm.Invoke(new fileLoader_CompleteDelegate(fileLoader_Complete), new object[] { sender, args });
                return;
            }
            
            try
            {
                // Messages are pumped while waiting, so a progress handler holding the event can
                // finish its Invoke to this thread.
                while (!operationInProgress.WaitOne(10))
                    Application.DoEvents();
                #region # Форма закроется дождавшись истечения таймаута обращения к камерам
                // EndTask ran while this method was waiting. The finally block releases the event
                // and closes the form.
                if(isWaitingForClose)
                    return;
                #endregion
                #region исключение подписки на события получатедя
                fileLoader.Progress -= new ProgressHandler(fileLoader_Progress);
                fileLoader.Complete -= new CompleteHandler(fileLoader_Complete);
                #endregion

                #region # если ожидается выполнение поиска по другой группе камер - запускаем выполнение новой задачи
                // This Complete belonged to the other search. Its CheckComplete has already
                // cleared IsBusy, so StartTask can now subscribe both handlers again and start
                // this controller's own search.
                if (isWaitingPrevious)
                {
                    isWaitingPrevious = false;
                    StartTask();
                    return;
                }
                #endregion

                if (timeElapsedTimer.Enabled)
                {
                    timeElapsedTimer.Stop();
                    timeElapsedTimer.Tick -= new EventHandler(timeElapsedTimer_Tick);
                }

                this.foundRecords = args;
                IsComplete = true;
                
                // В случае ошибок при поиске - оставляем пользователю визуальные индикаторы ошибок поиска по камерам
                if (isHaveErrors)
                    progressForm.SetBtnCancelText(Messages.MSG_Close);
                else
                {
                    // Set on an error-free completion, so the finally block closes the form.
                    isWaitingForClose = true;
                }
            }
            finally
            {
                // Released before closing, so that EndTask, called from FormClosing, finds the
                // event signalled and lets the close go ahead.
                operationInProgress.Set();
                if (isWaitingForClose)
                {
                    if (progressForm.InvokeRequired)
                    {
                        progressForm.Invoke(new MethodInvoker(() =>
                        {
                            progressForm.Close(); // здесь у нас в целом закрытие формы. 
                        }));
                    }
                    else
                    {
                        progressForm.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Ивент получения прогресса обработки камер по получению информации о данных CFileLoader.
        /// </summary>
        private void fileLoader_Progress(AsyncFileLoader sender, AsyncFileLoaderProgressArgs args)
        {
            // A quick exit before blocking. It is checked again once the event is held, because
            // closing may begin while this thread waits.
            if (isWaitingForClose)
                return;

            operationInProgress.WaitOne();
            if (isWaitingForClose)
            {
                operationInProgress.Set();
                return;
            }
            try
            {
                
                FillGridRowFromProgressArgs(args);
                
                // Once set, the flag stays set for the rest of the search; missing
                // CameraInProgressArgs means the camera failed.
                if (args.CameraInProgressArgs == null)
                    isHaveErrors = true;
            }
            finally
            {
                operationInProgress.Set();
                // A close that FormClosing cancelled while this handler held the lock is
                // repeated here.
                if (isWaitingForClose)
                {
                    if (progressForm.InvokeRequired)
                    {
                        progressForm.Invoke(new MethodInvoker(() =>
                        {
                            progressForm.Close(); // здесь у нас в целом закрытие формы. 
                        }));
                    }
                    else
                    {
                        progressForm.Close();
                    }
                }
            }
        }

        private delegate void FillGridRowFromProgresArgsHandler(AsyncFileLoaderProgressArgs args);
        /// <summary>
        /// Обновляет строку в таблице в зависимости от состояния прогресса поиска записей по камерам
        /// </summary>
        /// <param name="args"></param>
        private void FillGridRowFromProgressArgs(AsyncFileLoaderProgressArgs args)
        {
            if (progressForm.InvokeRequired)
            {
                progressForm.Invoke(new FillGridRowFromProgresArgsHandler(FillGridRowFromProgressArgs), new object[] {args});
                return;
            }
            if (args != null)
            {
                DataGridViewColumn colSysDeviceName, colDeviceName, colFilesNumber;
                DataGridViewRowCollection reportTemplate = progressForm.GetReportProgressTemplate(out colSysDeviceName, out colDeviceName, out colFilesNumber);
                

                string rowDeviceName = MultiPlayerForm.CreateDeviceNameByCamera(args.Camera) +
                    (args.CameraInProgressArgs == null ? "" : (args.CameraInProgressArgs.IsSnapshot ? "_sn" : ""));

                foreach (DataGridViewRow row in reportTemplate)
                {
                    if (row.Cells[colSysDeviceName.Name].Value.ToString() == rowDeviceName)
                    {
                        if (args.CameraInProgressArgs != null)
                        {
                            // Поиск записей (прогресс).
                            row.Cells[colFilesNumber.Name].Style.ForeColor = progressForm.NormalForeColor;
                            row.Cells[colFilesNumber.Name].Style.SelectionForeColor = progressForm.NormalForeColor;
                            // Each report replaces the shown count with the latest total for that
                            // camera.
                            row.Cells[colFilesNumber.Name].Value = args.CameraInProgressArgs.FoundRecordsCount.ToString();
                        }
                        else
                        {
                            // Поиск записей не был выполнен.
                            row.Cells[colFilesNumber.Name].Style.ForeColor = progressForm.ErrorForeColor;
                            row.Cells[colFilesNumber.Name].Style.SelectionForeColor = progressForm.ErrorForeColor;
                            row.Cells[colFilesNumber.Name].Value = Messages.Error;
                            // Формируем информацию об ошибке.
                            ExceptionManager.Publish( new AsyncFileLoaderCameraSearchException(args.Camera.conString, args.SearchError) );
                        }
                        break;
                    }
                }
            }
           
        }

        /// <summary>
        /// Adds one row per distinct device key, so two record requests for one camera with
        /// different intervals share one row. The display name comes from the first of those
        /// requests.
        /// </summary>
        public void InitCameraList(DataGridViewRowCollection dgvRows, DataGridViewColumn colSysDeviceName, DataGridViewColumn colDeviceName, DataGridViewColumn colFilesNumber)
        {
            List<string> addrList = new List<string>();
            foreach (SearchRecordRequest req in this.searchTaskList)
            {
                string addrName = MultiPlayerForm.CreateDeviceNameByCamera(req.Camera) + 
                    (req.RecordsType == StorageType.StorageOnDeviceSnapShot ? "_sn":"" );
                if (addrList.Contains(addrName))
                    continue;
                addrList.Add(addrName);

                int i = dgvRows.Add();
                dgvRows[i].Cells[colSysDeviceName.Name].Value = addrName;
                dgvRows[i].Cells[colDeviceName.Name].Value = req.DisplayName;
                dgvRows[i].Cells[colFilesNumber.Name].Value = Messages.WaitingCameraResponse;
            }
        }

        /// <summary>
        /// Метод закрытия формы. 
        /// В случае если работа с камерами не была завершена, но формаотчёта была закрыта - операция будет сброшена.
        /// </summary>
        public bool EndTask()
        {
            // When the loader is running a different search, as in the waiting-for-previous case,
            // that search is left alone.
            if (!IsComplete && fileLoader.CompareTasks(searchTaskList))
            {
                this.foundRecords = fileLoader.GetCurrentOperationResult();
                fileLoader.ReleaseTask();
            }

            isWaitingForClose = true;

            if (timeElapsedTimer.Enabled)
            {
                timeElapsedTimer.Stop();
                timeElapsedTimer.Tick -= new EventHandler(timeElapsedTimer_Tick);
            }
            // A zero timeout only tests the event. Set gives it back, because the AutoResetEvent
            // is consumed by a successful wait.
            if (operationInProgress.WaitOne(0))
            {
                operationInProgress.Set();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Запускает процесс асинхронного сбора информации о записях камер
        /// </summary>
        public void StartTask()
        {
            try
            {
                // Guarded so that a second StartTask after a previous search finishes does not
                // subscribe Tick twice.
                if (!timeElapsedTimer.Enabled)
                {
                    timeElapsedTimer.Tick += new EventHandler(timeElapsedTimer_Tick);
                    timeElapsedTimer.Interval = 1000;
                    timeElapsedTimer.Start();
                }

                if (fileLoader.IsBusy)
                {
                    // Attaches to a search that is already running and replays each current result
                    // entry as a progress report, so the grid catches up with counts gathered
                    // before this form opened.
                    if (fileLoader.CompareTasks(searchTaskList))
                    {
                        fileLoader.Progress += new ProgressHandler(fileLoader_Progress);
                        fileLoader.Complete += new CompleteHandler(fileLoader_Complete);
                        List<CameraRecordList> results = fileLoader.GetCurrentOperationResult();
                        foreach (CameraRecordList camResult in results)
                        {
                            AsyncFileLoaderProgressArgs args = new AsyncFileLoaderProgressArgs();
                            args.Camera = camResult.Camera;
                            args.SearchError = camResult.SearchException;
                            if (camResult.Streams != null)
                                args.CameraInProgressArgs = new GetFrameStreamsInProgressArgs(camResult.Streams.Count);
                            FillGridRowFromProgressArgs(args);
                        }

                        return;
                    }
                    else
                    {
                        // Only Complete is subscribed here, so the other search's progress never
                        // reaches this grid.
                        progressForm.ReportControllerStatus(Messages.MSG_WaitPrevoiceOperation);
                        isWaitingPrevious = true;
                        fileLoader.Complete += new CompleteHandler(fileLoader_Complete);
                        return;
                    }
                }

                fileLoader.Progress += new ProgressHandler(fileLoader_Progress);
                fileLoader.Complete += new CompleteHandler(fileLoader_Complete);
                fileLoader.StartTask(searchTaskList);
            }
            catch (Exception ex)
            {
                // Errors are published rather than thrown, so the form stays open.
                ExceptionManager.Publish(ex);
            }
        }
    }
}
