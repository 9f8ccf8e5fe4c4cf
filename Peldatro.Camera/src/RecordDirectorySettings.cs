/*
 * Serializable settings for where and how recordings are written: directory and credentials, file
 * prefix, container format, file length, pre- and post-buffer lengths, and two free-space limits.
 * FileLength is the only validated property. It must lie between one minute and one hour
 * inclusive, and every constructor assigns it through the setter. The default constructor fills
 * values through the virtual InitializeParams, which leaves ContainerFormat at its default. Clone
 * copies each value through the protected copy constructor.
 */
using System;


namespace Peldatro.Camera
{
	[Serializable]
	public class RecordDirectorySettings: IRecordDirectorySettings
	{
		public readonly TimeSpan FileLengthMin = new TimeSpan(0, 1, 0);
		public readonly TimeSpan FileLengthMax = new TimeSpan(1, 0, 0);
		/// <summary>
		/// Equal to 2^31, half of DiskFreeSpaceLimitDefault.
		/// </summary>
		public const long DiskFreeSpaceLimitCrashDefault = 2147483648;
		public const long DiskFreeSpaceLimitDefault = 4294967296;

		protected TimeSpan fileLength;

		public virtual long DiskFreeSpaceLimit { get; set; }
		public virtual long DiskFreeSpaceLimitCrash { get; set; }
		public virtual ContainerFormat ContainerFormat { get; set; }

		public virtual TimeSpan FileLength
		{
			get { return fileLength; }
			set
			{
				// The bounds are inclusive: 30 seconds throws, while exactly 1 minute or 1 hour is
				// accepted.
				if (value < FileLengthMin || value > FileLengthMax)
					throw new ArgumentOutOfRangeException("FileLength",
														  string.Format(ErrorMessages.OutOfRangeFileLengthException,
																		FileLengthMin, FileLengthMax));
				fileLength = value;
			}
		}

		public virtual TimeSpan PredBufferLength { get; set; }
		public virtual TimeSpan PostBufferLength { get; set; }

		public virtual string FilePrefix { get; set; }
		public virtual string DirectoryPath { get; set; }
		public virtual string DirectoryLogin { get; set; }
		public virtual string DirectoryPassword { get; set; }

		/// <summary>
		/// Because this method is virtual and called from the base constructor, an override runs
		/// before the derived class's constructor body.
		/// </summary>
		protected virtual void InitializeParams()
		{
			DiskFreeSpaceLimit = DiskFreeSpaceLimitDefault;
			DiskFreeSpaceLimitCrash = DiskFreeSpaceLimitCrashDefault;
			FileLength = new TimeSpan(0, 1, 0);
			PredBufferLength = new TimeSpan(0, 0, 5);
			PostBufferLength = new TimeSpan(0, 0, 5);
			FilePrefix = string.Empty;
			DirectoryPath = string.Empty;
			DirectoryLogin = string.Empty;
			DirectoryPassword = string.Empty;
		}

		public RecordDirectorySettings()
		{
			InitializeParams();
		}

		/// <summary>
		/// The call to this() applies the defaults first. The arguments then overwrite them, and
		/// fileLength is checked by the setter.
		/// </summary>
		public RecordDirectorySettings(string directory, ContainerFormat containerFormat, TimeSpan fileLength, TimeSpan predBufferLength, TimeSpan postBufferLength)
			: this()
		{
			DirectoryPath = directory;
			ContainerFormat = containerFormat;
			FileLength = fileLength;
			PredBufferLength = predBufferLength;
			PostBufferLength = postBufferLength;
		}

		/// <summary>
		/// Does not call InitializeParams; every value comes from the source, and FileLength is
		/// re-checked on assignment.
		/// </summary>
		protected RecordDirectorySettings(RecordDirectorySettings value)
		{
			DiskFreeSpaceLimit = value.DiskFreeSpaceLimit;
			DiskFreeSpaceLimitCrash = value.DiskFreeSpaceLimitCrash;

			ContainerFormat = value.ContainerFormat;
			FileLength = value.FileLength;
			PredBufferLength = value.PredBufferLength;
			PostBufferLength = value.PostBufferLength;

			FilePrefix = value.FilePrefix;
			DirectoryPath = value.DirectoryPath;
			DirectoryLogin = value.DirectoryLogin;
			DirectoryPassword = value.DirectoryPassword;
		}

		public override string ToString()
		{
			return DirectoryPath;
		}

		public virtual object Clone()
		{
			// Always creates a RecordDirectorySettings, so a derived type must override this
			// method to clone as itself.
			return new RecordDirectorySettings(this);
		}
	}// class RecordDirectorySettings
}// namespace Peldatro.Camera
