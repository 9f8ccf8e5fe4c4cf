// Stands in for the data (SDK) port of a B series device: accepts TCP connections, so that the programs'
// "is the device there" checks on the data port pass, and logs and consumes what arrives on them.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace BSeriesCamera
{
    public class DataPortServer
    {
        private readonly BSeriesDevice device;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private TcpListener listener;

        /// <summary>Connections accepted since the start.</summary>
        public int Accepted;

        public DataPortServer(BSeriesDevice device)
        {
            this.device = device;
        }

        public void Start(IPAddress address, int port)
        {
            listener = new TcpListener(address, port);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            var current = listener;
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = current.AcceptTcpClient(); }
                    catch (Exception) { return; }
                    Interlocked.Increment(ref Accepted);
                    lock (clients)
                        clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true, Name = "Data connection" }.Start();
                }
            }) { IsBackground = true, Name = "Data accept " + port }.Start();
        }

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

        private void Serve(TcpClient client)
        {
            string peer = client.Client.RemoteEndPoint.ToString();
            long total = 0;
            try
            {
                var stream = client.GetStream();
                var buffer = new byte[4096];
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    total += read;
            }
            catch (Exception)
            {
            }
            finally
            {
                device.Log("DATA connection from " + peer + " closed after " + total + " bytes");
                lock (clients)
                    clients.Remove(client);
                try { client.Close(); } catch (Exception) { }
            }
        }
    }
}
