/*
 * RTSP source for these cameras that differs from the base only in its constructor, which turns on
 * RTCP sending with an interval value of 5000 after the base constructor has run.
 */
using Peldatro.Camera;
using Peldatro.CameraStream;
using Peldatro.Log4net.Extensions;
using Peldatro.Net;
using Peldatro.WebSourceView;
using System.Net.Sockets;
using VideoSource;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Windows.Forms;
using Peldatro.Player;
using Peldatro.AudioFilter;
using Microsoft.Extensions.Logging;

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
