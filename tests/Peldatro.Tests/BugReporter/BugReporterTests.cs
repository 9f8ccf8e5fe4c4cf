/*
 * Checks a bug report end to end against a local SMTP sink: an error is logged through log4net
 * into a file in a per-test temp folder, ReporterProcess.Send is called with the sink's port, and
 * the one saved .eml is checked for the recipient, both texts and the log file's name. Dispose
 * deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using Peldatro.BugReporter;
using SmtpSink;
using Xunit;

namespace Peldatro.Tests.BugReporterTests
{
    public class BugReporterTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "bugreporter-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        [Fact]
        public void ReportWithLogArrivesAtTheMailServer()
        {
            // Port 0 lets the OS pick a free loopback port; the listener is stopped so the sink
            // can bind it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            SmtpSinkServer server = new SmtpSinkServer(port, Path.Combine(dir, "mail"));
            server.Start();

            FileAppender appender = new FileAppender() { File = Path.Combine(dir, "Program.log"), Layout = new PatternLayout("%message%newline") };
            appender.ActivateOptions();
            BasicConfigurator.Configure(appender);
            try
            {
                LogManager.GetLogger(typeof(BugReporterTests)).Error("camera lost");
                ReporterProcess.Send("Connection refused", "Report created on user demand", "127.0.0.1", port);
            }
            finally
            {
                ((Hierarchy)LogManager.GetRepository()).Root.RemoveAppender(appender);
                // Closing the appender releases Program.log before the folder is deleted.
                appender.Close();
                server.Stop();
            }

            // Single fails the test unless exactly one .eml was written.
            string mail = File.ReadAllText(Directory.GetFiles(Path.Combine(dir, "mail"), "*.eml").Single());
            Assert.Contains("To: support@peldatro.com", mail);
            Assert.Contains("Connection refused", mail);
            Assert.Contains("Report created on user demand", mail);
            // The log file's name in the mail shows the log was part of the report.
            Assert.Contains("Program.log", mail);
        }
    }
}
