/*
 * Holds an e-mail notification configuration: SMTP and POP3 servers with their credentials,
 * message subject and text, attachment and file naming options, the triggers that send mail, and
 * periodic sending settings. Every property is a plain get/set over a private field with no
 * checks, so null strings and any values are stored exactly as given. Clone builds a separate
 * instance field by field.
 */
using System;

namespace Peldatro.NSeries
{
	/// <summary>
	/// A new instance has null strings, false flags, port 0 and a zero send interval, because the
	/// constructor sets nothing.
	/// </summary>
	public class MailConfig : ICloneable
	{
		private bool mailEnabled;
		
		private string smtpServer;
		
		private string fromMailAddr;
		
		private string toMailAddr;
		
		private string smtpUser;
		
		private string smtpPassword;
		
		private string subjectMail;
		
		private string textMail;
		
		private string authMode;
		
		/// <summary>
		/// Stored as ushort, so only 0 to 65535 fit; a new instance holds 0 and no default port is
		/// applied.
		/// </summary>
		private ushort smtpPort;
		
		private bool sSL;
		
		private string fileName;
		
		private bool mailVideo;
		
		private string fileSuffix;
		
		private bool mailOnAlarm;
		
		private bool fileAttach;
		
		private bool motionTrigger;
		
		private bool audioTrigger;
		
		private bool sensorTrigger;
		
		private bool lossTrigger;
		
		private string pop3Server;
		
		private string pop3User;
		
		private string pop3Password;
		
		private bool periodicEnabled;
		
		private string periodicImageName;
		
		private string periodicSuffix;
		
		private bool scheduledPeriod;
		
		/// <summary>
		/// TimeSpan.Zero until set; the three periodic flags and this interval are independent
		/// fields, and nothing here ties them together.
		/// </summary>
		private TimeSpan sendInterval;
		
		private bool actionPeriod;

		/// <summary>
		/// Like every property below, the setter stores the value directly: no validation, trimming
		/// or change notification.
		/// </summary>
		public bool MailEnabled
		{
			get
			{
				return this.mailEnabled;
			}
			set
			{
				this.mailEnabled = value;
			}
		}

		public string SmtpServer
		{
			get
			{
				return this.smtpServer;
			}
			set
			{
				this.smtpServer = value;
			}
		}

		public string FromMailAddr
		{
			get
			{
				return this.fromMailAddr;
			}
			set
			{
				this.fromMailAddr = value;
			}
		}

		public string ToMailAddr
		{
			get
			{
				return this.toMailAddr;
			}
			set
			{
				this.toMailAddr = value;
			}
		}

		public string SmtpUser
		{
			get
			{
				return this.smtpUser;
			}
			set
			{
				this.smtpUser = value;
			}
		}

		/// <summary>
		/// Kept and returned as given, and copied by Clone along with the other credentials.
		/// </summary>
		public string SmtpPassword
		{
			get
			{
				return this.smtpPassword;
			}
			set
			{
				this.smtpPassword = value;
			}
		}

		public string SubjectMail
		{
			get
			{
				return this.subjectMail;
			}
			set
			{
				this.subjectMail = value;
			}
		}

		public string TextMail
		{
			get
			{
				return this.textMail;
			}
			set
			{
				this.textMail = value;
			}
		}

		public string AuthMode
		{
			get
			{
				return this.authMode;
			}
			set
			{
				this.authMode = value;
			}
		}

		public ushort SmtpPort
		{
			get
			{
				return this.smtpPort;
			}
			set
			{
				this.smtpPort = value;
			}
		}

		public bool SSL
		{
			get
			{
				return this.sSL;
			}
			set
			{
				this.sSL = value;
			}
		}

		public string FileName
		{
			get
			{
				return this.fileName;
			}
			set
			{
				this.fileName = value;
			}
		}

		public bool MailVideo
		{
			get
			{
				return this.mailVideo;
			}
			set
			{
				this.mailVideo = value;
			}
		}

		public string FileSuffix
		{
			get
			{
				return this.fileSuffix;
			}
			set
			{
				this.fileSuffix = value;
			}
		}

