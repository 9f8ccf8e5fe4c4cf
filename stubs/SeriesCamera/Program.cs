// Stands in for one device of the BD, N, NVR (BDR), BS, SV or SM series on this machine, as the series plug-ins
// reach it: `mono SeriesCamera.exe --series BD --ip 127.0.0.1 --http 8080 --rtsp 8554 --model BD4780 --login admin
// --password admin`; a line typed on standard input raises an alarm (input, motion) where the plug-in listens for one.
using System;
using System.Threading;

namespace SeriesCamera
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            SeriesDevice device;
            try
            {
                device = SeriesDevice.Create(SeriesOptions.Parse(args));
            }
            catch (Exception ex) when (ex is ArgumentException || ex is FormatException || ex is OverflowException)
            {
                Console.Error.WriteLine(ex.Message);
                return 2;
            }
            try
            {
                device.Start();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Cannot start: " + ex.Message);
                return 1;
            }

            var quit = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                quit.Set();
            };
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    string command = line.Trim().ToLowerInvariant();
                    if (command == "quit" || command == "exit")
                        break;
                    if (command.Length > 0)
                        Console.WriteLine(device.Execute(line));
                }
                // standard input closed: keep answering when it was never a terminal (started in the background)
                if (line != null)
                    quit.Set();
            }) { IsBackground = true, Name = "stdin" }.Start();
            quit.WaitOne();
            device.Stop();
            return 0;
        }
    }
}
