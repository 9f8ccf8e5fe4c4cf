/*
 * Runs a modal dialog that changes the device password. The user enters the current password, a
 * new one and a confirmation, and three flags track whether each field is valid. The current
 * password is checked against a settings copy taken in the constructor. The new password is
 * checked for length and by UserInputValidator against that copy's login. Save copies the settings
 * again with the new password and passes them to IntercomManager's update controller behind a
 * ProgressBox. On success it reads the password back into NewPassword and closes with OK.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using XCtrls_i;
using VisualComponents;
using Peldatro.Intercom.Properties;
using Peldatro.Intercom.Settings;
using Peldatro.Intercom.Components;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.ApplicationEnviroment;

namespace Peldatro.Intercom.Forms
{
  public class ChangePasswordForm : Form
  {
    /// <summary>
    /// Source of the stored password and login used by every check. It is not reassigned after the
    /// constructor.
    /// </summary>
    private IntercomSettings _currentSettingsCopy = null;

    /// <summary>
    /// Set only after a successful update, and read from IntercomManager's SelectedSettings rather
    /// than from the typed text. It stays null if the dialog is cancelled or the update fails.
    /// </summary>
    public string NewPassword { get; private set; } 
    
    /// <summary>
    /// One validity flag per field. Each TextChanged handler updates only its own flag, so the
    /// three-way test for enabling Save is repeated in several handlers.
    /// </summary>
    private bool _curPassOk = false;
    private bool _newPassOk = false;
    private bool _confirmPassOk = false;

    private System.ComponentModel.IContainer components = null;
    private FormHeader header;
    private Label label1;
    private Label label2;
    private Label label3;
    private Label curPassErr;
    private Label newPassErr;
    private Label confirmPassErr;
    private Label label4;
    private Panel panel1;
    private BitmapButton btSave;
    private BitmapButton btDefault;
    private PasswordBox confirmPassTb;
    private PasswordBox newPassTb;
    private PasswordBox curPassTb;

    /// <summary>
    /// Takes the device settings to edit. Edits go to a new IntercomSettings built from curSet, not
    /// to curSet, until the device update succeeds.
    /// </summary>
    public ChangePasswordForm(IntercomSettings curSet)
    {
      // Cultures are set before InitializeComponent so that the localized resources applied there,
      // and the Messages strings read below, use the application culture.
      Thread.CurrentThread.CurrentUICulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
      Thread.CurrentThread.CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;

      InitializeComponent();

      // GetHicon creates a native icon handle. Cloning gives the form an Icon that no longer
      // depends on that handle, so the handle can be destroyed right after.
      IntPtr hIcon = Resources.SettingsNormal.GetHicon();
      this.Icon = (Icon)Icon.FromHandle(hIcon).Clone();
      if (Environment.OSVersion.Platform == PlatformID.Win32NT)
        DestroyIcon(hIcon);

      _currentSettingsCopy = new IntercomSettings(curSet);

      header.Caption = Messages.ChangePasswordHeader;
      Text          = Messages.ChangePasswordHeader;

      // The form paints itself in WM_PAINT, which OnPaint relies on to draw the border of this
      // borderless form.
      SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);

      curPassErr.Text     = "";
      newPassErr.Text     = "";
      confirmPassErr.Text = "";
    }

    [DllImport("user32.dll")]
    private static extern bool DestroyIcon(IntPtr hIcon);

    private void ChangePasswordForm_Load(object sender, EventArgs e)
    {
      curPassTb.Focus();
    }

    private void curPassTb_TextChanged(object sender, EventArgs e)
    {
      // Exact, case-sensitive match against the stored password. A wrong value disables both Save
      // and Default.
      if (curPassTb.Text == _currentSettingsCopy.Pass)
      {
        _curPassOk      = true;
        curPassErr.Text = "";

        // _curPassOk was just set, so in effect Save turns on only if the new password and the
        // confirmation are already valid.
        if (_curPassOk && _newPassOk && _confirmPassOk)
        {
          btSave.Enabled = true;
        }

        btDefault.Enabled = true;
      }
      else
      {
        _curPassOk      = false;
        curPassErr.Text = ErrorMessages.PasswordIsWrong;

        btSave.Enabled    = false;
        btDefault.Enabled = false;
      }
    }

    private void newPassTb_TextChanged(object sender, EventArgs e)
    {
      try
      {
        // Clearing the confirmation forces it to be typed again after any edit. This also raises
        // confirmPassTb_TextChanged, which marks the confirmation as mismatched unless the new
        // password is empty.
        confirmPassTb.Text = "";

        // Accepted length is 7 to 15 inclusive. "abc1234" (7) passes this check, "abc123" (6)
        // fails. MaxLength of 15 keeps typed input from exceeding the upper limit.
        if (newPassTb.Text.Length < 7 || newPassTb.Text.Length > 15)
        {
          _newPassOk      = false;
          newPassErr.Text = ErrorMessages.PasswordIsInsufficient;

          btSave.Enabled  = false;
        }
        else if (UserInputValidator.ValidatePasswordForIntercom(newPassTb.Text, _currentSettingsCopy.Login))
        {
          _newPassOk      = true;
          newPassErr.Text = "";

          if (_curPassOk && _newPassOk && _confirmPassOk)
          {
            btSave.Enabled=true;
          }
        }
        else
        {
          _newPassOk      = false;
          newPassErr.Text = ErrorMessages.PasswordIsInsufficient;

          btSave.Enabled  = false;
        }
      }
      catch (Exception ex)
      {
        // Any exception from the checks is logged through ExceptionManager and then shown to the
        // user in an error box.
        ExceptionManager.Publish(new Exception(ErrorMessages.PasswordChangeError, ex));
        MsgBox.Show(this, ErrorMessages.PasswordChangeError, MsgBoxLevel.Error, null, MessageBoxButtons.OK, ex);
      }


    }

    private void confirmPassTb_TextChanged(object sender, EventArgs e)
    {
      // Exact comparison with the new password's current text. A match alone does not enable Save;
      // the test below still needs the other two flags.
      if (confirmPassTb.Text == newPassTb.Text)
      {
        _confirmPassOk = true;
        confirmPassErr.Text = "";
      }
      else
      {
        _confirmPassOk = false;
        confirmPassErr.Text = ErrorMessages.PasswordsAreNotEqual;

        btSave.Enabled = false;
        return;
      }

      if (_curPassOk && _newPassOk && _confirmPassOk)
      {
        btSave.Enabled = true;
      }
    }

    private void btSave_Click(object sender, EventArgs e)
    {
      // Repeats the three checks, so a click saves only when all of them pass.
      if (!_curPassOk || !_newPassOk || !_confirmPassOk)
        return;

      // Only a copy of the settings object built in the constructor gets the new password. NewPassword is
      // read back from SelectedSettings once the update reports success.
      IntercomSettings updatedSettings = new IntercomSettings(_currentSettingsCopy);
      updatedSettings.Pass = confirmPassTb.Text;

      bool success = false;
      // All progress and finish handlers are attached before Start, so no event from the update
      // arrives without a handler.
      ThreadController updateController =
        IntercomManager.Instance.GetUpdateDeviceSettingsController(updatedSettings, true);

      ProgressBox pBox = new ProgressBox("", Messages.Message);
      pBox.PogressCancelRequestHandler += delegate(bool isBusy)
      {
        // Cancel aborts the update only while the progress box reports it busy.
        if (isBusy)
          updateController.Abort();
      };
      // Runs when the progress box finishes. On failure nothing here closes the form, so the typed
      // fields stay in place for another try.
      pBox.TaskFinishedHandler += delegate()
      {
        if (success)
        {
          NewPassword = IntercomManager.Instance.SelectedSettings.Pass;
          DialogResult = DialogResult.OK;
          this.Close();
        }
      };
      updateController.ReportProgress += delegate(ThreadController.Context controllerContext, string message)
      {
        pBox.ChangeText(message, "");
      };
      updateController.JobFinished += delegate(ThreadController.Context controllerContext, ThreadController.JobFinishedArgs args)
      {
        string warning  = "";
        // A timeout replaces the controller's own finish message with the timeout text shown in
        // the progress box.
        if (args.TimedOut)
          warning = Messages.OperationCancelledByTimeout;
        else
          warning = controllerContext.JobFinishedMessage;
        
        // success is set before StopReportProgress. TaskFinishedHandler reads it to decide whether
        // to close the dialog with OK.
        success = args.Success;
        
        pBox.StopReportProgress(warning, "");
      };
      updateController.Start();
      pBox.Show(this);
    }

    private void btDefault_Click(object sender, EventArgs e)
    {
      // Order matters: setting the new password clears the confirmation. Setting the confirmation
      // second makes it match again.
      newPassTb.Text = IntercomSettings.DefaultPass;
      confirmPassTb.Text = IntercomSettings.DefaultPass;

      // The default password is marked valid even if the length or strength checks would reject
      // it.
      _newPassOk = true;

      btSave.Enabled = true;
    }

    /// <summary>
    /// Draws the frame of the borderless form: a 4 px grey band inside a 1 px dark outline.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);

      // The 4 px pen straddles the rectangle edge. An inset of 4 / 2 + 1 = 3 keeps the stroke
      // inside the form.
      int borderWidth1 = 4;
      // For a Width of 400, rect1 starts at x 3 with width 400 - 4 - 2 = 394, so its right edge is
      // at 397.
      Pen pen1 = new Pen(Color.FromArgb(81, 81, 81), borderWidth1);

      Rectangle rect1 = new Rectangle(
        borderWidth1 / 2 + 1,
        borderWidth1 / 2 + 1,
        this.Width - borderWidth1 - 2,
        this.Height - borderWidth1 - 2);

      e.Graphics.DrawRectangle(pen1, rect1);

      int borderWidth2 = 1;
      Pen pen2 = new Pen(Color.FromArgb(32, 32, 32), borderWidth2);

      // DrawRectangle covers width + 1 pixels, so Width - 1 puts the 1 px outline on the last
      // column, e.g. 0..399 for Width 400.
      Rectangle rect2 = new Rectangle(
        0,
        0,
        this.Width - 1,
        this.Height - 1);

      e.Graphics.DrawRectangle(pen2, rect2);
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      // Escape closes with Cancel and still passes the key on to the base class.
      if (keyData == Keys.Escape)
      {
        this.DialogResult = DialogResult.Cancel;
        this.Close();
      }
      else if (keyData == Keys.F1)
      {
        FileAssoc.OpenPdfDoc(this);
      }
      // The base class still processes every key, including Escape and F1.
      return base.ProcessCmdKey(ref msg, keyData);
    }

    protected override void Dispose(bool disposing)
    {
      // Only the components container is disposed here. The child controls are released by
      // base.Dispose.
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout. All three boxes use MaxLength 15 and '*' masking, and the TextChanged and
    /// Click handlers the validation depends on are wired here.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChangePasswordForm));
      this.label1 = new Label();
      this.label2 = new Label();
      this.label3 = new Label();
      this.curPassErr = new Label();
      this.newPassErr = new Label();
      this.confirmPassErr = new Label();
      this.label4 = new Label();
      this.panel1 = new Panel();
      this.confirmPassTb = new PasswordBox();
      this.newPassTb = new PasswordBox();
      this.curPassTb = new PasswordBox();
      this.btSave = new BitmapButton();
      this.btDefault = new BitmapButton();
      this.header = new FormHeader();
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.ForeColor = SystemColors.Control;
      this.label1.Name = "label1";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.ForeColor = SystemColors.Control;
      this.label2.Name = "label2";
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.ForeColor = SystemColors.Control;
      this.label3.Name = "label3";
      // 
      // curPassErr
      // 
      resources.ApplyResources(this.curPassErr, "curPassErr");
      this.curPassErr.ForeColor = SystemColors.Control;
      this.curPassErr.Name = "curPassErr";
      // 
      // newPassErr
      // 
      resources.ApplyResources(this.newPassErr, "newPassErr");
      this.newPassErr.ForeColor = SystemColors.Control;
      this.newPassErr.Name = "newPassErr";
      // 
      // confirmPassErr
      // 
      resources.ApplyResources(this.confirmPassErr, "confirmPassErr");
      this.confirmPassErr.ForeColor = SystemColors.Control;
      this.confirmPassErr.Name = "confirmPassErr";
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.ForeColor = SystemColors.Control;
      this.label4.Name = "label4";
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.confirmPassTb);
      this.panel1.Controls.Add(this.newPassTb);
      this.panel1.Controls.Add(this.curPassTb);
      this.panel1.Controls.Add(this.confirmPassErr);
      this.panel1.Controls.Add(this.newPassErr);
      this.panel1.Controls.Add(this.curPassErr);
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.Name = "panel1";
      // 
      // confirmPassTb
      // 
      this.confirmPassTb.BackColor = Color.FromArgb(81, 81, 81);
      this.confirmPassTb.BorderStyle = BorderStyle.FixedSingle;
      resources.ApplyResources(this.confirmPassTb, "confirmPassTb");
      this.confirmPassTb.ForeColor = SystemColors.Control;
      this.confirmPassTb.MaxLength = 15;
      this.confirmPassTb.Name = "confirmPassTb";
      this.confirmPassTb.PasswordChar = '*';
      this.confirmPassTb.TextChanged += new EventHandler(this.confirmPassTb_TextChanged);
      // 
      // newPassTb
      // 
      this.newPassTb.BackColor = Color.FromArgb(81, 81, 81);
      this.newPassTb.BorderStyle = BorderStyle.FixedSingle;
      resources.ApplyResources(this.newPassTb, "newPassTb");
      this.newPassTb.ForeColor = SystemColors.Control;
      this.newPassTb.MaxLength = 15;
      this.newPassTb.Name = "newPassTb";
      this.newPassTb.PasswordChar = '*';
      this.newPassTb.TextChanged += new EventHandler(this.newPassTb_TextChanged);
      // 
      // curPassTb
      // 
      this.curPassTb.BackColor = Color.FromArgb(81, 81, 81);
      this.curPassTb.BorderStyle = BorderStyle.FixedSingle;
      resources.ApplyResources(this.curPassTb, "curPassTb");
      this.curPassTb.ForeColor = SystemColors.Control;
      this.curPassTb.MaxLength = 15;
      this.curPassTb.Name = "curPassTb";
      this.curPassTb.PasswordChar = '*';
      this.curPassTb.TextChanged += new EventHandler(this.curPassTb_TextChanged);
      // 
      // btSave
      // 
      this.btSave.AutoUnclampOnTimeout = true;
      this.btSave.BackColor = Color.FromArgb(45, 45, 45);
      this.btSave.BackgroundDisplayed = true;
      this.btSave.BorderColor = Color.Transparent;
      this.btSave.BorderDisplayed = false;
      this.btSave.ClampDelay = 0;
      resources.ApplyResources(this.btSave, "btSave");
      this.btSave.FlatAppearance.BorderSize = 0;
      this.btSave.FocusRectangleEnabled = false;
      this.btSave.ForeColor = SystemColors.ControlLightLight;
      this.btSave.ImageBorderColor = Color.Transparent;
      this.btSave.ImageBorderEnabled = false;
      this.btSave.ImageClampedMouseOver = null;
      this.btSave.ImageDropShadow = false;
      this.btSave.ImageFocused = null;
      this.btSave.ImageInactive = null;
      this.btSave.ImageMouseOver = Resources.FrameHorisontalOver;
      this.btSave.ImageNormal = Resources.FrameHorisontalNormal;
      this.btSave.ImagePressed = Resources.FrameHorisontalPressed;
      this.btSave.InnerBorderColor = Color.Transparent;
      this.btSave.InnerBorderColor_Focus = Color.Transparent;
      this.btSave.InnerBorderColor_MouseOver = Color.Transparent;
      this.btSave.InnerBorderEnabled = false;
      this.btSave.Name = "btSave";
      this.btSave.OffsetPressedContent = false;
      this.btSave.StretchImage = true;
      this.btSave.TextDropShadow = true;
      this.btSave.UseVisualStyleBackColor = false;
      this.btSave.Click += new EventHandler(this.btSave_Click);
      // 
      // btDefault
      // 
      resources.ApplyResources(this.btDefault, "btDefault");
      this.btDefault.AutoUnclampOnTimeout = true;
      this.btDefault.BackColor = Color.FromArgb(45, 45, 45);
      this.btDefault.BackgroundDisplayed = true;
      this.btDefault.BorderColor = Color.Transparent;
      this.btDefault.BorderDisplayed = false;
      this.btDefault.ClampDelay = 0;
      this.btDefault.FlatAppearance.BorderSize = 0;
      this.btDefault.FocusRectangleEnabled = false;
      this.btDefault.ForeColor = SystemColors.ControlLightLight;
      this.btDefault.ImageBorderColor = Color.Transparent;
      this.btDefault.ImageBorderEnabled = false;
      this.btDefault.ImageClampedMouseOver = null;
      this.btDefault.ImageDropShadow = false;
      this.btDefault.ImageFocused = null;
      this.btDefault.ImageInactive = null;
      this.btDefault.ImageMouseOver = Resources.FrameHorisontalOver;
      this.btDefault.ImageNormal = Resources.FrameHorisontalNormal;
      this.btDefault.ImagePressed = Resources.FrameHorisontalPressed;
      this.btDefault.InnerBorderColor = Color.Transparent;
      this.btDefault.InnerBorderColor_Focus = Color.Transparent;
      this.btDefault.InnerBorderColor_MouseOver = Color.Transparent;
      this.btDefault.InnerBorderEnabled = false;
      this.btDefault.Name = "btDefault";
      this.btDefault.OffsetPressedContent = false;
      this.btDefault.StretchImage = true;
      this.btDefault.TextDropShadow = true;
      this.btDefault.UseVisualStyleBackColor = false;
      this.btDefault.Click += new EventHandler(this.btDefault_Click);
      // 
      // header
      // 
      this.header.BackColor = Color.FromArgb(81, 81, 81);
      this.header.BtCloseVisible = true;
      this.header.BtMaximizeVisible = false;
      this.header.BtMinimizeVisible = false;
      resources.ApplyResources(this.header, "header");
      this.header.DisableMove = false;
      this.header.IconMouseOver = null;
      this.header.IconMousePressed = null;
      this.header.IconNormal = Resources.SettingsNormal;
      this.header.Name = "header";
      this.header.Parent = this;
      this.header.TabStop = false;
      // 
      // ChangePasswordForm
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BackColor = Color.FromArgb(45, 45, 45);
      this.Controls.Add(this.btDefault);
      this.Controls.Add(this.btSave);
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.header);
      this.FormBorderStyle = FormBorderStyle.None;
      this.Name = "ChangePasswordForm";
      this.Load += new EventHandler(this.ChangePasswordForm_Load);
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
