// Stands in for one B series device on this machine: `mono BSeriesCamera.exe --ip 127.0.0.1 --http 8080
// --rtsp 8554 --data 5000 --model B2230 --login admin --password admin`; a line typed on standard input raises
// an alarm (input, call, motion, output, pir, doorbell, tamper) or reboots/resets the device.
using System;
using System.Threading;

namespace BSeriesCamera
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            DeviceOptions options;
            try
            {
                options = DeviceOptions.Parse(args);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is FormatException || ex is OverflowException)
            {
                Console.Error.WriteLine(ex.Message);
                return 2;
            }

            var device = new BSeriesDevice(options);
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
            var input = new Thread(() =>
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
            }) { IsBackground = true, Name = "stdin" };
            input.Start();
            quit.WaitOne();
            device.Stop();
            return 0;
        }
    }
}
