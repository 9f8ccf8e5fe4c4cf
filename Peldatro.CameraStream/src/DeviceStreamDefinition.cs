using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using Peldatro.AudioVideoFormats;
using Peldatro.DeviceStreamReceptionInterface;

namespace Peldatro.CameraStream
{
    /// <summary>
    /// Класс с характеристиками видеопотока устройства.
    /// </summary>
    [Serializable]
    public class DeviceStreamDefinition : IBufferObject, ICloneable
    {
        /// <summary>
        /// Ограничивает набор типов, допустимых при десериализации объекта.
        /// </summary>
        private sealed class DefinitionBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = Type.GetType(typeName + ", " + assemblyName, false);

                if (type == null || !IsAllowed(type)) throw new SerializationException(string.Format("Недопустимый тип при десериализации: {0}.", typeName));

                return type;
            }

            private static bool IsAllowed(Type type)
            {
                while (type.IsArray) type = type.GetElementType();

                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime) ||
                    type == typeof(TimeSpan) || type == typeof(decimal) || type == typeof(Guid)) return true;

                var assembly = type.Assembly;

                return assembly == typeof(DeviceStreamDefinition).Assembly || assembly == typeof(VideoResolution).Assembly;
            }
        }

        /// <summary>
        /// Маркер начала сериализованного представления объекта.
        /// </summary>
        [NonSerialized]
        public const string MARKER = "DeviceStreamDefinitionMarker";

        /// <summary>
        /// Байтовое представление маркера начала сериализованного объекта.
        /// </summary>
        [NonSerialized]
        public static readonly byte[] markerBytes = Encoding.ASCII.GetBytes(MARKER);

        /// <summary>
        /// Формат видеопотока.
        /// </summary>
        public StreamFormat VideoFormat {get; set;}

        /// <summary>
        /// Разрешение видеопотока.
        /// </summary>
        public VideoResolution VideoResolution {get; set;}

        /// <summary>
        /// Количество кадров в секунду видеопотока.
        /// </summary>
        public Int32 VideoFramerate { get; set; }

        /// <summary>
        /// Битрейт видеопотока
        /// </summary>
        public UInt32 VideoBitrate { get; set; }

        /// <summary>
        /// Формат аудиопотока.
        /// </summary>
        public StreamFormat AudioFormat { get; set; }

        /// <summary>
        /// Кол-во каналов аудиопотока.
        /// </summary>
        public Int32 AudioChannels { get; set; }

        /// <summary>
        /// Кол-во бит на выборку аудиопотока.
        /// </summary>
        public Int32 AudioBitsPerSample { get; set; }

        /// <summary>
        /// Кол-во выборок в секунду аудиопотока.
        /// </summary>
        public Int32 AudioSampleRate { get; set; }

        /// <summary>
        /// Битрейт аудиопотока
        /// </summary>
        public UInt32 AudioBitrate { get; set; }

        /// <summary>
        /// Дополнительная информация видеопотока.
        /// </summary>
        private byte[] videoCodecExtraData;

        /// <summary>
        /// Дополнительная информация аудиопотока.
        /// </summary>
        private byte[] audioCodecExtraData;

        /// <summary>
        /// Дополнительная информация видеопотока.
        /// </summary>
        public byte[] VideoCodecExtraData
        {
            get
            {
                return videoCodecExtraData;
            }

            set
            {
                videoCodecExtraData = value != null ? (byte[])value.Clone() : value;
            }
        }

        /// <summary>
        /// Дополнительная информация аудиопотока.
        /// </summary>
        public byte[] AudioCodecExtraData
        {
            get
            {
                return audioCodecExtraData;
            }

            set
            {
                audioCodecExtraData = value != null ? (byte[])value.Clone() : value;
            }
        }

        /// <summary>
        /// Интервал кадров видеопотока
        /// </summary>
        public UInt32 KeyInterval { get; set; }

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public DeviceStreamDefinition()
        {

        }

        /// <summary>
        /// Конструктор - инициализации полей как экземляра этого класса по объекту StreamInfo.
        /// </summary>
        /// <param name="streamInfo">объект StreamInfo, используемый для инициализации полей объекта.</param>
        /// <exception cref="ArgumentNullException">если входной параметр равен null.</exception>
        public DeviceStreamDefinition(StreamInfo streamInfo)
        {
            if (streamInfo == null) throw new ArgumentNullException("streamInfo");

            var audioVideoStreamParameters = streamInfo.GetStreamParameters();

            VideoFormat = streamInfo.VideoFormat;
            VideoResolution = streamInfo.Resolution ?? new VideoResolution();

            AudioFormat = streamInfo.AudioFormat;
            AudioChannels = audioVideoStreamParameters.audioChannels;
            AudioSampleRate = audioVideoStreamParameters.audioSamplesPerSec;
            AudioBitsPerSample = audioVideoStreamParameters.audioBitsPerSample;
            AudioBitrate = streamInfo.AudioBitrate;

            VideoFramerate = (Int32)streamInfo.Fps;
            videoCodecExtraData = (byte[])streamInfo.VideoCodecExtraData?.Clone();
            audioCodecExtraData = (byte[])streamInfo.AudioCodecExtraData?.Clone();
            VideoBitrate = streamInfo.VideoBitrate;
        }

        /// <summary>
        /// Конструктор - инициализации полей объекта из буфера.
        /// </summary>
        /// <param name="buffer">массив байт с сериализованным объектом.</param>
        /// <param name="offset">смещение от начала, по которому происходит извлечение сериализованного объекта.</param>
        /// <param name="bufferLength">длина извлекаемого сериализованного объекта.</param>
        public DeviceStreamDefinition(byte[] buffer, int offset, int bufferLength)
        {
            Fill(buffer, offset, bufferLength);
        }

        /// <summary>
        /// Преобразует этот объект (который реализует интерфейс IBufferObject) в сериализованный массив байт.
        /// </summary>
        /// <returns>массив байт.</returns>
        /// <exception cref="ObjectToByteArrayFormatException">обернутые и ре-вброшенные все перехватываемые исключения при сериализации.</exception>
        public byte[] ToByteArray()
        {
            try
            {
                using (var stream = new MemoryStream()) { Serialize(stream); return stream.ToArray(); }
            }
            catch (ThreadAbortException) { throw; }
            catch (ObjectToByteArrayFormatException) { throw; }
            catch (Exception ex) { throw new ObjectToByteArrayFormatException(ex); }
        }

        /// <summary>
        /// Десериализует массив байт и заполняет поля объекта.
        /// </summary>
        /// <param name="buffer">массив байт с сериализованным объектом.</param>
        /// <param name="offset">смещение от начала, по которому происходит извлечение сериализованного объекта.</param>
        /// <param name="bufferLength">длина извлекаемых сериализованного объекта.</param>
        /// <exception cref="DeserializationException">обернутые и ре-вброшенные все перехватываемые исключения при десериализации.</exception>
        public void Fill(byte[] buffer, int offset, int bufferLength)
        {
            try
            {
                using (var stream = new MemoryStream(buffer, offset, bufferLength))
                {
                    var binaryFormatter = new BinaryFormatter { Binder = new DefinitionBinder() };
                    var deserialized = (DeviceStreamDefinition)binaryFormatter.Deserialize(stream);
                    this.AudioBitrate = deserialized.AudioBitrate;
                    this.AudioBitsPerSample = deserialized.AudioBitsPerSample;
                    this.AudioChannels = deserialized.AudioChannels;
                    this.AudioCodecExtraData = deserialized.AudioCodecExtraData;
                    this.AudioFormat = deserialized.AudioFormat;
                    this.AudioSampleRate = deserialized.AudioSampleRate;
                    this.KeyInterval = deserialized.KeyInterval;
                    this.VideoBitrate = deserialized.VideoBitrate;
                    this.VideoCodecExtraData = deserialized.VideoCodecExtraData;
                    this.VideoFormat = deserialized.VideoFormat;
                    this.VideoFramerate = deserialized.VideoFramerate;
                    this.VideoResolution = deserialized.VideoResolution;
                }
            }
            catch (Exception ex) { throw new DeserializationException(ex); }
        }

        /// <summary>
        /// Записывает в предоставленный поток сериализованное представление текущего объекта.
        /// <para>
        /// Структура сериализованного объекта: n-байт - метка, m-байт - сериализованный объект.
        /// </para>
        /// </summary>
        /// <param name="stream">записываемый поток.</param>
        /// <exception cref="ObjectToByteArrayFormatException">обернутые и ре-вброшенные все перехватываемые исключения при сериализации.</exception>
        public void Serialize(Stream stream)
        {
            try
            {
                stream.Write(markerBytes, 0, markerBytes.Length);
                var serializer = new BinaryFormatter();
                serializer.Serialize(stream, this);
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex) { throw new ObjectToByteArrayFormatException(ex); }
        }

        #region Члены интерфейса IClonable

        /// <summary>
        /// Создает новый объект, являющийся копией текущего экземпляра.
        /// </summary>
        public object Clone()
        {
            var result = (DeviceStreamDefinition)MemberwiseClone();
            result.VideoResolution = (VideoResolution)VideoResolution?.Clone();
            result.videoCodecExtraData = (byte[])this.videoCodecExtraData?.Clone();
            result.audioCodecExtraData = (byte[])this.audioCodecExtraData?.Clone();
            return result;
        }

        #endregion
    }
}
