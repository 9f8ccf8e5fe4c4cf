/*
 * Holds the settings of one camera and exposes typed views of its video, audio, image and
 * date-time settings. Stream format, ports and resolution live in a shared StreamInfo object, and
 * the properties here read and write through to it. Audio, image and date-time settings are built
 * lazily on first access from the model and firmware data in XmlParser. The copy constructor
 * behind Clone deep-copies these objects, and GetFrameRateBySkipFrame turns a frame-skip code into
 * a frame rate based on MaxFramerate.
 */
using System;
using System.Linq;
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using cs_settings = Peldatro.Camera.Settings;
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;

namespace Peldatro.BDSeries
{
    /// <summary>
    /// Класс настроек видеокамер Peldatro BD-серии
    /// </summary>
    [Serializable]
    public class BDSettingsContainer : BaseSettingsContainer
    {
        /// <summary> Информация о потоке(или потоках) </summary>
        private StreamInfo streamInfo = new StreamInfo(new BDSeriesVideoResolutionFps());
        
        /// <summary>
        /// Разрешение и фпс в H 264
        /// </summary>
        private BDSeriesVideoResolutionFps resolution_H264 = new BDSeriesVideoResolutionFps();

        /// <summary>
        /// Разрешение и фпс в MPEG 4
        /// </summary>
        private BDSeriesVideoResolutionFps resolution_MPEG4 = new BDSeriesVideoResolutionFps();
        
        /// <summary>
        /// Разрешение и фпс в MJPEG
        /// </summary>
        private BDSeriesVideoResolutionFps resolution_MJPEG = new BDSeriesVideoResolutionFps();

        /// <summary>
        /// Created in the default constructor and cloned in the copy constructor, so it is never
        /// null; the TVSystemStr setter writes into it.
        /// </summary>
        private BDSeriesVideoSettings videoSettings;

        /// <summary>
        /// Filled lazily by BDAudioSettings, and stays null for models that the XML data marks as
        /// having no audio.
        /// </summary>
        private BDSeriesAudioSettings audioSettings;

        /// <summary>
        /// Filled lazily by ImageSettings from the firmware's mapping tables and the TVSystemStr
        /// value at that moment.
        /// </summary>
        private BDSeriesImageSettings imageSettings;

        /// <summary>
        /// Настройки времени
        /// </summary>
        private BDSeriesDateTimeSettings dateTimeSettings;

        /// <summary>
        /// Формат видеоданных.
        /// </summary>
        private string tVSystemStr;

        /// <summary>
        /// Максимальный fps текущего профиля камеры
        /// </summary>
        private int maxFramerate;

        /// <summary>
        /// Конструктор модели.
        /// </summary>
        public BDSettingsContainer()
        {
            // Only the video settings are built here; audio, image and date-time settings wait for
            // their first property access, and StreamInfo comes from the field initializer.
            videoSettings = new BDSeriesVideoSettings();
        }

        /// <summary>
        /// Конструктор копирования
        /// </summary>
        public BDSettingsContainer(BDSettingsContainer original) : base(original)
        {
            // StreamInfo is cloned so the copy does not share stream state; audio goes through the
            // AudioSettings property, which may create it on the original first, while image
            // settings use the field, so a null there stays null.
            streamInfo = (StreamInfo)original.StreamInfo.Clone();
            audioSettings = (BDSeriesAudioSettings)(original.AudioSettings?.Clone());
            imageSettings = (BDSeriesImageSettings)(original.imageSettings?.Clone());
            videoSettings = (BDSeriesVideoSettings)original.videoSettings.Clone();
            // DateTimeSettings creates the original's object if it is missing, so the copy always
            // gets one.
            dateTimeSettings = (BDSeriesDateTimeSettings)original.DateTimeSettings.Clone();
            // This must follow the cloning of videoSettings, because the setter writes the string
            // and the parsed TVSystem into videoSettings.
            TVSystemStr = original.TVSystemStr;
            FrameSkip_H264 = original.FrameSkip_H264;
            FrameSkip_MPEG4 = original.FrameSkip_MPEG4;
            FrameSkip_MJPEG = original.FrameSkip_MJPEG;
            Mpeg4Compression = original.Mpeg4Compression;
            H264Compression = original.H264Compression;
            MjpegQFactor = original.MjpegQFactor;
            FrameRate_h264_1 = original.FrameRate_h264_1;
            FrameRate_h264_2 = original.FrameRate_h264_2;
            FrameRate_mjpeg = original.FrameRate_mjpeg;
            Bitrate_H264 = original.Bitrate_H264;
            Bitrate_MPEG4 = original.Bitrate_MPEG4;
            // Only the representation strings are copied, into this instance's own resolution
            // objects from the field initializers.
            ResolutionRepresentation_H264 = original.ResolutionRepresentation_H264;
            ResolutionRepresentation_MPEG4 = original.ResolutionRepresentation_MPEG4;
            ResolutionRepresentation_MJPEG = original.ResolutionRepresentation_MJPEG;
            CompressionLevel = original.CompressionLevel;
            RateControl = original.RateControl;
            maxFramerate = original.maxFramerate;
        }

