/*
 * Builds the camera's settings template and runs its connection lifecycle: connecting,
 * disconnecting, rebooting, factory reset and producing default connection options. GetTemplate
 * reads profiles, on-screen text, audio, users, schedules, push and time settings from the device
 * and turns each into a SettingsItemDescription. To read each channel it switches the channel held
 * in _conString, then restores it. Connect, Disconnect, Reboot and SetDefaultParameter share the
 * status field, the _conString connection data and the _need* flags. A successful Connect sets
 * awaitReconnectEvent, which RebootDelay resets and waits on while status is Rebooting, so a
 * caller blocked during a reboot is released by the next successful connect or fails after two
 * minutes.
 */
namespace Peldatro.BSeries.ZenroRel
{
    using Peldatro.AudioFilter;
    using Peldatro.AudioVideoFormats;
    using Peldatro.Camera;
    using Peldatro.Camera.Settings;
    using Peldatro.Net;
    using Peldatro.WebSourceView;
    using log4net;
    using Microsoft.ApplicationBlocks.ExceptionManagement;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Threading;
    using VideoSource;
    /// <summary>
    /// Класс камер Peldatro серии Web1.0 на упрощенной прошивке. Поддерживает видеопоток H.264 и M-JPEG.
    /// Протоколы передачи данных: HTTP, RTSP.
    /// </summary>
    public partial class CameraZenroRelSlim : BSeriesBaseCamera
    {
        /// <summary>
        /// Blocks the calling thread while the camera is rebooting, until awaitReconnectEvent is
        /// set or 120000 ms (two minutes) pass. In any other status it returns at once without
        /// touching the event. nameParam is only passed into the exception, so the failing
        /// operation can be identified.
        /// </summary>
        void RebootDelay(bool isAwaitReconnectSet, string nameParam)
        {
            if (status == ConStatus.Rebooting)
            {
                // Resetting first discards any earlier Set, so the wait below ends only on a Set
                // that happens after this call started, such as the one at the end of a successful
                // Connect.
                awaitReconnectEvent.Reset();

                // Wait returns false on timeout; a true result means a connect completed and the
                // caller may go on with its request.
                if (!awaitReconnectEvent.Wait(120000))
                {
                    // When the caller asks for it, the event is set before throwing, which
                    // releases every other thread waiting on it at the same moment.
                    if (isAwaitReconnectSet)
                    {
                        awaitReconnectEvent.Set();
                    }

                    // The exception carries the connection data and the caller's name; when
                    // isAwaitReconnectSet is false the event is left reset.
                    throw new RebootDelayException(_conString, nameParam);
                }
            }
        }

        /// <summary>
        /// Возвращает шаблон команд
        /// </summary>
        public override List<SettingsItemDescription> GetTemplate()
        {
            // Only the Administrator level passes this predicate; the meaning of the true argument
            // and the handling of any other level are decided inside CheckSecurityLevel.
            CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator, true);

            // Items are returned in the order they are added: both video profiles, OSD, audio when
            // supported, users, schedules that exist, then PUSH and time when present.
            List<SettingsItemDescription> rl = new List<SettingsItemDescription>();

