/*
 * Runs the bug-report dialogs as a chain from a small window with two buttons. BugReporterGUI asks
 * the user first, and only an OK there opens ReporterProcess to send the report. Only an OK from
 * ReporterProcess then shows SendConfirmation.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using Peldatro.BugReporter;

namespace BugReporterApp
{
    public class BugReporterAppMain : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btLaunchBugReporter;
        private System.Windows.Forms.Button btExitApp;
        private System.Windows.Forms.GroupBox groupBox1;

        public BugReporterAppMain()
        {
            Icon = Icon.ExtractAssociatedIcon(Assembly.GetExecutingAssembly().Location);
            InitializeComponent();
        }

        private void btLaunchBugReporter_Click(object sender, System.EventArgs e)
        {
            // Each dialog sits in a using block, so it is disposed once its ShowDialog returns.
            using (BugReporterGUI mainWindow = new BugReporterGUI())
            {
                if(mainWindow.ShowDialog() == DialogResult.OK)
                {
                    using (ReporterProcess uploadControl = new ReporterProcess())
                    {
                        // The report text is fixed because no real error has occurred here. It
                        // must be loaded before ShowDialog, because sending starts when the form
                        // is first shown.
                        uploadControl.LoadErrors("No errors", "Report created on user demand");
                        // ReporterProcess closes with OK only after the mail server has accepted
                        // the mail; on failure the user closes it with Cancel.
                        if (uploadControl.ShowDialog() == DialogResult.OK)
                        {
                            using (SendConfirmation confirmation = new SendConfirmation())
                            {
                                confirmation.ShowDialog();
                            }
                        }
                    }
                }
            }

        }

        private void btExitApp_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager GuiResources = new System.ComponentModel.ComponentResourceManager(typeof(BugReporterAppMain));
            this.label1 = new System.Windows.Forms.Label();
            this.btLaunchBugReporter = new System.Windows.Forms.Button();
            this.btExitApp = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            GuiResources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // btLaunchBugReporter
            // 
            GuiResources.ApplyResources(this.btLaunchBugReporter, "btLaunchBugReporter");
            this.btLaunchBugReporter.Name = "btLaunchBugReporter";
            this.btLaunchBugReporter.UseVisualStyleBackColor = true;
            this.btLaunchBugReporter.Click += new System.EventHandler(btLaunchBugReporter_Click);
            // 
            // btExitApp
            // 
            GuiResources.ApplyResources(this.btExitApp, "btExitApp");
            this.btExitApp.Name = "btExitApp";
            this.btExitApp.UseVisualStyleBackColor = true;
            this.btExitApp.Click += new System.EventHandler(btExitApp_Click);
            // 
            // groupBox1
            // 
            GuiResources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // BugReporterAppMain
            // 
            GuiResources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btExitApp);
            this.Controls.Add(this.btLaunchBugReporter);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "BugReporterAppMain";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
