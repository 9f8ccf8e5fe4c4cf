/*
 * Keeps a width and height together with a "WxH" text and holds the two in step: the Width and
 * Height setters rebuild the text, and the Representation setter parses text back into numbers.
 * Static helpers parse such text and map names from a fixed table to sizes and back, taking the
 * NTSC height on request. Equality and hashing use only the two numbers, so " 640 x 480" and
 * "640x480" instances compare equal.
 */
using System;
using System.Collections.Generic;

namespace Peldatro.AudioVideoFormats
{
    /// <summary>
    /// Picture size, also written as "WxH". Serialized with the stream description sent by the
    /// stream service, and extended by device-specific resolutions.
    /// </summary>
    [Serializable]
    public class VideoResolution : ICloneable, IEquatable<VideoResolution>
    {
        public static readonly string UndefinedRepresentation = "0x0";

        /// <summary>
        /// Named resolutions; the second size is the NTSC one where it differs.
        /// </summary>
        private static readonly Dictionary<string, int[]> names = new Dictionary<string, int[]>
        {
            { "5m", new[] { 2592, 1944, 1944 } },
            { "3m", new[] { 2048, 1536, 1536 } },
            { "1080p", new[] { 1920, 1080, 1080 } },
            { "720p", new[] { 1280, 720, 720 } },
            { "uxga", new[] { 1600, 1200, 1200 } },
            { "sxga", new[] { 1280, 1024, 1024 } },
            { "quadvga", new[] { 1280, 960, 960 } },
            { "xga", new[] { 1024, 768, 768 } },
            { "svga", new[] { 800, 600, 600 } },
            { "d1", new[] { 720, 576, 480 } },
            { "hd1", new[] { 704, 288, 240 } },
            { "vga", new[] { 640, 480, 480 } },
            { "cif", new[] { 352, 288, 240 } },
            { "qvga", new[] { 320, 240, 240 } },
            { "qcif", new[] { 176, 144, 120 } },
        };

        /// <summary>
        /// Only the property setters rebuild representation, so subclass code that writes width or
        /// height directly must update the text as well.
        /// </summary>
        protected int width;
        protected int height;
        protected string representation;

        public VideoResolution() : this(0, 0)
        {
        }

        public VideoResolution(int width, int height)
        {
            this.width = width;
            this.height = height;
            UpdateRepresentation();
        }

        public VideoResolution(System.Drawing.Size size) : this(size.Width, size.Height)
        {
        }

        /// <summary>
        /// Reads the fields directly, so converting a null resolution throws
        /// NullReferenceException.
        /// </summary>
        public static explicit operator System.Drawing.Size(VideoResolution resolution)
        {
            return new System.Drawing.Size(resolution.width, resolution.height);
        }

        /// <summary>
        /// The is-null test does not call this operator again; for a non-null left side, Equals
        /// re-enters these operators only with a null argument, which ends in the is-null branch.
        /// </summary>
        public static bool operator ==(VideoResolution left, VideoResolution right)
        {
            return left is null ? right is null : left.Equals(right);
        }

        public static bool operator !=(VideoResolution left, VideoResolution right)
        {
            return !(left == right);
        }

        /// <param name="representation">"WxH", e.g. "1920x1080".</param>
        public VideoResolution(string representation)
        {
            // A text that is not "WxH" makes the constructor throw FormatException, or
            // OverflowException for a number outside Int32.
            Representation = representation;
        }

        public int Width
        {
            get { return width; }
            // Rebuilds the text at once, so setting Width to 1280 on a 0x0 instance gives
            // "1280x0".
            set { width = value; UpdateRepresentation(); }
        }

        public int Height
        {
            get { return height; }
            set { height = value; UpdateRepresentation(); }
        }

        /// <summary>
        /// "WxH"; setting it parses the size from the text.
        /// </summary>
        public virtual string Representation
        {
            get { return representation; }
            set
            {
                // The text is stored as given before it is parsed, so ToString returns it
                // verbatim, spaces included.
                representation = value;
                ParseRepresentation();
            }
        }

        public bool IsEmpty
        {
            // Only a zero side counts as empty; negative sizes do not.
            get { return width == 0 || height == 0; }
        }

        /// <exception cref="FormatException">The text is not "WxH".</exception>
        protected virtual void ParseRepresentation()
        {
            VideoResolution parsed = Parse(representation, 'x');
            width = parsed.width;
            height = parsed.height;
        }

        private void UpdateRepresentation()
        {
            representation = width + "x" + height;
        }

        /// <exception cref="FormatException">The text is not two numbers joined by the separator.</exception>
        public static VideoResolution Parse(string text, char separator)
        {
            // A null text becomes an empty string, which splits into one part and fails the count
            // check; "1x2x3" gives three parts and fails too.
            string[] parts = (text ?? "").Split(separator);
            if (parts.Length != 2)
            {
                throw new FormatException(string.Format("\"{0}\" is not a resolution", text));
            }
            // Trim allows spaces around each number; int.Parse throws FormatException for
            // non-digits and OverflowException past Int32.
            return new VideoResolution(int.Parse(parts[0].Trim()), int.Parse(parts[1].Trim()));
        }

        /// <summary>
        /// Parses "WxH" into result; result is left unchanged when the text is not a resolution.
        /// </summary>
        public static bool TryParse(string text, ref VideoResolution result)
        {
            // Only the separator 'x' is accepted, so "1920X1080" returns false.
            try
            {
                result = Parse(text, 'x');
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null for a name not known.
        /// </summary>
        public static VideoResolution GetResolutionByName(string name, TVSystem tvSystem = TVSystem.PAL)
        {
            int[] size;
            // The name is lowercased before lookup, so "D1" finds "d1"; a null name returns null.
            if (name == null || !names.TryGetValue(name.ToLowerInvariant(), out size))
            {
                return null;
            }
            // Every system except NTSC, SECAM included, takes the PAL height: "cif" gives 352x288,
            // or 352x240 for NTSC.
            return new VideoResolution(size[0], tvSystem == TVSystem.NTSC ? size[2] : size[1]);
        }

        /// <summary>
        /// Returns null for a size that has no name.
        /// </summary>
        public static string GetNameByResolution(VideoResolution resolution)
        {
            if (resolution == null)
            {
                return null;
            }
            foreach (KeyValuePair<string, int[]> item in names)
            {
                // A size matches on either its PAL or its NTSC height, so both 720x480 and 720x576
                // give "d1"; no two entries share a width-height pair, so the result does not
                // depend on enumeration order.
                if (item.Value[0] == resolution.width && (item.Value[1] == resolution.height || item.Value[2] == resolution.height))
                {
                    return item.Key;
                }
            }
            return null;
        }

        public virtual void CopyValues(VideoResolution resolution)
        {
            if (resolution != null)
            {
                width = resolution.width;
                height = resolution.height;
                // The text is copied too, so this instance's ToString matches the source's even
                // when that text was set verbatim.
                representation = resolution.representation;
            }
        }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        public virtual bool Equals(VideoResolution other)
        {
            return other != null && width == other.width && height == other.height;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as VideoResolution);
        }

        public override int GetHashCode()
        {
            // Height fills the upper bits and width the lower: 1920x1080 gives (1080 << 16) ^ 1920
            // = 70780800.
            return width ^ (height << 16);
        }

        public override string ToString()
        {
            return representation;
        }
    }
}
