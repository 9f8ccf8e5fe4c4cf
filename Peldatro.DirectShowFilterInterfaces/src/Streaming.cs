/*
 * Gathers shared constants for DirectShow filters: COM result codes, event codes, a time scale,
 * audio subtype GUIDs with matching format tags, and silence bytes. It also declares a
 * message-less exception type and a byte-frame holder stamped with its creation time.
 */
using System;
using System.Runtime.InteropServices;

namespace Peldatro.DirectShowFilterInterfaces
{
    [ComVisible(false)]
    public class DirectShowConstants
    {
        /// <summary>
        /// These HRESULTs exceed int.MaxValue as unsigned values, so unchecked casts are needed to
        /// store them as negative ints.
        /// </summary>
        public const int E_NOTIMPL = unchecked((int)0x80004001);  // Not implemented 
        public const int E_OUTOFMEMORY = unchecked((int)0x8007000E);  // Ran out of memory 
        public const int E_INVALIDARG = unchecked((int)0x80070057);  // One or more arguments are invalid 
        public const int E_POINTER = unchecked((int)0x80004003);  // Pointer that is not valid 
        public const int E_FAIL = unchecked((int)0x80004005);  // Unspecified error 
        //Standard COM/DirectShow return codes
        
		public const int NOERROR = 0;	//the SUCCEEDED return value for these filters
        public const int S_OK = 0;
        public const int S_FALSE = 1;
        /// <summary>
        /// Declared uint, so comparing them with an int result needs a cast.
        /// </summary>
        public const uint VFW_E_INVALID_FILE_FORMAT = 0x8004022F;
        public const uint VFW_E_UNSUPPORTED_STREAM = 0x80040265;
        /// <summary>
        /// Stream off
        /// </summary>
        public const uint VFW_S_STREAM_OFF = 0x40267;
        public const int EC_COMPLETE = (1);
        public const int EC_OPENING_FILE = 16;
        /// <summary>
        /// Equals TimeSpan.TicksPerSecond, so 3 seconds scales to 30,000,000.
        /// </summary>
        public const long unitAdjustment = 10000000;
        /// <summary>
        /// Each format tag matches the GUID's first field: 0x45 is 69, 0x55 is 85, 0xff is 255.
        /// These statics are not readonly and can be reassigned.
        /// </summary>
        public static Guid AUDIO_CODEC_G726 = new Guid("00000045-0000-0010-8000-00aa00389b71");
        public static int AUDIO_G726_FORMATTAG = 69;
        public static System.Guid XVID_GUID = new System.Guid("D76E2820-1563-11CF-AC98-00AA004C0FA9");
        public static System.Guid KSDATAFORMAT_SUBTYPE_ULAW = new Guid("00000007-0000-0010-8000-00aa00389b71");
        public static int AUDIO_ULAW_FORMATTAG = 7;
        public static System.Guid KSDATAFORMAT_SUBTYPE_ALAW = new Guid("00000006-0000-0010-8000-00aa00389b71");
        public static int AUDIO_ALAW_FORMATTAG = 6;

        public static Guid KSDATAFORMAT_SUBTYPE_MP3 = new Guid("00000055-0000-0010-8000-00aa00389b71");
        public static int AUDIO_MP3_FORMATTAG = 85;

        public static Guid KSDATAFORMAT_SUBTYPE_AAC = new Guid( "000000ff-0000-0010-8000-00aa00389b71");
        public static int AUDIO_AAC_FORMATTAG = 255;
        /// <summary>
        /// In G.711, 0xff encodes zero amplitude for u-law and 0x55 for A-law.
        /// </summary>
        public static byte silence_ULAW = 0xff;
        public static byte silence_ALAW = 0x55;

    }
    [ComVisible(false)]
    [Serializable()]
    public class NextFilterParaliticIleusException : System.Exception
    {
        public NextFilterParaliticIleusException()
        {
        }

    }
    [ComVisible(false)]
    public class Frame
    {
        /// <summary>
        /// The caller's array is stored, not copied, and a null array throws when Length is read.
        /// The timestamp is local time.
        /// </summary>
        public Frame(byte[] content, string type)
        {
            this.content = content;
            this.length = content.Length;
            this.type = type;
			this.timestamp = DateTime.Now;
        }
        public byte[] content;
        public int length;
        public string type;
		public DateTime timestamp;
    }
}
