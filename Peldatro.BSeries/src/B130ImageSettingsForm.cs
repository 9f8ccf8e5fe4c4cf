/*
 * A settings dialog edits a camera's BLC, red and blue values and its BLC, AWB and WDR flags. On
 * load it reads the options from a connected camera and works on a clone, so the original stays
 * available for Cancel. Each numeric box is paired with a trackbar, and guard flags stop the two
 * from re-entering each other's handlers. A 200 ms timer running on the UI thread pushes pending
 * edits live through OnSaveSettingsNeeded. OK saves the current set, while any other close sends
 * the original values back if they differ.
 */
using System;
using System.Windows.Forms;
using Peldatro.Camera;
using System.ComponentModel;

namespace Peldatro.BSeries
{
  public class B130ImageSettingsForm : BaseDeviceSettingsForm
  {
    private DateTime lastChangeTime = DateTime.MinValue;
    /// <summary>
    /// Its Interval, SynchronizingObject and Elapsed handler are wired only in Load, and only when
    /// the camera is connected. Otherwise the timer is never started.
    /// </summary>
    private System.Timers.Timer UpdateImageSettingsTimer = new System.Timers.Timer();
    /// <summary>
    /// Set first thing in FormClosing, so a timer tick that is already queued neither saves nor
    /// restarts the timer.
    /// </summary>
    private bool closing;
    /// <summary>
    /// Starts as Cancel and only btOk_Click sets OK. Closing from the title bar or with Esc
    /// therefore takes the revert path in FormClosing.
    /// </summary>
    private DialogResult dr = DialogResult.Cancel;
    public B130ImageSettingsForm(IAMCamera cam)
    {
      InitializeComponent();
      this.Icon = OEMResources.Items.FormIcon;
      camera = cam;
    }

    /// <summary>
    /// Shared ValueChanged handler for all three numeric boxes, told apart by control Name.
    /// Trackbar Maximum is 100, so the byte casts hold for that range.
    /// </summary>
    private void numBLC_ValueChanged(object sender, EventArgs e)
    {
      if (numValueSet) return;
      NumericUpDown SenderNmrc = sender as NumericUpDown;
      if (SenderNmrc != null)
      {
        // InitMode is true while InitFormControls loads values, so a programmatic load does not
        // count as a user edit.
        if (!InitMode)
        {
          ValuesChanged = true;
        }
        switch (SenderNmrc.Name)
        {
          case "numBLC":
            // Raising trackValueSet before moving the trackbar makes trackBLC_ValueChanged return
            // at once. Without it, the two paired controls would call back into each other.
            trackValueSet = true;
            trackBLC.Value = (int)SenderNmrc.Value;
            currentImageSettings.BLC = (byte)SenderNmrc.Value;
            trackValueSet = false;
            break;
          case "numRed":
            trackValueSet = true;
            trackRed.Value = (int)SenderNmrc.Value;
            currentImageSettings.Red = (byte)SenderNmrc.Value;
            trackValueSet = false;
            break;
          case "numBlue":
            trackValueSet = true;
            trackBlue.Value = (int)SenderNmrc.Value;
            currentImageSettings.Blue = (byte)SenderNmrc.Value;
            trackValueSet = false;
            break;
        }
      }
    }

    /// <summary>
    /// Mirror of numBLC_ValueChanged for the three trackbars. It raises numValueSet so the numeric
    /// box update is not echoed back.
    /// </summary>
    private void trackBLC_ValueChanged(object sender, EventArgs e)
    {
      if (trackValueSet) return;
      TrackBar SenderTrck = sender as TrackBar;
      if (SenderTrck != null)
      {
        if (!InitMode)
        {
          ValuesChanged = true;
          lastChangeTime = DateTime.Now;
        }
        switch (SenderTrck.Name)
        {
          case "trackBLC":
            numValueSet = true;
            numBLC.Value = (decimal)SenderTrck.Value;
            currentImageSettings.BLC = (byte)SenderTrck.Value;
            numValueSet = false;
            break;
          case "trackRed":
            numValueSet = true;
            numRed.Value = (decimal)SenderTrck.Value;
            currentImageSettings.Red = (byte)SenderTrck.Value;
            numValueSet = false;
            break;
          case "trackBlue":
            numValueSet = true;
            numBlue.Value = (decimal)SenderTrck.Value;
            currentImageSettings.Blue = (byte)SenderTrck.Value;
            numValueSet = false;
            break;
        }
      }
    }

