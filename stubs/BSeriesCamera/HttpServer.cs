// Stands in for the web server of a B series device: a small HTTP/1.0 and 1.1 server over TcpListener
// (keep-alive, request bodies read by the handler so that uploads and talk audio can stream).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace BSeriesCamera
{
    public class HttpRequest
    {
        public string Method;
        public string RawUrl;
        public string Path;
        public string Version;
        /// <summary>Query parameters in the order given (names as written, values unescaped).</summary>
        public List<KeyValuePair<string, string>> Query = new List<KeyValuePair<string, string>>();
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public long ContentLength = -1;
        public long BodyRead;
        public Stream Stream;
        public TcpClient Client;

        public string this[string name]
        {
            get
            {
                foreach (var pair in Query)
                    if (string.Equals(pair.Key, name, StringComparison.OrdinalIgnoreCase))
                        return pair.Value;
                return null;
            }
        }

        public bool KeepAlive
        {
            get
            {
                Headers.TryGetValue("Connection", out string connection);
                if (Version == "HTTP/1.1")
                    return !string.Equals(connection, "close", StringComparison.OrdinalIgnoreCase);
                return string.Equals(connection, "keep-alive", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>Reads up to count bytes of the body (0 at its end).</summary>
        public int ReadBody(byte[] buffer, int offset, int count)
        {
            if (ContentLength >= 0)
            {
                long left = ContentLength - BodyRead;
                if (left <= 0)
                    return 0;
                count = (int)Math.Min(count, left);
            }
            int read = Stream.Read(buffer, offset, count);
            BodyRead += read;
            return read;
        }

        public byte[] ReadWholeBody()
        {
            var body = new MemoryStream();
            var buffer = new byte[16384];
            int read;
            while ((read = ReadBody(buffer, 0, buffer.Length)) > 0)
                body.Write(buffer, 0, read);
            return body.ToArray();
        }

        public static List<KeyValuePair<string, string>> ParseQuery(string query)
        {
            var result = new List<KeyValuePair<string, string>>();
            foreach (string part in query.Split('&'))
            {
                if (part.Length == 0)
                    continue;
                int i = part.IndexOf('=');
                string name = i < 0 ? part : part.Substring(0, i);
                string value = i < 0 ? "" : part.Substring(i + 1);
                result.Add(new KeyValuePair<string, string>(Unescape(name), Unescape(value)));
            }
            return result;
        }

        private static string Unescape(string text)
        {
            try
            {
                return Uri.UnescapeDataString(text);
            }
            catch (UriFormatException)
            {
                return text;
            }
        }
    }

    public class HttpServer
    {
        private readonly Func<HttpRequest, bool> handler;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private TcpListener listener;
        private Thread acceptThread;

        /// <param name="handler">answers one request; returns false when the connection must close afterwards</param>
        public HttpServer(Func<HttpRequest, bool> handler)
        {
            this.handler = handler;
        }

        public void Start(IPAddress address, int port)
        {
            listener = new TcpListener(address, port);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "HTTP accept " + port };
            acceptThread.Start();
        }

        /// <summary>Stops listening and drops every open connection.</summary>
        public void Stop()
        {
            try { listener?.Stop(); } catch (Exception) { }
            lock (clients)
            {
                foreach (var client in clients)
                    try { client.Close(); } catch (Exception) { }
                clients.Clear();
            }
        }

        private void AcceptLoop()
        {
            var current = listener;
            while (true)
            {
                TcpClient client;
                try
                {
                    client = current.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                lock (clients)
                    clients.Add(client);
                new Thread(() => Serve(client)) { IsBackground = true, Name = "HTTP connection" }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                client.NoDelay = true;
                var stream = client.GetStream();
                while (true)
                {
                    var request = ReadRequest(stream);
                    if (request == null)
                        break;
                    request.Client = client;
                    if (request.Headers.TryGetValue("Expect", out string expect) && expect.StartsWith("100", StringComparison.Ordinal))
                    {
                        byte[] proceed = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                        stream.Write(proceed, 0, proceed.Length);
                    }
                    bool keep = handler(request) && request.KeepAlive;
                    if (!keep)
                        break;
                    // whatever the handler left of the body is not a next request
                    if (request.ContentLength > request.BodyRead)
                    {
                        var rest = new byte[16384];
                        while (request.ReadBody(rest, 0, rest.Length) > 0) { }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                lock (clients)
                    clients.Remove(client);
                try { client.Close(); } catch (Exception) { }
            }
        }

        /// <summary>Reads the request line and headers; null when the peer closed the connection.</summary>
        public static HttpRequest ReadRequest(Stream stream)
        {
            string line = ReadLine(stream);
            while (line != null && line.Length == 0)
                line = ReadLine(stream);
            if (line == null)
                return null;
            string[] parts = line.Split(' ');
            if (parts.Length < 3)
                throw new IOException("Bad request line: " + line);
            var request = new HttpRequest { Method = parts[0], RawUrl = parts[1], Version = parts[2].ToUpperInvariant(), Stream = stream };
            string url = parts[1];
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
            {
                int slash = url.IndexOf('/', 7);
                url = slash < 0 ? "/" : url.Substring(slash);
            }
            int q = url.IndexOf('?');
            request.Path = Uri.UnescapeDataString(q < 0 ? url : url.Substring(0, q));
            if (q >= 0)
                request.Query = HttpRequest.ParseQuery(url.Substring(q + 1));
            while ((line = ReadLine(stream)) != null && line.Length > 0)
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                    request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            if (request.Headers.TryGetValue("Content-Length", out string length) &&
                long.TryParse(length, NumberStyles.Integer, CultureInfo.InvariantCulture, out long contentLength))
                request.ContentLength = contentLength;
            else if (request.Method == "GET" || request.Method == "HEAD")
                request.ContentLength = 0;
            return request;
        }

        /// <summary>Reads one CRLF- or LF-ended line (Latin-1); null at the end of the stream.</summary>
        public static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            while (true)
            {
                int b = stream.ReadByte();
                if (b < 0)
                    return line.Length > 0 ? line.ToString() : null;
                if (b == '\n')
                    break;
                if (b != '\r')
                    line.Append((char)b);
                if (line.Length > 65536)
                    throw new IOException("Header line too long");
            }
            return line.ToString();
        }

        public static void WriteResponse(HttpRequest request, int code, string reason, string contentType, byte[] body,
            bool keepAlive, params string[] extraHeaders)
        {
            var head = new StringBuilder();
            head.Append(request.Version == "HTTP/1.0" ? "HTTP/1.0 " : "HTTP/1.1 ").Append(code).Append(' ').Append(reason).Append("\r\n");
            head.Append("Server: BSeriesCamera\r\n");
            if (contentType != null)
                head.Append("Content-Type: ").Append(contentType).Append("\r\n");
            if (body != null)
                head.Append("Content-Length: ").Append(body.Length).Append("\r\n");
            head.Append("Connection: ").Append(keepAlive ? "keep-alive" : "close").Append("\r\n");
            head.Append("Cache-Control: no-cache\r\n");
            foreach (string header in extraHeaders)
                head.Append(header).Append("\r\n");
            head.Append("\r\n");
            byte[] headBytes = Encoding.ASCII.GetBytes(head.ToString());
            request.Stream.Write(headBytes, 0, headBytes.Length);
            if (body != null && body.Length > 0 && request.Method != "HEAD")
                request.Stream.Write(body, 0, body.Length);
            request.Stream.Flush();
        }

        public static void WriteText(HttpRequest request, string text, bool keepAlive = true, int code = 200, string reason = "OK")
        {
            WriteResponse(request, code, reason, "text/plain", Encoding.UTF8.GetBytes(text), keepAlive);
        }
    }
}
