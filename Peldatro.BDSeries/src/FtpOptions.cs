/*
 * Holds FTP upload settings and clock settings as two separate option types, each a set of private
 * fields behind properties that store whatever they are given. FtpOptions carries two server
 * blocks, an alarm flag and a server byte for each of four inputs, motion and tamper, and frame
 * and effort settings for the inputs and motion only. TimeOptions carries a system time and four
 * string settings. Both copy themselves field by field through an explicitly implemented
 * ICloneable.Clone, so a copy can be obtained only through an ICloneable reference.
 */
namespace Peldatro.BDSeries
{
	using System;

	/// <summary>
	/// All fields start at false, 0 or null, because nothing initializes them. No setter checks a
	/// value against any other field.
	/// </summary>
	public class FtpOptions : ICloneable
	{
		/// <summary>
		/// First server block: address, login, password, path, port and passive flag, all stored as
		/// given.
		/// </summary>
		private string ftpAddress;
		private string ftpLogin;
		private string ftpPassword;
		private string ftpPath;
		/// <summary>
		/// The ushort port holds 0 to 65535 and stays 0 until it is set.
		/// </summary>
		private ushort ftpPort;
		private bool ftpPassive;

		/// <summary>
		/// Second server block, with the same six fields as the first.
		/// </summary>
		private string ftpAddress2;
		private string ftpLogin2;
		private string ftpPassword2;
		private string ftpPath2;
		private ushort ftpPort2;
		private bool ftpPassive2;

		/// <summary>
		/// One alarm flag per source: four inputs, motion and tamper.
		/// </summary>
		private bool inputAlarm;
		private bool inputAlarm2;
		private bool inputAlarm3;
		private bool inputAlarm4;
		private bool motionAlarm;
		private bool tamperAlarm;

		/// <summary>
		/// One server byte per source, covering the same six sources as the alarm flags. Nothing
		/// here relates the stored value to the two server blocks, so any byte from 0 to 255 is
		/// kept as given.
		/// </summary>
		private byte inputServer;
		private byte inputServer2;
		private byte inputServer3;
		private byte inputServer4;
		private byte tamperServer;
		private byte motionServer;

		/// <summary>
		/// Frame and effort settings for input 1. Inputs 2 to 4 and motion repeat these five
		/// fields, but tamper has none, even though it has an alarm flag and a server byte.
		/// </summary>
		private byte inputPreFrame;
		private byte inputPostFrame;
		private bool inputBestEffort;
		/// <summary>
		/// The duration is a signed int while the interval next to it is a byte (0 to 255), so the
		/// two accept different ranges.
		/// </summary>
		private int inputEffortDuration;
		private byte inputEffortInterval;

		private byte inputPreFrame2;
		private byte inputPostFrame2;
		private bool inputBestEffort2;
		private int inputEffortDuration2;
		private byte inputEffortInterval2;

		private byte inputPreFrame3;
		private byte inputPostFrame3;
		private bool inputBestEffort3;
		private int inputEffortDuration3;
		private byte inputEffortInterval3;

		private byte inputPreFrame4;
		private byte inputPostFrame4;
		private bool inputBestEffort4;
		private int inputEffortDuration4;
		private byte inputEffortInterval4;

		private byte motionPreFrame;
		private byte motionPostFrame;
		private bool motionBestEffort;
		private int motionEffortDuration;
		private byte motionEffortInterval;

		/// <summary>
		/// Every property below returns and stores its field unchanged. String properties accept
		/// null.
		/// </summary>
		public string FTPAddress
		{
			get { return this.ftpAddress; }
			set { this.ftpAddress = value; }
		}

		public string FTPLogin
		{
			get { return this.ftpLogin; }
			set { this.ftpLogin = value; }
		}

		public string FTPPassword
		{
			get { return this.ftpPassword; }
			set { this.ftpPassword = value; }
		}

		public string FTPPath
		{
			get { return this.ftpPath; }
			set { this.ftpPath = value; }
		}

		/// <summary>
		/// Takes a ushort, so a caller holding an int must cast. An unchecked cast wraps, so 65536
		/// becomes 0.
		/// </summary>
		public ushort FTPPort
		{
			get { return this.ftpPort; }
			set { this.ftpPort = value; }
		}

		public bool FTPPassive
		{
			get { return this.ftpPassive; }
			set { this.ftpPassive = value; }
		}

		public string FTPAddress2
		{
			get { return this.ftpAddress2; }
			set { this.ftpAddress2 = value; }
		}

		public string FTPLogin2
		{
			get { return this.ftpLogin2; }
			set { this.ftpLogin2 = value; }
		}

		public string FTPPassword2
		{
			get { return this.ftpPassword2; }
			set { this.ftpPassword2 = value; }
		}

		public string FTPPath2
		{
			get { return this.ftpPath2; }
			set { this.ftpPath2 = value; }
		}

		public ushort FTPPort2
		{
			get { return this.ftpPort2; }
			set { this.ftpPort2 = value; }
		}

