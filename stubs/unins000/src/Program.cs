// Stand-in for unins000.exe, the product's uninstaller (an outside program written by the installer
// next to the installed files). UninstallerLauncher starts it from the working folder. This
// stand-in removes nothing: it reports that it was started, with its arguments, on the console and
// in the marker file unins000.started in the working folder.
using System;
using System.IO;

namespace unins000
{
    static class Program
    {
        static int Main(string[] args)
        {
            string line = string.Format("unins000 started {0:yyyy-MM-dd HH:mm:ss} in {1}, arguments: [{2}]",
                DateTime.Now, Environment.CurrentDirectory, string.Join(" ", args));
            Console.WriteLine(line);
            File.AppendAllText(Path.Combine(Environment.CurrentDirectory, "unins000.started"), line + Environment.NewLine);
            return 0;
        }
    }
}