            try
            {
                // This assigns a static delegate, so from here on every SettingsItemDescription
                // uses this resource manager for localized text, not only the items built below.
                SettingsItemDescription.GetLocalizedText = BSeries.Messages.ResourceManager.GetString;
                // The current channel is saved because the loops below overwrite
                // _conString.channel to read each channel and put this value back afterwards.
                uint curChannel = _conString.channel;
                // With one channel each setting uses a single-value type (Enumeration, Integer,
                // Checkbox, Str) filled from index 0; with two or more it uses a Mul* type with
                // one slot per channel.
                bool isMultiChannel = channelNum > 1;
                SettingsItemDescription item = null;
                // group is reused as the prefix for every section and is reassigned before each
                // section's items are built.
                string group = "";

                //ic: генерация комманд по каждой связке профиля-канала 

                var videoOptionsCollection = new Dictionary<int, BSeriesVideoOptions[]>();
                // Two streams per channel are read, entries 0 and 1 of the profile list; the
                // dictionary keys 0 and 1 match streamNum in the loop below.
                int streamsCount = 2;
                // Each array is indexed by channel, so videoOptionsCollection[stream][channel]
                // holds one profile's options; with channelNum 4, eight option sets are read.
                videoOptionsCollection.Add(0, new BSeriesVideoOptions[channelNum]);
                videoOptionsCollection.Add(1, new BSeriesVideoOptions[channelNum]);

                for (uint channel = 0; channel < channelNum; channel++)
                {
                    // GetAvaliableProfiles reads the channel from _conString, so switching it here
                    // makes each iteration return that channel's profiles.
                    _conString.channel = channel;
                    var camProfiles = GetAvaliableProfiles();
                    // The index and cast expect at least two BSeriesProfile entries; a shorter
                    // list or another profile type throws and surfaces as
                    // CameraTemplateGettingException from the catch below.
                    videoOptionsCollection[0][channel] = ((BSeriesProfile)camProfiles[0]).ProfileOptions;
                    videoOptionsCollection[1][channel] = ((BSeriesProfile)camProfiles[1]).ProfileOptions;
                }
                // Restored so later calls address the channel the connection was made on.
                _conString.channel = curChannel;

                //ic: параметры потоковых профилей
                for (int streamNum = 0; streamNum < streamsCount; streamNum++)
                {
                    // For streamNum 0 this gives "Profile1." and the group "Video.Profile1.";
                    // ruPath and enPath use the same 1-based number.
                    string prefix = "Profile" + (streamNum + 1) + ".";
                    group = "Video." + prefix;

                    //ic: формат видео
                    if (isMultiChannel)
                    {
                        // The loop below writes multiSel slots 0 to channelNum - 1, one for each
                        // channel read above.
                        item = new SettingsItemDescription(
                                              group,
                                              "VideoFormat",
                                              Peldatro.Camera.SettingsItemTypes.MulEnum,
                                              channelNum);

                        // The order of this list fixes the index mapping: 0 means H264, 1 means
                        // MJPEG.
                        item.SetValues(new[] { "H264", "MJPEG" });


                        for (int i = 0; i < videoOptionsCollection[streamNum].Length; i++)
                        {
                            // Any format other than H264 is shown as index 1, so a stream in some
                            // third format would display as MJPEG.
                            item.multiSel[i] = (videoOptionsCollection[streamNum][i].VideoFormat == StreamFormat.H264) ? 0 : 1;
                        }
                    }
                    else
                    {
                        item = new SettingsItemDescription(
                                              group,
                                              "VideoFormat",
                                              Peldatro.Camera.SettingsItemTypes.Enumeration,
                                              channelNum);

                        item.SetValues(new[] { "H264", "MJPEG" });

                        // The single-channel form stores the same 0/1 mapping in selvalIndex,
                        // using channel 0's options.
                        item.selvalIndex = (videoOptionsCollection[streamNum][0].VideoFormat == StreamFormat.H264) ? 0 : 1;
                    }

                    // ruPath and enPath are the Russian and English display paths and follow the
                    // same profile number as the group.
                    item.ruPath = "Видео.Профиль" + (streamNum + 1) + ".Формат видео";
                    item.enPath = "Video.Profile" + (streamNum + 1) + ".Video format";
                    rl.Add(item);

                    //ic: разрешение
                    if (isMultiChannel)
                    {
                        item = new SettingsItemDescription(
                                              group,
                                              "Resolution",
                                              Peldatro.Camera.SettingsItemTypes.MulEnum,
                                              channelNum);

                        //ic: для отображения используются значения чистого списка возможных разрешений
                        item.SetValues(videoOptionsCollection[streamNum][0].PossibleResolution.Split(','));

                        // Each channel's current resolution is matched by exact string comparison
                        // against the list taken from channel 0. With a list "A,B,C" and a current
                        // value "B", the slot gets 1. A channel whose value is not in the list
                        // keeps the multiSel value the item was constructed with.
                        for (int chan = 0; chan < videoOptionsCollection[streamNum].Length; chan++)
                        {
                            for (int i = 0; i < item.values.Length; i++)
                            {
                                //ic: проверка для резолюшн фиксированных потоков
                                if (item.values[i] == videoOptionsCollection[streamNum][chan].ResolutionRepresentation)
                                {
                                    item.multiSel[chan] = i;
                                    // break keeps the first match if the list has duplicate
                                    // entries.
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        item = new SettingsItemDescription(
                                              group,
                                              "Resolution",
                                              Peldatro.Camera.SettingsItemTypes.Enumeration,
                                              channelNum);

                        //ic: для отображения используются значения чистого списка возможных разрешений
                        item.SetValues(videoOptionsCollection[streamNum][0].PossibleResolution.Split(','));

                        // Same exact-match search for channel 0 only; with no match, selvalIndex
                        // stays as constructed.
                        for (int i = 0; i < item.values.Length; i++)
                        {
                            if (item.values[i] == videoOptionsCollection[streamNum][0].ResolutionRepresentation)
                            {
                                item.selvalIndex = i;
                                break;
                            }
                        }
                    }

                    item.ruPath = "Видео.Профиль" + (streamNum + 1) + ".Разрешение";
                    item.enPath = "Video.Profile" + (streamNum + 1) + ".Resolution";
                    rl.Add(item);

                    //ic: битрейт
                    if (isMultiChannel)
                    {
                        item = new SettingsItemDescription(
                                              group,
                                              "Bitrate",
                                              Peldatro.Camera.SettingsItemTypes.MulInt,
                                              channelNum);

                        for (int chan = 0; chan < videoOptionsCollection[streamNum].Length; chan++)
                        {
                            // Convert.ToInt32 throws on a value that does not fit in int or cannot
                            // be converted, which ends the whole template build through the catch
                            // below.
                            item.multiVal[chan] = Convert.ToInt32(videoOptionsCollection[streamNum][chan].Bitrate);
                        }
                    }
                    else
                    {
                        item = new SettingsItemDescription(
                                              group,
                                              "Bitrate",
                                              Peldatro.Camera.SettingsItemTypes.Integer,
                                              channelNum);

                        // The single-channel form carries the current value in defval rather than
                        // in a per-channel array.
                        item.defval = Convert.ToInt32(videoOptionsCollection[streamNum][0].Bitrate);
                    }

                    item.ruPath = "Видео.Профиль" + (streamNum + 1) + ".Битрейт";
                    item.enPath = "Video.Profile" + (streamNum + 1) + ".Bitrate";
                    rl.Add(item);

                    //ic: частота кадров
                    if (isMultiChannel)
                    {
                        item = new SettingsItemDescription(
                                              group,
                                              "FrameRate",
                                              Peldatro.Camera.SettingsItemTypes.MulInt,
                                              channelNum);

                        for (int chan = 0; chan < videoOptionsCollection[streamNum].Length; chan++)
                        {
                            // Frame rate follows the same two forms as bitrate: multiVal per
                            // channel, or defval taken from channel 0.
                            item.multiVal[chan] = Convert.ToInt32(videoOptionsCollection[streamNum][chan].FrameRate);
                        }
                    }
                    else
                    {
                        item = new SettingsItemDescription(
                                              group,
                                              "FrameRate",
                                              Peldatro.Camera.SettingsItemTypes.Integer,
                                              channelNum);

                        item.defval = Convert.ToInt32(videoOptionsCollection[streamNum][0].FrameRate);
                    }

                    item.ruPath = "Видео.Профиль" + (streamNum + 1) + ".Частота кадров";
                    item.enPath = "Video.Profile" + (streamNum + 1) + ".Frame rate";
                    rl.Add(item);

                    //ic: интервал опорных кадров
                    if (isMultiChannel)
                    {
                        item = new SettingsItemDescription(
                                              group,
                                              "KeyInterval",
                                              Peldatro.Camera.SettingsItemTypes.MulInt,
                                              channelNum);

                        for (int chan = 0; chan < videoOptionsCollection[streamNum].Length; chan++)
                        {
                            // Key interval is converted the same way, so an out-of-range value
                            // also aborts the template.
                            item.multiVal[chan] = Convert.ToInt32(videoOptionsCollection[streamNum][chan].KeyInterval);
                        }
                    }
                    else
                    {
                        item = new SettingsItemDescription(
                                              group,
                                              "KeyInterval",
                                              Peldatro.Camera.SettingsItemTypes.Integer,
                                              channelNum);

                        item.defval = Convert.ToInt32(videoOptionsCollection[streamNum][0].KeyInterval);
                    }

                    item.ruPath = "Видео.Профиль" + (streamNum + 1) + ".Интервал между опорными кадрами";
                    item.enPath = "Video.Profile" + (streamNum + 1) + ".Primary frame interval";
                    rl.Add(item);

                    //ic: уровень квантирования
                    if (isMultiChannel)
                    {
                        item = new SettingsItemDescription(
                                              group,
                                              "Quality",
                                              Peldatro.Camera.SettingsItemTypes.MulInt,
                                              channelNum);
                        // Quality is bounded to 1 through 6 in both forms; the current value is
                        // copied as read, with no clamping to that range here.
                        item.minval = 1;
                        item.maxval = 6;

                        for (int chan = 0; chan < videoOptionsCollection[streamNum].Length; chan++)
                        {
                            item.multiVal[chan] = Convert.ToInt32(videoOptionsCollection[streamNum][chan].Quality);
                        }
                    }
                    else
                    {
                        item = new SettingsItemDescription(
                                              group,
                                              "Quality",
                                              Peldatro.Camera.SettingsItemTypes.Integer,
                                              channelNum);

                        item.minval = 1;
                        item.maxval = 6;
                        item.defval = Convert.ToInt32(videoOptionsCollection[streamNum][0].Quality);
                    }

                    item.ruPath = "Видео.Профиль" + (streamNum + 1) + ".Уровень качества";
                    item.enPath = "Video.Profile" + (streamNum + 1) + ".Quality level";
                    rl.Add(item);

                    //ic: управление потоком
                    if (isMultiChannel)
                    {
                        item = new SettingsItemDescription(
                                              group,
                                              "RateControl",
                                              Peldatro.Camera.SettingsItemTypes.MulEnum,
                                              channelNum);

                        item.SetValues(new[] { "CBR", "VBR" });

                        for (int i = 0; i < videoOptionsCollection[streamNum].Length; i++)
                        {
                            // Any rate control other than CBR maps to index 1, VBR.
                            item.multiSel[i] = (videoOptionsCollection[streamNum][i].RateControl == RateControl.CBR) ? 0 : 1;
                        }
                    }
                    else
                    {
                        item = new SettingsItemDescription(
                                              group,
                                              "RateControl",
                                              Peldatro.Camera.SettingsItemTypes.Enumeration,
                                              channelNum);

                        item.SetValues(new[] { "CBR", "VBR" });

                        item.selvalIndex = (videoOptionsCollection[streamNum][0].RateControl == RateControl.CBR) ? 0 : 1;
                    }

                    item.ruPath = "Видео.Профиль" + (streamNum + 1) + ".Управление потоком";
                    item.enPath = "Video.Profile" + (streamNum + 1) + ".Rate control";
                    rl.Add(item);
                }

                //ic: настройки OSD на каждый канал
                var osdList = new TextOverlay[channelNum];
                // Same channel switching as for profiles: GetOSDConfig reads the channel from
                // _conString, and its result is cast to TextOverlay, so any other returned type
                // throws.
                for (uint channel = 0; channel < channelNum; channel++)
                {
                    _conString.channel = channel;
                    osdList[channel] = (TextOverlay)GetOSDConfig();
                }
                // Restored so the OSD reads do not leave the connection pointed at the last
                // channel.
                _conString.channel = curChannel;

                //ic: инициализация доп. настроек из OSD
                group = "OSD.";

                if (isMultiChannel)
                {
                    // The OSD section uses the group "OSD." for all six items; each visibility
                    // flag becomes either a per-channel checkbox set or a single checkbox.
                    item = new SettingsItemDescription(
                                          group,
                                          "OSDBitrate",
                                          Peldatro.Camera.SettingsItemTypes.MulCheck,
                                          channelNum);

                    for (int i = 0; i < osdList.Length; i++)
                    {
                        // multiCheck slot i holds channel i's flag, in the same channel order as
                        // osdList.
                        item.multiCheck[i] = osdList[i].IsVisibleBitrate;
                    }
                }
                else
                {
                    item = new SettingsItemDescription(
                                          group,
                                          "OSDBitrate",
                                          Peldatro.Camera.SettingsItemTypes.Checkbox,
                                          channelNum);

                    // With one channel only osdList[0] exists, and its flag goes into Check.
                    item.Check = osdList[0].IsVisibleBitrate;
                }
                item.ruPath = "OSD.Отображение битрейта";
                item.enPath = "OSD.Show bitrate";
                rl.Add(item);

                if (isMultiChannel)
                {
                    item = new SettingsItemDescription(
                                          group,
                                          "OSDDate",
                                          Peldatro.Camera.SettingsItemTypes.MulCheck,
                                          channelNum);

                    for (int i = 0; i < osdList.Length; i++)
                    {
                        item.multiCheck[i] = osdList[i].IsVisibleDate;
                    }
                }
                else
                {
                    item = new SettingsItemDescription(
                                          group,
                                          "OSDDate",
                                          Peldatro.Camera.SettingsItemTypes.Checkbox,
                                          channelNum);

                    item.Check = osdList[0].IsVisibleDate;
                }
                item.ruPath = "OSD.Отображение даты";
                item.enPath = "OSD.Show date";
                rl.Add(item);

                if (isMultiChannel)
                {
                    item = new SettingsItemDescription(
                                          group,
                                          "OSDTime",
                                          Peldatro.Camera.SettingsItemTypes.MulCheck,
                                          channelNum);

                    for (int i = 0; i < osdList.Length; i++)
                    {
                        item.multiCheck[i] = osdList[i].IsVisibleTime;
                    }
                }
                else
                {
                    item = new SettingsItemDescription(
                                          group,
                                          "OSDTime",
                                          Peldatro.Camera.SettingsItemTypes.Checkbox,
                                          channelNum);

                    item.Check = osdList[0].IsVisibleTime;
                }
                item.ruPath = "OSD.Отображение времени";
                item.enPath = "OSD.Show time";
                rl.Add(item);

                if (isMultiChannel)
                {
                    item = new SettingsItemDescription(
                                          group,
                                          "OSDTitle",
                                          Peldatro.Camera.SettingsItemTypes.MulCheck,
                                          channelNum);

                    for (int i = 0; i < osdList.Length; i++)
                    {
                        // The title visibility flag is kept apart from the title text, which is a
                        // separate item below.
                        item.multiCheck[i] = osdList[i].IsVisibleTitle;
                    }
                }
                else
                {
                    item = new SettingsItemDescription(
                                          group,
                                          "OSDTitle",
                                          Peldatro.Camera.SettingsItemTypes.Checkbox,
                                          channelNum);

                    item.Check = osdList[0].IsVisibleTitle;
                }
                item.ruPath = "OSD.Отображение примечания";
                item.enPath = "OSD.Show title";
                rl.Add(item);

                if (isMultiChannel)
                {
                    item = new SettingsItemDescription(
                                          group,
                                          "OSDWeek",
                                          Peldatro.Camera.SettingsItemTypes.MulCheck,
                                          channelNum);

                    for (int i = 0; i < osdList.Length; i++)
                    {
                        item.multiCheck[i] = osdList[i].IsVisibleWeek;
                    }
                }
                else
                {
                    item = new SettingsItemDescription(
                                          group,
                                          "OSDWeek",
                                          Peldatro.Camera.SettingsItemTypes.Checkbox,
                                          channelNum);

                    item.Check = osdList[0].IsVisibleWeek;
                }
                item.ruPath = "OSD.Отображение дня недели";
                item.enPath = "OSD.Show day of week";
                rl.Add(item);

                if (isMultiChannel)
                {
                    item = new SettingsItemDescription(
                                          group,
                                          "Title",
                                          Peldatro.Camera.SettingsItemTypes.MulStr,
                                          channelNum);

                    for (int i = 0; i < osdList.Length; i++)
                    {
                        // Each channel's title text goes into its own multiStr slot.
                        item.multiStr[i] = osdList[i].Title;
                    }
                }
                else
                {
                    item = new SettingsItemDescription(
                                          group,
                                          "Title",
                                          Peldatro.Camera.SettingsItemTypes.Str,
                                          channelNum);

                    item.defstrval = osdList[0].Title;
                }

                // maxlen is set after either branch, so the 64-character limit applies to both the
                // per-channel and the single string form.
                item.maxlen = 64;
                item.ruPath = "OSD.Текст примечания";
                item.enPath = "OSD.Title text";
                rl.Add(item);

                //ic: настройки аудио
                if (Capabilities.Audio.AudioSettingsSupported)
                {
                    // Audio items are built only when the capabilities report audio settings
                    // support; otherwise the template has no Audio group.
                    var audioOptions = new BaseAudioSettings[channelNum];
                    for (uint channel = 0; channel < channelNum; channel++)
                    {
                        // AudioSettings.Get also reads through the channel in _conString, so the
                        // same switch and restore is needed.
                        _conString.channel = channel;
                        audioOptions[channel] = AudioSettings.Get();
                    }
                    _conString.channel = curChannel;

                    group = "Audio.";

                    //ic: аудио вкл/выкл
                    if (isMultiChannel)
                    {
                        item = new SettingsItemDescription(
                                              group,
                                              "AudioOn",
                                              Peldatro.Camera.SettingsItemTypes.MulCheck,
                                              channelNum);

                        for (int i = 0; i < audioOptions.Length; i++)
                        {
                            // Each channel's on/off state is taken from AudioOn.Value as reported
                            // by the device.
                            item.multiCheck[i] = audioOptions[i].AudioOn.Value;
                        }
                    }
                    else
                    {
                        item = new SettingsItemDescription(
                                              group,
                                              "AudioOn",
                                              Peldatro.Camera.SettingsItemTypes.Checkbox,
                                              channelNum);

                        item.Check = audioOptions[0].AudioOn.Value;
                    }

                    item.ruPath = "Аудио.Звук вкл/выкл";
                    item.enPath = "Audio.Sound on/off";
                    rl.Add(item);

                    //ic: аудиокодек
                    if (isMultiChannel)
                    {
                        item = new SettingsItemDescription(
                                              group,
                                              "AudioFormat",
                                              Peldatro.Camera.SettingsItemTypes.MulEnum,
                                              channelNum);

                        // The index mapping is fixed by this order: 0 G711A, 1 G711U, 2 G726, 3
                        // AAC.
                        item.SetValues(new string[] { "G711A", "G711U", "G726", "AAC" });
                        for (int i = 0; i < audioOptions.Length; i++)
                        {
                            // PCMU selects G711U (index 1), G726 index 2 and AAC index 3; every
                            // other format falls to index 0, shown as G711A.
                            if (audioOptions[i].AudioFormat == StreamFormat.G726)
                            {
                                item.multiSel[i] = 2;
                            }
                            else
                            if (audioOptions[i].AudioFormat == StreamFormat.PCMU)
                            {
                                item.multiSel[i] = 1;
                            }
                            else
                            if (audioOptions[i].AudioFormat == StreamFormat.AAC)
                            {
                                item.multiSel[i] = 3;
                            }
                            else
                            {
                                item.multiSel[i] = 0;
                            }
                        }
                    }
                    else
                    {
                        item = new SettingsItemDescription(
                                              group,
                                              "AudioFormat",
                                              Peldatro.Camera.SettingsItemTypes.Enumeration,
                                              channelNum);

                        item.SetValues(new string[] { "G711A", "G711U", "G726", "AAC" });

                        // Same mapping as the multi-channel branch, applied to channel 0 only.
                        if (audioOptions[0].AudioFormat == StreamFormat.G726)
                        {
                            item.selvalIndex = 2;
                        }
                        else
                        if (audioOptions[0].AudioFormat == StreamFormat.PCMU)
                        {
                            item.selvalIndex = 1;
                        }
                        else
                        if (audioOptions[0].AudioFormat == StreamFormat.AAC)
                        {
                            item.selvalIndex = 3;
                        }
                        else
                        {
                            item.selvalIndex = 0;
                        }
                    }
                    item.ruPath = "Аудио.Кодек аудио";
                    item.enPath = "Audio.Audio codec";
                    rl.Add(item);

                    //ic: частота дискретизации
                    if (isMultiChannel)
                    {
                        item = new SettingsItemDescription(
                                              group,
                                              "SampleRate",
                                              Peldatro.Camera.SettingsItemTypes.MulEnum,
                                              channelNum);

                        // Only two rates are offered: exactly 8000 selects index 0 and any other
                        // value selects index 1, so a reading of 16000 would display as 32000.
                        item.SetValues(new string[] { "8000", "32000" });

                        for (int i = 0; i < audioOptions.Length; i++)
                        {
                            item.multiSel[i] = (audioOptions[i].SampleRateValue == 8000) ? 0 : 1;
                        }
                    }
                    else
                    {
                        item = new SettingsItemDescription(
                                              group,
                                              "SampleRate",
                                              Peldatro.Camera.SettingsItemTypes.Enumeration,
                                              channelNum);

                        item.SetValues(new string[] { "8000", "32000" });

                        item.selvalIndex = (audioOptions[0].SampleRateValue == 8000) ? 0 : 1;
                    }

                    item.ruPath = "Аудио.Частота дискретизации";
                    item.enPath = "Audio.Samplerate";
                    rl.Add(item);

                    //ic: источник аудио
                    if (isMultiChannel)
                    {
                        item = new SettingsItemDescription(
                                              group,
                                              "Source",
                                              Peldatro.Camera.SettingsItemTypes.MulEnum,
                                              channelNum);

                        item.SetValues(new string[] { "Microphone", "LineIn" });
                        // The localized value names repeat the raw values, so the stored value and
                        // its label are both Microphone or LineIn.
                        item.SetLocalizedValueNames(new string[] { "Microphone", "LineIn" });

                        for (int i = 0; i < audioOptions.Length; i++)
                        {
                            // Any source other than Microphone is shown as LineIn.
                            item.multiSel[i] = (audioOptions[i].AudioSourceValue == AudioSource.Microphone) ? 0 : 1;
                        }
                    }
                    else
                    {
                        item = new SettingsItemDescription(
                                              group,
                                              "Source",
                                              Peldatro.Camera.SettingsItemTypes.Enumeration,
                                              channelNum);

                        item.SetValues(new string[] { "Microphone", "LineIn" });
                        item.SetLocalizedValueNames(new string[] { "Microphone", "LineIn" });

                        item.selvalIndex = (audioOptions[0].AudioSourceValue == AudioSource.Microphone) ? 0 : 1;
                    }
                    item.ruPath = "Аудио.Источник";
                    item.enPath = "Audio.Source";
                    rl.Add(item);
                }

                //ic: инициализация полей пользователей
                var users = GetUserConfig();
                group = "Users.";

                item = new SettingsItemDescription(
                                      group,
                                      "UserList",
                                      Peldatro.Camera.SettingsItemTypes.Enumeration,
                                      channelNum);

                // values is assigned directly instead of through SetValues, giving one entry per
                // user in the form username:password:level; an empty user list gives an empty
                // array.
                item.values = new string[users.Count];
                for (int i = 0; i < users.Count; i++)
                {
                    item.values[i] = users[i].Username + ":" + users[i].Password + ":" + users[i].Level;
                    // If several users have level 1, the last one becomes the selection; with
                    // none, selvalIndex stays as constructed.
                    if (users[i].Level == 1)
                    {
                        item.selvalIndex = i;
                    }
                }

                item.ruPath = "Пользователи.Список пользователей";
                item.enPath = "Users.User list";
                rl.Add(item);

                //ic: альтернативная инициализация шедулов
                var schedPer = GetSchedule(ScheduleTypesZenroRel.RecordMotionSend);
                if (schedPer != null)
                {
                    item = new SettingsItemDescription();
                    // Schedule items use the parameterless constructor and carry the schedule
                    // object itself in varObj, so name, group, paths and type are set by hand.
                    item.varObj = schedPer;
                    item.name = "RecordMotionSendSchedule";
                    item.group = "Schedules.";
                    item.ruPath = "Расписания.Расписание записи по детекции движения";
                    item.enPath = "Schedules.Motion detection recording schedule";
                    item.type = Peldatro.Camera.SettingsItemTypes.Schedule;
                    rl.Add(item);
                }

                var schedInp = GetSchedule(ScheduleTypesZenroRel.RecordInputSend);
                if (schedInp != null)
                {
                    item = new SettingsItemDescription();
                    item.varObj = schedInp;
                    item.name = "RecordInputSendSchedule";
                    item.group = "Schedules.";
                    item.ruPath = "Расписания.Расписание записи по сенсору";
                    item.enPath = "Schedules.Sensor detection recording schedule";
                    item.type = Peldatro.Camera.SettingsItemTypes.Schedule;
                    rl.Add(item);
                }

                var schedDay = GetSchedule(ScheduleTypesZenroRel.RecordPermanentSend);
                if (schedDay != null)
                {
                    item = new SettingsItemDescription();
                    item.varObj = schedDay;
                    // The item name says Periodic while the schedule requested is
                    // RecordPermanentSend.
                    item.name = "RecordPeriodicSendSchedule";
                    item.group = "Schedules.";
                    item.ruPath = "Расписания.Расписание записи периодическое";
                    item.enPath = "Schedules.Periodic recording schedule";
                    item.type = Peldatro.Camera.SettingsItemTypes.Schedule;
                    rl.Add(item);
                }

                // The network configuration is read once; its PushNotificationOptions decide
                // whether the PUSH group appears.
                var networkSettings = GetNetworkConfig();
                //ic: настройки PUSH
                var pushNotificationOptions = networkSettings.PushNotificationOptions;
                if (pushNotificationOptions != null)
                {
                    group = "PUSH.";

                    // PUSH items are created without a channel count, as single-value items
                    // whatever the number of channels.
                    item = new SettingsItemDescription(
                                          group,
                                          "IsPushEnabled",
                                          Peldatro.Camera.SettingsItemTypes.Checkbox);

                    item.ruPath = "PUSH.Отправлять PUSH уведомления о вызове";
                    item.enPath = "PUSH.Send PUSH call notifications";

                    item.Check = pushNotificationOptions.IsPushEnabled;
                    rl.Add(item);

                    item = new SettingsItemDescription(
                                          group,
                                          "MainPushServerUrl",
                                          Peldatro.Camera.SettingsItemTypes.Str);

                    item.ruPath = "PUSH.Основной PUSH-сервер";
                    item.enPath = "PUSH.Main PUSH server";

                    item.defstrval = pushNotificationOptions.MainPushServerUrl;
                    rl.Add(item);

                    item = new SettingsItemDescription(
                                          group,
                                          "AlternativePushServerUrl",
                                          Peldatro.Camera.SettingsItemTypes.Str);

                    item.ruPath = "PUSH.Дополнительный PUSH-сервер";
                    item.enPath = "PUSH.Alternative PUSH server";

                    item.defstrval = pushNotificationOptions.AlternativePushServerUrl;
                    rl.Add(item);

                    item = new SettingsItemDescription(
                                          group,
                                          "CallRetryTimeout",
                                          Peldatro.Camera.SettingsItemTypes.Integer);

                    item.ruPath = "PUSH.Задержка перед повторным вызовом";
                    item.enPath = "PUSH.Repeat call timeout";

                    // CallRetryTimeout is copied straight into defval, with no conversion.
                    item.defval = pushNotificationOptions.CallRetryTimeout;
                    rl.Add(item);
                }

                //ic: настройки времени
                var ntpOptions = GetNTPConfig();
                // A null NTP configuration leaves the Time group out.
                if (ntpOptions != null)
                {
                    group = "Time.";

                    item = new SettingsItemDescription(
                                          group,
                                          "UtcDiffering",
                                          Peldatro.Camera.SettingsItemTypes.Integer);

                    item.ruPath = "Time.Различие времени часового пояса относительно UTC+0";
                    item.enPath = "Time.Timezone time difference relative to UTC+0";

                    // The offset goes into varObj rather than defval, even though the item type is
                    // Integer.
                    item.varObj = ntpOptions.UtcDiffering;
                    rl.Add(item);
                }
            }
            catch (Exception ex)
            {
                // Any failure above, including the casts and conversions, is wrapped with the
                // connection data, and no partial list is returned.
                throw new CameraTemplateGettingException(_conString, ex);
            }

            // The list contains only the sections whose source data was present.
            return rl;
        }

        /// <summary>
        /// Возвращает параметры подключения по умолчанию
        /// </summary>
        public override IAMDefaultConnectOptions GetDefaultConnectOptions()
        {
            // A fresh ConString is built; only ip may come from the current connection, and every
            // other field is fixed.
            var newCS = new ConString();

            // Intercom models default to a fixed factory address; other models keep the address
            // currently in use.
            newCS.ip = BCamModels.IsIntercom(CamModel) ? "192.168.0.99" : _conString.ip;
            // SM-series models use 80 as the main port and all others 5000; both fit the ushort
            // cast.
            newCS.port = (ushort)(BCamModels.IsSMSeries(CamModel) ? 80 : 5000);
            newCS.HttpPort = 80;
            newCS.RtspPort = 554;
            // These factory credentials are what SetDefaultParameter copies back into the
            // connection after a reset.
            newCS.login = "admin";
            newCS.password = "admin";

            // The ConString is returned wrapped, and callers read it through DefaultConString.
            IAMDefaultConnectOptions options = new DefaultConnectOptions();
            options.DefaultConString = newCS;
            return options;
        }

        /// <summary>
        /// Устанавливает значения параметров по умолчанию
        /// </summary>
        public override void SetDefaultParameter(bool saveNetworkSettings = false, bool waitForAvialability = true)
        {
            // Same Administrator-only check as GetTemplate.
            CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator, true);

            // Declared outside the try so the catch can abort the request and hand over any
            // response built so far.
            HttpWebRequest request = null;
            CameraResponse response = null;

            try
            {
                // The command choice is tied to the branch below: when true, the current address
                // and ports are kept and only the credentials are reset; when false, the whole
                // connection data is replaced by defaults.
                string strHardDefault = saveNetworkSettings ? "factorydefault_cgi" : "hardfactorydefault_cgi";

                // The request goes to the HTTP host of the current connection; the timeouts and
                // the two true flags are handled by HttpSource.GetWebRequest.
                request = HttpSource.GetWebRequest(
                    string.Format("http://{0}/cgi-bin/{1}", _conString.HttpHost, strHardDefault),
                    _conString,
                    NetworkTimeouts,
                    true,
                    true,
                    WebRequestMethods.Http.Get
                    );
                // Constructing CameraResponse performs the exchange; its status code and body
                // lines are checked next.
                response = new CameraResponse(request, null, 0, true, null, CancellationToken.None, true);

                // Failure is a non-200 status or a body containing the text Request failed.
                // Because the exception is thrown inside the try, the general catch below wraps it
                // again in a second SetDefaultCameraParameterException.
                if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
                {
                    throw new SetDefaultCameraParameterException(_conString);
                }

                // подтянем дефолтные значения ip, port, http_port, login и password
                ConString defValues = GetDefaultConnectOptions().DefaultConString;
                if (saveNetworkSettings)
                {
                    // The connection data is cloned before the credentials are overwritten, and
                    // the clone becomes _conString.
                    _conString = (ConString)_conString.Clone();
                    _conString.login = defValues.login;
                    _conString.password = defValues.password;
                }
                else
                {
                    // The whole default ConString replaces the connection data, including the
                    // main, HTTP and RTSP ports.
                    _conString = defValues;
                }

                // Both cached flags are updated: device info is marked not filled, and network
                // data stays marked filled only when it was kept.
                networkSettings.infoFilled = false;
                networkSettings.networkFilled = saveNetworkSettings;

                // Only a connected or reconnecting camera goes through the wait, with a window of
                // twice _rebootInterval; a 30-second interval gives 60 seconds.
                if (waitForAvialability && (status == ConStatus.Connected || status == ConStatus.Reconnect))
                {
                    // _needReboot is true only for the duration of this call and is cleared as
                    // soon as it returns.
                    _needReboot = true;
                    DisconnectAndStartWaitingForAvialability(new TimeSpan(_rebootInterval.Ticks * 2), ConnectInterval);
                    _needReboot = false;
                }
                else
                {
                    // Otherwise the camera is disconnected at once, with no wait.
                    Disconnect();
                }
            }
            catch (ThreadAbortException)
            {
                /*перевыбрасываем*/
            }
            catch (Exception ex)
            {
                // request is null when the failure happened before it was created.
                if (request != null)
                {
                    // Aborts the pending request, handing over the response if one was built.
                    request.Abort(response);
                }
                // The original exception becomes the inner exception, with the connection data as
                // it is after any change made above.
                throw new SetDefaultCameraParameterException(_conString, ex);
            }
        }

        /// <summary>
        /// Подключает камеру, проверяет настройки на камере
        /// </summary>
        public override HHERR_CODE Connect(ConString connectingParams)
        {
            //ic: проверка подключения
            if (connectingParams == null || string.IsNullOrEmpty(connectingParams.ip))
            {
                // Status is set to Disconnected before throwing, so a missing address also leaves
                // the camera marked disconnected.
                status = ConStatus.Disconnected;
                throw new ArgumentNullException("connectingParams");
            }
            // Connecting again with equal parameters while already connected only signals waiters
            // and reports success, with no network traffic.
            if (status == ConStatus.Connected && (_conString.Equals(connectingParams)))
            {
                awaitReconnectEvent.Set();
                return HHERR_CODE.HHERR_NOERROR;
            }

            //ic: разрешаем изменять конст. параметры, блокируем в случае перезагрузки камеры
            if (status == ConStatus.Rebooting)
            {
                // During a reboot nothing is executed; the flags record that a connect is still
                // needed and that the next one is a reconnect, and ERR_SDK_PARAM is returned.
                _needConnectFl = true;
                isReconnecting = true;
                return HHERR_CODE.ERR_SDK_PARAM;
            }

            //ic: объявление переходного состояния
            status = isReconnecting ? ConStatus.Reconnect : ConStatus.Connecting;
            // The new parameters are stored before any device access, so every check below talks
            // to the requested camera.
            conString = connectingParams;

            try
            {
                //ic: проверка доступности камеры
                if (!IsAccessibleCamera(true))
                {
                    // An unreachable camera returns SocketWriteErr with _needConnectFl set, and no
                    // exception is thrown.
                    _needConnectFl = true;
                    status = ConStatus.Disconnected;
                    return HHERR_CODE.HHERR_SocketWriteErr;
                }

                //ic: удаление конфига каналов, которые будут пересобираться в установщике
                if (profiles != null)
                {
                    // Current is cleared before the collection is dropped.
                    profiles.Current = null;
                    profiles = null;
                }

                // Reset so the cloud type is determined afresh for this connection.
                cloudType = CloudType.Unknown;

                // The cast requires GetSysConfig to return BSeriesSystemOptions; any other type
                // throws and is wrapped as a connection error.
                BSeriesSystemOptions sysConfig = (BSeriesSystemOptions)GetSysConfig();

                // The result is stored in a field as well as being used for the branch below.
                isNeedDeviceTypeChange = IsDeviceTypeChange(sysConfig);

                if (isNeedDeviceTypeChange)
                {
                    // A device type change ends Connect early either way: success marks Connected,
                    // failure Disconnected. Neither path runs FillCamInfoSlim, AlarmConnect or
                    // base.Connect, sets awaitReconnectEvent or clears the _need* flags.
                    if (PerformDeviceTypeChange(sysConfig))
                    {
                        status = ConStatus.Connected;
                        return HHERR_CODE.HHERR_NOERROR;
                    }
                    else
                    {
                        status = ConStatus.Disconnected;
                        return HHERR_CODE.ERR_SDK_PARAM;
                    }
                }
                else
                {
                    // Camera info is filled before the channel check below, which compares against
                    // channelNum.
                    FillCamInfoSlim();
                }

                // Channels are zero-based: with channelNum 2, channels 0 and 1 pass and channel 2
                // returns ERR_NOT_IMPL.
                if (_conString.channel >= channelNum)
                {
                    status = ConStatus.Disconnected;
                    return HHERR_CODE.ERR_NOT_IMPL;
                }

                // Alarm connection is set up before the base connect; a failure in either is
                // wrapped by the catch below.
                AlarmConnect();

                base.Connect(connectingParams);

                // Connected is set only after every step above has succeeded.
                status = ConStatus.Connected;
            }
            catch (ThreadAbortException)
            {
                /*перевыбрасываем*/
                return HHERR_CODE.ERR_SDK_PARAM;
            }
            catch (Exception ex)
            {
                // Any failure marks the camera disconnected with a connect still needed, and is
                // rethrown with the address and login.
                _needConnectFl = true;
                status = ConStatus.Disconnected;
                throw new CameraConnectionException(connectingParams.ip, connectingParams.login, ex);
            }

            // This success path and the already-connected return are the two places here that set
            // the event, releasing threads waiting in RebootDelay.
            awaitReconnectEvent.Set();
            // All pending-action flags are cleared, since the connection is now established.
            _needReconnect = false;
            _needReboot = false;
            _needConnectFl = false;

            return HHERR_CODE.HHERR_NOERROR;
        }

        /// <summary>
        /// Отключает камеру
        /// </summary>
        public override HHERR_CODE Disconnect()
        {
            try
            {
                // Each stage has its own try, so a failure in one is published and the later
                // stages still run; ordinary exceptions never escape Disconnect.
                base.Disconnect();

                // Incoming audio is stopped only when it is running, and outgoing talk audio the
                // same way.
                if (isAudioEnabled)
                {
                    StopAudio();
                }

                if (isTalkEnabled)
                {
                    StopOutAudio();
                }
            }
            catch (ThreadAbortException)
            {
                /*перевыбрасываем*/
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new CamDisconnectException(_conString, ex));
            }

            try
            {
                // The camera source is removed even if the base disconnect or audio stop failed.
                cameraSourceDelete();
            }
            catch (ThreadAbortException)
            {
                /*перевыбрасываем*/
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new CamDisconnectException(_conString, ex));
            }

