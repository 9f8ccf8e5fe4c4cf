// Stands in for the RTSP server of a B series device: av{channel}_{profile} (0 main, 1 sub) with an H.264 track
// (RTP single NAL unit / FU-A packets, 90 kHz, paced at the frame rate) and a G.711 audio track, over UDP or
// TCP interleaved; OPTIONS, DESCRIBE, SETUP, PLAY, PAUSE, GET/SET_PARAMETER, TEARDOWN; Basic auth when
// rtsp_cgi's RtspAuth is open. The device behind it (its paths, users and clips) is an IRtspDevice, so that the
// other series' stand-in (stubs/SeriesCamera) serves its own paths through the same server.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace BSeriesCamera
{
    /// <summary>What the RTSP server asks of the device it streams for.</summary>
    public interface IRtspDevice
    {
        string Realm { get; }
        string ReportedIp { get; }
        string Model { get; }
        bool RtspAuthRequired { get; }
        /// <summary>"alaw" or "mulaw" for the audio track, null for none.</summary>
        string AudioFormat { get; }
        /// <summary>The profile a stream URL names (0 main, 1 sub), -1 for a path the device does not serve.</summary>
        int StreamProfile(string url);
        bool IsUser(string name, string password);
        H264Clip GetVideoClip(int profile);
        byte[] GetAudioClip(string format);
        void Log(string message);
    }

    public class RtspServer
    {
        private const int MaxPayload = 1400;
        private static readonly Regex StreamPath = new Regex(@"/(av|cd)(?<channel>\d+)_(?<profile>\d+)(/|$)", RegexOptions.ExplicitCapture);
        private static readonly Random random = new Random();

        private static int NextRandom(int min, int max)
        {
            lock (random)
                return random.Next(min, max);
        }

        private readonly IRtspDevice device;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private TcpListener listener;
        private IPAddress address;

        /// <summary>The profile of a B series path av{channel}_{profile} (or cd...), -1 for another path.</summary>
        public static int AvProfile(string url)
        {
            var match = StreamPath.Match(url);
            return match.Success ? int.Parse(match.Groups["profile"].Value, CultureInfo.InvariantCulture) : -1;
        }

        public RtspServer(IRtspDevice device)
        {
            this.device = device;
        }

        public void Start(IPAddress address, int port)
        {
            this.address = address;
            listener = new TcpListener(address, port);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            var current = listener;
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = current.AcceptTcpClient(); }
                    catch (Exception) { return; }
                    lock (clients)
                        clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true, Name = "RTSP connection" }.Start();
                }
            }) { IsBackground = true, Name = "RTSP accept " + port }.Start();
        }

        /// <summary>The RTSP connections open now (the viewers).</summary>
        public int ClientCount
        {
            get { lock (clients) return clients.Count; }
        }

        public void Stop()
        {
            try { listener?.Stop(); } catch (Exception) { }
            lock (clients)
            {
                foreach (var client in clients)
                    try { client.Close(); } catch (Exception) { }
                clients.Clear();
            }
        }

        private class Track
        {
            public int PayloadType;
            public uint Ssrc = (uint)NextRandom(0, int.MaxValue);
            public ushort Seq = (ushort)NextRandom(0, 65536);
            public uint Timestamp = (uint)NextRandom(0, int.MaxValue);
            public int Packets, Octets;
            public UdpClient Rtp, Rtcp;
            public IPEndPoint RtpTarget, RtcpTarget;
            public int Channel = -1;
        }

        private class Session
        {
            public string Id = NextRandom(0x10000000, int.MaxValue).ToString("X8", CultureInfo.InvariantCulture);
            public int Profile;
            public H264Clip Clip;
            public byte[] Audio;
            public Track Video, Sound;
            public volatile bool Playing, Stopped;
            public readonly List<Thread> Threads = new List<Thread>();
        }

        private class Connection
        {
            public Stream Stream;
            public readonly object WriteLock = new object();
            public IPAddress Remote;
            public readonly Dictionary<string, Session> Sessions = new Dictionary<string, Session>();
            public Session Pending;
        }

        private void Serve(TcpClient client)
        {
            var connection = new Connection { Stream = client.GetStream(), Remote = ((IPEndPoint)client.Client.RemoteEndPoint).Address };
            try
            {
                client.NoDelay = true;
                while (true)
                {
                    int first = connection.Stream.ReadByte();
                    if (first < 0)
                        break;
                    if (first == '$')
                    {
                        // RTCP (or anything) interleaved by the client: skip it
                        int channel = connection.Stream.ReadByte();
                        int high = connection.Stream.ReadByte(), low = connection.Stream.ReadByte();
                        if (channel < 0 || low < 0)
                            break;
                        // Interleaved frames from the client, such as RTCP receiver reports, are
                        // read and thrown away, and the UDP RTCP sockets are never read either, so
                        // nothing a client reports changes what or how fast this stub sends.
                        Skip(connection.Stream, (high << 8) | low);
                        continue;
                    }
                    if (first == '\r' || first == '\n')
                        continue;
                    string requestLine = (char)first + HttpServer.ReadLine(connection.Stream);
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    string line;
                    while ((line = HttpServer.ReadLine(connection.Stream)) != null && line.Length > 0)
                    {
                        int colon = line.IndexOf(':');
                        if (colon > 0)
                            headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }
                    if (headers.TryGetValue("Content-Length", out string length) && int.TryParse(length, out int bodyLength))
                        Skip(connection.Stream, bodyLength);
                    Handle(connection, requestLine, headers);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                lock (connection.Sessions)
                    foreach (var session in connection.Sessions.Values)
                        StopSession(session);
                if (connection.Pending != null)
                    StopSession(connection.Pending);
                lock (clients)
                    clients.Remove(client);
                try { client.Close(); } catch (Exception) { }
            }
        }

        /// <summary>RTP on an even port and RTCP on the next one: server_port names them as a range, as a device does.</summary>
        private void BindPortPair(Track track)
        {
            while (track.Rtcp == null)
            {
                track.Rtp = new UdpClient(new IPEndPoint(address, 0));
                int port = ((IPEndPoint)track.Rtp.Client.LocalEndPoint).Port;
                try
                {
                    if (port % 2 == 0)
                        track.Rtcp = new UdpClient(new IPEndPoint(address, port + 1));
                }
                catch (SocketException)
                {
                }
                if (track.Rtcp == null)
                    track.Rtp.Close();
            }
        }

        private static void Skip(Stream stream, int count)
        {
            var buffer = new byte[Math.Max(1, Math.Min(count, 65536))];
            while (count > 0)
            {
                int read = stream.Read(buffer, 0, Math.Min(count, buffer.Length));
                if (read <= 0)
                    throw new EndOfStreamException();
                count -= read;
            }
        }

        private void Handle(Connection connection, string requestLine, Dictionary<string, string> headers)
        {
            string[] parts = requestLine.Split(' ');
            string method = parts[0].ToUpperInvariant();
            string url = parts.Length > 1 ? parts[1] : "";
            headers.TryGetValue("CSeq", out string cseq);
            device.Log("RTSP " + method + " " + url);

            var reply = new List<string> { "CSeq: " + (cseq ?? "0") };
            if (method == "OPTIONS")
            {
                reply.Add("Public: OPTIONS, DESCRIBE, SETUP, PLAY, PAUSE, GET_PARAMETER, SET_PARAMETER, TEARDOWN");
                Write(connection, 200, "OK", reply, null);
                return;
            }

            if (!IsAuthorized(headers))
            {
                reply.Add("WWW-Authenticate: Basic realm=\"" + device.Realm + "\"");
                Write(connection, 401, "Unauthorized", reply, null);
                return;
            }

            Session session = null;
            if (headers.TryGetValue("Session", out string sessionHeader))
            {
                string id = sessionHeader.Split(';')[0].Trim();
                lock (connection.Sessions)
                    connection.Sessions.TryGetValue(id, out session);
                // Sessions are looked up only in this TCP connection's table, and closing the
                // connection stops them all; RTSP lets a session outlive its connection and be
                // resumed from another one, but here an id from another connection gets 454.
                if (session == null && method != "SETUP")
                {
                    Write(connection, 454, "Session Not Found", reply, null);
                    return;
                }
            }

            int profile = device.StreamProfile(url);
            switch (method)
            {
                case "DESCRIBE":
                {
                    if (profile < 0)
                    {
                        Write(connection, 404, "Not Found", reply, null);
                        return;
                    }
                    H264Clip clip;
                    try
                    {
                        clip = device.GetVideoClip(profile);
                    }
                    catch (Exception ex)
                    {
                        device.Log("RTSP no video: " + ex.Message);
                        Write(connection, 500, "Internal Server Error", reply, null);
                        return;
                    }
                    string audio = device.AudioFormat;
                    string sdp = BuildSdp(clip, audio);
                    string baseUrl = url.Split('?')[0].TrimEnd('/') + "/";
                    reply.Add("Content-Base: " + baseUrl);
                    reply.Add("Content-Type: application/sdp");
                    Write(connection, 200, "OK", reply, sdp);
                    return;
                }

                case "SETUP":
                {
                    if (profile < 0)
                    {
                        Write(connection, 404, "Not Found", reply, null);
                        return;
                    }
                    if (session == null)
                    {
                        session = connection.Pending;
                        if (session == null)
                        {
                            session = new Session { Profile = profile, Clip = device.GetVideoClip(profile) };
                            string audioFormat = device.AudioFormat;
                            if (audioFormat != null)
                                session.Audio = device.GetAudioClip(audioFormat);
                            connection.Pending = session;
                        }
                    }
                    bool isAudio = url.EndsWith("trackID=2", StringComparison.OrdinalIgnoreCase);
                    if (isAudio && session.Audio == null)
                    {
                        Write(connection, 404, "Not Found", reply, null);
                        return;
                    }
                    var track = new Track { PayloadType = isAudio ? (device.AudioFormat == "mulaw" ? 0 : 8) : 96 };
                    headers.TryGetValue("Transport", out string transport);
                    transport = transport ?? "";
                    string answer;
                    var interleaved = Regex.Match(transport, @"interleaved=(\d+)(-(\d+))?");
                    var clientPort = Regex.Match(transport, @"client_port=(\d+)(-(\d+))?");
                    if (transport.IndexOf("TCP", StringComparison.OrdinalIgnoreCase) >= 0 || interleaved.Success)
                    {
                        track.Channel = interleaved.Success ? int.Parse(interleaved.Groups[1].Value, CultureInfo.InvariantCulture) : (isAudio ? 2 : 0);
                        answer = string.Format(CultureInfo.InvariantCulture, "RTP/AVP/TCP;unicast;interleaved={0}-{1};ssrc={2:X8}",
                            track.Channel, track.Channel + 1, track.Ssrc);
                    }
                    else if (clientPort.Success)
                    {
                        int rtpPort = int.Parse(clientPort.Groups[1].Value, CultureInfo.InvariantCulture);
                        int rtcpPort = clientPort.Groups[3].Success ? int.Parse(clientPort.Groups[3].Value, CultureInfo.InvariantCulture) : rtpPort + 1;
                        BindPortPair(track);
                        track.RtpTarget = new IPEndPoint(connection.Remote, rtpPort);
                        track.RtcpTarget = new IPEndPoint(connection.Remote, rtcpPort);
                        answer = string.Format(CultureInfo.InvariantCulture, "RTP/AVP;unicast;client_port={0}-{1};server_port={2}-{3};ssrc={4:X8}",
                            rtpPort, rtcpPort, ((IPEndPoint)track.Rtp.Client.LocalEndPoint).Port,
                            ((IPEndPoint)track.Rtcp.Client.LocalEndPoint).Port, track.Ssrc);
                    }
                    else
                    {
                        Write(connection, 461, "Unsupported Transport", reply, null);
                        return;
                    }
                    if (isAudio)
                        session.Sound = track;
                    else
                        session.Video = track;
                    lock (connection.Sessions)
                        connection.Sessions[session.Id] = session;
                    connection.Pending = null;
                    reply.Add("Transport: " + answer);
                    // The timeout=60 announced here is never enforced: no timer ends a session, so
                    // it lasts until TEARDOWN or until its connection closes, whether or not the
                    // client sends keep-alives.
                    reply.Add("Session: " + session.Id + ";timeout=60");
                    Write(connection, 200, "OK", reply, null);
                    return;
                }

                case "PLAY":
                {
                    if (session == null)
                    {
                        Write(connection, 454, "Session Not Found", reply, null);
                        return;
                    }
                    string baseUrl = Regex.Replace(url.Split('?')[0], @"/trackID=\d+$", "").TrimEnd('/');
                    var info = new List<string>();
                    if (session.Video != null)
                        info.Add(string.Format(CultureInfo.InvariantCulture, "url={0}/trackID=1;seq={1};rtptime={2}", baseUrl, session.Video.Seq, session.Video.Timestamp));
                    if (session.Sound != null)
                        info.Add(string.Format(CultureInfo.InvariantCulture, "url={0}/trackID=2;seq={1};rtptime={2}", baseUrl, session.Sound.Seq, session.Sound.Timestamp));
                    reply.Add("Session: " + session.Id + ";timeout=60");
                    // A Range header in the PLAY request is ignored; the reply always claims
                    // npt=0.000-, and sending goes on from wherever the looping clip stood,
                    // including after a PAUSE.
                    reply.Add("Range: npt=0.000-");
                    reply.Add("RTP-Info: " + string.Join(",", info));
                    Write(connection, 200, "OK", reply, null);
                    StartSession(connection, session);
                    return;
                }

                case "PAUSE":
                    if (session != null)
                        session.Playing = false;
                    reply.Add("Session: " + (session?.Id ?? ""));
                    Write(connection, 200, "OK", reply, null);
                    return;

                case "TEARDOWN":
                    if (session != null)
                    {
                        StopSession(session);
                        lock (connection.Sessions)
                            connection.Sessions.Remove(session.Id);
                    }
                    Write(connection, 200, "OK", reply, null);
                    return;

                case "GET_PARAMETER":
                case "SET_PARAMETER":
                    // GET_PARAMETER is answered with no body, whatever parameters the request
                    // names, so it serves only as a keep-alive; under RTSP a server would return
                    // the requested values in the body.
                    if (session != null)
                        reply.Add("Session: " + session.Id + ";timeout=60");
                    Write(connection, 200, "OK", reply, null);
                    return;

                default:
                    Write(connection, 405, "Method Not Allowed", reply, null);
                    return;
            }
        }

        private bool IsAuthorized(Dictionary<string, string> headers)
        {
            if (!device.RtspAuthRequired)
                return true;
            // Only Basic credentials are accepted, and the 401 challenge offers only Basic; an
            // Authorization header in Digest form is refused like a missing one.
            if (!headers.TryGetValue("Authorization", out string authorization) || !authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                return false;
            try
            {
                string pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
                int colon = pair.IndexOf(':');
                return colon > 0 && device.IsUser(pair.Substring(0, colon), pair.Substring(colon + 1));
            }
            catch (FormatException)
            {
                return false;
            }
        }

        private string BuildSdp(H264Clip clip, string audioFormat)
        {
            var sdp = new StringBuilder();
            sdp.Append("v=0\r\n");
            sdp.Append("o=- ").Append(DateTime.UtcNow.Ticks / 10000000).Append(" 1 IN IP4 ").Append(device.ReportedIp).Append("\r\n");
            sdp.Append("s=").Append(device.Model).Append("\r\n");
            sdp.Append("c=IN IP4 0.0.0.0\r\n");
            sdp.Append("t=0 0\r\n");
            sdp.Append("a=control:*\r\n");
            sdp.Append("a=range:npt=0-\r\n");
            sdp.Append("m=video 0 RTP/AVP 96\r\n");
            sdp.Append("a=rtpmap:96 H264/90000\r\n");
            sdp.Append("a=fmtp:96 packetization-mode=1;profile-level-id=").Append(clip.ProfileLevelId)
                .Append(";sprop-parameter-sets=").Append(clip.SpropParameterSets).Append("\r\n");
            sdp.Append("a=framerate:").Append(clip.FrameRate).Append("\r\n");
            sdp.Append("a=control:trackID=1\r\n");
            if (audioFormat != null)
            {
                int pt = audioFormat == "mulaw" ? 0 : 8;
                sdp.Append("m=audio 0 RTP/AVP ").Append(pt).Append("\r\n");
                sdp.Append("a=rtpmap:").Append(pt).Append(pt == 0 ? " PCMU/8000\r\n" : " PCMA/8000\r\n");
                sdp.Append("a=control:trackID=2\r\n");
            }
            return sdp.ToString();
        }

        private static void Write(Connection connection, int code, string reason, List<string> headers, string body)
        {
            var text = new StringBuilder();
            text.Append("RTSP/1.0 ").Append(code).Append(' ').Append(reason).Append("\r\n");
            foreach (string header in headers)
                text.Append(header).Append("\r\n");
            text.Append("Server: BSeriesCamera\r\n");
            text.Append("Date: ").Append(DateTime.UtcNow.ToString("r", CultureInfo.InvariantCulture)).Append("\r\n");
            byte[] bodyBytes = body == null ? null : Encoding.UTF8.GetBytes(body);
            if (bodyBytes != null)
                text.Append("Content-Length: ").Append(bodyBytes.Length).Append("\r\n");
            text.Append("\r\n");
            byte[] head = Encoding.UTF8.GetBytes(text.ToString());
            // One write for head and body, so that the reply leaves in one segment as a device's does.
            byte[] reply = new byte[head.Length + (bodyBytes == null ? 0 : bodyBytes.Length)];
            Buffer.BlockCopy(head, 0, reply, 0, head.Length);
            if (bodyBytes != null)
                Buffer.BlockCopy(bodyBytes, 0, reply, head.Length, bodyBytes.Length);
            lock (connection.WriteLock)
            {
                connection.Stream.Write(reply, 0, reply.Length);
                connection.Stream.Flush();
            }
        }

        private void StartSession(Connection connection, Session session)
        {
            session.Playing = true;
            if (session.Threads.Count > 0)
                return;
            if (session.Video != null)
                session.Threads.Add(new Thread(() => SendVideo(connection, session)) { IsBackground = true, Name = "RTP video" });
            if (session.Sound != null)
                session.Threads.Add(new Thread(() => SendAudio(connection, session)) { IsBackground = true, Name = "RTP audio" });
            foreach (var thread in session.Threads)
                thread.Start();
        }

        private static void StopSession(Session session)
        {
            session.Stopped = true;
            session.Playing = false;
            foreach (var track in new[] { session.Video, session.Sound })
                if (track != null)
                {
                    try { track.Rtp?.Close(); } catch (Exception) { }
                    try { track.Rtcp?.Close(); } catch (Exception) { }
                }
        }

        private void SendVideo(Connection connection, Session session)
        {
            var track = session.Video;
            var clip = session.Clip;
            uint step = (uint)(90000 / Math.Max(1, clip.FrameRate));
            double frameMs = 1000.0 / Math.Max(1, clip.FrameRate);
            var clock = Stopwatch.StartNew();
            long frames = 0;
            var lastReport = Stopwatch.StartNew();
            try
            {
                while (!session.Stopped)
                {
                    foreach (var unit in clip.AccessUnits)
                    {
                        while (!session.Playing && !session.Stopped)
                        {
                            Thread.Sleep(20);
                            clock = Stopwatch.StartNew();
                            frames = 0;
                        }
                        if (session.Stopped)
                            return;
                        for (int n = 0; n < unit.Count; n++)
                            SendNal(connection, track, unit[n], n == unit.Count - 1);
                        track.Timestamp += step;
                        frames++;
                        if (lastReport.ElapsedMilliseconds >= 5000)
                        {
                            SendReport(connection, track, 90000);
                            lastReport.Restart();
                        }
                        double wait = frames * frameMs - clock.Elapsed.TotalMilliseconds;
                        if (wait > 0)
                            Thread.Sleep((int)wait);
                    }
                }
            }
            catch (Exception ex)
            {
                if (!session.Stopped)
                    device.Log("RTP video stopped: " + ex.Message);
                StopSession(session);
            }
        }

        private void SendAudio(Connection connection, Session session)
        {
            var track = session.Sound;
            byte[] audio = session.Audio;
            const int chunk = 160; // 20 ms at 8 kHz
            var clock = Stopwatch.StartNew();
            long packets = 0;
            var lastReport = Stopwatch.StartNew();
            bool first = true;
            try
            {
                while (!session.Stopped)
                {
                    for (int offset = 0; offset + chunk <= audio.Length; offset += chunk)
                    {
                        while (!session.Playing && !session.Stopped)
                        {
                            Thread.Sleep(20);
                            clock = Stopwatch.StartNew();
                            packets = 0;
                        }
                        if (session.Stopped)
                            return;
                        var payload = new byte[chunk];
                        Buffer.BlockCopy(audio, offset, payload, 0, chunk);
                        SendRtp(connection, track, payload, 0, chunk, first, null);
                        first = false;
                        track.Timestamp += chunk;
                        packets++;
                        if (lastReport.ElapsedMilliseconds >= 5000)
                        {
                            SendReport(connection, track, 8000);
                            lastReport.Restart();
                        }
                        double wait = packets * 20.0 - clock.Elapsed.TotalMilliseconds;
                        if (wait > 0)
                            Thread.Sleep((int)wait);
                    }
                }
            }
            catch (Exception ex)
            {
                if (!session.Stopped)
                    device.Log("RTP audio stopped: " + ex.Message);
                StopSession(session);
            }
        }

        /// <summary>One NAL unit: a single RTP packet, or FU-A fragments when it is longer than the payload limit.</summary>
        private static void SendNal(Connection connection, Track track, byte[] nal, bool lastOfFrame)
        {
            if (nal.Length <= MaxPayload)
            {
                SendRtp(connection, track, nal, 0, nal.Length, lastOfFrame, null);
                return;
            }
            byte indicator = (byte)((nal[0] & 0xE0) | 28);
            int type = nal[0] & 0x1F;
            int offset = 1;
            while (offset < nal.Length)
            {
                int size = Math.Min(MaxPayload - 2, nal.Length - offset);
                bool start = offset == 1, end = offset + size == nal.Length;
                byte header = (byte)((start ? 0x80 : 0) | (end ? 0x40 : 0) | type);
                SendRtp(connection, track, nal, offset, size, end && lastOfFrame, new[] { indicator, header });
                offset += size;
            }
        }

        private static void SendRtp(Connection connection, Track track, byte[] data, int offset, int count, bool marker, byte[] prefix)
        {
            int prefixLength = prefix?.Length ?? 0;
            var packet = new byte[12 + prefixLength + count];
            packet[0] = 0x80;
            packet[1] = (byte)((marker ? 0x80 : 0) | track.PayloadType);
            packet[2] = (byte)(track.Seq >> 8);
            packet[3] = (byte)track.Seq;
            WriteUInt32(packet, 4, track.Timestamp);
            WriteUInt32(packet, 8, track.Ssrc);
            if (prefix != null)
                Buffer.BlockCopy(prefix, 0, packet, 12, prefixLength);
            Buffer.BlockCopy(data, offset, packet, 12 + prefixLength, count);
            track.Seq++;
            track.Packets++;
            track.Octets += prefixLength + count;
            Send(connection, track, packet, false);
        }

        /// <summary>RTCP sender report: wall clock against the track's RTP clock.</summary>
        private static void SendReport(Connection connection, Track track, int clockRate)
        {
            var packet = new byte[28];
            packet[0] = 0x80;
            packet[1] = 200;
            packet[3] = 6;
            WriteUInt32(packet, 4, track.Ssrc);
            double seconds = (DateTime.UtcNow - new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            uint whole = (uint)Math.Floor(seconds);
            WriteUInt32(packet, 8, whole);
            WriteUInt32(packet, 12, (uint)((seconds - whole) * 4294967296.0));
            WriteUInt32(packet, 16, track.Timestamp);
            WriteUInt32(packet, 20, (uint)track.Packets);
            WriteUInt32(packet, 24, (uint)track.Octets);
            Send(connection, track, packet, true);
        }

        private static void Send(Connection connection, Track track, byte[] packet, bool rtcp)
        {
            if (track.Channel >= 0)
            {
                var frame = new byte[4 + packet.Length];
                frame[0] = (byte)'$';
                frame[1] = (byte)(track.Channel + (rtcp ? 1 : 0));
                frame[2] = (byte)(packet.Length >> 8);
                frame[3] = (byte)packet.Length;
                Buffer.BlockCopy(packet, 0, frame, 4, packet.Length);
                lock (connection.WriteLock)
                    connection.Stream.Write(frame, 0, frame.Length);
            }
            else
            {
                try
                {
                    if (rtcp)
                        track.Rtcp.Send(packet, packet.Length, track.RtcpTarget);
                    else
                        track.Rtp.Send(packet, packet.Length, track.RtpTarget);
                }
                catch (SocketException)
                {
                    // the client's port is not open (yet): UDP loses the packet
                }
            }
        }

        private static void WriteUInt32(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }
    }
}
