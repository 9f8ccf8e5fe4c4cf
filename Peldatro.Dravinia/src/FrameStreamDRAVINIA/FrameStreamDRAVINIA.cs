/*
 * Reads frames from a DRAVINIA file that starts with a fixed-size file head, followed by frames.
 * Each frame is a fixed-size frame head, then title_data_length bytes of BinaryFormatter objects,
 * then content_legth bytes of payload; an index block may sit at the position named in the head's
 * end_head. OpenFile must run first: it fills the stream parameters, loads a version 0 key-frame
 * index or a version 1 frame index when present, and computes the time correction. Every reader
 * locks the stream, shares the growable frame_content buffer and the unmanaged frameHead_ptr, and
 * advances streamTime. A version 1 index drives positioning through currentFramePosition;
 * otherwise the base class scans, and I-frame positions are registered into
 * intraVideoFramesPositions as they are met.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using Peldatro.RecordFileStreamBase;
using VideoSource;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Dravinia.FrameStreamDRAVINIA
{
    /// <summary>
    /// Класс для чтения данных из битового потока DRAVINIA-файла
    /// </summary>
    public class FrameStreamDRAVINIA : FrameStream
    {
        /// <summary>
        /// Stays null until OpenFile reads a complete file head. While it is null, the encode types
        /// report 0 and the count properties fall back to base values.
        /// </summary>
        private DRAVINIA_FILE_HEAD fileHead;        //заголовок файла
        public static long createdDraviniaFileCounter = 0;   //Счетчик созданных DRAVINIA-файлов
        public static long disposedDraviniaFileCounter = 0;  //Счетчик уничтоженных DRAVINIA-файлов

        /// <summary>
        /// Set only when the file head's major version is 0 and the index block is read in full.
        /// When set, GetFirstIntraFrame and GetNearIntraPosition use it directly instead of
        /// scanning.
        /// </summary>
        private VideoSource.KeyFrameIndex keyFrameIndex;                //Индекс опорных кадров (применяется в версии Файла 0)
        /// <summary>
        /// Set only for major version 1 with a fully read index block. When set, GetFirstFrame,
        /// GetFrame, GetNextFrame, GetNextFramePosition and GetFrameStatistic take their
        /// index-driven paths.
        /// </summary>
        private DraviniaFrameIndex draviniaFrameIndex;                            //Индекс кадров (применяется начиная с версии Файла 1)
        /// <summary>
        /// Created on the first frame that carries title data and reused for every later frame. Its
        /// binder is the TitleDataSerializationBinder.
        /// </summary>
        private BinaryFormatter bf;                                     //Объект двоичной сериализации

        /// <summary>
        /// Тип видеопотока
        /// </summary>
        public override int VideoEncodeType
        {
            get { return fileHead != null ? fileHead.VideoEncodeType : 0; }
        }

        /// <summary>
        /// Тип аудиопотока
        /// </summary>
        public override int AudioEncodeType
        {
            get { return fileHead != null ? fileHead.AudioEncodeType : 0; }
        }

        /// <summary>
        /// Метка времени первого кадра
        /// </summary>
        public override DateTime FirstFrameTime
        {
            get
            {
                // Resolved lazily only while the stored value is MinValue, meaning the constructor
                // got no registration time. The stream position is saved and restored, so an
                // ongoing sequential read is not moved by this getter.
                if (firstFrameTime == DateTime.MinValue && stream != null)
                {
                    lock (stream)
                    {
                        long currentStreamPosition = stream.Position;

                        using (DRAVINIAFrame frame = new DRAVINIAFrame())
                        {
                            // If no video frame is found, firstFrameTime stays MinValue and the
                            // next call tries again.
                            if (GetFirstVideoFrame(frame))
                                firstFrameTime = frame.frameHead.Timestamp;
                        }

                        stream.Seek(currentStreamPosition, SeekOrigin.Begin);
                    }
                }

                return firstFrameTime;
            }
        }

        /// <summary>
        /// Истинная продолжительность потока данных (мсек)
        /// </summary>
        public override long Duration
        {
            get
            {
                // Computed once; a non-zero duration is cached. It needs both a file head and a
                // known first frame time.
                if (duration == 0 && fileHead != null && FirstFrameTime != DateTime.MinValue)
                {
                    // A head timestamp earlier than the first frame is treated as unknown and
                    // discarded.
                    if (lastFrameTime < FirstFrameTime) lastFrameTime = DateTime.MinValue;

                    // SeekTime(MaxValue) never finds an I-frame later than MaxValue, so it scans
                    // to the end and returns the timestamp of the last head it read.
                    if (lastFrameTime == DateTime.MinValue)
                        lastFrameTime = SeekTime(DateTime.MaxValue);

                    // Example: first frame 10:00:00.000 and last frame 10:05:30.250 give a
                    // duration of 330250 ms. If the last time is still unknown, duration stays 0
                    // and is retried on the next call.
                    if (lastFrameTime != DateTime.MinValue)
                        duration = (long)(lastFrameTime - FirstFrameTime).TotalMilliseconds;
                }
                return duration;
            }
        }

        /// <summary>
        /// Количество аудиокадров в потоке
        /// </summary>
        public override int AudioFramesTotalCount
        {
            get
            {
                // A non-zero count in the file head wins; zero means the recorder did not store
                // it, so the base class value is used. The next three properties follow the same
                // rule.
                if (fileHead != null && fileHead.AudioFramesTotalCount != 0)
                    return fileHead.AudioFramesTotalCount;
                else
                    return base.AudioFramesTotalCount;
            }
        }

        /// <summary>
        /// Количество кадров внутри группы кадров для потока
        /// </summary>
        public override int IntraFramesTotalCount
        {
            get
            {
                if (fileHead != null && fileHead.IntraFramesTotalCount != 0)
                    return fileHead.IntraFramesTotalCount;
                else
                    return base.IntraFramesTotalCount;
            }
        }

        /// <summary>
        /// Количество видеокадров в потоке
        /// </summary>
        public override int VideoFramesTotalCount
        {
            get
            {
                if (fileHead != null && fileHead.VideoFramesTotalCount != 0)
                    return fileHead.VideoFramesTotalCount;
                else
                    return base.VideoFramesTotalCount;
            }
        }

        /// <summary>
        /// Количество кадров в группе кадров для потока
        /// </summary>
        public override int GopGroupSize
        {
            get
            {
                if (fileHead != null && fileHead.GopGroupSize != 0)
                    return fileHead.GopGroupSize;
                else
                    return base.GopGroupSize;
            }
        }
        
        /// <summary>
        /// Время текущего кадра проигрываемого потока
        /// </summary>
        public override DateTime StreamTime
        {
            get
            {
                // Peeks at the head of the frame at the current position without consuming it. A
                // short read near the end returns MinValue, and finally seeks back to the saved
                // position.
                if (stream == null)
                    return DateTime.MinValue;

                lock (stream)
                {
                    long currentStreamPosition = stream.Position;

                    // The shared buffer only grows, so it must hold at least one frame head before
                    // the read.
                    if (frame_length < frameHead_length)
                    {
                        frame_length = frameHead_length;
                        frame_content = new byte[frame_length];
                    }

                    try
                    {
                        //Считывание данных и формирование кадра
                        if (stream.Read(frame_content, 0, frameHead_length) != frameHead_length)
                            return DateTime.MinValue;

                        // frameHead_ptr is allocated lazily by ReadFrame, SeekTime or
                        // GetFrameStatistic.
                        Marshal.Copy(frame_content, 0, frameHead_ptr, frameHead_length);

                        DRAVINIA_FRAME_HEAD frame = new DRAVINIA_FRAME_HEAD((DRAVINIA_FRAME_HEAD_STORE)Marshal.PtrToStructure(frameHead_ptr, typeof (DRAVINIA_FRAME_HEAD_STORE)));
                        
                        // Returns the raw stored timestamp decoded with DateTime.FromBinary;
                        // correctionTime is not added here.
                        return frame.Timestamp;
                    }
                    finally
                    {
                        stream.Seek(currentStreamPosition, SeekOrigin.Begin);
                    }
                }
            }
        }



        
        /// <overloads>Создает экземпляр объекта <see cref="FrameStreamDRAVINIA"/> применимо к DRAVINIA-файлу
        /// </overloads>
        /// <summary>
        /// Создает экземпляр объекта <see cref="FrameStreamDRAVINIA"/>
        /// </summary>
        /// <param name="fileInfo">Сведения об открываемом DRAVINIA-файле (<see cref="System.IO.FileInfo"/>)</param>
        public FrameStreamDRAVINIA(FileInfo fileInfo) : this(fileInfo, DateTime.MinValue) { }

        /// <summary>
        /// Создает экземпляр объекта <see cref="FrameStreamDRAVINIA"/>
        /// </summary>
        /// <param name="fileName">Путь доступа к открываемому DRAVINIA-файлу и его имя</param>
        public FrameStreamDRAVINIA(string fileName) : this(fileName, DateTime.MinValue) { }

        /// <summary>
        /// Создает экземпляр объекта <see cref="FrameStreamDRAVINIA"/>
        /// </summary>
        /// <param name="fileInfo">Сведения об открываемом DRAVINIA-файле (<see cref="System.IO.FileInfo"/>)</param>
        /// <param name="fileRegistrationTime">Время завершения записи файла</param>
        public FrameStreamDRAVINIA(FileInfo fileInfo, DateTime fileRegistrationTime)
        {
            // A registration time other than MinValue becomes the first frame time right away.
            // OpenFile compares it with the first I-frame's time to derive correctionTime.
            firstFrameTime = fileRegistrationTime;
            this.fileInfo = fileInfo;

            FileName = fileInfo.Name;
            FileFullName = fileInfo.FullName;
        }

        /// <summary>
        /// Создает экземпляр объекта <see cref="FrameStreamDRAVINIA"/>
        /// </summary>
        /// <param name="fileName">Путь доступа к открываемому DRAVINIA-файлу и его имя</param>
        /// <param name="fileRegistrationTime">Время завершения записи файла</param>
        public FrameStreamDRAVINIA(string fileName, DateTime fileRegistrationTime) : this (new FileInfo(fileName), fileRegistrationTime) { }


        /// <summary>
        /// Every frame in the file starts with exactly this many bytes, the marshalled size of
        /// DRAVINIA_FRAME_HEAD_STORE.
        /// </summary>
        private readonly int frameHead_length = Marshal.SizeOf(typeof(DRAVINIA_FRAME_HEAD_STORE));
        /// <summary>
        /// Unmanaged scratch buffer used to turn head bytes into the structure. It is allocated on
        /// first use and freed in Dispose.
        /// </summary>
        private IntPtr frameHead_ptr = IntPtr.Zero;

        /// <summary>
        /// Смещение по времени между временем файла и временем первого опорного кадра
        /// </summary>
        public TimeSpan correctionTime = TimeSpan.MinValue;

        /// <summary>
        /// Index into draviniaFrameIndex of the frame last positioned on; -1 until the first
        /// positioning. GetFirstFrame, GetFrame and GetNextFramePosition keep it in step with
        /// streamTime.
        /// </summary>
        private int currentFramePosition = -1;



        /// <summary>
        /// Открытие файла
        /// </summary>
        /// <param name="withAudioCompensation">Использовать уплотнение аудиокадров</param>
        /// <param name="withoutIndexTable">Сохранить индексную таблицу в памяти</param>
        /// <param name="withVideoCompensation">Использовать уплотнение видеокадров</param>
        public override void Open(bool withAudioCompensation, bool withoutIndexTable, bool withVideoCompensation)
        {
            // The base open runs first. The file itself is opened under openFileSyncObject, so
            // concurrent Open calls open it only once.
            base.Open(withAudioCompensation, withoutIndexTable, withVideoCompensation);

            lock (openFileSyncObject) // блокируем открытие файла
            {
                if (!IsOpen) // если файл не открыт
                    OpenFile(); // открываем файл
            }
        }

        /// <summary>
        /// Открытие файла
        /// Считывание необходимых данных из заголовка файла и при необходимости метаданных
        /// </summary>
        private void OpenFile()
        {
            byte[] fileHeadBuf = null;
            IntPtr fileheadPtr = IntPtr.Zero;

            // Times the open phase. The same variable is restarted later to time the index and
            // metadata phase.
            DateTime stopwatch = DateTime.Now;

            try
            {
                // открытие файла
                if (stream == null)
                    if (ToolsClass.PathFileExists(FileFullName))
                        stream = new FileStream(FileFullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    else
                        throw new FileMissingException(FileFullName);

                // The file head is read byte-for-byte from the start of the file. If fewer bytes
                // exist, fileHead stays null and the file is still marked open with no stream
                // parameters set.
                int szFileHead = Marshal.SizeOf(typeof(DRAVINIA_FILE_HEAD_STORE));  // размер структуры заголовка в байтах
                fileHeadBuf = new byte[szFileHead];
                // This unmanaged buffer is released in finally even if marshalling throws.
                fileheadPtr = Marshal.AllocHGlobal(szFileHead);

                // считывание данных из заголовка файла и их применение
                if (stream.Read(fileHeadBuf, 0, fileHeadBuf.Length) == fileHeadBuf.Length)
                {
                    Marshal.Copy(fileHeadBuf, 0, fileheadPtr, fileHeadBuf.Length);
                    fileHead = new DRAVINIA_FILE_HEAD((DRAVINIA_FILE_HEAD_STORE)Marshal.PtrToStructure(fileheadPtr, typeof(DRAVINIA_FILE_HEAD_STORE)));
                    // применение основных данных потока из следующего:
                    videoFormat = fileHead.VideoFormat;                  //формат видеопотока
                    videoFramerate = fileHead.VideoFrameRate;            //количество кадров в секунду
                    if (fileHead.Resolution != null)                     //разрешающая способность изображения видеопотока
                        videoResolution = (VideoResolution)fileHead.Resolution.Clone();
                    audioFormat = fileHead.AudioFormat;                  //формат аудиопотока
                    waveFormatEx = fileHead.WaveFormat;                  //формат волнового аудиопотока

                    // Right after the head read the position equals szFileHead, so frames begin
                    // immediately after the file head. Later scans and seeks restart from here.
                    firstFramePosition = stream.Position;                //позиция первого кадра в файле
                    ip = fileHead.IP;                                    //IP-адрес устройства записи
                    channel = fileHead.Channel;                          //канал видеокамеры, с которого производилась запись DRAVINIA-файла
                    deviceName = fileHead.DeviceName;                    //Имя устройства записи

                    // Records the open time, then restarts the timer for index loading and time
                    // correction.
                    OperationStatistic.OpenStreamDuration = DateTime.Now - stopwatch;

                    stopwatch = DateTime.Now;

                    // The index is loaded only when both the position and the length are positive.
                    // A short read, or a major version other than 0 or 1, leaves both indexes
                    // null, and readers fall back to scanning.
                    if (fileHead.storeHead.end_head.frame_index_position > 0 && fileHead.storeHead.end_head.frame_index_length > 0)
                    {
                        // This moves the stream into the index block; the position is reset to
                        // firstFramePosition further down.
                        stream.Seek(fileHead.storeHead.end_head.frame_index_position, SeekOrigin.Begin);
                        byte[] frameIndexBuff = new byte[fileHead.storeHead.end_head.frame_index_length];
                        if (stream.Read(frameIndexBuff, 0, frameIndexBuff.Length) == fileHead.storeHead.end_head.frame_index_length)
                        {
                            switch (fileHead.VersionMajor)
                            {
                                case 0:
                                    keyFrameIndex = new KeyFrameIndex(frameIndexBuff);
                                    // Marks the I-frame positions as fully known, so no scan is
                                    // needed to extend them.
                                    isIntraVideoFramesPositionCompleted = true;
                                    break;
                                case 1:
                                    // Receives the field firstFrameTime, which is still MinValue
                                    // when no registration time was given.
                                    draviniaFrameIndex = new DraviniaFrameIndex(frameIndexBuff, 0, fileHead.storeHead.end_head.frame_index_length, firstFrameTime);
                                    isIntraVideoFramesPositionCompleted = true;
                                    break;
                            }
                        }
                    }
                    
                    // Определение смещения по времени, если время записанное в первом видеокадре не
                    // соответствует времени, записанному в имени файла

                    using (DRAVINIAFrame frame = new DRAVINIAFrame())
                    {
                        // correctionTime is the offset from the first I-frame's stored time to
                        // firstFrameTime. Example: registration 12:00:05 and a stored frame time
                        // of 12:00:02 give +3 s. This read runs before the correction exists, so
                        // that frame carries MinValue as its CorrectionTime.
                        if (GetFirstIntraFrame(frame) && frame.FrameTime != firstFrameTime)
                            correctionTime = firstFrameTime - frame.FrameTime;
                    }

                    //После поиска первого кадра устаревший необходимо вернуть указатель на исходную позицию
                    stream.Seek(firstFramePosition, SeekOrigin.Begin);

                    // инициализация начального таймера на первый кадр
                    streamTime = firstFrameTime;
                    // The last time from the head is shifted by the same correction, so Duration
                    // compares it with first-frame times on the same scale.
                    lastFrameTime = fileHead.LastVideoFrameTimestamp;

                    if (correctionTime != TimeSpan.MinValue)
                        lastFrameTime = lastFrameTime.Add(correctionTime);
                }

                // признак открытия файла
                isOpen = true;
            }
            finally
            {
                // The head buffer is freed and the metadata timing recorded even when opening
                // throws.
                if (fileheadPtr != IntPtr.Zero)
                    Marshal.FreeHGlobal(fileheadPtr);

                OperationStatistic.AnalizeMetadataDuration = DateTime.Now - stopwatch;
            }
        }

        /// <summary>
        /// Возвращает заготовку пустого фрейма
        /// </summary>
        public static RawFrame GetEmptyFrame()
        {
            // Always a DRAVINIAFrame. GetNextFrame returns false for any other RawFrame, and
            // ReadFrame's callers cast to this type.
            return new DRAVINIAFrame();
        }


        /// <summary>
        /// Получение пустой заготовки универсального фрейма
        /// </summary>
        public override RawFrame GetFrameBlank()
        {
            return GetEmptyFrame();
        }

        /// <summary>
        /// Чтение первого опорного кадра
        /// </summary>
        /// <param name="frame">Фрейм-заготовка, сформированный методом "GetFrameBlank" данного объекта</param>
        public override bool GetFirstIntraFrame(RawFrame frame)
        {
            // Order of preference: the version 0 key-frame index, whose entry 0 is taken as the
            // first key frame; then the version 1 index, scanned for the first VideoI entry,
            // returning false if there is none; then the base implementation.
            if (keyFrameIndex != null)
                return GetFrame(keyFrameIndex[0], frame);
            else if (draviniaFrameIndex != null)
            {
                foreach (DraviniaFrameIndexItem item in draviniaFrameIndex)
                    if (item.FrameType == FrameType.VideoI)
                        return GetFrame(item.Position, frame);
                return false;
            }
            else
                return base.GetFirstIntraFrame(frame);
        }

        /// <summary>
        /// Получение позиции ближайшего опорного кадра по времени
        /// </summary>
        /// <param name="wantedTime">Запрашиваемое время</param>
        /// <param name="direct">Определяет, будет ли выполнятся поиск опорного кадра до запрашиваемого времени, после или до середины между опорными кадрами соседствующими с запрашиваемым временем. Подробнее <see cref="VideoSource.PositionSeekType"/></param>
        public override long GetNearIntraPosition(DateTime wantedTime, PositionSeekType direct)
        {
            // Each strategy sets streamTime to the found frame's time on success and returns that
            // frame's byte position. Each returns -1 when nothing is found.
            if (keyFrameIndex != null)
            {
                KeyFrameInfo keyFrameInfo = keyFrameIndex.SeekPositionByTime(wantedTime, direct);
                // A position of -1 means the key-frame index had no match; streamTime is then left
                // unchanged.
                if (keyFrameInfo.position != -1)
                    streamTime = keyFrameInfo.frameTime;
                return keyFrameInfo.position;
            }
            else if (draviniaFrameIndex != null)
            {
                DraviniaFrameIndexItem item = draviniaFrameIndex.GetItemByTime(wantedTime, direct);
                if (item != null)
                {
                    streamTime = item.Time;
                    return item.Position;
                }
                else
                    return -1;
            }
            else
            {
                if (stream == null)
                    return -1;

                DateTime currentIntraFrameTime = DateTime.MinValue;

                // Scanning mode: if the I-frame table is incomplete and its last known I-frame is
                // before wantedTime, SeekTime extends it. It stops at the first I-frame later than
                // wantedTime, and that frame becomes the result.
                if (isIntraVideoFramesPositionCompleted == false && lastIntraVideoFrameTime < wantedTime)
                {
                    SeekTime(wantedTime);

                    if (lastIntraVideoFrameTime != DateTime.MinValue)
                        currentIntraFrameTime = lastIntraVideoFrameTime;
                }
                else
                {
                    // With keys enumerated in ascending order, this keeps the last key not after
                    // wantedTime, or the first key if all are later. Example: keys 10:00, 10:01,
                    // 10:02 give 10:01 for 10:01:30 and 10:00 for 09:59.
                    foreach (DateTime key in intraVideoFramesPositions.Keys)
                    {
                        if (key > wantedTime && currentIntraFrameTime != DateTime.MinValue)
                            break;

                        currentIntraFrameTime = key;
                    }
                }

                if (currentIntraFrameTime != DateTime.MinValue)
                {
                    streamTime = currentIntraFrameTime;
                    return intraVideoFramesPositions[currentIntraFrameTime];
                }

                return -1;
            }
        }

        /// <summary>
        /// Чтение первого фрейма из текущей области потока
        /// </summary>
        /// <param name="frame">Фрейм-заготовка, сформированный методом "GetFrameBlank" данного объекта</param>
        /// <param name="type">Тип фрейма</param>
        public override bool GetFirstFrame(RawFrame frame, FrameType type)
        {
            // Scans the index from entry 0 for the first entry matching type: Unknown matches any
            // entry, Audio only audio, and Video any non-audio entry. The match becomes
            // currentFramePosition, which GetNextFramePosition steps forward from.
            if (draviniaFrameIndex != null)
            {
                if (IsDisposed)
                    return false;

                long position = -1;
                currentFramePosition = 0;
                while (currentFramePosition < draviniaFrameIndex.Count)
                {
                    if (type == FrameType.Unknown ||
                        (type == FrameType.Audio && draviniaFrameIndex[currentFramePosition].FrameType == FrameType.Audio) ||
                        (type == FrameType.Video && draviniaFrameIndex[currentFramePosition].FrameType != FrameType.Audio))
                    {
                        position = draviniaFrameIndex[currentFramePosition].Position;
                        break;
                    }
                    currentFramePosition++;
                }

                // No matching entry leaves currentFramePosition at Count, and nothing is read.
                if (position == -1)
                    return false;

                // The seek is skipped when the stream already sits on the frame.
                if (position != stream.Position)
                    stream.Seek(position, SeekOrigin.Begin);
                return ReadFrame((DRAVINIAFrame)frame, type);
            }
            else
                return base.GetFirstFrame(frame, type);
        }

        /// <summary>
        /// Перемещается к кадру находящемуся по определенному смещению от начала потока.
        /// </summary>
        /// <param name="position">Смещение позиции от начала потока</param>
        /// <param name="frame">Фрейм-заготовка, сформированный методом "GetFrameBlank" данного объекта</param>
        public override bool GetFrame(long position, RawFrame frame)
        {
            // Seeks to the byte position, then searches the index linearly for the entry with that
            // position. If none matches, the loop stops on the last entry. The frame is read with
            // no type filter.
            if (draviniaFrameIndex != null)
            {
                if (IsDisposed)
                    return false;

                bool result;
                if (stream != null)
                {
                    lock (stream)
                    {
                        stream.Seek(position, SeekOrigin.Begin);

                        currentFramePosition = 0;
                        while (currentFramePosition < draviniaFrameIndex.Count - 1)
                        {
                            if (draviniaFrameIndex[currentFramePosition].Position == position)
                                break;
                            currentFramePosition++;
                        }

                        result = ReadFrame((DRAVINIAFrame)frame, FrameType.Unknown);
                    }
                }
                else
                    return false;

                return result;
            }
            else
                return base.GetFrame(position, frame);
        }

        /// <summary>
        /// Перемещение к следующему кадру
        /// </summary>
        /// <param name="frame">Универсальный фрейм-заготовка, сформированный методом "GetFrame" данного объекта</param>
        /// <param name="type">Тип требуемого следующего фрейма</param>
        public override bool GetNextFrame(RawFrame frame, FrameType type)
        {
            // Loops until a frame of the requested type is read. Each pass checks for the end,
            // asks GetNextFramePosition where the next frame is, moves there, and reads. ReadFrame
            // returning false after skipping a frame of another type moves the position, so the
            // loop tries again.
            if (stream == null)
                return false;

            DRAVINIAFrame targetFrame = frame as DRAVINIAFrame;
            if (targetFrame == null)
                return false;

            try
            {
                lock (stream)
                {
                    long position;

                    do
                    {
                        if (draviniaFrameIndex == null)
                        {
                            // Without an index, reading stops at the start of the index block, if
                            // one is recorded, or at the end of the stream.
                            if ((fileHead.storeHead.end_head.frame_index_position > 0 && stream.Position >= fileHead.storeHead.end_head.frame_index_position) || stream.Position == stream.Length)
                                return false;
                        }
                        else
                        {
                            // With an index, reading stops once streamTime has reached the last
                            // entry's time.
                            if (streamTime == draviniaFrameIndex[draviniaFrameIndex.Count - 1].Time)
                                return false;
                        }

                        position = stream.Position;
                        // Without an index this returns the current position, so no seek happens.
                        // With an index it can jump to a frame that is not adjacent.
                        long nextPosition = GetNextFramePosition(type);
                        if (nextPosition != position)
                        {
                            stream.Seek(nextPosition - position, SeekOrigin.Current);
                            position = stream.Position;
                        }
                    }
                    while (!ReadFrame(targetFrame, type) && stream.Position != position);

                    // The loop exits either after a successful read, which always advances the
                    // stream, or when a read left the position unchanged, as with a truncated
                    // frame. This check tells the two apart.
                    if (stream.Position == position)
                        return false;

                    // In scanning mode, I-frame positions are registered as frames are read, so
                    // GetNearIntraPosition can later seek to them. position holds the head offset
                    // of the frame actually returned.
                    if (keyFrameIndex == null && draviniaFrameIndex == null)   // Только для файлов, записанных не с использованием индекса кадров
                        RegFramePosition(targetFrame.Type, targetFrame.frameHead.Timestamp, position);

                    return true;
                }
            }
            catch (ThreadAbortException)
            {
                return false;
            }
            catch (ReadingNextFrameException ex)
            {
                ExceptionManager.Publish(ex);
                return false;
            }
            catch(Exception ex)
            {
                ExceptionManager.Publish(new ReadingNextFrameException(deviceName, FileFullName, ex));
                return false;
            }
        }


        /// <summary>
        /// Чтение фрейма
        /// </summary>
        /// <param name="frame">Фрейм, в который будут записываться данные</param>
        /// <param name="type">Тип фрейма</param>
        private bool ReadFrame(DRAVINIAFrame frame, FrameType type)
        {
            // Reads one frame head at the current position. On a match it leaves the stream at the
            // next head and returns true. A non-matching frame or an End marker is skipped, with
            // the stream left at the next head, and false is returned.
            try
            {
                if (frameHead_ptr == IntPtr.Zero)
                    frameHead_ptr = Marshal.AllocHGlobal(frameHead_length);

                // frame_content is shared by head and payload reads and only grows. It can be
                // longer than the payload, so Fill receives the length explicitly.
                if (frameHead_length > frame_length)
                {
                    frame_length = frameHead_length;
                    frame_content = new byte[frame_length];
                }

                lock (stream)
                {
                    // Формирование заголовка кадра из данных потока
                    long framePosition = stream.Position;
                    // A short head read returns false with the stream partly advanced;
                    // GetNextFrame then stops at the end-of-stream check.
                    if (stream.Read(frame_content, 0, frameHead_length) != frameHead_length)
                        return false;

                    Marshal.Copy(frame_content, 0, frameHead_ptr, frameHead_length);

                    

                    // Получение заголовка кадра из буфера
                    frame.frameHead = new DRAVINIA_FRAME_HEAD((DRAVINIA_FRAME_HEAD_STORE)Marshal.PtrToStructure(frameHead_ptr, typeof (DRAVINIA_FRAME_HEAD_STORE)));

                    // В потоке присутствует специальный кадр - конец файла
                    if (frame.frameHead.storeHead.frame_type == (short)FrameType.End)
                    {
                        // The End marker's body is skipped so the stream sits after it, which lets
                        // GetNextFrame's loop continue past the marker.
                        stream.Seek(frame.frameHead.storeHead.content_legth + frame.frameHead.storeHead.title_data_length, SeekOrigin.Current);
                        return false;
                    }
                    
                    // A payload length of zero or less is treated as corrupt. The exception is
                    // rewrapped below as ReadingNextFrameException.
                    if (frame.frameHead.storeHead.content_legth <= 0)
                        throw new InvalidFrameSizeException(FileFullName, frame.frameHead.storeHead.content_legth);

                    // В случае если тип кадра соответствует одному из запрошенных фреймов
                    if (type == FrameType.Unknown || type == frame.Type || (type == FrameType.Video && frame.IsVideo))
                    {
                        // сначала считывается TitleData, если она есть
                        if (frame.frameHead.storeHead.title_data_length > 0)
                        {
                            // pos marks the end of the title block. Objects are deserialized one
                            // after another until the stream reaches it. Any failure publishes the
                            // error, clears TitleData and forces the stream to pos, so the payload
                            // read stays aligned.
                            long pos = stream.Position + frame.frameHead.storeHead.title_data_length;
                            try
                            {
                                if (bf == null) 
                                    bf = new BinaryFormatter { Binder = new TitleDataSerializationBinder() };

                                List<object> data = new List<object>();
                                while (stream.Position < pos)
                                    data.Add(bf.Deserialize(stream));

                                frame.TitleData = new object[data.Count];
                                data.CopyTo((object[])frame.TitleData);
                            }
                            catch (Exception ex)
                            {
                                ExceptionManager.Publish(new TitleDataReadException(ex));
                                frame.TitleData = null;
                                stream.Seek(pos, SeekOrigin.Begin);
                            }
                        }
                        else
                            frame.TitleData = null;

                        
                        // A frame whose payload extends past the current end, as in a file still
                        // being written, is not read. The stream rewinds to its head and false is
                        // returned, so GetNextFrame sees an unchanged position. Example: head at
                        // 1000, H head bytes, payload 5000, length 4000: 1000+H+5000 > 4000, so
                        // the stream goes back to 1000.
                        if (stream.Position + frame.frameHead.storeHead.content_legth > stream.Length)
                        {
                            stream.Seek(framePosition, SeekOrigin.Begin);
                            return false;
                        }

                        // Для кадра формируется массив данных кадра
                        if (frame.frameHead.storeHead.content_legth > frame_length)
                        {
                            frame_length = frame.frameHead.storeHead.content_legth;
                            frame_content = new byte[frame_length];
                        }

                        //Считывание данных кадра в соответствии с размером кадра
                        if (stream.Read(frame_content, 0, frame.frameHead.storeHead.content_legth) != frame.frameHead.storeHead.content_legth)
                            return false;

                        // В универсальный фрейм записываются данные по созданному кадру
                        frame.Fill(frame_content, frame.frameHead.storeHead.content_legth, this, framePosition, true);
                        // MinValue here means no correction applies.
                        frame.CorrectionTime = correctionTime;
                        
                        // В переменную для хранения текущего времени потока записывается метка времени считанного кадра
                        streamTime = frame.FrameTime;
                        // streamTime follows the frame just read; GetNextFramePosition uses it to
                        // find this frame in the index.
                        return true;
                    }
                    {
                        // Skips both the title data and the payload of a frame of another type;
                        // execution then reaches the final return false.
                        stream.Seek(frame.frameHead.storeHead.content_legth + frame.frameHead.storeHead.title_data_length, SeekOrigin.Current);
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // Thread aborts pass through unwrapped. Every other exception is wrapped with the
                // device name and file path.
                throw;
            }
            catch (Exception ex)
            {
                throw new ReadingNextFrameException(deviceName, FileFullName, ex);
            }
            return false;
        }
        
        /// <summary>
        /// Возвращает метку времени наиболее близкого к требуемому опорному кадру
        /// В случае, если опорный кадр для требуемого времени не найден, то метод возвращает метку времени ближайшего предыдущего опорного кадра
        /// </summary>
        /// <param name="wantedTime">Требуемое время</param>
        private DateTime SeekTime(DateTime wantedTime)
        {
            // Walks frame heads forward from the last known I-frame, or from the first frame,
            // registering every I-frame position on the way. It stops at the first I-frame later
            // than wantedTime, at a truncated frame, or when a head read is short. It returns the
            // timestamp of the last head read and restores the stream position.
            DateTime returnTime = DateTime.MinValue;

            lock (stream)
            {
                long currentPosition = stream.Position;
                long frameHeadPosition = stream.Position;

                // Установка указателя в той позиции, до которой записана индексная таблица кадров.
                if (lastIntraVideoFrameTime != DateTime.MinValue)
                    stream.Seek(intraVideoFramesPositions[lastIntraVideoFrameTime], SeekOrigin.Begin);
                else
                    stream.Seek(firstFramePosition, SeekOrigin.Begin);

                try
                {
                    if (frameHead_ptr == IntPtr.Zero)
                        frameHead_ptr = Marshal.AllocHGlobal(frameHead_length);

                    if (frameHead_length > frame_length)
                    {
                        frame_length = frameHead_length;
                        frame_content = new byte[frame_length];
                    }

                    while (stream.Read(frame_content, 0, frameHead_length) == frameHead_length)
                    {
                        Marshal.Copy(frame_content, 0, frameHead_ptr, frameHead_length);

                        DRAVINIA_FRAME_HEAD frame = new DRAVINIA_FRAME_HEAD((DRAVINIA_FRAME_HEAD_STORE)Marshal.PtrToStructure(frameHead_ptr, typeof (DRAVINIA_FRAME_HEAD_STORE)));
                        RegFramePosition(frame.Type,frame.Timestamp, frameHeadPosition);

                        returnTime = frame.Timestamp;

                        // Only an I-frame strictly after wantedTime ends the scan and advances
                        // lastIntraVideoFrameTime. With DateTime.MaxValue this never happens, so
                        // the whole file is walked.
                        if (frame.Type == FrameType.VideoI && frame.Timestamp > wantedTime)
                        {
                            lastIntraVideoFrameTime = frame.Timestamp;
                            break;
                        }

                        // Stops before a frame whose body would extend past the current end,
                        // leaving frameHeadPosition on that frame's head.
                        if (stream.Position + frame.storeHead.content_legth + frame.storeHead.title_data_length > stream.Length) // Проверяем наличие полного кадра в файле
                            break;

                        stream.Seek(frame.storeHead.content_legth + frame.storeHead.title_data_length, SeekOrigin.Current);
                        frameHeadPosition = stream.Position;
                    }

                    // The table counts as complete only when the file is finished and the scan
                    // ended exactly at the stream's end.
                    isIntraVideoFramesPositionCompleted = (isFileComplete && frameHeadPosition == stream.Length);
                }
                catch {}  // При индексации кадра файла, который либо выведен штатно из цикла, либо еще в процессе записи и информация по индексу кадра  неполнастью записана в файл
                finally
                {
                    stream.Seek(currentPosition, SeekOrigin.Begin);
                }
            }

            return returnTime;
        }
        

        /// <summary>
        /// Only VideoI frames are recorded. For a duplicate timestamp the first position stays and
        /// later ones are ignored.
        /// </summary>
        private void RegFramePosition(FrameType type, DateTime timestamp, long position)
        {
            if (type == FrameType.VideoI)
            {
                if (!intraVideoFramesPositions.ContainsKey(timestamp))
                    intraVideoFramesPositions.Add(timestamp, position);
            }
        }



        /// <summary>
        /// Получения индекса маркеров кадров
        /// </summary>
        public override FrameDescriptorCollection<FrameStatisticItem> GetFrameStatistic()
        {
            // The result is cached in frameStatistic and built only on the first call, using one
            // of two strategies.
            if (stream == null)
                return null;

            if (frameStatistic == null)
            {
                DateTime stopwatch = DateTime.Now;

                frameStatistic = null;

                if (draviniaFrameIndex != null)
                {
                    frameStatistic = new FrameDescriptorCollection<FrameStatisticItem>();
                    foreach (DraviniaFrameIndexItem item in draviniaFrameIndex)
                    {
                        // Index lengths include the frame head, so it is subtracted to match the
                        // scan path. Example: a FrameLength of 4096 gives 4096 - frameHead_length.
                        frameStatistic.Add(new FrameStatisticItem(item.FrameType, item.Time, (int)item.Position, item.FrameLength - frameHead_length, 0, fileInfo.FullName));
                    }
                }
                else 
                {
                    frameStatistic = new FrameDescriptorCollection<FrameStatisticItem>();
                    lock (stream)
                    {
                        long currentStreamPosition = stream.Position;
                        // Scanning mode walks frame heads from the first frame, skipping each
                        // frame's title data and payload, and restores the caller's position in
                        // finally.
                        stream.Seek(firstFramePosition, SeekOrigin.Begin);

    
                        try
                        {
                            if (frameHead_ptr == IntPtr.Zero)
                                frameHead_ptr = Marshal.AllocHGlobal(frameHead_length);

                            if (frameHead_length > frame_length)
                            {
                                frame_length = frameHead_length;
                                frame_content = new byte[frame_length];
                            }
                            long frameHeadPosition = stream.Position;
                            while (stream.Read(frame_content, 0, frameHead_length) == frameHead_length) // До тех пор, пока можно считать заголовок кадра
                            {
                                Marshal.Copy(frame_content, 0, frameHead_ptr, frameHead_length);
                                DRAVINIA_FRAME_HEAD frame = new DRAVINIA_FRAME_HEAD((DRAVINIA_FRAME_HEAD_STORE)Marshal.PtrToStructure(frameHead_ptr, typeof(DRAVINIA_FRAME_HEAD_STORE)));
                                // In scanning mode the stored timestamp is shifted by
                                // correctionTime when a correction was found. The size recorded is
                                // the payload length only.
                                frameStatistic.Add(new FrameStatisticItem(frame.Type, correctionTime != TimeSpan.MinValue ? frame.Timestamp.Add(correctionTime) : frame.Timestamp, (int)frameHeadPosition, frame.storeHead.content_legth, 0, fileInfo.FullName));
                                stream.Seek(frame.storeHead.content_legth + frame.storeHead.title_data_length, SeekOrigin.Current);
                                frameHeadPosition = stream.Position;                               
                                // Stops on reaching the index block, so its bytes are never parsed
                                // as frames.
                                if(fileHead.storeHead.end_head.frame_index_position > 0 && frameHeadPosition >= fileHead.storeHead.end_head.frame_index_position)
                                break;
                                    
                            }
                        }
                        catch { }  // При индексации кадра файла, который либо выведен штатно из цикла, либо еще в процессе записи и информация по индексу кадра  неполнастью записана в файл
                        finally
                        {
                            stream.Seek(currentStreamPosition, SeekOrigin.Begin);
                        }
                    }
                }
                // Records the build time only when the statistics are built, not when the cached
                // result is returned.
                OperationStatistic.CreateFrameStatisticDuration = DateTime.Now - stopwatch;
            }

            return frameStatistic;
        }

        /// <summary>
        /// Возвращает позицию следующего кадра с фильтром по типу кадра
        /// </summary>
        /// <param name="type">Тип искомого кадра</param>
        private long GetNextFramePosition(FrameType type)
        {
            // Returns 0 once disposed. Without an index it returns the current position unchanged.
            long position = 0;
            if (!IsDisposed)
            {
                position = (stream != null) ? stream.Position : position;

                if (draviniaFrameIndex != null)
                {
                    // If currentFramePosition is out of step with streamTime (-1, out of range, or
                    // a different time), the entry is found again by time. That entry itself is
                    // returned, so the first read after a time jump returns the frame at that
                    // time.
                    if (currentFramePosition == -1 || draviniaFrameIndex.Count <= currentFramePosition || draviniaFrameIndex[currentFramePosition].Time != streamTime)
                    {
                        int als = -1,
                            ahs = draviniaFrameIndex.Count;
                        // Binary search with exclusive bounds als and ahs. Example: times
                        // [0,10,20,30] with streamTime 20: the midpoint 1 (10) moves als to 1,
                        // then the midpoint 2 matches. With no exact time, the last midpoint
                        // probed remains. Among equal times, any of those entries may be hit.
                        while (ahs - als > 1)
                        {
                            currentFramePosition = (als + ahs) >> 1;
                            if (draviniaFrameIndex[currentFramePosition].Time == streamTime)
                                break;
                            if (draviniaFrameIndex[currentFramePosition].Time > streamTime)
                                ahs = currentFramePosition;
                            if (draviniaFrameIndex[currentFramePosition].Time < streamTime)
                                als = currentFramePosition;
                        }
                    }
                    else
                    {
                        // When in step, it moves to the next entry that matches type. If none
                        // matches, it stops on the last entry.
                        while (currentFramePosition < draviniaFrameIndex.Count - 1)
                        {
                            currentFramePosition++;
                            if (type == FrameType.Unknown ||
                                (type == FrameType.Audio && draviniaFrameIndex[currentFramePosition].FrameType == FrameType.Audio) ||
                                (type == FrameType.Video && draviniaFrameIndex[currentFramePosition].FrameType != FrameType.Audio))
                                break;
                        }
                    }

                    if (currentFramePosition > -1 && currentFramePosition < draviniaFrameIndex.Count)
                    {
                        // streamTime is set before the read so the index and the stream time stay
                        // in agreement.
                        streamTime = draviniaFrameIndex[currentFramePosition].Time;
                        return draviniaFrameIndex[currentFramePosition].Position;
                    }
                }
            }

            return position;
        }




        /// <summary>
        /// Создае копию объекта
        /// </summary>
        public override object Clone()
        {
            // The copy opens the same path and uses the current FirstFrameTime as its registration
            // time, which may trigger that lazy read. Clone does not open the copy.
            FrameStreamDRAVINIA that = new FrameStreamDRAVINIA(new FileInfo(fileInfo.FullName), FirstFrameTime);
            CopyTo(that);

            return that;
        }

        /// <summary>
        /// Копирует данные в указанный объект
        /// </summary>
        /// <param name="frameStream">Объект, в который копируются данные</param>
        protected override void CopyTo(FrameStream frameStream)
        {
            base.CopyTo(frameStream);

            FrameStreamDRAVINIA fs = frameStream as FrameStreamDRAVINIA;
            if (fs != null)
            {
                // Only non-empty indexes are cloned into the copy. Empty or missing ones leave the
                // copy's fields as they were.
                if (keyFrameIndex != null && keyFrameIndex.Count > 0)
                    fs.keyFrameIndex = (KeyFrameIndex)keyFrameIndex.Clone();

                if (draviniaFrameIndex != null && draviniaFrameIndex.Count > 0)
                    fs.draviniaFrameIndex = (DraviniaFrameIndex)draviniaFrameIndex.Clone();
            }
        }
        /// <summary>
        /// Уничтожает объект
        /// </summary>
        /// <param name="disposing">Признак того, что очищаются только неуправляемые ресурсы</param>
        protected override void Dispose(bool disposing)
        {
            // Base cleanup runs first. The frame head buffer is then freed under the dispose lock,
            // and the pointer is zeroed in finally, so a second Dispose skips it and any later
            // lazy use allocates a new buffer.
            base.Dispose(disposing);

            lock (InternalDisposeLockObject)
            {
                if (frameHead_ptr != IntPtr.Zero)
                {
                    try
                    {
                        Marshal.FreeHGlobal(frameHead_ptr);
                    }
                    catch { }
                    finally
                    {
                        frameHead_ptr = IntPtr.Zero;
                    }
                }
            }
        }
    }
}
