// Stands in for the data (SDK) port of a B series device: accepts TCP connections, so that the programs'
// "is the device there" checks on the data port pass; a logon (Peldatro.BSeries's ACCEPT_HEAD) with a device user's login is
// answered with the logon server info (HHNET_LOGON_NETPLAY), any other with HHERR_SDK_ERR_VERIFYNOPASS, and the SD-card
// record search (HHNET_REC_SEARCH_FILE_NEW) with the card's records (FILE_INFO_EX, the last one marked);
// other commands are logged and consumed.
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
                byte[] accept = Read(stream, 104, ref total);
                string login = accept == null ? null : Field(accept, 0), password = accept == null ? null : Field(accept, 32);
                // credentials that are no device user's login and password in plain text are refused with
                // HHERR_SDK_ERR_VERIFYNOPASS (10), and the client may log on again on the same connection
                while (accept != null && device.FindUser(login, password) == null)
                {
                    device.Log("DATA logon of " + login + " refused");
                    Send(stream, 58, new byte[0], 10);
                    accept = Read(stream, 104, ref total);
                    login = accept == null ? null : Field(accept, 0);
                    password = accept == null ? null : Field(accept, 32);
                }
                if (accept != null)
                {
                    var info = new byte[132];
                    BitConverter.GetBytes(device.Options.DeviceType).CopyTo(info, 0);
                    Send(stream, 58, info);
                    for (byte[] head; (head = Read(stream, 28, ref total)) != null; )
                    {
                        int command = BitConverter.ToInt32(head, 4);
                        byte[] data = Read(stream, BitConverter.ToInt32(head, 24), ref total);
                        if (data == null)
                            break;
                        if (command == 50)
                            Send(stream, 50, SearchFiles(BitConverter.ToUInt32(data, 0), BitConverter.ToUInt32(data, 8), BitConverter.ToUInt32(data, 12)));
                        else
                            device.Log("DATA command " + command + " not answered");
                    }
                }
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
        private static byte[] Read(NetworkStream stream, int count, ref long total)
        {
            var data = new byte[count];
            for (int read, done = 0; done < count; done += read, total += read)
                if ((read = stream.Read(data, done, count - done)) <= 0)
                    return null;
            return data;
        }

        private static string Field(byte[] data, int offset)
        {
            int end = Array.IndexOf(data, (byte)0, offset, 32);
            return System.Text.Encoding.ASCII.GetString(data, offset, (end < 0 ? offset + 32 : end) - offset);
        }

        /// <summary>A COMM_HEAD (flag 0x4567, the error code, 0 none) and its data.</summary>
        private static void Send(NetworkStream stream, int command, byte[] data, int errorCode = 0)
        {
            var packet = new byte[28 + data.Length];
            BitConverter.GetBytes(0x4567).CopyTo(packet, 0);
            BitConverter.GetBytes(command).CopyTo(packet, 4);
            BitConverter.GetBytes(errorCode).CopyTo(packet, 20);
            BitConverter.GetBytes(data.Length).CopyTo(packet, 24);
            data.CopyTo(packet, 28);
            stream.Write(packet, 0, packet.Length);
        }

        /// <summary>
        /// The card holds a clip at 08:00, 12:00 and 18:00 of each day, with a snapshot at its start, named by their start and
        /// end (yyyyMMddHHmmss-yyyyMMddHHmmss-0); times are device seconds since 1970. A search for photos (type bit 0x80000000) lists the snapshots, any other the clips.
        /// </summary>
        private byte[] SearchFiles(uint type, uint start, uint end)
        {
            bool photo = (type & 0x80000000) != 0;
            var origin = new DateTime(1970, 1, 1);
            var files = new List<byte[]>();
            for (DateTime day = origin.AddSeconds(start).Date; day <= origin.AddSeconds(end); day = day.AddDays(1))
                foreach (int hour in new[] { 8, 12, 18 })
                {
                    uint from = (uint)(day.AddHours(hour) - origin).TotalSeconds, to = from + (uint)(photo ? 0 : device.Options.ClipSeconds);
                    if (from < start || from > end)
                        continue;
                    var info = new byte[280];
                    BitConverter.GetBytes(photo ? 0x80000000 : 0x20u).CopyTo(info, 0);
                    BitConverter.GetBytes(from).CopyTo(info, 8);
                    BitConverter.GetBytes(to).CopyTo(info, 12);
                    BitConverter.GetBytes(photo ? 40000 : device.Options.ClipSeconds * 64000).CopyTo(info, 16);
                    System.Text.Encoding.ASCII.GetBytes(origin.AddSeconds(from).ToString("yyyyMMddHHmmss") + "-" + origin.AddSeconds(to).ToString("yyyyMMddHHmmss") + (photo ? "-0.jpg" : "-0.264")).CopyTo(info, 20);
                    files.Add(info);
                }
            device.Log("DATA SD-card search: " + files.Count + (photo ? " snapshots" : " clips"));
            if (files.Count > 0)
                files[files.Count - 1][6] = 1;
            var data = new byte[files.Count * 280];
            for (int i = 0; i < files.Count; i++)
                files[i].CopyTo(data, i * 280);
            return data;
        }
    }
}
