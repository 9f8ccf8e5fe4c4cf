using Peldatro.DeviceStreamReceptionInterface;
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;

namespace Peldatro.CameraStream
{
    /// <summary>
    /// Пакет PIR детектора
    /// </summary>
    [Serializable]
    public class PirDetectorPacket : IBufferObject
    {
        /// <summary>
        /// Маркер PIR пакета
        /// </summary>
        public const string MARKER = "PP";

        /// <summary>
        /// Маркер PIR пакета(байты)
        /// </summary>
        public static readonly byte[] markerBytes = Encoding.ASCII.GetBytes(MARKER);

        /// <summary>
        /// Номер пакета
        /// </summary>
        public long PacketNumber { get; set; }

        /// <summary>
        /// Состояние детектора PIR
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Конструктор для сериализации
        /// </summary>
        public PirDetectorPacket() { }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="packetNumber">Номер пакета</param>
        /// <param name="isActive">Состояние детектора PIR</param>
        public PirDetectorPacket(long packetNumber, bool isActive)
        {
            PacketNumber = packetNumber;
            IsActive = isActive;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="buffer">Данные</param>
        /// <param name="offset">Смешение</param>
        /// <param name="bufferLength">Размер данных</param>
        public PirDetectorPacket(byte[] buffer, int offset, int bufferLength)
        {
            Fill(buffer, offset, bufferLength);
        }

        /// <summary>
        /// Заполнить объект
        /// </summary>
        /// <param name="buffer">Данные</param>
        /// <param name="offset">Смещение</param>
        /// <param name="bufferLength">Размер данных</param>
        public void Fill(byte[] buffer, int offset = 0, int bufferLength = -1)
        {
            try
            {
                using (MemoryStream memoryStream = new MemoryStream(buffer, offset, bufferLength == -1 ? buffer.Length - offset : bufferLength))
                {
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    binaryFormatter.Binder = new PacketOnlyBinder();
                    var newObj = (PirDetectorPacket)binaryFormatter.Deserialize(memoryStream);
                    PacketNumber = newObj.PacketNumber;
                    IsActive = newObj.IsActive;
                }
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new DeserializationException(ex);
            }
        }

        /// <summary>
        /// Получить массив байт объекта
        /// </summary>
        /// <returns></returns>
        public byte[] ToByteArray()
        {
            try
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    binaryFormatter.Serialize(memoryStream, this);
                    memoryStream.Write(markerBytes, 0, markerBytes.Length);
                    return memoryStream.ToArray();
                }
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new PirDetectorPacketToByteArrayException(ex);
            }
        }

        /// <summary>
        /// Получить представление объекта в виде строки
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return $"{GetType().Name}({nameof(PacketNumber)}={PacketNumber}, {nameof(IsActive)}={IsActive})";
        }

        /// <summary>
        /// Разрешает десериализацию только пакета PIR детектора
        /// </summary>
        private sealed class PacketOnlyBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(PirDetectorPacket).FullName)
                    return typeof(PirDetectorPacket);
                throw new SerializationException(typeName);
            }
        }
    }
}
