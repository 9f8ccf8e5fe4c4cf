// Stands in for the support mail server (SMTP) that Peldatro.BugReporter sends its reports to:
// listens on 127.0.0.1, speaks enough SMTP (EHLO/HELO, MAIL, RCPT, DATA, RSET, NOOP, QUIT) to take
// a mail, and writes each received message into a folder as a .eml file.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SmtpSink
{
    public class SmtpSinkServer
    {
        private readonly TcpListener listener;
        private readonly string folder;

        public SmtpSinkServer(int port, string folder)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            this.folder = folder;
        }

        public void Start()
        {
            Directory.CreateDirectory(folder);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(TcpClient client)
        {
            Encoding latin1 = Encoding.GetEncoding(28591);
            using (client)
            using (NetworkStream stream = client.GetStream())
            using (StreamReader reader = new StreamReader(stream, latin1))
            using (StreamWriter writer = new StreamWriter(stream, latin1) { NewLine = "\r\n", AutoFlush = true })
            {
                writer.WriteLine("220 localhost SmtpSink ready");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string command = line.Length < 4 ? line.ToUpperInvariant() : line.Substring(0, 4).ToUpperInvariant();
                    // Each of these gets a bare 250 with no check of its arguments or of command
                    // order, so DATA is taken even with no MAIL or RCPT before it, where an SMTP
                    // server answers 503. The one-line EHLO reply also lists no extensions, so a
                    // client sees no STARTTLS or AUTH.
                    if (command == "EHLO" || command == "HELO" || command == "MAIL" || command == "RCPT" || command == "RSET" || command == "NOOP")
                        writer.WriteLine("250 OK");
                    else if (command == "DATA")
                    {
                        writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                        StringBuilder message = new StringBuilder();
                        while ((line = reader.ReadLine()) != null && line != ".")
                            message.Append(line.StartsWith(".") ? line.Substring(1) : line).Append("\r\n");
                        string name = Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".eml");
                        File.WriteAllText(name, message.ToString(), latin1);
                        Console.WriteLine("Received " + name);
                        writer.WriteLine("250 OK: queued");
                    }
                    else if (command == "QUIT")
                    {
                        writer.WriteLine("221 Bye");
                        break;
                    }
                    else
                        writer.WriteLine("502 Command not implemented");
                }
            }
        }
    }
}
