/*
 * Tests RecordServiceContext, the client side of the record service. The first class covers the
 * dummy it hands out when the service is unreachable, the remoting channels it registers from a
 * configuration file, and a real call to a RecordService published over a TCP remoting channel
 * inside the test process. Each test there works in a fresh temporary folder, and Dispose releases
 * the context's shared instance. The second class checks the restart schedule's next start time
 * and that settings objects with two values swapped compare as unequal.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using ControlInterface;
using VideoSource;
using Xunit;

namespace Peldatro.Tests.ControlInterfaceTests
{
    public class RecordServiceContextTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "controlinterface-" + Guid.NewGuid().ToString("N"));

        public RecordServiceContextTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // Instance is shared across the process, so releasing it here makes every test start
            // from a fresh context.
            RecordServiceContext.ReleaseInstance();
            Directory.Delete(dir, true);
        }

        [Fact]
        public void WithoutTheRecordServiceTheClientGetsTheDummy()
        {
            RecordServiceContext context = RecordServiceContext.Instance;

            // RenveBex asks IsContextEnabled before each call to the service.
            Assert.False(context.IsContextEnabled);
            // With no service reachable, the context hands out ControlInterfaceDummy, and its
            // calls throw NotImplementedException.
            Assert.IsType<ControlInterfaceDummy>(context.ServiceConfig);
            Assert.Throws<NotImplementedException>(() => context.ServiceConfig.OnExternalEventRaise(
                new ExternalEventArgs("00-11-22-33-44-55", ExternalEventType.AUDIO_RECORD, null, new ConString())));
        }

        [Fact]
        public void RemotingChannelsComeFromTheConfigurationFileAndAreReleased()
        {
            string config = Path.Combine(dir, "client.exe.config");
            // Port 0 lets the system pick a free port, so the channel can register without
            // clashing with other tests.
            File.WriteAllText(config,
                "<configuration><system.runtime.remoting><application><channels>" +
                "<channel ref=\"tcp\" port=\"0\" name=\"brclient\" />" +
                "</channels></application></system.runtime.remoting></configuration>");

            // Registers the channels found in the file's system.runtime.remoting section.
            RecordServiceContext.FillRemotingConfigurationByStartupConfig(config);
            Assert.Contains(RecordServiceContext.GetRegisteredChannels(), c => c.ChannelName == "brclient");
            // A second search registers the file's channels again in place of the first ones.
            RecordServiceContext.FillRemotingConfigurationByStartupConfig(config);
            Assert.Single(RecordServiceContext.GetRegisteredChannels(), c => c.ChannelName == "brclient");

            // After the release the channel is gone. A configuration file that does not exist
            // throws FileNotFoundException.
            RecordServiceContext.ReleaseRegisteredChannels();
            Assert.DoesNotContain(RecordServiceContext.GetRegisteredChannels(), c => c.ChannelName == "brclient");
            Assert.Throws<FileNotFoundException>(() =>
                RecordServiceContext.FillRemotingConfigurationByStartupConfig(Path.Combine(dir, "missing.config")));
        }

        // Mono has no service manager: a program whose configuration names the service's channel URL reaches the
        // record service there, and its calls arrive (the client runs in a domain of its own with that configuration).
        [Fact]
        public void WithTheChannelUrlConfiguredTheClientReachesTheRecordService()
        {
            // A free port is found by binding a listener on port 0 and stopping it. That port is
            // then used for the service channel.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string config = Path.Combine(dir, "client.exe.config");
            File.WriteAllText(config, "<configuration><appSettings><add key=\"BRServiceTCPRemotingChannelUrl\" value=\"tcp://127.0.0.1:" +
                port + "/BRService\" /></appSettings></configuration>");

            // The service channel listens only on loopback, at the port and under the BRService
            // URI named in the client's configuration.
            var channel = new TcpChannel(new System.Collections.Hashtable { ["port"] = port, ["bindTo"] = "127.0.0.1", ["name"] = "brservice" }, null, null);
            ChannelServices.RegisterChannel(channel, false);
            var service = new BRService.RecordService();
            RemotingServices.Marshal(service, "BRService", typeof(IControlInterface));
            TextWriter console = Console.Out;
            var output = new StringWriter();
            // The service writes its calls to Console, and a synchronized writer collects them
            // from the remoting threads.
            Console.SetOut(TextWriter.Synchronized(output));
            // A separate domain gives the client its own configuration file, which is where
            // RecordServiceContext finds the channel URL.
            AppDomain client = AppDomain.CreateDomain("client", null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                client.DoCallBack(RaiseAudioRecordEvent);

                // The result comes back through the domain's data slot, because the client's
                // static state lives only in its own domain.
                Assert.True((bool)client.GetData("enabled"));
                Assert.Contains("OnExternalEventRaise(00-11-22-33-44-55, AUDIO_RECORD", output.ToString());
            }
            finally
            {
                // Cleanup undoes the setup in reverse order: unload the client, restore Console,
                // withdraw the service and close the channel.
                AppDomain.Unload(client);
                Console.SetOut(console);
                RemotingServices.Disconnect(service);
                ChannelServices.UnregisterChannel(channel);
            }
        }

        /// <summary>
        /// The method is static, so DoCallBack can run it in the client domain without carrying an
        /// object instance there.
        /// </summary>
        private static void RaiseAudioRecordEvent()
        {
            RecordServiceContext context = RecordServiceContext.Instance;
            AppDomain.CurrentDomain.SetData("enabled", context.IsContextEnabled);
            context.ServiceConfig.OnExternalEventRaise(
                new ExternalEventArgs("00-11-22-33-44-55", ExternalEventType.AUDIO_RECORD, null, new ConString()));
            // Frees the client's context before its domain is unloaded.
            RecordServiceContext.ReleaseInstance();
        }
    }

    public class SettingsTests
    {
        // Today's restart slot alone, its time gone by today: the next restart is the same day next week.
        [Fact]
        public void TodaysRestartWhoseTimeHasPassedIsPlannedForNextWeek()
        {
            var schedule = new RestartSchedule();
            // DayOfWeek numbers Sunday as 0, while the schedule numbers days 1 to 7 with Sunday
            // last, so Sunday becomes 7.
            int today = DateTime.Today.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)DateTime.Today.DayOfWeek;
            schedule.SetEnabling(today, true);
            // Midnight has already passed today, so today's slot can only be reached next week.
            schedule[today] = TimeSpan.Zero;

            Assert.Equal(DateTime.Today.AddDays(7), schedule.GetNearStartTime());
        }

        // A beep changed for a message, or pre- and post-recording times swapped, is a change.
        [Fact]
        public void SettingsWithTwoValuesSwappedDiffer()
        {
            var beep = new AppSettings { beepUserNotify = true, messageUserNotify = false };
            // The copy constructor starts from beep, and then the two notification flags are
            // swapped.
            var message = new AppSettings(beep) { beepUserNotify = false, messageUserNotify = true };
            Assert.True(beep != message);

            var target = new BRCRecordDirectorySettings("/records", "", "", Peldatro.Camera.ContainerFormat.MP4, TimeSpan.FromMinutes(10), "",
                RecordType.Permanent, TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(10));
            // Clone gives a copy, and then its buffer lengths are exchanged, 5 s with 10 s.
            var swapped = (BRCRecordDirectorySettings)target.Clone();
            swapped.PredBufferLength = TimeSpan.FromSeconds(10);
            swapped.PostBufferLength = TimeSpan.FromSeconds(5);
            Assert.True(target != swapped);
        }
    }
}
