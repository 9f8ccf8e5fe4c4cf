using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

using VideoSource;

namespace Peldatro.BDSeries
{
    #region Class B89X3218WasherEnabled. Включение мойки
    /// <summary>
    /// Включение мойки. Да или нет
    /// </summary>
    internal enum B89X3218WasherEnabled
    {
        Yes,
        No
    }
    #endregion

    #region Class StreamType. Типы потоков
    /// <summary>
    /// Типы потоков видеокамер
    /// </summary>
    public enum StreamType
    {
        /// <summary>
        /// Один поток JPEG
        /// </summary>
        SingleMjpeg,
        /// <summary>
        /// Один поток H264
        /// </summary>
        SingleH264,
        /// <summary>
        /// Двойной туннель
        /// </summary>
        Dual,
        /// <summary>
        /// Два потока. JPEG и H264
        /// </summary>
        DualSecondMjpeg, //<!--Первый поток - H264, второй  MJPEG(может настраиваться через сценарии)-->  
        /// <summary>
        /// Два потока. H264 и MPEG 4
        /// </summary>
        DualSecondMpeg4, //<!-- Первый поток - H264, второй  MPEG-4(может настраиваться через сценарии)-->
        /// <summary>
        /// Тройной поток
        /// </summary>
        Triple,
        /// <summary>
        /// Четыре потока
        /// </summary>
        Quadplex,
        /// <summary>
        /// Не определен
        /// </summary>
        Undefined
    }
    #endregion

    #region Class MotionDetector. Тип поддерживаемого детектора движения
    /// <summary>
    /// Тип поддерживаемого детектора движения
    /// </summary>
    public enum MotionDetector
    {
        /// <summary>
        /// Детектор движения не поддерживается
        /// </summary>
        None,

        /// <summary>
        /// Детектор движения на основе области (области рисуются прямоугольником - детектор 2.0)
        /// </summary>
        RectangularAreas,

        /// <summary>
        /// Детектор движения на основе матрицы (детектор 2.1)
        /// </summary>
        SquareMatrix
    }
    #endregion

    #region Class GroupCamera. Принадлежность к группе камер
    /// <summary>
    /// Принадлежность устройства к группе камер
    /// </summary>
    [Flags]
    public enum GroupCamera
    {
        /// <summary>
        /// Устройство не является устройством BD серии
        /// </summary>
        None = 0,

        /// <summary>
        /// Платы BD20x0/BD30x0 группы
        /// </summary>
        BD2070Group = 0x01,

        /// <summary>
        /// Платы BD7500/BD5000 группы
        /// </summary>
        BD75_5Group = 0x02,

        /// <summary>
        /// Платы серийной линейки 4070
        /// </summary>
        BD4070Group = 0x04,

        /// <summary>
        /// Платы высокоскоростной линейки 4070
        /// </summary>
        BD4070GroupHighFps = 0x08,
        
         /// <summary>
        /// Платы BD3070
        /// </summary>
        BD3070 = 0x10
    }
    #endregion

    #region Class XmlRequests. Enumeration of xmlRequests presented in all ModulesDictionaryes in templates for read
    /// <summary>
    /// Enumeration of xmlRequests presented in all ModulesDictionaryes in templates for read
    /// </summary>
    public enum XmlRequests
    {
        Rotation,
        ExposureMods,
        ExposureTables,
        ExposureSpecialFormat,
        WhiteBalanceMods,
        WhiteBalanceMaxGain,
        Ir,
        Wdr,
        Blc,
        Noize3d,
        Noize2d,
        ImageSetTables,
        DefaultImageSet,
        MaxFrameRate,
        MaxActiveProfilesCount,
        NoFpsInProfileName,
        NoFpsInXProfileName,
        BitrateMin,//Начало диапазона битрейта видео потока (значение устанавливается в тексте запросов SetProfileCommand и SetPXCommand для этого и поэтому его необходимо хранить в практически константе)
        BitrateMax,//Конец диапазона битрейта видео потока (значение устанавливается в тексте запросов SetProfileCommand и SetPXCommand для этого и поэтому его необходимо хранить в практически константе)
        BitrateTotalLimit,//Ограничение на сумму битрейтов всех включенных профилей (для BD7500_5 и BD8X8X)
        FrameIntervalMin,
        FrameIntervalMax,
        PtzSupport,//Поддержи PTZ
        ZoomSupport,//Поддержка ZOOM
        FocusSupport,//Поддержка FOCUS
        AudioSupported,//Поддержка аудио
        OutAudioSupported,//Поддержка двустороннего аудио
		AudioCodecs,
		AudioModes,
		AudioDefaultSettings,
        MaxAudioInpuGain,//Максимальное значение инпут-гейна (на случай появления моделей у которых другое значение)
        MaxAudioOutputGain,
        AudioBitrates,
        AudioSampleRates,
        ResolutionCombinations,
        SensorAlarm,
        ProfileCapacity,
        ResolutionCoefficient,
        ResolutionIntegrating,
        HighFpsCapacity,
        SupportDefaultSettings,
        ProfileDefaultSettings,
        NeedFilterRotationMods,
        RequestTimeOut,
        WasherSupport,
        EptzSupport,
        Workaround,
        RateControls
    }
    #endregion