        /// <summary>
        /// Версия прошивки камеры (модели BD Series)
        /// </summary>
        public new BDFirmwareVersion FirmWare
        {
            // A plain cast, so it throws InvalidCastException if the base firmware object is not a
            // BDFirmwareVersion.
            get { return (BDFirmwareVersion)this.firmWare; }
        }

        /// <summary>
        /// Информация об используемых потоках
        /// </summary>
        public StreamInfo StreamInfo
        {
            get { return streamInfo; }
        }

        /// <summary>
        /// Формат кодирования внутри потока
        /// </summary>
        public StreamFormat VideoFormat
        {
            get => streamInfo.VideoFormat;
            set => streamInfo.VideoFormat = value;
        }

        /// <summary>
        /// Stored in StreamInfo; when RTSP is used, Connect overwrites it with RtspPort.
        /// </summary>
        public int Port
        {
            get => streamInfo.Port;
            set => streamInfo.Port = value;
        }

        public int RtspPort
        {
            get => streamInfo.RtspPort;
            set => streamInfo.RtspPort = value;
        }

        /// <summary>
        /// Base value for GetFrameRateBySkipFrame; while it is zero every skip code maps to 0 fps.
        /// </summary>
        public int MaxFramerate
        {
            get => maxFramerate;
            set => maxFramerate = value;
        }

        /// <summary>Формат видеоданных.</summary>
        public string TVSystemStr
        {
            get
            {
                return tVSystemStr;
            }
            set
            {
                // Keeps three values in step: the raw string here, the same string in
                // videoSettings and its parsed TVSystem.
                tVSystemStr = value;
                videoSettings.TVSystemStr = value;
                videoSettings.TVSystem = ParseTVSystem(value);
            }
        }

        /// <summary>
        /// Настройки видеопотока.
        /// </summary>
        public override BaseVideoSettings VideoSettings
        {
            get { return videoSettings; }
        }

        /// <summary>
        /// Настройки видео.
        /// </summary>
        public BDSeriesVideoSettings BDVideoSettings
        {
            // Returns the same object as VideoSettings, typed for BD-specific members.
            get { return videoSettings; }
        }


        /// <summary>
        /// Настройки оаудиопотока.
        /// </summary>
        public override BaseAudioSettings AudioSettings
        {
            // Can return null, see BDAudioSettings.
            get { return BDAudioSettings; }
        }

        public BDSeriesAudioSettings BDAudioSettings
        {
            get
            {
                if (audioSettings is null)
                {
                    // When audio is not supported, nothing is cached, so the XML lookup runs again
                    // on every call and null is returned.
                    if (XmlParser.Instance.GetBoolean(this.model, XmlRequests.AudioSupported))
                    {
                        audioSettings = new BDSeriesAudioSettings(streamInfo, this.FirmWare, this.model);
                    }
                }
                return audioSettings;
            }
        }

        /// <summary>
        /// Настройки изображнения.
        /// </summary>
        public override BaseImageSettings ImageSettings
        {
            get
            {
                if (imageSettings is null)
                {
                    // The TV system string is captured only at creation, so a later TVSystemStr
                    // change does not reach an image settings object that already exists.
                    imageSettings = new BDSeriesImageSettings(
                        XmlParser.Instance.GetMappingTabels(this.FirmWare, this.Model, XmlRequests.ImageSetTables),
                        TVSystemStr);
                }
                return imageSettings;
            }
        }

