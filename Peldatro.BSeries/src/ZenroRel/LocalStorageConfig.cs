/*
 * Local disk storage settings that add to StorageConfig a flag for automatic disk cleaning and a
 * numeric cleaning threshold; the properties only hold values and check no range.
 */
using Peldatro.Camera;
using VideoSource;
using Newtonsoft.Json;
using Peldatro.WebSourceView;

namespace Peldatro.BSeries.ZenroRel
{
	public sealed class LocalStorageConfig : StorageConfig
	{
		private bool cleanDiskEnable;
		private long cleanDiskThreshold;

		public bool CleanDiskEnable
		{
			get
			{
				return cleanDiskEnable;
			}
			set
			{
				cleanDiskEnable = value;
			}
		}

		public long CleanDiskThreshold
		{
			get
			{
				return cleanDiskThreshold;
			}
			set
			{
				cleanDiskThreshold = value;
			}
		}
	}
}