		public bool FTPPassive2
		{
			get { return this.ftpPassive2; }
			set { this.ftpPassive2 = value; }
		}

		/// <summary>
		/// Alarm flag properties. They are declared in the same input 1 to 4, motion, tamper order
		/// as their fields.
		/// </summary>
		public bool InputAlarm
		{
			get { return this.inputAlarm; }
			set { this.inputAlarm = value; }
		}

		public bool InputAlarm2
		{
			get { return this.inputAlarm2; }
			set { this.inputAlarm2 = value; }
		}

		public bool InputAlarm3
		{
			get { return this.inputAlarm3; }
			set { this.inputAlarm3 = value; }
		}

		public bool InputAlarm4
		{
			get { return this.inputAlarm4; }
			set { this.inputAlarm4 = value; }
		}

		public bool MotionAlarm
		{
			get { return this.motionAlarm; }
			set { this.motionAlarm = value; }
		}

		public bool TamperAlarm
		{
			get { return this.tamperAlarm; }
			set { this.tamperAlarm = value; }
		}

		/// <summary>
		/// Server byte properties. TamperServer is declared before MotionServer, the same order as
		/// the fields.
		/// </summary>
		public byte InputServer
		{
			get { return this.inputServer; }
			set { this.inputServer = value; }
		}

		public byte InputServer2
		{
			get { return this.inputServer2; }
			set { this.inputServer2 = value; }
		}

		public byte InputServer3
		{
			get { return this.inputServer3; }
			set { this.inputServer3 = value; }
		}

		public byte InputServer4
		{
			get { return this.inputServer4; }
			set { this.inputServer4 = value; }
		}

		public byte TamperServer
		{
			get { return this.tamperServer; }
			set { this.tamperServer = value; }
		}

		public byte MotionServer
		{
			get { return this.motionServer; }
			set { this.motionServer = value; }
		}

		/// <summary>
		/// Per-source frame and effort properties, grouped by source like the fields.
		/// </summary>
		public byte InputPreFrame
		{
			get { return this.inputPreFrame; }
			set { this.inputPreFrame = value; }
		}

		public byte InputPostFrame
		{
			get { return this.inputPostFrame; }
			set { this.inputPostFrame = value; }
		}

		public bool InputBestEffort
		{
			get { return this.inputBestEffort; }
			set { this.inputBestEffort = value; }
		}

		public int InputEffortDuration
		{
			get { return this.inputEffortDuration; }
			set { this.inputEffortDuration = value; }
		}

		public byte InputEffortInterval
		{
			get { return this.inputEffortInterval; }
			set { this.inputEffortInterval = value; }
		}

		public byte InputPreFrame2
		{
			get { return this.inputPreFrame2; }
			set { this.inputPreFrame2 = value; }
		}

		public byte InputPostFrame2
		{
			get { return this.inputPostFrame2; }
			set { this.inputPostFrame2 = value; }
		}

		public bool InputBestEffort2
		{
			get { return this.inputBestEffort2; }
			set { this.inputBestEffort2 = value; }
		}

		public int InputEffortDuration2
		{
			get { return this.inputEffortDuration2; }
			set { this.inputEffortDuration2 = value; }
		}

		public byte InputEffortInterval2
		{
			get { return this.inputEffortInterval2; }
			set { this.inputEffortInterval2 = value; }
		}

		public byte InputPreFrame3
		{
			get { return this.inputPreFrame3; }
			set { this.inputPreFrame3 = value; }
		}

		public byte InputPostFrame3
		{
			get { return this.inputPostFrame3; }
			set { this.inputPostFrame3 = value; }
		}

		public bool InputBestEffort3
		{
			get { return this.inputBestEffort3; }
			set { this.inputBestEffort3 = value; }
		}

		public int InputEffortDuration3
		{
			get { return this.inputEffortDuration3; }
			set { this.inputEffortDuration3 = value; }
		}

		public byte InputEffortInterval3
		{
			get { return this.inputEffortInterval3; }
			set { this.inputEffortInterval3 = value; }
		}

		public byte InputPreFrame4
		{
			get { return this.inputPreFrame4; }
			set { this.inputPreFrame4 = value; }
		}

		public byte InputPostFrame4
		{
			get { return this.inputPostFrame4; }
			set { this.inputPostFrame4 = value; }
		}

		public bool InputBestEffort4
		{
			get { return this.inputBestEffort4; }
			set { this.inputBestEffort4 = value; }
		}

		public int InputEffortDuration4
		{
			get { return this.inputEffortDuration4; }
			set { this.inputEffortDuration4 = value; }
		}

		public byte InputEffortInterval4
		{
			get { return this.inputEffortInterval4; }
			set { this.inputEffortInterval4 = value; }
		}

		public byte MotionPreFrame
		{
			get { return this.motionPreFrame; }
			set { this.motionPreFrame = value; }
		}

		public byte MotionPostFrame
		{
			get { return this.motionPostFrame; }
			set { this.motionPostFrame = value; }
		}

		public bool MotionBestEffort
		{
			get { return this.motionBestEffort; }
			set { this.motionBestEffort = value; }
		}

