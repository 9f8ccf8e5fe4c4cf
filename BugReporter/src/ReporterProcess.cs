using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using log4net.Appender;
using OEMResources;

[assembly: InternalsVisibleTo("Peldatro.Tests")]

namespace Peldatro.BugReporter
{
    /// <summary>
    /// Sends the report: the error text loaded by the caller, with the program's error log and
    /// log4net log files attached, mailed to the support address through the SMTP server named
    /// by the appSettings BugReportSmtpHost / BugReportSmtpPort (default 127.0.0.1:25).
    /// Closes with OK once the server has taken the mail; on failure shows why and closes with Cancel.
    /// </summary>
    public partial class ReporterProcess : Form
    {
        private string errors = "";
        private string description = "";

        public ReporterProcess()
        {
            InitializeComponent();
            lbState.Text = String.Format(Messages.Sending, Items.SupportMail);
            btClose.Text = Messages.Close;
            Text = Messages.Caption;
            Icon = Items.FormIcon;
        }

        /// <summary>
        /// Sets the report text: the error message(s) and a description of where they came from.
        /// </summary>
        public void LoadErrors(string errors, string description)
        {
            this.errors = errors;
            this.description = description;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            string host = ConfigurationManager.AppSettings["BugReportSmtpHost"] ?? "127.0.0.1";
            int port = int.Parse(ConfigurationManager.AppSettings["BugReportSmtpPort"] ?? "25");
            new Thread(() =>
            {
                try
                {
                    Send(errors, description, host, port);
                    BeginInvoke(new MethodInvoker(() => DialogResult = DialogResult.OK));
                }
                catch (Exception ex)
                {
                    BeginInvoke(new MethodInvoker(() =>
                    {
                        lbState.Text = String.Format(Messages.NotSent, ex.Message);
                        pbSending.Visible = false;
                        btClose.Enabled = true;
                    }));
                }
            }) { IsBackground = true }.Start();
        }

        internal static void Send(string errors, string description, string host, int port)
        {
            using (MailMessage mail = new MailMessage(Items.SupportMail, Items.SupportMail))
            {
                mail.Subject = String.Format(Messages.MailSubject, Items.ShortProductName);
                mail.Body = errors + Environment.NewLine + Environment.NewLine + description;
                foreach (string file in LogFiles())
                {
                    if (!File.Exists(file))
                        continue;
                    // The programs keep their logs open for writing: read a copy.
                    MemoryStream copy = new MemoryStream();
                    using (FileStream log = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                        log.CopyTo(copy);
                    copy.Position = 0;
                    mail.Attachments.Add(new Attachment(copy, Path.GetFileName(file), "text/plain"));
                }
                using (SmtpClient client = new SmtpClient(host, port))
                    client.Send(mail);
            }
        }

        /// <summary>
        /// The error log file (as Peldatro.ErrorHandling.ErrorLog names it) and the files of the
        /// log4net file appenders the program has configured.
        /// </summary>
        private static IEnumerable<string> LogFiles()
        {
            string errorLog = ConfigurationManager.AppSettings["LogFile"];
            yield return errorLog != null ? Environment.ExpandEnvironmentVariables(errorLog)
                : Path.Combine(Application.StartupPath, Application.ProductName + "_Error.log");
            foreach (IAppender appender in log4net.LogManager.GetRepository().GetAppenders())
                if (appender is FileAppender fileAppender)
                    yield return fileAppender.File;
        }
    }
}
