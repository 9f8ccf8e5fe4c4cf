using Peldatro.DeviceStreamReceptionInterface;
using VideoSource;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Reflection;
using System.Linq;
using System.Threading;

namespace Peldatro.CameraStream
{
    /// <summary>
    /// Представляет объект получения потока детектора 
    /// </summary>
    public class PirDetectorStream : DetectorStream
    {
        /// <summary>
        /// Логгер
        /// </summary>
        static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Тип устройства. Всегда возвращает <see cref="DeviceStreamType.PirDetection"/>
        /// </summary>
        public override DeviceStreamType DetectorType
        {
            get { return DeviceStreamType.PirDetection; }
        }

        /// <summary>
        /// Маркер пакета детектора
        /// </summary>
        protected override byte[] PacketMarker
        {
            get { return PirDetectorPacket.markerBytes; }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="conString">Параметры соединения для которого устанавливается поток (192.168.255.236:80:7)</param>
        /// <param name="deviceType">Тип устройства</param>
        /// <param name="deviceMac">Mac адрес устройства</param>
        public PirDetectorStream(ConString conString, CamType deviceType, byte[] deviceMac)
            : base(conString, deviceType, deviceMac) { }

        /// <summary>
        /// Парсинг кусочка потока
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="dataLength"></param>
        protected override void ParsePacket(byte[] buffer, int offset, int dataLength)
        {
            OnPacketReceived(new PirDetectorPacket(buffer, offset, dataLength));
        }

        /// <summary>
        /// Событие прихода пакета детектора
        /// </summary>
        public event PirDetectorPacketReceivedHandler PacketReceived;

        /// <summary>
        /// Вызывает событие <see cref="PacketReceived"/>
        /// </summary>
        /// <param name="packet">Пакет</param>
        private void OnPacketReceived(PirDetectorPacket packet)
        {
            lastSuccessReadTime = DateTime.Now;
            var eventHandler = PacketReceived;
            if (eventHandler != null)
            {
                bool isPacketSent = false;
                
                global::ExtensionMethods.ForAll(eventHandler.GetInvocationList().AsParallel(),
                    subscriber =>
                    {
                        try
                        {
                            subscriber.Method.Invoke(subscriber.Target, new object[] { this, new PirDetectorPacketReceivedArgs(packet) });
                            isPacketSent = true;
                        }
                        catch (ThreadAbortException) { }
                        catch (Exception ex)
                        {
                            ExceptionManager.Publish(new DetectorPacketProcessingException(DetectorType, ConString, ex));
                        }
                    });

                if (isPacketSent)
                {
                    if (log.IsDebugEnabled)
                    {
                        log.DebugFormat(Messages.Log_PirPacketSent, packet.PacketNumber, packet.IsActive, GetDeviceString());
                    }
                }
            }
        }
    }
}
