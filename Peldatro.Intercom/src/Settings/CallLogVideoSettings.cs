/*
 * Settings for video call-log actions: a video length and a prebuffer length. Param1 and Param2
 * map the two numbers to and from strings, and the type tag is "video".
 */
namespace Peldatro.Intercom.Settings
{
	/// <summary>
    /// Настройки видео-записи
    /// </summary>
    public class CallLogVideoSettings : CallLogActionSettings
    {
        #region Проперти
		
        public int VideoLength { get; set; }


        public int PrebufferLength { get; set; }

        #endregion

        /// <summary>
        /// Установка значений по умолчанию
        /// </summary>
        public override void SetDefault()
        {
            // Defaults are 20 for the length and 5 for the prebuffer; the unit is not stated here.
            VideoLength = 20;
            PrebufferLength  = 5;
        }

        #region Конструкторы класса
        public CallLogVideoSettings()
        {
            SetDefault();
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one does not call SetDefault.
        /// </summary>
        public CallLogVideoSettings(int videoLength, int prebufferLength)
        {
            VideoLength = videoLength;
            PrebufferLength = prebufferLength;
        }
        #endregion

        public override string  GetTypeString()
        {
 	        return GetTypeString_();
        }

        public static string GetTypeString_()
        {
            return "video";
        }

        public override string Param1
        {
            get
            {
                return VideoLength.ToString();
            }
            set
            {
                // int.Parse throws on text that is not a valid integer, leaving the value
                // unchanged.
                VideoLength = int.Parse(value);
            }
        }

        public override string Param2
        {
            get
            {
                return PrebufferLength.ToString();
            }
            set
            {
                PrebufferLength = int.Parse(value);
            }
        }

        /// <summary>
        /// Copies both values into a new instance.
        /// </summary>
        public override CallLogActionSettings Clone()
        {
            return new CallLogVideoSettings(VideoLength, PrebufferLength);         
        }
    }
}
