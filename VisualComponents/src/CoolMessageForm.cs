/*
 * Shows a fixed-size, topmost message dialog with a caption, a text, one of several icon pictures
 * and either an OK button or a Yes/No pair. The second constructor runs the designer setup first
 * and then applies each property, because every setter works on controls built there. Buttons
 * stores its choice in a field that the closing handler reads to turn a plain close into No.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace VisualComponents
{
    public class CoolMessageForm : System.Windows.Forms.Form
    {
        MessageBoxButtons buttons;

        private System.ComponentModel.IContainer components;   // Required designer variable.
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.PictureBox alertPictureBox;
        private System.Windows.Forms.PictureBox infoPictureBox;
        private System.Windows.Forms.PictureBox errorPictureBox;
        private System.Windows.Forms.PictureBox exclPictureBox;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.PictureBox questionPictureBox;

        public CoolMessageForm()
        {
            InitializeComponent();
        }

        public CoolMessageForm(string caption, string messageText, MessageBoxButtons butons, MessageBoxIcon icon)
            : this()
        {
            Caption = caption;
            MessageText = messageText;
            Buttons = butons;
            Icon = icon;
        }

        public string Caption
        {
            set { Text = value; }
        }

        public MessageBoxIcon Icon
        {
            set
            {
                // Only the matching picture box is made visible and none is hidden here. Error and
                // Stop share Hand's value, so they also show errorPictureBox, while None matches
                // no branch.
                if (value == MessageBoxIcon.Hand) errorPictureBox.Visible = true;
                else if (value == MessageBoxIcon.Information) infoPictureBox.Visible = true;
                else if (value == MessageBoxIcon.Exclamation) alertPictureBox.Visible = true;
                else if (value == MessageBoxIcon.Warning) exclPictureBox.Visible = true;
                else if (value == MessageBoxIcon.Question) questionPictureBox.Visible = true;
            }
        }

        public MessageBoxButtons Buttons
        {
            get
            {
                return buttons;
            }
            set
            {
                // For OK only btnOK is moved, to a fixed client point, and btCancel is left as the
                // designer set it up.
                if (value == MessageBoxButtons.OK)
                {
                    Point p = new Point(156, 73);
                    btnOK.Location = p;
                }
                else if (value == MessageBoxButtons.YesNo)
                {
                    // YesNo swaps the two buttons' places: btCancel takes btnOK's spot and answers
                    // No, and btnOK moves to btCancel's spot and answers Yes. This makes
                    // AcceptButton mean Yes and CancelButton mean No.
                    Point p = btCancel.Location;
                    btCancel.Location = btnOK.Location;
                    btCancel.Visible = true;
                    btCancel.DialogResult = DialogResult.No;
                    btCancel.Text = Messages.No;
                    btnOK.Location = p;
                    btnOK.DialogResult = DialogResult.Yes;
                    btnOK.Text = Messages.Yes;
                }

                // Any other value changes no controls but is still stored for the closing check.
                buttons = value;
            }
        }

        public string MessageText
        {
            set { lblMessage.Text = value; }
        }

        private void CoolMessageForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Closing through the title bar leaves Cancel, which a Yes/No dialog turns into No, so
            // a caller testing for Yes or No gets No in that case.
            if (buttons == MessageBoxButtons.YesNo && DialogResult == DialogResult.Cancel) DialogResult = DialogResult.No;
        }

        // Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            // Child components are released only on an explicit Dispose; the finalizer path goes
            // straight to the base.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CoolMessageForm));
            this.btnOK = new System.Windows.Forms.Button();
            this.lblMessage = new System.Windows.Forms.Label();
            this.alertPictureBox = new System.Windows.Forms.PictureBox();
            this.infoPictureBox = new System.Windows.Forms.PictureBox();
            this.errorPictureBox = new System.Windows.Forms.PictureBox();
            this.exclPictureBox = new System.Windows.Forms.PictureBox();
            this.btCancel = new System.Windows.Forms.Button();
            this.questionPictureBox = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.alertPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.infoPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.exclPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.questionPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // lblMessage
            // 
            resources.ApplyResources(this.lblMessage, "lblMessage");
            this.lblMessage.Name = "lblMessage";
            // 
            // alertPictureBox
            // 
            resources.ApplyResources(this.alertPictureBox, "alertPictureBox");
            this.alertPictureBox.Name = "alertPictureBox";
            this.alertPictureBox.TabStop = false;
            // 
            // infoPictureBox
            // 
            resources.ApplyResources(this.infoPictureBox, "infoPictureBox");
            this.infoPictureBox.Name = "infoPictureBox";
            this.infoPictureBox.TabStop = false;
            // 
            // errorPictureBox
            // 
            resources.ApplyResources(this.errorPictureBox, "errorPictureBox");
            this.errorPictureBox.Name = "errorPictureBox";
            this.errorPictureBox.TabStop = false;
            // 
            // exclPictureBox
            // 
            resources.ApplyResources(this.exclPictureBox, "exclPictureBox");
            this.exclPictureBox.Name = "exclPictureBox";
            this.exclPictureBox.TabStop = false;
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            // 
            // questionPictureBox
            // 
            resources.ApplyResources(this.questionPictureBox, "questionPictureBox");
            this.questionPictureBox.Name = "questionPictureBox";
            this.questionPictureBox.TabStop = false;
            // 
            // CoolMessageForm
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.questionPictureBox);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.exclPictureBox);
            this.Controls.Add(this.errorPictureBox);
            this.Controls.Add(this.infoPictureBox);
            this.Controls.Add(this.alertPictureBox);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CoolMessageForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CoolMessageForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.alertPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.infoPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.exclPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.questionPictureBox)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
