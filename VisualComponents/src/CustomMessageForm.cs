/*
 * Shows a message dialog whose caption, text, icon and buttons are set through properties before
 * display. Yes, No and Cancel carry DialogResult values, so a click closes a modally shown form
 * with that result. An "apply to all" check box appears only when CamerasCount exceeds 1, and
 * DoForAll reads its state afterward. CamerasCount keeps the number it last wrote into the check
 * box text so that the next assignment can find and replace it.
 */
namespace VisualComponents {
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// Кастомный диалог
    /// </summary>
    public class CustomMessageForm : Form {
        /// <summary>
        /// Count last written into the check box text; the next assignment looks for this number in
        /// the text to replace it.
        /// </summary>
        private int camerasCount;

        private IContainer components;

        private Button btnYes;

        private Label lblMessage;

        private PictureBox alertPictureBox;

        private PictureBox infoPictureBox;

        private PictureBox errorPictureBox;

        private PictureBox exclPictureBox;

        private Button btnCancel;

        private Button btnNo;

        private CheckBox chkbxManyCams;

        private PictureBox questionPictureBox;

        private FlowLayoutPanel flowLayoutPanel1;

        private FlowLayoutPanel flowLayoutPanel2;

        private Panel panel3;

        private Panel panel2;

        private Panel panel1;

        /// <summary>
        /// Конструктор
        /// </summary>
        public CustomMessageForm() {
            // Creates every control that the properties read or change, so it must run before any
            // setter is used.
            InitializeComponent();
        }

        /// <summary>
        /// Задает заголовок
        /// </summary>
        public string Caption {
            set => Text = value;
        }

        /// <summary>
        /// Значение флага "Применить ко всем"
        /// </summary>
        public bool DoForAll => chkbxManyCams.Checked;

        /// <summary>
        /// Количество камер
        /// </summary>
        public int CamerasCount {
            get => camerasCount;
            set {
                // Above 1, the "apply to all" panel is shown and the count fills the "~" mark in
                // the check box text.
                if(value > 1) {
                    panel3.Visible = true;
                    // Example: the text "Apply to ~ cameras" with value 3 gives "Apply to 3
                    // cameras"; a later value of 5 turns every "3" in the text into "5".
                    chkbxManyCams.Text = chkbxManyCams.Text.Contains( "~" )
                        ? chkbxManyCams.Text.Replace( "~", value.ToString() )
                        : chkbxManyCams.Text.Replace( camerasCount.ToString(), value.ToString() );
                } else {
                    // At 1 or less, the panel is hidden and the previous count in the text is
                    // swapped for the new value.
                    panel3.Visible = false;
                    // On a first assignment camerasCount is 0, so any "0" in the text becomes the
                    // new value, and "~" stays for a later count above 1.
                    chkbxManyCams.Text = chkbxManyCams.Text.Replace( camerasCount.ToString(), value.ToString() );
                }

                // Stored only after the text update, because that update needs the old value to
                // find it.
                camerasCount = value;
            }
        }

        /// <summary>
        /// Иконка для показа
        /// </summary>
        public MessageBoxIcon Icon {
            // Shows the matching picture and hides none. Error and Stop share Hand's value,
            // Information shares Asterisk's, and Warning shares Exclamation's.
            set {
                // No value shows exclPictureBox, and MessageBoxIcon.None shows nothing.
                if(value == MessageBoxIcon.Hand) errorPictureBox.Visible = true;
                if(value == MessageBoxIcon.Asterisk) infoPictureBox.Visible = true;
                if(value == MessageBoxIcon.Exclamation) alertPictureBox.Visible = true;
                if(value == MessageBoxIcon.Question) questionPictureBox.Visible = true;
            }
        }

        /// <summary>
        /// Устанавливает текст сообщения
        /// </summary>
        public string MessageText {
            set => lblMessage.Text = value;
        }

        /// <summary>
        /// Если нужно показать только одну кнопку "ОК"
        /// </summary>
        public bool OnlyCancel {
            // Reads the buttons' current visibility rather than a stored flag.
            get => !btnYes.Visible && !btnNo.Visible;
            // Any assignment hides Yes and No, which leaves Cancel as the only button.
            set => btnYes.Visible = btnNo.Visible = false;
        }

