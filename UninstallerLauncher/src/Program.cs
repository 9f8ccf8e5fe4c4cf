/*
 * Launches unins000.exe and returns without waiting for it to exit.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace UninstallerLauncher
{
    class Program
    {
        static void Main(string[] args)
        {
            // The path follows the working directory, not this executable's folder.
            Process.Start(Path.Combine(Environment.CurrentDirectory, "unins000.exe"));
        }
    }
}