    /// <summary>
    /// Handles all three checkboxes. It marks the set as changed and then re-applies which sliders
    /// may be used.
    /// </summary>
    private void cbBLC_CheckedChanged(object sender, EventArgs e)
    {
      CheckBox SenderCheckBox = (CheckBox)sender;
      switch (SenderCheckBox.Name)
      {
        case "cbBLC":
          currentImageSettings.BLCFlag = SenderCheckBox.Checked;
          break;
        case "cbAWB":
          currentImageSettings.AWBFlag = SenderCheckBox.Checked;
          break;
        case "cbWDR":
          currentImageSettings.WDRFlag = SenderCheckBox.Checked;
          break;
      }
      CheckTrackAvaliable();
      ValuesChanged = true;
    }

    private void btDefaultImageSet_Click(object sender, EventArgs e)
    {
      try
      {
        // The camera returns its default set as an object, which replaces the working copy.
        // Refreshing the controls and setting ValuesChanged lets the next timer tick push it.
        currentImageSettings = (B130ImageOptions)camera.SetDefaultImageSet();
        if (currentImageSettings != null)
        {
          this.InitFormControls();
          CheckTrackAvaliable();
          ValuesChanged = true;
        }
        else
        {
          // With no defaults returned, the inputs are disabled, since the working copy is now
          // null.
          DisableInput(false);
          throw new CameraParamsSetException(camera.conString, "ImageSettings");
        }
      }
      catch (Exception ex)
      {
        // Exceptions that are already CameraParamsSetException pass through, and all others are
        // wrapped in one.
        if (ex is CameraParamsSetException)
          throw ex;
        else
          throw new CameraParamsSetException(camera.conString, "ImageSettings", ex);
      }
    }

    private void btOk_Click(object sender, EventArgs e)
    {
      // Stopping the timer first keeps a tick from sending a save alongside this one.
      UpdateImageSettingsTimer.Stop();
      try
      {
        if (ValuesChanged)
        {
          if (!OnSaveSettingsNeeded(currentImageSettings, SettingsCategory.ImageOptions))
          {
            // When the save call returns false, the set is parked in waitingImageSettings, which
            // SaveSettingsFinish sends again later.
            waitingImageSettings = currentImageSettings;
          }
        }
      }
      catch (Exception ex)
      {
        throw new CameraParamsSetException(camera.conString, "ImageSettings", ex);
      }
      dr = DialogResult.OK;
      Close();
    }

    private void btCancel_Click(object sender, EventArgs e)
    {
      dr = DialogResult.Cancel;
      Close();
    }

    private void B130ImageSettingsForm_Load(object sender, EventArgs e)
    {
      if (camera != null && camera.status == VideoSource.ConStatus.Connected)
      {
        try
        {
          // The working copy is a clone, so edits never touch initImageSettings, which Cancel uses
          // to restore the camera.
          initImageSettings = (B130ImageOptions)camera.GetImageOptions();
          currentImageSettings = (B130ImageOptions)initImageSettings.Clone();
          waitingImageSettings = null;

          InitFormControls();
          CheckTrackAvaliable();

          UpdateImageSettingsTimer.Interval = 200;
          // SynchronizingObject makes Elapsed run on the form's UI thread, so the handler can read
          // control-bound state.
          UpdateImageSettingsTimer.SynchronizingObject = this;
          UpdateImageSettingsTimer.Elapsed += new System.Timers.ElapsedEventHandler(UpdateImageSettingsTimer_Elapsed);
          UpdateImageSettingsTimer.Start();

        }
        catch (Exception ex)
        {
          // On a read failure the form closes and a reception exception is raised with the Log
          // publish variant.
          this.Close();
          throw new CameraParamsReceptionException(camera.conString, "ImageSettings", ex, "", Peldatro.DifferentPublishExceptions.PublishVariants.Log);
        }
      }
    }

