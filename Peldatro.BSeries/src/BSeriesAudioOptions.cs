/*
 * Holds a device's audio stream settings on top of AudioOptions and converts them to and from the
 * CGI v1 key format. CreateFromDeviceResponseCGIv1 fills an instance from a reply's key table,
 * starting from the parameterless defaults. FillDeviceSetRequestCGIv1 appends a query parameter
 * for each setting the device reports as supported. Both methods use the same text for format,
 * input and sampling rate, so mapped values read from the device are written back with the same
 * text. Clone goes through the protected copy constructor, which copies the base part and then the
 * five properties added here.
 */
using System;
using System.Collections;
using Peldatro.BSeries.Support;
using Peldatro.Camera;
using Peldatro.AudioVideoFormats;
using VideoSource;

namespace Peldatro.BSeries
{
    /// <summary>
    /// Параметры устройства, отвечающие за аудио потоки.
    /// </summary>
    public class BSeriesAudioOptions : AudioOptions
    {
        #region Prolerties
        /// <summary>
        /// Установить битрейт аудио потока в битах в секунду.
        /// </summary>
        public virtual uint AudioBitrate { get; set; }

        /// <summary>
        /// Установить аудио величину.
        /// </summary>
        public virtual byte AudioInVolume { get; set; }

        /// <summary>
        /// Установить уровень вывода звука (от 0 до 10).
        /// </summary>
        public virtual byte AudioOutVolume { get; set; }

        /// <summary>
        /// Устанавливает величину входящего консльного звука переговорника (0..10). Если устройство поддерживает евто.
        /// </summary>
        public virtual byte? TalkInVolume { get; set; }

        /// <summary>
        /// Устанавливает величину исходящего консльного звука переговорника (0..10). Если устройство поддерживает евто.
        /// </summary>
        public virtual byte? TalkOutVolume { get; set; }
        #endregion // Properties

        #region Constructors
        /// <summary>
        /// The base copy runs first, then AudioBitrate, the two volumes and the two nullable talk
        /// volumes are copied. The talk volumes stay null when the source has none.
        /// </summary>
        protected BSeriesAudioOptions(BSeriesAudioOptions clone) : base(clone)
        {
            AudioBitrate = clone.AudioBitrate;
            AudioInVolume = clone.AudioInVolume;
            AudioOutVolume = clone.AudioOutVolume;
            TalkInVolume = clone.TalkInVolume;
            TalkOutVolume = clone.TalkOutVolume;
        }
        /// <summary>
        /// Создает параметры устройства, отвечающие за аудиопоток.
        /// </summary>
        public BSeriesAudioOptions()
        {
            // The defaults are a 16000 bps bitrate and volume 10 for input and output.
            // TalkInVolume and TalkOutVolume stay null, so the set request leaves them out.
            AudioBitrate = 16000;
            AudioInVolume = 10;
            AudioOutVolume = 10;
        }

        /// <summary>
        /// Создает параметры устройства, отвечающие за аудиопоток. С указанием параметров по умолчанию.
        /// </summary>
        /// <param name="audioOn">включен ли аудиопоток.</param>
        /// <param name="source">источник звука.</param>
        /// <param name="samplingFreq">частота дискретизации.</param>
        /// <param name="audioFormat">аудиоформат.</param>
        public BSeriesAudioOptions(bool audioOn, AudioSource source, int samplingFreq, StreamFormat audioFormat) : this()
        {
            // Sets the base fields directly and marks the sampling frequency as settable, after
            // this() has applied the bitrate and volume defaults.
            this.source = source;
            this.audioOn = audioOn;
            this.samplingFreq = samplingFreq;
            canSamplingFreqSet = true;
            this.audioFormat = audioFormat;
        }

        /// <summary>
        /// Создает параметры устройства, отвечающие за аудиопоток. 
        /// </summary>
        /// <param name="audioOn">включен ли аудиопоток.</param>
        /// <param name="source">источник звука.</param>
        /// <param name="samplingFreq">частота дискретизации.</param>
        /// <param name="audioFormat">аудиоформат.</param>
        /// <param name="audioBitrate">битрейт аудиопотока.</param>
        /// <param name="audioInVolume">звук входящего аудиопотока.</param>
        /// <param name="audioOutVolume">звук исходящего аудиопотока.</param>
        public BSeriesAudioOptions(bool audioOn, AudioSource source, int samplingFreq, StreamFormat audioFormat, uint audioBitrate, byte audioInVolume, byte audioOutVolume)
            : this(audioOn, source, samplingFreq, audioFormat)
        {
            // The explicit bitrate and volumes replace the defaults set through the chained
            // constructors.
            AudioBitrate = audioBitrate;
            AudioInVolume = audioInVolume;
            AudioOutVolume = audioOutVolume;
        }

