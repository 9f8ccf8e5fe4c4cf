/*
 * Holds one set of FTP upload settings as plain mutable values: connection fields, file naming,
 * which triggers start an upload, and periodic sending. No property validates or cross-checks its
 * value, so any string, including null or empty, and any int are stored as given. Clone produces a
 * separate instance by copying each of the 22 fields. Those fields are bools, an int, strings and
 * a TimeSpan, so the copy shares no mutable state with the source.
 */
using System;

namespace Peldatro.NSeries
{
	/// <summary>
	/// Implements ICloneable, so callers receive Clone's result as object and must cast it back to
	/// FTPConfig.
	/// </summary>
	public class FTPConfig : ICloneable
	{
		/// <summary>
		/// Fields are read and written only through the matching properties and Clone. A field
		/// added here stays at its default in clones unless it is also listed in Clone's
		/// initializer.
		/// </summary>
		private bool ftpOn;
		
		private bool ftpSave;
		
		private string ftpURL;
		
		private string ftpPath;
		
		private string ftpUser;
		
		private string ftpPsw;
		
		private bool ftpPassive;
		
		/// <summary>
		/// Stored as a raw int with no range check; its meaning is left to the code that reads it.
		/// </summary>
		private int ftpStream;
		
		private bool ftpVideo;
		
		private string fileName;
		
		private string fileSuffix;
		
		private bool motionTrigger;
		
		private bool audioTrigger;
		
		private bool sensorTrigger;
		
		private bool lossTrigger;
		
		private bool actionPeriod;
		
		private bool periodicEnabled;
		
		private string periodPath;
		
		private string periodImageName;
		
		private string periodSuffix;
		
		private bool scheduledPeriod;
		
		/// <summary>
		/// A value type, so a clone gets its own copy; it starts as TimeSpan.Zero on a new
		/// instance.
		/// </summary>
		private TimeSpan sendInterval;

		public bool FTPOn
		{
			get
			{
				return this.ftpOn;
			}
			set
			{
				this.ftpOn = value;
			}
		}

		public bool FTPSave
		{
			get
			{
				return this.ftpSave;
			}
			set
			{
				this.ftpSave = value;
			}
		}

		public string FtpUrl
		{
			get
			{
				return this.ftpURL;
			}
			set
			{
				this.ftpURL = value;
			}
		}

		public string FtpPath
		{
			get
			{
				return this.ftpPath;
			}
			set
			{
				this.ftpPath = value;
			}
		}

		public string FtpUser
		{
			get
			{
				return this.ftpUser;
			}
			set
			{
				this.ftpUser = value;
			}
		}

		public string FtpPsw
		{
			get
			{
				return this.ftpPsw;
			}
			set
			{
				this.ftpPsw = value;
			}
		}

		public bool FtpPassive
		{
			get
			{
				return this.ftpPassive;
			}
			set
			{
				this.ftpPassive = value;
			}
		}

		public int FtpStream
		{
			get
			{
				return this.ftpStream;
			}
			set
			{
				this.ftpStream = value;
			}
		}

		public bool FtpVideo
		{
			get
			{
				return this.ftpVideo;
			}
			set
			{
				this.ftpVideo = value;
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

		public bool ActionPeriod
		{
			get
			{
				return this.actionPeriod;
			}
			set
			{
				this.actionPeriod = value;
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

		public string PeriodPath
		{
			get
			{
				return this.periodPath;
			}
			set
			{
				this.periodPath = value;
			}
		}

		public string PeriodImageName
		{
			get
			{
				return this.periodImageName;
			}
			set
			{
				this.periodImageName = value;
			}
		}

		public string PeriodSuffix
		{
			get
			{
				return this.periodSuffix;
			}
			set
			{
				this.periodSuffix = value;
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
		
		/// <summary>
		/// Leaves every field at its default: bools false, strings null, ftpStream 0 and
		/// sendInterval TimeSpan.Zero. Readers must therefore handle null strings on an
		/// unconfigured instance.
		/// </summary>
		public FTPConfig()
		{
		}
		
		public object Clone()
		{
			// The initializer runs after the empty constructor and sets fields directly, bypassing
			// the properties. Each setter only stores its value, so the result matches setting
			// them through the properties.
			return new FTPConfig()
			       {
			       	actionPeriod = this.actionPeriod,
			       	ftpPath = this.ftpPath,
			       	ftpPsw = this.ftpPsw,
			       	ftpURL = this.ftpURL,
			       	ftpUser = this.ftpUser,
			       	audioTrigger = this.audioTrigger,
			       	fileName = this.fileName,
			       	fileSuffix = this.fileSuffix,
			       	ftpOn = this.ftpOn,
			       	ftpPassive = this.ftpPassive,
			       	ftpSave = this.ftpSave,
			       	ftpStream = this.ftpStream,
			       	ftpVideo = this.ftpVideo,
			       	lossTrigger = this.lossTrigger,
			       	motionTrigger = this.motionTrigger,
			       	sensorTrigger = this.sensorTrigger,
			       	periodicEnabled = this.periodicEnabled,
			       	periodImageName = this.periodImageName,
			       	periodPath = this.periodPath,
			       	periodSuffix = this.periodSuffix,
			       	scheduledPeriod = this.scheduledPeriod,
			       	sendInterval = this.sendInterval
			       };
		}
	}
}
