/*
 * Lets the user pick a camera, loads its recorded video files or snapshots for a time span into a
 * checkable date/hour/file tree, and copies the checked items into a destination folder. The Shown
 * handler fills the combo box. A selection sets curCamera and loads its streams, either directly
 * through the camera or through a modal AsyncFileLoaderProgressForm, and caches them per camera.
 * The Run button starts bgwBackup and shows a modal BackupProgressForm; the worker collects the
 * checked streams on the UI thread and saves each one into date, IP and channel subfolders. The
 * worker, the progress form and CancelCopy share progForm, currentStream, the file counters and
 * the error flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Peldatro.Camera;
using Peldatro.RecordFileStreamBase;
using VideoSource;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.IO;
using System.Threading;
using Peldatro;
using Peldatro.BSeries;
using Peldatro.BSeries.SDK;
using OEMResources;

namespace Peldatro.IPVisorMultiplayer
{
    /// <summary>
    /// Окно копирования видеоархива
    /// </summary>
    public partial class BackupForm : Form
    {
        /// <summary>
        /// Словарь: точка -> список Записей камер
        /// </summary>
        Dictionary<IAMCamera, List<FrameStream>> camerasList = new Dictionary<IAMCamera, List<FrameStream>>();
        /// <summary>
        /// Per-camera file description table, filled together with camerasList; DoWork matches its
        /// "timetag" column against a stream's FirstFrameTime to read the "motiondetection" value
        /// for the saved file's suffix.
        /// </summary>
        Dictionary<IAMCamera, DataTable> camerasFileInfo = new Dictionary<IAMCamera, DataTable>();

        /// <summary>
        /// Rebuilt at the start of each run; DeleteBackupedFiles also walks it to cancel and erase
        /// every selected save.
        /// </summary>
        List<FrameStream> allStreams = new List<FrameStream>();         // список выбранных Записей

        /// <summary>
        /// Set only by the constructors that take a camera list; when it stays null, loading uses
        /// the synchronous GetFrameStreams path.
        /// </summary>
        AsyncFileLoader fileLoader;
        /// <summary>
        /// Folders confirmed during the current run, added outer to inner (date, IP, channel) for
        /// each file, so a reverse walk reaches inner folders first.
        /// </summary>
        List<string> availibleDirs = new List<string>();                // список имеющихся папок назначения

        /// <summary>
        /// Kept equal to the text box by TextChanged and the browse button; DoWork reads its last
        /// character, so a run needs it non-empty, which btnRunBackup_Click checks.
        /// </summary>
        string destinationFolder;                                       // папка назначения

        /// <summary>
        /// True while AfterCheck changes a parent node itself, so the nested AfterCheck for that
        /// parent does not push its new state back down onto all of its children.
        /// </summary>
        bool isProgramSet = false;
        /// <summary>
        /// Default span runs from DateTime.MinValue to the moment the form is constructed; every
        /// search for any camera uses this one span.
        /// </summary>
        TimeSpanBound backupTimeSpan = new TimeSpanBound(DateTime.MinValue, DateTime.Now);

        /// <summary>
        /// Stays null when no cameras or an empty list are passed; the Shown handler then leaves
        /// the combo box empty.
        /// </summary>
        List<IAMCamera> allCameras;     // все точки (камеры)
        /// <summary>
        /// Parallel to cbDevice.Items: a camera whose info lookup throws is left out of both, so
        /// combo indices map here and not into allCameras.
        /// </summary>
        List<IAMCamera> shownCameras = new List<IAMCamera>();  // cameras in combo box order
        IAMCamera curCamera;            // текущая камера
        /// <summary>
        /// Created for each run, read from the worker thread for the cancel flags, and set back to
        /// null when the run completes.
        /// </summary>
        BackupProgressForm progForm;    // форма показа прогресса копирования
        /// <summary>
        /// Written by the worker thread and read by CancelCopy on the UI thread, so a cancel
        /// reaches the save that is in progress.
        /// </summary>
        FrameStream currentStream;      // Текущая Запись, с которой ведется копирование

        /// <summary>
        /// Lets the first progress report of a run switch the progress form's label once; reset
        /// when the run completes.
        /// </summary>
        bool copyState = false;         // состояние копиирования: false - поиск файлов, true - копирование на диск
        bool errorOccured = false;      // Флаг возникновения ошибки

        /// <summary>
        /// Index into allCameras, not into the combo box; the Shown handler translates it through
        /// shownCameras.
        /// </summary>
        int startIndex = -1;            // с какой камеры стартовать (если открывается из контекстого меню пункта камеры)

        /// <summary>
        /// Together with totalFiles, lets stream_SavingProgress blend whole-file progress with the
        /// current file's own percentage.
        /// </summary>
        int filesCopied = 0;            // Кол-во скопированных файлов
        int totalFiles = 0;             // Общее кол-во файлов для копирования

        /// <summary>Нет параметров</summary>
        public BackupForm()
        {
            InitializeComponent();
            this.Icon = Items.FormIcon;
        }

        /// <summary>Для теста</summary>
        public BackupForm(List<IAMCamera> cameras)
            : this(cameras, -1)
        {
        }

        /// <summary>Конструктор принимает список точек (камер) и номер стартовой камеры</summary>
        public BackupForm(List<IAMCamera> cameras, int currentCamera)
            : this()
        {
            // Taken even when the list is empty, which switches every later search to the
            // asynchronous path.
            fileLoader = AsyncFileLoader.Instance;

            // A null or empty list leaves allCameras null and startIndex at -1.
            if (cameras != null && cameras.Count != 0)
            {
                allCameras = cameras;
                startIndex = currentCamera;
            }
        }

        public BackupForm(List<IAMCamera> cameras, int currentCamera, TimeSpanBound backupInterval)
            : this(cameras, currentCamera)
        {
            // Replaces the default span before the form is shown, so the first search already uses
            // the caller's interval.
            backupTimeSpan = backupInterval;
        }

        #region "Служебные"

        //    Отображение Записей списка list на дереве
        //
        void FillTreeFromFrameStreams(List<FrameStream> list)
        {
            // Builds three levels: a date node "yyyy-MM-dd", an hour node such as "14-00-00" for a
            // first frame at 14:37, and a leaf per file; clearing first makes a camera switch
            // replace the tree rather than merge into it.
            tvMainTree.Nodes.Clear();

            if (list != null)
            {
                foreach (FrameStream item in list)
                {
                    // Snapshot names are split on '_' instead of the path separator; the parts
                    // feed the leaf's display name below.
                    char slashChar = '\\';
                    if (item is FrameStreamSnapshotOnBSeries)
                    {
                        slashChar = '_';
                    }

                    string[] path = item.FileFullName.Split(slashChar);
                    string date = item.FirstFrameTime.ToString("yyyy-MM-dd");
                    string hour = item.FirstFrameTime.ToString("HH") + "-00-00";
                    string minute = "";
                    // The leaf key is the last path segment for MP6 files and the whole name for
                    // snapshots.
                    if (item is FrameStreamMP6onDevice)
                    {
                        minute = path[path.Length - 1];
                    }
                    else if (item is FrameStreamSnapshotOnBSeries)
                    {
                        minute = item.FileFullName;
                    }


                    TreeNode itemNode;
                    // With searchAllChildren false only direct children are searched; date and
                    // hour nodes use the same string as key and text, so Find locates them by
                    // their shown value.
                    TreeNode[] nodes = tvMainTree.Nodes.Find(date, false);
                    if (nodes.Length == 0)
                    {
                        itemNode = tvMainTree.Nodes.Add(date, date);
                    }
                    else
                    {
                        itemNode = nodes[0];
                    }

                    nodes = itemNode.Nodes.Find(hour, false);
                    TreeNode hourNode;
                    if (nodes.Length == 0)
                    {
                        hourNode = itemNode.Nodes.Add(hour, hour);
                    }
                    else
                    {
                        hourNode = nodes[0];
                    }

                    // A stream whose leaf key already exists under this hour is not added, so it
                    // cannot be checked or copied.
                    nodes = hourNode.Nodes.Find(minute, false);
                    if (nodes.Length == 0)
                    {
                        string name = "";
                        if (item is FrameStreamMP6onDevice)
                        {
                            // MP6 leaves show the file name with underscores turned into dashes.
                            name = minute.Replace("_", "-");
                        }
                        else if (item is FrameStreamSnapshotOnBSeries)
                        {
                            // Snapshot leaves join the fourth and fifth '_'-separated parts of the
                            // name, which needs at least five parts.
                            name = path[3] + "_" + path[4];
                        }

                        // The Tag holds the stream that CheckedFrameStreamsExtractor collects
                        // later.
                        hourNode.Nodes.Add(minute, name).Tag = item;
                    }
                }
            }
        }

        /// <summary>
        /// Получение всех Записей и заполнение ими дерева
        /// </summary>
        void GetFrameStreams()
        {
            try
            {
                // A cached list is shown without asking the device again; the cache is cleared
                // only when the storage type changes.
                if (camerasList.ContainsKey(curCamera))
                {
                    FillTreeFromFrameStreams(camerasList[curCamera]);
                }
                else
                {
                    List<FrameStream> result = null;
                    DataTable filesInfo = null;
                    // A null list counts as failure and nothing is cached, so selecting the same
                    // camera again repeats the search.
                    if ((result = curCamera.GetFrameStreams(backupTimeSpan, out filesInfo, rbSnapshot.Checked)) != null)
                    {
                        camerasList.Add(curCamera, result);
                        camerasFileInfo.Add(curCamera, filesInfo);
                        FillTreeFromFrameStreams(camerasList[curCamera]);
                    }
                    else
                    {
                        tvMainTree.Nodes.Clear();
                        MessageBox.Show(Messages.ErrorGettingFileList);
                    }
                }
            }
            catch (Exception ex)
            {
                tvMainTree.Nodes.Clear();
                ExceptionManager.Publish(ex);
                MessageBox.Show(Messages.ErrorGettingFileList);
            }
        }

        void GetFrameStreamsAsync()
        {
            try
            {
                // Same cache rule as GetFrameStreams; only an uncached camera opens the search
                // dialog.
                if (camerasList.ContainsKey(curCamera))
                {
                    FillTreeFromFrameStreams(camerasList[curCamera]);
                }
                else
                {
                    // The snapshot button picks snapshot storage on the device; otherwise the
                    // search targets the SD card.
                    var type = rbSnapshot.Checked ? StorageType.StorageOnDeviceSnapShot : StorageType.SDCard;
                    List<SearchRecordRequest> requests = new List<SearchRecordRequest>();

                    SearchRecordRequest request = new SearchRecordRequest(curCamera, backupTimeSpan, type);
                    requests.Add(request);

                    AsyncFileLoaderProgressForm loadForm = null;
                    if (requests.Count > 0)
                    {
                        loadForm = new AsyncFileLoaderProgressForm(requests);
                        loadForm.StartPosition = FormStartPosition.CenterParent;
                        // ShowDialog blocks until the loader form closes, so FoundRecords is
                        // complete when read below.
                        loadForm.ShowDialog(this);
                    }

                    bool recordsFound = false;
                    if (loadForm != null)
                    {
                        foreach (CameraRecordList result in loadForm.FoundRecords)
                        {
                            // A result is cached even when its SearchException is set, so the
                            // message appears once and reselecting the camera shows the cached
                            // list without a new search.
                            camerasList.Add(curCamera, result.Streams);
                            camerasFileInfo.Add(curCamera, result.Description);

                            FillTreeFromFrameStreams(camerasList[curCamera]);

                            if (result.SearchException != null)
                            {
                                MessageBox.Show(Messages.ErrorGettingFileList);
                            }

                            recordsFound = true;
                        }
                    }

                    // With no result the tree is emptied and nothing is cached, so the next
                    // selection searches again.
                    if (!recordsFound)
                    {
                        tvMainTree.Nodes.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                // This path only publishes the exception; unlike GetFrameStreams it shows no
                // message here.
                tvMainTree.Nodes.Clear();
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// Рекурсивное извлечение Записей, отмеченных (или не только) на дереве
        /// </summary>
        /// <param name="node">Текущий узел дерева</param>
        /// <param name="checkAll">Проверять Checked или все считать Checked</param>
        /// <returns>Список отмеченных</returns>
        List<FrameStream> CheckedFrameStreamsExtractor(TreeNode node, bool checkAll)
        {
            // Depth-first, parent before children, in tree order; only nodes with a Tag (the file
            // leaves) contribute, and checkAll takes every leaf regardless of its box.
            List<FrameStream> result = new List<FrameStream>();
            if ((node.Tag != null) && (node.Checked || checkAll))
            {
                result.Add((FrameStream)node.Tag);
            }

            foreach (TreeNode n in node.Nodes)
            {
                result.AddRange(CheckedFrameStreamsExtractor(n, checkAll).ToArray());
            }

            return result;
        }

        #endregion

        #region "События формы и компонентов"

        #region "TreeView"
        /// <summary>
        /// Проверка CheckedState отображаемого в TreeView узла и выстановка всем дочерним узлам статуса адекватного
        /// проверяемому.
        /// </summary>
        /// <param name="sender">Объект - отправитель сообщения</param>
        /// <param name="e">Параметры события</param>
        private void tvMainTree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // A user change is pushed to every child; each child's own AfterCheck repeats this, so
            // the whole subtree follows the clicked node.
            if (!isProgramSet)
            {
                foreach (TreeNode node in e.Node.Nodes)
                {
                    node.Checked = e.Node.Checked;
                }
            }

            //выравнивание дерева снизу вверх
            if (!e.Node.Checked)
            {
                // Unchecking any node unchecks its parent; the flag keeps the parent from
                // unchecking the node's checked siblings, and the parent's own AfterCheck carries
                // the change further up.
                isProgramSet = true;

                if (e.Node.Parent != null)
                {
                    e.Node.Parent.Checked = false;
                }

                isProgramSet = false;
            }
            else
            {
                // A parent is checked only when all its children are; for example, checking the
                // last of three unchecked files under an hour checks the hour, whose AfterCheck
                // then tests its siblings under the date.
                if ((e.Node.Parent != null) && (!e.Node.Parent.Checked))
                {
                    foreach (TreeNode node in e.Node.Parent.Nodes)
                    {
                        if (!node.Checked)
                        {
                            return;
                        }
                    }

                    isProgramSet = true;

                    e.Node.Parent.Checked = true;

                    isProgramSet = false;
                }
            }
        }

        #endregion    

        #region "Backgroung Worker"
        /// <summary>
        /// Фоновый процесс - копирование
        /// </summary>
        /// <param name="sender">Объект - источник события</param>
        /// <param name="e">Параметры события</param>
        private void bgwBackup_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread; any state it shares with the UI is read or written
            // without locking.
            try
            {
                allStreams.Clear();
                errorOccured = false;

                // With no camera selected the run ends with no error flag, so the completion
                // handler reports success.
                if (curCamera == null)
                {
                    return;
                }

                //----- формирование списка Записей

                this.Invoke(new InvokeHandler(delegate
                {
                    // Runs on the UI thread through Invoke, because the tree may only be read on
                    // the thread that owns it.
                    foreach (TreeNode node in tvMainTree.Nodes)
                    {
                        allStreams.AddRange(CheckedFrameStreamsExtractor(node, false).ToArray());
                    }
                }));

                (sender as BackgroundWorker).ReportProgress(0, true);
                //-----

                List<string> result = new List<string>();
                // Cleared for each run, so a later DeleteBackupedFiles only touches folders
                // confirmed in this run.
                availibleDirs.Clear();

                // Starts at zero because no file has been saved yet.
                filesCopied = result.Count;
                totalFiles = allStreams.Count;
                //-----

                //проходимся по всем отмеченным
                foreach (FrameStream item in allStreams)
                {
                    // Set before the cancel test so CancelCopy can reach this stream while it is
                    // saving.
                    currentStream = item;
                    // Cancel is tested between files; a cancel during a save goes through
                    // CancelCopy instead.
                    if (progForm.CancelOperation)
                    {
                        break;
                    }

                    // определение имени папки даты
                    string date = "";
                    // MP6 files take their date folder from the fourth backslash-separated part of
                    // the full name; snapshots format FirstFrameTime.
                    if (item is FrameStreamMP6onDevice)
                    {
                        string[] path = item.FileFullName.Split('\\');
                        date = path[3];
                        path[5].Replace("_", "-");
                    }
                    else if (item is FrameStreamSnapshotOnBSeries)
                    {
                        date = item.FirstFrameTime.ToString("yyyy-MM-dd");
                    }

                    // Adds a separator only when missing: "D:\Backup" and "D:\Backup\" both give
                    // "D:\Backup\<date>\".
                    string pathToSave = destinationFolder + (destinationFolder[destinationFolder.Length - 1] == '\\' ? "" : "\\") + date + "\\";

                    // Each folder level is checked on disk and recorded once per run, even if it
                    // already existed before the run.
                    if (!availibleDirs.Contains(pathToSave))
                    {
                        DirectoryInfo di = new DirectoryInfo(pathToSave);
                        if (!di.Exists)
                        {
                            di.Create();
                        }

                        availibleDirs.Add(pathToSave);
                    }

                    // определение имени папки IP
                    pathToSave += curCamera.conString.ip + "(" + curCamera.conString.port.ToString() + ")" + (curCamera.DeviceName.Trim().Length > 0 ? "_" + curCamera.DeviceName : "") + "\\";
                    // The IP folder is named "<ip>(<port>)", followed by "_" and the device name
                    // when that name is not blank.
                    if (!availibleDirs.Contains(pathToSave))
                    {
                        DirectoryInfo di = new DirectoryInfo(pathToSave);
                        if (!di.Exists)
                        {
                            di.Create();
                        }

                        availibleDirs.Add(pathToSave);
                    }

                    // определение имени папки канала
                    pathToSave += (curCamera.conString.channel + 1).ToString() + "-CAM" + (curCamera.conString.channel + 1).ToString() + "\\";
                    // Channels are numbered from one here: channel 0 becomes "1-CAM1\".
                    if (!availibleDirs.Contains(pathToSave))
                    {
                        DirectoryInfo di = new DirectoryInfo(pathToSave);
                        if (!di.Exists)
                        {
                            di.Create();
                        }

                        availibleDirs.Add(pathToSave);
                    }


                    try
                    {
                        DataRow fileInfo;
                        string motion = "";
                        // Linear search for the row whose timetag equals this file's first frame
                        // time; the first match gives "_" plus the motion value, no match leaves
                        // the suffix empty.
                        for (int i = 0; i < camerasFileInfo[curCamera].Rows.Count; i++)
                        {
                            fileInfo = camerasFileInfo[curCamera].Rows[i];
                            if ((DateTime)fileInfo["timetag"] == item.FirstFrameTime)
                            {
                                motion = "_" + fileInfo["motiondetection"].ToString();
                                break;
                            }
                        }


                        // Subscribed just for this save and removed in finally, so handlers do not
                        // pile up on a stream copied in several runs.
                        item.SavingProgress += new FrameStream.SavingProgressHandler(stream_SavingProgress);
                        item.SaveFile(pathToSave, motion);
                        // Only successful saves are counted, so filesCopied and the progress
                        // percentage skip failed files.
                        result.Add(pathToSave);
                    }
                    catch (NotEnoughSpaceOnDriveException ex)
                    {
                        // The exception arrives on the worker thread, so the message box is sent
                        // to the UI thread. The return stops the copy and marks the run as
                        // failed.
                        if (this.InvokeRequired)
                        {
                            this.Invoke(new InvokeHandler(ShowNoSpace));
                        }
                        else
                        {
                            ShowNoSpace();
                        }

                        errorOccured = true;
                        ExceptionManager.Publish(ex);
                        return;
                    }
                    catch(RemoteSnapshotSaveCriticalException rsscEx)
                    {
                        // A critical snapshot error marks the run failed and stops it at this
                        // file.
                        if (File.Exists(pathToSave))
                        {
                            File.Delete(pathToSave);
                        }

                        errorOccured = true;
                        ExceptionManager.Publish(rsscEx);
                        return;
                    }
                    catch (Exception ex)
                    {
                        // Any other error marks the run failed but the loop moves on to the next
                        // file.
                        if (File.Exists(pathToSave))
                        {
                            File.Delete(pathToSave);
                        }

                        errorOccured = true;
                        ExceptionManager.Publish(ex);
                    }
                    finally
                    {
                        item.SavingProgress -= new FrameStream.SavingProgressHandler(stream_SavingProgress);
                    }

                    // Progress is the share of saved files: 3 of 8 saved gives 37 percent.
                    filesCopied = result.Count;
                    (sender as BackgroundWorker).ReportProgress((int)(((float)result.Count / (float)allStreams.Count) * 100), true);
                }

                // Erasing here happens only after a user cancel that chose erase; a failed run
                // asks about erasing in the completion handler.
                if (progForm.CancelOperation && progForm.ClearCopied)
                {
                    DeleteBackupedFiles();
                }
            }
            catch (ThreadAbortException)
            { }
            catch (Exception ex)
            {
                // Other errors are wrapped in BackupOperationException before publishing, and the
                // completion handler reports them.
                errorOccured = true;
                ex = new BackupOperationException(ex);
                ExceptionManager.Publish(ex);
            }
            finally
            {
                // Cleared on every exit so a later CancelCopy finds no stream to cancel.
                currentStream = null;
            }
        }

        /// <summary>
        /// Called from the worker after a cancel and from the UI thread after an error. Each
        /// selected stream cancels its save with erase requested, then the recorded folders are
        /// removed if they hold no files or subfolders.
        /// </summary>
        void DeleteBackupedFiles()
        {
            foreach (FrameStream stream in allStreams)
            {
                stream.CancelSave(true);
            }

            // Walking backwards removes a channel folder before its IP folder is tested, then the
            // date folder: date\ip\chan, all emptied, goes chan, ip, date.
            for (int i = availibleDirs.Count - 1; i >= 0; i--)
            {
                string[] dirs = Directory.GetDirectories(availibleDirs[i]);
                string[] files = Directory.GetFiles(availibleDirs[i]);

                if (dirs == null || dirs.Length == 0)
                {
                    if (files == null || files.Length == 0)
                    {
                        Directory.Delete(availibleDirs[i], true);
                    }
                }
            }

        }

        /// <summary>
        /// Parameterless delegate used to send work to the UI thread through Invoke.
        /// </summary>
        public delegate void InvokeHandler();

        /// <summary>
        /// Adds the current file's share to the finished files' share: 2 of 4 done with the current
        /// file at 50 percent gives 50 + 12 = 62.
        /// </summary>
        void stream_SavingProgress(int percent)
        {
            bgwBackup.ReportProgress((int)(((float)filesCopied / (float)totalFiles) * 100) + (int)((double)percent / (double)totalFiles), true);
        }

        void ShowNoSpace()
        {
            MessageBox.Show(Messages.NotEnoughSpace);
        }

        /// <summary>
        /// Изменение прогресса
        /// </summary>
        /// <param name="sender">Объект - источник события</param>
        /// <param name="e">Параметры события</param>
        private void bgwBackup_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Every report in this form passes true, so the first report of a run switches the
            // label and later ones only move the bar.
            if ((bool)e.UserState && !copyState)
            {
                copyState = true;
                progForm.ChangeOperation();
            }

            progForm.SetProgress(e.ProgressPercentage);
        }

        /// <summary>
        /// Копирование завершено
        /// </summary>
        /// <param name="sender">Объект - источник события</param>
        /// <param name="e">Параметры события</param>
        private void bgwBackup_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Closing the progress dialog ends its ShowDialog in btnRunBackup_Click; cancel is
            // reported before errors, and a run can be both.
            progForm.Close();
            this.Enabled = true;
            copyState = false;

            if (progForm.CancelOperation)
            {
                MessageBox.Show(this, Messages.OperationCancelled);
            }
            else if (errorOccured)
            {
                MessageBox.Show(this, Messages.ErrorOnBackup, Messages.Error, MessageBoxButtons.OK, MessageBoxIcon.Stop);

                // After a failed run the user decides whether files copied so far are erased.
                if (MessageBox.Show(this, Messages.EraseCopied, Messages.Notification, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
                {
                    DeleteBackupedFiles();
                }
            }
            else
            {
                MessageBox.Show(this, Messages.BackupSuccessful);
            }

            progForm = null;
        }

        #endregion

        #region "ComboBox"
        /// <summary>
        /// Изменение камеры
        /// </summary>
        /// <param name="sender">Объект - источник события</param>
        /// <param name="e">Параметры события</param>
        private void cbDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The combo index maps into shownCameras, which matches the combo item order.
            curCamera = shownCameras[cbDevice.SelectedIndex];

            lbIP.Text = curCamera.conString.ip;
            lbChannel.Text = curCamera.conString.channel.ToString();

            if (fileLoader == null)
            {
                GetFrameStreams();
            }
            else
            {
                GetFrameStreamsAsync();
            }
        }

        /// <summary>
        /// Вызов диалога "Открыть папку назначения"
        /// </summary>
        /// <param name="sender">Объект - источник события</param>
        /// <param name="e">Параметры события</param>
        private void btnBrowse_Click(object sender, EventArgs e)
        {
            DialogResult result = folderBrowserDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                // TextChanged on the text box keeps destinationFolder in step when the text is set
                // here or typed.
                destinationFolder = folderBrowserDialog.SelectedPath;
                tbDestinationFolder.Text = destinationFolder;
            }
        }

        /// <summary>
        /// Закрытие формы
        /// </summary>
        /// <param name="sender">Объект - источник события</param>
        /// <param name="e">Параметры события</param>
        private void btnClose_Click(object sender, EventArgs e)
        {
            //освобождаем память
            foreach (List<FrameStream> l in camerasList.Values)
            {
                // Disposes every cached stream of every camera, not only the current one, before
                // the form closes.
                if (l != null)
                {
                    foreach (FrameStream fs in l)
                    {
                        fs.Dispose();
                    }
                }
            }

            this.Close();
        }

        /// <summary>
        /// Старт копирования
        /// </summary>
        /// <param name="sender">Объект - источник события</param>
        /// <param name="e">Параметры события</param>
        private void btnRunBackup_Click(object sender, EventArgs e)
        {
            // Only emptiness is checked; the folders are created by the worker during the run.
            if (tbDestinationFolder.Text != null && tbDestinationFolder.Text != "")
            {
                // The worker starts before ShowDialog because ShowDialog blocks; progress and
                // completion events arrive through the dialog's message loop, and the completion
                // handler closes it.
                this.Enabled = false;
                progForm = new BackupProgressForm(this);
                bgwBackup.RunWorkerAsync();
                progForm.StartPosition = FormStartPosition.CenterScreen;
                progForm.ShowDialog(this);
            }
            else
            {
                MessageBox.Show(Messages.FolderNameNotSpecified);
            }
        }

        #endregion

        #region "TextBox"

        /// <summary>
        /// Keeps the field the worker reads equal to whatever the user types.
        /// </summary>
        private void tbDestinationFolder_TextChanged(object sender, EventArgs e)
        {
            destinationFolder = tbDestinationFolder.Text;
        }

        #endregion

        #endregion

        /// <summary>
        /// Widens the drop-down to the widest item text, never below its current width.
        /// </summary>
        private void cbDevice_DropDown(object sender, EventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (cb == null)
            {
                return;
            }

            Graphics g = cb.CreateGraphics();

            int maxWidth = cb.DropDownWidth;

            for (int i = 0; i < cb.Items.Count; i++)
            {

                int lineWidth = (int)(g.MeasureString(cb.Items[i].ToString(), cb.Font).Width);
                if (maxWidth < lineWidth)
                {
                    maxWidth = lineWidth;
                }
            }

            g.Dispose();
            cb.DropDownWidth = maxWidth;
        }

        /// <summary>
        /// Switching fires this for both buttons; only the newly checked one reloads. Clearing both
        /// caches forces a fresh search for the other storage type.
        /// </summary>
        private void rb_CheckedChanged(object sender, EventArgs e)
        {
            if (((RadioButton)sender).Checked)
            {
                camerasFileInfo.Clear();
                camerasList.Clear();

                if (fileLoader == null)
                {
                    GetFrameStreams();
                }
                else
                {
                    GetFrameStreamsAsync();
                }
            }
        }

        #region "Методы для ProgressForm"

        /// <summary>
        /// Отмена копирования внешним воздействием (ProgressForm)
        /// </summary>
        /// <param name="doErase">Стирать ли скопированное?</param>
        public void CancelCopy(bool doErase)
        {
            // Called by the progress form on the UI thread while the worker saves; with no active
            // stream it does nothing.
            if (currentStream != null)
            {
                currentStream.CancelSave(doErase);
            }
        }

        #endregion

        /// <summary>
        /// При показе производим наполнение комбобокса
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackupForm_Shown(object sender, EventArgs e)
        {
            if (allCameras == null)
            {
                return;
            }

            //наполняем комбобокс
            foreach (IAMCamera cam in allCameras)
            {
                // Each camera has its own try, so one that fails its info lookup is left out of
                // the list instead of stopping the fill.
                try
                {
                    //если имя не задано, получим имя и доп. информацию для вывода
                    if (cam.DeviceName == null || cam.DeviceName == "")
                    {
                        cam.FillCamInfo();
                    }

                    cbDevice.Items.Add(cam.DeviceName);
                    shownCameras.Add(cam);
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(ex);
                }
            }

            if (cbDevice.Items.Count != 0)
            {
                // startIndex indexes allCameras and is translated into a combo position; setting
                // SelectedIndex raises SelectedIndexChanged, which loads that camera's streams.
                cbDevice.SelectedIndex = (startIndex != -1) ? shownCameras.IndexOf(allCameras[startIndex]) : 0;
            }
        }
    }
}
