using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BSeriesCamera;
using Peldatro.AudioVideoFormats;
using Peldatro.BSeries;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.Camera;
using Peldatro.CameraStream;
using Peldatro.Player;
using VideoSource;
using Xunit;

namespace Peldatro.Tests.BSeries
{
    /// <summary>The B series device stand-in (stubs/BSeriesCamera) in this process, on 127.0.0.1 and free ports.</summary>
    internal sealed class StandIn : IDisposable
    {
        public readonly BSeriesDevice Device;

        /// <summary>A web server on the port that answers every request with the status and body given; each request's
        /// query, read as a device's CGI reads it (a plus is a space), is added to queries where given.</summary>
        public static HttpListener Answering(int port, int status, string body, List<System.Collections.Specialized.NameValueCollection> queries = null)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    for (;;)
                    {
                        var context = listener.GetContext();
                        new StreamReader(context.Request.InputStream).ReadToEnd();
                        if (queries != null)
                            lock (queries)
                                queries.Add(context.Request.QueryString);
                        context.Response.StatusCode = status;
                        var answer = System.Text.Encoding.UTF8.GetBytes(body);
                        context.Response.OutputStream.Write(answer, 0, answer.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        public StandIn(string model = "B2230", string firmware = "", int searchPort = 0, string ip = "127.0.0.1", int deviceType = -1)
        {
            var options = new DeviceOptions
            {
                Ip = ip,
                HttpPort = FreeTcpPort(),
                RtspPort = FreeTcpPort(),
                DataPort = FreeTcpPort(),
                SearchPort = searchPort > 0 ? searchPort : FreeUdpPort(),
                Model = model,
                Firmware = firmware,
                DeviceType = deviceType,
                ClipSeconds = 2,
                RebootSeconds = 1,
                // the clips made with ffmpeg are kept between runs
                WorkFolder = Path.Combine(Path.GetTempPath(), "Peldatro.Tests.BSeries"),
            };
            Device = new BSeriesDevice(options) { Quiet = true };
            // a small main stream, so that the clip is made and decoded quickly
            Device.Store("videocoding_cgi").Set("Resolution1", "320*240");
            Device.Start();
        }

        public ConString ConString(string login = "admin", string password = "admin") => new ConString
        {
            ip = "127.0.0.1",
            port = (ushort)Device.DataPort,
            HttpPort = (ushort)Device.HttpPort,
            login = login,
            password = password,
        };

        public List<string> Requests(string part)
        {
            lock (Device.Requests)
                return Device.Requests.Where(r => r.Contains(part)).ToList();
        }

        public void Dispose() => Device.Stop();

        private static int FreeTcpPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static int FreeUdpPort()
        {
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                return ((IPEndPoint)udp.Client.LocalEndPoint).Port;
        }
    }

    public class BSeriesConnectTests
    {
        // Peldatro.CamManager CamManager.CreateCam: new B900Cam(conString, model), then Connect; the systeminfo/network/videocoding
        // CGI replies (Key=Value lines) become the device's model, firmware, name, MAC and profiles.
        [Fact]
        public void Connect_ReadsCgiRepliesIntoSettings()
        {
            using (var standIn = new StandIn())
            {
                standIn.Device.Store("network_cgi").Set("HostName", "gate-cam");
                standIn.Device.Store("network_cgi").Set("MACAddress", "00-0C-A5-12-34-56");
                standIn.Device.Store("videocoding_cgi").Set("FrameRate1", "15");
                var conString = standIn.ConString();
                var cam = new B900Cam(conString, "");
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(conString));
                    Assert.Equal(ConStatus.Connected, cam.status);
                    Assert.False(cam.IsIntercom);
                    Assert.Equal("B2230", cam.CamModel);
                    Assert.Equal("3.1.0.0.3.17.46", cam.FirmwareVersion.String);
                    Assert.Equal(UserSecurityLevelType.Administrator, cam.SecurityLevel);
                    Assert.Equal(new byte[] { 0x00, 0x0C, 0xA5, 0x12, 0x34, 0x56 }, cam.MacAddress);

                    var main = cam.Profiles[0];
                    Assert.Equal(StreamFormat.H264, main.VideoFormat);
                    Assert.Equal(320, main.Resolution.Width);
                    Assert.Equal(240, main.Resolution.Height);
                    Assert.Equal(15f, main.FrameRate);
                }
                finally
                {
                    cam.Disconnect();
                    cam.Dispose();
                }
            }
        }

        // The reply to systeminfo_cgi decides the kind of device: an intercom model becomes the DKS intercom device.
        [Fact]
        public void Connect_IntercomModelReplyMakesIntercomDevice()
        {
            using (var standIn = new StandIn("DKS15374"))
            {
                var conString = standIn.ConString();
                var cam = new B900Cam(conString, "");
                try
                {
                    Assert.True(cam.IsIntercom);
                    Assert.Equal("DKS15374", cam.CamModel);
                }
                finally
                {
                    cam.Dispose();
                }
            }
        }

