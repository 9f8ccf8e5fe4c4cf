using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.NetworkDeviceInfo;
using Peldatro.WebSourceView;
using System.Collections.Generic;

namespace Peldatro.BDSeries
{
    [System.Serializable()]
    public class BDSeriesDeviceInfo : DeviceInfo
    {
        public BDSeriesDeviceInfo(string macAddress, string ipAddress)
        {
            MacAddress = MACAddress.StringToMacAddress(macAddress);
            IPAddress = ipAddress;
        }
    }

    public class BDJointParameters
    {
        #region Properties

        public WebSource CameraSource { get; set; }
        internal EptzDecoder eptzDecoder { get; set; }
        internal InitialEPTZParams EPTZInitParams { get; set; }

        private int countVideoStream;
        /// <summary>
        /// Количество потоков, которые берут видео из неё
        /// </summary>
        public int CountVideoStream
        {
            get
            {
                return countVideoStream;
            }
            set
            {
                countVideoStream = value;
                if (countVideoStream < 0)
                    countVideoStream = 0;
                if (countVideoStream == 0)
                {
                    CameraSource = null;
                    eptzDecoder = null;
                }
            }
        }

        private int countAlarmListener;
        public int CountAlarmListener
        {
            get
            {
                return countAlarmListener;
            }
            set
            {
                countAlarmListener = value;
                if (countAlarmListener < 0)
                    countAlarmListener = 0;
            }
        }

        /// <summary>
        /// Уровень прав текущего пользователя
        /// </summary>
        public UserSecurityLevelType SecurityLevel { get; set; }     // Security level - is a real level of the camera

        /// <summary>
        /// текущие настройки из последнего устройства, с которым мы подключились
        /// </summary>
        public BDSettingsContainer CurrentSettings { get; set; }
        /// <summary>
        /// использовать rtsp вещание для взаимодействия с камерой
        /// </summary>
        public bool IsRTSPUsed { get; set; }
        /// <summary>
        /// Сетевые настройки камеры
        /// </summary>
        public CameraNetworkSettings NetworkSettings { get; set; }

        public string OverlayTitle { get; set; }
        public int NumberOfOutputs { get; set; }
        /// <summary>
        /// Источник событий от камер
        /// </summary>
        public IBDSharedAlarmListener AlarmListener { get; set; }
        /// <summary>
        /// Наборы профилей камер
        /// </summary>
        public BDDeviceProfiles Profiles { get; set; }

        public List<StreamFormat> AvailableStreamFormats { get; set; }
        public string DisplayOnFullScreenProfileKey { get; set; }
        public string DisplayOnMultyScreenProfileKey { get; set; }
        /// <summary>
        /// Версия прошивки текущей камеры
        /// </summary>
        public Peldatro.Camera.FirmwareVersion FirmwareVersion { get; set; }

        #endregion
    }
}