		public int MotionEffortDuration
		{
			get { return this.motionEffortDuration; }
			set { this.motionEffortDuration = value; }
		}

		public byte MotionEffortInterval
		{
			get { return this.motionEffortInterval; }
			set { this.motionEffortInterval = value; }
		}

		#region ICloneable member

		/// <summary>
		/// Implemented explicitly, so `options.Clone()` does not compile on an FtpOptions variable.
		/// A caller writes `((ICloneable)options).Clone()` and casts the result back. The
		/// initializer copies all 49 fields: 12 server, 6 alarm, 6 server byte and 25 frame or
		/// effort fields. Strings keep shared references, which are replaced per object on the next
		/// set. A field added to the class but not here would reset to its default in the copy.
		/// </summary>
		object ICloneable.Clone()
			=> new FtpOptions()
			{
				ftpAddress = this.ftpAddress,
				ftpLogin = this.ftpLogin,
				ftpPassive = this.ftpPassive,
				ftpPassword = this.ftpPassword,
				ftpPath = this.ftpPath,
				ftpPort = this.ftpPort,

				ftpAddress2 = this.ftpAddress2,
				ftpLogin2 = this.ftpLogin2,
				ftpPassive2 = this.ftpPassive2,
				ftpPassword2 = this.ftpPassword2,
				ftpPath2 = this.ftpPath2,
				ftpPort2 = this.ftpPort2,

				inputAlarm = this.inputAlarm,
				inputAlarm2 = this.inputAlarm2,
				inputAlarm3 = this.inputAlarm3,
				inputAlarm4 = this.inputAlarm4,
				motionAlarm = this.motionAlarm,
				tamperAlarm = this.tamperAlarm,

				inputServer = this.inputServer,
				inputServer2 = this.inputServer2,
				inputServer3 = this.inputServer3,
				inputServer4 = this.inputServer4,
				motionServer = this.motionServer,
				tamperServer = this.tamperServer,

				inputPreFrame = this.inputPreFrame,
				inputPostFrame = this.inputPostFrame,
				inputBestEffort = this.inputBestEffort,
				inputEffortDuration = this.inputEffortDuration,
				inputEffortInterval = this.inputEffortInterval,

				inputPreFrame2 = this.inputPreFrame2,
				inputPostFrame2 = this.inputPostFrame2,
				inputBestEffort2 = this.inputBestEffort2,
				inputEffortDuration2 = this.inputEffortDuration2,
				inputEffortInterval2 = this.inputEffortInterval2,

				inputPreFrame3 = this.inputPreFrame3,
				inputPostFrame3 = this.inputPostFrame3,
				inputBestEffort3 = this.inputBestEffort3,
				inputEffortDuration3 = this.inputEffortDuration3,
				inputEffortInterval3 = this.inputEffortInterval3,

				inputPreFrame4 = this.inputPreFrame4,
				inputPostFrame4 = this.inputPostFrame4,
				inputBestEffort4 = this.inputBestEffort4,
				inputEffortDuration4 = this.inputEffortDuration4,
				inputEffortInterval4 = this.inputEffortInterval4,

				motionPreFrame = this.motionPreFrame,
				motionPostFrame = this.motionPostFrame,
				motionBestEffort = this.motionBestEffort,
				motionEffortDuration = this.motionEffortDuration,
				motionEffortInterval = this.motionEffortInterval
			};
		#endregion
	}

	/// <summary>
	/// Five clock settings with no validation or parsing. Every value, including the update
	/// interval, is stored exactly as set.
	/// </summary>
	public class TimeOptions : ICloneable
	{
		/// <summary>
		/// Holds default(DateTime) until set, because nothing initializes it.
		/// </summary>
		private DateTime sysTime;
		private string syncSource;
		private string timeZone;
		private string ntpServer;
		/// <summary>
		/// Kept as a string rather than a number, so no conversion or range check happens here.
		/// </summary>
		private string updateInterval;

		public DateTime SysTime
		{
			get { return this.sysTime; }
			set { this.sysTime = value; }
		}

		public string SyncSource
		{
			get { return this.syncSource; }
			set { this.syncSource = value; }
		}

		public string TimeZone
		{
			get { return this.timeZone; }
			set { this.timeZone = value; }
		}

		public string NTPServer
		{
			get { return this.ntpServer; }
			set { this.ntpServer = value; }
		}

		public string UpdateInterval
		{
			get { return this.updateInterval; }
			set { this.updateInterval = value; }
		}

		#region member ICloneable

		/// <summary>
		/// Also an explicit ICloneable member, so it is reachable only through an ICloneable
		/// reference. DateTime is a value type and is copied, while the four strings share
		/// references with the source.
		/// </summary>
		object ICloneable.Clone()
			=> new TimeOptions()
			{
				ntpServer = this.ntpServer,
				syncSource = this.syncSource,
				sysTime = this.sysTime,
				timeZone = this.timeZone,
				updateInterval = this.updateInterval
			};
		#endregion
	}
}
