/*
 * Reads recorded MP6 video files from a remote device, either frame by frame through
 * DirectSDKFileV1 or, when tempFileMode is set, from a local copy downloaded into a temp folder
 * and read through the base class's stream. Open reads the file header, records the first video
 * and audio timestamps, and finds the last video frame. GetNextFrame, SeekTime, GetFrameStatistic
 * and GetNearIntraPosition then walk frames with GetFrameFromDevice and record key-frame offsets
 * through RegFramePosition. Two static structures are shared by all instances: openFileTracker
 * caps the remote handles held per IP, and fileAccessTimes orders the locally cached copies from
 * least to most recently read so they can be evicted. Most operations lock fileLocker and put
 * filePosition back where they found it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.CameraStream;
using Peldatro.RecordFileStream;
using Peldatro.RecordFileStreamBase;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using Peldatro.BSeries.SDK.Definitions;
using HHERR_CODE = VideoSource.HHERR_CODE;

namespace Peldatro.BSeries.SDK
{
    /// <summary>
    /// Each instance stands for one recording file on one device channel, identified by its full
    /// remote path.
    /// </summary>
    public class FrameStreamMP6onDevice : BSeries.FrameStreamMP6
    {
        /// <summary>
        /// Reusable payload buffer. It starts at one byte and is only ever grown, to the largest
        /// nByteNum seen, so later frames reuse it without a new allocation.
        /// </summary>
        private byte[] framedata = new byte[0x01];

        /// <summary>
        /// Seek and SaveFile compare this with IntPtr.Zero to decide whether to call OpenFile or
        /// Open first.
        /// </summary>
        private IntPtr fileHandle = IntPtr.Zero;
        /// <summary>
        /// Appended to Path.GetTempPath() to form the shared storageDir.
        /// </summary>
        private const string storageDirSuffix = @"Peldatro\";
        /// <summary>
        /// Remote file handle. It is null while closed, and UnRegisterFile disposes it and sets it
        /// back to null.
        /// </summary>
        private DirectSDKFileV1 directSDKFile;
        private ConString conString;
        /// <summary>
        /// When true, reads and seeks go to the local copy through stream instead of directSDKFile.
        /// </summary>
        private bool tempFileMode;
        /// <summary>
        /// Tells OpenFile to release the remote handle as soon as it has read the file size.
        /// </summary>
        private bool peekSizeOnly;
        private object fileLocker = new object();
		/// <summary>
		/// Static and shared by all instances. The first constructor sets it, and later
		/// constructors leave it unchanged.
		/// </summary>
		private static string storageDir;
		private string tempFileName;
        /// <summary>
        /// Only a copy that this instance downloaded is deleted by CloseFile.
        /// </summary>
        private bool hasCreatedTemp;
        /// <summary>
        /// Taken from dwFileSize in OpenFile. It stays zero until the first open.
        /// </summary>
        private long fileLength;
        private string filePath;
        /// <summary>
        /// Tracks the current byte offset. Read, Seek and GetFrameFromDevice each update it.
        /// </summary>
        private long filePosition;
        /// <summary>
        /// Built from the date folder and the time-of-day part of the file name in ParseFileName.
        /// </summary>
        private DateTime fileTime;
        /// <summary>
        /// Latest key-frame time found. DateTime.MinValue means it is not known yet.
        /// </summary>
        private DateTime lastKeyFrameTime = DateTime.MinValue;
        /// <summary>
        /// отслеживает открытые файлы для каждого NVP
        /// </summary>
        private static Dictionary<string, List<FrameStreamMP6onDevice>> openFileTracker;
        /// <summary>
        /// Хранит упорядоченные для доступ к файлам
        /// </summary>
        private static List<FrameStreamMP6onDevice> fileAccessTimes;
        /// <summary>
        /// Returns the file size, opening the remote file briefly if the size has not been read
        /// yet.
        /// </summary>
        public long FileLength
        {
            get
            {
                // When the size is unknown and the file is not open, the remote file is opened
                // only to read its size. OpenFile releases the handle at once because peekSizeOnly
                // is set. A file that really has zero length repeats this peek on every call.
                if (fileLength == 0 && !isOpen)
                    lock (fileLocker)
                    {
                        peekSizeOnly = true;
                        OpenFile();
                        peekSizeOnly = false;
                    }
                return fileLength;
            }
        }

		#region FrameStream implementation
        /// <summary>
        /// Takes the text after the last backslash. If there is no backslash, LastIndexOf returns
        /// -1 and the whole path is returned. For example, "a\b\10_20_30.264" gives "10_20_30.264".
        /// </summary>
        public override string FileName => filePath.Substring(filePath.LastIndexOf('\\') + 1);

        public override string FileFullName => filePath;

        public override long StreamPosition
        {
            get
            {
				// The position is read under fileLocker so it is never seen halfway through a read
				// or seek.
				lock (fileLocker)
					return filePosition;
            }
            set
            {
                // A negative value is ignored without an error.
                if (value >= 0)
                    lock (fileLocker)
                        Seek(value);
            }
        }

        public override int VideoFrameRate
        {
            get
            {
                // When the extended video header's flag is set, its frame rate takes priority over
                // the base class's value.
                if (ExtVideoFrameHead.CheckExtFlag())
                    return ExtVideoFrameHead.szFrameInfo.nFrameRate;
                return base.VideoFrameRate;
            }
        }
		#endregion

        #region constructors
        /// <summary>
        /// Parses the recording start time from the path at construction, so a path that does not
        /// follow the expected layout makes the constructor throw FileTimeParsingException.
        /// </summary>
        public FrameStreamMP6onDevice(ConString conString, string devName, string fileName)
        {
            this.conString = conString;
            filePath = fileName;
			deviceName = devName;
			ip = conString.ip;
			channel = (int)conString.channel;
            ParseFileName();
			// The first frame time starts out as the time taken from the file name. It is not read
			// from the frames.
			firstFrameTime = fileTime;
			// The shared static collections and storageDir are created lazily by whichever
			// constructor runs first.
			if (openFileTracker == null)
                openFileTracker = new Dictionary<string, List<FrameStreamMP6onDevice>>();
            if (fileAccessTimes == null)
                fileAccessTimes = new List<FrameStreamMP6onDevice>();
            if (String.IsNullOrEmpty(storageDir))
                storageDir = Path.GetTempPath() + storageDirSuffix;
		}
        #endregion

        /// <summary>
        /// Builds fileTime from a date folder in the path plus an HH_mm_ss time of day at the start
        /// of the file name.
        /// </summary>
        protected override void ParseFileName()
        {
            // The fourth backslash-separated segment must be a yyyy-MM-dd date. If the path has
            // fewer segments, the index error is wrapped in FileTimeParsingException like any
            // other parse failure.
            string[] dirs = FileFullName.Split('\\');
            try
            {
                fileTime = DateTime.ParseExact(dirs[3], "yyyy-MM-dd",
                                            System.Threading.Thread.CurrentThread.CurrentCulture);
            }
            catch (Exception E)
            {
                throw new FileTimeParsingException(FileFullName, E);
            }
            // Takes the name up to the first dot and cuts it to 8 characters. For example,
            // "10_20_30x.264" becomes "10_20_30x" and then "10_20_30".
            string timePart = FileName.Split('.')[0];
            if (timePart.Length > 8)
                timePart = timePart.Substring(0, 8);
            DateTime dt;
            try
            {
                dt = DateTime.ParseExact(timePart, "HH_mm_ss", System.Threading.Thread.CurrentThread.CurrentCulture);
            }
            catch (Exception E)
            {
                throw new FileTimeParsingException(FileFullName, E);
            }
            // Adds the parsed time of day to the date. For example, "10_20_30" adds 10 hours, 20
            // minutes and 30 seconds to midnight of the folder's date.
            fileTime = fileTime.AddHours(dt.Hour).AddMinutes(dt.Minute).AddSeconds(dt.Second);
        }

		#region file and stream management
        /// <summary>
        /// Loads the file header and the initial timing data. It returns at once if the object is
        /// disposed or the file is already open.
        /// </summary>
        public override void Open()
        {
            if (IsDisposed)
                return;
            if (isOpen)
                return;
            // The header size is the marshaled size of MP6_FILE_HEAD. Exactly that many bytes are
            // read and copied into unmanaged memory so they can be turned into the structure.
            int mp6HeadSize = Marshal.SizeOf(fileHead);
            byte[] readData;
            byte[] headData = new byte[mp6HeadSize];
            var pHead = Marshal.AllocHGlobal(mp6HeadSize);
            int i = 0;
		    // Saves the current position so the finally block can restore it. Open therefore
		    // leaves the read position where it found it.
		    int p = (int)filePosition;
            try
            {
                lock (fileLocker)
                {
                    // OpenFile registers this instance in openFileTracker and connects to the
                    // device, retrying if needed.
                    OpenFile();
                    if (Read((uint) headData.Length, out readData))
                    {
                        // Read returns true only when it delivers exactly the requested length, so
                        // this copy fills the whole header buffer.
                        Array.Copy(readData, headData, readData.Length);
                        Marshal.Copy(headData, 0, pHead, headData.Length);
                        fileHead = (MP6_FILE_HEAD) Marshal.PtrToStructure(pHead, typeof (MP6_FILE_HEAD));
                        // The first frame starts right after the header, at the offset Read has
                        // just advanced to.
                        firstFramePosition = filePosition;

                        var frame = new MP6Frame();
                        // GetFirstFrame seeks past the header and reads the first frame of any
                        // type.
                        if (GetFirstFrame(frame, FrameType.Unknown))
                        {
                            if (frame.Type == FrameType.Audio)
                            {
                                if (GetFirstVideoFrame(frame)) // не оставлять аудиокадр как первый
                                {
                                    firstVideoFrameTimestamp = frame.frameHead.nTimestamp;
                                    ExtVideoFrameHead = frame.ExtVideoFrameHead;
                                }
                            }
                            else
                            {
                                firstVideoFrameTimestamp = frame.frameHead.nTimestamp;
                                ExtVideoFrameHead = frame.ExtVideoFrameHead;
                                // After a video first frame, up to six more frames are read,
                                // stopping at the first audio frame. This lets GetNextFrame record
                                // firstAudioFrameTimestamp and ExtAudioFrameHead when audio
                                // appears near the start.
                                while (i < 6)
                                {
                                    i++;
                                    if (GetNextFrame(frame))
                                    {
                                        if (frame.Type == FrameType.Audio)
                                            break;
                                    }
                                }
                            }
                        }
                        // The last frame time is searched for only once. After that it is cached
                        // in lastFrameTime.
                        if (lastFrameTime == DateTime.MinValue)
                            FindLastVideoFrame();
                    }
                    // If the object is disposed while opening, isOpen stays false.
                    if (IsDisposed)
                        return;
                    isOpen = true;
                }
            }
            catch (ThreadAbortException)
            {
                // A thread abort is absorbed here. The file is left marked as not open, and the
                // position is still restored.
                isOpen = false;
            }
            catch (Exception E)
            {
                isOpen = false;
                // Any other failure is wrapped with the device IP and the path.
                throw new RemoteFileOpeningException(ip, FileFullName, E);
            }
            finally
            {
                // The unmanaged header buffer is freed on every path out of the method.
                if (pHead != IntPtr.Zero)
                    Marshal.FreeHGlobal(pHead);
                try
                {
                    // Restores the saved position. Errors here are ignored so they cannot hide the
                    // method's result.
                    Seek(p);
                }
                catch
                {
                }
            }
        }
        
        /// <summary>
        /// Registers this instance, connects with up to three attempts, positions the file and
        /// reads its size. In temp mode it also copies the file to local storage.
        /// </summary>
        private void OpenFile()
        {
            lock (fileLocker)
            {
                // Registering can release the handle of another instance on the same IP and
                // channel, or of the oldest of four instances, before this one connects.
                RegisterFile();
                
                HHOPEN_FILE_INFO hhOpenFileInfo = new HHOPEN_FILE_INFO();
                hhOpenFileInfo.dwSocketTimeOut = 10000;
                hhOpenFileInfo.hhFile.szFileName = filePath;
                
                Exception e = null;
                // Tries three times. The last exception is kept and becomes the inner exception of
                // the error thrown when all attempts fail.
                for (int repeatCount = 0; repeatCount < 3; repeatCount++)
                {
                    // On disposal the method returns without throwing, and directSDKFile may still
                    // be null.
                    if (IsDisposed)
                        return;
                    try
                    {
                        directSDKFile = new DirectSDKFileV1(conString, hhOpenFileInfo);
                        break;
                    }
                    catch (Exception E)
                    {
                        e = E;
                    }
                }
                if (directSDKFile == null)
                    throw new RemoteFileOpeningException(ip, FileFullName, HHERR_CODE.HHSDK_ERR_MEMORY_CAN_NOT_FOUND, e);
                try
                {
                    // In temp mode the remote read starts at offset 0 because the whole file is
                    // copied. Otherwise it resumes at filePosition, so ReOpenFile continues where
                    // reading stopped.
                    directSDKFile.Seek(tempFileMode ? 0 : (int)filePosition, SeekOrigin.Begin);
                }
                catch (Exception E)
                {
                    throw new RemoteFileOpeningException(ip, FileFullName, E);
                }
                // fileLength is taken from hhOpenFileInfo.dwFileSize.
                fileLength = hhOpenFileInfo.dwFileSize;

                // A size-only peek frees the remote handle and its slot in the tracker straight
                // away.
                if (peekSizeOnly)
                    UnRegisterFile();
                // In temp mode the file is copied locally and the remote handle is released. Later
                // reads go to stream.
                if (tempFileMode && !peekSizeOnly)
                {
                    StoreFileInTemp();
                    UnRegisterFile();
                }
            }
        }

        /// <summary>
        /// In remote mode this only releases the handle. In temp mode it closes the local stream,
        /// deletes the copy if this instance made it, removes the instance from the LRU list, and
        /// prunes empty cache folders once no cached copy is left.
        /// </summary>
        private void CloseFile()
        {
			if (!tempFileMode)
                UnRegisterFile();
			else
			{
                lock (fileLocker)
                {
					// The stream is closed under both fileLocker and its own lock, then set to
					// null so later reads go through OpenFile.
					if (stream != null)
						lock (stream)
						{
							stream.Close();
							stream = null;
						}
					if (tempFileName != null && tempFileName != "" && hasCreatedTemp)
						{
							File.Delete(tempFileName);
							tempFileName = "";
                            hasCreatedTemp = false;
						}
                }
				// Removes this instance from the LRU list. The loop breaks right after Remove, so
				// it never continues enumerating the list it has just changed.
				lock (fileAccessTimes)
				{
                    foreach (FrameStreamMP6onDevice streamMP6OnDevice in fileAccessTimes)
                        if (streamMP6OnDevice == this)
						{
						    fileAccessTimes.Remove(streamMP6OnDevice);
						    break;	
						}
                    // Once no cached copy remains, empty folders are pruned from the
                    // storageDir\ip\channel\date layout built by StoreFileInTemp. Date folders
                    // without files go first, then empty channel folders, then empty IP folders.
                    if (fileAccessTimes.Count == 0)
					{
					DirectoryInfo tempDir = new DirectoryInfo(storageDir);
					DirectoryInfo[] dirs = tempDir.GetDirectories();
					if (dirs != null)
						foreach (DirectoryInfo d in dirs)
							{
							DirectoryInfo[] ddirs = d.GetDirectories();
                            // An IP folder with no channel subfolders is deleted recursively,
                            // together with any files directly inside it.
                            if (ddirs == null || ddirs.Length == 0)
                            {
                                d.Delete(true);
                            }
                            else
                            {
                                foreach (DirectoryInfo dd in ddirs)
                                {
                                    DirectoryInfo[] dddirs = dd.GetDirectories();
                                    // A channel folder with no date subfolders is removed with the
                                    // non-recursive Delete.
                                    if (dddirs == null || dddirs.Length == 0)
                                    {
                                        dd.Delete();
                                        continue;
                                    }
                                    foreach (DirectoryInfo ddd in dddirs)
                                    {
                                        // A date folder is deleted only when it holds no files.
                                        FileInfo[] files = ddd.GetFiles();
                                        if (files == null || files.Length == 0)
                                            ddd.Delete(true);
                                    }

                                    // The folder is checked again after its children have been
                                    // pruned, so a channel folder emptied in this pass is removed
                                    // too.
                                    dddirs = dd.GetDirectories();
                                    if (dddirs == null || dddirs.Length == 0)
                                        dd.Delete();
                                }
                            }
                                // The same recheck is done at the IP level after its channel
                                // folders have been pruned.
                                ddirs = d.GetDirectories();
                                if (ddirs == null || ddirs.Length == 0)
                                    d.Delete(true);
                            }
                    }
                }
			}
        }

        /// <summary>
        /// Закрывает все открытые файлы этого IP адреса.
        /// </summary>
        /// <param name="ip"></param>
		public static void CloseAllFiles(string ip)
		{
            // Releases every remote handle registered for ip. UnRegisterFile removes the instance
            // from the list, so index 0 is always the next one. The count is captured before the
            // loop starts.
            if(openFileTracker != null && openFileTracker.ContainsKey(ip))
            {
                int count = openFileTracker[ip].Count;
                for (int i = 0; i < count; i++)
                {
                    openFileTracker[ip][0].UnRegisterFile();
                }
            }
		}

        /// <summary>
        /// Drops the remote handle and connects again. OpenFile seeks back to filePosition, so
        /// reading resumes at the same offset.
        /// </summary>
        private void ReOpenFile()
        {
            if (IsDisposed)
                return;
            lock (fileLocker)
            {
                UnRegisterFile();
                OpenFile();
            }
        }
        
        /// <summary>
        /// Keeps at most one registered instance per IP and channel, and at most four per IP,
        /// releasing older handles before this one is added.
        /// </summary>
        private void RegisterFile()
        {
            if (IsDisposed)
                return;
            if (openFileTracker == null)
                openFileTracker = new Dictionary<string, List<FrameStreamMP6onDevice>>();
            lock (openFileTracker)
            {

                // Creates the per-IP list the first time that IP registers.
                if (!openFileTracker.ContainsKey(ip) || openFileTracker[ip] == null)
                    openFileTracker.Add(ip, new List<FrameStreamMP6onDevice>());

                bool alreadyHereInstanceDeletedFlag = false;
                lock (openFileTracker[ip])
                {
                    if (openFileTracker[ip].Count > 0)
                        {
                            // Another instance on the same channel loses its remote handle first.
                            // The loop breaks right after UnRegisterFile removes that instance, so
                            // enumeration stops before it sees the changed list.
                            foreach (var fileStreamOnDevice in openFileTracker[ip])
                                {
                                    if (fileStreamOnDevice.channel == channel)
                                    {
                                        fileStreamOnDevice.UnRegisterFile();
                                        alreadyHereInstanceDeletedFlag = true;
                                        break;
                                    }
                                }
                            // If no instance on the same channel was found and four are already
                            // registered, the oldest is released. For example, instances for
                            // channels 1, 2, 3 and 4 with a new channel 5 leave channels 2, 3, 4
                            // and 5.
                            if (alreadyHereInstanceDeletedFlag == false)
                            {
                                // больше 4х одного типа по каждому ip далее закрывать маловероятно.
                                if (openFileTracker[ip].Count == 4)
                                {
                                    // закрываем первый;
                                    openFileTracker[ip][0].UnRegisterFile();
                                }
                            }
                        }
                    // New entries go to the end, so index 0 is always the earliest registered
                    // instance.
                    openFileTracker[ip].Add(this);
                }
            }
        	
        }

        /// <summary>
        /// Disposes the remote handle and removes the instance from the tracker. This still runs on
        /// a disposed object as long as it holds a handle.
        /// </summary>
        private void UnRegisterFile()
        {
            if (IsDisposed && directSDKFile == null)
                return;
            lock (fileLocker)
            {
                directSDKFile?.Dispose();
                directSDKFile = null;
            }
            // Removing an instance that is not in the list leaves the list unchanged.
            lock (openFileTracker[ip])
            {
                openFileTracker[ip].Remove(this);
            }
        }
        #endregion file and stream management

		#region IFrameStream implementation

		#region Reading
        public override bool GetFirstVideoFrame(RawFrame frame)
        {
            if (IsDisposed)
                return false;
            return GetFirstFrame(frame, FrameType.Video);
        }
        /// <summary>
        /// Seeks to the first frame, just past the header, and then returns the first frame
        /// matching the requested type.
        /// </summary>
        public override bool GetFirstFrame(RawFrame frame, FrameType type)
        {
            if (IsDisposed)
                return false;
            lock (fileLocker)
                if (Seek(Marshal.SizeOf(fileHead)))
                    return GetNextFrame(frame, type);
            return false;
        }

        /// <summary>
        /// Reads frames from the current position, skipping those of other types, until it finds a
        /// match. Returns false at the end of the data or on a malformed header.
        /// </summary>
        public override bool GetNextFrame(RawFrame frame, FrameType type)
        {
            if (IsDisposed)
                return false;
            MP6Frame mp6Frame = frame as MP6Frame;
            if (mp6Frame == null)
                return false;
            // Opens the file lazily when it has never been opened and its size is still unknown.
            if (!isOpen && fileLength == 0)
                Open();

            // The basic frame-header size is measured once and cached.
            if (frameHeadLength == 0)
                frameHeadLength = Marshal.SizeOf(mp6Frame.frameHead);
            int headSize = frameHeadLength + extFrameHeadLength;
            try
            {
                lock (fileLocker)
                {
                    while (true)
                    {
                        if (IsDisposed)
                            return false;

                        // The offset of the frame start is captured before the read, because
                        // GetFrameFromDevice moves filePosition past the frame.
                        var position = filePosition;
                        // Fewer bytes left than one frame header means the end of the file.
                        if (fileLength - position < frameHeadLength)
                            return false;
                        if (!GetFrameFromDevice(out frame_content))
                            return false;

                        if (frame_content.Length < frameHeadLength)
                            return false;

                        // The header is filled from at most headSize bytes, including any extended
                        // header, and tagged with the frame's starting offset.
                        mp6Frame.FillHead(frame_content, this, position, Math.Min(headSize, frame_content.Length));

                        // A frame is accepted only if zeroFlag is 0, oneFlag is 1, the payload is
                        // at least 1 byte and the frame fits inside the file. Any failure ends the
                        // stream with false instead of throwing.
                        if (mp6Frame.frameHead.zeroFlag != 0 || mp6Frame.frameHead.oneFlag != 1 ||
                            mp6Frame.frameHead.nByteNum < 1 || position + mp6Frame.frameHead.nByteNum > fileLength)
                            return false;

                        if (framedata.Length < mp6Frame.frameHead.nByteNum)
                            framedata = new byte[mp6Frame.frameHead.nByteNum];
                        // Unknown accepts any frame. Otherwise the type must match exactly, except
                        // that a Video request accepts any video subtype through IsVideo, because
                        // && binds tighter than ||.
                        if (type == FrameType.Unknown || type == frame.Type || type == FrameType.Video && frame.IsVideo)
                        {
                            // The payload is copied from the end of the basic header,
                            // frameHeadLength bytes into frame_content, for nByteNum bytes.
                            Array.Copy(frame_content, frameHeadLength, framedata, 0, (long) mp6Frame.frameHead.nByteNum);
                            mp6Frame.Fill(framedata);
                            // Every returned frame has its offset recorded for later key-frame
                            // lookups.
                            RegFramePosition(mp6Frame.Type, mp6Frame.FrameTime, position);
                            // streamTime moves forward only on video frames.
                            if (mp6Frame.IsVideo)
                                streamTime = mp6Frame.FrameTime;
                            if (firstAudioFrameTimestamp == 0 && frame.Type == FrameType.Audio)
                            {
                                firstAudioFrameTimestamp = mp6Frame.firstAudioFrameTimestamp = mp6Frame.frameHead.nTimestamp;
                                ExtAudioFrameHead = mp6Frame.ExtAudioFrameHead;
                            }

                            return true;
                        }
                        // иначе только получаем timestamp кадра
                        if (firstAudioFrameTimestamp == 0)
                        {
                            // A skipped frame is still decoded when it is the first audio frame.
                            // This way the audio start timestamp and extended audio header are
                            // known even while only video is being requested.
                            if (frame.Type == FrameType.Audio)
                            {
                                firstAudioFrameTimestamp = mp6Frame.frameHead.nTimestamp;
                                Array.Copy(frame_content, frameHeadLength, framedata, 0, (long) mp6Frame.frameHead.nByteNum);
                                mp6Frame.Fill(framedata);
                                ExtAudioFrameHead = mp6Frame.ExtAudioFrameHead;
                            }
                        }
                    }
                }
            }
            catch (ThreadAbortException tae)
            {
                throw tae;
            }
            catch (Exception E)
            {
                // In temp mode the error names the local copy. Otherwise it names the remote path.
                throw new ReadingNextFrameException(ip, tempFileMode ? tempFileName : FileFullName, E);
            }
        }

		/// <summary>
		/// Opens the file if needed, seeks to the given byte offset and reads the next frame there.
		/// Returns false if the seek fails.
		/// </summary>
		public override bool GetFrame(long position, RawFrame frame)
        {
            lock (fileLocker)
            {
                if (!isOpen)
                    Open();
                return Seek(position) ? GetNextFrame(frame) : false;
            }
        }
		#endregion

		#region Seeking
        /// <summary>
        /// Estimates a byte offset from the average bytes per second, scans frames forward and
        /// steps back one second's worth of bytes whenever it starts past the target. Returns the
        /// time of the last frame scanned and restores the original position.
        /// </summary>
        protected override DateTime SeekTime(DateTime wantedTime)
        {
            if (IsDisposed)
                return DateTime.MinValue;
            DateTime ttt = DateTime.MinValue;
            DateTime maxKeyFT = DateTime.MinValue;
            MP6Frame frame = new MP6Frame();
            int fileFramesAvg;
            int count;
            bool countIsGoingUpFlag = false;
            if (!isOpen)
                Open();

            lock (fileLocker)
            {
                // Saves the starting position. The finally block restores it.
                long ssss = filePosition;
                try
                {
                    if (frameHeadLength == 0)
                        frameHeadLength = Marshal.SizeOf(frame.frameHead);

                    // Makes sure frame_content can hold at least one frame header.
                    if (frameHeadLength > frame_length)
                    {
                        frame_length = frameHeadLength;
                        frame_content = new byte[frame_length];
                    }

                    // A target at or before the start returns the first frame time without reading
                    // anything.
                    if (wantedTime <= firstFrameTime)
                        return firstFrameTime;

                    long cc;
                    //попытка не брать данные по всему пути 
                    //(файлы по 10-30 МБ проигрывались со скоростью (0,1-2 секунд на файл))
                    //UPD: 100% гарантии отсутствия кадров мелких по размеру нет, но риск возникновения 
                    //подобных случаев достаточно низкий
                    int headSize = frameHeadLength + extFrameHeadLength;
                    const int minCount = 16;

                    // Average bytes per second over the recording. For example, 30,000,000 bytes
                    // over 600 seconds between fileTime and lastFrameTime gives 50,000.
                    fileFramesAvg = (int)(fileLength / (lastFrameTime - fileTime).TotalSeconds);
                    // Offset estimate, one second early so the scan starts before the target. With
                    // the example above, a target 120 s after the start gives 50,000 × 119 =
                    // 5,950,000.
                    count = fileFramesAvg * ((int)(wantedTime - fileTime).TotalSeconds - 1);

                    // Keeps the estimate between minCount and fileLength minus one second's worth
                    // of bytes.
                    if (count < minCount)
                        count = minCount;
                    else if (count > fileLength - fileFramesAvg)
                        count = (int)fileLength - fileFramesAvg;
                    if (!Seek(count))
                        return ttt;
                    // cc stays at the scan's starting offset and is used as the base in the size
                    // check below.
                    cc = filePosition;

                    while (true)
                    {
                        while (GetFrameFromDevice(out frame_content))
                        {
                            frame.FillHead(frame_content, this, cc, Math.Min(headSize, (int) frame_content.Length));
                            if (frame.frameHead.zeroFlag != 0 || frame.frameHead.oneFlag != 1 ||
                                frame.frameHead.nByteNum < 1 || cc + frame.frameHead.nByteNum > fileLength)
                                return ttt;

                            // The frame's own offset is filePosition minus the bytes just read.
                            RegFramePosition(frame.Type, frame.FrameTime, filePosition - frame_content.Length);
                            ttt = frame.FrameTime;
                            // maxKeyFT holds the latest key frame seen. It is returned when the
                            // target lies beyond every key frame scanned.
                            if (frame.Type == FrameType.VideoI && frame.FrameTime > maxKeyFT)
                                maxKeyFT = frame.FrameTime;

                            // A key frame past the target ends the search if an earlier key frame
                            // before the target was already seen. Otherwise the scan has started
                            // too late, so it steps back by fileFramesAvg, for example from
                            // 5,950,000 to 5,900,000, unless it is already at minCount.
                            if (frame.Type == FrameType.VideoI && frame.FrameTime > wantedTime)
                            {
                                lastIntraVideoFrameTime = frame.FrameTime;
                                if (countIsGoingUpFlag && wantedTime > firstFrameTime)
                                    return ttt;
                                else if (!countIsGoingUpFlag)
                                    if (count == minCount)
                                        return ttt;
                                    else
                                    {
                                        count -= fileFramesAvg;

                                        if (count < minCount)
                                            count = minCount;
                                        if (!Seek(count))
                                            return ttt;
                                    }
                            }
                            // A key frame exactly at the target is returned at once.
                            if (frame.Type == FrameType.VideoI && frame.FrameTime == wantedTime)
                            {
                                lastIntraVideoFrameTime = frame.FrameTime;
                                return ttt;
                            }
                            // Marks that the scan has passed a key frame before the target, so the
                            // next key frame after the target is the answer.
                            if (frame.Type == FrameType.VideoI && frame.FrameTime < wantedTime)
                                countIsGoingUpFlag = true;

                            if (IsDisposed)
                                return DateTime.MinValue;
                        }
                        // When the data runs out, a target beyond the last key frame seen yields
                        // maxKeyFT. If no earlier key frame has been seen, the window steps back
                        // by one second's worth of bytes.
                        if (countIsGoingUpFlag && wantedTime > maxKeyFT)
                            return maxKeyFT;
                        else if (!countIsGoingUpFlag)
                            if (count == minCount)
                                return ttt;
                            else
                            {
                                count -= fileFramesAvg;

                                if (count < minCount)
                                    count = minCount;
                                if (!Seek(count))
                                    return ttt;
                            }
                    }
                }

                catch (ThreadAbortException tae)
                {
                    throw tae;
                }
                catch (Exception E)
                {
                    throw new SeekTimeInFrameStreamException(ip, tempFileMode ? tempFileName : FileFullName, E);
                }
                finally
                {
                    // The frame is disposed and the position restored. Seek errors here are
                    // published, not thrown, so they do not replace the method's result or its
                    // exception.
                    frame.Dispose();
                    try
                    {
                        Seek(ssss);
                    }
                    catch (ThreadAbortException)
                    {
                    }
                    catch (Exception E)
                    {
                        ExceptionManager.Publish(E);
                    }
                }
            }
        }
        
		#endregion // seeking

		#region Statistics
        /// <summary>
        /// Builds a list of every frame's type, time, offset and length on the first call and
        /// returns the cached list on later calls.
        /// </summary>
        public override FrameDescriptorCollection<FrameStatisticItem> GetFrameStatistic()
        {
            if (IsDisposed)
                return null;
            if (!isOpen)
                Open();
            // Returns null when there is no open data source for the current mode.
            if ((directSDKFile == null && !tempFileMode) || (tempFileMode && stream == null))
                return null;
			if (frameStatistic == null)
			{
				frameStatistic = new FrameDescriptorCollection<FrameStatisticItem>();
				lock (fileLocker)
				{
					long startPosition = filePosition;
					// The scan starts at the first frame, just after the header.
					if (!Seek(firstFramePosition))
					{
						frameStatistic = null;
						return null;
					}
					MP6Frame frame = new MP6Frame();
					try
					{
                        // The payload is copied from the end of HV_FRAME_HEAD within each frame
                        // buffer.
                        int frameHeadSize = Marshal.SizeOf(typeof(HV_FRAME_HEAD));
					    long p = filePosition;
						while (GetFrameFromDevice(out frame_content))
						{
						    // p is the offset where the current frame starts, captured before each
						    // read.
						    frame.FillHead(frame_content, this, p);
						    if (firstAudioFrameTimestamp == 0 && frame.Type == FrameType.Audio)
						    {
						        firstAudioFrameTimestamp = frame.frameHead.nTimestamp;
						        if (framedata.Length < frame.frameHead.nByteNum)
						            framedata = new byte[frame.frameHead.nByteNum];
						        Array.Copy(frame_content, frameHeadSize, framedata, 0, (long) frame.frameHead.nByteNum);
						        frame.Fill(framedata);
                                ExtAudioFrameHead = frame.ExtAudioFrameHead;
						    }
						    RegFramePosition(frame.Type, frame.FrameTime, p);
							frameStatistic.Add(new FrameStatisticItem(frame.Type, frame.FrameTime, (int)p, (int)frame.Frame_Length, 0, ""));
							// A frame with a zero-length payload ends the scan.
							if (frame.frameHead.nByteNum == 0)
								break;
                            p = filePosition;
                            if (IsDisposed)
                            {
                                frameStatistic = null;
                                return null;
                            }
						}
					}
					catch (ThreadAbortException)
					{
						// After an abort the cache stays null, so the next call builds it again.
						frameStatistic = null; 
					}
					catch (Exception E)
					{
						frameStatistic = null;
						throw new FrameStatisticUpdateException(ip, tempFileMode ? tempFileName : FileFullName, E);
					}
					finally
					{
						frame.Dispose();
						// The original read position is restored whether the scan finished or
						// failed.
						Seek(startPosition);
					}
				}
			}
			return frameStatistic;
		}

		/// <summary>
		/// Returns the byte offset of a key frame near wantedTime. Previous wants one before it,
		/// After wants one at or after it, and other types take the nearest found. Returns -1 when
		/// none fits.
		/// </summary>
		public override long GetNearIntraPosition(DateTime wantedTime, PositionSeekType type)
		{
            if (IsDisposed)
                return -1;
            if (!isOpen)
                Open();
            if (!tempFileMode)
            {
                if (FileFullName == null || FileFullName == "")
                    return -1;
            }
            else if (stream == null)
                return -1;
			// A target at or before the start maps to the first frame's offset, except for
			// Previous, which has nothing earlier.
			if (wantedTime <= firstFrameTime)
			{
				if (type != PositionSeekType.Previous)
					return intraVideoFramesPositions[firstFrameTime];

				return -1;
			}
            // Beyond the last known key frame, every type except After gets that key frame.
            if (lastKeyFrameTime != DateTime.MinValue && wantedTime > lastKeyFrameTime && type != PositionSeekType.After)
                return intraVideoFramesPositions[lastKeyFrameTime];

            // Beyond the last frame, SeekTime finds and caches the last key-frame time on the
            // first such call.
            if (wantedTime > lastFrameTime && type != PositionSeekType.After)
			{
				if (lastKeyFrameTime == DateTime.MinValue)
					lastKeyFrameTime = SeekTime(lastFrameTime);// методом дихотомии - на самом деле работает очень плохо 
				// If the time SeekTime returned has no recorded key-frame offset, the cache is
				// cleared and -1 is returned.
				if (!intraVideoFramesPositions.ContainsKey(lastKeyFrameTime))
				{
					lastKeyFrameTime = DateTime.MinValue;
					return -1;
				}
				return intraVideoFramesPositions[lastKeyFrameTime];
			}
			// After with a target past the end has nothing to return.
			if (type == PositionSeekType.After && wantedTime > lastFrameTime)
				return -1;
			DateTime prevTime = DateTime.MinValue;
			// While the key-frame index is incomplete and has not reached the target, SeekTime
			// scans around the target to fill it in.
			if (!isIntraVideoFramesPositionCompleted && lastIntraVideoFrameTime < wantedTime)
			{
				SeekTime(wantedTime);
                if (IsDisposed)
                    return -1;
				if (lastIntraVideoFrameTime != DateTime.MinValue)
				{
					// For Previous, when the key frame SeekTime stopped on is past the target, the
					// keys are walked in collection order, keeping the last one before wantedTime.
					if (type == PositionSeekType.Previous &&
						lastIntraVideoFrameTime > wantedTime && intraVideoFramesPositions.Count > 1)
					{
						foreach (DateTime dt in intraVideoFramesPositions.Keys)
						{
							if (dt >= wantedTime)// ключевой кадр известен
								break;
							prevTime = dt;
						}
					}
					else
						prevTime = lastIntraVideoFrameTime;
				}
			}
			else
			{
				// The index already covers the target. Previous keeps the last key before it,
				// other types take the first key at or after it, and if every key is earlier, the
				// last key visited is used.
				foreach (DateTime dt in intraVideoFramesPositions.Keys)
				{
					if (dt >= wantedTime)
					{
						if (type == PositionSeekType.Previous)
							break;
                        // 15.07.15 - after seeking by dates it seems, the result can be
                        // keys frame prior to wanted time, so the player works in a loop because of over bounds of streamm 
						prevTime = dt;
						break;
					}
					prevTime = dt;
				}
			}
			// Returns -1 when nothing was found, or when an After request could only find an
			// earlier key frame.
			if (prevTime == DateTime.MinValue || (type == PositionSeekType.After && prevTime < wantedTime))
				return -1;
			return intraVideoFramesPositions[prevTime];
		}
		#endregion // statistics

		#endregion
		#region другие методы



		/// <summary>
		/// Находит последний кадр видео и обновляет lastFrameTime.
		/// 
		/// Начинает чтение за 10000 байт до конца файла и, пока видеокадр не найден,
		/// отступает к началу файла шагами по 2000 байт.
		/// </summary>
		private bool FindLastVideoFrame()
		{
            if (IsDisposed)
                return false;
			// curr is the start of the current scan window, beginning 10000 bytes before the end.
			// Files of 10000 bytes or less are scanned from offset 0.
			int curr = 0;
			int curPos;
			// Int32.MaxValue lets the first window run to the end of the file. Later windows stop
			// once they pass the start of the previous window. For example, fileLength 50,000
			// scans from 40,000 first, then from 38,000 up to just past 40,000.
			int	prevPos = Int32.MaxValue;
			bool lastVideoFound = false;
			DateTime lastVideoFrameTime = DateTime.MinValue;
            MP6Frame frame = new MP6Frame();
			lock (fileLocker)
			{
				// The search runs only with an open remote handle and a known length.
				if (directSDKFile != null && fileLength != -1)
				{	
					curPos = (int)filePosition;
					try
					{
						if (fileLength > 10000)
							curr = (int)(fileLength - 10000);
						if (!Seek(curr))
							return false;
					    int headSize = frameHeadLength + extFrameHeadLength;
						while (true)
						{
							while (GetFrameFromDevice(out frame_content))
							{
							    frame.FillHead(frame_content, this, filePosition - frame_content.Length, Math.Min(headSize, frame_content.Length));
							    // A malformed header ends the search with false. lastFrameTime is
							    // still set in the finally block.
							    if (frame.frameHead.zeroFlag != 0 || frame.frameHead.oneFlag != 1 ||
							        frame.frameHead.nByteNum < 1 || curPos + frame.frameHead.nByteNum > fileLength)
							        return false;
							    RegFramePosition(frame.Type, frame.FrameTime,
							                     filePosition - frame_content.Length);
							    // The latest key-frame time is kept for GetNearIntraPosition.
							    if (frame.Type == FrameType.VideoI && frame.FrameTime > lastKeyFrameTime)
							        lastKeyFrameTime = frame.FrameTime;
							    if (frame.IsVideo)
							    {
							        lastVideoFound = true;
							        lastVideoFrameTime = frame.FrameTime;
							    }
							    if (IsDisposed)
							        return false;
							    if (prevPos < filePosition)
									break;
							}
							if (!lastVideoFound)
							{
	                            // Reaching the start of the file without any video frame stops the
	                            // search. lastFrameTime then becomes DateTime.MinValue.
	                            if (curr == 0)
								{
									break;
								}

	                            prevPos = curr;
								curr -= 2000;
								if (curr < 0)
									curr = 0;
								if (!Seek(curr))
									return false;
								if (IsDisposed)
	                                return false;
							}
							else
								break;
						}
					}
					finally
					{
						// Runs on every exit, so an early return still stores whatever video time
						// was found, or DateTime.MinValue.
						lastFrameTime = lastVideoFrameTime;
						try
						{
							Seek(curPos);
						}
						catch
						{
							// ошибки чтения файла с хвоста, если такие есть - глючат, 
							// после чего уже перепозиционирование делать нельзя, т.к. файл мог быть закрыт или не существовать
							// при этом он не будет перечитываться
						}
					}
				}
			}
		    return true;
		}
		#endregion

		#region IDisposable implelemtation
		/// <summary>
		/// The file is closed only when a data source exists for the current mode.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
        		if ((directSDKFile != null && !tempFileMode) || (tempFileMode && stream != null))
					CloseFile();
			}
            base.Dispose(disposing);
		}
		#endregion

		#region work with file methods

        #region Read/Seek
        /// <summary>
        /// Hides the base Read. In remote mode it reads length bytes from the device and reconnects
        /// after failures, except SDK response-code errors. In temp mode it reads from the local
        /// copy and marks the copy as most recently used.
        /// </summary>
        private new bool Read(uint length, out byte[] readData)
        {
            readData = null;
            if (IsDisposed)
                return false;
            if (!tempFileMode)
            {
                try
                {
                    if (directSDKFile == null)
                        OpenFile();
                    if (IsDisposed)
                        return false;
                    try
                    {
                        readData = directSDKFile.Read(length, 1);
                        // A short read returns false and leaves filePosition unchanged.
                        if (readData.Length != length)
                            return false;
                        filePosition += length;
                        return true;
                    }
                    catch (ThreadAbortException tae)
                    {
                        throw tae;
                    }
                    catch (Exception E)
                    {
                        // Unless CheckInnerException finds an SDKResponseCodeException, the
                        // connection is reopened at filePosition before returning false, so the
                        // caller can try again.
                        if (!E.CheckInnerException((e) => e is SDKResponseCodeException) && !IsDisposed)
                            ReOpenFile();
                        return false;
                    }
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception E)
                {
                    throw new RemoteFileReadException(ip, FileFullName, E);
                }
            }
            try
            {
                if (stream == null)
                    OpenFile();
                readData = new byte[length];
                if (stream.Read(readData, 0, (int) length) < length)
                        return false;
                // Moves this instance to the end of fileAccessTimes, which keeps index 0 as the
                // least recently read cached copy.
                if(fileAccessTimes.Contains(this))
                {
                    fileAccessTimes.Remove(this);
                    fileAccessTimes.Add(this);
                }
                // In temp mode the position is taken from the stream after the read.
                filePosition = stream.Position;
            }
            catch (ThreadAbortException)
            {
                // An abort is absorbed here, and the method returns false.
                readData = null;
            }
            catch (Exception E)
            {
                readData = null;
                throw new LocalFileReadException(tempFileName, E);
            }
            return readData != null;
        }

        /// <summary>
        /// Moves the read position in the current mode. Returns true on success and throws a
        /// mode-specific seek exception on failure.
        /// </summary>
        private bool Seek(long position)
        {
            if (IsDisposed)
                return false;
            bool isSuslessFlush = false;
            if (!tempFileMode)
            {
                try
                {
                    if (fileHandle == IntPtr.Zero)
                        OpenFile();
                    directSDKFile.Seek((int)position, SeekOrigin.Begin);
                    filePosition = position;
                    isSuslessFlush = true;
                }
                catch (ThreadAbortException tae)
                {
                    throw tae;
                }
                catch (Exception E)
                {
                    // An existing RemoteFileSeekException is rethrown as it is, without another
                    // layer of wrapping.
                    throw (E as RemoteFileSeekException) == null? new RemoteFileSeekException(ip, FileFullName, E): E;
                }
            }
            else
            {
                try
                {
                    if (stream == null)
                        OpenFile();
                    // stream.Seek returns the new position, which becomes filePosition.
                    filePosition = stream.Seek(position, SeekOrigin.Begin);
                    isSuslessFlush = true;
                }
                catch (ThreadAbortException tae)
                {
                    throw tae;
                }
                catch (Exception E)
                {
                    throw new LocalFileSeekException(tempFileName, E);
                }
            }
            return isSuslessFlush;
        }

        /// <summary>
        /// Reads one whole frame, header and payload, from the device. A timeout reconnects and
        /// retries, up to three attempts. Any other error, or an empty frame, returns false.
        /// </summary>
        private bool GetFrameFromDevice(out byte[] frame)
        {
            frame = null;
            if (IsDisposed)
                return false;
            try
            {
                if (directSDKFile == null)
                    OpenFile();
                
                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        int localFrameSize;
                        frame = directSDKFile.ReadFrame(out localFrameSize);
                        // The position is derived by subtracting localFrameSize from fileLength.
                        // For example, fileLength 5,000 and localFrameSize 3,200 give filePosition
                        // 1,800.
                        filePosition = fileLength - localFrameSize;
                        return frame.Length != 0;
                    }
                    catch (Exception E)
                    {
                        if (E.CheckInnerException((e) => e is TimeoutException))
                        {
                            if (IsDisposed)
                                return false;
                            ReOpenFile();
                        }
                        else 
                            return false;
                    }
                }

                // Three timeouts in a row end with false.
                return false;
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception E)
            {
                throw new RemoteFileFrameReadException(ip, FileFullName, E);
            }
        }

        #endregion Read/Seek

        #region SaveFile
        /// <summary>
        /// Сохраняет файл (с изменением имени на локальное по заданному адресу).
        /// </summary>
        /// <param name="destPath">Назначение, куда сохранять. "\" - должен быть в конце.</param>
        /// <param name="typeSuffix">Суффикс типа события.</param>
        public override void SaveFile(string destPath, string typeSuffix)
        {
            if (IsDisposed)
                return;
            // Resets the cancellation and erase flags and the list of written copies under the
            // cancelSave lock before the copy starts.
            lock (cancelSave)
            {
                cancelSave = false;
                eraseCopied = false;
                isSavingFileNow = true;
                backedFileList.Clear();
            }
            FileStream backup = null;
            int prevPosition = 0;
            bool filewasnotopened = false;

            try
            {
                lock (fileLocker)
                {
                    // If the file was not open, it is opened in remote mode, and the handle is
                    // released again in the finally block.
                    if (fileHandle == IntPtr.Zero)
                    {     /* Файл не был открыт, требуем открытия */
                        tempFileMode = false;
                        filewasnotopened = true;
                        Open();
                    }
                    // The last frame time is needed for the copy's file timestamps.
                    if (lastFrameTime == DateTime.MinValue)
                        FindLastVideoFrame();
                }
                // Underscores become hyphens and typeSuffix is placed before ".264". For example,
                // "10_20_30.264" with suffix "A" becomes "10-20-30A.264".
                destPath = destPath + FileName.Replace('_', '-').Replace(".264", typeSuffix + ".264");
                DirectoryInfo fullDirInfo = new DirectoryInfo(Path.GetDirectoryName(destPath));
                if (!fullDirInfo.Exists)
                    fullDirInfo.Create();

                long freeBytesAvailable;
                long totalNumberOfBytes;
                long totalNumberOfFreeBytes;
                FSTools.GetDirFreeSpace(fullDirInfo.FullName, out freeBytesAvailable, out totalNumberOfBytes, out totalNumberOfFreeBytes);

                // At least twice the file size must be free. Otherwise
                // NotEnoughSpaceOnDriveException is thrown without wrapping.
                if (freeBytesAvailable < 2*fileLength)
                    throw new NotEnoughSpaceOnDriveException(ip, FileFullName, freeBytesAvailable);

                // Copies in chunks of 1 << 18 = 262,144 bytes. A 600,000-byte file is copied as
                // 262,144, 262,144 and 75,712 bytes.
                uint fileLeftLength = (uint)fileLength;
                uint curLength = (1 << 18);
                if (fileLeftLength < curLength)
                    curLength = fileLeftLength;
                lock (fileLocker)
                {
                    backup = new FileStream(destPath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                    backedFileList.Add(destPath);
                    prevPosition = (int) filePosition;
                    while (fileLeftLength > 0)
                    {
                        lock (cancelSave)
                        {
                            // Cancellation is checked between chunks and stops the copy, leaving a
                            // partial file.
                            if ((bool)cancelSave)
                            {
                                cancelSave = false;
                                break;
                            }
                        }
                        byte[] readData;

                        // A failed chunk read aborts the copy with RemoteFileReadException.
                        if (!Read(curLength, out readData))
                            throw new RemoteFileReadException(ip, FileFullName, null);

                        backup.Write(readData, 0, readData.Length);
                        fileLeftLength -= curLength;
                        if (fileLeftLength < curLength)
                            curLength = fileLeftLength;
                        // Progress is reported as a whole-number percentage of fileLength copied
                        // so far.
                        savingProgressHandler?.Invoke((int) ((float) (fileLength - fileLeftLength)/fileLength*100));
                        backup.Flush();
                    }
                }
                backup.Close();
                backup = null;

                // Sets the copy's creation time to the recording start, and its write and access
                // times to the last frame time, or to the start if that is not later.
                var t = new FileInfo(destPath)
                            {
                                CreationTime = fileTime,
                                LastWriteTime = (lastFrameTime > fileTime) ? lastFrameTime : fileTime,
                                LastAccessTime = (lastFrameTime > fileTime) ? lastFrameTime : fileTime
                            };
            }
            catch (ThreadAbortException tae)
            {
                throw tae;
            }
            catch (Exception E)
            {
                if (E is NotEnoughSpaceOnDriveException)
                    throw E;
                throw new FrameStreamToFileException(ip, FileFullName, destPath, E);
            }
            finally    
            {
                /* Осуществляем возврат в исходное состояние */
                try
                {
                    // The position is restored, and filePosition is set to the saved value even if
                    // the seek throws.
                    Seek(prevPosition);
                }
                finally
                {
                    filePosition = prevPosition;
                    try
                    {
                        // A handle opened only for this save is released here.
                        if (filewasnotopened)
                            UnRegisterFile();
                        if (backup != null)
                        {
                            backup.Close();
                            backup = null;
                        }
                    }
                    catch
                    {
                    }
                    // If eraseCopied was set during the save, every file written is deleted.
                    if (eraseCopied)
                    {
                        foreach (string filename in backedFileList)
                            try
                            {
                                if (File.Exists(filename))
                                    File.Delete(filename);
                            }
                            catch
                            {
                            }
                        backedFileList.Clear();
                    }
                }
                // Clears the saving flag on every exit from the method.
                isSavingFileNow = false;
            }
        }
        #endregion save file methods
		
		#region store file in temp folder methods

        /// <summary>
        /// Downloads the file to storageDir\ip\channel\date\name unless a copy of the same length
        /// already exists. It then opens that copy for reading and adds this instance to the end of
        /// the LRU list.
        /// </summary>
        private void StoreFileInTemp()
        {
            if (IsDisposed)
                return;
            var fullPath = ip + "\\" + channel + "\\" + fileTime.ToString("yyyy-MM-dd") + "\\" + FileName;
            if (!File.Exists(storageDir + fullPath) || 
                new FileInfo(storageDir + fullPath).Length != fileLength)
            {
                long freeBytesAvailable;
                long totalNumberOfBytes;
                long totalNumberOfFreeBytes;
                // The first free-space check is made on the system temp path. Later checks use
                // storageDir.
                FSTools.GetDirFreeSpace(Path.GetTempPath(), out freeBytesAvailable, out totalNumberOfBytes, out totalNumberOfFreeBytes);

                // освобождаем в кэше...
                while (freeBytesAvailable < 2 * fileLength)
                {
                    if (fileAccessTimes.Count <= 0)
                        break;
                    // Evicts the least recently read cached copy. CloseFile removes it from the
                    // list, so the loop ends once enough space is free or the list is empty.
                    fileAccessTimes[0].CloseFile();
                    FSTools.GetDirFreeSpace(storageDir, out freeBytesAvailable, out totalNumberOfBytes, out totalNumberOfFreeBytes);
                }
                // SaveFile performs the actual download to the cache path.
                SaveFile(storageDir + fullPath, "");
                hasCreatedTemp = true;
            }
            tempFileName = storageDir + fullPath;
            // The copy is opened with FileShare.ReadWrite and positioned at filePosition so
            // reading continues from the same offset.
            stream = new FileStream(tempFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            stream.Seek(filePosition, SeekOrigin.Begin);
            lock (fileAccessTimes)
            {
                // The instance is added at the end of the list as the most recently used cached
                // copy.
                fileAccessTimes.Add(this);
            }
        }
        #endregion store file
		#endregion работы с файлом

    }
}
