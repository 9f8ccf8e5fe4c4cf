/*
 * Sends talk-back audio to an N-series camera. Start ignores the caller's stream description,
 * substitutes fixed 8 kHz 8-bit PCMA settings and a 2000-byte buffer, then hands control to the
 * base handler. SendSoundToDevice wraps each chunk between multipart boundary bytes built once in
 * the constructor. It then POSTs the chunk over HTTP 1.0 to the camera's transmit CGI path, under
 * a user segment that the constructor chose from the camera group.
 */
using System.IO;
using System.Net;
using Peldatro.Camera.TalkHandler;
using Peldatro.CameraStream;

namespace Peldatro.NSeries
{
    public class TalkHandler : BaseTalkHandler
    {
        #region fields
        private Peldatro.Camera.IAMCamera device;
        private string user = string.Empty;
        private byte[] bytePrefix;
        private byte[] bytePostfix;
        #endregion

        #region constructors
        /// <summary>
        /// If any step after the base constructor throws, it disposes what was set up and rethrows
        /// inside TalkHandlerInitException carrying the connection string, or null when device is
        /// null.
        /// </summary>
        public TalkHandler(Peldatro.Camera.IAMCamera device)
            : base(device.conString, 2048, 8)
        {
            try
            {
                this.device = device;
                System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
                string strPrefix = "--myboundary\r\nContent-Type: audio/wav\r\n";
                bytePrefix = ascii.GetBytes(strPrefix);

                strPrefix = "\r\n--myboundary\r\n";
                bytePostfix = ascii.GetBytes(strPrefix);
	            // Only a Camera in the N37210 group gets "operator"; any other device, including
	            // one that is not a Camera, gets "view".
	            user = device is Camera && (device as Camera).IsN37210Group ? "operator" : "view";
            }
            catch (System.Exception e)
            {
                Dispose();
                throw new TalkHandlerInitException(device == null ? null : device.conString, e);
            }
        }
        #endregion

        #region methods

        public override void Start(StreamInfo streamInfo)
        {
            // A-law at 8000 samples per second and 8 bits per sample is 8000 bytes per second,
            // which matches the 64000 bit/s bitrate.
            StreamInfo bcStreamInfo = new StreamInfo()
                                                       {
                                                           AudioFormat = Peldatro.AudioVideoFormats.StreamFormat.PCMA,
                                                           AudioSamplesPerSec = 8000,
                                                           AudioFrameLength = 1000,
                                                           AudioBitsPerSample = 8,
                                                           AudioBitrate = 64000
                                                       };
            // At 8000 bytes per second, 2000 bytes is 250 ms of audio per processing frame.
            BufferSize = GetProcessingFrameLength();

            base.Start(bcStreamInfo);
        }

        protected override int GetProcessingFrameLength()
        {
            return 2000;
        }

        protected override void SendSoundToDevice(byte[] content, int length, int offset = 0)
        {

	        HttpWebRequest request = null;

			try
			{
				// The prefix is 39 ASCII bytes and the postfix 16, so a 2000-byte chunk becomes a
				// 2055-byte body.
				byte[] contentBytes = new byte[bytePrefix.Length + length + bytePostfix.Length];
				System.Buffer.BlockCopy(bytePrefix, 0, contentBytes, 0, bytePrefix.Length);
				// Copies length bytes starting at offset, so content must hold at least offset +
				// length bytes.
				System.Buffer.BlockCopy(content, offset, contentBytes, bytePrefix.Length, length);
				System.Buffer.BlockCopy(bytePostfix, 0, contentBytes, bytePrefix.Length + length, bytePostfix.Length);

				request = Peldatro.WebSourceView.HttpSource.GetWebRequest(string.Format("http://{0}/cgi-bin/{1}/transmit", device.conString.ip, user), device.conString, device.NetworkTimeouts);
				request.Method = "POST";
				request.ContentType = "multipart/form-data; boundary=--myboundary";
				request.ProtocolVersion = HttpVersion.Version10;
				request.ContentLength = contentBytes.Length;

				using (Stream stream = request.GetRequestStream())
				{
					stream.Write(contentBytes, 0, contentBytes.Length);
				}
			}
	        finally
	        {
	            // Runs whether or not the write succeeded; the response is never read, and any
	            // exception still reaches the caller.
	            if (request != null)
	                request.Abort();
	        }
        }
        #endregion
    }
}