    #region BroadcastSearchRequest
    namespace DeviceSearch
    {
        /// <summary>
        /// Represents the broadcast search request class.
        /// </summary>
        internal class BroadcastSearchRequest:Peldatro.Camera.DeviceSearch.BroadcastSearchRequest
        {
            private byte[] header;

            public BroadcastSearchRequest()
                : base(CamType.BDSeries, new Peldatro.Camera.DeviceSearch.BroadcastSearchRequestParameters(BDSeriesConstant.sendPort, BDSeriesConstant.receivePort))
            {
                header = CameraFinder.header;
            }

            /// <summary>
            /// Gets search request content
            /// </summary>
            /// <returns>Search request content</returns>
            protected override byte[] GetRequestContent()
            {

                //00,XXXX
                byte[] searchCommand = Encoding.ASCII.GetBytes("00,????");

                for (int i=0; i< searchCommand.Length ; i++)
                {
                    searchCommand[i] = (byte) (searchCommand[i] ^ 0xFF);
                }

                byte[] requestCommand = new byte[header.Length + searchCommand.Length + 1];

                Array.Copy(header, requestCommand, header.Length);
                Array.Copy(searchCommand, 0, requestCommand, header.Length, searchCommand.Length);

                requestCommand[requestCommand.Length - 1] = 0xFF;

                return Encoding.ASCII.GetBytes(Convert.ToBase64String(requestCommand));

            }

            /// <summary>
            /// Parses response received from network device
            /// </summary>
            /// <param name="buffer">A response</param>
            /// <param name="bufferOffset">bufferOffset</param>
            /// <param name="bufferLength">bufferLength</param>
            /// <param name="deviceEndPoint">deviceEndPoint</param>
            /// <returns>
            /// Device info
            /// </returns>
            protected override NetworkDeviceInfo.DeviceInfo ParseSearchBuffer(byte[] buffer, int bufferOffset, int bufferLength, 
                System.Net.IPEndPoint deviceEndPoint)
            {

                if (bufferLength * 6 % 8 != 0)
                    bufferLength--;

                byte[] decodedBuffer = null;

                try
                {
                    decodedBuffer =
                        Convert.FromBase64String(Encoding.ASCII.GetString(buffer, bufferOffset, bufferLength));
                }
                catch (FormatException)
                {
                    return null;
                }

                int headerPos = decodedBuffer.Find(header, 0, header.Length);

                if (headerPos > -1)
                {

                    byte[] searchResponseBody = DecodeSearchResponseBody(decodedBuffer, headerPos);

                    string[] receiveParts = Encoding
                                               .ASCII
                                               .GetString(searchResponseBody)
                                               .Replace("\0", "")
                                               .Split(',');

                    if (receiveParts[0] == "01")
                        return ParseReceiveParts(receiveParts);
                    
                }

                return null;

            }

            private byte[] DecodeSearchResponseBody(byte[] decodedBuffer, int headerPos)
            {
                byte[] searchResponseBody = new byte[decodedBuffer.Length - headerPos - header.Length];

                for (int i = 0; i < searchResponseBody.Length; i++)
                    searchResponseBody[i] = (byte)(decodedBuffer[headerPos + header.Length + i] ^ 0xFF);

                return searchResponseBody;
            }

            private NetworkDeviceInfo.DeviceInfo ParseReceiveParts(string[] receiveParts)
            {

                int dataPort = 0;

                if (!int.TryParse(receiveParts[5], out dataPort))
                    dataPort = Convert.ToInt32(receiveParts[5].Trim().Replace(" ", ""));

                NetworkDeviceInfo.DeviceInfo deviceInfo;

                if ((receiveParts[2] == "NVR") || ((receiveParts.Length > 13)&&(receiveParts[13] == "NVR")))
                {
                    deviceInfo = new NVR.NVRSearchInfo
                    {
                        Series = CamType.BDSeries,
                        IPAddress = receiveParts[4],
                        MacAddress = MACAddress.StringToMacAddress(receiveParts[9]),
                    };
                }
                else
                {
                    deviceInfo = new BDSeriesDeviceInfo (macAddress: receiveParts[9], ipAddress: receiveParts[4])
                    {
                        Series = CamType.BDSeries,
                    };
                }

                deviceInfo.Model = receiveParts[1];
                deviceInfo.Name = receiveParts[3];
                deviceInfo.Mask = receiveParts[6];
                deviceInfo.Gateway = receiveParts[7];
                deviceInfo.DNS = receiveParts[8];
                deviceInfo.WebPort = deviceInfo.DataPort = dataPort;

                if ((receiveParts.Length > 11)&&(!string.IsNullOrEmpty(receiveParts[11])))
                {
                    string[] fwdata = receiveParts[11].Split(';');

                    if ((fwdata.Length > 1) && (!string.IsNullOrWhiteSpace(fwdata[1])))
                    {
                        deviceInfo.FirmwareVersion = fwdata[1].Trim();
                    }
                }

                if (receiveParts.Length > 12)
                {
                    deviceInfo.ChannelTotal = Convert.ToInt32(receiveParts[12]);
                }

                return deviceInfo;
            }
        }
    }
    #endregion BroadcastSearchRequest

