/*
 * Wraps one stored stream entry and decodes its UTF-16 format name on every access. Format parses
 * the name as a StreamFormat member, while EncodeType reads the number after a "BS_" prefix; each
 * property returns NONE or 0 for the case the other handles.
 */
using System;
using System.Text;

using Peldatro.AudioVideoFormats;

namespace Peldatro.Dravinia
{
    public class DRAVINIA_STREAM_HEAD
    {
        public DRAVINIA_STREAM_HEAD_STORE storeHead;

        public StreamFormat Format
        {
            get
            {
                string format = Encoding.Unicode.GetString(storeHead.format).Replace("\0", "");
                // A name with the "BS_" prefix carries a numeric encode type instead of a
                // StreamFormat name, e.g. "BS_7" gives EncodeType 7 and Format NONE.
                if (format.Substring(0, 3) == "BS_")
                {
                    return StreamFormat.NONE;
                }

                // Enum.Parse here is case-sensitive and throws ArgumentException for a name that
                // matches no StreamFormat member.
                return (StreamFormat)Enum.Parse(typeof(StreamFormat), format);
            }
        }

        public int EncodeType
        {
            get
            {
                string format = Encoding.Unicode.GetString(storeHead.format).Replace("\0", "");
                if (format.Substring(0, 3) == "BS_")
                {
                    return Convert.ToInt32(format.Substring(3, format.Length - 3));
                }

                return 0;
            }
        }

        public DRAVINIA_STREAM_HEAD(DRAVINIA_STREAM_HEAD_STORE storeHead)
        {
            this.storeHead = storeHead;
        }
    }
}
