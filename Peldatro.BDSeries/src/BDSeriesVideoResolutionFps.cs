/*
 * Models a video resolution that may also carry a frame-rate cap, and converts between three text
 * forms: short names such as "1080p30" or "d125", compact "WxH" strings, and a "WxH (F)"
 * representation. Setting Representation clears the cached Name and the frame rate, then parses
 * the text again, while Name is rebuilt lazily from that text. GetResolutionFpsByName turns a name
 * into an instance, and GetNameByResolutionFps maps an instance back to a name. RemoveFromXname
 * and RemoveFpsFromName strip the frame-rate part back out of those strings.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Peldatro.AudioVideoFormats;

namespace Peldatro.BDSeries
{
    [Serializable]
    public class BDSeriesVideoResolutionFps : VideoResolution
    {
		/// <summary>
		/// Prefix table for RemoveFpsFromName. No entry is a prefix of another, so any name starts
		/// with at most one entry and SingleOrDefault finds a single match or none.
		/// </summary>
		private static readonly string[] names = new[] { "5m", "3m", "1080p", "720p", "d1", "hd1", "uxga", "sxga", "xga", "quadvga", "svga", "qvga", "vga", "qcif", "cif" };

		/// <summary>
		/// Keys shared by both lookups. GetResolutionFpsByName matches them with Contains, so the
		/// order of its checks, not the order here, decides which key wins.
		/// </summary>
		private const string m5 = "5m";
		private const string m3 = "3m";
        private const string p1080 = "1080p";
		private const string p720 = "720p";
		private const string d1 = "d1";
		private const string hd1 = "hd1";
		private const string uxga = "uxga";
		private const string sxga = "sxga";
		private const string xga = "xga";
		private const string quadvga = "quadvga";
		private const string svga = "svga";
		private const string qvga = "qvga";
		private const string vga = "vga";
		private const string qcif = "qcif";
		private const string cif = "cif";

		/// <summary>
		/// Matches a lowercase letter followed by exactly two digits at the end, e.g. "1080p30" (p,
		/// 3, 0). Because the letter test is case-sensitive, "D1P30" does not match.
		/// </summary>
		private static Regex fpsRegex = new Regex(@"\S*[a-z][0-9][0-9]$");
        /// <summary>
        /// Matches digits, an "x", then digits anywhere in the string, e.g. "1920x1080". It is not
        /// anchored, so surrounding text does not stop a match.
        /// </summary>
        private static Regex resolutionRegex = new Regex(@"[0-9]*[0-9]x[0-9]*[0-9]");

		private string name;

        #region Properties

        public override string Representation
        {
            get => representation;
            set
            {
                // Assigning the same text again skips the reset, so the cached name and the frame
                // rate are kept.
                if (representation != value)
                {
                    representation = value;
                    name = null; // сбрасываем имя резолюции
                    // The frame rate is zeroed before parsing, so text without a " (F)" suffix
                    // ends up with MaxFrameRate 0 and does not keep the old value.
                    this.MaxFrameRate = 0;
                    ParseRepresentation();
                }
            }
        }

        public string Name
        {
            get
            {
                if (name == null)
                {
                    // Cached until Representation or CopyValues sets it back to null.
                    name = GetNameByResolutionFps(this);
                }
                return name;
            }
        }

        public bool IsFpsLimitedResolution { get; private set; }

        public int MaxFrameRate { get; private set; }

        #endregion

        #region Constructors

        public BDSeriesVideoResolutionFps()
		{
		}

        /// <summary>
        /// Copies only the size; the frame rate stays 0 and IsFpsLimitedResolution stays false.
        /// </summary>
        public BDSeriesVideoResolutionFps(VideoResolution res) : base(res.Width, res.Height)
        {
        }

        public BDSeriesVideoResolutionFps(int width, int height, string fps = "") : base(width, height)
        {
            // A frame rate that does not parse as an int is ignored entirely. For example, (1920,
            // 1080, "30") gives MaxFrameRate 30 and appends " (30)" to the representation.
            if (!string.IsNullOrEmpty(fps))
            {
                if (int.TryParse(fps, out int framerate))
                {
                    this.MaxFrameRate = framerate;
                    this.representation += " (" + fps + ")";
                    IsFpsLimitedResolution = true;
                }
            }
        }

        // Для MJPEG-профилей. На вебе при MJPEG-кодеке указывается FPS=0
        public BDSeriesVideoResolutionFps(string name, string fps = "") : base(name)
        {
            // The fps text is appended as given and never parsed, so MaxFrameRate and
            // IsFpsLimitedResolution keep their defaults. With fps "0" the representation gains
            // "(", so the name goes through the known-size table but gets no numeric suffix.
            if (!string.IsNullOrEmpty(fps))
            {
                this.representation += " (" + fps + ")";
            }
            this.name = GetNameByResolutionFps(this);
        }

		#endregion

		#region Static methods

		/// <summary>
		/// Returns true when the name ends in a letter plus two digits, ends in "(dd)", is a
		/// four-character "d1.." or five-character "hd1.." name, or has an "x" followed by at least
		/// five digits that end the string, e.g. "1920x108030". A plain "1920x1080" has only four
		/// digits after the x and returns false.
		/// </summary>
		public static bool IsFpsExist(string name)
		{
            // "5m5", "5m3", "1080p30", "1080p12","720p30","720p12","D1P30","d1p30","hd1p30", "uxga", "sxga", "xga", "quadvga", "svga", "qvga", "vga", "qcif", "cif"
			if (fpsRegex.Match(name).Success || new Regex(@"[(][0-9][0-9][)]$").Match(name).Success
				|| name.Length == 4 && name.StartsWith(d1)
				|| name.Length == 5 && name.StartsWith(hd1)
                || new Regex(@"x[0-9]{3,4}[0-9]{2,2}$").Match(name).Success)
			{
				return true;
			}
			return false;
		}

        public static bool IsXFormatResolution(string representation)
        {
            // Any "WxH" run inside the text is enough, e.g. "abc640x480" also returns true.
            return resolutionRegex.Match(representation).Success;
        }

		#endregion

		/// <summary>
		/// Expects "WxH" or "WxH (F)" and uses the first "x", the first space and the first ")".
		/// For "1920x1080 (30)": x is at 4, so width is 1920; the space is at 9, so height is the
		/// four characters from 5, which is 1080; the frame rate is read from 11 up to ")" at 13,
		/// giving 30. Text without an "x" changes nothing.
		/// </summary>
		protected override void ParseRepresentation()
        {
            if (representation == null)
            {
                return;
            }
            try
            {
                var xIndex = representation.IndexOf("x");
                var brcIndex = representation.IndexOf(" ");
                if (xIndex != -1)
                {
                    width = Convert.ToInt32(representation.Substring(0, xIndex));
                    if (brcIndex != -1)
                    {
                        height = Convert.ToInt32(representation.Substring(xIndex + 1, brcIndex - xIndex - 1));
                        MaxFrameRate = Convert.ToInt32(representation.Substring(brcIndex + 2, representation.IndexOf(')') - (brcIndex + 2)));
                    }
                    else
                    {
                        height = Convert.ToInt32(representation.Substring(xIndex + 1));
                    }
                }
            }
            catch (Exception ex)
            {
                if (representation == null)
                {
                    representation = "null";
                }
                // Any conversion or substring failure is rethrown wrapped with the offending text.
                throw new ParseResolutionException(representation, ex);
            }
        }

        public override void CopyValues(VideoResolution resolution)
        {
            if (resolution != null)
            {
                width = resolution.Width;
                height = resolution.Height;
                name = null;
                // Copying from a plain VideoResolution keeps this object's current frame rate.
                // IsFpsLimitedResolution is never copied.
                if (resolution is BDSeriesVideoResolutionFps fps)
                {
                    MaxFrameRate = fps.MaxFrameRate;
                }
                // Always rebuilds "W x H (F)" text, so a frame rate of 0 gives e.g. "640x480 (0)".
                UpdateRepresentation(MaxFrameRate);
            }
        }

        public static BDSeriesVideoResolutionFps GetResolutionFpsByName(string rName, TVSystem tvSystem)
        {
            // Lowercased first, so the keys match regardless of input case. A null name throws
            // here.
            rName = rName.ToLower();
            Regex dgtl = new Regex(@"[0-9]{1,2}$");

            // Checks run with Contains, so order matters: "uxga" and "sxga" come before "xga",
            // "quadvga", "svga" and "qvga" come before "vga", and "qcif" comes before "cif". The
            // fps Substring offsets assume the name starts with the key, e.g. "1080p30" gives
            // Substring(5) = "30" and so 1920x1080 at 30.
            if (rName.Contains(m5))
            {
                return new BDSeriesVideoResolutionFps(2592, 1944, dgtl.Match(rName).Success ? rName.Substring(2) : null);
            }

            if (rName.Contains(m3))
            {
                return new BDSeriesVideoResolutionFps(2048, 1536, dgtl.Match(rName).Success ? rName.Substring(2) : null);
            }

            if (rName.Contains(p1080))
            {
                return new BDSeriesVideoResolutionFps(1920, 1080, dgtl.Match(rName).Success ? rName.Substring(5) : null);
            }

            if (rName.Contains(p720))
            {
                return new BDSeriesVideoResolutionFps(1280, 720, dgtl.Match(rName).Success ? rName.Substring(4) : null);
            }

            // "hd1" contains "d1", so it is excluded here. For d1 and hd1 a dedicated regex needs
            // digits right after the key, because the keys themselves end in "1" and dgtl would
            // match them with no frame rate. For example, "d125" under PAL gives 720x576 at 25.
            if (rName.Contains(d1) && !rName.Contains(hd1))
            {
                return new BDSeriesVideoResolutionFps(720, tvSystem == TVSystem.PAL ? 576 : 480, new Regex(@"d1[0-9]{1,2}").Match(rName).Success ? rName.Substring(2) : null);
            }

            if (rName.Contains(hd1))
            {
                return new BDSeriesVideoResolutionFps(704, tvSystem == TVSystem.PAL ? 288 : 240, new Regex(@"hd1[0-9]{1,2}").Match(rName).Success ? rName.Substring(3) : null);
            }

            if (rName.Contains(uxga))
            {
                return new BDSeriesVideoResolutionFps(1600, 1200, dgtl.Match(rName).Success ? rName.Substring(4) : null);
            }

            if (rName.Contains(sxga))
            {
                return new BDSeriesVideoResolutionFps(1280, 1024, dgtl.Match(rName).Success ? rName.Substring(4) : null);
            }

            if (rName.Contains(xga))
            {
                return new BDSeriesVideoResolutionFps(1024, 768, dgtl.Match(rName).Success ? rName.Substring(3) : null);
            }

            if (rName.Contains(quadvga))
            {
                return new BDSeriesVideoResolutionFps(1280, 960, dgtl.Match(rName).Success ? rName.Substring(7) : null);
            }

            if (rName.Contains(svga))
            {
                return new BDSeriesVideoResolutionFps(800, 600, dgtl.Match(rName).Success ? rName.Substring(4) : null);
            }

            if (rName.Contains(qvga))
            {
                return new BDSeriesVideoResolutionFps(320, 240, dgtl.Match(rName).Success ? rName.Substring(4) : null);
            }

            if (rName.Contains(vga))
            {
                return new BDSeriesVideoResolutionFps(640, 480, dgtl.Match(rName).Success ? rName.Substring(3) : null);
            }

            if (rName.Contains(qcif))
            {
                return new BDSeriesVideoResolutionFps(176, tvSystem == TVSystem.PAL ? 144 : 120, dgtl.Match(rName).Success ? rName.Substring(4) : null);
            }

            if (rName.Contains(cif))
            {
                return new BDSeriesVideoResolutionFps(352, tvSystem == TVSystem.PAL ? 288 : 240, dgtl.Match(rName).Success ? rName.Substring(3) : null);
            }

            // Handles the compact "WxH" form, where the frame rate may be run onto the height
            // digits, as GetName writes it.
            if (resolutionRegex.Match(rName).Success)
            {
                BDSeriesVideoResolutionFps customRes = new BDSeriesVideoResolutionFps(rName);
                string hlen = customRes.Height.ToString();
                // With more than five height digits the last two are the frame rate, e.g. a height
                // of 108030 becomes 1080 at 30.
                if (hlen.Length > 5)
                {
                    customRes.Height = Convert.ToInt32(hlen.Substring(0, hlen.Length - 2));
                    customRes.representation += " ("+hlen.Substring(hlen.Length - 2) + ")";
                    customRes.MaxFrameRate = Convert.ToInt32(hlen.Substring(hlen.Length - 2));
                    customRes.IsFpsLimitedResolution = true;
                }
                else
                if (hlen.Length > 4)
                {
                    // With five height digits, a three-digit width takes the last two digits as
                    // the frame rate and any other width takes one. For example, 640 with 48025
                    // gives 480 at 25.
                    int pos = customRes.Width.ToString().Length == 3 ? 2 : 1;
                    customRes.Height = Convert.ToInt32(hlen.Substring(0, hlen.Length - pos));
                    customRes.representation += " (" + hlen.Substring(hlen.Length - pos) + ")";
                    customRes.MaxFrameRate = Convert.ToInt32(hlen.Substring(hlen.Length - pos));
                    customRes.IsFpsLimitedResolution = true;
                }
                return customRes;
            }

			// Names none of the keys recognise fall back to the base lookup, and null is returned
			// when that finds nothing as well.
			VideoResolution res = VideoResolution.GetResolutionByName(rName, tvSystem);
            if (res != null)
            {
                return new BDSeriesVideoResolutionFps(res);
            }

            return null;
        }

        public static string GetName(BDSeriesVideoResolutionFps resolution)
        {
            // Writes the frame rate straight after the height with no separator, e.g. 1920x1080 at
            // 30 gives "1920x108030", or "1920x1080" when the rate is 0.
            return $"{resolution.Width}x{resolution.Height}{(resolution.MaxFrameRate != 0 ? resolution.MaxFrameRate.ToString() : string.Empty)}";
        }
        
		public static string GetNameByResolutionFps(VideoResolution resolution, bool noFps = false)
		{
            string name = null;

            // Only text with a "(" suffix goes through the known-size table; everything else uses
            // the base naming.
            if (resolution.Representation.Contains("("))
            {
                // Two sizes keep their numeric form as the name, so "2688x1520 (25)" becomes
                // "2688x152025".
                if (resolution.Representation.Contains("2688x1520"))
                {
                    name = "2688x1520";
                }
                else
                if (resolution.Representation.Contains("2048x2048"))
                {
                    name = "2048x2048";
                }
                else
                if (resolution.Representation.Contains("2592x1944"))
                {
                    name = m5;
                }
                else
                if (resolution.Representation.Contains("2048x1536"))
                {
                    name = m3;
                }
                else
                if (resolution.Representation.Contains("1920x1080"))
                {
                    name = p1080;
                }
                else
                if (resolution.Representation.Contains("1600x1200"))
                {
                    name = uxga;
                }
                else
                if (resolution.Representation.Contains("1280x1024"))
                {
                    name = sxga;
                }
                else
                if (resolution.Representation.Contains("1280x960"))
                {
                    name = quadvga;
                }
                else
                if (resolution.Representation.Contains("1280x720"))
                {
                    name = p720;
                }
                else
                if (resolution.Representation.Contains("1024x768"))
                {
                    name = xga;
                }
                else
                if (resolution.Representation.Contains("800x600"))
                {
                    name = svga;
                }
                else
                if (resolution.Representation.Contains("720x576") || resolution.Representation.Contains("720x480"))
                {
                    // PAL and NTSC heights share a single name, so the name alone cannot restore
                    // the TV system.
                    name = d1;
                }
                else
                if (resolution.Representation.Contains("704x288") || resolution.Representation.Contains("704x240"))
                {
                    name = hd1;
                }
                else
                if (resolution.Representation.Contains("640x480"))
                {
                    name = vga;
                }
                else
                if (resolution.Representation.Contains("352x288") || resolution.Representation.Contains("352x240"))
                {
                    name = cif;
                }
                else
                if (resolution.Representation.Contains("320x240"))
                {
                    name = qvga;
                }
                else
                if (resolution.Representation.Contains("176x144") || resolution.Representation.Contains("176x120"))
                {
                    name = qcif;
                }

                if (string.IsNullOrEmpty(name))
                {
                    return GetNameByResolution(resolution);
                }

                // The frame rate is appended only for this type and only when it is above zero,
                // e.g. "1920x1080 (30)" gives "1080p30". With noFps true it gives just "1080p".
                return !noFps ? (name + (resolution is BDSeriesVideoResolutionFps bdRes && bdRes.MaxFrameRate > 0 ? bdRes.MaxFrameRate.ToString() : string.Empty)) : name;
            }
            else
            {
                return GetNameByResolution(resolution);
            }
        }

        public static string RemoveFromXname(string str, bool noFps=false)
        {
            // Cuts at the first space, e.g. "1920x1080 (30)" gives "1920x1080". Text with no space
            // is returned unchanged.
            if (noFps)
            {
                int spaceIndex = str.IndexOf(' ');
                return spaceIndex != -1 ? str.Remove(spaceIndex) : str;
            }
            // The other path keeps only the characters that the test against these separators lets
            // through, and builds a new string from them.
            char[] items = new []{ ' ', '(', ')'};
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < str.Length; i++)
            {
                if (!str[i].In(items))
                {
                    builder.Append(str[i]);
                }
            }
            return builder.ToString();
        }

        public static string RemoveFpsFromName(string name) 
        {
            // An empty name is rejected too, with the same exception as null.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }

            // The match is by prefix only, so "1080p30" gives "1080p" and "d125" gives "d1". Names
            // with no key prefix, e.g. "1920x108030", come back unchanged.
            string key = names.SingleOrDefault(n => name.StartsWith(n));
            if (key != null)
            {
                return name.Substring(0, key.Length);
            }

            return name;
        }

        public void UpdateRepresentation(int framerate)
        {
            // Writes only the text: it changes neither MaxFrameRate nor the cached name, so
            // callers clear or set those themselves, as CopyValues does.
            this.representation = string.Format("{0}x{1} ({2})", this.width, this.height, framerate);
        }

        public override string ToString()
        {
            return this.representation;
        }

        public override object Clone()
        {
            // Assigns the fields directly, which bypasses the Representation setter, so nothing is
            // parsed again and the cached name is carried over.
            return new BDSeriesVideoResolutionFps()
            {
                width = width,
                height = height,
                name = name,
                representation = representation,
                MaxFrameRate = MaxFrameRate,
                IsFpsLimitedResolution = IsFpsLimitedResolution
            };
        }

        public override bool Equals(object obj)
        {
            return obj != null && obj is VideoResolution && this.Equals((VideoResolution)obj);
        }

        public override bool Equals(VideoResolution other)
        {
            if (other != null && other is BDSeriesVideoResolutionFps res)
            {
                // Two instances of this type must also agree on frame rate and Name, and reading
                // Name may compute and cache it on both sides. Comparisons with other
                // VideoResolution types use the base rule.
                return width == res.width && height == res.height && this.MaxFrameRate == res.MaxFrameRate && this.Name == res.Name;
            }

            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            // Mixes the frame rate into the base hash; Name is not part of it.
            return base.GetHashCode() ^ MaxFrameRate.GetHashCode();
        }
    }
}