            try
            {
                // Alarm disconnection runs last among the device-facing stages, mirroring
                // AlarmConnect in Connect.
                AlarmDisconnect();
            }
            catch (ThreadAbortException)
            {
                /*перевыбрасываем*/
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new CamDisconnectException(_conString, ex));
            }

            try
            {
                // The security level is reset, so it is determined again on the next connection.
                securityLevel = UserSecurityLevelType.Unknown;

                status = ConStatus.Disconnected;
            }
            catch (ThreadAbortException)
            {
                /*перевыбрасываем*/
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new CamDisconnectException(_conString, ex));
            }

            // The PTZ controller is dropped outside any try, after status is set to Disconnected.
            _ptzCtrl = null;

            // The result is HHERR_NOERROR whatever the stages above did.
            return HHERR_CODE.HHERR_NOERROR;
        }

        /// <summary>
        /// Производит горячую перезагрузку камеры 
        /// </summary>
        /// <param name="rebootInterval">Интервал ожидания после отправки команды перезагрузки.</param>
        /// <param name="connectInterval">Интервал ожидания после проверки видимости камеры.</param>
        /// <param name="sendRequestToDevice">Посылать ли запрос на камеру</param>
        /// <param name="waitForAvialability">Ожидать переподключения</param>
        public override void Reboot(TimeSpan rebootInterval, TimeSpan connectInterval, bool sendRequestToDevice = true, bool waitForAvialability = true)
        {
            // A second reboot request while one is in progress is ignored.
            if (status == ConStatus.Rebooting)
                return;
            // Captured before anything else so the branch below reflects the state at the moment
            // Reboot was called.
            bool isConnected = status == ConStatus.Connected;

            HttpWebRequest request = null;
            CameraResponse response = null;

            // With sendRequestToDevice false, no request is sent and only the local disconnect or
            // wait below runs.
            if (sendRequestToDevice)
            {
                try
                {
                    request = HttpSource.GetWebRequest(
                        string.Format("http://{0}/cgi-bin/{1}", _conString.HttpHost, "restart_cgi"),
                        _conString,
                        NetworkTimeouts,
                        true,
                        true,
                        WebRequestMethods.Http.Get
                        );
                    // Only an exception from the request counts as failure here; the response
                    // status and body are not examined.
                    response = new CameraResponse(request, null, 0, true, null, CancellationToken.None, true);
                }
                catch (ThreadAbortException)
                {
                    /*перевыбрасываем*/
                }
                catch (Exception ex)
                {
                    if (request != null)
                    {
                        request.Abort(response);
                    }
                    // The exception carries the connection data; isReconnecting and status are
                    // left unchanged on this path.
                    throw new CameraRebootException(_conString, ex);
                }
            }

            // isReconnecting is set on every path: connected with waitForAvialability false gives
            // false and leads to a plain Disconnect.
            isReconnecting = isConnected && waitForAvialability;

            if (isReconnecting)
            {
                DisconnectAndStartWaitingForAvialability(rebootInterval, connectInterval);
            }
            else
            {
                // A camera that was not connected is left as it is.
                if (isConnected)
                {
                    Disconnect();
                }
            }
        }

        /// <summary>
        ///   Создает копию камеры
        /// </summary>
        /// <returns>
        /// новый экземпляр объекта <see cref="CameraZenroRelSlim">CameraZenroRelSlim</see> являющийся точная копия существующего объекта.
        /// </returns>
        public override object Clone()
        {
            // Delegates to the copy constructor, passing this instance.
            return new CameraZenroRelSlim(this);
        }

    }
}
