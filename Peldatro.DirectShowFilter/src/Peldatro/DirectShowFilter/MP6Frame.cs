/*
 * Holds one frame from FileSourceStream.ReadFrame: its header, any parsed extension headers, and
 * the payload.
 */
namespace Peldatro.DirectShowFilter
{
	class MP6Frame
	{
		public byte[] content = null;
		public HV_FRAME_HEAD frameHead = new HV_FRAME_HEAD();
		public EXT_FRAME_VIDEO_HEAD extVideoFrameHead = new EXT_FRAME_VIDEO_HEAD();
		public EXT_FRAME_AUDIO_HEAD extAudioFrameHead = new EXT_FRAME_AUDIO_HEAD();
	}
}
