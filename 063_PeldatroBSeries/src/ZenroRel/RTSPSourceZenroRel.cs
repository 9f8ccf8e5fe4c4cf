using Peldatro.Camera;
using Peldatro.CameraStream;
using Peldatro.CameraStream.FrameData;
using Peldatro.Log4net.Extensions;
using Peldatro.Net;
using Peldatro.Net.Rtp;
using Peldatro.Net.Rtsp;
using Peldatro.PlayerPrimitives;
using Peldatro.WebSourceView;
using BSeries;
using BSeries.Mjpeg;
using BSeries.MPeg4Video;
using BSeries.RTPSecureV2;
using System.Net.Sockets;
using VideoSource;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Windows.Forms;
using Peldatro.Player;
using Peldatro.Net.SDP;
using Peldatro.AudioFilter;
using Microsoft.Extensions.Logging;
using Peldatro.Extensions.ByteExtensions;

namespace Peldatro.BSeries.ZenroRel
{
	public class RTSPSourceZenroRel : RTSPSource
	{
		public RTSPSourceZenroRel(string endAddress, ConString connectingParams, Peldatro.CameraStream.StreamInfo streamInfo)
			: base(endAddress, connectingParams, streamInfo)
		{
			RTCPSendEnabled = true;
			RTCPSendInterval = 5000;
		}
	}
}
