/*
 * Exercises the RTSP client and the RTP frame assemblers against hand-built traffic on the
 * loopback interface. The nested Camera class plays the server side. It accepts one TCP
 * connection, answers each RTSP request and binds a UDP port pair at SETUP. After PLAY it runs a
 * test-supplied callback on its own thread, which sends RTP and RTCP to the ports the client
 * announced. Session tests open an RTSPStream against it, call Start, wait on Camera.Done and then
 * drain frames, while frame tests feed RTPPacket objects built by Rtp straight into RTPFrame_H264
 * or RTPFrame_H265.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Extensions.Logging;
using Peldatro.AudioVideoFormats;
using Peldatro.RTP;
using Peldatro.RTSP;
using VideoSource;
using Xunit;

namespace Peldatro.Tests.RTSP
{
    public class RtspStreamTests
    {
        /// <summary>
        /// SSRC stamped on every RTP packet and sender report from the fake camera, so that
        /// receiver reports can be checked to name it.
        /// </summary>
        private const uint CameraSsrc = 0x11223344;
        private static readonly byte[] Sps = { 0x67, 0x42, 0x00, 0x1F, 0x95, 0xA8, 0x14, 0x01, 0x6E, 0x40 };
        private static readonly byte[] Pps = { 0x68, 0xCE, 0x3C, 0x80 };

        /// <summary>
        /// Builds the DESCRIBE body. With video it holds one H.264 track (payload type 96, 90 kHz
        /// clock) whose fmtp carries Sps and Pps as base64 parameter sets. Without video it holds
        /// only a PCMU audio track, which opening must reject. Every line ends in CRLF as SDP
        /// requires.
        /// </summary>
        private static string Sdp(bool withVideo) =>
            "v=0\r\no=- 1 1 IN IP4 127.0.0.1\r\ns=Live\r\nt=0 0\r\n" +
            (withVideo ? "m=video 0 RTP/AVP 96\r\na=rtpmap:96 H264/90000\r\n" +
                         "a=fmtp:96 packetization-mode=1;sprop-parameter-sets=" + Convert.ToBase64String(Sps) + "," + Convert.ToBase64String(Pps) + "\r\n" +
                         "a=control:trackID=1\r\n"
                       : "m=audio 0 RTP/AVP 0\r\na=rtpmap:0 PCMU/8000/1\r\na=control:trackID=2\r\n");

        /// <summary>
        /// Builds a 12-byte RTP header followed by the payload: version 2 with no padding,
        /// extension or CSRC, payload type 96 with the marker bit above it, the low 16 bits of seq,
        /// then timestamp and CameraSsrc big-endian. For example, seq 258 gives bytes 2 and 3 of
        /// 0x01 and 0x02.
        /// </summary>
        private static byte[] Rtp(int seq, uint timestamp, bool marker, params byte[] payload)
        {
            var p = new byte[12 + payload.Length];
            p[0] = 0x80;
            p[1] = (byte)((marker ? 0x80 : 0) | 96);
            p[2] = (byte)(seq >> 8); p[3] = (byte)seq;
            Put(p, 4, timestamp);
            Put(p, 8, CameraSsrc);
            Buffer.BlockCopy(payload, 0, p, 12, payload.Length);
            return p;
        }

        /// <summary>
        /// Put writes v big-endian into b[i..i+3], and Get reads the same four bytes back, so Get
        /// after Put returns the value written.
        /// </summary>
        private static void Put(byte[] b, int i, uint v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }
        private static uint Get(byte[] b, int i) => (uint)(b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]);
        /// <summary>
        /// Joins the byte arrays in argument order.
        /// </summary>
        private static byte[] Cat(params byte[][] parts) => parts.SelectMany(x => x).ToArray();
        /// <summary>
        /// Annex B start code that the assembler puts before each NAL unit in its output.
        /// </summary>
        private static readonly byte[] StartCode = { 0, 0, 0, 1 };

        /// <summary>
        /// A camera on 127.0.0.1: answers OPTIONS, DESCRIBE, SETUP (UDP) and PLAY on one TCP
        /// connection; after PLAY it runs <c>play</c> with its RTP/RTCP sockets and the client's ports.
        /// </summary>
        private sealed class Camera : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free port. Port reads it back after Start, so
            /// DESCRIBE's Content-Base and the client use the same number.
            /// </summary>
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly string sdp;
            private readonly Action<Camera> play;
            /// <summary>
            /// Raw request texts without their closing blank line. Serve adds to the list under a
            /// lock because it runs on its own thread while the test reads.
            /// </summary>
            public readonly List<string> Requests = new List<string>();
            /// <summary>
            /// Bound by BindPair at SETUP and null until then, which Dispose allows for.
            /// </summary>
            public Socket Rtp, Rtcp;
            public IPEndPoint ClientRtp, ClientRtcp;
            /// <summary>
            /// Set after the play callback returns, so a waiting test knows that all camera traffic
            /// has been sent.
            /// </summary>
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

            /// <summary>
            /// The listener starts before the serve thread, so a client may connect as soon as the
            /// constructor returns. Background threads do not keep the test process alive.
            /// </summary>
            public Camera(string sdp, Action<Camera> play)
            {
                this.sdp = sdp;
                this.play = play;
                listener.Start();
                new Thread(Serve) { IsBackground = true }.Start();
            }

            /// <summary>
            /// Accepts a single client and handles its requests until the peer closes (Receive
            /// returns 0) or Dispose stops the sockets. Stopping the sockets surfaces as one of the
            /// two caught exceptions.
            /// </summary>
            private void Serve()
            {
                try
                {
                    using (var client = listener.AcceptSocket())
                    {
                        var text = "";
                        var buffer = new byte[4096];
                        int n;
                        while ((n = client.Receive(buffer)) > 0)
                        {
                            // Bytes are buffered as text because a request may arrive split over
                            // several reads, or several may come in one read. Only complete
                            // requests ending in a blank line are handled; the remainder waits for
                            // more data.
                            text += Encoding.ASCII.GetString(buffer, 0, n);
                            int end;
                            while ((end = text.IndexOf("\r\n\r\n")) >= 0)
                            {
                                string request = text.Substring(0, end);
                                text = text.Substring(end + 4);
                                lock (Requests) Requests.Add(request);
                                string answer = Answer(request);
                                if (answer != null)
                                    client.Send(Encoding.ASCII.GetBytes(answer));
                                // The callback runs on a fresh thread after the PLAY answer has
                                // been sent, so the serve loop keeps reading (for TEARDOWN) while
                                // packets flow.
                                if (request.StartsWith("PLAY"))
                                    new Thread(() => { play(this); Done.Set(); }) { IsBackground = true }.Start();
                            }
                        }
                    }
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }

            /// <summary>
            /// Echoes the request's CSeq in a 200 answer. The method is the text before the first
            /// space, and OPTIONS, PLAY and any unknown method share the default answer.
            /// </summary>
            private string Answer(string request)
            {
                string cseq = Regex.Match(request, @"CSeq: (\d+)").Groups[1].Value;
                string head = "RTSP/1.0 200 OK\r\nCSeq: " + cseq + "\r\n";
                switch (request.Substring(0, request.IndexOf(' ')))
                {
                    case "DESCRIBE":
                        // Content-Length counts characters, which equals bytes here because the
                        // SDP is plain ASCII.
                        return head + "Content-Base: rtsp://127.0.0.1:" + Port + "/live/\r\nContent-Type: application/sdp\r\nContent-Length: " +
                               sdp.Length + "\r\n\r\n" + sdp;
                    case "SETUP":
                        // Takes the client's RTP and RTCP ports from its Transport header so that
                        // play can send to them. It then binds its own pair and returns both pairs
                        // in the Transport answer, along with a fixed session id.
                        var ports = Regex.Match(request, @"client_port=(\d+)-(\d+)");
                        ClientRtp = new IPEndPoint(IPAddress.Loopback, int.Parse(ports.Groups[1].Value));
                        ClientRtcp = new IPEndPoint(IPAddress.Loopback, int.Parse(ports.Groups[2].Value));
                        BindPair();
                        return head + "Transport: RTP/AVP;unicast;client_port=" + ports.Groups[1].Value + "-" + ports.Groups[2].Value +
                               ";server_port=" + ((IPEndPoint)Rtp.LocalEndPoint).Port + "-" + ((IPEndPoint)Rtcp.LocalEndPoint).Port +
                               "\r\nSession: 4F5A1B;timeout=60\r\n\r\n";
                    // No answer is sent for TEARDOWN.
                    case "TEARDOWN":
                        return null;
                    default:
                        return head + "Public: OPTIONS, DESCRIBE, SETUP, PLAY, TEARDOWN\r\n\r\n";
                }
            }

            /// <summary>
            /// Keeps trying until an RTP port p and an RTCP port p+1 are both free. The RTP socket
            /// takes any port; if p+1 is taken, both sockets are closed and a new pair is tried.
            /// </summary>
            private void BindPair()
            {
                for (;;)
                {
                    Rtp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    Rtp.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                    Rtcp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    try
                    {
                        Rtcp.Bind(new IPEndPoint(IPAddress.Loopback, ((IPEndPoint)Rtp.LocalEndPoint).Port + 1));
                        return;
                    }
                    catch (SocketException)
                    {
                        Rtp.Close();
                        Rtcp.Close();
                    }
                }
            }

            /// <summary>
            /// Stopping the listener ends a pending accept in Serve with an exception that Serve
            /// swallows.
            /// </summary>
            public void Dispose()
            {
                listener.Stop();
                Rtp?.Close();
                Rtcp?.Close();
            }
        }

        /// <summary>
        /// Constructing the stream already runs OPTIONS, DESCRIBE and SETUP against the camera, so
        /// a failed DESCRIBE throws from here. The initializer then sets the RTCP options on the
        /// opened stream.
        /// </summary>
        private static RTSPStream Open(Camera camera, bool rtcp) =>
            new RTSPStream(new ConString { ip = "127.0.0.1" }, camera.Port, "live", NET_PROTOCOL_TYPE.UDP)
            {
                RTCPSendEnabled = rtcp,
                RTCPSendInterval = 200
            };

        // The camera code's path: RTSPStream opens the session (OPTIONS, DESCRIBE, SETUP), Start
        // sends PLAY, RTP arrives over UDP and comes out as H.264 frames; the RTCP timer answers
        // the camera's sender report with a receiver report.
        [Fact]
        public void Session_PlaysH264OverUdp_ReassemblesFramesAndSendsReceiverReport()
        {
            // A 2400-byte IDR NAL unit. Its first byte is the NAL header (type 5, NRI 3), and the
            // rest is filler sent in three FU-A fragments.
            byte[] idr = Enumerable.Range(0, 2400).Select(i => (byte)(i * 7)).ToArray();
            idr[0] = 0x65;
            // A non-IDR slice (header 0x41, type 1) sent as a single NAL unit packet.
            byte[] slice = { 0x41, 0x9A, 0x02, 0x03, 0x04 };
            byte[] report = null;

            using (var camera = new Camera(Sdp(true), c =>
            {
                // Gives the client time after the PLAY answer before the first packet arrives.
                Thread.Sleep(100);
                // Splits the IDR body without its header byte into bytes 1-800, 801-1600 and
                // 1601-2399.
                var fragments = new[] { idr.Skip(1).Take(800), idr.Skip(801).Take(800), idr.Skip(1601) }.Select(f => f.ToArray()).ToArray();
                // Frame one (timestamp 3000, sequences 100-104) is SPS, PPS and the FU-A
                // fragments. FU indicator 0x7C is type 28 with NRI 3, and the FU headers 0x85,
                // 0x05 and 0x45 carry type 5 with the start bit, no bit and the end bit. The
                // receiver rebuilds header 0x65 from the indicator's NRI and the fragment type.
                // Frame two follows 3600 ticks (40 ms at 90 kHz) later.
                var packets = new List<byte[]>
                {
                    Rtp(100, 3000, false, Sps),
                    Rtp(101, 3000, false, Pps),
                    Rtp(102, 3000, false, Cat(new byte[] { 0x7C, 0x85 }, fragments[0])),
                    Rtp(103, 3000, false, Cat(new byte[] { 0x7C, 0x05 }, fragments[1])),
                    Rtp(104, 3000, true, Cat(new byte[] { 0x7C, 0x45 }, fragments[2])),
                    Rtp(105, 6600, true, slice)
                };
                foreach (var p in packets)
                    c.Rtp.SendTo(p, c.ClientRtp);
                // Lets the client take in all six packets before the sender report is sent.
                Thread.Sleep(200);

                // A 28-byte sender report: version 2, packet type 200, length 6 (seven 32-bit
                // words minus one), SSRC, NTP seconds 3900000000 with a zero fraction, RTP
                // timestamp 6600 and packet count 6. The octet count stays 0.
                var sr = new byte[28];
                sr[0] = 0x80; sr[1] = 200; sr[3] = 6;
                Put(sr, 4, CameraSsrc); Put(sr, 8, 3900000000); Put(sr, 16, 6600); Put(sr, 20, 6);

                // Reports before the sender report was read carry no timestamp; like a camera,
                // the sender report is repeated until a report answers it.
                c.Rtcp.ReceiveTimeout = 300;
                var buffer = new byte[1500];
                // Runs up to 30 rounds of 300 ms. Each round resends the report and reads until a
                // receiver report (type 201) with 6600 in its word at offset 24 arrives. A receive
                // timeout throws and ends the round.
                for (int i = 0; i < 30 && report == null; i++)
                {
                    c.Rtcp.SendTo(sr, c.ClientRtcp);
                    try
                    {
                        for (;;)
                        {
                            int n = c.Rtcp.Receive(buffer);
                            if (n > 4 && buffer[1] == 201 && Get(buffer, 24) == 6600)
                            {
                                report = buffer.Take(n).ToArray();
                                break;
                            }
                        }
                    }
                    catch (SocketException) { }
                }
            }))
            using (var stream = Open(camera, true))
            {
                // Format and parameter sets come from DESCRIBE alone, before Start sends PLAY.
                Assert.Equal(StreamFormat.H264, stream.VideoFormat);
                Assert.Equal(Sps, stream.Sps_Nal_Unit_Content);
                Assert.Equal(Pps, stream.Pps_Nal_Unit_Content);

                stream.Start();
                // Waits up to 15 s for the play callback to finish, including the RTCP exchange.
                Assert.True(camera.Done.WaitOne(15000));

                var methods = camera.Requests.Select(r => r.Substring(0, r.IndexOf(' '))).ToArray();
                // TEARDOWN may follow, so only the first four requests are checked.
                Assert.Equal(new[] { "OPTIONS", "DESCRIBE", "SETUP", "PLAY" }, methods.Take(4));
                // The track URL is the Content-Base followed by the SDP control attribute.
                Assert.StartsWith("SETUP rtsp://127.0.0.1:" + camera.Port + "/live/trackID=1 RTSP/1.0", camera.Requests[2]);
                // Serve strips the final line break of each request, so CRLF is appended to let
                // the check match a Session header that ends the request.
                Assert.Contains("Session: 4F5A1B\r\n", camera.Requests[3] + "\r\n");

                var frames = new List<byte[]>();
                // Drains the queued frames until none is left, handing each back with
                // FreeRTPVideoFrame. GetFrameContent fills content and returns the count of valid
                // bytes, so only that prefix is compared.
                for (RTPFrame frame; (frame = stream.GetNextVideoFrame()) != null; stream.FreeRTPVideoFrame(frame))
                {
                    byte[] content = null;
                    int length = frame.GetFrameContent(ref content);
                    Assert.False(frame.IsLost);
                    frames.Add(content.Take(length).ToArray());
                }
                Assert.Equal(2, frames.Count);
                // SPS and PPS from packets with the same timestamp are joined to the IDR in one
                // frame, each unit behind its own start code.
                Assert.Equal(Cat(StartCode, Sps, StartCode, Pps, StartCode, idr), frames[0]);
                Assert.Equal(Cat(StartCode, slice), frames[1]);

                // Receiver report (header, own SSRC, one block about the camera) then SDES.
                Assert.NotNull(report);
                // 44 bytes: a 32-byte receiver report (header length 7, one report block) followed
                // by a 12-byte SDES (length 2).
                Assert.Equal(44, report.Length);
                // 0x81 is version 2 with a count of one.
                Assert.Equal(new byte[] { 0x81, 201, 0, 7 }, report.Take(4));
                // The report block starts at offset 8 with the camera's SSRC; offset 16 holds the
                // highest sequence received, 105.
                Assert.Equal(CameraSsrc, Get(report, 8));
                Assert.Equal(105u, Get(report, 16));
                // The SDES chunk names the client's own SSRC (the same as the reporter's at offset
                // 4) and ends in four zero bytes.
                Assert.Equal(new byte[] { 0x81, 202, 0, 2 }, report.Skip(32).Take(4));
                Assert.Equal(Get(report, 4), Get(report, 36));
                Assert.Equal(new byte[4], report.Skip(40));
            }
        }

        // A frame with a missing fragment (sequence gap) is given up as lost, not passed on broken.
        [Fact]
        public void H264Frame_MissingFragment_IsLost()
        {
            var frame = new RTPFrame_H264(new ConString { ip = "127.0.0.1" });
            // An FU-A start (seq 10) and end (seq 12), with seq 11 never delivered.
            frame.AddPacket(new RTPPacket(Rtp(10, 90, false, 0x7C, 0x85, 1, 2)));
            frame.AddPacket(new RTPPacket(Rtp(12, 90, true, 0x7C, 0x45, 5, 6)));

            byte[] content = null;
            // The end fragment makes the frame complete, yet its content is empty and it counts as
            // lost because of the gap.
            Assert.True(frame.IsComplete);
            Assert.Equal(0, frame.GetFrameContent(ref content));
            Assert.True(frame.IsLost);
            Assert.Contains(frame.FrameError, e => e is LogSequenceNumberMissingException);
        }

        // An H.265 camera's parameter sets come out of the session as the SDP gives them.
        [Fact]
        public void Session_H265Describe_GivesVpsSpsPps()
        {
            byte[] vps = { 0x40, 0x01, 0x0C, 0x01, 0xFF, 0xFF }, sps = { 0x42, 0x01, 0x01, 0x01, 0x60 }, pps = { 0x44, 0x01, 0xC1, 0x72 };
            string sdp = "v=0\r\no=- 1 1 IN IP4 127.0.0.1\r\ns=Live\r\nt=0 0\r\nm=video 0 RTP/AVP 96\r\na=rtpmap:96 H265/90000\r\n" +
                         "a=fmtp:96 sprop-vps=" + Convert.ToBase64String(vps) + ";sprop-sps=" + Convert.ToBase64String(sps) +
                         ";sprop-pps=" + Convert.ToBase64String(pps) + "\r\na=control:trackID=1\r\n";
            // Open does not send PLAY, so this play callback never runs; the test only checks what
            // DESCRIBE yields.
            using (var camera = new Camera(sdp, c => { }))
            using (var stream = Open(camera, false))
            {
                Assert.Equal(StreamFormat.H265, stream.VideoFormat);
                Assert.Equal(vps, stream.Sprop_Vps_Content);
                Assert.Equal(sps, stream.Sprop_Sps_Content);
                Assert.Equal(pps, stream.Sprop_Pps_Content);
            }
        }

        // Fragments around the sequence number wrap, the last two swapped on the way, keep their order.
        [Fact]
        public void H264Frame_ReorderedAcrossSequenceWrap_IsReassembled()
        {
            var frame = new RTPFrame_H264(new ConString { ip = "127.0.0.1" });
            // Sequences 65535, 1 and 0 arrive in that order. The assembler must place 65535 before
            // 0 and 1 across the 16-bit wrap and join fragment bytes 1 to 6 after the rebuilt
            // header 0x65.
            frame.AddPacket(new RTPPacket(Rtp(65535, 90, false, 0x7C, 0x85, 1, 2)));
            frame.AddPacket(new RTPPacket(Rtp(1, 90, true, 0x7C, 0x45, 5, 6)));
            frame.AddPacket(new RTPPacket(Rtp(0, 90, false, 0x7C, 0x05, 3, 4)));

            byte[] content = null;
            int length = frame.GetFrameContent(ref content);
            Assert.False(frame.IsLost);
            Assert.Equal(new byte[] { 0, 0, 0, 1, 0x65, 1, 2, 3, 4, 5, 6 }, content.Take(length));
        }

        // One STAP-A packet holding SPS, PPS and a small IDR slice is a whole frame.
        [Fact]
        public void H264Frame_StapAWithThreeUnits_IsReassembled()
        {
            byte[] idr = { 0x65, 0x88, 0x84, 0x21, 0xA0 };
            var frame = new RTPFrame_H264(new ConString { ip = "127.0.0.1" });
            // STAP-A indicator 0x78 is type 24 with NRI 3. Each unit follows its 16-bit big-endian
            // size.
            frame.AddPacket(new RTPPacket(Rtp(20, 90, true, Cat(new byte[] { 0x78, 0, (byte)Sps.Length }, Sps,
                new byte[] { 0, (byte)Pps.Length }, Pps, new byte[] { 0, (byte)idr.Length }, idr))));

            byte[] content = null;
            int length = frame.GetFrameContent(ref content);
            Assert.False(frame.IsLost);
            Assert.Equal(Cat(StartCode, Sps, StartCode, Pps, StartCode, idr), content.Take(length));
        }

        // An H.265 aggregation packet with decoding order numbers (sprop-max-don-diff 1):
        // two bytes of DONL before the first unit, one byte of DOND before the next.
        [Fact]
        public void H265Frame_AggregationPacketWithDon_IsReassembled()
        {
            byte[] vps = { 0x40, 0x01, 0x0C, 0x01, 0xFF, 0xFF }, sps = { 0x42, 0x01, 0x01, 0x01, 0x60 };
            // The second argument is the sprop-max-don-diff of 1 named in the comment above, which
            // makes the assembler expect DONL and DOND fields.
            var frame = new RTPFrame_H265(new ConString { ip = "127.0.0.1" }, 1);
            // Payload header 0x60 0x01 is type 48, an aggregation packet. Then come DONL 0x0007, a
            // size and the VPS, followed by DOND 0, a size and the SPS.
            frame.AddPacket(new RTPPacket(Rtp(30, 90, true, Cat(new byte[] { 0x60, 0x01, 0, 7, 0, (byte)vps.Length }, vps,
                new byte[] { 0, 0, (byte)sps.Length }, sps))));

            byte[] content = null;
            int length = frame.GetFrameContent(ref content);
            Assert.False(frame.IsLost);
            Assert.Equal(Cat(StartCode, vps, StartCode, sps), content.Take(length));
        }

        // One H.265 aggregation packet holding VPS, SPS, PPS and a small IDR slice is a whole frame.
        [Fact]
        public void H265Frame_AggregationPacketWithFourUnits_IsReassembled()
        {
            byte[] vps = { 0x40, 0x01, 0x0C, 0x01, 0xFF, 0xFF }, sps = { 0x42, 0x01, 0x01, 0x01, 0x60 }, pps = { 0x44, 0x01, 0xC1, 0x72 };
            byte[] idr = { 0x26, 0x01, 0xAF, 0x06, 0xB8 };
            var frame = new RTPFrame_H265(new ConString { ip = "127.0.0.1" });
            // The same aggregation header without decoding order numbers: four units, each after a
            // 16-bit size.
            frame.AddPacket(new RTPPacket(Rtp(40, 90, true, Cat(new byte[] { 0x60, 0x01, 0, (byte)vps.Length }, vps,
                new byte[] { 0, (byte)sps.Length }, sps, new byte[] { 0, (byte)pps.Length }, pps, new byte[] { 0, (byte)idr.Length }, idr))));

            byte[] content = null;
            int length = frame.GetFrameContent(ref content);
            Assert.False(frame.IsLost);
            Assert.Equal(Cat(StartCode, vps, StartCode, sps, StartCode, pps, StartCode, idr), content.Take(length));
        }

        // A frame taken back from the pool gives the header extension of its new packet only.
        [Fact]
        public void Frame_ReusedWithShorterHeaderExtension_GivesNewExtension()
        {
            // The older extension is the longer one, so stale bytes would show if the frame kept
            // the earlier length.
            byte[] oldExtension = { 1, 2, 3, 4, 5, 6, 7, 8 }, newExtension = { 9, 10, 11, 12 };
            var frame = new RTPFrame_H264(new ConString { ip = "127.0.0.1" });
            foreach (var extension in new[] { oldExtension, newExtension })
            {
                // Resets the frame before each packet, as when it returns to the pool.
                frame.ClearPacketQueue();
                // The extension block follows the 12-byte header: profile 0xABAC, then the length
                // in 32-bit words (2, then 1), then the body. The SPS follows as a single NAL
                // payload.
                byte[] packet = Rtp(50, 90, true, Cat(new byte[] { 0xAB, 0xAC, 0, (byte)(extension.Length / 4) }, extension, Sps));
                // Sets the X bit in the first header byte so the extension is parsed.
                packet[0] |= 0x10;
                frame.AddPacket(new RTPPacket(packet));
                Assert.Equal(extension, frame.HeaderExtension);
            }
        }

        // The camera opens its RTP port only when it starts sending, so the client's opening
        // packet is refused; reception goes on and the camera's packets arrive.
        [Fact]
        public void UdpReceiver_OpeningPacketRefused_KeepsReceiving()
        {
            // Reserves a free port and closes it again, so nothing listens on the camera's RTP
            // port while the receiver starts.
            var camera = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            camera.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            var cameraRtp = (IPEndPoint)camera.LocalEndPoint;
            camera.Close();

            // Both RTCP endpoints are null, so only RTP is set up.
            var participant = new RtpUdpParticipant(new IPEndPoint(IPAddress.Loopback, 0), cameraRtp, null, null);
            using (var receiver = new RtpReceiver(cameraRtp, null, participant))
            using (var received = new ManualResetEvent(false))
            {
                receiver.NewRTPPacketHandlers += p => received.Set();
                receiver.Start();
                // Gives the receiver time to send its opening packet to the closed port and meet
                // the refusal.
                Thread.Sleep(300);

                // Reopens the camera on the same port and sends one packet to the participant's
                // local RTP socket. The handler's signal shows that reception survived.
                using (camera = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    camera.Bind(cameraRtp);
                    camera.SendTo(Rtp(1, 90, true, 0x41, 0x9A), participant.RtpSocket.LocalEndPoint);
                    Assert.True(received.WaitOne(3000));
                }
            }
        }

        // A session whose owner takes the raw packets only still counts them, so the RTCP timer
        // sends a receiver report about the camera instead of failing to form one.
        [Fact]
        public void Session_RawPacketsOnly_SendsReceiverReport()
        {
            using (var cameraRtp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            using (var cameraRtcp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            using (var session = new RTPSession(null))
            {
                cameraRtp.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                cameraRtcp.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                // RTCP goes from a local ephemeral port to cameraRtcp, where the test reads the
                // report.
                var participant = new RtpUdpParticipant(new IPEndPoint(IPAddress.Loopback, 0), (IPEndPoint)cameraRtp.LocalEndPoint,
                    new IPEndPoint(IPAddress.Loopback, 0), (IPEndPoint)cameraRtcp.LocalEndPoint, 200);
                session.AddReceiver(new RtpReceiver((IPEndPoint)cameraRtp.LocalEndPoint, (IPEndPoint)cameraRtcp.LocalEndPoint, participant));
                // Only a raw-packet handler is attached, so no frame assembly runs.
                session.RawRtpPacketReceived += (sender, e) => { };
                session.Start();
                cameraRtp.SendTo(Rtp(7, 90, true, 0x41, 0x9A), participant.RtpSocket.LocalEndPoint);

                cameraRtcp.ReceiveTimeout = 3000;
                var buffer = new byte[1500];
                // Skips anything shorter than 8 bytes or not a receiver report. The 3 s timeout
                // makes Receive throw, and the test fail, if no report comes.
                while (cameraRtcp.Receive(buffer) < 8 || buffer[1] != 201) { }
                Assert.Equal(CameraSsrc, Get(buffer, 8));
                // Offset 8 is the reported SSRC, and offset 16 is the highest sequence: 7, from
                // the one packet sent.
                Assert.Equal(7u, Get(buffer, 16));
            }
        }

        /// <summary>
        /// Test logger whose every Log call sets Ended. The test takes any log entry as its signal
        /// that the receiving worker ended.
        /// </summary>
        private sealed class EndLog : ILogger
        {
            public readonly ManualResetEvent Ended = new ManualResetEvent(false);
            public IDisposable BeginScope<TState>(TState state) => null;
            public bool IsEnabled(LogLevel logLevel) => true;
            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter) => Ended.Set();
        }

        // The camera sends interleaved RTP on the RTSP connection, then closes it: the receiving
        // worker ends (and logs so) instead of polling the closed socket forever.
        [Fact]
        public void TcpReceiver_CameraClosesConnection_WorkerEnds()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var log = new EndLog();
            using (var rtsp = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                rtsp.Connect(listener.LocalEndpoint);
                // The participant is built over the client end of the RTSP connection and reports
                // through the test logger.
                var participant = new RtpTcpParticipant(rtsp, 0, log);
                using (var receiver = new RtpReceiver((IPEndPoint)rtsp.RemoteEndPoint, null, participant))
                {
                    receiver.NewRTPPacketHandlers += p => true;
                    receiver.Start();
                    using (var camera = listener.AcceptSocket())
                        camera.Send(Cat(new byte[] { 0x24, 0, 0, 14 }, Rtp(1, 90, true, 0x41, 0x9A)));
                    Assert.True(log.Ended.WaitOne(3000));
                }
            }
            // Stopped only after the receiver and socket are disposed.
            listener.Stop();
        }

        // The RTP timestamp wraps while a frame still lacks its last packet: that frame comes out
        // first, marked lost, and the frame after the wrap follows it.
        [Fact]
        public void Session_TimestampWrapsPastUnfinishedFrame_KeepsFrameOrder()
        {
            using (var camera = new Camera(Sdp(true), c =>
            {
                Thread.Sleep(100);
                // An FU-A start at a timestamp just below the 32-bit wrap. Its end never comes,
                // because sequence 2 is skipped.
                c.Rtp.SendTo(Rtp(1, 0xFFFFF000, false, 0x7C, 0x85, 1, 2), c.ClientRtp);
                // A complete single-unit frame after the wrap. Its timestamp is numerically
                // smaller than the first frame's, yet it must come out second.
                c.Rtp.SendTo(Rtp(3, 0xA00, true, 0x41, 0x9A), c.ClientRtp);
                Thread.Sleep(300);
            }))
            using (var stream = Open(camera, false))
            {
                stream.Start();
                Assert.True(camera.Done.WaitOne(15000));

                var frames = new List<uint>();
                for (RTPFrame frame; (frame = stream.GetNextVideoFrame()) != null; stream.FreeRTPVideoFrame(frame))
                    frames.Add(frame.Timestamp);
                // The unfinished frame is still handed out, ahead of the later one.
                Assert.Equal(new[] { 0xFFFFF000, 0xA00u }, frames);
            }
        }

        // A DESCRIBE answer without a video stream fails the opening.
        [Fact]
        public void Session_DescribeWithoutVideo_FailsToOpen()
        {
            using (var camera = new Camera(Sdp(false), c => { }))
            {
                // Opening fails inside the constructor, and the cause is wrapped as the inner
                // exception.
                var e = Assert.Throws<RTSPSessionOpeningException>(() => Open(camera, false));
                Assert.IsType<ServerAnswerNotContainRequiredDataException>(e.InnerException);
            }
        }
    }
}
