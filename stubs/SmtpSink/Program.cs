// Stands in for the support mail server: `mono SmtpSink.exe <port> [folder]` receives mails on
// 127.0.0.1:<port> and writes them as .eml files into the folder (default: mail).
using System;
using System.Threading;

namespace SmtpSink
{
    static class Program
    {
        static void Main(string[] args)
        {
            string folder = args.Length > 1 ? args[1] : "mail";
            new SmtpSinkServer(int.Parse(args[0]), folder).Start();
            Console.WriteLine("SmtpSink listening on 127.0.0.1:" + args[0] + ", writing to " + folder);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
