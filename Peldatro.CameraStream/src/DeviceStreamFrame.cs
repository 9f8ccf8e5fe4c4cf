using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Peldatro.DeviceStreamReceptionInterface;
using VideoSource;
using Peldatro.AudioVideoFormats;

namespace Peldatro.CameraStream
{
    /// <summary>
    /// Класс видеопотока устройства, содержащий заголовок порции видеопотока.
    /// </summary>
    public class DeviceStreamFrame : StreamFrame
    {
        /// <summary>
        /// Формат заголовка порции видеопотока. Длина фиксирована.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class Header
        {
            /// <summary>
            /// Длина заголовка порции видеопотока.
            /// </summary>
            public static readonly int ObjectLength = Marshal.SizeOf(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

            #region Поля

            /// <summary>
            /// Тип данных порции видеопотока.
            /// </summary>
            private int frameType;

            /// <summary>
            /// Время порции видеопотока.
            /// </summary>
            private long frameTime;

            /// <summary>
            /// Метка времени синхронизации.
            /// </summary>
            private uint timeStamp;

            #endregion

            /// <summary>
            /// Тип данных порции видеопотока.
            /// </summary>
            public FrameType FrameType
            {
                get { try { return (FrameType)(Int16)frameType; } catch { return 0; } }

                set { frameType = (Int32)value; }
            }

            /// <summary>
            /// Время порции видеопотока.
            /// </summary>
            public DateTime FrameTime
            {
                get { try { return DateTime.FromBinary(frameTime); } catch { return DateTime.MinValue; } }

                set { frameTime = value.ToBinary(); }
            }

            /// <summary>
            /// Синхронизацииннная временная метка
            /// </summary>
            public uint TimeStamp
            {
                get { return timeStamp; }

                set { timeStamp = value; }
            }

            /// <summary>
            /// Конструктор по умолчанию.
            /// </summary>
            public Header()
            {

            }

            /// <summary>
            /// Конструктор для инициализации полей объекта по объекту StreamFrame.
            /// </summary>
            /// <param name="streamFrame">объект StreamFrame, используемый для инициализации полей объекта.</param>
            public Header(StreamFrame streamFrame)
            {
                FrameType = streamFrame.Type;
                FrameTime = streamFrame.FrameTime;
                timeStamp = streamFrame.TimeStamp;
            }

            /// <summary>
            /// Конструктор для инициализации полей объекта из буфера.
            /// </summary>
            /// <param name="buffer">буфер, используемый для инициализации полей объекта.</param>
            /// <param name="offset">смещение от начала, с которого осуществляется заполнение.</param>
            /// <param name="bufferLength">длина данных в буфере.</param>
            public Header(byte[] buffer, ref int offset, int bufferLength)
            {
                Fill(buffer, ref offset, bufferLength);
            }

            /// <summary>
            /// Заполнение полей объекта из буфера.
            /// </summary>
            /// <param name="buffer">буфер, используемый для инициализации объекта.</param>
            /// <param name="offset">смещение от начала, с которого осуществляется заполнение.</param>
            /// <param name="bufferLength">длина данных в буфере.</param>
            /// <exception cref="Peldatro.CameraStream.NotEnoughBufferDataException">перехватываемые исключения:
            ///    <list type="bullet">
            ///         <item>
            ///             <description>если длина буфера <paramref name="buffer"/> меньше размера заголовка порции видеопотока;</description>
            ///         </item>
            ///         <item>
            ///             <description>если длина данных в буфере <paramref name="bufferLength"/> меньше размера заголовка порции видеопотока.</description>
            ///         </item>
            ///    </list>
            /// </exception>
            /// <exception cref="Peldatro.CameraStream.DeviceStreamFrameHeaderFillException">оборачивание и ре-выброс всех остальных перехватываемых исключений.</exception>
            [HandleProcessCorruptedStateExceptions]
            public void Fill(byte[] buffer, ref int offset, int bufferLength)
            {
                IntPtr tmpPtr = IntPtr.Zero;

                try
                {
                    if (buffer.Length < offset + ObjectLength) throw new NotEnoughBufferDataException(buffer.Length, offset + ObjectLength);

                    if (bufferLength < ObjectLength) throw new NotEnoughBufferDataException(bufferLength, ObjectLength);

                    tmpPtr = Marshal.AllocHGlobal(ObjectLength);

                    if(tmpPtr == IntPtr.Zero) throw new Exception("Ошибка выделения неуправляемой памяти для выборки из буфера заголовка фрейма.");

                    Marshal.Copy(buffer, offset, tmpPtr, ObjectLength);

                    var header = (Header)Marshal.PtrToStructure(tmpPtr, typeof(Header));

                    frameType = header.frameType;

                    frameTime = header.frameTime;

                    timeStamp = header.timeStamp;

                    offset += ObjectLength;
                }
                catch(ThreadAbortException) { throw; }
                catch (Exception ex) { throw new DeviceStreamFrameHeaderFillException(ex is AccessViolationException ? new InternalException(ex.GetType().Name, ex.Message) : ex); }
                finally { if (tmpPtr != IntPtr.Zero) { try { Marshal.FreeHGlobal(tmpPtr); } catch { } } }
            }

            /// <summary>
            /// Преобразование заголовка кадра в массив байт.
            /// </summary>
            public byte[] ToByteArray()
            {
                var buffer = new byte[ObjectLength];
                CopyTo(buffer, 0);
                return buffer;
            }

            /// <summary>
            /// Копирует содержимое объекта в указанный массив байт, начиная с указанного индекса.
            /// </summary>
            /// <param name="destination">массив байт, который принимает копируемое содержимое.</param>
            /// <param name="startIndex">индекс, в массиве <paramref name="destination"/>, с которого начинается копирование данных.</param>
            /// <exception cref="Peldatro.CameraStream.FrameHeaderCopyException">возникшая в любом случае, при исключении, в методе.</exception>
            public void CopyTo(byte[] destination, int startIndex)
            {
                IntPtr tmpPtr = IntPtr.Zero;

                try
                {
                    tmpPtr = Marshal.AllocHGlobal(ObjectLength);

                    Marshal.StructureToPtr(this, tmpPtr, true);

                    Marshal.Copy(tmpPtr, destination, startIndex, ObjectLength);
                }
                catch (Exception ex) { throw new FrameHeaderCopyException(ex); }
                finally { if (tmpPtr != IntPtr.Zero) { try { Marshal.FreeHGlobal(tmpPtr); } catch { } } }
            }
        }

        /// <summary>
        /// Разделитель в потоке кадров.
        /// </summary>
        public const string boundary = "--<boundary>\r\n";

        /// <summary>
        /// Получает байтовое представление разделителя в потоке кадров.
        /// </summary>
        public static readonly byte[] boundaryBytes = Encoding.ASCII.GetBytes(boundary);

        /// <summary>
        /// Длина заголовка порции видеопотока.
        /// </summary>
        public int HeaderLength { get { return Header.ObjectLength; } }

        /// <summary>
        /// Тип данных порции видеопотока.
        /// </summary>
        public override Peldatro.AudioVideoFormats.FrameType Type
        {
            get
            {
                return type;
            }

            set
            {
                type = value;
            }
        }

        /// <summary>
        /// Video stream is video flag.
        /// </summary>
        public override bool IsVideo
        {
            get
            {
                return type == Peldatro.AudioVideoFormats.FrameType.VideoI ||
                type == Peldatro.AudioVideoFormats.FrameType.VideoP ||
                type == Peldatro.AudioVideoFormats.FrameType.VideoB ||
                type == Peldatro.AudioVideoFormats.FrameType.VideoRAWIFrame ||
                type == Peldatro.AudioVideoFormats.FrameType.VideoRAWPFrame;
            }
        }

        /// <summary>
        /// Video stream is audio flag.
        /// </summary>
        public override bool IsAudio
        {
            get
            {
                return type == Peldatro.AudioVideoFormats.FrameType.Audio;
            }
        }

        /// <summary>
        /// Содержимое порции видеопотока.
        /// </summary>
        public override byte[] Content
        {
            get
            {
                if(isByteArrValid) return base.Content;

                if((content?.Length ?? 0) < frameLength) content = new byte[frameLength];

                Marshal.Copy(contentPtr, content, 0, frameLength);

                return content;
            }

            set
            {
                base.Content = value;
            }
        }

        /// <summary>
        /// Указатель на буфер в неуправляемой памяти, содержащий заголовок порции видеопотока.
        /// </summary>
        private IntPtr headerPtr = IntPtr.Zero;

        public DeviceStreamFrame()
        {

        }

        public DeviceStreamFrame(StreamFrame streamFrame) : base(streamFrame)
        {

        }

        public DeviceStreamFrame(byte[] content, int length, FrameType type, DateTime frameTime) : base(content, length, type, frameTime)
        {

        }

        public DeviceStreamFrame(int totalLength, StreamFormat streamFormat) : base(totalLength, streamFormat)
        {

        }

        public DeviceStreamFrame(IntPtr contentPtr, int length, FrameType type, DateTime frameTime, uint timeStamp) : base(contentPtr, length, type, frameTime, timeStamp)
        {

        }

        /// <summary>
        /// Разбор порции, выбранной из буфера.
        /// </summary>
        /// <param name="buffer">буфер, содержащий порцию.</param>
        /// <param name="offset">смещение от начала, с которого выбирается порция.</param>
        /// <param name="length">длина порции в буфере.</param>
        /// <param name="withoutLineParsing">без разбора порции.</param>
        public override void ParsingBuffer(byte[] buffer, int offset, int length, bool withoutLineParsing = true)
        {
            var offsetTmp = offset;

            var header = new Header(buffer, ref offset, length);

            type = header.FrameType;
            frameTime = header.FrameTime;
            TimeStamp = header.TimeStamp;

            base.ParsingBuffer(buffer, offset, length - (offset - offsetTmp), withoutLineParsing);

            frameLength = this.length;
        }

        /// <summary>
        /// Копирует данные в поля объекта.
        /// </summary>
        /// <param name="content">буфер, содержащий сырые данные.</param>
        /// <param name="length">длина сырых данных в буфере.</param>
        /// <param name="type">тип сырых данных.</param>
        /// <param name="frameTime">временная метка сырых данных.</param>
        public void Fill(byte[] content, int length, FrameType type, DateTime frameTime, uint timeStamp, int offset = 0)
        {
            this.type = type;
            FrameTime = frameTime;
            this.timeStamp = timeStamp;

            this.length = frameLength = length;

            if (this.content == null || this.content.Length < frameLength) this.content = new byte[frameLength];
            
            Buffer.BlockCopy(content, offset, this.content, 0, length);

            isByteArrValid = true;
        }

        /// <summary>
        /// Копирует данные в поля объекта.
        /// </summary>
        /// <param name="contentPtr">указатель на буфер, содержащий сырые данные, в неуправляемой памяти.</param>
        /// <param name="length">длина сырых данных в буфере.</param>
        /// <param name="type">тип сырых данных.</param>
        /// <param name="frameTime">временная метка сырых данных.</param>
        public void Fill(IntPtr contentPtr, int length, FrameType type, DateTime frameTime, uint timeStamp)
        {
            this.type = type;
            FrameTime = frameTime;
            this.timeStamp = timeStamp;

            this.length = frameLength = length;

            if (ContentPtrLength < frameLength)
            {
                if (this.contentPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(this.contentPtr);
                    contentPtrLength = 0;
                }

                ContentPtrLength = frameLength;

                this.contentPtr = Marshal.AllocHGlobal(ContentPtrLength);
            }

            ToolsClass.memcpy(this.contentPtr, contentPtr, length);

            isByteArrValid = false;
        }

        /// <summary>
        /// Копирует поля объекта в массив байт.
        /// </summary>
        /// <param name="contentPtr">указатель на буфер, содержащий копируемые данные.</param>
        /// <param name="contentLength">длина копируемых данных.</param>
        /// <param name="frameType">тип копируемых данных.</param>
        /// <param name="frameTime">временная метка копируемых данных.</param>
        /// <param name="buffer">буфер в который необходимо скопировать.</param>
        /// <returns>кол-во скопированных байт.</returns>
        public static int CopyTo(IntPtr contentPtr, int contentLength, FrameType frameType, DateTime frameTime, uint timeStamp, ref byte[] buffer)
        {
            var totalLength = CopyHeaderTo(contentLength, frameType, frameTime, timeStamp, ref buffer);

            Marshal.Copy(contentPtr, buffer, Header.ObjectLength, contentLength);

            return totalLength;
        }

        /// <summary>
        /// Копирует поля объекта в массив байт.
        /// </summary>
        /// <param name="contentBuffer">буфер, содержащий копируемые данные.</param>
        /// <param name="contentLength">длина копируемых данных.</param>
        /// <param name="frameType">тип копируемых данных.</param>
        /// <param name="frameTime">временная метка копируемых данных.</param>
        /// <param name="buffer">буфер в который необходимо скопировать.</param>
        /// <returns>кол-во скопированных байт.</returns>
        public static int CopyTo(byte[] contentBuffer, int contentLength, FrameType frameType, DateTime frameTime, uint timeStamp, ref byte[] buffer)
        {
            var totalLength = CopyHeaderTo(contentLength, frameType, frameTime, timeStamp, ref buffer);

            Buffer.BlockCopy(contentBuffer, 0, buffer, Header.ObjectLength, contentLength);

            return totalLength;
        }

        /// <summary>
        /// Копирует поля объекта в массив байт.
        /// </summary>
        /// <param name="contentLength">длина данных копируемых данных.</param>
        /// <param name="frameType">тип копируемых данных.</param>
        /// <param name="frameTime">временная метка копируемых данных.</param>
        /// <param name="buffer">буфер в котоый необходимо скопировать.</param>
        /// <returns>общая длина заголовка и данных.</returns>
        private static int CopyHeaderTo(int contentLength, FrameType frameType, DateTime frameTime, uint timeStamp, ref byte[] buffer)
        {
            var totalLength = Header.ObjectLength + contentLength;

            if ((buffer?.Length ?? 0) < totalLength) buffer = new byte[totalLength];

            var header = new Header()
            {
                FrameType = frameType,
                FrameTime = frameTime,
                TimeStamp = timeStamp,
            };

            header.CopyTo(buffer, 0);

            return totalLength;
        }

        /// <summary>
        /// Копирует поля объекта в массив байт.
        /// </summary>
        /// <returns>массив байт, содержащий данные полей объекта.</returns>
        public byte[] HeaderToByteArray()
        {
            return (new Header(this)).ToByteArray();
        }
        
        /// <summary>
        /// Копирует содержимое порции видеопотока в массив байт, начиная с указанного индекса.
        /// </summary>
        /// <param name="destination">массив байт, который принимает копируемое содержимое.</param>
        /// <param name="startIndex">индекс, в массиве <paramref name="destination"/>, с которого начинается копирование данных.</param>
        /// <exception cref="ArgumentNullException">если значение массива <paramref name="destination"/> равно null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">если сумма <paramref name="startIndex"/>, длины заголовка порции видеопотока и длины
        /// содержимого порции больше, чем длина в массиве приемнике <paramref name="destination"/>.
        /// </exception>
        public void CopyTo(byte[] destination, int startIndex)
        {
            if (headerPtr == IntPtr.Zero) headerPtr = Marshal.AllocHGlobal(HeaderLength);

            Marshal.StructureToPtr(new Header(this), headerPtr, true);
            Marshal.Copy(headerPtr, destination, startIndex, HeaderLength);

            startIndex += HeaderLength;

            if (isByteArrValid) Buffer.BlockCopy(base.Content, 0, destination, startIndex, length);
            else Marshal.Copy(contentPtr, destination, startIndex, length);
        }

        /// <summary>
        /// Освобождает неуправляемые ресурсы, занятые объектом, а также освобождает управляемые ресурсы
        /// по указанию пользователя.
        /// </summary>
        /// <param name="disposing">истина, если следует освободить как управляемые, так и неуправляемые ресурсы;
        /// ложь, если следует освободить только неуправляемые ресурсы.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (headerPtr != IntPtr.Zero)
            {
                try { Marshal.FreeHGlobal(headerPtr); }
                catch { }
                finally { headerPtr = IntPtr.Zero; }
            }
        }
    }
}
