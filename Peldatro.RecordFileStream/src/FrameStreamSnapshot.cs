/*
 * Presents a list of still-image files as a seekable frame stream in which every frame is a key
 * frame. Open reads a capture time, camera address, channel and device from each file name, or
 * uses the file's creation time when the name does not parse, and keeps the files in a time-sorted
 * dictionary. The stream position is the chosen frame's time encoded with DateTime.ToBinary, or -1
 * when nothing is pending. GetNextFrame loads the image into a BmpFrame and then moves the
 * position to the next later time, so repeated calls walk the files in time order. Each reader
 * takes InternalDisposeLockObject and checks IsDisposed again inside it.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using VideoSource;
using Peldatro.AudioVideoFormats;
using Peldatro.RecordFileStreamBase;


namespace Peldatro.RecordFileStream
{
    public class FrameStreamSnapshot : FrameStream
    {
        protected List<string> snapshotFileNames;
        /// <summary>
        /// Holds DateTime.ToBinary of a key in snapshotFiles, or -1 when there is nothing left to
        /// read.
        /// </summary>
        protected long streamPosition = -1;
        /// <summary>
        /// Maps capture time to path. The sorting makes the first and last keys the time span and
        /// makes enumeration the playback order. Keys are unique, so two files with the same time
        /// cannot both be kept.
        /// </summary>
        protected SortedDictionary<DateTime, string> snapshotFiles = new SortedDictionary<DateTime, string>();

               
        public override StreamFormat VideoFormat
        {
            get { return StreamFormat.SNAPSHOT; }
        }
        
        public override string FileName
        {
            get { return FileFullName; }
        }

        public override string FileFullName
        {
            get
            {
                // Built from the first and last dictionary keys that Open stores, because the
                // stream spans many files.
                return "Snapshots_" + this.IP + "_" + this.Channel.ToString() + "_" +
                    this.FirstFrameTime.ToString("dd.MM.yyyy-HH:mm:ss.fff") + "_" + 
                    this.LastFrameTime.ToString("dd.MM.yyyy-HH:mm:ss.fff");
            }
        }
        
        public override int VideoFramesTotalCount
        {
            get { return IntraFramesTotalCount; }
        }
        public override int IntraFramesTotalCount
        {
            get
            {
                if (snapshotFiles == null)
                    return 0;
                return snapshotFiles.Count;
            }
        }

        public override int GopGroupSize
        {
            get { return 1; }
        }
        
        public override long StreamPosition
        {
            get { return streamPosition; }
            set { streamPosition = value; }
        }
        
        public override DateTime StreamTime
        {
            get {
                // -1 means the end or an unset position. Any other value decodes back to the
                // frame's capture time.
                if (streamPosition == -1)
                    return DateTime.MinValue;
                else
                    return DateTime.FromBinary(streamPosition);
            }
        }

        public List<string> SnapshotFileNames
        {
            get { return snapshotFileNames; }
            set { snapshotFileNames = value; }
        }

        public FrameStreamSnapshot() { }

        public FrameStreamSnapshot(List<string> snapshotFileNames)
        {
            this.snapshotFileNames = snapshotFileNames;
        }

        public override void Open()
        {
            if (isOpen)
                return;

            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                    return;

                if (snapshotFileNames != null)
                {
                    ConString conString = new ConString();
                    string deviceInfo = "";
                    DateTime time;
                    foreach (string fileName in snapshotFileNames)
                    {
                        time = DateTime.MinValue;

                        try
                        {
                            // A name that parses but gives no time is handled like one that does
                            // not parse. A duplicate parsed time makes Add throw, and the empty
                            // catch swallows it. Because time is already set at that point, the
                            // file is dropped rather than filed under its creation time.
                            if (ParseFileName(fileName, ref conString, ref deviceInfo, ref time) && time != DateTime.MinValue)
                            {
                                snapshotFiles.Add(time, fileName);

                                // Device, address and channel come from the first file that
                                // parses. Later files do not override them.
                                if (deviceName == "")
                                    deviceName = deviceInfo;

                                if (ip == "")
                                {
                                    ip = conString.ip;
                                    channel = (int)conString.channel;
                                }
                            }
                        }
                        catch { }

                        // This is the fallback for names that did not parse. The creation time
                        // becomes the key, and the file is skipped if it does not exist or that
                        // time is already taken.
                        if (time == DateTime.MinValue)
                        {
                            FileInfo file = new FileInfo(fileName);
                            if (file.Exists && !snapshotFiles.ContainsKey(file.CreationTime))
                                snapshotFiles.Add(file.CreationTime, fileName);
                        }
                    }

                    // With no usable files, streamPosition keeps its -1, so reads return false.
                    // Example: keys 10:00:00.000 and 10:00:02.500 give a duration of 2500 ms.
                    if (snapshotFiles.Count > 0)
                    {
                        firstFrameTime = snapshotFiles.Keys.First();
                        streamPosition = firstFramePosition = firstFrameTime.ToBinary();
                        lastFrameTime = snapshotFiles.Keys.Last();
                        duration = (long)(lastFrameTime - firstFrameTime).TotalMilliseconds;
                    }
                }

                isOpen = true;
            }
        }

        public static RawFrame GetEmptyFrame()
        {
            return new BmpFrame();
        }

        public override RawFrame GetFrameBlank()
        {
            return GetEmptyFrame();
        }

        /// <summary>
        /// The loop keeps the latest key before wantedTime and stops at the first key at or after
        /// it. For KeyFrame, that later key is used only when no earlier key exists and it is
        /// within one second. Other types take the later key, or the last key when every key is
        /// earlier. Previous then returns -1 if that result is earlier than wantedTime. Example:
        /// keys 10:00:00 and 10:00:05, wanted 10:00:03: KeyFrame gives 10:00:00, the other types
        /// give 10:00:05.
        /// </summary>
        public override long GetNearIntraPosition(DateTime wantedTime, PositionSeekType type)
        {
            if(IsDisposed)
                return -1;
            lock (InternalDisposeLockObject)
            {
                if(IsDisposed)
                    return -1;

                if (snapshotFiles.Count == 0)
                    return -1;

                DateTime foundTime = DateTime.MinValue;
                foreach (DateTime time in snapshotFiles.Keys)
                {
                    if (time >= wantedTime)
                    {
                        if (type == PositionSeekType.KeyFrame)
                        {
                            if (foundTime != DateTime.MinValue || (time - wantedTime).TotalSeconds > 1)
                                break;
                        }

                        foundTime = time;
                        break;
                    }
                    else
                        foundTime = time;
                }

                if (foundTime == DateTime.MinValue || (type == PositionSeekType.Previous && foundTime < wantedTime))
                    return -1;

                return foundTime.ToBinary();
            }
        }

        public override bool GetFirstFrame(RawFrame frame, FrameType type)
        {
            if (IsDisposed)
                return false;
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                    return false;
                // Rewinds to the earliest file and reads it through GetNextFrame, which also
                // advances the position. The lock is entered again there, which Monitor allows on
                // the same thread.
                if (firstFramePosition != -1)
                {
                    streamPosition = firstFramePosition;
                    return GetNextFrame(frame, type);
                }

                return false;
            }
        }

        public override bool GetNextFrame(RawFrame frame, FrameType type)
        {
            // Only video-type requests into a BmpFrame are served, because each snapshot is a
            // single decoded picture.
            if (type != FrameType.VideoI && type != FrameType.Video && type != FrameType.JPEG)
                return false;

            BmpFrame bmpFrame = frame as BmpFrame;
            if (bmpFrame == null)
                return false;

            if (IsDisposed)
                return false;
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                    return false;
                DateTime frameTime = DateTime.MinValue;
                Bitmap picutre = null;
                try
                {
                    if (streamPosition == -1)
                        return false;

                    frameTime = DateTime.FromBinary(streamPosition);

                    // A position that is not an exact key reads nothing. The finally block still
                    // moves the position to the next later key.
                    if (!snapshotFiles.ContainsKey(frameTime))
                        return false;

                    picutre = LoadFile(snapshotFiles[frameTime]);

                    if (picutre != null)
                    {
                        bmpFrame.Fill(picutre, frameTime, this);
                        return true;
                    }
                }
                catch (System.Threading.ThreadAbortException)
                {
                    if(picutre != null)
                        picutre.Dispose();

                    throw;
                }
                catch (Exception e)
                {
                    if(picutre != null)
                        picutre.Dispose();

                    // Load and fill failures are rethrown wrapped with the camera address.
                    // ThreadAbortException is rethrown unchanged.
                    throw new ReadingNextFrameException(IP, "", e);
                }
                finally
                {
                    // This runs on every exit once the position was decoded, failures included, so
                    // a bad file is skipped on the next call. At the last key the position becomes
                    // -1. Otherwise it becomes the first key strictly later than frameTime.
                    // Example: with keys 10:00:00, :01 and :02, reading :01 leaves the position at
                    // :02.
                    if (snapshotFiles.Count > 0 && frameTime >= snapshotFiles.Keys.Last())
                        streamPosition = -1;

                    if (frameTime != DateTime.MinValue && snapshotFiles.Count > 0 && frameTime < snapshotFiles.Keys.Last())
                    {
                        IEnumerable<DateTime> nextKeys = snapshotFiles.Keys.SkipWhile((keyValue, index) => keyValue <= frameTime);
                        if (nextKeys != null)
                            streamPosition = nextKeys.First().ToBinary();
                    }
                }
            }
            return false;
        }

        public override bool GetFrame(long position, RawFrame frame)
        {
            if (IsDisposed)
                return false;
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                    return false;
                streamPosition = position;
                return GetNextFrame(frame);
            }
        }

        /// <summary>
        /// Copies the decoded image into a new Bitmap and disposes the Image, because
        /// Image.FromFile keeps its file locked until it is disposed. A missing file gives null,
        /// and decode errors become SnapshotLoadException.
        /// </summary>
        protected virtual Bitmap LoadFile(string fileName)
        {
            FileInfo file = new FileInfo(fileName);
            if (!file.Exists)
                return null;

            Bitmap bmp;
            try
            {
                using (Image image = Image.FromFile(fileName, true))
                    bmp = new Bitmap(image);
            }
            catch (System.Threading.ThreadAbortException tae)
            {
                throw tae;
            }
            catch (Exception e)
            {
                throw new SnapshotLoadException(fileName, e);
            }

            return bmp;
        }
    }
}