        // ControlInterface's Configuration.Clone takes the device's GetCopyForChannel. A copy made while the camera's
        // ZenroRel was off, then connected once it is on, changes its own device to ZenroRel and connects; the
        // original is left as it was.
        [Fact]
        public void CopyForChannel_DeviceTypeChange_ChangesTheCopy()
        {
            using (var standIn = new StandIn("DS06", "2.18.0.0.1.17.3"))
            {
                var conString = standIn.ConString();
                var cam = new B900Cam(conString, "");
                var copy = (B900Cam)cam.GetCopyForChannel(0);
                try
                {
                    standIn.Device.Store("zenrorel_cgi").Set("Enable", "open");

                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, copy.Connect(conString));
                    Assert.Equal(ConStatus.Connected, copy.status);
                    Assert.NotEqual(ConStatus.Connected, cam.status);
                }
                finally
                {
                    copy.Disconnect();
                    copy.Dispose();
                    cam.Dispose();
                }
            }
        }

        // ElbeTo's firmware dialog makes the camera with the default login, then checks a typed login by writing it
        // into the camera's conString and connecting (ConnectWithAdditionalFunction); it gives the Login and Password
        // boxes back when the error chain holds a CameraUnauthorizedResponseException: the CGI camera's 401 to
        // systeminfo_cgi must arrive as one.
        [Fact]
        public void Connect_WrongPassword_ReportsUnauthorizedResponse()
        {
            using (var standIn = new StandIn("CALLEVEL-5CNB50-M2812-RU"))
            {
                var cam = new B900Cam(standIn.ConString(), "CALLEVEL-5CNB50-M2812-RU");
                var failed = new ManualResetEventSlim();
                Exception error = null;
                cam.AsyncCallException += (sender, description) => { error = description.Exception; failed.Set(); };
                try
                {
                    cam.conString.password = "wrong";
                    cam.ConnectWithAdditionalFunction(ConnectAdditionalFunction.None, TimeSpan.FromSeconds(15));
                    Assert.True(failed.Wait(TimeSpan.FromSeconds(30)), "no error reported");
                    var chain = new List<Exception>();
                    for (var ex = error; ex != null; ex = ex.InnerException)
                        chain.Add(ex);
                    Assert.Contains(chain, ex => ex is CameraUnauthorizedResponseException);
                }
                finally
                {
                    cam.Disconnect();
                    cam.Dispose();
                }
            }
        }

        // The SDK logon (Peldatro.BSeries SDKDeviceConnection) sends the credentials first through SDKUtils.EncryptString; a device
        // that refuses them (HHERR_SDK_ERR_VERIFYNOPASS) is logged on in plain text on the same connection.
        [Fact]
        public void ReadServerInfo_EncodedCredentialsRefused_LogsOnInPlainText()
        {
            using (var standIn = new StandIn())
            {
                DirectSDK.ReadServerInfo(standIn.ConString(), out LOGON_SERVER_INFO info, out uint channels);

                // the stand-in gives its server info to plain credentials only
                Assert.Equal(standIn.Device.Options.DeviceType, (int)info.nMachineType);
            }
        }

        // SDK connections are shared by a key made of their parameters' text: one still held with an old password
        // (a view of the device before its password changed) is not the one a logon with the new password gets.
        [Fact]
        public void ReadServerInfo_WhileConnectionWithOldPasswordHeld_LogsOnWithNewPassword()
        {
            using (var standIn = new StandIn())
            {
                var old = Peldatro.Net.DeviceRequests.SDKDeviceConnection.GetShared(
                    new IPEndPoint(IPAddress.Loopback, standIn.Device.DataPort),
                    new Peldatro.Net.DeviceRequests.SDKDeviceConnectionParams("admin", "old"));
                try
                {
                    DirectSDK.ReadServerInfo(standIn.ConString(), out LOGON_SERVER_INFO info, out uint channels);
                    Assert.Equal(standIn.Device.Options.DeviceType, (int)info.nMachineType);
                }
                finally
                {
                    old.ReleaseShared();
                }
            }
        }

        // A file sent over the SDK data port (DirectSDK.UpdateFile, Peldatro.BSeries SDKDeviceRequest.UpdateFileAsync) goes in data
        // packets of up to 1024 bytes with the progress in per cent; an empty file goes as one empty data packet.
        [Fact]
        public void UpdateFile_EmptyFile_IsSent()
        {
            using (var standIn = new StandIn())
            {
                string file = Path.Combine(Path.GetTempPath(), "Peldatro.Tests.BSeries.empty.udx");
                File.WriteAllBytes(file, new byte[0]);
                try
                {
                    DirectSDK.UpdateFile(standIn.ConString(), UPDATE_TYPE.UPDATE_KERNEL, file, new Progress<int>());
                }
                finally
                {
                    File.Delete(file);
                }
            }
        }

