/*
 * Tests OpenVpnManager against a TcpListener on a loopback port that plays the OpenVPN management
 * interface, and against a status file read directly. ConnectToManagementInterface builds the
 * manager and accepts its connection; serverReader and serverWriter then give the test the server
 * side, reading the commands the manager sends and writing status replies or >CLIENT
 * notifications. ClientsFromStatusFile instead writes a status file and builds a manager set to
 * AlwaysFromFile. The constructor switches the thread culture to invariant and starts the
 * listener, and Dispose disposes the manager, stops the listener, deletes the temp file and
 * restores the culture.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.OpenVpnManagement;
using Xunit;

namespace Peldatro.Tests.OpenVpnManagementTests
{
    public class OpenVpnManagerTests : IDisposable
    {
        /// <summary>
        /// A status reply with two rows in the client list but only cam1 in the routing table, so
        /// only cam1 can get a VPN address; END closes the reply.
        /// </summary>
        private const string Status =
            "OpenVPN CLIENT LIST\r\n" +
            "Updated,Mon Jan  1 10:25:00 2024\r\n" +
            "Common Name,Real Address,Bytes Received,Bytes Sent,Connected Since\r\n" +
            "cam1,203.0.113.5:50123,1024,2048,Mon Jan  1 10:20:30 2024\r\n" +
            "cam2,203.0.113.9:40000,10,20,Mon Jan  1 09:00:00 2024\r\n" +
            "ROUTING TABLE\r\n" +
            "Virtual Address,Common Name,Real Address,Last Ref\r\n" +
            "10.8.0.6,cam1,203.0.113.5:50123,Mon Jan  1 10:24:00 2024\r\n" +
            "GLOBAL STATS\r\n" +
            "Max bcast/mcast queue length,0\r\n" +
            "END\r\n";

        /// <summary>
        /// Fixed settings for the manager; only AlwaysFromFile and the service instances vary
        /// between tests.
        /// </summary>
        private class Config : IOpenVPNConfiguration
        {
            public string HostIP => "127.0.0.1";
            public string VpnHostIP => "10.8.0.1";
            public int MillisecondsTimeout => 10000;
            public bool AlwaysFromFile { get; set; }
            public int ClientsMaxCount => 58;
            public int PlannedClientTimeLimit => 30;
            public int MinimumClientFixationInterval => 2;
            public IEnumerable<IServiceInstanceConfiguration> ServiceInstancesConfiguration { get; set; }
        }

        /// <summary>
        /// Port 0 lets the system pick a free port, which is read back from LocalEndpoint once the
        /// listener has started.
        /// </summary>
        private readonly TcpListener management = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// GetTempFileName creates an empty file here; Dispose deletes it.
        /// </summary>
        private readonly string statusFile = Path.GetTempFileName();
        /// <summary>
        /// Captured before the constructor switches to the invariant culture, so Dispose can put it
        /// back.
        /// </summary>
        private readonly CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        private OpenVpnManager manager;
        private StreamReader serverReader;
        private StreamWriter serverWriter;

        public OpenVpnManagerTests()
        {
            // OpenVPN writes English dates; the program runs them through DateTime.Parse.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            management.Start();
        }

        public void Dispose()
        {
            // Null-conditional because the address test at the end never builds a manager.
            manager?.Dispose();
            management.Stop();
            File.Delete(statusFile);
            Thread.CurrentThread.CurrentCulture = culture;
        }

        private void ConnectToManagementInterface()
        {
            int port = ((IPEndPoint)management.LocalEndpoint).Port;
            manager = new OpenVpnManager(false, 0, new Config
            {
                ServiceInstancesConfiguration = new[] { new ServiceInstanceConfiguration(1194, "127.0.0.1", port, null, true) }
            });
            // AcceptTcpClient blocks until the manager built above connects to the listener's
            // port, so it has to come after the constructor.
            NetworkStream stream = management.AcceptTcpClient().GetStream();
            serverReader = new StreamReader(stream);
            // AutoFlush sends each Write to the manager at once, and the CRLF NewLine matches the
            // line endings in the notification strings below.
            serverWriter = new StreamWriter(stream) { AutoFlush = true, NewLine = "\r\n" };
        }

        private List<ClientInfo> ClientsFromStatusFile(string content)
        {
            File.WriteAllText(statusFile, content);
            // The test expects the clients to come from the status file written above, whose path
            // is the fourth argument.
            manager = new OpenVpnManager(false, 0, new Config
            {
                AlwaysFromFile = true,
                ServiceInstancesConfiguration = new[] { new ServiceInstanceConfiguration(1194, "127.0.0.1", 7505, statusFile, true) }
            });
            return manager.GetActiveClients();
        }

        [Fact]
        public async Task StatusCommandGivesClientsWithTheirVpnAddresses()
        {
            ConnectToManagementInterface();
            // GetActiveClients waits for the reply, so the fake server answers on another task.
            Task server = Task.Run(() =>
            {
                // The manager asks with the plain status command.
                Assert.Equal("status", serverReader.ReadLine());
                serverWriter.Write(Status);
            });

            List<ClientInfo> clients = manager.GetActiveClients();
            await server;

            // cam2 is kept even though it has no routing row; its address stays null.
            Assert.Equal(2, clients.Count);
            ClientInfo cam1 = clients.Single(c => c.commonName == "cam1");
            Assert.Equal(IPAddress.Parse("203.0.113.5"), cam1.realAddress);
            Assert.Equal(50123, cam1.realPort);
            Assert.Equal(1024, cam1.bytesReceived);
            Assert.Equal(2048, cam1.bytesSent);
            Assert.Equal(new DateTime(2024, 1, 1, 10, 20, 30), cam1.connectedSince);
            Assert.Equal(IPAddress.Parse("10.8.0.6"), cam1.address);
            Assert.Equal(new DateTime(2024, 1, 1, 10, 24, 0), cam1.lastRef);
            Assert.Null(clients.Single(c => c.commonName == "cam2").address);
            // GetAvailableClients is expected to leave out cam2, which has no VPN address.
            Assert.Single(OpenVpnManager.GetAvailableClients(clients));
        }

        [Fact]
        public async Task ConnectingClientIsAuthorizedAndEstablishedOneIsAnnounced()
        {
            ConnectToManagementInterface();
            var connected = new TaskCompletionSource<ClientConnectionArgs>();
            manager.ClientConnect += (s, e) => connected.TrySetResult(e);

            // A CONNECT notification for client ID 5 and key ID 1, whose ENV lines end with
            // ENV,END.
            serverWriter.Write(">CLIENT:CONNECT,5,1\r\n>CLIENT:ENV,untrusted_ip=203.0.113.5\r\n>CLIENT:ENV,untrusted_port=50123\r\n" +
                ">CLIENT:ENV,common_name=cam1\r\n>CLIENT:ENV,END\r\n");
            // The manager authorizes the client by echoing both IDs in client-auth-nt.
            Assert.Equal("client-auth-nt 5 1", serverReader.ReadLine());

            serverWriter.Write(">CLIENT:ESTABLISHED,5\r\n>CLIENT:ENV,untrusted_ip=203.0.113.5\r\n>CLIENT:ENV,untrusted_port=50123\r\n" +
                ">CLIENT:ENV,common_name=cam1\r\n>CLIENT:ENV,ifconfig_pool_remote_ip=10.8.0.6\r\n>CLIENT:ENV,time_unix=1704104430\r\n>CLIENT:ENV,END\r\n");

            // Racing a 10 s delay makes a missing event fail the test instead of hanging it.
            Assert.Same(connected.Task, await Task.WhenAny(connected.Task, Task.Delay(10000)));
            ClientConnectionArgs args = await connected.Task;
            ClientInfo client = args.ClientInfo;
            Assert.Equal("cam1", client.commonName);
            Assert.Equal(IPAddress.Parse("10.8.0.6"), client.address);
            Assert.Equal(IPAddress.Parse("203.0.113.5"), client.realAddress);
            Assert.Equal(50123, client.realPort);
            // VpnHostIP is the value from the Config above.
            Assert.Equal("10.8.0.1", args.VpnHostIP);
        }

        [Fact]
        public async Task DisconnectedClientIsAnnouncedWithItsTraffic()
        {
            ConnectToManagementInterface();
            var disconnected = new TaskCompletionSource<ClientInfo>();
            manager.ClientDisconnect += (s, e) => disconnected.TrySetResult(e.ClientInfo);

            // DISCONNECT carries the final byte counts, 300 received and 400 sent.
            serverWriter.Write(">CLIENT:DISCONNECT,5\r\n>CLIENT:ENV,common_name=cam1\r\n>CLIENT:ENV,ifconfig_pool_remote_ip=10.8.0.6\r\n" +
                ">CLIENT:ENV,bytes_received=300\r\n>CLIENT:ENV,bytes_sent=400\r\n>CLIENT:ENV,END\r\n");

            Assert.Same(disconnected.Task, await Task.WhenAny(disconnected.Task, Task.Delay(10000)));
            ClientInfo client = await disconnected.Task;
            Assert.Equal(300, client.bytesReceived);
            Assert.Equal(400, client.bytesSent);
            Assert.True(manager.AllInstancesConnectionEventsSupported);
        }

        [Fact]
        public void NotificationCutBeforeItsEndIsPublished()
        {
            // Trace output is caught in a StringWriter so the test can look for the exception type
            // names the manager publishes.
            var published = new StringWriter();
            var listener = new TextWriterTraceListener(published);
            Trace.Listeners.Add(listener);
            try
            {
                ConnectToManagementInterface();
                // The notification lacks its ENV,END line, and closing the stream cuts it off
                // mid-block.
                serverWriter.Write(">CLIENT:CONNECT,6,1\r\n>CLIENT:ENV,common_name=cam1\r\n");
                serverWriter.BaseStream.Close();

                // Polls up to 100 times at 100 ms, about 10 s, until the missing-end exception
                // shows up in the trace.
                for (int i = 0; i < 100 && !published.ToString().Contains(nameof(TerminatedNotificationLineMissingException)); i++)
                    Thread.Sleep(100);
            }
            finally
            {
                // Removed in finally so the listener does not catch trace output from later tests.
                Trace.Listeners.Remove(listener);
            }

            // Both the outer notification exception and the inner missing-end one are expected, by
            // full type name.
            Assert.Contains(typeof(AcceptClientNotificationException).FullName, published.ToString());
            Assert.Contains(typeof(TerminatedNotificationLineMissingException).FullName, published.ToString());
        }

        [Fact]
        public void StatusFileRowThatDoesNotParseIsSkipped()
        {
            // cam2's real address no longer parses, so its row is dropped while cam1 keeps its
            // routing address.
            List<ClientInfo> clients = ClientsFromStatusFile(Status.Replace("cam2,203.0.113.9:40000", "cam2,bad-address:40000"));

            Assert.Equal("cam1", clients.Single().commonName);
            Assert.Equal(IPAddress.Parse("10.8.0.6"), clients.Single().address);
        }

        [Fact]
        public void StatusFileWithoutEndGivesNoClients()
        {
            // Without the END line the file yields no clients at all, not even cam1.
            Assert.Empty(ClientsFromStatusFile(Status.Replace("END\r\n", "")));
        }

        [Fact]
        public void VpnServerAddressIsTheFirstHostOfTheDeviceSubnet()
        {
            Assert.Equal("10.8.3.1", OpenVpnManager.GetOpenVpnIpByDeviceIp("10.8.3.77"));
            Assert.Equal("10.8.0.1", OpenVpnManager.GetOpenVpnIpByDeviceIp("camera.local"));
        }
    }
}
