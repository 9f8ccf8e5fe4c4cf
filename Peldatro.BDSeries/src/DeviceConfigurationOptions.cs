/*
 * Fetches a device's configuration page over HTTP once, keeps it as lines, and answers queries by
 * scanning those lines with start-anchored regular expressions. A stream type picks which
 * resolution select list to read; its option lines become MultyStreamDescriptionItem entries,
 * loaded lazily and replaced when the type changes. GetAvailableResolutionsDescription filters
 * those entries by a prefix of already chosen resolutions and returns the distinct next choices.
 * ResolutionDescription pairs a VideoResolution with an optional two-digit frame rate and compares
 * by name and rate.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using Peldatro.WebSourceView;
using VideoSource;
using VideoStream;
using Microsoft.ApplicationBlocks.ExceptionManagement;


namespace Peldatro.BDSeries
{
    [Serializable]
    public class DeviceConfigurationOptions
    {
        #region RegexFindTemplates
        /// <summary>
        /// Each pattern is anchored with ^, so a tag only counts when it starts a line of the page
        /// with no leading whitespace.
        /// </summary>
        static Regex singleMjpegStreamDescriptionInit = new Regex(@"^<select name=""reslist_single_mjpeg"">", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        static Regex singleH264StreamDescriptionInit = new Regex(@"^<select name=""reslist_single"">", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        static Regex dualStreamDescriptionInit = new Regex(@"^<select name=""reslist_dual"">", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        static Regex tripleStreamDescriptionInit = new Regex(@"^<select name=""reslist_triple"">", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        static Regex quadplexStreamDescriptionInit = new Regex(@"^<select name=""reslist_quadplex"">", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Matches one option line; the greedy description group runs from the opening tag to the
        /// last closing option tag on the line.
        /// </summary>
        static Regex multiStreamDescription = new Regex(@"^<option value=""\d+"">(?<description>(.*))</option>", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        static Regex fisheyeParam = new Regex(@"^<input type=""text"" name=""fisheye(.*)", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        //получаем <system value = { 0 или 1 },
        static Regex tvSystemParam = new Regex(@"^<input type=""text"" name=""ntsc_pal"" value=""(\d)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        
        #endregion
        /// <summary>
        /// Stays Undefined until set by a constructor or UpdateMultyStreamDescriptionsByStreamType;
        /// an undefined type yields an empty list and a published error.
        /// </summary>
        StreamType streamType = StreamType.Undefined;
        ConString conString;
        /// <summary>
        /// Page text split on '\n' with empty lines removed; null until a successful load, and
        /// every scanning member iterates it.
        /// </summary>
        string[] htmlPageStrings;
        List<MultyStreamDescriptionItem> multyStreamDescriptions;
        public List<MultyStreamDescriptionItem> MultyStreamDescriptions
        {
            get
            {
                // Loaded on first read; an empty result is still a non-null list, so it is not
                // reloaded.
                if (multyStreamDescriptions == null)
                {
                    UpdateMultyStreamDescriptionsByStreamType(streamType);
                }
                return multyStreamDescriptions;
            }
            set { multyStreamDescriptions = value; }
        }

        /// <summary>
        /// Reparses the cached page for the new type; no new HTTP request is made.
        /// </summary>
        public void UpdateMultyStreamDescriptionsByStreamType(StreamType type)
        {
            streamType = type;
            multyStreamDescriptions = GetResolutionsForStreamType(streamType);
        }

        /// <summary>
        /// Takes the digit from the first ntsc_pal input line; 0 when no such line is found.
        /// </summary>
        public int TvSystemIndex
        {
            get
            {
                int val = 0;
                Match m;
                foreach (string line in htmlPageStrings)
                {
                    m = tvSystemParam.Match(line);
                    if (m.Success && m.Groups.Count > 1 && m.Groups[1].Value.IsNotNullOrEmpty())
                    {
                        val = Convert.ToInt32(m.Groups[1].Value);
                        break;
                    }
                }
                return val;
            }
        }

        /// <summary>
        /// The page is loaded eagerly, and any failure is rethrown as
        /// DeviceConfigurationOptionsLoadException carrying the connection.
        /// </summary>
        public DeviceConfigurationOptions(ConString deviceConString)
        {
            conString = deviceConString;
            try
            {
                LoadHtmlPage();
            }
            catch(Exception e)
            {
                throw new DeviceConfigurationOptionsLoadException(deviceConString, e);
            }
            
        }

        /// <summary>
        /// The type is set after loading; resolutions are still read only on first access.
        /// </summary>
        public DeviceConfigurationOptions(ConString deviceConString, StreamType type):this(deviceConString)
        {
            streamType = type;
        }

        public void LoadHtmlPage()
        {
            HttpWebRequest webRequest = null;
            try
            {
                // Requests /cgi-bin/ret.cgi on the connection's host.
                webRequest = HttpSource.GetWebRequest(String.Format("http://{0}/cgi-bin/ret.cgi", conString.Host), conString, true);
                using (HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse())
                {
                    // A non-OK status or a null stream leaves htmlPageStrings unchanged, with no
                    // error raised.
                    if (webResponse.StatusCode == HttpStatusCode.OK)
                    {
                        using (Stream receiveStream = webResponse.GetResponseStream())
                        {
                            if (receiveStream != null)
                            {
                                using (StreamReader readStream = new StreamReader(receiveStream, Encoding.Default))
                                {
                                    string pageBody = readStream.ReadToEnd();
                                    // Lines ending in \r\n keep the \r; the regexes are anchored
                                    // only at the start, so matching is unaffected.
                                    htmlPageStrings = pageBody.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // Aborting in finally releases the request whether or not reading succeeded.
                if (webRequest != null) webRequest.Abort();
            }
        }

        List<MultyStreamDescriptionItem> GetResolutionsForStreamType(StreamType type)
        {
            List<MultyStreamDescriptionItem> resOptionsList = new List<MultyStreamDescriptionItem>();
            switch (type)
            {
                case StreamType.SingleMjpeg:
                    resOptionsList = GetResolutionsForRegex(singleMjpegStreamDescriptionInit);
                    break;
                case StreamType.SingleH264:
                    resOptionsList = GetResolutionsForRegex(singleH264StreamDescriptionInit);
                    break;
                case StreamType.Dual:
                    resOptionsList = GetResolutionsForRegex(dualStreamDescriptionInit);
                    break;
                case StreamType.Triple:
                    resOptionsList = GetResolutionsForRegex(tripleStreamDescriptionInit);
                    break;
                case StreamType.Quadplex:
                    resOptionsList = GetResolutionsForRegex(quadplexStreamDescriptionInit);
                    break;
                // Unhandled types are published rather than thrown, and the empty list is
                // returned.
                default:
                    ExceptionManager.Publish(new ResolutionsListLoadException(conString, type.ToString()));                                        
                    break;
            }
            return resOptionsList;
        }

        /// <summary>
        /// Skips lines until the first one matching the start pattern, then reads consecutive
        /// option lines and stops at the first line that is not one; e.g. a select line, two
        /// options and a closing tag give two items. No start line, or a start line at the end of
        /// the page, gives an empty list.
        /// </summary>
        List<MultyStreamDescriptionItem> GetResolutionsForRegex(Regex streamTypeReg)
        {
            List<MultyStreamDescriptionItem> resList = new List<MultyStreamDescriptionItem>();
            bool find = false;
            Match m;
            foreach (string line in htmlPageStrings)
            {
                if (!find)//Ищем строку с описанием resolution options
                {
                   find = streamTypeReg.IsMatch(line);
                   continue;
                }
                //Дальнейшие строки с описаниями должны появляться в следующих линиях
                m = multiStreamDescription.Match(line);
                if (!m.Success)
                    break;
                else
                {
                    // Descriptions one character long or shorter are skipped.
                    if (m.Groups["description"].Value.Length > 1)
                        resList.Add(new MultyStreamDescriptionItem(m.Groups["description"].Value));
                }
            }
            return resList;
        }

        /// <summary>
        /// Compares each item's entries position by position with the selected strings through
        /// ToString; an item matching every selected position contributes its entry at index
        /// selectedResolutions.Count, once. E.g. selected [A] and item entries [A, B] add B; an
        /// empty selection yields each item's first entry.
        /// </summary>
        public List<ResolutionDescription> GetAvailableResolutionsDescription(List<string> selectedResolutions)
        {
            int countMatch = 0;
            List<ResolutionDescription> resDescList = new List<ResolutionDescription>();
            foreach (MultyStreamDescriptionItem mDesc in MultyStreamDescriptions)
            {
                #region Проверка соотвествия выбранных разрешений
                countMatch = 0;
                for (int i = 0; i < selectedResolutions.Count; i++)
                {
                    if (mDesc.resolutionDescriptions[i].ToString() == selectedResolutions[i])
                    {
                        countMatch++;
                    }
                }
                #endregion

                if (countMatch == selectedResolutions.Count)
                {
                    ResolutionDescription desc = mDesc.resolutionDescriptions[selectedResolutions.Count];
                    // Contains uses the overridden Equals, so duplicates are judged by resolution
                    // name and frame rate.
                    if (!resDescList.Contains(desc))
                    {
                        resDescList.Add(desc);
                    }
                }
            }
            return resDescList;
        }
    }

    /// <summary>
    /// Equality, hash code and ToString all build on the resolution name plus the frame rate.
    /// </summary>
    [Serializable]
    public class ResolutionDescription
    {
        /// <summary>
        /// Remains 0 when the description has no rate or names an unknown resolution.
        /// </summary>
        public int FrameRate;
        VideoResolution resolution;

        public string Representation
        {
            get { return resolution.Representation; }
        }

        public string ResolutionName
        {
            get 
            {
                return VideoResolution.GetNameByResolution(resolution);
            }
        }

        public ResolutionDescription(string description)
        {
            resolution = VideoResolution.GetResolutionByName(description);
            //неизвестное разрешение. обходим может быть это camera-specified разрешение
            if (resolution == null)
            {
                // An unknown name becomes a custom resolution, and FrameRate stays 0.
                resolution = new VideoResolution(description);
                return;
            }
            // When the found resolution's name differs from the description, the last two
            // characters are read as the frame rate, e.g. a description ending in "25" gives 25;
            // non-digits there make Convert.ToInt32 throw.
            if (ResolutionName != description)
            {
                FrameRate = Convert.ToInt32(description.Substring(description.Length - 2, 2));
            }
        }
        /// <summary>
        /// The name followed by the rate when it is positive; this is the string
        /// GetAvailableResolutionsDescription compares.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}{1}", ResolutionName, (FrameRate > 0) ? FrameRate.ToString() : "");
        }

        public static bool operator ==(ResolutionDescription left, ResolutionDescription right)
        {
            // Two nulls are equal, and a null never equals an instance.
            if (object.Equals(left, null) || object.Equals(right, null)) return object.Equals(left, right);
            return left.ResolutionName == right.ResolutionName && left.FrameRate == right.FrameRate;
        }
        public static bool operator !=(ResolutionDescription left, ResolutionDescription right)
        {
            return (left == right).Not();
        }
        /// <summary>
        /// Built from the same two values that == compares, so equal instances hash equally.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ResolutionName.GetHashCode() ^ this.FrameRate.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (obj is ResolutionDescription)
                return this == (ResolutionDescription)obj;
            // Any other type falls back to reference equality, which is false for an object of a
            // different type.
            return base.Equals(obj);
        }
    }
}