		public bool MailOnAlarm
		{
			get
			{
				return this.mailOnAlarm;
			}
			set
			{
				this.mailOnAlarm = value;
			}
		}

		public bool FileAttach
		{
			get
			{
				return this.fileAttach;
			}
			set
			{
				this.fileAttach = value;
			}
		}

		public bool MotionTrigger
		{
			get
			{
				return this.motionTrigger;
			}
			set
			{
				this.motionTrigger = value;
			}
		}

		public bool AudioTrigger
		{
			get
			{
				return this.audioTrigger;
			}
			set
			{
				this.audioTrigger = value;
			}
		}

		public bool SensorTrigger
		{
			get
			{
				return this.sensorTrigger;
			}
			set
			{
				this.sensorTrigger = value;
			}
		}

		public bool LossTrigger
		{
			get
			{
				return this.lossTrigger;
			}
			set
			{
				this.lossTrigger = value;
			}
		}

		public string Pop3Server
		{
			get
			{
				return this.pop3Server;
			}
			set
			{
				this.pop3Server = value;
			}
		}

		public string Pop3User
		{
			get
			{
				return this.pop3User;
			}
			set
			{
				this.pop3User = value;
			}
		}

		public string Pop3Password
		{
			get
			{
				return this.pop3Password;
			}
			set
			{
				this.pop3Password = value;
			}
		}

		public bool PeriodicEnabled
		{
			get
			{
				return this.periodicEnabled;
			}
			set
			{
				this.periodicEnabled = value;
			}
		}

		public string PeriodicImageName
		{
			get
			{
				return this.periodicImageName;
			}
			set
			{
				this.periodicImageName = value;
			}
		}

		public string PeriodicSuffix
		{
			get
			{
				return this.periodicSuffix;
			}
			set
			{
				this.periodicSuffix = value;
			}
		}

		public bool ScheduledPeriod
		{
			get { return this.scheduledPeriod; }
			set { this.scheduledPeriod = value; }
		}
		
		public TimeSpan SendInterval
		{
			get { return this.sendInterval; }
			set { this.sendInterval = value; }
		}
		
		public bool ActionPeriod
		{
			get { return this.actionPeriod; }
			set { this.actionPeriod = value; }
		}
		
		/// <summary>
		/// Empty; Clone relies on it and then fills the private fields through an object
		/// initializer, which is allowed because it runs inside the class.
		/// </summary>
		public MailConfig()
		{
		}
		
		/// <summary>
		/// Returns a new MailConfig with all 29 fields copied. Strings are immutable and the
		/// remaining fields are value types, so changing the clone does not affect this instance.
		/// The result is typed object, as ICloneable requires, so callers cast it back.
		/// </summary>
		public object Clone()
		{
			return new MailConfig()
			       {
			       	actionPeriod      = this.actionPeriod,
			       	fromMailAddr      = this.fromMailAddr,
			       	smtpPassword      = this.smtpPassword,
			       	smtpPort          = this.smtpPort,
			       	smtpServer        = this.smtpServer,
			       	smtpUser          = this.smtpUser,
			       	subjectMail       = this.subjectMail,
			       	textMail          = this.textMail,
			       	toMailAddr        = this.toMailAddr,
			       	audioTrigger      = this.audioTrigger,
			       	fileAttach        = this.fileAttach,
			       	fileName          = this.fileName,
			       	fileSuffix        = this.fileSuffix,
			       	lossTrigger       = this.lossTrigger,
			       	mailEnabled       = this.mailEnabled,
			       	motionTrigger     = this.motionTrigger,
			       	sensorTrigger     = this.sensorTrigger,
			       	sSL               = this.sSL,
			       	mailVideo         = this.mailVideo,
			       	pop3Password      = this.pop3Password,
			       	pop3Server        = this.pop3Server,
			       	pop3User          = this.pop3User,
			       	periodicEnabled   = this.periodicEnabled,
			       	periodicImageName = this.periodicImageName,
			       	periodicSuffix    = this.periodicSuffix,
			       	scheduledPeriod   = this.scheduledPeriod,
			       	sendInterval      = this.sendInterval,
			       	authMode          = this.authMode,
			       	mailOnAlarm       = this.mailOnAlarm
			       };
		}
	}
}
