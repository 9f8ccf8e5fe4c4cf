using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;

namespace Peldatro
{
    /// <summary>
    /// Единственный экземпляр программы. Первый экземпляр слушает сигнал на локальном TCP-порту,
    /// номер которого записан в файле во временной папке пользователя; второй экземпляр, найдя
    /// слушающего, посылает ему сигнал, и первый показывает своё главное окно.
    /// </summary>
    internal static class SingleInstance
    {
        private static TcpListener listener;

        /// <summary>
        /// Один экземпляр на машину, а не на пользователя.
        /// </summary>
        public static bool IsSingleInstanceAcrossAllSessions { get; set; }

        /// <summary>
        /// Показ главного окна по сигналу второго экземпляра, если программа задала свой.
        /// </summary>
        public static Action ApplicationRestored { get; set; }

        private static string PortFile
        {
            get
            {
                return Path.Combine(Path.GetTempPath(),
                                    Path.GetFileNameWithoutExtension(Application.ExecutablePath) +
                                    (IsSingleInstanceAcrossAllSessions ? "" : "." + Environment.UserName) + ".instance");
            }
        }

        /// <summary>
        /// Занимает место единственного экземпляра.
        /// </summary>
        /// <returns>false, если уже работает другой экземпляр.</returns>
        public static bool Start()
        {
            using (TcpClient client = ConnectFirstInstance())
            {
                if (client != null)
                    return false;
            }

            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            File.WriteAllText(PortFile, ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
            listener.BeginAcceptTcpClient(OnSignal, listener);
            return true;
        }

        /// <summary>
        /// Сигнал первому экземпляру: показать его главное окно.
        /// </summary>
        public static void ShowFirstInstance()
        {
            using (TcpClient client = ConnectFirstInstance())
            {
                if (client != null)
                    client.GetStream().WriteByte(1);
            }
        }

        /// <summary>
        /// Освобождает место единственного экземпляра.
        /// </summary>
        public static void Stop()
        {
            if (listener == null)
                return;

            listener.Stop();
            listener = null;
            try
            {
                File.Delete(PortFile);
            }
            catch (IOException) { }
        }

        private static TcpClient ConnectFirstInstance()
        {
            int port;
            if (!File.Exists(PortFile) || !int.TryParse(File.ReadAllText(PortFile).Trim(), out port))
                return null;

            TcpClient client = new TcpClient();
            try
            {
                client.Connect(IPAddress.Loopback, port);
                return client;
            }
            catch (SocketException)
            {
                client.Close();
                return null;
            }
        }

        private static void OnSignal(IAsyncResult result)
        {
            TcpListener current = (TcpListener)result.AsyncState;
            try
            {
                using (TcpClient client = current.EndAcceptTcpClient(result))
                {
                    if (client.GetStream().ReadByte() == 1)
                        ShowMainForm();
                }
            }
            catch (ObjectDisposedException) { return; }
            catch (SocketException) { }

            if (listener == current)
                current.BeginAcceptTcpClient(OnSignal, current);
        }

        private static void ShowMainForm()
        {
            if (Application.OpenForms.Count == 0)
                return;

            Form mainForm = Application.OpenForms[0];
            mainForm.BeginInvoke((MethodInvoker)delegate
            {
                if (ApplicationRestored != null)
                {
                    ApplicationRestored();
                    return;
                }
                mainForm.Show();
                if (mainForm.WindowState == FormWindowState.Minimized)
                    mainForm.WindowState = FormWindowState.Normal;
                mainForm.Activate();
                mainForm.BringToFront();
            });
        }
    }
}
