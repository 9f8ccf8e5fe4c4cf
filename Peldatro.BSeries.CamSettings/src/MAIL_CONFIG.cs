/*
 * Mail alarm settings in native field order: SMTP and POP3 servers, addresses and logins,
 * per-event on flags with four-entry tables, subject and body text, send controls, ports and
 * protocol type.
 */
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Имя структуры: MAIL_CONFIG
    /// Описание: Почта
    /// </summary>
    public struct MAIL_CONFIG
    {
        /// <summary>
        /// Each of the nine text fields is a fixed 32-byte inline buffer, so 288 bytes come before
        /// motionMailOpen.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] smtpServer;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] pop3Server;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] fromMailAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] toMailAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] ccMailAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] smtpUser;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] smtpPassword;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] pop3User;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] pop3Password;
        public int motionMailOpen;
        /// <summary>
        /// Four ints laid inline; the motion, sensor and timer tables each add 16 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public int[] motionMail;
        public int sensorMailOpen;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public int[] sensorMail;
        public int viloseMailOpen;
        public int timeMailOpen;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public int[] timeVideoMail;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] subjectMail;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] textMail;
        public int sendMailCount;
        public int sendNow;
        /// <summary>
        /// ushort limits both ports to the range 0 to 65535.
        /// </summary>
        public ushort smtpPort;
        public ushort popPort;
        public short protocolType;
        /// <summary>
        /// With these 6 bytes the marshalled size reaches 436, a multiple of 4, so no tail padding
        /// is added.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] res;
    }
}