    /// <summary>
    /// The parameter enables the inputs when true. Passing false disables every slider, box,
    /// checkbox, OK and Defaults.
    /// </summary>
    private void DisableInput(bool Enable)
    {
      trackBLC.Enabled = Enable;
      trackBlue.Enabled = Enable;
      trackRed.Enabled = Enable;
      numBLC.Enabled = Enable;
      numBlue.Enabled = Enable;
      numRed.Enabled = Enable;
      btOk.Enabled = Enable;
      btDefaultImageSet.Enabled = Enable;
      cbWDR.Enabled = Enable;
      cbBLC.Enabled = Enable;
      cbAWB.Enabled = Enable;
    }

    private void UpdateImageSettingsTimer_Elapsed(Object sender, System.Timers.ElapsedEventArgs e)
    {
      // The timer stops on entry and restarts in finally. Ticks therefore never overlap, and the
      // next one comes 200 ms after this one ends.
      UpdateImageSettingsTimer.Stop();
      try
      {
        if (ValuesChanged && !closing)
        {
          if (OnSaveSettingsNeeded(currentImageSettings, SettingsCategory.ImageOptions, null, SaveSettingsFinish))
          {
            // ValuesChanged clears only when the save call returns true. Otherwise the same edits
            // are tried again on the next tick.
            ValuesChanged = false;
          }
        }
      }
      catch (Exception exc)
      {
        // Errors are published rather than thrown, so a failed save does not stop the timer loop.
        Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new CameraParamsSetException(camera.conString, "ImageSettings", exc));
      }
      finally
      {
        if (!closing)
          UpdateImageSettingsTimer.Start();
      }
    }

    /// <summary>
    /// Completion callback passed to the asynchronous save. It sends any set parked in
    /// waitingImageSettings.
    /// </summary>
    private void SaveSettingsFinish()
    {
      if (waitingImageSettings != null)
      {
        OnSaveSettingsNeeded(waitingImageSettings, SettingsCategory.ImageOptions);
      }
    }

    private bool numValueSet = false;
    private bool trackValueSet = false;

    private B130ImageOptions initImageSettings;
    private B130ImageOptions currentImageSettings;
    private B130ImageOptions waitingImageSettings;

    private bool InitMode = false;
    private bool ValuesChanged = false;


    /// <summary>
    /// Setting the numeric boxes fires their handlers, which move the trackbars too. Checkbox
    /// changes fire cbBLC_CheckedChanged.
    /// </summary>
    private void InitFormControls()
    {
      InitMode = true;
      numBLC.Value = currentImageSettings.BLC;
      numBlue.Value = currentImageSettings.Blue;
      numRed.Value = currentImageSettings.Red;
      cbAWB.Checked = currentImageSettings.AWBFlag;
      cbBLC.Checked = currentImageSettings.BLCFlag;
      cbWDR.Checked = currentImageSettings.WDRFlag;
      InitMode = false;
    }

    /// <summary>
    /// AWB checked enables red and blue. BLC checked enables the BLC slider. WDR checked disables
    /// the BLC checkbox and forces the BLC slider off. Example: with WDR and BLC both checked,
    /// cbBLC, trackBLC and numBLC are all disabled.
    /// </summary>
    private void CheckTrackAvaliable()
    {
      this.SuspendLayout();
      trackBlue.Enabled = cbAWB.Checked;
      numBlue.Enabled = cbAWB.Checked;
      trackRed.Enabled = cbAWB.Checked;
      numRed.Enabled = cbAWB.Checked;

      trackBLC.Enabled = cbBLC.Checked;
      numBLC.Enabled = cbBLC.Checked;
      cbBLC.Enabled = !cbWDR.Checked;

      if (!cbBLC.Enabled)
      {
        trackBLC.Enabled = false;
        numBLC.Enabled = false;
      }
      this.ResumeLayout();
    }