        // A snapshot over the SDK picture socket (DirectSDK.GetImageAsync, Peldatro.BSeries SDKPictureConnection) comes in NET_PIC_HEAD
        // packets of up to 1024 bytes; a small picture is one packet (packet count 1). The stand-in has no picture
        // socket, so a listener here plays the device: it takes the logon and answers HHNET_REQUEST_PIC.
        [Fact]
        public void GetImage_SinglePacketPicture_IsReturned()
        {
            var picture = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    using (var client = listener.AcceptTcpClient())
                    {
                        var stream = client.GetStream();
                        ReadFully(stream, 104);
                        var logon = new byte[28 + 132];
                        BitConverter.GetBytes(0x4567).CopyTo(logon, 0);
                        BitConverter.GetBytes(132).CopyTo(logon, 24);
                        stream.Write(logon, 0, logon.Length);
                        ReadFully(stream, BitConverter.ToInt32(ReadFully(stream, 28), 24));
                        var head = new byte[32];
                        BitConverter.GetBytes(0x4567).CopyTo(head, 0);
                        BitConverter.GetBytes(1).CopyTo(head, 12);
                        BitConverter.GetBytes(picture.Length).CopyTo(head, 28);
                        stream.Write(head, 0, head.Length);
                        stream.Write(picture, 0, picture.Length);
                        ReadFully(stream, 1);
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
            try
            {
                var conString = new ConString { ip = "127.0.0.1", port = (ushort)((IPEndPoint)listener.LocalEndpoint).Port, login = "admin", password = "admin" };
                Assert.Equal(picture, DirectSDK.GetImageAsync(conString, TimeSpan.FromSeconds(5)).GetAwaiter().GetResult());
            }
            finally
            {
                listener.Stop();
            }
        }

        // Peldatro.CamManager CamManager.CreateCam makes a found device with new B900Cam(deviceInfo, channel): for a viewer the
        // device type found by the search is read again from the device (systeminfo_cgi). A listener here plays the
        // data port: it takes each logon and answers the user list (HHCMD_GET_USER_CONFIG) with the viewer first.
        [Fact]
        public void CreateFromDeviceInfo_Viewer_ReadsDeviceTypeAgain()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    for (;;)
                        using (var client = listener.AcceptTcpClient())
                            try
                            {
                                var stream = client.GetStream();
                                ReadFully(stream, 104);
                                var logon = new byte[28 + 132];
                                BitConverter.GetBytes(0x4567).CopyTo(logon, 0);
                                BitConverter.GetBytes(132).CopyTo(logon, 24);
                                stream.Write(logon, 0, logon.Length);
                                for (;;)
                                {
                                    var head = ReadFully(stream, 28);
                                    ReadFully(stream, BitConverter.ToInt32(head, 24));
                                    // USER_CONFIG of the user numbered in nMisc: level, name, password; the device's level 1 is a viewer
                                    var answer = new byte[28 + 40];
                                    Array.Copy(head, answer, 8);
                                    BitConverter.GetBytes(40).CopyTo(answer, 24);
                                    if (BitConverter.ToInt32(head, 16) == 0)
                                    {
                                        BitConverter.GetBytes(1).CopyTo(answer, 28);
                                        System.Text.Encoding.ASCII.GetBytes("user").CopyTo(answer, 32);
                                    }
                                    stream.Write(answer, 0, answer.Length);
                                }
                            }
                            catch (Exception)
                            {
                                // the connection is closed
                            }
                }
                catch (Exception)
                {
                    // the listener is stopped
                }
            }) { IsBackground = true }.Start();
            using (var standIn = new StandIn())
            {
                var info = new BSeriesDeviceInfo
                {
                    Name = "gate",
                    IPAddress = "127.0.0.1",
                    DataPort = ((IPEndPoint)listener.LocalEndpoint).Port,
                    WebPort = standIn.Device.HttpPort,
                    Login = "user",
                    Password = "user",
                    Model = "B2230",
                    DeviceType = BSeriesBaseCamera.CalculateDeviceType("B2230"),
                };
                B900Cam cam = null;
                try
                {
                    cam = new B900Cam(info, 0);
                    Assert.NotEmpty(standIn.Requests("systeminfo_cgi"));
                }
                finally
                {
                    cam?.Dispose();
                    listener.Stop();
                }
            }
        }

        private static byte[] ReadFully(NetworkStream stream, int count)
        {
            var data = new byte[count];
            for (int read, done = 0; done < count; done += read)
                if ((read = stream.Read(data, done, count - done)) <= 0)
                    throw new EndOfStreamException();
            return data;
        }

        // pwdgrp_cgi gives the connecting user's level: a viewer connects, but a firmware update is refused before
        // anything is sent to the device.
        [Fact]
        public void UpdateFirmware_ByViewer_IsRefusedBeforeUpload()
        {
            using (var standIn = new StandIn())
            {
                var conString = standIn.ConString("user", "user");
                var cam = new B900Cam(conString, "");
                string file = Path.Combine(Path.GetTempPath(), "Peldatro.Tests.BSeries.udx");
                File.WriteAllBytes(file, new byte[1024]);
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(conString));
                    Assert.Equal(UserSecurityLevelType.Viewer, cam.SecurityLevel);

                    Assert.Throws<PermissionRestrictionException>(() => cam.UpdateFirmware(file));
                    Assert.Empty(standIn.Requests("upgrade_cgi"));
                }
                finally
                {
                    File.Delete(file);
                    cam.Disconnect();
                    cam.Dispose();
                }
            }
        }

        // pwdgrp_cgi users: a list with one user more than the device holds adds that user.
        [Fact]
        public void SetUserConfig_OneUserMore_AddsUser()
        {
            using (var standIn = new StandIn())
            {
                var conString = standIn.ConString();
                var cam = new B900Cam(conString, "");
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(conString));
                    var users = cam.GetUserConfig();
                    users.Add(new UserOptions { Username = "zed", Password = "zed1", Level = 3 });

                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.SetUserConfig(users));

                    lock (standIn.Device.Users)
                        Assert.Contains(standIn.Device.Users, u => u.Name == "zed" && u.Password == "zed1");
                }
                finally
                {
                    cam.Disconnect();
                    cam.Dispose();
                }
            }
        }

        // Settings backup and restore (IMaintenanceManager): the restore is a multipart POST that the device first
        // answers with a login challenge; the body goes again with the login and the device takes the settings.
        [Fact]
        public void Maintenance_RestoreAfterLoginChallenge_PutsBackExportedSettings()
        {
            using (var standIn = new StandIn())
            {
                var conString = standIn.ConString();
                var cam = new B900Cam(conString, "");
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(conString));
                    standIn.Device.Store("textoverlay_cgi").Set("Title", "before");
                    DeviceSettingsBackup backup = cam.Maintenance.ExportSettings();
                    standIn.Device.Store("textoverlay_cgi").Set("Title", "after");

                    cam.Maintenance.ImportSettings(backup);

                    Assert.Equal("before", standIn.Device.Store("textoverlay_cgi")["Title"]);
                    // the first try without a login, the second with it
                    Assert.Equal(2, standIn.Requests("POST /cgi-bin/config_cgi?action=restore").Count);
                }
                finally
                {
                    cam.Disconnect();
                    cam.Dispose();
                }
            }
        }

        // The image settings dialog shows a setting above its maximum at the maximum; closed with OK untouched, it
        // saves nothing over the device's value.
        [Fact]
        public void ImageSettingsForm_ValueAboveMaximumUntouched_SavesNothing()
        {
            using (var standIn = new StandIn())
            {
                standIn.Device.Store("videoparameter_cgi").Set("Brightness", "255");
                var conString = standIn.ConString();
                var cam = new B900Cam(conString, "");
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(conString));
                    var form = (BaseDeviceSettingsForm)Activator.CreateInstance(typeof(B900Cam).Assembly.GetType("Peldatro.BSeries.BSeriesImageSettingsForm"),
                        cam, Peldatro.BSeries.Support.ImageOptionsStandart.Distribute("B2230"), 50);
                    var saved = new List<SaveSettingsNeededArgs>();
                    form.SaveSettingsNeeded += (sender, e) => saved.Add(e);

                    form.Show();
                    form.DialogResult = System.Windows.Forms.DialogResult.OK;
                    form.Close();

                    Assert.Empty(saved);
                }
                finally
                {
                    cam.Disconnect();
                    cam.Dispose();
                }
            }
        }

        // A ZenroRel camera that answers the new TV standard with an error status (here a listener in place of the
        // stand-in, on its HTTP port) did not take it: the video settings fail instead of being taken as applied.
        [Fact]
        public void ConfigureVideo_ZenroRelTvStandardRefused_Fails()
        {
            using (var standIn = new StandIn("DS06", "2.18.0.0.1.17.3"))
            {
                standIn.Device.Store("zenrorel_cgi").Set("Enable", "open");
                var conString = standIn.ConString();
                var cam = new B900Cam(conString, "");
                HttpListener listener = null;
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(conString));
                    var system = (SysOptions)cam.GetSysConfig();
                    system.SysStandart = TVSystem.NTSC;
                    var settings = new BSeriesOptions(system, cam.AudioSettings?.Get(), cam.Profiles, cam.SpecialParams.StreamDisplayState,
                        cam.SpecialParams.IsImageCropEnabled) { SystemOptionsChanged = true };
                    standIn.Device.Stop();
                    listener = StandIn.Answering(standIn.Device.HttpPort, 500, "Request failed: internal error\n");

                    Assert.Throws<ConfigureVideoException>(() => cam.ConfigureVideo(settings));
                }
                finally
                {
                    listener?.Close();
                    cam.Disconnect();
                    cam.Dispose();
                }
            }
        }

        // A template's audio settings that the ZenroRel camera refuses (here its administrator has lost the right by
        // the time audio_cgi is set) are not loaded: the template load fails instead of reporting success.
        [Fact]
        public void LoadTemplate_ZenroRelAudioRefused_Fails()
        {
            using (var standIn = new StandIn("DS06", "2.18.0.0.1.17.3"))
            {
                standIn.Device.Store("zenrorel_cgi").Set("Enable", "open");
                var conString = standIn.ConString();
                var cam = new B900Cam(conString, "");
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(conString));
                    standIn.Device.Logged += line =>
                    {
                        if (line.Contains("audio_cgi?action=set"))
                            standIn.Device.Users[0].Level = 3;
                    };
                    var template = new List<SettingsItemDescription> { new SettingsItemDescription("Audio.", "AudioOn", SettingsItemTypes.Checkbox) { Check = false } };

                    Assert.Throws<CameraTemplateLoadingException>(() => cam.LoadTemplate(template));
                    Assert.NotEmpty(standIn.Requests("audio_cgi?action=set"));
                }
                finally
                {
                    cam.Disconnect();
                    cam.Dispose();
                }
            }
        }
    }

    public class BSeriesStreamTests
    {
        // Live view: the camera's RTSP H.264 frames handed on by FrameRecived, played into the player the camera
        // gives (Peldatro.Player GroundPlayer, decoding through Peldatro.FFmpegWrapper), make a picture of the main stream's size.
        [Fact]
        public void GetVideoStream_FramesDecodeToPictureOfStreamSize()
        {
            using (var standIn = new StandIn())
            {
                var conString = standIn.ConString();
                var cam = new B900Cam(conString, "");
                GroundPlayer player = null;
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(conString));
                    var keyFrame = new ManualResetEventSlim();
                    StreamFormat format = StreamFormat.NONE;
                    // as the live view does: each frame goes to the player while the handler has it (the source
                    // reuses the frame afterwards)
                    cam.FrameRecived += (sender, data) =>
                    {
                        var frame = data as StreamFrame;
                        if (frame == null || frame.Type != FrameType.VideoI && frame.Type != FrameType.VideoP)
                            return;
                        if (frame.Type == FrameType.VideoI)
                        {
                            format = frame.VideoFormat;
                            keyFrame.Set();
                        }
                        if (keyFrame.IsSet)
                            Volatile.Read(ref player)?.PlayFrame(frame);
                    };
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.GetVideoStream());
                    Assert.True(keyFrame.Wait(TimeSpan.FromSeconds(30)), "no key frame");
                    Assert.Equal(StreamFormat.H264, format);

                    var videoPlayer = Assert.IsType<GroundPlayer>(cam.GetVideoPlayer());
                    videoPlayer.Start();
                    Volatile.Write(ref player, videoPlayer);

                    Bitmap picture = null;
                    for (var deadline = DateTime.UtcNow.AddSeconds(30); picture == null && DateTime.UtcNow < deadline;)
                    {
                        Thread.Sleep(100);
                        picture = videoPlayer.GetPicture(true);
                    }
                    Assert.NotNull(picture);
                    using (picture)
                        Assert.Equal(new Size(320, 240), picture.Size);

                    // a disconnected camera is as before its first connect: a cell (Peldatro.ViewManager ViewObj) connects it again
                    cam.Disconnect();
                    Assert.Equal(StreamState.Undefined, cam.VideoStreamState);
                }
                finally
                {
                    player?.Dispose();
                    cam.CloseVideoStream();
                    cam.Disconnect();
                    cam.Dispose();
                }
            }
        }

        // SDK G.726 audio (MP6Frame, FillFrameStrategyG726, TalkHandlerSDK): each portion starts with the header
        // G726HiSiliconHelpers.SplitIntoFrames writes (00 01, the count of data words, 00); the parser gives the data alone.
        [Fact]
        public void G726DataParser_PortionsWithHeaders_GiveTheirData()
        {
            var data = new byte[] { 0x00, 0x01, 0x02, 0x00, 1, 2, 3, 4, 0x00, 0x01, 0x02, 0x00, 5, 6, 7, 8 };
            var parser = (IEnumerator<byte>)Activator.CreateInstance(
                typeof(B900Cam).Assembly.GetType("Peldatro.BSeries.SDK.MediaStream.G726DataParser"), new ArraySegment<byte>(data));

            var read = new List<byte>();
            while (parser.MoveNext())
                read.Add(parser.Current);

            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, read);
        }

        // A device's stream asked for while another thread holds the stream lock past the 10 s wait fails on that
        // wait (the connect loop asks again) instead of going on without the lock: the face terminal and the other
        // series alike, all waiting at once. A B series device's stream closed meanwhile fails on that wait too
        // instead of tearing the source down without the lock: the HTTP API, SDK and ZenroRel cameras and the face terminal.
        [Fact]
        public void GetVideoStream_StreamLockHeld_FailsOnWaitInEverySeries()
        {
            var conString = new ConString { ip = "127.0.0.1", login = "admin", password = "admin" };
            var devices = new BaseCamera[]
            {
                new Peldatro.BSeries.TFR.DeviceTFR(conString),
                new Peldatro.BSeries.API.CameraAPI(conString),
                new Peldatro.BSeries.SDK.CameraSDK(conString),
                new Peldatro.BSeries.ZenroRel.CameraZenroRelSlim(conString),
                new Peldatro.BDSeries.Camera("BD4780") { conString = conString },
                new Peldatro.BDRSeries.Device { conString = conString },
                new Peldatro.BSSeries.Camera(Peldatro.BSSeries.Camera.BS1114) { conString = conString },
                new Peldatro.NSeries.Camera("N35110") { conString = conString },
                new Peldatro.SVSeries.Camera("SV2012DM") { conString = conString },
            };
            var lockField = typeof(BaseCamera).GetField("videoStreamLockObject", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            var held = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            new Thread(() =>
            {
                foreach (var device in devices)
                    Monitor.Enter(lockField.GetValue(device));
                held.Set();
                release.Wait();
            }) { IsBackground = true }.Start();
            held.Wait();
            try
            {
                var errors = devices.Select(device => System.Threading.Tasks.Task.Run(() => Record.Exception(() => device.GetVideoStream()))).ToArray();
                foreach (var error in errors)
                {
                    Assert.IsType<CameraStreamReceivingException>(error.Result);
                    Assert.IsType<TimeoutException>(error.Result.InnerException);
                }
                var closeErrors = devices.Take(4).Select(device => System.Threading.Tasks.Task.Run(() => Record.Exception(() => device.CloseVideoStream()))).ToArray();
                foreach (var error in closeErrors)
                {
                    Assert.IsType<CameraStreamDisconnectionException>(error.Result);
                    Assert.IsType<TimeoutException>(error.Result.InnerException);
                }
            }
            finally
            {
                release.Set();
            }
        }
    }

    public class BSeriesPtzAndAlarmTests
    {
        private static void WaitForRequest(StandIn standIn, string part)
        {
            for (int i = 0; i < 100 && standIn.Requests(part).Count == 0; i++)
                Thread.Sleep(100);
            Assert.NotEmpty(standIn.Requests(part));
        }

        // A PTZ camera of the third firmware generation: a pan and a preset call go as ptz_cgi continuous commands.
        [Fact]
        public void Ptz_MoveAndPresetCall_ReachCamera()
        {
            using (var standIn = new StandIn("B85-20H2"))
            {
                var conString = standIn.ConString();
                var cam = new B900Cam(conString, "");
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(conString));
                    cam.ptzCtrl.Left(50);
                    cam.ptzCtrl.StopLeft();
                    cam.ptzCtrl.GoToPreset(2);

                    WaitForRequest(standIn, "ptz_cgi?gotopresetno=2&");
                    Assert.NotEmpty(standIn.Requests("ptz_cgi?continuouspantilt=-"));
                    Assert.NotEmpty(standIn.Requests("ptz_cgi?continuouspantilt=0,0&"));
                }
                finally
                {
                    cam.Disconnect();
                    cam.Dispose();
                }
            }
        }

        // Firmware before the third generation (2.x) speaks the older PTZ commands: ptz_cgi actions and domecontrol presets.
        [Fact]
        public void Ptz_SecondGenerationFirmware_UsesActionCommands()
        {
            using (var standIn = new StandIn("B85-20H2", "2.18.0.0.1.17.3"))
            {
                var conString = standIn.ConString();
                var cam = new B900Cam(conString, "");
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(conString));
                    cam.ptzCtrl.Left(50);
                    cam.ptzCtrl.GoToPreset(2);

                    WaitForRequest(standIn, "domecontrol_cgi?action=PresetCall&");
                    WaitForRequest(standIn, "ptz_cgi?action=Left&");
                    Assert.Empty(standIn.Requests("continuouspantilt"));
                }
                finally
                {
                    cam.Disconnect();
                    cam.Dispose();
                }
            }
        }

        // A password with an ampersand: each PTZ command (sent once, without answering a challenge) keeps it as one
        // pwd value, so the device takes the move.
        [Fact]
        public void Ptz_PasswordWithAmpersand_MoveReachesCamera()
        {
            using (var standIn = new StandIn("B85-20H2"))
            {
                standIn.Device.Users[0].Password = "adm&n";
                var conString = standIn.ConString(password: "adm&n");
                var cam = new B900Cam(conString, "");
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(conString));
                    cam.ptzCtrl.Up(50);

                    var state = standIn.Device.Store("ptz_cgi");
                    for (int i = 0; i < 50 && state["Move"] != "pantilt"; i++)
                        Thread.Sleep(100);
                    Assert.Equal("pantilt", state["Move"]);
                }
                finally
                {
                    cam.Disconnect();
                    cam.Dispose();
                }
            }
        }

        // A ZenroRel camera before the third firmware generation: a tilt at full speed (0-100) sets the device's
        // vertical speed to the top of its 1-20 range.
        [Fact]
        public void Ptz_ZenroRelFullSpeed_SetsDeviceTopSpeed()
        {
            using (var standIn = new StandIn("DS06", "2.18.0.0.1.17.3"))
            {
                standIn.Device.Store("zenrorel_cgi").Set("Enable", "open");
                var conString = standIn.ConString();
                var cam = new B900Cam(conString, "");
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(conString));
                    cam.ptzCtrl.Up(100);

                    WaitForRequest(standIn, "ptzsetting_cgi?action=set");
                    Assert.Equal("20", standIn.Device.Store("ptzsetting_cgi")["VSpeed"]);
                }
                finally
                {
                    cam.Disconnect();
                    cam.Dispose();
                }
            }
        }

        // An alarm input switched on at the device reaches the program as InputAlarm (io/iodata.cgi?monitor).
        [Fact]
        public void InputSwitchedOn_RaisesInputAlarm()
        {
            using (var standIn = new StandIn())
            {
                var conString = standIn.ConString();
                var cam = new B900Cam(conString, "");
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(conString));
                    AlarmStatusChangedArgs raised = null;
                    var alarm = new ManualResetEventSlim();
                    cam.InputAlarm += (sender, args) =>
                    {
                        if (args.IsAlarmOn)
                        {
                            raised = args;
                            alarm.Set();
                        }
                    };
                    WaitForRequest(standIn, "io/iodata.cgi?monitor");

                    standIn.Device.Execute("input 0 on");

                    Assert.True(alarm.Wait(TimeSpan.FromSeconds(20)), "no InputAlarm");
                    Assert.Equal(AlarmType.Input, raised.AlarmType);
                    Assert.Equal(0, raised.AlarmIndex);
                }
                finally
                {
                    cam.Disconnect();
                    cam.Dispose();
                }
            }
        }
    }

    public class BSeriesSearchTests
    {
        // Peldatro.CamSearch BSeriesSearcher: DeviceFinder.AsyncFind broadcasts HHNET_SEARCH_SERVER on the search port; the device's
        // answer becomes a BSeriesDeviceInfo with its address, MAC, ports, device type and the model that type names.
        [Fact]
        public void AsyncFind_FindsDeviceWithItsAddressAndPorts()
        {
            using (var standIn = new StandIn("B2230", "", DeviceFinder.SearchPort))
            {
                var finder = new DeviceFinder { HostAddress = new[] { IPAddress.Loopback } };
                BSeriesDeviceInfo found = null;
                var added = new ManualResetEventSlim();
                var ended = new ManualResetEventSlim();
                finder.DeviceAdded += info =>
                {
                    if (info.WebPort == standIn.Device.HttpPort)
                    {
                        found = info;
                        added.Set();
                    }
                };

                Assert.True(finder.AsyncFind(3000, ended.Set));

                Assert.True(added.Wait(TimeSpan.FromSeconds(10)), "device not found");
                Assert.Equal("127.0.0.1", found.IPAddress);
                Assert.Equal(standIn.Device.DataPort, found.DataPort);
                Assert.Equal(standIn.Device.Options.Mac, BitConverter.ToString(found.MacAddress));
                Assert.Equal((DVS_MACHINE_TYPE?)standIn.Device.Options.DeviceType, found.DeviceType);
                Assert.Equal("B2230", found.Model);
                Assert.Equal("3.1.0.0.3.17.46", found.FirmwareVersion);
                Assert.Equal(CamType.BSeries, found.Series);
                Assert.True(ended.Wait(TimeSpan.FromSeconds(10)), "search did not end");
            }
        }
    }

    public class BSeriesRulesTests
    {
        // A firmware version with a prefix and a suffix: the levels alone are compared (the third generation begins
        // at 3.0.0.0.0.0), the sixth level is the platform.
        [Fact]
        public void FirmwareVersion_PrefixAndSuffixStayOutOfLevels()
        {
            var cd = new BSeriesFirmwareVersion("CD1.0.0.0.4.18.7");
            Assert.Equal("CD", cd.Prefix);
            Assert.Equal(new uint[] { 1, 0, 0, 0, 4, 18, 7 }, cd.Levels);
            Assert.Equal(18u, cd.Platform);

            var intermediate = new BSeriesFirmwareVersion("3.1.0.0.4.18.12T");
            Assert.Equal("T", intermediate.Suffix);
            Assert.True(intermediate >= BCamModels.FirmwareVersion3Gen);
            Assert.True(new BSeriesFirmwareVersion("2.18") < BCamModels.FirmwareVersion3Gen);
            Assert.True(new BSeriesFirmwareVersion("3.1.0.0.4.18.9") < intermediate);
        }

        // An empty or unreadable version cannot be ordered; it equals only the same text.
        [Fact]
        public void FirmwareVersion_Unreadable_EqualsOnlySameText()
        {
            var unreadable = new BSeriesFirmwareVersion("unknown");
            Assert.False(unreadable.IsComparable(BCamModels.FirmwareVersion3Gen));
            Assert.True(unreadable.Equals(new BSeriesFirmwareVersion("unknown")));
            Assert.False(unreadable.Equals(BCamModels.FirmwareEmpty));
            Assert.True(BCamModels.FirmwareEmpty.Equals(new BSeriesFirmwareVersion("")));
        }

        // A face terminal's date-time settings, as its date-time settings manager reads them, copy with their values.
        [Fact]
        public void TfrDateTimeSettings_Clone_CopiesTheValues()
        {
            var settings = new TFRDateTimeSettings("TFR");
            settings.TimeZone.Value = TimeSpan.FromHours(3);
            settings.SyncMode.Value = DeviceDateTimeSyncMode.Manual;
            settings.NtpServerAddress.Value = "pool.ntp.org";

            var copy = Assert.IsType<TFRDateTimeSettings>(settings.Clone());

            Assert.Equal(TimeSpan.FromHours(3), copy.TimeZone.Value);
            Assert.Equal(DeviceDateTimeSyncMode.Manual, copy.SyncMode.Value);
            Assert.Equal("pool.ntp.org", copy.NtpServerAddress.Value);
        }

        // A face terminal's event readers asked for without an end time read up to now (a reader refuses an end
        // later than now).
        [Fact]
        public void AccessEventReaders_WithoutEndTime_ReadUpToNow()
        {
            var terminal = new Peldatro.BSeries.TFR.DeviceTFR(new ConString { ip = "127.0.0.1", login = "admin", password = "admin" })
            {
                CamModel = "TFR50-202",
                FirmwareVersion = new Peldatro.BSeries.TFR.TFRFirmwareVersion("TFR50-202 - 4.1.7.0"),
            };
            var events = new Peldatro.BSeries.Components.AccessEventManager(terminal);
            Assert.NotNull(events.GetCaptureEventReader(DateTime.Now.AddDays(-1)));
            Assert.NotNull(events.GetAccessEventReader(DateTime.Now.AddDays(-1)));
        }

        // A face terminal's person list (action/SearchPersonList): an answer with an API error code other than
        // "can't find person" is an error, not an empty list. A listener here plays the terminal.
        [Fact]
        public void ListPersonSettings_ApiErrorAnswer_IsError()
        {
            int port = SeriesStandIn.FreeTcpPort();
            var listener = StandIn.Answering(port, 200, "{\"operator\":\"SearchPersonList\",\"code\":464,\"info\":{\"Detail\":\"parameter error\"}}");
            try
            {
                var terminal = new Peldatro.BSeries.TFR.DeviceTFR(new ConString { ip = "127.0.0.1", HttpPort = (ushort)port, login = "admin", password = "admin" })
                {
                    CamModel = "TFR50-202",
                    FirmwareVersion = new Peldatro.BSeries.TFR.TFRFirmwareVersion("TFR50-202 - 4.1.7.0"),
                };
                var persons = new AccessControlSettingsManager(terminal);
                Assert.Throws<CameraParamsReceptionException>(() => persons.ListPersonSettingsAsync(count: 10).GetAwaiter().GetResult());
            }
            finally
            {
                listener.Stop();
            }
        }
    }

    public class BSeriesSnapshotStreamTests
    {
        // An old-format snapshot stream made after a new-format one keeps its own storage folder: disposing it
        // leaves the other folders of the temp folder alone.
        [Fact]
        public void SnapshotStream_OldFormatAfterNewFormat_DisposeKeepsOtherTempFolders()
        {
            var conString = new ConString { ip = "127.0.0.1", login = "admin", password = "admin" };
            var other = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Peldatro.Tests.Snapshot." + Guid.NewGuid().ToString("N")));
            try
            {
                new Peldatro.BSeries.SDK.FrameStreamSnapshotOnBSeries(conString, "B2230", new List<string> { Path.Combine(other.FullName, "none.jpg") }, true).Dispose();
                new Peldatro.BSeries.SDK.FrameStreamSnapshotOnBSeries(conString, "B2230", new List<string>()).Dispose();
                Assert.True(Directory.Exists(other.FullName), "a folder of the temp folder was deleted");
            }
            finally
            {
                if (Directory.Exists(other.FullName))
                    other.Delete(true);
            }
        }
    }
}
