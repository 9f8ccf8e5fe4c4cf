/*
 * Motion detector settings extended with recording options: whether to record, a save mode, time
 * and size limits with a limit type, and pre- and post-event recording times. All of them are
 * plain auto-properties with no validation.
 */
using Peldatro.Camera;
using Peldatro.DeviceStreamReceptionInterface;
using Peldatro.MotionDetection;
using VideoSource;
using Newtonsoft.Json;
using Peldatro.WebSourceView;
using Peldatro.BSeries.Support;

namespace Peldatro.BSeries.ZenroRel
{
	public sealed class MotionDetectorConfigExtended : MotionDetectorConfig
	{
		public bool RecordSwitch
		{
			get;
			set;
		}

		public byte RecordSaveMode
		{
			get;
			set;
		}

		public int MaxRecordTime
		{
			get;
			set;
		}

		public long MaxRecordSize
		{
			get;
			set;
		}

		public RecordLimitType RecordLimitType
		{
			get;
			set;
		}

		public int PreRecordTime
		{
			get;
			set;
		}

		public int PostRecordTime
		{
			get;
			set;
		}
	}
}
