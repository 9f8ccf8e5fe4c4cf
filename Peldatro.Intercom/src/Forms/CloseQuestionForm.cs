/*
 * Shows a borderless, topmost Yes/No dialog asking whether to quit the application, with texts
 * filled in with the product name. The answer is returned only through DialogResult: Yes from
 * btYes, and No from btNo, the header close button or Escape. ProcessCmdKey takes over all command
 * keys: Left and Right move focus between the buttons and Enter clicks the focused one. tlp paints
 * a two-tone frame around the whole form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

using XCtrls_i;

using Peldatro.ApplicationEnviroment;
using Peldatro.Intercom.Components;
using Peldatro.Intercom.Properties;
using Peldatro.Intercom.Settings;

namespace Peldatro.Intercom.Forms
{
  public class CloseQuestionForm : Form
  {
    private System.ComponentModel.IContainer components = null;
    private TableLayoutPanel tlp;
    private FormHeader header;
    private Label lblText;
    private BitmapButton btYes;
    private TableLayoutPanel tlpYes;
    private TableLayoutPanel tlpNo;
    private BitmapButton btNo;

    public CloseQuestionForm(IntercomForm parent = null)
    {
      // Both cultures are set before InitializeComponent, so resources and Messages strings load
      // in the application culture.
      Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;

      InitializeComponent();

      // These Messages entries are format strings filled with Application.ProductName.
      string message = string.Format(Messages.ApplicationExit, Application.ProductName);

      header.Caption = message;
      this.Text      = message;

      lblText.Text = string.Format(Messages.DoYouReallyWantToQuit, Application.ProductName);

      this.Icon = OEMResources.Items.FormIcon;

      // Before asking, every form owned by the parent is closed except MainSettingsForm.
      // OwnedForms returns an array, so closing forms does not alter the sequence being iterated.
      if (parent != null)
      {
        foreach (var form_ in parent.OwnedForms)
        {
          if (!(form_ is MainSettingsForm))
            form_.Close();
        }
      }
      
      // Keeps the question above all other windows.
      TopMost = TopLevel = true;
    }

    private void CloseQuestionForm_Load(object sender, EventArgs e)
    {
      // No has focus first, so Enter on open does not quit.
      btNo.Select();
    }

    private void header_Close(object sender, EventArgs e)
    {
      // Closing from the header counts as answering No.
      this.DialogResult = DialogResult.No;
    }

    /// <summary>
    /// Hovering selects Yes so that Enter acts on it. Leaving moves focus to tlp, after which Enter
    /// matches neither button.
    /// </summary>
    private void btYes_MouseEnter(object sender, EventArgs e)
    {
      btYes.Select();
    }

    private void btYes_MouseLeave(object sender, EventArgs e)
    {
      tlp.Select();
    }

    private void btYes_Click(object sender, EventArgs e)
    {
      // When shown with ShowDialog, setting DialogResult closes the dialog, so no explicit Close
      // is needed.
      this.DialogResult = DialogResult.Yes;
    }

    /// <summary>
    /// Wired to the focus events Enter and Leave, not to the mouse events used for btYes.
    /// </summary>
    private void btNo_Enter(object sender, EventArgs e)
    {
      btNo.Select();
    }

    private void btNo_Leave(object sender, EventArgs e)
    {
      tlp.Select();
    }

    private void btNo_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.No;
    }

    /// <summary>
    /// The 4 px pen is centred on an inset of 2. For a Width of 300, the rectangle runs from x 2 to
    /// 298 and its stroke reaches both outer edges.
    /// </summary>
    private void tlp_Paint(object sender, PaintEventArgs e)
    {
      // Sizes come from the form, not from tlp, so the frame follows the form's outer edge.
      Rectangle rect1 = new Rectangle(2, 2, this.Width - 4, this.Height - 4);
      Graphics grfx = e.Graphics;
      using (Pen pen1 = new Pen(Color.FromArgb(81, 81, 81), 4))
        grfx.DrawRectangle(pen1, rect1);

      Rectangle rect2 = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
      using (Pen pen2 = new Pen(Color.FromArgb(32, 32, 32), 1))
        grfx.DrawRectangle(pen2, rect2);
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      if (keyData == Keys.Escape)
      {
        this.DialogResult = System.Windows.Forms.DialogResult.No;
      }
      if (keyData == Keys.Left)
      {
        // Select is repeated until the button actually reports focus.
        while (!btYes.Focused)
          btYes.Select();
      }
      if (keyData == Keys.Right)
      {
        while (!btNo.Focused)
          btNo.Select();
      }
      if (keyData == Keys.Enter)
      {
        // Enter clicks whichever of the two buttons has focus. With neither focused it does
        // nothing.
        if (btYes.Focused)
          btYes.PerformClick();
        else if (btNo.Focused)
          btNo.PerformClick();
      }
      // Returning true consumes every command key, including ones not handled here.
      return true;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout. The header and the text span both columns of tlp, and each button sits in
    /// its own inner table in row 3. header.Close, the button clicks and the hover and focus
    /// handlers are wired here.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CloseQuestionForm));
      this.tlp = new TableLayoutPanel();
      this.header = new FormHeader();
      this.lblText = new Label();
      this.tlpYes = new TableLayoutPanel();
      this.btYes = new BitmapButton();
      this.tlpNo = new TableLayoutPanel();
      this.btNo = new BitmapButton();
      this.tlp.SuspendLayout();
      this.tlpYes.SuspendLayout();
      this.tlpNo.SuspendLayout();
      this.SuspendLayout();
      // 
      // tlp
      // 
      resources.ApplyResources(this.tlp, "tlp");
      this.tlp.BackColor = Color.FromArgb(45, 45, 45);
      this.tlp.Controls.Add(this.header, 0, 0);
      this.tlp.Controls.Add(this.lblText, 0, 1);
      this.tlp.Controls.Add(this.tlpYes, 0, 3);
      this.tlp.Controls.Add(this.tlpNo, 1, 3);
      this.tlp.Name = "tlp";
      this.tlp.Paint += new PaintEventHandler(this.tlp_Paint);
      // 
      // header
      // 
      resources.ApplyResources(this.header, "header");
      this.header.BackColor = Color.FromArgb(81, 81, 81);
      this.header.BtCloseVisible = true;
      this.header.BtMaximizeVisible = false;
      this.header.BtMinimizeVisible = false;
      this.tlp.SetColumnSpan(this.header, 2);
      this.header.DisableMove = false;
      this.header.IconMouseOver = null;
      this.header.IconMousePressed = null;
      this.header.IconNormal = null;
      this.header.Name = "header";
      this.header.Parent = null;
      this.header.Close += new EventHandler(this.header_Close);
      // 
      // lblText
      // 
      resources.ApplyResources(this.lblText, "lblText");
      this.tlp.SetColumnSpan(this.lblText, 2);
      this.lblText.ForeColor = Color.White;
      this.lblText.Name = "lblText";
      // 
      // tlpYes
      // 
      resources.ApplyResources(this.tlpYes, "tlpYes");
      this.tlpYes.Controls.Add(this.btYes, 1, 0);
      this.tlpYes.Name = "tlpYes";
      // 
      // btYes
      // 
      resources.ApplyResources(this.btYes, "btYes");
      this.btYes.AutoUnclampOnTimeout = true;
      this.btYes.BackColor = Color.FromArgb(45, 45, 45);
      this.btYes.BackgroundDisplayed = true;
      this.btYes.BorderColor = Color.Transparent;
      this.btYes.BorderDisplayed = false;
      this.btYes.ClampDelay = 0;
      this.btYes.FlatAppearance.BorderSize = 0;
      this.btYes.FocusRectangleEnabled = true;
      this.btYes.ForeColor = SystemColors.ControlLightLight;
      this.btYes.ImageBorderColor = Color.Transparent;
      this.btYes.ImageBorderEnabled = false;
      this.btYes.ImageClampedMouseOver = null;
      this.btYes.ImageDropShadow = false;
      this.btYes.ImageFocused = null;
      this.btYes.ImageInactive = null;
      this.btYes.ImageMouseOver = Resources.FrameVerticalOver;
      this.btYes.ImageNormal = Resources.FrameVerticalNormal;
      this.btYes.ImagePressed = Resources.FrameVerticalPressed;
      this.btYes.InnerBorderColor = Color.Transparent;
      this.btYes.InnerBorderColor_Focus = Color.Transparent;
      this.btYes.InnerBorderColor_MouseOver = Color.Transparent;
      this.btYes.InnerBorderEnabled = false;
      this.btYes.Name = "btYes";
      this.btYes.OffsetPressedContent = true;
      this.btYes.StretchImage = true;
      this.btYes.TextDropShadow = true;
      this.btYes.UseVisualStyleBackColor = false;
      this.btYes.Click += new EventHandler(this.btYes_Click);
      this.btYes.MouseEnter += new EventHandler(this.btYes_MouseEnter);
      this.btYes.MouseLeave += new EventHandler(this.btYes_MouseLeave);
      // 
      // tlpNo
      // 
      resources.ApplyResources(this.tlpNo, "tlpNo");
      this.tlpNo.Controls.Add(this.btNo, 1, 0);
      this.tlpNo.Name = "tlpNo";
      // 
      // btNo
      // 
      resources.ApplyResources(this.btNo, "btNo");
      this.btNo.AutoUnclampOnTimeout = true;
      this.btNo.BackColor = Color.FromArgb(45, 45, 45);
      this.btNo.BackgroundDisplayed = true;
      this.btNo.BorderColor = Color.Transparent;
      this.btNo.BorderDisplayed = false;
      this.btNo.ClampDelay = 0;
      this.btNo.FlatAppearance.BorderSize = 0;
      this.btNo.FocusRectangleEnabled = true;
      this.btNo.ForeColor = SystemColors.ControlLightLight;
      this.btNo.ImageBorderColor = Color.Transparent;
      this.btNo.ImageBorderEnabled = false;
      this.btNo.ImageClampedMouseOver = null;
      this.btNo.ImageDropShadow = false;
      this.btNo.ImageFocused = null;
      this.btNo.ImageInactive = null;
      this.btNo.ImageMouseOver = Resources.FrameVerticalOver;
      this.btNo.ImageNormal = Resources.FrameVerticalNormal;
      this.btNo.ImagePressed = Resources.FrameVerticalPressed;
      this.btNo.InnerBorderColor = Color.Transparent;
      this.btNo.InnerBorderColor_Focus = Color.Transparent;
      this.btNo.InnerBorderColor_MouseOver = Color.Transparent;
      this.btNo.InnerBorderEnabled = false;
      this.btNo.Name = "btNo";
      this.btNo.OffsetPressedContent = true;
      this.btNo.StretchImage = true;
      this.btNo.TextDropShadow = true;
      this.btNo.UseVisualStyleBackColor = false;
      this.btNo.Click += new EventHandler(this.btNo_Click);
      this.btNo.Enter += new EventHandler(this.btNo_Enter);
      this.btNo.Leave += new EventHandler(this.btNo_Leave);
      // 
      // CloseQuestionForm
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BackColor = Color.FromArgb(36, 36, 36);
      this.Controls.Add(this.tlp);
      this.FormBorderStyle = FormBorderStyle.None;
      this.Name = "CloseQuestionForm";
      this.ShowInTaskbar = false;
      this.Load += new EventHandler(this.CloseQuestionForm_Load);
      this.tlp.ResumeLayout(false);
      this.tlp.PerformLayout();
      this.tlpYes.ResumeLayout(false);
      this.tlpNo.ResumeLayout(false);
      this.ResumeLayout(false);
    }
  }
}
