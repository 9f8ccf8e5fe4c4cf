using System;
using System.Reflection;
using System.Windows.Forms;

namespace Peldatro.Tests
{
    /// <summary>
    /// Mono sends and posts every WindowsFormsSynchronizationContext's calls through one control, made on the thread
    /// that made the process's first control. In a whole run that is another test's thread, which pumps no messages:
    /// a window thread's Send waits for good and its Posts (a BackgroundWorker's completion) never run. As the
    /// program's own window thread does, the test's window thread owns that control while it lives.
    /// </summary>
    internal sealed class OwnSendControl : IDisposable
    {
        private static readonly FieldInfo sendTo = typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.Static | BindingFlags.NonPublic);
        private readonly object before = sendTo.GetValue(null);

        /// <summary>Call on the window thread.</summary>
        public OwnSendControl()
        {
            var control = new Control();
            control.CreateControl();
            sendTo.SetValue(null, control);
        }

        public void Dispose() => sendTo.SetValue(null, before);
    }
}
