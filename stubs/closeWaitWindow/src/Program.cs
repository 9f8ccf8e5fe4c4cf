// Stand-in for closeWaitWindow.exe, which Peldatro.Intercom starts as it exits:
// closeWaitWindow <process name> "<text>". It shows the text in a small window in the middle of
// the screen until no other process of that name is left (under Mono a program runs as "mono", so its
// command line naming <name>.exe is matched too).
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace closeWaitWindow
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string name = args.Length > 0 ? args[0] : "";
            var form = new Form
            {
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterScreen,
                ControlBox = false,
                ShowInTaskbar = false,
                TopMost = true,
                ClientSize = new Size(360, 80),
                Text = name
            };
            form.Controls.Add(new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Text = args.Length > 1 ? args[1] : "" });
            var timer = new Timer { Interval = 500 };
            int self = Process.GetCurrentProcess().Id;
            timer.Tick += (s, e) =>
            {
                if (!Process.GetProcesses().Any(p => p.Id != self && (p.ProcessName == name || CommandLine(p.Id).Contains(name + ".exe"))))
                    form.Close();
            };
            timer.Start();
            Application.Run(form);
        }

        private static string CommandLine(int pid)
        {
            try
            {
                return File.ReadAllText("/proc/" + pid + "/cmdline");
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
