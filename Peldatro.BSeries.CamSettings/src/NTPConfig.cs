/*
 * Turns the device's raw NTP, mail, Wi-Fi and FTP settings records from VideoSource into editable
 * objects with plain properties, and can copy those objects. Each class's constructor decodes its
 * record: byte buffers become strings, integer addresses become dotted text, and numeric flags
 * become booleans where a boolean property exists. MailConfig and FTPConfig can also go the other
 * way through InternalData, which encodes each string back into a fixed-width ASCII buffer. Clone
 * on each class gives a copy whose later edits do not reach the source object. The classes share
 * no state with one another.
 */
using System;
using System.Text;
using VideoSource;


namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Holds the time-sync settings. These are an on/off flag, the server name and an integer
    /// time-zone value. There is no conversion back to NTP_CONFIG here, so only reading and cloning
    /// are supported.
    /// </summary>
    public class NTPConfig : ICloneable 
    {
        bool on;
        string serverURL;
        int timeZone;

        public bool On 
        {
            get { return on; }
            set { on = value; }
        }

        public string ServerURL 
        {
            get { return serverURL; }
            set { serverURL = value; }
        }

        public int TimeZone 
        {
            get { return timeZone; }
            set { timeZone = value; }
        }

        /// <summary>
        /// Private so that only Clone can create an empty instance. It sets defaults of off, an
        /// empty server string and zone 0, which Clone then overwrites.
        /// </summary>
        private NTPConfig()
        {
            on = false;
            serverURL = "";
            timeZone = 0;
        }

        /// <summary>
        /// Any nonzero ntpOpen counts as enabled, so 1 and 2 both give On = true and only 0 gives
        /// false. The host buffer is decoded by ToolsClass.ByteToStr. The time zone is copied
        /// without any range check.
        /// </summary>
        public NTPConfig(NTP_CONFIG startValue)
        {
            if (startValue.ntpOpen == 0) on = false;
            else on = true;

            serverURL = ToolsClass.ByteToStr(startValue.ntpHost);
            timeZone = startValue.ntpTimeZone;
        }

        #region ICloneable Members
        /// <summary>
        /// All three values are a bool, an immutable string and an int. Copying them one by one
        /// therefore gives a fully independent object with no array duplication needed.
        /// </summary>
        public object Clone()
        {
            NTPConfig rezult = new NTPConfig();
            rezult.On = this.On;
            rezult.TimeZone = this.TimeZone;
            rezult.ServerURL = this.ServerURL;

            return rezult;
        }
        #endregion
    }

    /// <summary>
    /// Mirrors MAIL_CONFIG field for field, with text fields held as strings. The constructor
    /// decodes a record, InternalData re-encodes one, and Clone makes a copy that owns its own
    /// arrays.
    /// </summary>
    public class MailConfig : ICloneable
    {
        private string smtpServer;
        private string pop3Server;
        private string fromMailAddr;
        private string toMailAddr;
        private string ccMailAddr;
        private string smtpUser;
        private string smtpPassword;
        private string pop3User;
        private string pop3Password;
        private int motionMailOpen;
        /// <summary>
        /// The three int arrays and res are held by reference. The constructor stores the struct's
        /// arrays directly, and InternalData hands the same arrays back out. A change made through
        /// either side is therefore seen by the other, while Clone gives the copy arrays of its
        /// own.
        /// </summary>
        private int[] motionMail;
        private int sensorMailOpen;
        private int[] sensorMail;
        private int viloseMailOpen;
        private int timeMailOpen;
        private int[] timeVideoMail;
        private string subjectMail;
        private string textMail;
        private int sendMailCount;
        private int sendNow;
        private UInt16 smtpPort;
        private UInt16 popPort;
        private Int16 protocolType;
        /// <summary>
        /// Passed through unchanged in both directions; no code here reads or interprets its bytes.
        /// </summary>
        private Byte[] res;

        #region Property Members
        public string SmtpServer
        {
            get { return smtpServer; }
            set { smtpServer = value; }
        }
        public string Pop3Server
        {
            get { return pop3Server; }
            set { pop3Server = value; }
        }
        public string FromMailAddr
        {
            get { return fromMailAddr; }
            set { fromMailAddr = value; }
        }
        public string ToMailAddr
        {
            get { return toMailAddr; }
            set { toMailAddr = value; }
        }
        public string CcMailAddr
        {
            get { return ccMailAddr; }
            set { ccMailAddr = value; }
        }
        public string SmtpUser
        {
            get { return smtpUser; }
            set { smtpUser = value; }
        }
        public string SmtpPassword
        {
            get { return smtpPassword; }
            set { smtpPassword = value; }
        }
        public string Pop3User
        {
            get { return pop3User; }
            set { pop3User = value; }
        }
        public string Pop3Password
        {
            get { return pop3Password; }
            set { pop3Password = value; }
        }
        public int MotionMailOpen
        {
            get { return motionMailOpen; }
            set { motionMailOpen = value; }
        }
        public int[] MotionMail
        {
            get { return motionMail; }
            set { motionMail = value; }
        }
        public int SensorMailOpen
        {
            get { return sensorMailOpen; }
            set { sensorMailOpen = value; }
        }
        public int[] SensorMail
        {
            get { return sensorMail; }
            set { sensorMail = value; }
        }
        public int ViloseMailOpen
        {
            get { return viloseMailOpen; }
            set { viloseMailOpen = value; }
        }
        public int TimeMailOpen
        {
            get { return timeMailOpen; }
            set { timeMailOpen = value; }
        }
        public int[] TimeVideoMail
        {
            get { return timeVideoMail; }
            set { timeVideoMail = value; }
        }
        public string SubjectMail
        {
            get { return subjectMail; }
            set { subjectMail = value; }
        }
        public string TextMail
        {
            get { return textMail; }
            set { textMail = value; }
        }
        public int SendMailCount
        {
            get { return sendMailCount; }
            set { sendMailCount = value; }
        }
        public int SendNow
        {
            get { return sendNow; }
            set { sendNow = value; }
        }
        public UInt16 SmtpPort
        {
            get { return smtpPort; }
            set { smtpPort = value; }
        }
        public UInt16 PopPort
        {
            get { return popPort; }
            set { popPort = value; }
        }
        public Int16 ProtocolType
        {
            get { return protocolType; }
            set { protocolType = value; }
        }
        public Byte[] Res
        {
            get { return res; }
            set { res = value; }
        }
        #endregion

        #region InternalData Property
        /// <summary>
        /// Builds a new MAIL_CONFIG on every read, so changing the returned struct's value fields
        /// does not change this object. Each string is ASCII-encoded and then resized to exactly 32
        /// bytes. Shorter text is padded with zero bytes, and longer text is cut off at 32. Every
        /// string property must be non-null first, because Encoding.GetBytes throws
        /// ArgumentNullException on a null string. This matters after the empty constructor, which
        /// leaves them null.
        /// </summary>
        public MAIL_CONFIG InternalData
        {
            get
            {
                MAIL_CONFIG rezult = new MAIL_CONFIG();
                // Encoding.ASCII turns any character above 127 into '?', so accented or non-Latin
                // text does not survive a round trip.
                System.Text.Encoding enc = System.Text.Encoding.ASCII;

                rezult.ccMailAddr = enc.GetBytes(this.CcMailAddr);
                // Example: a 15-character address gives 15 bytes plus 17 zero bytes. A
                // 40-character address loses its last 8 bytes with no error raised.
                Array.Resize<byte>(ref rezult.ccMailAddr, 32);

                rezult.fromMailAddr = enc.GetBytes(this.FromMailAddr);
                Array.Resize<byte>(ref rezult.fromMailAddr, 32);

                // The array reference is copied, not the contents, so the struct and this object
                // share one motionMail array.
                rezult.motionMail = this.MotionMail;
                rezult.motionMailOpen = this.MotionMailOpen;

                rezult.pop3Password = enc.GetBytes(this.Pop3Password);
                Array.Resize<byte>(ref rezult.pop3Password, 32);

                rezult.pop3Server = enc.GetBytes(this.Pop3Server);
                Array.Resize<byte>(ref rezult.pop3Server, 32);

                rezult.pop3User = enc.GetBytes(this.Pop3User);
                Array.Resize<byte>(ref rezult.pop3User, 32);

                rezult.popPort = this.PopPort;
                rezult.protocolType = this.ProtocolType;
                // The res, sensorMail and timeVideoMail arrays below are shared with the returned
                // struct in the same way as motionMail.
                rezult.res = this.Res;
                rezult.sendMailCount = this.SendMailCount;
                rezult.sendNow = this.SendNow;
                rezult.sensorMail = this.SensorMail;
                rezult.sensorMailOpen = this.SensorMailOpen;

                // Reads the field rather than the property, which yields the same value because
                // the property has no logic of its own.
                rezult.smtpPassword = enc.GetBytes(this.smtpPassword);
                Array.Resize<byte>(ref rezult.smtpPassword, 32);

                rezult.smtpPort = this.SmtpPort;

                rezult.smtpServer = enc.GetBytes(this.SmtpServer);
                Array.Resize<byte>(ref rezult.smtpServer, 32);

                rezult.smtpUser = enc.GetBytes(this.SmtpUser);
                Array.Resize<byte>(ref rezult.smtpUser, 32);

                // Subject and body get the same 32-byte width as the address and login fields.
                // Longer text is silently truncated.
                rezult.subjectMail = enc.GetBytes(this.SubjectMail);
                Array.Resize<byte>(ref rezult.subjectMail, 32);

                rezult.textMail = enc.GetBytes(this.TextMail);
                Array.Resize<byte>(ref rezult.textMail, 32);

                rezult.timeMailOpen = this.TimeMailOpen;
                rezult.timeVideoMail = this.TimeVideoMail;

                rezult.toMailAddr = enc.GetBytes(this.ToMailAddr);
                Array.Resize<byte>(ref rezult.toMailAddr, 32);

                rezult.viloseMailOpen = this.ViloseMailOpen;

                return rezult;
            }
        }
        #endregion

        /// <summary>
        /// Decodes every byte buffer with Encoding.ASCII.GetString, which does not stop at a zero
        /// byte. A 32-byte buffer holding "abc" therefore becomes a 32-character string: "abc"
        /// followed by 29 '\0' characters. Passing such a string back through InternalData keeps
        /// those zeros, so the round trip reproduces the buffer. Comparing the string with "abc"
        /// would fail, though. A null buffer makes GetString throw ArgumentNullException.
        /// </summary>
        public MailConfig(MAIL_CONFIG initData)
        {
            System.Text.Encoding enc = System.Text.Encoding.ASCII;
            this.ccMailAddr = enc.GetString(initData.ccMailAddr);
            this.fromMailAddr = enc.GetString(initData.fromMailAddr);
            // The int arrays and res are stored by reference, not copied. Later changes to
            // initData's arrays show through this object's properties.
            this.motionMail = initData.motionMail;
            this.motionMailOpen = initData.motionMailOpen;
            this.pop3Password = enc.GetString(initData.pop3Password);
            this.pop3Server = enc.GetString(initData.pop3Server);
            this.pop3User = enc.GetString(initData.pop3User);
            this.popPort = initData.popPort;
            this.protocolType = initData.protocolType;
            this.res = initData.res;
            this.sendMailCount = initData.sendMailCount;
            this.sendNow = initData.sendNow;
            this.sensorMail = initData.sensorMail;
            this.sensorMailOpen = initData.sensorMailOpen;
            this.smtpPassword = enc.GetString(initData.smtpPassword);
            this.smtpPort = initData.smtpPort;
            this.smtpServer = enc.GetString(initData.smtpServer);
            this.smtpUser = enc.GetString(initData.smtpUser);
            this.subjectMail = enc.GetString(initData.subjectMail);
            this.textMail = enc.GetString(initData.textMail);
            this.timeMailOpen = initData.timeMailOpen;
            this.timeVideoMail = initData.timeVideoMail;
            this.toMailAddr = enc.GetString(initData.toMailAddr);
            this.viloseMailOpen = initData.viloseMailOpen;
        }

        /// <summary>
        /// Leaves every string and array null and every number zero. Clone uses it and fills all
        /// fields. Any other caller must set all strings before reading InternalData, and all four
        /// arrays before calling Clone.
        /// </summary>
        public MailConfig()
        {
        }

        #region ICloneable Members

        /// <summary>
        /// Strings are shared because they are immutable. The three int arrays and res get new
        /// arrays of the same length with the contents copied, so edits to the clone's arrays leave
        /// the original untouched. All four arrays must be non-null, since their Length is read
        /// before copying.
        /// </summary>
        public object Clone()
        {
            MailConfig rezult = new MailConfig();
            rezult.ccMailAddr = this.ccMailAddr;
            rezult.fromMailAddr = this.fromMailAddr;

            rezult.motionMail = new int[this.motionMail.Length];
            // Copies rezult.motionMail.Length elements. That equals the source length because the
            // new array was just sized from it.
            Array.Copy(this.motionMail, rezult.motionMail, rezult.motionMail.Length);

            rezult.motionMailOpen = this.motionMailOpen;
            rezult.pop3Password = this.pop3Password;
            rezult.pop3Server = this.pop3Server;
            rezult.pop3User = this.pop3User;
            rezult.popPort = this.popPort;
            rezult.protocolType = this.protocolType;

            rezult.res = new byte[this.res.Length]; 
            Array.Copy(this.res, rezult.res,rezult.res.Length);

            rezult.sendMailCount = this.sendMailCount;
            rezult.sendNow = this.sendNow;
                
            rezult.sensorMail = new int[this.sensorMail.Length];
            Array.Copy(this.sensorMail,rezult.sensorMail,rezult.sensorMail.Length);

            rezult.sensorMailOpen = this.sensorMailOpen;
            rezult.smtpPassword = this.smtpPassword;
            rezult.smtpPort = this.smtpPort;
            rezult.smtpServer = this.smtpServer;
            rezult.smtpUser = this.smtpUser;
            rezult.subjectMail = this.subjectMail;
            rezult.textMail = this.textMail;
            rezult.timeMailOpen = this.timeMailOpen;

            rezult.timeVideoMail = new int[this.timeVideoMail.Length];
            Array.Copy(this.timeVideoMail, rezult.timeVideoMail, rezult.timeVideoMail.Length);

            rezult.toMailAddr = this.toMailAddr;
            rezult.viloseMailOpen = this.viloseMailOpen;

            return rezult;
        }
        #endregion
    }
    /// <summary>
    /// Holds wireless network settings. Addresses are kept as dotted strings, and the MAC is kept
    /// as raw bytes. It is built from WF_NET_CONFIG and can be cloned, but there is no conversion
    /// back to the struct in this class.
    /// </summary>
    public class WifiConfig : ICloneable
    {
        bool dhcpOn;
        bool wifiOn;
        string ip;
        string subnet;
        string gateway;
        string dns;
        string dns2;
        /// <summary>
        /// Kept as the struct's own array. The constructor shares it, and Clone duplicates it when
        /// it is non-null.
        /// </summary>
        byte[] mac;
        string ssid;
        string pwd;
        int channel;
        int bps;
        int type;

        public bool DHCPOn
        {
            get
            {
                return dhcpOn;
            }
            set
            {
                dhcpOn = value;
            }
        }
        public bool WifiOn
        {
            get
            {
                return wifiOn;
            }
            set
            {
                wifiOn = value;
            }
        }
        public string IP
        {
            get
            {
                return ip;
            }
            set
            {
                ip = value;
            }
        }
        public string Subnet
        {
            get
            {
                return subnet;
            }
            set
            {
                subnet = value;
            }
        }
        public string Gateway
        {
            get
            {
                return gateway;
            }
            set
            {
                gateway = value;
            }
        }
        public string DNS
        {
            get
            {
                return dns;
            }
            set
            {
                dns = value;
            }
        }
        public string DNS2
        {
            get
            {
                return dns2;
            }
            set
            {
                dns2 = value;
            }
        }
        public byte[] MAC
        {
            get
            {
                return mac;
            }
            set
            {
                mac = value;
            }
        }
        public string SSID
        {
            get
            {
                return ssid;
            }
            set
            {
                ssid = value;
            }
        }
        public string Pwd
        {
            get
            {
                return pwd;
            }
            set
            {
                pwd = value;
            }
        }
        public int Channel
        {
            get
            {
                return channel;
            }
            set
            {
                channel = value;
            }
        }
        public int Bps
        {
            get
            {
                return bps;
            }
            set
            {
                bps = value;
            }
        }
        public int Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        /// <summary>
        /// Leaves strings and mac null and numbers zero. Clone relies on it and then sets every
        /// field.
        /// </summary>
        public WifiConfig()
        {
        }

        /// <summary>
        /// Unlike NTPConfig, only the exact value 1 enables a flag here. wfOpen = 2 gives WifiOn =
        /// false, as does 0.
        /// </summary>
        public WifiConfig(WF_NET_CONFIG conf)
        {
            if (conf.wfOpen == 1) wifiOn = true;
            else wifiOn = false;

            if (conf.dhcpOpen == 1) dhcpOn = true;
            else dhcpOn = false;

            // ToolsClass.IntToIP turns each stored integer address into its string form. The
            // subnet, gateway and both DNS entries go through the same call.
            ip = ToolsClass.IntToIP(conf.ipAddress);
            subnet = ToolsClass.IntToIP(conf.subMask);
            gateway = ToolsClass.IntToIP(conf.gateWay);
            dns = ToolsClass.IntToIP(conf.dnsIP1);
            dns2 = ToolsClass.IntToIP(conf.dnsIP2);
            // The MAC array reference is taken as is, so the object and conf share the same bytes.
            mac = conf.macAddress;
            // SSID and password go through ToolsClass.ByteToStr, not Encoding.ASCII as in
            // MailConfig and FTPConfig.
            ssid = ToolsClass.ByteToStr(conf.ssidName);
            pwd = ToolsClass.ByteToStr(conf.pswText);
            channel = conf.channel;
            // Channel, type and bps are copied as plain integers with no validation or mapping.
            type = conf.type;
            bps = conf.bps;
        }

        #region ICloneable Members

        /// <summary>
        /// Copies every field. Only mac is an array, and it gets its own storage when present. If
        /// the source mac is null, the copy's mac stays null instead of throwing, unlike the array
        /// copies in MailConfig and FTPConfig.Clone.
        /// </summary>
        public object Clone()
        {
            WifiConfig rezult = new WifiConfig();
            rezult.ip = this.ip;
            rezult.subnet = this.subnet;
            rezult.gateway = this.gateway;
            rezult.dns = this.dns;
            rezult.dns2 = this.dns2;
            if (this.mac != null)
            {
                rezult.mac = new byte[this.mac.Length];
                Array.Copy(this.mac, rezult.mac, this.mac.Length);
            }
            rezult.ssid = this.ssid;
            rezult.pwd = this.pwd;
            rezult.channel = this.channel;
            rezult.type = this.type;
            rezult.bps = this.bps;
            rezult.dhcpOn = this.dhcpOn;
            rezult.wifiOn = this.wifiOn;

            return rezult;
        }
        #endregion
    }
    /// <summary>
    /// Holds two FTP destinations, each with URL, path, port, user and password, plus a
    /// pass-through res buffer. It decodes from and encodes to FTP_CONFIG with the same ASCII
    /// approach as MailConfig, but with different buffer widths.
    /// </summary>
    public class FTPConfig : ICloneable
    {
        private string ftpURL;
        private string ftpPath;
        private int ftpPort;
        private string ftpUser;
        private string ftpPsw;
        private string ftpURL2;
        private string ftpPath2;
        private int ftpPort2;
        private string ftpUser2;
        private string ftpPsw2;
        /// <summary>
        /// Passed through unchanged. The constructor and InternalData share it with the struct by
        /// reference, while Clone copies it.
        /// </summary>
        private byte[] res;

        #region Property Members
        public string FtpUrl
        {
            get { return ftpURL; }
            set { ftpURL = value; }
        }
        public string FtpPath
        {
            get { return ftpPath; }
            set { ftpPath = value; }
        }
        public int FtpPort
        {
            get { return ftpPort; }
            set { ftpPort = value; }
        }
        public string FtpUser
        {
            get { return ftpUser; }
            set { ftpUser = value; }
        }
        public string FtpPsw
        {
            get { return ftpPsw; }
            set { ftpPsw = value; }
        }
        public string FtpURL2
        {
            get { return ftpURL2; }
            set { ftpURL2 = value; }
        }
        public string FtpPath2
        {
            get { return ftpPath2; }
            set { ftpPath2 = value; }
        }
        public int FtpPort2
        {
            get { return ftpPort2; }
            set { ftpPort2 = value; }
        }
        public string FtpUser2
        {
            get { return ftpUser2; }
            set { ftpUser2 = value; }
        }
        public string FtpPsw2
        {
            get { return ftpPsw2; }
            set { ftpPsw2 = value; }
        }
        public byte[] Res
        {
            get { return res; }
            set { res = value; }
        }
        #endregion

        #region InternalData Property
        /// <summary>
        /// Builds a new FTP_CONFIG on each read. URLs and paths are resized to 64 bytes, and users
        /// and passwords to 32. Shorter text is zero-padded and longer text is cut. All ten string
        /// fields must be non-null, or GetBytes throws ArgumentNullException.
        /// </summary>
        public FTP_CONFIG InternalData
        {
            get
            {
                FTP_CONFIG rezult = new FTP_CONFIG();
                System.Text.Encoding enc = System.Text.Encoding.ASCII;

                rezult.ftpPath = enc.GetBytes(ftpPath);
                // Example: a path of "/cam/upload" encodes to 11 bytes and is padded with 53 zero
                // bytes to reach 64.
                Array.Resize<byte>(ref rezult.ftpPath, 64);
                                
                rezult.ftpPath2 = enc.GetBytes(ftpPath2);
                Array.Resize<byte>(ref rezult.ftpPath2, 64);

                // Ports are ints in both this class and the struct, so they are copied without
                // range checks.
                rezult.ftpPort = this.ftpPort;
                rezult.ftpPort2 = this.ftpPort2;

                rezult.ftpPsw = enc.GetBytes(this.ftpPsw);
                Array.Resize<byte>(ref rezult.ftpPsw, 32);

                rezult.ftpPsw2 = enc.GetBytes(this.ftpPsw2);
                Array.Resize<byte>(ref rezult.ftpPsw2, 32);

                rezult.ftpURL = enc.GetBytes(this.ftpURL);
                Array.Resize<byte>(ref rezult.ftpURL, 64);

                rezult.ftpURL2 = enc.GetBytes(this.ftpURL2);
                Array.Resize<byte>(ref rezult.ftpURL2, 64);

                rezult.ftpUser = enc.GetBytes(this.ftpUser);
                Array.Resize<byte>(ref rezult.ftpUser, 32);

                rezult.ftpUser2 = enc.GetBytes(this.ftpUser2);
                Array.Resize<byte>(ref rezult.ftpUser2, 32);

                // Shares the res array with the returned struct instead of copying it.
                rezult.res = this.res;

                return rezult;
            }
        }
        #endregion

        /// <summary>
        /// Leaves all strings and res null. Clone depends on it before filling every field.
        /// </summary>
        public FTPConfig()
        {
        }

        /// <summary>
        /// As in MailConfig, GetString keeps trailing zero bytes as '\0' characters. A 64-byte URL
        /// buffer therefore yields a 64-character string, whatever the visible text length. Each
        /// buffer must be non-null. The res array is stored by reference.
        /// </summary>
        public FTPConfig(FTP_CONFIG startData)
        {
            System.Text.Encoding enc = System.Text.Encoding.ASCII;
            this.ftpPath = enc.GetString(startData.ftpPath);
            this.ftpPath2 = enc.GetString(startData.ftpPath2);
            this.ftpPort = startData.ftpPort;
            this.ftpPort2 = startData.ftpPort2;
            this.ftpPsw = enc.GetString(startData.ftpPsw);
            this.ftpPsw2 = enc.GetString(startData.ftpPsw2);
            this.ftpURL = enc.GetString(startData.ftpURL);
            this.ftpURL2 = enc.GetString(startData.ftpURL2);
            this.ftpUser = enc.GetString(startData.ftpUser);
            this.ftpUser2 = enc.GetString(startData.ftpUser2);
            this.res = startData.res;
        }

        #region ICloneable Members

        /// <summary>
        /// Strings are shared because they are immutable, while res is duplicated into a new array
        /// of the same length. This means res must be non-null, or reading its Length throws.
        /// </summary>
        public object Clone()
        {
            FTPConfig rezult = new FTPConfig();
            
            rezult.ftpPath = this.ftpPath;
            rezult.ftpPath2 = this.ftpPath2;
            rezult.ftpPort = this.ftpPort;
            rezult.ftpPort2 = this.ftpPort2;
            rezult.ftpPsw = this.ftpPsw;
            rezult.ftpPsw2 = this.ftpPsw2;
            rezult.ftpURL = this.ftpURL;
            rezult.ftpURL2 = this.ftpURL2;
            rezult.ftpUser = this.ftpUser;
            rezult.ftpUser2 = this.ftpUser2;
            rezult.res = new byte[this.res.Length];
            Array.Copy(this.res, rezult.res, this.res.Length);
            
            return rezult;
        }
        #endregion
    }
}