    private void B130ImageSettingsForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      closing = true;
      UpdateImageSettingsTimer.Stop();
      if (dr == DialogResult.Cancel)
      {
        try
        {
          if (initImageSettings != null && currentImageSettings != null)
          {
            // The check also covers brightness, contrast, hue and saturation, which this form does
            // not edit, so a change from elsewhere is reverted too.
            if (initImageSettings.AWBFlag != currentImageSettings.AWBFlag ||
                initImageSettings.BLC != currentImageSettings.BLC ||
                initImageSettings.BLCFlag != currentImageSettings.BLCFlag ||
                initImageSettings.Blue != currentImageSettings.Blue ||
                initImageSettings.Brightness != currentImageSettings.Brightness ||
                initImageSettings.Contrast != currentImageSettings.Contrast ||
                initImageSettings.Hue != currentImageSettings.Hue ||
                initImageSettings.Red != currentImageSettings.Red ||
                initImageSettings.Saturation != currentImageSettings.Saturation ||
                initImageSettings.WDRFlag != currentImageSettings.WDRFlag)
            {
              // As in btOk_Click, a false result parks the original set for SaveSettingsFinish to
              // resend.
              if (!OnSaveSettingsNeeded(initImageSettings, SettingsCategory.ImageOptions))
              {
                waitingImageSettings = initImageSettings;
              }
            }
          }
        }
        catch (Exception ex)
        {
          throw new CameraParamsSetException(camera.conString, "ImageSettings", ex);
        }
      }
    }

    #region Designer code
    private System.ComponentModel.IContainer components;
    private IAMCamera camera;
    private NumericUpDown numBLC;
    private TrackBar trackBLC;
    private Label label3;
    private NumericUpDown numBlue;
    private TrackBar trackBlue;
    private Label label1;
    private NumericUpDown numRed;
    private Button btCancel;
    private Button btOk;
    private Button btDefaultImageSet;
    private TrackBar trackRed;
    private Label label13;
    private CheckBox cbWDR;
    private CheckBox cbBLC;
    private CheckBox cbAWB;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(B130ImageSettingsForm));
      this.numBLC = new System.Windows.Forms.NumericUpDown();
      this.trackBLC = new System.Windows.Forms.TrackBar();
      this.label3 = new System.Windows.Forms.Label();
      this.numBlue = new System.Windows.Forms.NumericUpDown();
      this.trackBlue = new System.Windows.Forms.TrackBar();
      this.label1 = new System.Windows.Forms.Label();
      this.numRed = new System.Windows.Forms.NumericUpDown();
      this.btCancel = new System.Windows.Forms.Button();
      this.btOk = new System.Windows.Forms.Button();
      this.btDefaultImageSet = new System.Windows.Forms.Button();
      this.trackRed = new System.Windows.Forms.TrackBar();
      this.label13 = new System.Windows.Forms.Label();
      this.cbWDR = new System.Windows.Forms.CheckBox();
      this.cbBLC = new System.Windows.Forms.CheckBox();
      this.cbAWB = new System.Windows.Forms.CheckBox();
      ((System.ComponentModel.ISupportInitialize)(this.numBLC)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.trackBLC)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numBlue)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.trackBlue)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numRed)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.trackRed)).BeginInit();
      this.SuspendLayout();
      // 
      // numBLC
      // 
      resources.ApplyResources(this.numBLC, "numBLC");
      this.numBLC.Name = "numBLC";
      this.numBLC.ValueChanged += new System.EventHandler(this.numBLC_ValueChanged);
      // 
      // trackBLC
      // 
      resources.ApplyResources(this.trackBLC, "trackBLC");
      this.trackBLC.BackColor = System.Drawing.SystemColors.Control;
      this.trackBLC.Maximum = 100;
      this.trackBLC.Name = "trackBLC";
      this.trackBLC.TabStop = false;
      this.trackBLC.TickFrequency = 4;
      this.trackBLC.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
      this.trackBLC.ValueChanged += new System.EventHandler(this.trackBLC_ValueChanged);
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // numBlue
      // 
      resources.ApplyResources(this.numBlue, "numBlue");
      this.numBlue.Name = "numBlue";
      this.numBlue.ValueChanged += new System.EventHandler(this.numBLC_ValueChanged);
      // 
      // trackBlue
      // 
      resources.ApplyResources(this.trackBlue, "trackBlue");
      this.trackBlue.BackColor = System.Drawing.SystemColors.Control;
      this.trackBlue.Maximum = 100;
      this.trackBlue.Name = "trackBlue";
      this.trackBlue.TabStop = false;
      this.trackBlue.TickFrequency = 4;
      this.trackBlue.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
      this.trackBlue.ValueChanged += new System.EventHandler(this.trackBLC_ValueChanged);
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // numRed
      // 
      resources.ApplyResources(this.numRed, "numRed");
      this.numRed.Name = "numRed";
      this.numRed.ValueChanged += new System.EventHandler(this.numBLC_ValueChanged);
      // 
      // btCancel
      // 
      resources.ApplyResources(this.btCancel, "btCancel");
      this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btCancel.Name = "btCancel";
      this.btCancel.UseVisualStyleBackColor = true;
      this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
      // 
      // btOk
      // 
      resources.ApplyResources(this.btOk, "btOk");
      this.btOk.Name = "btOk";
      this.btOk.UseVisualStyleBackColor = true;
      this.btOk.Click += new System.EventHandler(this.btOk_Click);
      // 
      // btDefaultImageSet
      // 
      resources.ApplyResources(this.btDefaultImageSet, "btDefaultImageSet");
      this.btDefaultImageSet.Name = "btDefaultImageSet";
      this.btDefaultImageSet.UseVisualStyleBackColor = true;
      this.btDefaultImageSet.Click += new System.EventHandler(this.btDefaultImageSet_Click);
      // 
      // trackRed
      // 
      resources.ApplyResources(this.trackRed, "trackRed");
      this.trackRed.BackColor = System.Drawing.SystemColors.Control;
      this.trackRed.Maximum = 100;
      this.trackRed.Name = "trackRed";
      this.trackRed.TabStop = false;
      this.trackRed.TickFrequency = 4;
      this.trackRed.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
      this.trackRed.ValueChanged += new System.EventHandler(this.trackBLC_ValueChanged);
      // 
      // label13
      // 
      resources.ApplyResources(this.label13, "label13");
      this.label13.Name = "label13";
      // 
      // cbWDR
      // 
      resources.ApplyResources(this.cbWDR, "cbWDR");
      this.cbWDR.Name = "cbWDR";
      this.cbWDR.UseVisualStyleBackColor = true;
      this.cbWDR.CheckedChanged += new System.EventHandler(this.cbBLC_CheckedChanged);
      // 
      // cbBLC
      // 
      resources.ApplyResources(this.cbBLC, "cbBLC");
      this.cbBLC.Name = "cbBLC";
      this.cbBLC.UseVisualStyleBackColor = true;
      this.cbBLC.CheckedChanged += new System.EventHandler(this.cbBLC_CheckedChanged);
      // 
      // cbAWB
      // 
      resources.ApplyResources(this.cbAWB, "cbAWB");
      this.cbAWB.Name = "cbAWB";
      this.cbAWB.UseVisualStyleBackColor = true;
      this.cbAWB.CheckedChanged += new System.EventHandler(this.cbBLC_CheckedChanged);
      // 
      // B130ImageSettingsForm
      // 
      this.AcceptButton = this.btOk;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btCancel;
      this.Controls.Add(this.cbAWB);
      this.Controls.Add(this.cbBLC);
      this.Controls.Add(this.cbWDR);
      this.Controls.Add(this.numBLC);
      this.Controls.Add(this.trackBLC);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.numBlue);
      this.Controls.Add(this.trackBlue);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.numRed);
      this.Controls.Add(this.btCancel);
      this.Controls.Add(this.btOk);
      this.Controls.Add(this.btDefaultImageSet);
      this.Controls.Add(this.trackRed);
      this.Controls.Add(this.label13);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "B130ImageSettingsForm";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.B130ImageSettingsForm_FormClosing);
      this.Load += new System.EventHandler(this.B130ImageSettingsForm_Load);
      ((System.ComponentModel.ISupportInitialize)(this.numBLC)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.trackBLC)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numBlue)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.trackBlue)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numRed)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.trackRed)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion
  }
}