    #region Class BDJointCommandsMessage. Команды-сообщения, которые может посылать Joint Client в Player для отработки на уровне приложения
    /// <summary>
    /// Команды-сообщения Joint Client-а
    /// </summary>
    [Flags]
    public enum BDJointCommandsMessage
    {
        /// <summary>
        /// None
        /// </summary>
        None        = 0x00,
        /// <summary>
        /// Перезадать коннект
        /// </summary>
        ReconnectDevice = 0x01,
        /// <summary>
        /// Перезагрузка камеры
        /// </summary>
        RebootDevice    = 0x02,
        /// <summary>
        /// Закрыть видеопоток
        /// </summary>
        CloseVideoStream= 0x04,
        /// <summary>
        /// Открыть видеопоток
        /// </summary>
        GetVideoStream  = 0x08,

        /// <summary>
        /// Закрытие соединения на прием извещений
        /// </summary>
        AlarmDisconnect = 0x10,
        
        /// <summary>
        /// Открытие соединения на прием извещений
        /// </summary>
        AlarmConnect    = 0x20

    }
    #endregion

    #region Class IBDSharedAlarmListener
    public interface IBDSharedAlarmListener : MotionDetection.IAlarmListener, IDisposable
    {
        ushort Port { get; }
        bool IsDetectionRaised { get; }
        bool IsSensorRaised { get; }

        List<Schedule.ScheduleTask[]> MotionDetectionSchedule { get; set; }

        event MotionDetection.AlarmEventHandler AlarmOn;
        event MotionDetection.AlarmEventHandler AlarmOff;
        event MotionDetection.AlarmEventHandler MotionDetectorSignalGet;
    }
    #endregion

    #region Class ProfileManagement. Возможность работать с web-профилями
    /// <summary>
    /// Возможность работы с web-профилями
    /// </summary>
    public enum ProfileManagement
    {
        /// <summary>
        /// Не поддерживается
        /// </summary>
        None        = 0x00,

        /// <summary>
        /// Профили только в http
        /// </summary>
        HtmlProfiles = 0x01,

        /// <summary>
        /// Профили только в XML
        /// </summary>
        XmlProfiles  = 0x02,

        /// <summary>
        /// Профили в http и в XML
        /// </summary>
        HtmlXmlProfiles = 0x03
    }
    #endregion

    #region Class BDJointParametersMessage. Индексация сообщений, отправляемых джойнт клиентом в плеер
    /// <summary>
    /// Индексация сообщений, отправляемых джойнт клиентом в плеер
    /// </summary>
    public enum BDJointParametersMessage
    {
        /// <summary>
        /// индекс словаря только для чтения дополнительных сообщений от плеера
        /// </summary>
        AvailableProfiles,
        
        AvailableProfilesOld,
        
        /// <summary>
        /// индекс профиля проигрывания на главной вкладке
        /// </summary>
        DisplayOnMultyScreenProfileKey,
        
        /// <summary>
        /// индекс профиля проигрывания на вершине плеера
        /// </summary>
        DisplayOnFullScreenProfileKey,

        /// <summary>
        /// Настройки сети
        /// </summary>
        NetworkSettings
    }
    #endregion

    #region Class BDJointUseElement. Элемент связывания джойнт клиента и плеера
    /// <summary>
    /// Элемент связывания джойнт клиента и плеера
    /// </summary>
    public interface IJointUseElementProvider
    {
        /// <summary>
        /// 
        /// <para>Метод получения элемента связывания камеры и джойнт-клиента</para>
        /// </summary>
        JointUseElement GetJointUseElement();

        /// <summary>
        /// 
        /// <para>Метод установки элемента связывания камеры и джойнт-клиента</para>
        /// </summary>
        void SetJointUseElement(JointUseElement value);
    }
    #endregion

    #region Class IBDPTZ. Управление PTZ устройств BD серии
    /// <summary>
    /// Интерфейс управления PTZ с признаками поддержки поворота, наклона, зума и фокуса.
    /// </summary>
    public interface IBDPTZ : Peldatro.Camera.IAMPTZ, IDisposable
    {
        bool IsPanSupported { get; }

        bool IsTiltSupported { get; }

        bool IsZoomSupported { get; }

        bool IsFocusSupported { get; }
    }
    #endregion

    #region Class EPTZCamLocation. Расположение камеры с поддержкой EPTZ
    /// <summary>
    /// Расположение камеры с поддержкой EPTZ
    /// </summary>
    public enum EPTZCamLocation
    {
        /// <summary>
        /// На потолке
        /// </summary>
        Ceiling,

        /// <summary>
        /// На стене
        /// </summary>
        Wall
    }
    #endregion
}
