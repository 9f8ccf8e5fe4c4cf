/*
 * Fetches the camera's /cgi-bin/ret.cgi page once, at construction, and keeps it as separate
 * lines. From those lines it builds, for each stream type, the list of allowed resolution
 * combinations: the option rows that follow a matching select header. GetResolutionsForStreamType
 * keeps the landscape lists in rCache, while the portrait property parses the rotated lists again
 * on every read. UpdateAvailableResolutions goes through the enabled profiles in order, and each
 * profile's choices are narrowed by the resolutions already picked for the profiles before it. The
 * checkMjpeg flag filters combinations by size, so the cache is cleared whenever that flag
 * changes.
 */
namespace Peldatro.BDSeries
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Net;

    using Microsoft.ApplicationBlocks.ExceptionManagement;

    using Peldatro.Camera;
    using Peldatro.WebSourceView;
    using VideoSource;
    using Peldatro.AudioVideoFormats;

    //Тут:
    //1. Кеширование разрешений (кеш - словарь по StreamType)
    //3. Класс базируется на JPEG и H264 профилях, если будут поддерживаться еще форматы то они будут в другом

    /// <summary>
    /// класс описывает множество разрешений для одной девайс модели с помощью этих комбинаций потом будем описывать разрешения для всех профилей
    /// </summary>
    [Serializable()]
    public class ResolutionCombinations : AbstractResolutionCombinations
    {
        /// <summary>
        /// Host of the device connection, kept only so that the errors published for unsupported
        /// stream types can name the camera.
        /// </summary>
        private readonly string conStrHost;
        /// <summary>
        /// конструктор для инициализации разрешений для Mediacenter 5 - 4, лучше использовать GetDeviceResolutionCombinations() - это фабричный метод из класса DeviceResolutionSetups
        /// </summary>
        /// <param name="model">Модель девайса</param>
        /// <param name="tvSystem">ТВ система</param>
        public ResolutionCombinations(DeviceProfiles profiles, ConString deviceConString, FirmwareVersion fwVersion, string model, TVSystem tvSystem, string tvSystemStr, IRequestTimeout requestTimeout, StreamType type)
            : base(requestTimeout, fwVersion, type, tvSystem, tvSystemStr, model)
        {
            // Only the first profile's maximum bitrate is used, and the profile collection must
            // not be empty or this indexing throws.
            this.maxBitrate = profiles[0].MaxBitrate;
            this.conStrHost = deviceConString.Host;
            // Loading happens in the constructor because every parse reads htmlPageStrings; a
            // failed load makes the constructor throw DeviceConfigurationOptionsLoadException.
            this.LoadHtmlPage(deviceConString);
        }

        #region MultyStreamDescriptions
        /// <summary>
        /// Portrait lists come from the "_rotate" select headers; SingleMjpeg shares the
        /// single-stream rotated header with SingleH264, because no MJPEG-specific rotated header
        /// is defined.
        /// </summary>
        public override List<MultyStreamDescriptionItem> MultyStreamDescriptionsPortrate
        {
            get
            {
                // The header regex selects which section of the page is parsed; the option rows
                // themselves are read the same way for every stream type.
                Regex streamTypeReg = null;
                switch (this.streamType)
                {
                    case StreamType.SingleMjpeg:
                    case StreamType.SingleH264:
                        streamTypeReg = singleH264StreamDescriptionInitRotate;
                        break;
                    case StreamType.Dual:
                        streamTypeReg = dualStreamDescriptionInitRotate;
                        break;
                    case StreamType.Triple:
                        streamTypeReg = tripleStreamDescriptionInitRotate;
                        break;
                    case StreamType.Quadplex:
                        streamTypeReg = quadplexStreamDescriptionInitRotate;
                        break;
                    default:
                        // An unknown stream type is reported through ExceptionManager and yields
                        // null rather than throwing, so callers must handle a null list.
                        ExceptionManager.Publish(new ResolutionsListLoadException(this.conStrHost, streamType.ToString()));
                        return null;
                }

                // Nothing is cached here, so each read scans the page again and applies the
                // current checkMjpeg filter.
                return this.GetResolutionsForRegex(streamTypeReg);
            }
        }

        //Кеширование разрешений. Кеш с ключом по типу потока.
        private Dictionary<StreamType, List<MultyStreamDescriptionItem>> rCache = new Dictionary<StreamType, List<MultyStreamDescriptionItem>>();
        #endregion

        /// <summary>
        /// Получение списка возможных разрашений для одного или двух потоков
        /// </summary>
        /// <param name="selectedResolutions">выбранные разрешения</param>
        /// <returns></returns>
        public override List<BDSeriesVideoResolutionFps> GetAvailableResolutions(List<string> selectedResolutions)
        {
            // A combination qualifies when its first N entries match, by name and in order, the N
            // selected resolutions; its entry at index N is then offered for the next stream. For
            // example, with selected ["1920x1080,30"] and a combination 1920x1080,30:640x480,30,
            // the entry 640x480,30 is added. An empty selection lets every combination qualify and
            // offers each one's first entry.
            var rowCounter = 0;
            List<BDSeriesVideoResolutionFps> result = new List<BDSeriesVideoResolutionFps>();
            //пробегаемся по всем комбинациям разрешений
            foreach (var item in this.MultyStreamDescriptions)
            {
                // The counter is reset for each combination, so matches from one combination never
                // carry over to the next.
                rowCounter = 0;
                //пробегаемся по выбранным разрешениям и проверяем совпадает ли какая-то часть комбинации разрешений с входящими
                for (int j = 0; j < selectedResolutions.Count; j++)
                {
                    if (item.ResolutionDescriptions[j].Name == selectedResolutions[j])
                    {
                        rowCounter++;
                    }
                }
                //если совпадает так что выбранные нам резы есть в одной из комбинаций берем по индексу - равному номеру ресы которую нам необходимо установить (всегда последний элемент ResolutionDescription) из комбинации значения и добавляем в результирующий список
                if (rowCounter == selectedResolutions.Count)
                {
                    // Every combination must hold at least N+1 entries, or this indexing throws;
                    // Contains below keeps each offered resolution only once.
                    BDSeriesVideoResolutionFps ResolutionDescription = item.ResolutionDescriptions[selectedResolutions.Count];
                    if (!result.Contains(ResolutionDescription))
                    {
                        result.Add(ResolutionDescription);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Обновление списка доступных разрешений
        /// </summary>
        /// <param name="profilesToUpdate"></param>
        /// <returns></returns>
        public override bool UpdateAvailableResolutions(IEnumerable<VideoProfileInfo> profilesToUpdate)
        {
            // Every profile must be a BDProfileInfo, or Cast throws InvalidCastException when
            // ToList enumerates it.
            List<BDProfileInfo> profiles = profilesToUpdate.Cast<BDProfileInfo>().ToList();
            // Only the last profile decides MJPEG filtering: when it is enabled and MJPEG, parsing
            // keeps only combinations whose final resolution fits within mjpegLimit.
            bool newCheckMjpeg = profiles[profiles.Count - 1].IsEnable && profiles[profiles.Count - 1].VideoFormat == Peldatro.AudioVideoFormats.StreamFormat.MJPEG;
            // The cached lists were filtered under the old flag, so they are dropped when it
            // flips; otherwise stale lists would keep or hide oversized combinations.
            if (newCheckMjpeg != checkMjpeg)
            {
                rCache.Clear();
            }
            checkMjpeg = newCheckMjpeg;

            // The stream type is derived from the whole profile set, and the combinations are
            // refreshed for it before the loop asks for available resolutions.
            StreamType streamType = BDProfileInfo.GetAvailableStreamType(profiles);
            UpdateMultyStreamDescriptionsByStreamType(streamType);
            bool lastResolutionChanged = false;

            // The list grows as enabled profiles are processed, so the k-th enabled profile sees
            // only resolutions that fit with those chosen for the earlier enabled ones; disabled
            // profiles add nothing.
            List<string> selectedResolutions = new List<string>();
            // Если разрешение инвалидно или равно 0 то берем и присваиваем разрешение (первый элемент коллекции)
            foreach (BDProfileInfo profile in profiles)
            {
                if (profile.IsEnable)
                {
                    List<BDSeriesVideoResolutionFps> availableResolutions = this.GetAvailableResolutions(selectedResolutions);

                    this.UpdateMaxFrameRate(profile, availableResolutions);

                    // Model-specific trimming applies when the tv system string contains "wdr" and
                    // any enabled profile is MJPEG. In that case, profile Index 1 loses its first
                    // entry when three profiles are enabled, and its first three entries when four
                    // are enabled.
                    if (this.deviceModel.Contains("BD3270RVZX") && this.tvSystemStr != null && this.tvSystemStr.Contains("wdr"))
                    {
                        bool hasMjpegProfile = profiles.Any(x => x.VideoFormat == Peldatro.AudioVideoFormats.StreamFormat.MJPEG && x.IsEnable);
                        if (hasMjpegProfile)
                        {
                            var countOfEnProfiles = profiles.Count(x => x.IsEnable);
                            if (profile.Index == 1 && countOfEnProfiles == 3)
                            {
                                availableResolutions.RemoveAt(0);
                            }
                            else if (profile.Index == 1 && countOfEnProfiles == 4)
                            {
                                availableResolutions.RemoveRange(0, 3);
                            }
                        }
                    }

                    // The profile stores the list under its base resolution type, and MaxFramerate
                    // is computed from the profile after that list is in place.
                    profile.AvailableResolutions = availableResolutions.Cast<Peldatro.AudioVideoFormats.VideoResolution>().ToList();
                    profile.MaxFramerate = this.UpdateMaxFrameRate(profile);
                    // When the current resolution is not offered, or its maximum frame rate comes
                    // out as zero, a replacement is chosen. The replacement is an offered entry
                    // equal to the current one with the same fps-limited flag, or failing that the
                    // first offered entry; First throws if nothing is offered.
                    if (!availableResolutions.Any(r => r == (BDSeriesVideoResolutionFps)profile.Resolution)
                        || profile.MaxFramerate == 0)
                    {
                        //профиль содержит не подходящие значения - выбираем любые подходящие
                        profile.Resolution = availableResolutions.FirstOrDefault(r => r == profile.Resolution
                                                                                        && r.IsFpsLimitedResolution == ((BDSeriesVideoResolutionFps)(object)profile.Resolution).IsFpsLimitedResolution)
                                                                                            ?? profile.AvailableResolutions.First();
                        // The maximum frame rate is recomputed for the replacement, and the frame
                        // rate is set to that maximum.
                        profile.MaxFramerate = this.UpdateMaxFrameRate(profile);
                        profile.FrameRate = profile.MaxFramerate;
                        // This flag stays true once any profile's resolution is replaced, and it
                        // is the method's return value.
                        lastResolutionChanged = true;
                    }
                    else
                    {
                        // если разрешение в профиле выставлено правильное, меняем ему fps на максимальный
                        Peldatro.AudioVideoFormats.VideoResolution res = profile.Resolution;
                        // Only BDSeriesVideoResolutionFps values carry a frame-rate
                        // representation; other resolution types are left unchanged.
                        BDSeriesVideoResolutionFps tempRes = res as BDSeriesVideoResolutionFps;
                        if (tempRes != null)
                        {
                            // The representation is refreshed with the profile's maximum frame
                            // rate when the resolution has no maximum rate, or when its text
                            // differs from the matching offered entry.
                            if (tempRes.MaxFrameRate == 0 || profile.AvailableResolutions.FirstOrDefault(x => x == tempRes).Representation != tempRes.Representation)
                            {
                                tempRes.UpdateRepresentation(profile.MaxFramerate);
                            }
                        }
                    }

                    // This name is what GetAvailableResolutions compares against combination
                    // entries for the profiles that follow.
                    selectedResolutions.Add(profile.ResolutionDescription);
                }
            }
            // It returns false when every enabled profile kept its resolution, including when no
            // profile is enabled.
            return lastResolutionChanged;
        }



        /// <summary>
        /// Сброс порфиля к значению по-умолчанию
        /// </summary>
        /// <param name="profilesToReset"></param>
        public override void ResetToDefault(IEnumerable<VideoProfileInfo> profilesToReset)
        {
            //переводим на ввод значения по умолчанию
            SetDefaultValues(profilesToReset.Cast<BDProfileInfo>().ToList(), XmlParser.Instance.GetXmlNode(this.fwVersion, this.deviceModel, XmlRequests.ProfileDefaultSettings));
        }

        #region Загрузка html страницы для необходимой версии прошивки и заполнение необходимых лайнов
        /// <summary>
        /// Загрузка html страницы для необходимой версии прошивки и заполнение необходимых лайнов
        /// </summary>
        /// <param name="conString"></param>
        public void LoadHtmlPage(ConString conString)
        {
            // The request is declared outside try so that finally can abort it on success and on
            // failure alike.
            Dictionary<string, string> httpAuthParameters = new Dictionary<string, string>();
            HttpWebRequest getAvailResolution = null;
            try
            {
                // Authentication parameters are looked up per HTTP host; null means none are
                // cached, and that fact is passed on to GetWebRequest as its last argument.
                httpAuthParameters = Peldatro.Net.AuthenticationCache.Instance.GetAuthParameters(conString.HttpHost);
                // адрес, по которому обращаемся для получения информации о состоянии BD/H видеокамеры
                getAvailResolution = HttpSource.GetWebRequest(string.Format("http://{0}/cgi-bin/ret.cgi", conString.Host), conString, requestTimeout, true, httpAuthParameters == null);
                // With cached parameters, the Authorization header is built for this path and
                // request method and sent with the first request, but only when it is non-empty.
                if (httpAuthParameters != null)
                {
                    string authHeaderValue = Peldatro.Net.HttpAuthentication.GetAuthorizationHeadValue(httpAuthParameters, conString, "/cgi-bin/ret.cgi", getAvailResolution.Method);
                    if (!String.IsNullOrEmpty(authHeaderValue))
                    {
                        getAvailResolution.Headers.Add("Authorization", authHeaderValue);
                    }
                }

                // If the status is not OK or the stream is null, htmlPageStrings is left
                // unassigned.
                using (HttpWebResponse response = (HttpWebResponse)getAvailResolution.GetResponse())
                {
                    // если ответ получен
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        using (Stream receiveStream = response.GetResponseStream())
                        {
                            if (receiveStream != null)
                            {
                                // Encoding.Default decodes the page with the system's default ANSI
                                // code page.
                                using (StreamReader readStream = new StreamReader(receiveStream, Encoding.Default))
                                {
                                    string pageHtml = readStream.ReadToEnd();
                                    // Splitting on '\n' drops empty lines, but a trailing '\r' may
                                    // remain; the section regexes are anchored with ^, so each tag
                                    // must start its line.
                                    htmlPageStrings = pageHtml.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, whether network, authentication or reading, surfaces as one
                // exception type carrying the connection string.
                throw new DeviceConfigurationOptionsLoadException(conString, ex);
            }
            finally
            {
                if (getAvailResolution != null)
                {
                    // The request is aborted in every case, which releases its connection even
                    // after a successful read.
                    getAvailResolution.Abort();
                }
            }
        }
        #endregion

        /// <summary>
        /// Получение комбинаций разрешения для необходимого типа потока (одного или двух)
        /// </summary>
        /// <param name="type">тип потока</param>
        /// <returns></returns>
        protected override List<MultyStreamDescriptionItem> GetResolutionsForStreamType(StreamType type)
        {
            // A cache hit returns the same list instance, so changes a caller makes to it also
            // change the cache.
            if (rCache.ContainsKey(type))
            {
                return rCache[type];
            }

            Regex streamTypeReg = null;
            switch (type)
            {
                // SingleMjpeg falls back to the single H264 section when no MJPEG combinations are
                // found; this branch returns before caching, so it is parsed on every call.
                case StreamType.SingleMjpeg:
                    var resluts = this.GetResolutionsForRegex(singleMjpegStreamDescriptionInit);
                    if (resluts.Count == 0)
                    {
                        resluts = this.GetResolutionsForRegex(singleH264StreamDescriptionInit);
                    }
                    return resluts;
                case StreamType.SingleH264:
                    streamTypeReg = singleH264StreamDescriptionInit;
                    break;
                case StreamType.Dual:
                    streamTypeReg = dualStreamDescriptionInit;
                    break;
                case StreamType.Triple:
                    streamTypeReg = tripleStreamDescriptionInit;
                    break;
                case StreamType.Quadplex:
                    streamTypeReg = quadplexStreamDescriptionInit;
                    break;
                default:
                    // An unknown type publishes an error and returns null without caching
                    // anything.
                    ExceptionManager.Publish(new ResolutionsListLoadException(this.conStrHost, type.ToString()));
                    return null;
            }

            var ret = this.GetResolutionsForRegex(streamTypeReg);
            // Add is reached only after the ContainsKey miss above, so it cannot meet a duplicate
            // key.
            this.rCache.Add(type, ret);
            return ret;
        }

        /// <summary>
        /// Scans the lines in two phases: it skips lines until the header regex matches, then reads
        /// option rows. The first line that is not an option row ends the section, so only the
        /// first matching section is used.
        /// </summary>
        private List<MultyStreamDescriptionItem> GetResolutionsForRegex(Regex streamTypeReg)
        {
            List<MultyStreamDescriptionItem> result = new List<MultyStreamDescriptionItem>();
            bool isMultiReslList = false;
            // текст для названия может быть с таким же лейаутом
            foreach (string item in this.htmlPageStrings)
            {
                if (!isMultiReslList)
                {
                    isMultiReslList = streamTypeReg.IsMatch(item);
                }
                else
                {
                    try
                    {
                        Match m = multiStreamDescription.Match(item);
                        if (!m.Success)
                        {
                            break;
                        }

                        // Match finds only the first run of commas. A description is kept when it
                        // is longer than one character and that run is shorter than two commas:
                        // "720x576,50.0:640x480,60.0" has a first run of 1 and is kept, while
                        // "720x576,,50" has a run of 2 and is skipped.
                        Regex argumentCountReg = new Regex("[,]+");
                        //Защита от схлопывания режимов
                        if (m.Groups["description"].Value.Length > 1 && argumentCountReg.Match(m.Groups["description"].Value).Length < 2)
                        {
                            // If an option row cannot be parsed, the exception is published and
                            // the row is skipped; scanning continues with the next line.
                            MultyStreamDescriptionItem currentResolutionDescription = new MultyStreamDescriptionItem(m.Groups["description"].Value, this.tvSystem);
                            if (this.checkMjpeg)
                            {
                                // With MJPEG filtering on, only the combination's last resolution
                                // is checked, and both its width and height must be at most
                                // mjpegLimit.
                                var resf = currentResolutionDescription.ResolutionDescriptions.Last();
                                if (resf.Width <= mjpegLimit && resf.Height <= mjpegLimit)
                                {
                                    result.Add(currentResolutionDescription);
                                }
                            }
                            else
                            {
                                result.Add(currentResolutionDescription);
                            }
                        }
                    }
                    catch (Exception ex) { ExceptionManager.Publish(ex); }
                }
            }

            return result;
        }

        /// <summary>
        /// компиляция регулярного выражения на первые слова в разделе
        /// (например '<select name="reslist_dual">' - для интересов две видеопотока данных
        /// - из этого раздела вырезаем необходимые нам комбинации разрешений)
        /// </summary>
        private static Regex singleMjpegStreamDescriptionInit = new Regex(@"^<select name=""reslist_single_mjpeg"">", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Every header pattern is case-insensitive and anchored to the start of a line, and each
        /// one selects the section for one stream count.
        /// </summary>
        private static Regex singleH264StreamDescriptionInit = new Regex(@"^<select name=""reslist_single"">", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static Regex dualStreamDescriptionInit = new Regex(@"^<select name=""reslist_dual"">", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static Regex tripleStreamDescriptionInit = new Regex(@"^<select name=""reslist_triple"">", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static Regex quadplexStreamDescriptionInit = new Regex(@"^<select name=""reslist_quadplex"">", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// компиляция регулярного выражения на описание компбинации из двух потоков в разделе        
        /// (например '<option value="0">720x576,50.0:640x480,60.0</option>' - для интересов две видеопотока данных
        ///     0-й элемент val="0" - проиндексированная комбинация разрешений
        ///     1-й элемент - первый видеопроток разрешение 720x576,50.0
        ///     2-й элемент - второй видеопроток разрешение 640x480,60.0
        ///     таким образом - выделяем для 720x576 с частотой кадров 50 герц из 640х480 с частотой кадров 60 герц)        
        /// </summary>
        private static Regex multiStreamDescription = new Regex(@"^<option value=""\d+"">(?<description>(.*))</option>", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// These rotated headers are read only by MultyStreamDescriptionsPortrate and are never
        /// cached.
        /// </summary>
        private static Regex singleH264StreamDescriptionInitRotate = new Regex(@"^<select name=""reslist_single_rotate"">", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static Regex dualStreamDescriptionInitRotate = new Regex(@"^<select name=""reslist_dual_rotate"">", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static Regex tripleStreamDescriptionInitRotate = new Regex(@"^<select name=""reslist_triple_rotate"">", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static Regex quadplexStreamDescriptionInitRotate = new Regex(@"^<select name=""reslist_quadplex_rotate"">", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Filled by LoadHtmlPage with the page split into lines; every parse reads from it.
        /// </summary>
        private string[] htmlPageStrings;
        /// <summary>
        /// Set by UpdateAvailableResolutions, and false until that method first runs, so the lists
        /// parsed before then are not size-filtered.
        /// </summary>
        private bool checkMjpeg;
    }
}
