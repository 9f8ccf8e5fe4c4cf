/*
 * Runs UninstallerLauncher.exe, taken from next to the test assembly, as a child process whose
 * working directory is an empty per-test temp folder, and checks its exit code. In one test
 * unins000.exe is copied into the folder, and the test waits for an unins000.started marker
 * showing the launcher started the uninstaller there. The other test expects a non-zero exit when
 * there is no uninstaller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Peldatro.Tests.UninstallerLauncher
{
    public class UninstallerLauncherTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "uninstaller-launcher-" + Guid.NewGuid().ToString("N"));

        public UninstallerLauncherTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static int RunLauncherIn(string workingFolder)
        {
            var start = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UninstallerLauncher.exe"))
            {
                WorkingDirectory = workingFolder,
                UseShellExecute = false,
                RedirectStandardError = true,
            };
            using (Process launcher = Process.Start(start))
            {
                // Reading standard error to the end before waiting keeps the child from blocking
                // on a full pipe.
                launcher.StandardError.ReadToEnd();
                // Fails the test if the launcher runs longer than 30 s.
                Assert.True(launcher.WaitForExit(30000));
                return launcher.ExitCode;
            }
        }

        [Fact]
        public void StartsTheUninstallerOfTheWorkingFolder()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "unins000.exe"), Path.Combine(folder, "unins000.exe"));
            string marker = Path.Combine(folder, "unins000.started");

            Assert.Equal(0, RunLauncherIn(folder));

            // The uninstaller may still be starting after the launcher exits, so the marker is
            // polled every 100 ms, up to 300 times (30 s).
            for (int i = 0; i < 300 && !File.Exists(marker); i++)
                Thread.Sleep(100);
            Assert.True(File.Exists(marker));
        }

        [Fact]
        public void FailsWhenTheWorkingFolderHasNoUninstaller()
        {
            Assert.NotEqual(0, RunLauncherIn(folder));
        }
    }
}
