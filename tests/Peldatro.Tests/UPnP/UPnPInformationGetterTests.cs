using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Peldatro.UPnP;
using Xunit;

namespace Peldatro.Tests.UPnPTests
{
    public class UPnPInformationGetterTests
    {
        /// <summary>
        /// The presentationURL names a different host and port than the loopback server. The tests
        /// expect IPAddress and WebPort to come from that URL, not from LOCATION.
        /// </summary>
        private const string Description =
            "<?xml version=\"1.0\"?><root xmlns=\"urn:schemas-upnp-org:device-1-0\"><device>" +
            "<deviceType>urn:schemas-upnp-org:device:DigitalSecurityCamera:1</deviceType>" +
            "<friendlyName>Gate camera</friendlyName><manufacturer>Vendor</manufacturer>" +
            "<modelName>Dome</modelName><modelNumber>N1250</modelNumber><serialNumber>00408C1A2B3C</serialNumber>" +
            "<UDN>uuid:cam-00408C1A2B3C</UDN><presentationURL>http://192.168.1.20:8080/</presentationURL>" +
            "</device></root>";

        [Fact]
        public async Task GetCameraInfo_ReadsTheDescriptionTheDeviceAnswersWith()
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint when
            // the LOCATION header is built.
            TcpListener http = new TcpListener(IPAddress.Loopback, 0);
            http.Start();
            using (UdpClient ssdp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1900)))
            {
                // The device side runs on a worker thread because GetCameraInfo blocks the test
                // thread until it gets answers or gives up. An assert that fails in here surfaces
                // only when the task is awaited.
                Task device = Task.Run(() =>
                {
                    IPEndPoint from = null;
                    string search = Encoding.ASCII.GetString(ssdp.Receive(ref from));
                    Assert.StartsWith("M-SEARCH", search);
                    byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nST: upnp:rootdevice\r\nLOCATION: http://127.0.0.1:" +
                        ((IPEndPoint)http.LocalEndpoint).Port + "/desc.xml\r\n\r\n");
                    ssdp.Send(answer, answer.Length, from);
                    using (TcpClient client = http.AcceptTcpClient())
                    using (StreamReader reader = new StreamReader(client.GetStream()))
                    using (StreamWriter writer = new StreamWriter(client.GetStream()))
                    {
                        // Skips the request headers up to the blank line before answering. The
                        // request itself is not checked.
                        while (reader.ReadLine() != "") { }
                        // Content-Length uses the string length, which equals the byte count
                        // because the description holds only ASCII characters.
                        writer.Write("HTTP/1.1 200 OK\r\nContent-Type: text/xml\r\nContent-Length: " + Description.Length +
                            "\r\nConnection: close\r\n\r\n" + Description);
                    }
                });

                UPnPDeviceInfo info = UPnPInformationGetter.GetCameraInfo("127.0.0.1", 5000, 60000, 15000);
                // Awaiting the device task rethrows any assert that failed inside it.
                await device;
                http.Stop();

                Assert.Equal("Gate camera", info.Name);
                Assert.Equal("N1250", info.Model);
                Assert.Equal("192.168.1.20", info.IPAddress);
                Assert.Equal(8080, info.WebPort);
                // MacAddress is expected to hold the six hex pairs of 00408C1A2B3C, the string
                // that both serialNumber and UDN carry.
                Assert.Equal(new byte[] { 0x00, 0x40, 0x8C, 0x1A, 0x2B, 0x3C }, info.MacAddress);
            }
        }

        [Fact]
        public void GetCameraInfo_TakesAddressAndPortFromAPresentationPageLink()
        {
            // presentationURL now points at a page, and the address and port must still come from
            // its host part.
            string description = Description.Replace("http://192.168.1.20:8080/", "http://192.168.1.20:8080/index.html");
            TcpListener http = new TcpListener(IPAddress.Loopback, 0);
            http.Start();
            using (UdpClient ssdp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1900)))
            {
                Task device = Task.Run(() =>
                {
                    IPEndPoint from = null;
                    ssdp.Receive(ref from);
                    byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nST: upnp:rootdevice\r\nLOCATION: http://127.0.0.1:" +
                        ((IPEndPoint)http.LocalEndpoint).Port + "/desc.xml\r\n\r\n");
                    ssdp.Send(answer, answer.Length, from);
                    using (TcpClient client = http.AcceptTcpClient())
                    using (StreamReader reader = new StreamReader(client.GetStream()))
                    using (StreamWriter writer = new StreamWriter(client.GetStream()))
                    {
                        while (reader.ReadLine() != "") { }
                        writer.Write("HTTP/1.1 200 OK\r\nContent-Type: text/xml\r\nContent-Length: " + description.Length +
                            "\r\nConnection: close\r\n\r\n" + description);
                    }
                });

                UPnPDeviceInfo info = UPnPInformationGetter.GetCameraInfo("127.0.0.1", 5000, 60000, 15000);
                // This test is synchronous, so it uses Wait. A failure in the device task then
                // arrives wrapped in an AggregateException.
                device.Wait();
                http.Stop();

                Assert.Equal("192.168.1.20", info.IPAddress);
                Assert.Equal(8080, info.WebPort);
            }
        }

        [Fact]
        public void GetCameraInfo_GivesNullWhenNothingAnswers()
        {
            // Nothing listens on port 1900 here, so the call is expected to return null rather
            // than throw.
            Assert.Null(UPnPInformationGetter.GetCameraInfo("127.0.0.1", 300, 60000, 15000));
        }
    }
}
