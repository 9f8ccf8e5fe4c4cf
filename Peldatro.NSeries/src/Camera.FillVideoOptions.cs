/*
 * Parses one camera parameter response into an NSeriesVideoOptions object and into the shared
 * curVideoOptions. It covers audio format and flags, bitrate, rate control, resolution, frame
 * rate, quality, key interval, image appearance, RTSP viewing authentication and the overlay
 * title. A value is taken only when its key is present, so absent keys leave earlier values in
 * place. N37210-group cameras get per-profile lists read from root.streamprofile.iN keys for each
 * of AvaliableKeys and padded to the number of profile names. Other cameras use single values from
 * root.image.i0 to i3, mostly mapped to H264, MPEG4, MJPEG and G3PP. A missing resolution or frame
 * rate is reported as a CameraParamsReceptionException once parsing ends.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using log4net;
using Peldatro.Camera;
using Peldatro.WebSourceView;
using VideoSource;
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using System.Threading;
using Microsoft.Win32;
using Peldatro;

namespace Peldatro.NSeries
{
    public partial class Camera : BaseCamera, ISerializable
    {
        #region Базовые Команды

        /// <summary>
        /// All parsing runs in one try block. Any exception other than a thread abort is logged
        /// with the progress text and not rethrown, so every field after the failing key keeps its
        /// previous value. The missedParams check runs after the catch, so a missing resolution or
        /// frame rate found before a failure is still thrown.
        /// </summary>
        private void FillVideoOptions(CameraResponse response, NSeriesVideoOptions videoOptions)
        {
			//д.б. только в первой загружаемой группе параметров, т.к. накапливается
			string missedParams = "";

            // step collects the names of completed stages, separated by commas. The error log
            // prints it, so it shows how far parsing got before an exception.
            string step = "";
            try
            {

                #region Добавка насколько камера поддерживает другие звуковые форматы
                // Substrings are checked in the order listed, so the first match wins. "g711" is
                // treated as PCMU, and an unrecognised encoding leaves AudioFormat unchanged. This
                // block writes to curVideoOptions, not to the videoOptions argument.
                if (response.BodyLines.ContainsKey("root.audio.audiosource.a0.audioencoding"))
                {
                    string audioEncoding = ((string)response.BodyLines["root.audio.audiosource.a0.audioencoding"]).ToLower();
                    if (audioEncoding.Contains("u-law"))
                        curVideoOptions.AudioFormat = StreamFormat.PCMU;
                    else if (audioEncoding.Contains("a-law"))
                        curVideoOptions.AudioFormat = StreamFormat.PCMA;
                    else if (audioEncoding.Contains("amr"))
                        curVideoOptions.AudioFormat = StreamFormat.AMR;
                    else if (audioEncoding.Contains("off"))
                        curVideoOptions.AudioFormat = StreamFormat.NONE;
                    else if (audioEncoding.Contains("g711"))
                        curVideoOptions.AudioFormat = StreamFormat.PCMU; //Assume
                }
                else if (curVideoOptions.AudioFormat == StreamFormat.NONE)
                    curVideoOptions.AudioFormat = StreamFormat.PCMU;

                // Without an explicit enabled flag, audio counts as on whenever the format just
                // settled is not NONE. For example, a response with neither key and a PCMU format
                // reports AudioOn as true.
                if (response.BodyLines.ContainsKey("root.streamprofile.i0.audio.enabled"))
                    curVideoOptions.AudioOn = ((string)response.BodyLines["root.streamprofile.i0.audio.enabled"] == "on");
                else
                    curVideoOptions.AudioOn = (curVideoOptions.AudioFormat != StreamFormat.NONE);

                // The bitrate is kept as the device's text, with no unit conversion.
                if (response.BodyLines.ContainsKey("root.audio.audiosource.a0.audiocodecbitrate"))
                    videoOptions.AudioBitrate = (string)response.BodyLines["root.audio.audiosource.a0.audiocodecbitrate"];

                // For the N37210 group, the AAC bitrate overrides the generic one when both keys
                // exist. The gains go through Convert.ToInt32, so a non-numeric value throws and
                // ends parsing in the catch.
                if (IsN37210Group)
                {
                    string param = "root.audio.audiosource.a0.aac.audiocodecbitrate";
                    if (response.BodyLines.ContainsKey(param))
                        videoOptions.AudioBitrate = (string)response.BodyLines[param];

                    param = "root.audio.audiosource.a0.audioinputgain";
                    if (response.BodyLines.ContainsKey(param))
                        videoOptions.AudioInputGain = Convert.ToInt32(response.BodyLines[param].ToString());

                    param = "root.audio.audiosource.a0.audiooutputgain";
                    if (response.BodyLines.ContainsKey(param))
                        videoOptions.AudioOutputGain = Convert.ToInt32(response.BodyLines[param].ToString());
                }

                // Only "full" means full duplex; any other reported mode is stored as half duplex.
                if (response.BodyLines.ContainsKey("root.audio.audiosource.a0.audiomode"))
                {
                    if ((string)response.BodyLines["root.audio.audiosource.a0.audiomode"] == "full")
                        videoOptions.AudioFullDuplex = true;
                    else
                        videoOptions.AudioFullDuplex = false;

                }
                #endregion

                #region Качество
                // The audio stage name is appended only after the whole audio block succeeded, so
                // its absence in a log means the failure happened there.
                step += "звук";
                #region Битрейт

                // These are the allowed-bitrate lists as comma-separated text. The H264, MPEG4 and
                // G3PP lists come from stream slots i0, i1 and i3.
                if (response.BodyLines.ContainsKey("root.image.i0.h264.quality.bitrateformat"))
                    videoOptions.PossibleBitrate_string_H264 = (string)response.BodyLines["root.image.i0.h264.quality.bitrateformat"];

                if (response.BodyLines.ContainsKey("root.image.i1.mpeg4.quality.bitrateformat"))
                    videoOptions.PossibleBitrate_string_MPEG4 = (string)response.BodyLines["root.image.i1.mpeg4.quality.bitrateformat"];

                if (response.BodyLines.ContainsKey("root.image.i3.mpeg4.quality.bitrateformat"))
                    videoOptions.PossibleBitrate_string_G3PP = (string)response.BodyLines["root.image.i3.mpeg4.quality.bitrateformat"];

                // For the Normal subtype, the MPEG4 and MJPEG lists are always replaced with this
                // fixed twelve-value list, whatever the device reported.
                if (cameraSubtype == CameraSubtype.Normal)
                {
                    videoOptions.PossibleBitrate_string_MPEG4 = videoOptions.PossibleBitrate_string_MJPEG = "64,128,256,512,768,1024,1536,2048,3072,4096,6144,10000";
                }

                // The group reports one shared format, which is copied to all four codec lists.
                // That format also overrides any fixed list set above.
                if (IsN37210Group)
                {
                    if (response.BodyLines.ContainsKey("root.image.bitrateformat"))
                    {
                        string format = (string)response.BodyLines["root.image.bitrateformat"];
                        //Везде только один битрейт
                        videoOptions.PossibleBitrate_string_H264 = format;
                        videoOptions.PossibleBitrate_string_MPEG4 = format;
                        videoOptions.PossibleBitrate_string_G3PP = format;
                        videoOptions.PossibleBitrate_string_MJPEG = format;
                    }
                    //Таблички даже для N630 уже не требуются, если я создам везде эти свойства для одного профиля

                }

                step += ", варианты битрейта";
                #endregion


                #region M основные параметры видеопрофиля, уже сохраняемые для совместимости
                // The group builds one bitrate string per stream profile and mirrors it into all
                // four codec lists. Other models read a single value per codec slot.
                if (IsN37210Group)
                {
                    step += ", вычисление битрейта для IsN37210Group";
                    string lastBitrateKey = "";
                    try
                    {
                        // The lists are cleared first, so each call rebuilds them instead of
                        // appending to an earlier load.
                        videoOptions.Bitrate_string_H264_Profiles.Clear();
                        videoOptions.Bitrate_string_MPEG4_Profiles.Clear();
                        videoOptions.Bitrate_string_G3PP_Profiles.Clear();
                        videoOptions.Bitrate_string_MJPEG_Profiles.Clear();

                        step += ", очистка битрейта";

                        // Reading stops at the first key without a bitrate entry. Example: if keys
                        // 0 and 2 are present but 1 is missing, only profile 0 is read and the
                        // rest is padded.
                        foreach (string key in AvaliableKeys)
                        {
                            // The current key is remembered so the catch below can name it in the
                            // progress text.
                            lastBitrateKey = key;

                            string bitrate = string.Format("root.streamprofile.i{0}.video.quality.bitrate", key);
                            if (!response.BodyLines.ContainsKey(bitrate))
                                break; //Не оптимально - загружать всё, что можно. Наверное, нужно получше отработать этот блок - выход при отсутствии первых ключей. Или при очень продолжительном перерыве... Но тогда необходимо хранить список загруженных ключей.

                            string value = Convert.ToString(response.BodyLines[bitrate]);
                            videoOptions.Bitrate_string_H264_Profiles.Add(value);
                            videoOptions.Bitrate_string_MPEG4_Profiles.Add(value);
                            videoOptions.Bitrate_string_G3PP_Profiles.Add(value);
                            videoOptions.Bitrate_string_MJPEG_Profiles.Add(value);

                        }

                        // The key is cleared here, so a failure during padding is not blamed on
                        // the last profile key.
                        lastBitrateKey = "";

                        step += ", заполнение битрейта";
                        // Example: with four profile names and two bitrates read, each list gets
                        // two empty strings appended, so index i always matches ProfileNames[i].
                        int profilesCount = videoOptions.ProfileNames.Count;

                        //Перходим к default значениям
                        ResizeUp(videoOptions.Bitrate_string_H264_Profiles, profilesCount, "");
                        ResizeUp(videoOptions.Bitrate_string_MPEG4_Profiles, profilesCount, "");
                        ResizeUp(videoOptions.Bitrate_string_G3PP_Profiles, profilesCount, "");
                        ResizeUp(videoOptions.Bitrate_string_MJPEG_Profiles, profilesCount, "");

                        step += ", дополнение битрейта";
                    }
                    catch
                    {
                        // The failing key is added to the progress text before the rethrow, so the
                        // outer log shows which profile broke the read.
                        if (!string.IsNullOrEmpty(lastBitrateKey))
                            step += string.Format(", заполнение битрейта (ключ {0})", lastBitrateKey);
                        throw;
                    }
                }
                else
                {
                    // The non-group path reads one bitrate per codec slot.
                    step += ", вычисление битрейта для не IsN37210Group";
                    if (response.BodyLines.ContainsKey("root.image.i0.h264.quality.bitrate"))
                        videoOptions.Bitrate_string_H264 = (string)response.BodyLines["root.image.i0.h264.quality.bitrate"];

                    // MPEG4 prefers the i1 quality bitrate and falls back to the i0 rate-control
                    // target.
                    if (response.BodyLines.ContainsKey("root.image.i1.mpeg4.quality.bitrate"))
                        videoOptions.Bitrate_string_MPEG4 = (string)response.BodyLines["root.image.i1.mpeg4.quality.bitrate"];
                    else if (response.BodyLines.ContainsKey("root.image.i0.mpeg4.ratecontrol.targetbitrate")) //был вариант для N215 и др. моделей, которые не содержали значения для i1
                        videoOptions.Bitrate_string_MPEG4 = (string)response.BodyLines["root.image.i0.mpeg4.ratecontrol.targetbitrate"];

                    if (response.BodyLines.ContainsKey("root.image.i0.mjpeg.ratecontrol.targetbitrate"))
                        videoOptions.Bitrate_string_MJPEG = (string)response.BodyLines["root.image.i0.mjpeg.ratecontrol.targetbitrate"];

                    if (response.BodyLines.ContainsKey("root.image.i3.mpeg4.quality.bitrate"))
                        videoOptions.Bitrate_string_G3PP = (string)response.BodyLines["root.image.i3.mpeg4.quality.bitrate"];
                }

                // The numeric Bitrate is filled only for the codec currently in use, MPEG4 or
                // MJPEG, with "k" removed. For example, "512k" becomes 512. A value above 65535 or
                // one that is not numeric throws and ends parsing.
                if (curVideoOptions.VideoFormat == StreamFormat.MPEG4 && response.BodyLines.ContainsKey("root.image.i0.mpeg4.ratecontrol.targetbitrate"))
                {
                    videoOptions.Bitrate = Convert.ToUInt16(Convert.ToString(response.BodyLines["root.image.i0.mpeg4.ratecontrol.targetbitrate"]).Replace("k", "")); //пусть хранится в КБ, как пишется юзеру, т.к. в иных местах продолжается сравнение с вариантами битрейта. Чтобы далеко от root ничего не переправлять в обратную сторону при сохранении
                }
                else if (curVideoOptions.VideoFormat == StreamFormat.MJPEG && response.BodyLines.ContainsKey("root.image.i0.mjpeg.ratecontrol.targetbitrate"))
                {
                    videoOptions.Bitrate = Convert.ToUInt16(Convert.ToString(response.BodyLines["root.image.i0.mjpeg.ratecontrol.targetbitrate"]).Replace("k", ""));
                }
                #endregion M основные параметры видеопрофиля, уже сохраняемые для совместимости

                
                step += ", битрейт";
                #endregion


                #region Режим битрейта

				// The rate-control modes follow the same per-profile pattern as bitrate.
				// RateControl_Profiles keeps a codec-independent copy next to the four codec
				// lists.
				if (IsN37210Group)
				{
					videoOptions.RateControl_Profiles.Clear();
					videoOptions.RateControl_H264_Profiles.Clear();
					videoOptions.RateControl_MPEG4_Profiles.Clear();
					videoOptions.RateControl_G3PP_Profiles.Clear();
					videoOptions.RateControl_MJPEG_Profiles.Clear();

					foreach (string key in AvaliableKeys)
					{
						string mode = string.Format("root.streamprofile.i{0}.video.quality.mode", key);
                        // A missing mode key ends the loop, so only the leading run of profiles is
                        // filled from the device.
                        if (response.BodyLines.ContainsKey(mode))
                        {
                            string newVal = (string)response.BodyLines[mode];
                            videoOptions.RateControl_Profiles.Add(newVal);
                            videoOptions.RateControl_H264_Profiles.Add(newVal);
                            videoOptions.RateControl_MPEG4_Profiles.Add(newVal);
                            videoOptions.RateControl_G3PP_Profiles.Add(newVal);
                            videoOptions.RateControl_MJPEG_Profiles.Add(newVal);
                        }
                        else
                            break; //Не оптимально - загружать всё, что можно. Наверное, нужно получше отработать этот блок - без exception'ов. Или при очень продолжительном перерыве... Но тогда необходимо хранить список загруженных ключей.
                    }
					// Padding with empty strings keeps each list aligned with ProfileNames, as in
					// the bitrate block.
					int profilesCount = videoOptions.ProfileNames.Count;

					//Перходим к default значениям
					ResizeUp(videoOptions.RateControl_Profiles, profilesCount, "");
					ResizeUp(videoOptions.RateControl_H264_Profiles, profilesCount, "");
					ResizeUp(videoOptions.RateControl_MPEG4_Profiles, profilesCount, "");
					ResizeUp(videoOptions.RateControl_G3PP_Profiles, profilesCount, "");
					ResizeUp(videoOptions.RateControl_MJPEG_Profiles, profilesCount, "");
				}
				else
				{
					// On the non-group path each codec reads its own mode. MPEG4 prefers the i0
					// rate-control key over the i1 quality key, and MJPEG prefers i0 over i2.
					if (response.BodyLines.ContainsKey("root.image.i0.h264.quality.mode"))
						videoOptions.RateControl_H264 = (string)response.BodyLines["root.image.i0.h264.quality.mode"];

					if (response.BodyLines.ContainsKey("root.image.i0.mpeg4.ratecontrol.mode")) //Был вариант для N215 и др. моделей, которые не содержали значения для i1
						videoOptions.RateControl_MPEG4 = (string)response.BodyLines["root.image.i0.mpeg4.ratecontrol.mode"];
					else if (response.BodyLines.ContainsKey("root.image.i1.mpeg4.quality.mode"))
						videoOptions.RateControl_MPEG4 = (string)response.BodyLines["root.image.i1.mpeg4.quality.mode"];


					if (response.BodyLines.ContainsKey("root.image.i0.mjpeg.ratecontrol.mode"))
						videoOptions.RateControl_MJPEG = (string)response.BodyLines["root.image.i0.mjpeg.ratecontrol.mode"];
					else if (response.BodyLines.ContainsKey("root.image.i2.mjpeg.quality.mode"))
						videoOptions.RateControl_MJPEG = (string)response.BodyLines["root.image.i2.mjpeg.quality.mode"];

					if (response.BodyLines.ContainsKey("root.image.i3.mpeg.ratecontrol.mode"))
						videoOptions.RateControl_G3PP = (string)response.BodyLines["root.image.i3.mpeg.ratecontrol.mode"];

					// RateControl mirrors the codec-specific mode for curVideoOptions.VideoFormat.
					// A format not listed leaves RateControl unchanged.
					if (curVideoOptions.VideoFormat == StreamFormat.H264)
						videoOptions.RateControl = videoOptions.RateControl_H264;
					else if (curVideoOptions.VideoFormat == StreamFormat.MPEG4)
						videoOptions.RateControl = videoOptions.RateControl_MPEG4;
					else if (curVideoOptions.VideoFormat == StreamFormat.MJPEG)
						videoOptions.RateControl = videoOptions.RateControl_MJPEG;
					else if (curVideoOptions.VideoFormat == StreamFormat.G3PP)
						videoOptions.RateControl = videoOptions.RateControl_G3PP;
				}

				#endregion Режим битрейта

                step += ", рейтконтроль";
                #region Попытка поиска уровня сжатия
                // Convert.ToUInt16 is applied to the stored value directly, so non-numeric text
                // throws and ends parsing.
                if (response.BodyLines.ContainsKey("root.image.i0.appearance.compression"))
                    videoOptions.CompressionLevel = Convert.ToUInt16(response.BodyLines["root.image.i0.appearance.compression"]); 
                #endregion Попытка поиска уровня сжатия

                #region Определение, включен ли RTSP у N11x и N302 с прошивкой N1406 или N215 с прошивкой N1506. Где-то этот параметр датется по умолчанию в webjournal\RTSP, но здесь он по-новому не выставляется
                // Megapixel cameras are always marked RTSP-enabled, whatever the response says.
                // For other cameras "1" enables RTSP, any other integer disables it, and
                // non-numeric text throws.
                if (cameraSubtype == CameraSubtype.Megapixel)
                {
                    videoOptions.RtspEnabled = true;
                }
                else if (response.BodyLines.ContainsKey("root.general.network.rtsp.enabled"))
                {
                    if (Convert.ToInt32(response.BodyLines["root.general.network.rtsp.enabled"]) == 1)
                        videoOptions.RtspEnabled = true;
                    else
                        videoOptions.RtspEnabled = false;
                }
                #endregion Определение, включен ли RTSP у N11x и N302 с прошивкой N1406 или N215 с прошивкой N1506. Где-то этот параметр датется по умолчанию в webjournal\RTSP, но здесь он по-новому не выставляется

                #region Попытка поиска минимального компрессора
                // The minimum and maximum compression are read only from the i0 MPEG4 rate-control
                // group. Without these keys the previous values stay.
                if (response.BodyLines.ContainsKey("root.image.i0.mpeg4.ratecontrol.mincompression"))
                    videoOptions.MinCompression = Convert.ToUInt32(response.BodyLines["root.image.i0.mpeg4.ratecontrol.mincompression"]);
                #endregion Попытка поиска минимального компрессора

                #region Попытка поиска максимального компрессора
                if (response.BodyLines.ContainsKey("root.image.i0.mpeg4.ratecontrol.maxcompression"))
                    videoOptions.MaxCompression = Convert.ToUInt32(response.BodyLines["root.image.i0.mpeg4.ratecontrol.maxcompression"]);

                #endregion Попытка поиска максимального компрессора



                #region Баланс белого

				// The appearance key is preferred. The sensor key is used only when the appearance
				// key is absent.
				if (response.BodyLines.ContainsKey("root.image.i0.appearance.whitebalance"))
					videoOptions.WhiteBalance = (string)response.BodyLines["root.image.i0.appearance.whitebalance"];
				else if (response.BodyLines.ContainsKey("root.imagesource.i0.sensor.whitebalance"))
					videoOptions.WhiteBalance = (string)response.BodyLines["root.imagesource.i0.sensor.whitebalance"];
                step += ", баланс белого";
				#endregion

                #region Ночной режим                
                // Night mode follows the same appearance-then-sensor order as white balance.
                if (response.BodyLines.ContainsKey("root.image.i0.appearance.nightmode"))
                    videoOptions.NightMode = (string)response.BodyLines["root.image.i0.appearance.nightmode"];
                else if (response.BodyLines.ContainsKey("root.imagesource.i0.sensor.nightmode"))
                    videoOptions.NightMode = (string)response.BodyLines["root.imagesource.i0.sensor.nightmode"];
                step += ", NightMode";

                #endregion
                #region Режим работы освещения
				// A value that fits in a byte is stored numerically in Lighting; any other text
				// goes to Lighting_string. For example, "3" sets Lighting to 3, while "auto" or
				// "300" is stored as text. The group's powerfrequency fallback is used only when
				// both lighting keys are absent.
				if (response.BodyLines.ContainsKey("root.image.i0.appearance.lighting"))
				{
					string lighting = Convert.ToString(response.BodyLines["root.image.i0.appearance.lighting"]);
					byte lightingValue;
					if (byte.TryParse(lighting, out lightingValue))
						videoOptions.Lighting = lightingValue;
					else
						videoOptions.Lighting_string = lighting;
				}
                else if (response.BodyLines.ContainsKey("root.imagesource.i0.sensor.lighting"))
                    videoOptions.Lighting_string = (string)response.BodyLines["root.imagesource.i0.sensor.lighting"];
                //Судя по скриншоту на странице про N302 позволяет редактировать этот, а не imagesource\...\sensor:lighting. Что-то я не понял куда именно это ставится, хотя получится, наверное.
                //root.image.i0.appearance.lighting=on значит, что он включен
                //root.imagesource.i0.sensor.lighting - это свойство, которое читается из устройства. Выбрать можно root.image.i0.appearance.lighting. imagesource\...\sensor:lighting заменил на mono
                else if (IsN37210Group && response.BodyLines.ContainsKey("root.imagesource.i0.sensor.powerfrequency"))
                    videoOptions.Lighting_string = (string)response.BodyLines["root.imagesource.i0.sensor.powerfrequency"];
                step += ", Ligh"; //Подсвет - Ligh
                #endregion
                #region Мощность светодиодной подсветки                
                //root.imagesource.i0.ir.type=[weak;hight] - где puts_dark=lightweak, а для N37210 - слабая и высокая
                if (response.BodyLines.ContainsKey("root.imagesource.i0.ir.type") && NSeriesVideoOptions.LedIrLightingTypes.ContainsKey((string)response.BodyLines["root.imagesource.i0.ir.type"]))
                    videoOptions.LedIrLightingType = NSeriesVideoOptions.LedIrLightingTypes[(string)response.BodyLines["root.imagesource.i0.ir.type"]];
                else
                    videoOptions.LedIrLightingType = -1;
                // At this point LedIrLightingType holds the value mapped from LedIrLightingTypes,
                // or -1 when the key is missing or its text is not in that table.
                step += ", светодиодная подсветка"; //Подсвет - Ligh
                #endregion

                #region M Отражение изображения

                #region По вертикали
                //Судя по скриншоту на странице про N302 позволяет редактировать этот, а не imagesource\...\sensor:flip
                if (response.BodyLines.ContainsKey("root.image.i0.appearance.flip"))
                    videoOptions.Flip = (string)response.BodyLines["root.image.i0.appearance.flip"];
                else if (response.BodyLines.ContainsKey("root.imagesource.i0.sensor.flip"))
                    videoOptions.Flip = (string)response.BodyLines["root.imagesource.i0.sensor.flip"]; 
                step += ", Flip";
                #endregion

                #region По горизонтали
                // Mirror, like Flip above, prefers the appearance key over the sensor key and
                // keeps the previous value when neither is present.
                if (response.BodyLines.ContainsKey("root.image.i0.appearance.mirror"))
                    videoOptions.Mirror = (string)response.BodyLines["root.image.i0.appearance.mirror"];
                else if (response.BodyLines.ContainsKey("root.imagesource.i0.sensor.mirror"))
                    videoOptions.Mirror = (string)response.BodyLines["root.imagesource.i0.sensor.mirror"]; 
                step += ", Mirror";
                #endregion

                #endregion M Отражение изображения


                #region Варианты разрешения  
                // In the group, each profile gets its own copy of the shared resolution list, with
                // model-specific edits applied. The profile's own resolution key is only tested
                // for presence to decide whether to continue; its value is not read here.
                if (IsN37210Group)
                {
                    //"Я не могу использовать webjournal\SDK\PELDATRO.Camera\Models.cs в UtilityPanel. Нужно вычленить из Models.cs настройки видеоресурс (соответствующий N7210 , которые включают видеоресурс с relevantKeys = new int[] { -1 }, потому что видеоресурс тут, похоже, существует у всех камер"
                    #region Сначала сохраняем в переемнную, чтобы использовать в objectHandler. Можно было бы делать через док, но в UtilityPanel права меняется именно в файл. А при кропах у докуменда размер возвращался не к полному

                    videoOptions.PossibleResolution_Profiles.Clear();

                    // All five lists are cleared together so they stay the same length before
                    // padding.
                    videoOptions.PossibleResolution_H264_Profiles.Clear();
                    videoOptions.PossibleResolution_MJPEG_Profiles.Clear();
                    videoOptions.PossibleResolution_MPEG4_Profiles.Clear();
                    videoOptions.PossibleResolution_G3PP_Profiles.Clear();

					foreach (string key in AvaliableKeys)
					{
						// Example: key "1" tests "root.streamprofile.i1.video.resolution". The
						// loop stops as soon as either this key or the shared list is missing.
						string resolutionKey = "root.streamprofile.i" + key + ".video.resolution";
						if (!response.BodyLines.ContainsKey("root.properties.image.resolutionformat.list") ||
							!response.BodyLines.ContainsKey(resolutionKey))
							break; //Не оптимально - загружать всё, что можно. Наверное, нужно получше отработать этот блок - выход при отсутствии первых ключей. Или при очень продолжительном перерыве... Но тогда необходимо хранить список загруженных вкладок.

						string inBody = (string)response.BodyLines["root.properties.image.resolutionformat.list"];
                        // Replace matches exact substrings only. For N630,
                        // "1280x720,640x480,320x240,160x120" becomes "1280x720,320x240", and a
                        // list in any other order is left unchanged.
                        if (CamModel == N37210)
                            inBody = inBody.Replace(",640x480,320x240", ""); //Новый firmware вернул выбор битрейта в i1, но выставил, что 320x240 , 640 x 480 не поддерживаются, хотя они там продолжают быть
                        if (CamModel == N630)
                            inBody = inBody.Replace(",640x480,320x240,160x120", ",320x240"); //в стандартном FW осталось после N1506 "160x120,320x240,640x480": хотят 160x120,320x240. Видимо, получится IMHO предусмотреть замену с выгрузкой глубже всего - тут. О проблеме, что не та версия FW написал ещё в починке
                        // On N500 and N520 the two large resolutions are removed from the general,
                        // H264, MJPEG and G3PP lists for every profile except the default one.
                        if (CamModel == N500 || CamModel == N520)
                        {
                            //на N520, N500 (FW 1.9.0) отдаются нужные разрешения, только если из списка удалить "1920x1080,1280x720,"
                            if (key != ProfileInfo.DefaultProfileKey)
                                inBody = inBody.Replace("1920x1080,1280x720,", "");
                        }
                        videoOptions.PossibleResolution_Profiles.Add(inBody);

                        videoOptions.PossibleResolution_H264_Profiles.Add(inBody);
                        videoOptions.PossibleResolution_MJPEG_Profiles.Add(inBody);
                        videoOptions.PossibleResolution_G3PP_Profiles.Add(inBody);

                        // The MPEG4 list drops the two large resolutions for every profile,
                        // including the default one. Example: for the default profile
                        // "1920x1080,1280x720,640x480", H264 keeps all three while MPEG4 gets
                        // "640x480".
                        if (CamModel == N500 || CamModel == N520)
                        {
                            //на N520, N500 (FW 1.9.0) отдаются нужные разрешения, только если из списка удалить "1920x1080,1280x720,"
                            inBody = inBody.Replace("1920x1080,1280x720,", ""); //В presetParams['N520']['Default']['resolutionJpeg'] нет этого разрешения, не тянет квардоциклы больше видимо...
                        }
                        videoOptions.PossibleResolution_MPEG4_Profiles.Add(inBody);
                    }

                    //Перходим к default значениям
                    int profilesCount = videoOptions.ProfileNames.Count;
                    // Padding with empty strings keeps all five resolution lists aligned with
                    // ProfileNames, even when the loop stopped early.
                    ResizeUp(videoOptions.PossibleResolution_Profiles, profilesCount, "");
                    ResizeUp(videoOptions.PossibleResolution_H264_Profiles, profilesCount, "");
                    ResizeUp(videoOptions.PossibleResolution_MJPEG_Profiles, profilesCount, "");
                    ResizeUp(videoOptions.PossibleResolution_MPEG4_Profiles, profilesCount, "");
                    ResizeUp(videoOptions.PossibleResolution_G3PP_Profiles, profilesCount, "");
                    #endregion
                }
                else
                {
		            // Other models read one allowed-resolution list per codec slot, from i0 to i3.
		            if (response.BodyLines.ContainsKey("root.properties.image.resolution"))
                        videoOptions.PossibleResolution = (string)response.BodyLines["root.properties.image.resolution"];

                    if (response.BodyLines.ContainsKey("root.image.i0.resolutionformat"))
                        videoOptions.PossibleResolution_H264 = (string)response.BodyLines["root.image.i0.resolutionformat"];
                    if (response.BodyLines.ContainsKey("root.image.i1.resolutionformat"))
                        videoOptions.PossibleResolution_MPEG4 = (string)response.BodyLines["root.image.i1.resolutionformat"];
                    if (response.BodyLines.ContainsKey("root.image.i2.resolutionformat"))
                        videoOptions.PossibleResolution_MJPEG = (string)response.BodyLines["root.image.i2.resolutionformat"];
                    if (response.BodyLines.ContainsKey("root.image.i3.resolutionformat"))
                        videoOptions.PossibleResolution_G3PP = (string)response.BodyLines["root.image.i3.resolutionformat"];

                    // For the Normal subtype, MPEG4 and MJPEG always use the general resolution
                    // list, overriding their own slot values.
                    if (cameraSubtype == CameraSubtype.Normal)
                    {
                        videoOptions.PossibleResolution_MPEG4 = videoOptions.PossibleResolution_MJPEG = videoOptions.PossibleResolution;
                    }
                    #endregion


                }

                step += ", варианты разрешения";

                // FillResolution sets the actual width and height. If either is 0, "Resolution" is
                // recorded for the exception thrown after parsing.
                FillResolution(response, videoOptions);
				if (videoOptions.ResolutionWidth == 0 || videoOptions.ResolutionHeight == 0)
					missedParams = (missedParams.Length == 0 ? "" : missedParams + ",") + "Resolution";

                step += ", разрешение";

                #region Частота кадров                
                // The parsed string must be a non-negative integer; otherwise Convert throws and
                // parsing stops here.
                if (response.BodyLines.ContainsKey("root.image.i0.mpeg4.ratecontrol.maxfps"))
                    videoOptions.MaxFPS = Convert.ToUInt32((string)response.BodyLines["root.image.i0.mpeg4.ratecontrol.maxfps"]);
                step += ", MaxFPS";
                //Заменяя fpsformat на maxfps при сохранении, по идее, автоматически подстроится частота буфера памяти. В беде числа берутся из N403 FW v3.64.19
                //На N630 iVMS не работает, когда установлен i1 = 60 fps. Попробуем тогда доверять значениям в fpsformat

                if (response.BodyLines.ContainsKey("root.image.i0.fpsformat"))
                {
                    // The H264 frame-rate list is taken as the device reports it for slot i0.
                    string fpsformat = (string)response.BodyLines["root.image.i0.fpsformat"]; // а иначе мегапиксельные камеры не получалось конфигурировать (правка от 29.01.13)
                    videoOptions.PossibleFPS_H264 = fpsformat; 
                }
                // MPEG4, MJPEG and G3PP lists come from slots i1, i2 and i3 when present, and
                // later blocks may override them.
                if (response.BodyLines.ContainsKey("root.image.i1.fpsformat"))
                    videoOptions.PossibleFPS_MPEG4 = (string)response.BodyLines["root.image.i1.fpsformat"];
                 if (response.BodyLines.ContainsKey("root.image.i2.fpsformat"))
                    videoOptions.PossibleFPS_MJPEG = (string)response.BodyLines["root.image.i2.fpsformat"];  
                if (response.BodyLines.ContainsKey("root.image.i3.fpsformat"))
                    videoOptions.PossibleFPS_G3PP = (string)response.BodyLines["root.image.i3.fpsformat"];

				// For the Normal subtype, MPEG4 gets a fixed list up to 30. MJPEG is capped at 15
				// for N1000, N6602 and N6603 and goes up to 30 for every other model.
				if (cameraSubtype == CameraSubtype.Normal)
				{
                    videoOptions.PossibleFPS_MPEG4 = "1,2,3,4,5,7,10,15,20,25,30"; //Как минимум нужно убрать 25-30 для MJPEG
                    switch (CamModel)
                    {
                        case (N1000):
                        case (N6602):
                        case (N6603):
                            videoOptions.PossibleFPS_MJPEG = "1,2,3,4,5,7,10,15"; //У N6602 видимо, только эти значения работали. Пришло письмо: Прошу обратить внимание на 2 момента:  1. На N6602, N6603, N1000 фпс-ы MJPEG "1,2,3,4,5,7,10,15"
                            break;
                        default:
                             videoOptions.PossibleFPS_MJPEG = "1,2,3,4,5,7,10,15,20,25,30";
                            break;
                    }
					
				}
                
                // The N35110 group's fixed lists are set after the Normal-subtype lists, so they
                // win when both conditions hold.
                if (IsN35110Group)
                {
                    videoOptions.PossibleFPS_H264 = "2,3,4,5,7,10,15";
                    videoOptions.PossibleFPS_MPEG4 = "15";
                    videoOptions.PossibleFPS_MJPEG = "1,2,3,4,5,7,10,15";
                    videoOptions.PossibleFPS_G3PP = "5,10";
                }

				// The N37210 group is handled last, so its eleven-value list replaces every
				// frame-rate list set above.
				if (IsN37210Group)
				{
					string allX42FPS = "1,2,3,4,5,7,10,15,20,25,30";
					videoOptions.PossibleFPS_H264 = allX42FPS;
					videoOptions.PossibleFPS_G3PP = allX42FPS;
					videoOptions.PossibleFPS_MJPEG = allX42FPS;
					videoOptions.PossibleFPS_MPEG4 = allX42FPS;
				}

                step += ", варианты частоты кадров";

                // When FillFps cannot determine the frame rate, it is reported as missing only for
                // administrators. Other users silently keep the defaults.
                if (!FillFps(response, videoOptions))
                    if (securityLevel == UserSecurityLevelType.Administrator)
						missedParams = (missedParams.Length == 0 ? "" : missedParams + ",") + "FrameRate";//Загрузка из камеры, если доступны пароли, а иначе обойдусь дефолтом
                // The stream info takes its frame rate from curVideoOptions, whatever FillFps set
                // on the argument.
                curVideoOptions.StreamInfo.Fps = curVideoOptions.FrameRate;

                step += ", частота кадров";
                #endregion

                #region M Quality

                #region Список возможных значений
                // The allowed-quality lists come from the qformat keys of slots i0 to i3.
                if (response.BodyLines.ContainsKey("root.image.i0.h264.quality.qformat"))
                    videoOptions.PossibleQuant_H264 = (string)response.BodyLines["root.image.i0.h264.quality.qformat"];

                if (response.BodyLines.ContainsKey("root.image.i1.mpeg4.quality.qformat"))
                    videoOptions.PossibleQuant_MPEG4 = (string)response.BodyLines["root.image.i1.mpeg4.quality.qformat"];

                if (response.BodyLines.ContainsKey("root.image.i2.mjpeg.quality.qformat"))
                    videoOptions.PossibleQuant_MJPEG = (string)response.BodyLines["root.image.i2.mjpeg.quality.qformat"];

                if (response.BodyLines.ContainsKey("root.image.i3.mjpeg.quality.qformat"))
                    videoOptions.PossibleQuant_G3PP = (string)response.BodyLines["root.image.i3.mjpeg.quality.qformat"];
                #endregion Список возможных значений

                step += ", варианты качества";
                #region Качество и чувствительность
                // The group fills per-profile quantizer lists for H264, MJPEG and MPEG4 only. G3PP
                // is read as a single value below for all models.
                if (IsN37210Group)
                {
                    videoOptions.Quant_H264_Profiles.Clear();
                    videoOptions.Quant_MJPEG_Profiles.Clear();
                    videoOptions.Quant_MPEG4_Profiles.Clear();

                    foreach (string key in AvaliableKeys)
                    {
                        string quant = string.Format("root.streamprofile.i{0}.video.quality.quant", key);
                        if (response.BodyLines.ContainsKey(quant))
                        {
                            // The quantizer must be an integer; non-numeric text throws and ends
                            // parsing.
                            int newVal = Convert.ToInt32(response.BodyLines[quant]);
                            videoOptions.Quant_H264_Profiles.Add(newVal);
                            videoOptions.Quant_MJPEG_Profiles.Add(newVal);
                            videoOptions.Quant_MPEG4_Profiles.Add(newVal);
                        }
                        else
                            break; //Не оптимально - загружать всё, что можно. Наверное, нужно получше отработать этот блок - без exception'ов. Или при очень продолжительном перерыве... Но тогда необходимо хранить список загруженных ключей.
                    }

                    //Перходим к default значениям
                    int profilesCount = videoOptions.ProfileNames.Count;
                    // Profiles without a quantizer are padded with 0, so the lists stay aligned
                    // with ProfileNames.
                    ResizeUp(videoOptions.Quant_H264_Profiles, profilesCount, 0);
                    ResizeUp(videoOptions.Quant_MJPEG_Profiles, profilesCount, 0);
                    ResizeUp(videoOptions.Quant_MPEG4_Profiles, profilesCount, 0);

					// For the group, these fixed lists replace whatever the qformat keys supplied
					// above.
					videoOptions.PossibleQuant_H264 = "41,46,50,55,68";
					videoOptions.PossibleQuant_MJPEG = "25,35,50,70,90";
					videoOptions.PossibleQuant_MPEG4 = "30,37,47,63,83";
                }
                else
                {                    
                    // The non-group path reads one quantizer per codec slot: H264 from i0, MPEG4
                    // from i1 and MJPEG from i2.
                    if (response.BodyLines.ContainsKey("root.image.i0.h264.quality.quant"))
                        videoOptions.Quant_H264 = Convert.ToInt32(response.BodyLines["root.image.i0.h264.quality.quant"]);
                
                    if (response.BodyLines.ContainsKey("root.image.i1.mpeg4.quality.quant"))
                        videoOptions.Quant_MPEG4 = Convert.ToInt32(response.BodyLines["root.image.i1.mpeg4.quality.quant"]);
                   
                    if (response.BodyLines.ContainsKey("root.image.i2.mjpeg.quality.quant"))
                        videoOptions.Quant_MJPEG = Convert.ToInt32(response.BodyLines["root.image.i2.mjpeg.quality.quant"]);
		        }

                // This G3PP quantizer is read outside the group branch, so it applies to every
                // model.
                if (response.BodyLines.ContainsKey("root.image.i3.mjpeg.quality.quant"))
                    videoOptions.Quant_G3PP = Convert.ToInt32(response.BodyLines["root.image.i3.mjpeg.quality.quant"]);

                step += ", качество";
                #endregion Качество и чувствительность
                #endregion (Качество и чувствительность) - качество видео

                #region Интервал кадров
                // The generic key interval is read only for the Normal subtype. The per-codec
                // intervals and modes below are read for every camera.
                if (this.CameraSubtype == CameraSubtype.Normal)
                    if (response.BodyLines.ContainsKey("root.image.i0.mpeg4.pcount"))
                    {
                        videoOptions.KeyInterval = Convert.ToUInt32((string)response.BodyLines["root.image.i0.mpeg4.pcount"]);
                    }
                // The interval values are parsed as unsigned integers, while the ipinterval modes
                // are kept as text.
                if (response.BodyLines.ContainsKey("root.image.i3.mpeg4.ipinterval.value"))
                    videoOptions.KeyInterval_G3PP = Convert.ToUInt32((string)response.BodyLines["root.image.i3.mpeg4.ipinterval.value"]);
                if (response.BodyLines.ContainsKey("root.image.i1.mpeg4.ipinterval.value"))
                    videoOptions.KeyInterval_MPEG4 = Convert.ToUInt32((string)response.BodyLines["root.image.i1.mpeg4.ipinterval.value"]);
                if (response.BodyLines.ContainsKey("root.image.i0.h264.ipinterval.value"))
                    videoOptions.KeyInterval_H264 = Convert.ToUInt32((string)response.BodyLines["root.image.i0.h264.ipinterval.value"]);
                if (response.BodyLines.ContainsKey("root.image.i3.mpeg4.ipinterval.mode"))
                    videoOptions.PossibleKeyInterval_G3PP = (string)response.BodyLines["root.image.i3.mpeg4.ipinterval.mode"];
                if (response.BodyLines.ContainsKey("root.image.i1.mpeg4.ipinterval.mode"))
                    videoOptions.PossibleKeyInterval_MPEG4 = (string)response.BodyLines["root.image.i1.mpeg4.ipinterval.mode"];
                if (response.BodyLines.ContainsKey("root.image.i0.h264.ipinterval.mode"))
                    videoOptions.PossibleKeyInterval_H264 = (string)response.BodyLines["root.image.i0.h264.ipinterval.mode"];
                #endregion Интервал кадров
                step += ", KeyInterval";

                #region (Доступ) просмотр вещания. 
                //root.general.network.rtsp.r2.protviewer=anonymous

                if (response.BodyLines.ContainsKey("root.general.network.rtsp.r0.protviewer"))
                    if ((string)response.BodyLines["root.general.network.rtsp.r0.protviewer"] == "password")
                        videoOptions.ViewAuth_H264 = true;
                    else
                        videoOptions.ViewAuth_H264 = false;

                // As with r0 above, only "password" requires viewer authentication. The RTSP slots
                // r0 to r3 map to H264, MPEG4, MJPEG and G3PP.
                if (response.BodyLines.ContainsKey("root.general.network.rtsp.r1.protviewer"))
                    if ((string)response.BodyLines["root.general.network.rtsp.r1.protviewer"] == "password")
                        videoOptions.ViewAuth_MPEG4 = true;
                    else
                        videoOptions.ViewAuth_MPEG4 = false;

                if (response.BodyLines.ContainsKey("root.general.network.rtsp.r2.protviewer"))
                    if ((string)response.BodyLines["root.general.network.rtsp.r2.protviewer"] == "password")
                        videoOptions.ViewAuth_MJPEG = true;
                    else
                        videoOptions.ViewAuth_MJPEG = false;
                if (response.BodyLines.ContainsKey("root.general.network.rtsp.r3.protviewer"))
                    if ((string)response.BodyLines["root.general.network.rtsp.r3.protviewer"] == "password")
                        videoOptions.ViewAuth_G3PP = true;
                    else
                        videoOptions.ViewAuth_G3PP = false;
                step += ", авторизация";
                #endregion (Доступ) просмотр вещания. 
                
                #region BLC?
                // Backlight compensation is on only for the exact text "on".
                if (response.BodyLines.ContainsKey("root.imagesource.i0.sensor.backlightcompensate"))
                    videoOptions.BLC = (string)response.BodyLines["root.imagesource.i0.sensor.backlightcompensate"] == "on";
                #endregion BLC?

                #region M Админский доступ к HTTP. Сделал для N630 , чтобы можно было смотретью через Local Service
                // This is the device-wide viewing authentication, separate from the per-stream
                // RTSP flags above.
                if (response.BodyLines.ContainsKey("root.general.system.boaprotviewer"))
                    if ((string)response.BodyLines["root.general.system.boaprotviewer"] == "password")
                        videoOptions.ViewAuth = true;
                    else
                        videoOptions.ViewAuth = false; 
                #endregion

                #region Название устройства
                // The overlay is created on demand. Its title is always replaced with DeviceName,
                // not read from the response.
                if (curTextOverlay == null)
                    curTextOverlay = new TextOverlay();
                curTextOverlay.Title = DeviceName; 
                #endregion Название устройства
            }
            catch (ThreadAbortException)
            {
                // Thread aborts are rethrown so the logging catch below does not absorb them.
                throw;
            }
            catch (Exception ex)
            {
				// Logging is wrapped so that an error while building the message cannot escape in
				// place of the original outcome.
				try
				{
					log.Error(string.Format("Ошибка загрузки видеопараметров устройства {0} (метод ExtractVideoConfig(), ProfileIndex={1}):{2}{3}выполненные шаги: {4}.",
					string.Format("{0}:{1}", conString.ip, conString.port),
					videoOptions.ProfileIndex,
					ex.UnitedMessage(),
					Environment.NewLine,
					step
					));
				}
				catch
				{
				}
			}

			// Example: when both checks failed, missedParams is "Resolution,FrameRate", and that
			// text is passed to the exception.
			if (!string.IsNullOrEmpty(missedParams))
				//выставляю DefaultCameraParameters, чтобы не приходилось руками выставлять тока в местах, где ещё остался script. Это и отличие скриптов друг от друга в последовательности видеопараметров.
				throw new CameraParamsReceptionException(_conString, missedParams, string.Empty);
        }
        #endregion Видео
    }
}