        /// <summary>
        /// Освобождаем ресурсы
        /// </summary>
        /// <param name="disposing">Признак освобождения</param>
        protected override void Dispose(bool disposing) {
            // InitializeComponent never assigns components, so it stays null and only the base
            // disposal of the form and its child controls runs.
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Enter answers Yes and Esc answers Cancel. The message panel is limited to 500 pixels of
        /// width, and a height of 0 means its height is not limited.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( CustomMessageForm ) );
            btnYes = new System.Windows.Forms.Button();
            lblMessage = new System.Windows.Forms.Label();
            alertPictureBox = new System.Windows.Forms.PictureBox();
            infoPictureBox = new System.Windows.Forms.PictureBox();
            errorPictureBox = new System.Windows.Forms.PictureBox();
            exclPictureBox = new System.Windows.Forms.PictureBox();
            btnCancel = new System.Windows.Forms.Button();
            btnNo = new System.Windows.Forms.Button();
            chkbxManyCams = new System.Windows.Forms.CheckBox();
            questionPictureBox = new System.Windows.Forms.PictureBox();
            flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            panel3 = new System.Windows.Forms.Panel();
            panel2 = new System.Windows.Forms.Panel();
            panel1 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)alertPictureBox).BeginInit();
            ((System.ComponentModel.ISupportInitialize)infoPictureBox).BeginInit();
            ((System.ComponentModel.ISupportInitialize)errorPictureBox).BeginInit();
            ((System.ComponentModel.ISupportInitialize)exclPictureBox).BeginInit();
            ((System.ComponentModel.ISupportInitialize)questionPictureBox).BeginInit();
            flowLayoutPanel1.SuspendLayout();
            flowLayoutPanel2.SuspendLayout();
            panel3.SuspendLayout();
            panel2.SuspendLayout();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // btnYes
            // 
            btnYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
            resources.ApplyResources( btnYes, "btnYes" );
            btnYes.Name = "btnYes";
            btnYes.UseVisualStyleBackColor = true;
            // 
            // lblMessage
            // 
            resources.ApplyResources( lblMessage, "lblMessage" );
            lblMessage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            lblMessage.Name = "lblMessage";
            // 
            // alertPictureBox
            // 
            resources.ApplyResources( alertPictureBox, "alertPictureBox" );
            alertPictureBox.Name = "alertPictureBox";
            alertPictureBox.TabStop = false;
            // 
            // infoPictureBox
            // 
            resources.ApplyResources( infoPictureBox, "infoPictureBox" );
            infoPictureBox.Name = "infoPictureBox";
            infoPictureBox.TabStop = false;
            // 
            // errorPictureBox
            // 
            resources.ApplyResources( errorPictureBox, "errorPictureBox" );
            errorPictureBox.Name = "errorPictureBox";
            errorPictureBox.TabStop = false;
            // 
            // exclPictureBox
            // 
            resources.ApplyResources( exclPictureBox, "exclPictureBox" );
            exclPictureBox.Name = "exclPictureBox";
            exclPictureBox.TabStop = false;
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources( btnCancel, "btnCancel" );
            btnCancel.Name = "btnCancel";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnNo
            // 
            btnNo.DialogResult = System.Windows.Forms.DialogResult.No;
            resources.ApplyResources( btnNo, "btnNo" );
            btnNo.Name = "btnNo";
            btnNo.UseVisualStyleBackColor = true;
            // 
            // chkbxManyCams
            // 
            resources.ApplyResources( chkbxManyCams, "chkbxManyCams" );
            chkbxManyCams.Name = "chkbxManyCams";
            chkbxManyCams.UseVisualStyleBackColor = true;
            // 
            // questionPictureBox
            // 
            resources.ApplyResources( questionPictureBox, "questionPictureBox" );
            questionPictureBox.Name = "questionPictureBox";
            questionPictureBox.TabStop = false;
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources( flowLayoutPanel1, "flowLayoutPanel1" );
            flowLayoutPanel1.Controls.Add( lblMessage );
            flowLayoutPanel1.Controls.Add( flowLayoutPanel2 );
            flowLayoutPanel1.MaximumSize = new System.Drawing.Size( 500, 0 );
            flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // flowLayoutPanel2
            // 
            resources.ApplyResources( flowLayoutPanel2, "flowLayoutPanel2" );
            flowLayoutPanel2.Controls.Add( panel3 );
            flowLayoutPanel2.Controls.Add( panel2 );
            flowLayoutPanel2.Name = "flowLayoutPanel2";
            // 
            // panel3
            // 
            resources.ApplyResources( panel3, "panel3" );
            panel3.Controls.Add( chkbxManyCams );
            panel3.Name = "panel3";
            // 
            // panel2
            // 
            resources.ApplyResources( panel2, "panel2" );
            panel2.Controls.Add( btnCancel );
            panel2.Controls.Add( btnYes );
            panel2.Controls.Add( btnNo );
            panel2.Name = "panel2";
            // 
            // panel1
            // 
            resources.ApplyResources( panel1, "panel1" );
            panel1.Controls.Add( infoPictureBox );
            panel1.Controls.Add( errorPictureBox );
            panel1.Controls.Add( exclPictureBox );
            panel1.Controls.Add( questionPictureBox );
            panel1.Controls.Add( alertPictureBox );
            panel1.Name = "panel1";
            // 
            // CustomMessageForm
            // 
            AcceptButton = btnYes;
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources( this, "$this" );
            CancelButton = btnCancel;
            Controls.Add( panel1 );
            Controls.Add( flowLayoutPanel1 );
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CustomMessageForm";
            ShowIcon = false;
            ((System.ComponentModel.ISupportInitialize)alertPictureBox).EndInit();
            ((System.ComponentModel.ISupportInitialize)infoPictureBox).EndInit();
            ((System.ComponentModel.ISupportInitialize)errorPictureBox).EndInit();
            ((System.ComponentModel.ISupportInitialize)exclPictureBox).EndInit();
            ((System.ComponentModel.ISupportInitialize)questionPictureBox).EndInit();
            flowLayoutPanel1.ResumeLayout( false );
            flowLayoutPanel1.PerformLayout();
            flowLayoutPanel2.ResumeLayout( false );
            flowLayoutPanel2.PerformLayout();
            panel3.ResumeLayout( false );
            panel3.PerformLayout();
            panel2.ResumeLayout( false );
            panel1.ResumeLayout( false );
            ResumeLayout( false );
            PerformLayout();
        }

        #endregion
    }
}
