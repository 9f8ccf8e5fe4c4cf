/*
 * A topmost modal window that shows a text in a read-only box with a close button.
 * ShowDialog(string) sets the text and then shows the form.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

namespace Peldatro.ErrorHandling
{
    public class ErrorProtocolForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TextBox textBox;
        private System.Windows.Forms.Button buttonClose;
        /// <summary>
        /// Stays null because InitializeComponent adds nothing to it, so Dispose skips it.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public ErrorProtocolForm()
        {
            try
            {
                // The thread cultures are set before InitializeComponent so the resource manager
                // loads texts for the application culture. If this fails, the current culture
                // stays.
                System.Threading.Thread.CurrentThread.CurrentUICulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
                System.Threading.Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            }
            catch
            {
            }
            InitializeComponent();
        }

        public new System.Windows.Forms.DialogResult ShowDialog(string messageText)
        {
            textBox.Text = messageText;
            return base.ShowDialog();
        }

        #region Windows Form Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ErrorProtocolForm));
            this.textBox = new System.Windows.Forms.TextBox();
            this.buttonClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBox
            // 
            resources.ApplyResources(this.textBox, "textBox");
            this.textBox.Name = "textBox";
            this.textBox.ReadOnly = true;
            // 
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Name = "buttonClose";
            // 
            // ErrorProtocolForm
            // 
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.buttonClose;
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.textBox);
            this.Name = "ErrorProtocolForm";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