        /// <summary>
        /// Настройки времени и даты
        /// </summary>
        public override BaseDateTimeSettings DateTimeSettings => BDDateTimeSettings;
        public BDSeriesDateTimeSettings BDDateTimeSettings
        {
            get
            {
                if (dateTimeSettings is null)
                {
                    // Built on first access from the firmware and model, then reused.
                    dateTimeSettings = new BDSeriesDateTimeSettings(this.FirmWare, this.model);
                }
                return dateTimeSettings;
            }
        }

        /// <summary>
        /// Инициализация настроек видеокамеры.
        /// </summary>
        /// <param name="device"></param>
        public override void Init(IAMCamera device)
        {
            // The base class is initialized first, then the BD video settings are initialized from
            // the same device.
            base.Init(device);
            videoSettings.Init(device);
        }

        /// <summary>
        /// Создание экземпляра класса с копированием значений из объекта.
        /// </summary>
        public override object Clone()
        {
            // Goes through the copy constructor, so nested settings objects are cloned and not
            // shared.
            return new BDSettingsContainer(this);
        }

        public int FrameSkip_H264 { get; set; }
        public int FrameSkip_MPEG4 { get; set; }
        public int FrameSkip_MJPEG { get; set; }
        public byte Mpeg4Compression { get; set; }
        public byte H264Compression { get; set; }
        public byte MjpegQFactor { get; set; }
        public float FrameRate_h264_1 { get; set; }
        public float FrameRate_h264_2 { get; set; }
        public float FrameRate_mjpeg { get; set; }
        public uint Bitrate_H264 { get; set; }
        public uint Bitrate_MPEG4 { get; set; }
        /// <summary>
        /// Read-only here; the resolution is changed through StreamInfo.
        /// </summary>
        public VideoResolution Resolution => streamInfo.Resolution;

        public string ResolutionRepresentation_H264
        {
            get
            {
                return resolution_H264.Representation;
            }
            set
            {
                resolution_H264.Representation = value;
            }
        }
        public string ResolutionRepresentation_MPEG4
        {
            get
            {
                return resolution_MPEG4.Representation;
            }
            set
            {
                resolution_MPEG4.Representation = value;
            }
        }
        public string ResolutionRepresentation_MJPEG
        {
            get
            {
                return resolution_MJPEG.Representation;
            }
            set
            {
                resolution_MJPEG.Representation = value;
            }
        }
        public uint CompressionLevel { get; set; }
        public string RateControl { get; set; }

        /// <summary>
        /// Парсинг формата видеоданных
        /// </summary>
        /// <param name="strValue">Строковое представление</param>
        public static TVSystem ParseTVSystem(string strValue)
        {
            // The match is case-sensitive and "ntsc" is checked first, so "ntsc/pal" gives NTSC,
            // "PAL" in capitals gives NONE, and null gives NONE.
            if (strValue?.Contains("ntsc") == true)
            {
                return TVSystem.NTSC;
            }
            else if (strValue?.Contains("pal") == true)
            {
                return TVSystem.PAL;
            }
            else
            {
                return TVSystem.NONE;
            }
        }

        /// <summary>
        /// Соотвествие значений пропуска кадров со значениями fps исходя из максимума
        /// </summary>
        internal float GetFrameRateBySkipFrame(int skipFrameValue, string camModel)
        {
            // Codes 1–3 divide the maximum by 5, 10 and 15, and codes 4–6 divide it by 2, 3 and 4;
            // with maxFramerate 30, code 1 gives 6, code 3 gives 2 and code 6 gives 7.5, while 0
            // and any unknown code give 30.
            switch (skipFrameValue)
            {
                case 0:
                    return maxFramerate;

                case 1:
                    return maxFramerate / 5f;

                case 2:
                    return maxFramerate / 10f;

                case 3:
                    return maxFramerate / 15f;

                case 4:
                    return maxFramerate / 2f;

                case 5:
                    return maxFramerate / 3f;

                case 6:
                    return maxFramerate / 4f;

                default:
                    return maxFramerate;
            }
        }
    }
}