        #endregion // Constructors

        #region Methods

        /// <summary>
        /// Создает параметры устройства, отвечающие за аудиопоток. На основе переданных параметров, с заголовков устройства.
        /// </summary>
        /// <param name="respBodyLines">параметры устройства с заголовков.</param>
        /// <returns>параметры устройства, отвечающие за аудиопоток.</returns>
        public static new BSeriesAudioOptions CreateFromDeviceResponseCGIv1(Hashtable respBodyLines)
        {
            // Declared new, this hides the base static method, so which version runs depends on
            // the type named in the call.
            string key = string.Empty;
            // Every key is optional, and a missing key leaves the value from the parameterless
            // constructor or the base class. A malformed number makes Convert throw
            // FormatException or OverflowException to the caller.
            BSeriesAudioOptions result = new BSeriesAudioOptions();

            key = "audioswitch";
            if (respBodyLines.Contains(key))
            {
                // Only "open" turns audio on; any other text turns it off.
                result.AudioOn = (respBodyLines[key].ToString() == "open");
            }

            key = "audiotype";
            if (respBodyLines.Contains(key))
            {
                result.AudioFormat = AudioFormatFromString(respBodyLines[key].ToString());
            }

            key = "audioinput";
            if (respBodyLines.Contains(key))
            {
                string inpStr = respBodyLines[key].ToString();

                switch (inpStr)
                {
                    case "Line":
                        result.Source = AudioSource.LineIn;
                        break;
                    case "Mic":
                        result.Source = AudioSource.Microphone;
                        break;
                    default:
                        // Any input other than "Line" or "Mic" becomes AudioSource.Unknown, which
                        // FillDeviceSetRequestCGIv1 then does not send.
                        result.Source = AudioSource.Unknown;
                        break;
                }
            }
            key = "audiosamplingrate";
            if (respBodyLines.Contains(key))
            {
                string samplingFreqStr = respBodyLines[key].ToString();
                switch (samplingFreqStr)
                {
                    case "8k":
                        result.SamplingFreq = 8000;
                        break;
                    
                    case "16k":
                        result.SamplingFreq = 16000;
                        break;

                    case "32k":
                        result.SamplingFreq = 32000;
                        break;

                    default:
                        // An unknown rate text falls back to 8000 Hz. Without the key,
                        // SamplingFreq keeps its base value.
                        result.SamplingFreq = 8000;
                        break;
                }
            }
            result.CanSamplingFreqSet = true;

            // For G.711 and G.726 the bitrate is derived rather than read, so AudioFormat and
            // SamplingFreq must be parsed first. G.711A at 8000 Hz gives 64000 bps, and G.726 at
            // 16000 Hz gives 32000 bps. Only other formats read audiobitrate, and without that key
            // they keep 16000.
            if (result.AudioFormat.In(StreamFormat.PCMA, StreamFormat.PCMU))
            {
                result.AudioBitrate = (uint)(result.SamplingFreq * 8);
            }
            else if (result.AudioFormat == StreamFormat.G726)
            {
                result.AudioBitrate = (uint)(result.SamplingFreq * 2);
            }
            else
            {
                key = "audiobitrate";
                if (respBodyLines.Contains(key))
                {
                    result.AudioBitrate = Convert.ToUInt32(respBodyLines[key].ToString());
                }
            }

            key = "audioinvol";
            if (respBodyLines.Contains(key))
            {
                // Convert.ToByte rejects values above 255 with OverflowException. The 0 to 10
                // range in the property docs is not checked.
                result.AudioInVolume = Convert.ToByte(respBodyLines[key].ToString());
            }

            key = "audiooutvol";
            if (respBodyLines.Contains(key))
            {
                result.AudioOutVolume = Convert.ToByte(respBodyLines[key].ToString());
            }

            key = "audioinvoltalk";
            if (respBodyLines.Contains(key))
            {
                // Talk volumes are set only when the device sends them, so they stay null for
                // devices without these keys.
                result.TalkInVolume = Convert.ToByte(respBodyLines[key].ToString());
            }

            key = "audiooutvoltalk";
            if (respBodyLines.Contains(key))
            {
                result.TalkOutVolume = Convert.ToByte(respBodyLines[key].ToString());
            }

            return result;
        }
        
