/*
 * Writes camera frames into recording files and supplies the file handling that derived recorders
 * share. OpenFile builds a dated path from the camera's address, port, device name and channel,
 * creates the directories and then calls SpecificInitWrittenFile. WriteFrame, the pre-buffer
 * methods and CloseFile are hooks that do nothing in this class. For the Dravinia format, a file
 * header is marshalled once and written at open, and each frame is appended as a header, optional
 * serialized title data and its content. Closing a Dravinia file appends a frame index and then
 * overwrites the end-header area near the start of the file. AVI and IFileWriter files can take
 * extra mono audio streams and are closed through CloseAviFile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Runtime.Remoting;

using System.Runtime.InteropServices;




using Peldatro.Dravinia;
using Peldatro.CameraStream;
using Peldatro.AudioVideoFormats;
using Peldatro.AVIWrapper;
using Peldatro.RecordFileStreamBase;
using Peldatro.RecordFileStreamBase.TimeStampStatistic;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Microsoft.Win32;


namespace Peldatro.Camera
{
    /// <summary>
    /// Reused managed and unmanaged buffers hold the per-file and per-frame headers. The unmanaged
    /// ones stay allocated until Dispose frees them.
    /// </summary>
    public class Recorder : CheckDisposable, IAMRecorder
    {
        protected IAMCamera camera;
            
            
        /// <summary>
        /// This holds the marshalled Dravinia file header. It is built on first need and kept until
        /// Reset clears it, so every file opened in between gets the same bytes.
        /// </summary>
        protected byte[] fileHeader;    
        /// <summary>
        /// One buffer is shared by every frame header. CreateDraviniaFrameHeader overwrites it on
        /// each call and returns it.
        /// </summary>
        private byte[] frameHeader; 
        /// <summary>
        /// The end-header bytes are allocated on the first close and reused for later closes.
        /// </summary>
        protected byte[] endFileHeader;
            
        /// <summary>
        /// This buffer receives frame content copied from unmanaged memory. It only grows, so it
        /// can be longer than the current frame.
        /// </summary>
        protected byte[] frameBuffer;   
            
        protected int videoFramesTotal;
        protected int videoFramesBad; 
        protected int audioFramesTotal;
        protected int audioFramesBad; 
        /// <summary>
        /// Unmanaged scratch memory for marshalling frame and end headers. Each block is allocated
        /// on first use, reused after that, and freed in Dispose.
        /// </summary>
        IntPtr ptrFrameHead = IntPtr.Zero;
        IntPtr ptrEndFileHead = IntPtr.Zero;

        /// <summary>
        /// The list is created by CreatePreBuffer. It stays null until then, and ClearPreBuffer
        /// allows for that.
        /// </summary>
        protected List<byte[]> preBuffer; 
        protected int preBufferCapacity; 
         
        /// <summary>
        /// Each match is a single allowed character: a Latin or Cyrillic letter, a digit, a space
        /// or one of the listed punctuation marks. Joining the matches drops every other character.
        /// </summary>
        private static Regex validSimbolsForFileName =
            new Regex(@"[a-zA-Zа-яА-Я0-9ёЁ№.,()\-*{}\[\]';#@$%&_ ]");

        protected TargetVideoFormat targetVideoFormat = TargetVideoFormat.Unknown;

        public event StreamStateChangedHandler StreamStateChanged;

        /// <summary>
        /// Passes camera stream-state changes on to this recorder's subscribers. When no one has
        /// subscribed, the event is skipped.
        /// </summary>
        void OnStreamStateChanged(IAMCamera device, StreamState state)
        { 
            if (StreamStateChanged != null)
            {
                StreamStateChanged(device, state);
            }
        }

        protected bool isVideoEnabled = true; 
        public bool IsVideoEnabled
        {
            get { return isVideoEnabled; }
            set { isVideoEnabled = value; }
        }

        protected bool isAudioEnabled = true; 
        public bool IsAudioEnabled
        {
            get { return isAudioEnabled; } 
            set { isAudioEnabled = value; }
        }

        /// <summary>
        /// Число записанных кадров видео
        /// </summary>
        public int VideoFramesTotal
        {
            get { return videoFramesTotal; }
            set { videoFramesTotal = value; }
        }

        /// <summary>
        /// Число некорректных видеокадров
        /// </summary>
        public int VideoFramesBad
        {
            get { return videoFramesBad; }
            set { videoFramesBad = value; }
        }

        /// <summary>
        /// Число записанных кадров аудио
        /// </summary>
        public int AudioFramesTotal
        {
            get { return audioFramesTotal; }
            set { audioFramesTotal = value; }
        }

        /// <summary>
        /// Число некорректных аудиокадров
        /// </summary>
        public int AudioFramesBad
        {
            get { return audioFramesBad; }
            set { audioFramesBad = value; }
        }

        /// <summary>
        /// The stream descriptors for the Dravinia file header. This class returns null, so
        /// CreateDraviniaFileHeader throws unless a derived class overrides this property.
        /// </summary>
        protected virtual DRAVINIA_STREAM_HEAD_STORE[] Dravinia_Stream_Heads
        {
            get { return null; }
        }
        public ILockObjectFactory LockObjectFactoryForArchive { get; set; }
        public bool IsUseTimeStampStatistic { get; set; }

        /// <summary>
        /// Time-stamp statistics are on by default, and no archive lock factory is set.
        /// </summary>
        public Recorder(IAMCamera camera, bool isNewAlignmentMethodFrameRate = false)
        {
            this.camera = camera;
            this.IsNewAlignmentMethodFrameRate = isNewAlignmentMethodFrameRate;
            this.LockObjectFactoryForArchive = null;
            IsUseTimeStampStatistic = true;

            if (camera != null)
            { 
                // Subscribing here ties the recorder to the camera's events until Dispose removes
                // the handler.
                camera.StreamStateChanged +=
                    new StreamStateChangedHandler(OnStreamStateChanged);
            } 
        }


        /// <summary>
        /// This chains to the first constructor, so the event subscription and defaults are set
        /// before the video and audio flags are replaced.
        /// </summary>
        public Recorder(IAMCamera camera, bool isVideoEnabled, bool isAudioEnabled, bool isNewAlignmentMethodFrameRate = false)
            : this(camera, isNewAlignmentMethodFrameRate)
        {
 
            this.isVideoEnabled = isVideoEnabled;
            this.isAudioEnabled = isAudioEnabled;
        }


        public bool IsNewAlignmentMethodFrameRate { get; protected set; }

        /// <summary>
        /// Открывает файл для записи данных собственного формата 
        /// </summary> 
        /// <param name="dirPath">Путь к каталогу. В него будет записан созданный файл</param>
        /// <param name="filePrefix">Префикс файла записи для его идентификации</param>
        /// <param name="containerFormat">Формат файла записи</param>
        /// <returns>Описание созданного файла записи</returns>
        public WrittenFile OpenFile(string dirPath, string filePrefix, ContainerFormat containerFormat)
        {
            return OpenFile(GetFileName(dirPath, filePrefix, containerFormat, DateTime.Now), containerFormat);
        }

        public WrittenFile OpenFile(string dirPath, string filePrefix, ContainerFormat containerFormat, DateTime openFileTime)
        {           
            return OpenFile(GetFileName(dirPath, filePrefix, containerFormat, openFileTime), containerFormat);
        }
        /// <summary>
        /// Every failure, including one from the archive lock or from a derived
        /// SpecificInitWrittenFile, is rethrown as VideoFileWriteException with the file name.
        /// </summary>
        public virtual WrittenFile OpenFile(string fileName, ContainerFormat containerFormat)
        {
            try
            {
                WrittenFile writtenFile = new WrittenFile();
                writtenFile.FullFileName = fileName;
                writtenFile.containerFormat = containerFormat;

              
                // When a factory is set, directory creation and file setup run inside a lock on
                // the object the factory gives for this file name. The lock object is disposed
                // once the lock is released.
                if (LockObjectFactoryForArchive != null)
                {
                    
                    using (var lockObject = LockObjectFactoryForArchive.GetLockObject(fileName))
                    {
                        lock (lockObject.Object)
                        {
                            CreateDirectoriesAndFile(fileName, writtenFile);
                        }
                    } 
                }
                else
                {
                    CreateDirectoriesAndFile(fileName, writtenFile);
                }
                return writtenFile;
            }
            catch(Exception ex) {                
                throw new VideoFileWriteException(fileName, ex);
            }
        }

        /// <summary>
        /// Directories are created before the derived setup step, which may open the file itself.
        /// Directory.CreateDirectory does nothing for folders that already exist.
        /// </summary>
        private void CreateDirectoriesAndFile(string fileName, WrittenFile writtenFile)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            SpecificInitWrittenFile(writtenFile);
        }

        /// <summary>
        /// This does nothing here, so OpenFile in this class only creates the folders and fills in
        /// the WrittenFile.
        /// </summary>
        protected virtual void SpecificInitWrittenFile(WrittenFile writtenFile) {}

        /// <summary>
        /// Each call replaces the existing list with an empty one. The capacity is only the list's
        /// starting size; nothing here limits it.
        /// </summary>
        public virtual void CreatePreBuffer(int capacity)
        {
            preBufferCapacity = capacity;
            preBuffer = new List<byte[]>(preBufferCapacity);
        }

        public void WriteFrame(WrittenFile writtenFile, object frameData)
        {
            WriteFrame(writtenFile, frameData, null);
        }

        public virtual void WriteFrame(WrittenFile writtenFile, object frameData, object[] titleData) 
        {
        }

        /// <summary>
        /// Nothing is written when there is no WrittenFile or no open file. Errors from the derived
        /// flush are wrapped with the file name, or with an empty name when there is no
        /// WrittenFile.
        /// </summary>
        public void FlushPreBuffer(WrittenFile writtenFile, int bufferLength)
        {
            try
            {
                if (writtenFile != null &&
                    writtenFile.file != null)
                {
                   
                    SpecificFlushPreBuffer(writtenFile, bufferLength);
                }
            }
            catch (Exception ex)
            {
                throw new FlushPreBufferException(writtenFile != null 
                    ? writtenFile.FullFileName 
                    : "", ex);
            }
        }

        protected virtual void SpecificFlushPreBuffer(WrittenFile writtenFile, int bufferLength) { }

        public virtual void CloseFile(WrittenFile writtenFile)
        {
        }

        public virtual void PlaceFrameToPreBuffer(object frameData)
        {
        }

        public virtual void ClearPreBuffer()
        {
            if (preBuffer != null)
            {
                preBuffer.Clear();
            }
        }

        public TargetVideoFormat TargetVideoFormat
        {
            set { targetVideoFormat = value; }
            get { return targetVideoFormat; }
        }

        /// <summary>
        /// Returns a statistic that compensates frame timing only when both the instance flag and
        /// the caller's support flag are true. In every other case an empty statistic is returned
        /// that carries just the frame rate.
        /// </summary>
        protected ITimeStampStatistic GetTimeStampStatistic(int frameRate, bool isVideoFixedFramerateCompensationSupported)
        {
                if (IsUseTimeStampStatistic &
                    isVideoFixedFramerateCompensationSupported) 
                {
                    int underestimatedFrameRate = 25;
                    // A rate below 13 is subtracted from 25; any other rate is used as it is. For
                    // example, a rate of 10 gives 15, and a rate of 25 stays 25.
                    uint frameRateCompensation = (uint)(frameRate < 13 
                        ? underestimatedFrameRate - frameRate
                        : frameRate);
                    return new TimeStampStatistic((uint)frameRate,
                        5, false, frameRateCompensation);
                }
                else
                {
                    return new TimeStampStatisticEmpty((uint)frameRate);
                }
        }
        /// <summary>
        /// Builds dirPath, then the date folder "yyyy-MM-dd", then a device folder, then a channel
        /// folder, then the file name. GetBaseDirectory relies on these four levels to get dirPath
        /// back from a file path.
        /// </summary>
        public virtual string GetFileName(string dirPath, string filePrefix, ContainerFormat containerFormat, DateTime openFileTime)
        {
            string firstLevelDir = openFileTime.ToString("yyyy-MM-dd");

            string secondLevelDirDeviceNamePart = CheckSimbolsForFileName(this.camera.DeviceName).Trim();
            // The device folder is the registration address from ConStringExtensions, followed by
            // the port in parentheses. When the cleaned device name is not empty, an underscore
            // and the name are added.
            secondLevelDirDeviceNamePart = ConStringExtensions.GetRegistrationIP(camera.conString) + "(" + camera.conString.port.ToString() + ")" +
                (secondLevelDirDeviceNamePart.Trim().Length > 0 ? "_" + secondLevelDirDeviceNamePart : "");

            string secondLevelDir = firstLevelDir + Path.DirectorySeparatorChar + secondLevelDirDeviceNamePart;

            string secondLevelDirChannelName = CheckSimbolsForFileName(this.camera.ChannelName).Trim();
            // The channel is zero-based in the connection string, so it is shown plus one. For
            // example, channel 0 named "Gate" gives "1_Gate-CAM1", and with no name it gives
            // "1-CAM1".
            string thirdLevelDir = (this.camera.conString.channel + 1).ToString() +
                (secondLevelDirChannelName.Trim().Length > 0 ? "_" + secondLevelDirChannelName : "") + "-CAM" + (this.camera.conString.channel + 1).ToString();

            var result = $"{dirPath}{Path.DirectorySeparatorChar}{secondLevelDir}{Path.DirectorySeparatorChar}{thirdLevelDir}{Path.DirectorySeparatorChar}";

            // A non-blank prefix is followed by an underscore. For example, prefix "alarm" with an
            // AVI container gives a name like "alarm_HH-mm-ss.avi", taken from the open time.
            result += (filePrefix.Trim().Length > 0 ? filePrefix + "_" : "") +
                    openFileTime.ToString("HH-mm-ss") + GetExtentionByContainerFormat(containerFormat);



            return result;
        }

        protected virtual string GetExtentionByContainerFormat(ContainerFormat containerFormat)
        {
            switch (containerFormat)
            {
                case ContainerFormat.Avi: return (".avi");
                case ContainerFormat.Dravinia: return (".dravinia");
                case ContainerFormat.MP6: return (".mp6"); 
                default:
                    throw new EnumValueIsUnexpectedException<ContainerFormat>(containerFormat);
            }
        }

        /// <summary>
        /// Проверяет каждый символ строки на соответствие одному из допустимых
        /// </summary>
        /// <param name="testedString">Проверяемая строка</param>
        /// <returns>Преобразованная строка, подходящая для имени файла. Если успешных сравнений нет, возвращает пустую строку</returns>
        protected string CheckSimbolsForFileName(string testedString)
        {
            StringBuilder result = new StringBuilder();

            MatchCollection Matches = validSimbolsForFileName.Matches(testedString);

            foreach (Match NextMatch in Matches)
            {
                result.Append(NextMatch.Value);
            }

            return result.ToString();
        }

        /// <summary>
        /// Removes four path levels: the file name and the channel, device and date folders. The
        /// result is the root folder that was passed to GetFileName. Any path error returns null.
        /// </summary>
        public static string GetBaseDirectory(string filePath)
        {
            try
            {
                return (Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(filePath)))));
            }
            catch 
            {
                return null;
            }
        }

        /// <summary>
        /// Chooses how to close by the type of the file object. IFileWriter is checked first.
        /// CloseTime is set only when the close succeeds.
        /// </summary>
        protected virtual void CloseAviFile(WrittenFile writtenFile)
        {
            if (writtenFile == null || writtenFile.file == null) { return; }
            try
            {
                if (writtenFile.file is IFileWriter)
                {
                    CloseFileWriter(writtenFile.file);
                    
                }
                else if (writtenFile.file is AviFileManager)
                {
                    CloseAviFile(writtenFile.file as AviFileManager, writtenFile.fileParams as AviFileParams);
                }
                writtenFile.CloseTime = DateTime.Now;
            }
            catch(Exception ex) 
            {
                throw new VideoFileCloseException(writtenFile.FullFileName, ex);
            }
            finally
            {
                // This runs even when the close fails, so the WrittenFile always loses its file
                // and parameter references and the same file cannot be closed through it again.
                writtenFile.file = null;
                writtenFile.fileParams = null;
            }
        }

        /// <summary>
        /// The writer is closed first and then disposed when it supports IDisposable. The two casts
        /// are independent, so an object can take either step or both.
        /// </summary>
        private void CloseFileWriter(object oWriter)
        {
            IFileWriter fileWriter = oWriter as IFileWriter;
            if (fileWriter!= null) fileWriter.CloseFile();

            IDisposable disposableWriter = oWriter as IDisposable;
            if (disposableWriter != null) disposableWriter.Dispose();

        }

        private void CloseAviFile(AviFileManager aviFileManager, AviFileParams aviParams)
        {
            try
            {
                aviFileManager.Close();           

            }
            finally
            {
          
                // The stream references are cleared even if Close throws.
                if (aviParams != null)
                {
                    aviParams.videoStream = null;
                    aviParams.audioStream = null;
                }
            }
        }
 
        /// <summary>
        /// Opens a registry key under the current user with write access and sets two encoder
        /// values. Any failure is swallowed, including a missing key, where OpenSubKey returns null
        /// and the call on it throws.
        /// </summary>
        protected void SetMpeg2EncodeParametersForFFDShow()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\GNU\\ffdshow_enc", true))
                {
                    key.SetValue("fourcc", FourCC.MmioStringToFOURCC("MPG2", 0));
                    key.SetValue("quant_type", 1);
                }
            }
            catch { }

        }

        /// <summary>
        /// Создаёт наружный аудиопоток для файла записи, соответствующего заданному формату
        /// </summary>
        /// <param name="fileShell">Файл записи, для которого вызывается создание аудиопотока</param>
        /// <param name="avParams">Параметры аудиопотока, который создаётся</param>
        /// <returns>
        /// Двоичный код, идентифицирующий созданный аудиопоток. 
        /// Идентификационный код аудиопотока необходим, чтобы потом использовать его при записи аудиокадров         
        /// </returns> 
        /// <exception cref="Peldatro.Camera.UnsuppotedOptionalAudioStreamException">Допускается добавление наружного аудиопотока только к файлу формата AVI </exception> 
        /// <exception cref="Peldatro.Camera.OptionalAudioStreamCreatingException">Не удалось создать наружный аудиопоток для указанного файла записи</exception> 
        public virtual int CreateOptionalAudioStream(WrittenFile fileShell, AudioVideoStreamParameters avParams)
        {
            return CreateOptionalAudioStream(fileShell, avParams.WaveFormat);
        }

        /// <summary>
        /// Создаёт наружный аудиопоток для файла записи, соответствующего заданному формату
        /// </summary>
        /// <param name="fileShell">Файл записи, для которого вызывается создание аудиопотока</param>
        /// <param name="format">Формат аудиопотока, который создаётся</param>
        /// <param name="samplesPerSec">Количество аудиопроб в секунду для аудиопотока</param>
        /// <param name="bitsPerSample">Количество бит на семпл для аудиопотока</param>
        /// <returns>
        /// Двоичный код, идентифицирующий созданный аудиопоток. 
        /// Идентификационный код аудиопотока необходим, чтобы потом использовать его при записи аудиокадров         
        /// </returns> 
        /// <exception cref="Peldatro.Camera.UnsuppotedOptionalAudioStreamException">Допускается добавление наружного аудиопотока только к файлу формата AVI </exception> 
        /// <exception cref="Peldatro.Camera.OptionalAudioStreamCreatingException">Не удалось создать наружный аудиопоток для указанного файла записи</exception> 
        public virtual int CreateOptionalAudioStream(WrittenFile fileShell, StreamFormat format, int samplesPerSec, int bitsPerSample)
        {
            try
            {
                short numChannels = 1;

                // Builds a mono wave format. Block align is whole bytes per sample, and the
                // average rate is samples × bits / 8. For example, 8000 Hz at 16 bits gives a
                // block align of 2 and 16000 bytes per second; 12 bits gives 2 and 12000.
                return CreateOptionalAudioStream(fileShell, new WaveFormatEx(format)
                {
                    nChannels = numChannels,
                    nSamplesPerSec = samplesPerSec,
                    wBitsPerSample = (short)bitsPerSample,
                    nBlockAlign = (short)(Math.Ceiling((double)bitsPerSample / 8) * numChannels),
                    nAvgBytesPerSec = (samplesPerSec * bitsPerSample / 8) * numChannels
                });
            }
            catch (OptionalAudioStreamCreatingException) { throw; }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new OptionalAudioStreamCreatingException(ex);
            }
        }
        #region Внутренние вспомогательные методы для создания внешнего аудиопотока


        /// <summary>
        /// Создаёт наружный аудиопоток для файла записи, соответствующего заданному формату
        /// </summary>
        /// <param name="writtenFile">Файл записи, для которого вызывается создание аудиопотока</param>
        /// <param name="waveFormat">Формат аудиопотока, который создаётся</param>
        /// <returns>
        /// Двоичный код, идентифицирующий созданный аудиопоток. 
        /// Идентификационный код аудиопотока необходим, чтобы потом использовать его при записи аудиокадров         
        /// </returns> 
        /// <exception cref="Peldatro.Camera.UnsuppotedOptionalAudioStreamException">Допускается добавление наружного аудиопотока только к файлу формата AVI </exception> 
        /// <exception cref="Peldatro.Camera.OptionalAudioStreamCreatingException">Не удалось создать наружный аудиопоток для указанного файла записи</exception> 
        private int CreateOptionalAudioStream(WrittenFile writtenFile, WaveFormatEx waveFormat)
        {
            try
            {
                ContainerFormat fileFormat = writtenFile.containerFormat;
                // Only AVI containers accept an extra audio stream. Any other format is rejected
                // before the file object is touched.
                if (fileFormat != ContainerFormat.Avi)
                {
                    throw new UnsuppotedOptionalAudioStreamException(fileFormat.ToString());
                }

                int result = 0;
                // An IFileWriter assigns its own stream number. For AviFileManager, the new stream
                // is stored in the WrittenFile, and the value returned there is the key that
                // WriteOptionalAudioFrame later uses through the indexer.
                IFileWriter externalFileWriter = writtenFile.file as IFileWriter;
                if (externalFileWriter != null)
                {
                    result = externalFileWriter.AddAudioStream(waveFormat, null);
                }
                else
                {
                    // This branch assumes the file is an AviFileManager. Any other object makes
                    // the call throw, and the error is wrapped by the catch below.
                    AudioStream audioStream = (writtenFile.file as AviFileManager).AddAudioStream(waveFormat.nSamplesPerSec,
                        waveFormat.wBitsPerSample, (short)waveFormat.wFormatTag, 0);
                    if (audioStream == null)
                    {
                        throw new OptionalAudioStreamCreatingException();
                    }
                    else
                    {
                        result = writtenFile.AddOptionalAudioStream(audioStream);
                    }
                }
                return result;
            }
            catch (OptionalAudioStreamCreatingException) { throw; }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new OptionalAudioStreamCreatingException(ex);
            }
        }
        #endregion
        /// <summary>
        /// Записывает в файл записи аудиокадр наружного аудиопотка
        /// </summary>
        /// <param name="writtenFile">Файл записи, в который будет добавляться аудиокадр</param>
        /// <param name="streamItem">Идентификатор наружного аудиопотока, к которому добавляется аудиокадр</param>
        /// <param name="frameData">Данные аудиокадра</param>
        /// <exception cref="Peldatro.Camera.UnsuppotedOptionalAudioStreamException">Допускается добавление аудиокадра только в файл формата AVI </exception>
        /// <exception cref="Peldatro.Camera.IncorrectOptionalAudioStreamException">Неверный идентификатор наружного аудиопотока</exception>
        /// <exception cref="Peldatro.Camera.UnexpectedFrameFormatException">Неверный формат кадра</exception>
        /// <exception cref="Peldatro.Camera.VideoFileWriteException">Ошибка при записи аудиокадра в файл записи</exception>
        public virtual void WriteOptionalAudioFrame(WrittenFile writtenFile, int streamItem, object frameData)
        {
            try
            {
                ContainerFormat fileFormat = writtenFile.containerFormat;
                if (fileFormat != ContainerFormat.Avi)
                {
                    throw new UnsuppotedOptionalAudioStreamException(fileFormat.ToString());
                }

                FileParams fileParams = writtenFile.fileParams as FileParams;
                // Audio is silently dropped until the file's parameters report that an intra frame
                // has been processed. Parameters that are not FileParams drop it too.
                if (fileParams == null || !fileParams.IntraFrameProcessed) { return; }

                byte[] buffer = frameData as byte[];
                if (buffer == null)
                {
                    throw new UnexpectedFrameFormatException();
                }

                IFileWriter externalFileWriter = writtenFile.file as IFileWriter;
                if (externalFileWriter != null)
                {
                    externalFileWriter.WriteAudioFrame(buffer, buffer.Length, 0, streamItem, 0, null);
                }
                else
                {
                    // The stream number must be one returned by CreateOptionalAudioStream for this
                    // WrittenFile. An unknown number gives null and raises
                    // IncorrectOptionalAudioStreamException.
                    AudioStream audioStream = writtenFile[streamItem];
                    if (audioStream != null)
                    {
                        audioStream.AddFrame(buffer, buffer.Length, 0);
                    }
                    else
                    {
                        throw new IncorrectOptionalAudioStreamException(streamItem);
                    }
                }
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new VideoFileWriteException(writtenFile.FullFileName, ex);
            }
        }

        /// <summary>
        /// Метод переводит объект в исходное состояние без освобождения памяти
        /// </summary>
        public virtual void Reset()
        {
            // Clearing the cached header makes the next Dravinia open rebuild it from the camera's
            // current address, channel, name and streams.
            ClearPreBuffer();
            this.fileHeader = null;
        }

        /// <summary>
        /// Does nothing while a header is cached. The header is built as a
        /// DRAVINIA_FILE_HEAD_STORE, marshalled to unmanaged memory, copied into fileHeader, and
        /// the memory is freed in the finally block.
        /// </summary>
        protected virtual void CreateDraviniaFileHeader()
        {
            if (fileHeader == null)
            {
                DRAVINIA_FILE_HEAD_STORE draviniaFileHeader =
                    new DRAVINIA_FILE_HEAD_STORE(true, 1, 0);

                if (camera != null)
                {
                    // The connection string must hold a literal IP address. IPAddress.Parse throws
                    // for host names or for empty text.
                    draviniaFileHeader.beg_head.ip = System.Net.IPAddress.Parse(camera.conString.ip).GetAddressBytes();

                    draviniaFileHeader.beg_head.channel = Convert.ToByte(camera.conString.channel);
                    draviniaFileHeader.beg_head.device_name = Encoding.Unicode.GetBytes(this.camera.DeviceName);
                    // The UTF-16 device name is cut or zero-padded to exactly 50 bytes, which is
                    // 25 characters, to fit the fixed field.
                    Array.Resize<byte>(ref draviniaFileHeader.beg_head.device_name, 50);
                }
                draviniaFileHeader.beg_head.streams = this.Dravinia_Stream_Heads;
                if (draviniaFileHeader.beg_head.streams == null)
                {
                    throw new IncorrectRecordFileDefinitionException("STREAMS", camera.conString);
                }
                // The stream list is padded with default entries or truncated to exactly 6, so the
                // marshalled header size does not depend on how many streams the recorder has.
                Array.Resize<DRAVINIA_STREAM_HEAD_STORE>(ref draviniaFileHeader.beg_head.streams, 6);

                // 2. Копируем заголовок в буфер
                IntPtr ptrFileHead = IntPtr.Zero;
                try
                {
                    int size = Marshal.SizeOf<DRAVINIA_FILE_HEAD_STORE>(draviniaFileHeader);
                    ptrFileHead = Marshal.AllocHGlobal(size);
                    Marshal.StructureToPtr<DRAVINIA_FILE_HEAD_STORE>(draviniaFileHeader, ptrFileHead, true);
                    fileHeader = new byte[size];
                    Marshal.Copy(ptrFileHead, fileHeader, 0, size);
                }
                finally
                {
                    if (ptrFileHead != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(ptrFileHead);
                    }
                }
            }
        }
        /// <summary>
        /// The format enum's name is stored as text, for example "H264".
        /// </summary>
        protected virtual DRAVINIA_STREAM_HEAD_STORE CreateDraviniaStreamHeader(StreamFormat format, double fps, bool isVideo)
        {
            return CreateDraviniaStreamHeader(format.ToString(), fps, isVideo);
        }
        protected virtual DRAVINIA_STREAM_HEAD_STORE CreateDraviniaStreamHeader(string format, double fps, bool isVideo)
        {
            DRAVINIA_STREAM_HEAD_STORE streamHeader = new DRAVINIA_STREAM_HEAD_STORE()
            {
                is_video = isVideo,
                fps = fps,
                format = Encoding.Unicode.GetBytes(format),
            };
            // The UTF-16 format name is cut or padded to 10 bytes. "H264" takes 8 bytes plus 2
            // zero bytes, "MJPEG" fills all 10, and a longer name loses its end.
            Array.Resize<byte>(ref streamHeader.format, 10);

            return streamHeader;
        }
        /// <summary>
        /// Создает объект класса File и записывает туда стартовый заголовок.
        /// Сохраняет объект класса File в свойство file. 
        /// </summary>
        protected void OpenDraviniaFile(WrittenFile writtenFile)
        {
            if (writtenFile == null) return;
            try
            {
                // The file is created or truncated, and FileShare.Read lets other readers open it
                // while it is being written.
                writtenFile.file = new FileStream(writtenFile.FullFileName, FileMode.Create, FileAccess.Write, FileShare.Read);
                writtenFile.OpenTime = DateTime.Now;
                if (fileHeader == null)
                {
                    // The header is built lazily on the first open and reused for later files
                    // until Reset.
                    CreateDraviniaFileHeader();
                }
                ((FileStream)writtenFile.file).Write(fileHeader, 0, fileHeader.Length);
                // The parameters are set only after the header is written, so a failed open leaves
                // no parameters on the file.
                writtenFile.fileParams = new DraviniaFileParams();
            }
            catch (Exception ex)
            {
                // On failure the partly opened stream is closed and detached before the error is
                // wrapped with the file name and folder.
                if (writtenFile.file != null)
                {
                    ((FileStream)writtenFile.file).Close();
                    ((FileStream)writtenFile.file).Dispose();
                }
                writtenFile.file = null;
                throw new VideoFileOpenException(writtenFile.fileName, writtenFile.dirPath, ex);
            }
        }

        public void CloseDraviniaFile(WrittenFile writtenFile)
        {
            if (writtenFile == null ||
                writtenFile.file == null) { return; }

            FileStream file = writtenFile.file as FileStream;
            // This locks the same stream object that WriteDraviniaFrame locks, so closing cannot
            // interleave with a frame being written.
            lock (writtenFile.file)
            {
                string fileName = writtenFile .FullFileName;
                try
                {
                    file = (FileStream)writtenFile.file;
                    if (file != null)
                    {

                        // The end header takes the timestamps and the frame, intra-frame and GOP
                        // totals that DraviniaFileParams has gathered from FrameAdded calls.
                        DraviniaFileParams fileParams = (DraviniaFileParams)writtenFile.fileParams;
                        DRAVINIA_FILE_HEAD_STORE_END fileHeaderEnd = new DRAVINIA_FILE_HEAD_STORE_END();
                        fileHeaderEnd.last_video_frame_timestamp =
                            fileParams.lastVideoFrameTime.ToBinary();
                        fileHeaderEnd.last_audio_frame_timestamp =
                            fileParams.lastAudioFrameTime.ToBinary();
                        fileHeaderEnd.videoFramesTotalCount = fileParams.VideoFramesTotalCount;
                        fileHeaderEnd.audioFramesTotalCount = fileParams.AudioFramesTotalCount;
                        fileHeaderEnd.intraFramesTotalCount = fileParams.IntraFramesTotalCount;
                        fileHeaderEnd.gopGroupSize = fileParams.GopGroupSize;

                        if (writtenFile.fileParams != null &&
                            writtenFile.fileParams is DraviniaFileParams)
                        {
                            if (fileParams.FrameIndexCount > 0)
                            {
                                // The index is written at the stream's current position, after the
                                // last frame, and its offset and byte length go into the end
                                // header so a reader can find it.
                                byte[] buffer = fileParams.GetFrameIndexBuffer();

                                if (buffer != null && buffer.Length > 0)
                                {
                                    // сохраняем индексы для быстрого перехода по видеозаписи

                                    fileHeaderEnd.frame_index_position = file.Position;
                                    fileHeaderEnd.frame_index_length = buffer.Length;

                                    file.Write(buffer, 0, buffer.Length);



                                }
                            }
                        }

                        // The unmanaged block and byte array are reused across closes. This works
                        // because the end-header struct always has the same size.
                        int size = Marshal.SizeOf<DRAVINIA_FILE_HEAD_STORE_END>(fileHeaderEnd);
                        if (ptrEndFileHead == IntPtr.Zero)
                        {
                            ptrEndFileHead = Marshal.AllocHGlobal(size);
                        }

                        Marshal.StructureToPtr<DRAVINIA_FILE_HEAD_STORE_END>(fileHeaderEnd, ptrEndFileHead, true);
                        if (endFileHeader == null)
                        {
                            // чтобы не создавать его каждый раз (после закрытия - уничтожают).
                            endFileHeader = new byte[size];
                        }

                        Marshal.Copy(ptrEndFileHead, endFileHeader, 0, size);
                        // Jumps back to just past the beginning block of the file header and
                        // overwrites that area with the end header. The totals and the index
                        // location therefore sit at the front of the file.
                        file.Seek(Marshal.SizeOf(typeof(DRAVINIA_FILE_HEAD_STORE_BEG)), SeekOrigin.Begin);
                        file.Write(endFileHeader, 0, endFileHeader.Length);
                        file.Close();
                        writtenFile.CloseTime = DateTime.Now;
                    }
                }
                catch (Exception ex)
                {
                    throw new VideoFileCloseException(fileName, ex);
                }
                finally
                {
                    // The stream is disposed and detached even when the close fails, so later
                    // writes on this WrittenFile return without writing.
                    if (file != null) file.Dispose();
                    writtenFile.file = null;
                }
            }

        }

        protected void WriteDraviniaFrame(WrittenFile writtenFile, FrameType type, DateTime timeStamp, IntPtr content_ptr, int content_length)
        {
            // The buffer is replaced only when it is too small. For example, a 4000-byte buffer is
            // reused for a 3000-byte frame but replaced for a 5000-byte one. The content length is
            // passed on, so the old bytes past it are ignored.
            if (frameBuffer == null || frameBuffer.Length < content_length)
            {
                frameBuffer = new byte[content_length];
            }
            // The pointer must be readable for content_length bytes.
            Marshal.Copy(content_ptr, frameBuffer, 0, content_length);

            WriteDraviniaFrame(writtenFile, type, timeStamp, frameBuffer, content_length, 0);
        }
        protected void WriteDraviniaFrame(WrittenFile writtenFile, FrameType type, DateTime timeStamp, byte[] content)
        {
            WriteDraviniaFrame(writtenFile, type, timeStamp, content, content.Length, 0);
        }
        protected void WriteDraviniaFrame(WrittenFile writtenFile, FrameType type, DateTime timeStamp, byte[] content, int content_length)
        {
            WriteDraviniaFrame(writtenFile, type, timeStamp, content, content_length, 0);
        }
        /// <summary>
        /// The 0 passed in here is the content offset; the stream number becomes 0 in the next
        /// overload.
        /// </summary>
        protected void WriteDraviniaFrame(WrittenFile writtenFile, FrameType type, DateTime timeStamp, byte[] content, int content_length, object[] titleObjects)
        {
            WriteDraviniaFrame(writtenFile, type, timeStamp, content, content_length, 0, 0, titleObjects);
        }
        protected void WriteDraviniaFrame(WrittenFile writtenFile, FrameType type, DateTime timeStamp, byte[] content, int content_length, int content_offset)
        {
            WriteDraviniaFrame(writtenFile, type, timeStamp, content, content_length, content_offset, 0);
        }
        protected void WriteDraviniaFrame(WrittenFile writtenFile, FrameType type, DateTime timeStamp, byte[] content, int content_length, int content_offset, short stream_num)
        {
            WriteDraviniaFrame(writtenFile, type, timeStamp, content, content_length, content_offset, stream_num, null);
        }

        /// <summary>
        /// Each record is written as the frame header, then the optional title bytes, then content
        /// bytes starting at content_offset. The header stores the content and title lengths so a
        /// reader can split the record.
        /// </summary>
        protected void WriteDraviniaFrame(WrittenFile writtenFile, FrameType type, DateTime timeStamp, byte[] content, int content_length, int content_offset, short stream_num, object[] titleObjects)
        {
            try
            {
                byte[] titleData = CreateTitleData(titleObjects);
                int title_data_length = (titleData != null) ? titleData.Length : 0;

                // The header is built before the file check, from the shared frameHeader buffer,
                // and written before another header can be built in this call.
                byte[] frameHeader = CreateDraviniaFrameHeader(type, content_length, stream_num, timeStamp, title_data_length);


                // With no file or open stream the frame is dropped without being counted.
                if (writtenFile == null ||
                    writtenFile.file == null) { return; }

                int totalWritten = 0;
                long beforeFrameWritePosition = 0;
                lock (writtenFile.file)
                {
                    FileStream file = (FileStream)writtenFile.file;
                    // The position before the write is kept so FrameAdded can record where this
                    // frame starts, for the index written at close.
                    beforeFrameWritePosition = file.Position;
                    file.Write(frameHeader, 0, frameHeader.Length);
                    totalWritten += frameHeader.Length;
                    if (titleData != null)
                    {
                        file.Write(titleData, 0, titleData.Length);
                        totalWritten += titleData.Length;
                    }
                    file.Write(content, content_offset, content_length);
                    totalWritten += content_length;

                    // Flushing after each frame pushes it out of the stream's buffer right away.
                    file.Flush();
                }

                var fileParams = ((DraviniaFileParams)writtenFile.fileParams);
                if (fileParams != null)
                {
                    if (type == FrameType.VideoI ||
                        type == FrameType.VideoI ||
                        type == FrameType.VideoP ||
                        type == FrameType.VideoP)
                    {
                        videoFramesTotal++;
                    }
                    else if (type == FrameType.Audio)
                    {
                        audioFramesTotal++;
                    }

                    // FrameAdded receives the full record size, including header and title,
                    // together with the start offset and the stream number.
                    fileParams.FrameAdded(type, totalWritten, timeStamp,
                        beforeFrameWritePosition, stream_num);
                }
            }
            catch (Exception ex)
            {
                if (type == FrameType.VideoI ||
                        type == FrameType.VideoI ||
                        type == FrameType.VideoP ||
                        type == FrameType.VideoP)
                {
                    videoFramesBad++;
                }
                else
                {
                    audioFramesBad++;
                }
                throw ex;
            }
        }


        protected byte[] CreateDraviniaFrameHeader(FrameType frameType, int content_length, short stream_num, DateTime timestamp)
        {
            return CreateDraviniaFrameHeader(frameType, content_length, stream_num, timestamp, 0);
        }

        /// <summary>
        /// The returned array is this instance's shared header buffer, and each call overwrites its
        /// contents. The 25-byte reserve array is set to match the struct's fixed field before
        /// marshalling.
        /// </summary>
        protected byte[] CreateDraviniaFrameHeader(FrameType frameType, int content_length, short stream_num, DateTime timestamp, int title_data_length)
        {
            DRAVINIA_FRAME_HEAD_STORE frameHeader = new DRAVINIA_FRAME_HEAD_STORE();
            frameHeader.reserve = new byte[25];
            frameHeader.timestamp = timestamp.ToBinary();
            frameHeader.frame_type = (short)frameType;
            frameHeader.content_legth = content_length;
            frameHeader.stream_num = stream_num;
            frameHeader.title_data_length = title_data_length;

            int size = Marshal.SizeOf<DRAVINIA_FRAME_HEAD_STORE>(frameHeader);
            // The unmanaged block is allocated once and reused for every frame header until
            // Dispose.
            if (ptrFrameHead == IntPtr.Zero)
            {
                ptrFrameHead = Marshal.AllocHGlobal(size);
            }

            Marshal.StructureToPtr<DRAVINIA_FRAME_HEAD_STORE>(frameHeader, ptrFrameHead, true);
            if (this.frameHeader == null)
            {
                this.frameHeader = new byte[size];
            }

            Marshal.Copy(ptrFrameHead, this.frameHeader, 0, size);

            return this.frameHeader;
        }



        /// <summary>
        /// Serializes each non-null object into one stream, back to back. A null array gives null,
        /// and an array of only nulls gives an empty array. Both mean zero title bytes.
        /// </summary>
        protected byte[] CreateTitleData(object[] titleObjects)
        {
            byte[] titleBuffer = null;
            try
            {
                if (titleObjects != null)
                {
                    using (MemoryStream titleStream = new MemoryStream())
                    {
                        BinaryFormatter binFormatter = new BinaryFormatter();

                        for (int i = 0; i < titleObjects.Length; i++)
                        {
                            if (titleObjects[i] != null)
                            {
                                binFormatter.Serialize(titleStream, titleObjects[i]);
                            }
                        }
                        titleBuffer = titleStream.ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                // Serialization errors are published, and null is returned, so the frame is still
                // written without title data.
                ExceptionManager.Publish(ex);
            }

            return titleBuffer;
        }

        /// <summary>
        /// Deletes the file only when it exists and is empty, such as a file that was opened but
        /// never written. Files that hold data are kept.
        /// </summary>
        protected virtual void DeleteFileIfNeed(WrittenFile writtenFile)
        {
            if (writtenFile != null && writtenFile.FullFileName.Trim().Length > 0) 
            {
                FileInfo fileToDelete = new FileInfo(writtenFile.FullFileName);
                if (fileToDelete.Exists && fileToDelete.Length == 0)
                {
                    try
                    {
                        fileToDelete.Delete();
                    }
                    catch (ThreadAbortException) { }
                    catch (Exception ex)
                    {
                        throw new VideoFileDeleteException(fileToDelete.FullName, ex);
                    }
                }
            }
        }

        /// <summary>
        /// The base dispose runs first. Then the camera handler is removed and the two unmanaged
        /// header buffers are freed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (camera != null)
            {
                // A new delegate for the same method and instance matches the one added in the
                // constructor, so this removes it.
                camera.StreamStateChanged -=
                    new StreamStateChangedHandler(OnStreamStateChanged);
            }


            if (ptrFrameHead != IntPtr.Zero)
            {
                try
                {
                    Marshal.FreeHGlobal(ptrFrameHead);
                }
                catch
                {
                }
                finally
                {
                    // The pointer is reset even if freeing fails, so a second Dispose does not
                    // free the block again.
                    ptrFrameHead = IntPtr.Zero;
                }
            }
            if (ptrEndFileHead != IntPtr.Zero)
            {
                try
                {
                    Marshal.FreeHGlobal(ptrEndFileHead);
                }
                catch
                {
                }
                finally
                {
                    ptrEndFileHead = IntPtr.Zero;
                }
            }
        }
    }
}