        /// <summary>
        /// Заполняет запрос устройства переданными аудио параметрами.
        /// </summary>
        /// <param name="requestStr"> строка запросов параметров устройству. </param>
        /// <param name="aOptSup"> аудио параметры, поддерживаемые устройством. </param>
        public void FillDeviceSetRequestCGIv1(ref string requestStr, AudioOptionsStandart aOptSup)
        {
            // Each parameter is appended only when aOptSup says the device supports it, so an
            // unsupported setting is never sent, whatever its value.
            if (aOptSup.AudioOnSupported)
            {
                requestStr += string.Format("&AudioSwitch={0}", AudioOn ? "open" : "close");
            }

            if (aOptSup.AudioFormatSupported)
            {
                // A format with no text form, such as NONE, is sent as an empty AudioType value.
                requestStr += string.Format("&AudioType={0}", AudioFormatToString(AudioFormat));
            }

            if (aOptSup.SourceSupported)
            {
                switch (Source)
                {
                    case AudioSource.Microphone:
                        {
                            requestStr += string.Format("&AudioInput={0}", "Mic");
                            break;
                        }
                    case AudioSource.LineIn:
                        {
                            requestStr += string.Format("&AudioInput={0}", "Line");
                            break;
                        }
                    // Unknown and other sources add no AudioInput parameter.
                    default:
                        break;
                }
            }

            if (aOptSup.AudioBitrateSupported)
            {
                // AudioBitrate is sent as stored. The derivation done when reading G.711 or G.726
                // is not repeated here.
                requestStr += string.Format("&AudioBitrate={0}", AudioBitrate.ToString());
            }

            if (aOptSup.SamplingFreqSupported)
            {
                // Only 8000, 16000 and 32000 have a text form; any other frequency adds no
                // AudioSamplingRate parameter.
                switch (SamplingFreq)
                {
                    case 8000:
                        {
                            requestStr += string.Format("&AudioSamplingRate={0}", "8k");
                            break;
                        }
                    case 16000:
                        {
                            requestStr += string.Format("&AudioSamplingRate={0}", "16k");
                            break;
                        }
                    case 32000:
                        {
                            requestStr += string.Format("&AudioSamplingRate={0}", "32k");
                            break;
                        }
                    default:
                        break;
                }
            }

            if (aOptSup.AudioInVolumeSupported)
            {
                requestStr += string.Format("&AudioInVol={0}", AudioInVolume.ToString());
            }

            if (aOptSup.AudioOutVolumeSupported)
            {
                requestStr += string.Format("&AudioOutVol={0}", AudioOutVolume.ToString());
            }

            // Talk volumes need both support and a value. A value of 5 appends
            // "&AudioInVolTalk=5".
            if (aOptSup.TalkInVolumeSupported && TalkInVolume.HasValue)
            {
                requestStr += string.Format("&AudioInVolTalk={0}", TalkInVolume.ToString());
            }

            if (aOptSup.TalkOutVolumeSupported && TalkOutVolume.HasValue)
            {
                requestStr += string.Format("&AudioOutVolTalk={0}", TalkOutVolume.ToString());
            }
        }

        /// <exclude />
        public override object Clone()
        {
            // Uses the copy constructor, so the clone is a BSeriesAudioOptions that carries the
            // added properties.
            return new BSeriesAudioOptions(this);
        }

        /// <summary>
        /// Определяет аудиоформат по его названию.
        /// </summary>
        /// <param name="fmtStr"> название аудиоформата. </param>
        /// <exclude/>
        public static new StreamFormat AudioFormatFromString(string fmtStr)
        {
            // Matching is done on the upper-cased text, so "g.711a" also gives PCMA. Unknown names
            // give NONE.
            switch (fmtStr.ToUpper())
            {
                case "AAC":
                    return StreamFormat.AAC;

                case "G.726":
                    return StreamFormat.G726;

                case "G.711A":
                    return StreamFormat.PCMA;

                case "G.711U":
                    return StreamFormat.PCMU;

                default:
                    return StreamFormat.NONE;
            }
        }

        /// <summary>
        /// Возвращает название аудиоформата.
        /// </summary>
        /// <param name="streamFmt"> аудиоформат. </param>
        /// <exclude/>
        public static new string AudioFormatToString(StreamFormat streamFmt)
        {
            // The output names match the upper-case labels AudioFormatFromString expects, so each
            // of these four formats survives a round trip. Any other format gives an empty string.
            switch (streamFmt)
            {
                case StreamFormat.AAC:
                    return "AAC";

                case StreamFormat.G726:
                    return "G.726";

                case StreamFormat.PCMA:
                    return "G.711A";

                case StreamFormat.PCMU:
                    return "G.711U";

                default:
                    return "";
            }
        }
            
        #endregion // Methods
    }
}
