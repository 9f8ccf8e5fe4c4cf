/*
 * Lets the user change a connected camera's brightness, contrast, saturation, hue and sharpness
 * live, and then keep or undo the result. On load, the camera's options are cloned twice. One copy
 * keeps the starting values; the other is edited by paired track bars and numeric boxes, which the
 * two ValueChanged handlers keep in step. A 100 ms timer running on the form's thread sends the
 * edited copy through OnSaveSettingsNeeded once changes have settled. OK sends any pending change
 * and closes; any other close sends the starting copy back if a compared field differs.
 */
using Peldatro.DifferentPublishExceptions;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Peldatro.Camera;

namespace Peldatro.BSSeries
{
	public class ImageSettingsForm_BS : BaseDeviceSettingsForm
	{
		/// <summary>
		/// True while code, not the user, fills the controls, so those assignments do not set
		/// ValuesChanged.
		/// </summary>
		private bool InitMode;

		/// <summary>
		/// Set by user edits and by loading defaults; cleared only after a successful save, so a
		/// failed send is retried on the next tick.
		/// </summary>
		private bool ValuesChanged;

		private BSImageOptions initImageSettings;

		private BSImageOptions currentImageSettings;

		private IAMCamera camera;

		/// <summary>
		/// trackValueSet and numValueSet stop the two ValueChanged handlers from calling each other
		/// endlessly when one updates its partner control.
		/// </summary>
		private bool trackValueSet;

		private bool numValueSet;

		private IContainer components;

		private TrackBar trackContrast;

		private TrackBar trackBrightness;

		private Button btDefaultImageSet;

		private TrackBar trackSaturation;

		private TrackBar trackHue;

		private Label label14;

		private Label label11;

		private Label label12;

		private Label label13;

		private Button btOk;

		private Button btCancel;

		private NumericUpDown numBrightnes;

		private NumericUpDown numContrast;

		private NumericUpDown numSaturation;

		private NumericUpDown numHue;

		private NumericUpDown numSharpness;

		private TrackBar trackSharpness;

		private Label label1;

		/// <summary>
		/// Set only by track bar moves. The timer waits until 200 ms have passed since this time,
		/// so dragging a slider does not send every step.
		/// </summary>
		private DateTime lastChangeTime = DateTime.MinValue;

		private System.Timers.Timer UpdateImageSettingsTimer = new System.Timers.Timer();

		/// <summary>
		/// Stays Cancel unless OK succeeds, so closing by the window button also reverts.
		/// </summary>
		private DialogResult dr = DialogResult.Cancel;

		/// <summary>
		/// Once true, the timer handler no longer restarts the timer or sends settings.
		/// </summary>
		private bool closing;

		public ImageSettingsForm_BS(IAMCamera cam)
		{
			InitializeComponent();
			base.Icon = OEMResources.Items.FormIcon;
			// Nothing is read from the camera until the form loads.
			camera = cam;
		}

		private void numBrightnes_ValueChanged(object sender, EventArgs e)
		{
			if (numValueSet)
			{
				return;
			}
			NumericUpDown numericUpDown = sender as NumericUpDown;
			if (numericUpDown == null)
			{
				return;
			}
			if (!InitMode)
			{
				ValuesChanged = true;
			}
			// Dispatches on the control's Name, so these strings must match the names set in
			// InitializeComponent.
			switch (numericUpDown.Name)
			{
			case "numBrightnes":
				trackValueSet = true;
				trackBrightness.Value = (int)numericUpDown.Value;
				// The controls allow 1 to 255, so the value always fits in a byte.
				currentImageSettings.Brightness = (byte)numericUpDown.Value;
				trackValueSet = false;
				break;
			case "numContrast":
				trackValueSet = true;
				trackContrast.Value = (int)numericUpDown.Value;
				currentImageSettings.Contrast = (byte)numericUpDown.Value;
				trackValueSet = false;
				break;
			case "numSaturation":
				trackValueSet = true;
				trackSaturation.Value = (int)numericUpDown.Value;
				currentImageSettings.Saturation = (byte)numericUpDown.Value;
				trackValueSet = false;
				break;
			case "numHue":
				trackValueSet = true;
				trackHue.Value = (int)numericUpDown.Value;
				currentImageSettings.Hue = (byte)numericUpDown.Value;
				trackValueSet = false;
				break;
			case "numSharpness":
				trackValueSet = true;
				trackSharpness.Value = (int)numericUpDown.Value;
				currentImageSettings.Sharpness = (byte)numericUpDown.Value;
				trackValueSet = false;
				break;
			}
		}

		private void trackBrightness_ValueChanged(object sender, EventArgs e)
		{
			if (trackValueSet)
			{
				return;
			}
			TrackBar trackBar = sender as TrackBar;
			if (trackBar == null)
			{
				return;
			}
			if (!InitMode)
			{
				ValuesChanged = true;
				// Numeric box edits do not update this time, so they go out on the next tick
				// unless a slider moved within the last 200 ms.
				lastChangeTime = DateTime.Now;
			}
			switch (trackBar.Name)
			{
			case "trackBrightness":
				numValueSet = true;
				numBrightnes.Value = trackBar.Value;
				currentImageSettings.Brightness = (byte)trackBar.Value;
				numValueSet = false;
				break;
			case "trackContrast":
				numValueSet = true;
				numContrast.Value = trackBar.Value;
				currentImageSettings.Contrast = (byte)trackBar.Value;
				numValueSet = false;
				break;
			case "trackSaturation":
				numValueSet = true;
				numSaturation.Value = trackBar.Value;
				currentImageSettings.Saturation = (byte)trackBar.Value;
				numValueSet = false;
				break;
			case "trackHue":
				numValueSet = true;
				numHue.Value = trackBar.Value;
				currentImageSettings.Hue = (byte)trackBar.Value;
				numValueSet = false;
				break;
			case "trackSharpness":
				numValueSet = true;
				numSharpness.Value = trackBar.Value;
				currentImageSettings.Sharpness = (byte)trackBar.Value;
				numValueSet = false;
				break;
			}
		}

		private void ImageSettingsForm_Load(object sender, EventArgs e)
		{
			// If there is no camera or it is not connected, nothing is loaded and the timer is
			// never started.
			if (camera != null && camera.status == VideoSource.ConStatus.Connected)
			{
				try
				{
					initImageSettings = (BSImageOptions)camera.GetImageOptions().Clone();
					currentImageSettings = (BSImageOptions)initImageSettings.Clone();
				}
				catch (Exception inner)
				{
					// The form is closed before the wrapped exception leaves the Load handler.
					base.Close();
					throw new CameraParamsReceptionException(camera.conString, "ImageSettings", inner, "", PublishVariants.ShowMessageBox);
				}
				if (currentImageSettings != null && initImageSettings != null)
				{
					InitMode = true;
					numBrightnes.Value = currentImageSettings.Brightness;
					numContrast.Value = currentImageSettings.Contrast;
					numHue.Value = currentImageSettings.Hue;
					numSaturation.Value = currentImageSettings.Saturation;
					numSharpness.Value = currentImageSettings.Sharpness;
					// Sharpness uses the camera's own upper limit instead of the designer's 255.
					numSharpness.Maximum = currentImageSettings.MaxSharpness;
					trackSharpness.Maximum = currentImageSettings.MaxSharpness;
					InitMode = false;
					DisableInput(true);
				}
				else
				{
					DisableInput(false);
					throw new CameraParamsReceptionException(camera.conString, "ImageSettings", "");
				}
				UpdateImageSettingsTimer.Interval = 100.0;
				// Elapsed then runs on the form's thread, so it reads currentImageSettings without
				// racing the control handlers.
				UpdateImageSettingsTimer.SynchronizingObject = this;
				UpdateImageSettingsTimer.Elapsed += UpdateImageSettingsTimer_Elapsed;
				UpdateImageSettingsTimer.Start();
			}
		}

		private void UpdateImageSettingsTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Stopping first and restarting in finally means ticks never overlap, even when a save
			// takes longer than 100 ms. For example, after a slider stops at time 0, the tick near
			// 100 ms is skipped and one soon after 200 ms sends the settings.
			UpdateImageSettingsTimer.Stop();
			try
			{
				if (DateTime.Now - lastChangeTime >= TimeSpan.FromMilliseconds(200.0) && ValuesChanged && !closing && OnSaveSettingsNeeded(currentImageSettings, SettingsCategory.ImageOptions, null, null))
				{
					ValuesChanged = false;
				}
			}
			catch (Exception e2)
			{
				ExceptionManager.Publish(new CameraParamsSetException(camera.conString, "ImageSettings", e2));
			}
			finally
			{
				if (!closing)
				{
					UpdateImageSettingsTimer.Start();
				}
			}
		}

		/// <summary>
		/// Passing true enables the value controls, OK and the defaults button; false disables
		/// them. Cancel is never affected, so the form can always be closed.
		/// </summary>
		private void DisableInput(bool Enable)
		{
			trackBrightness.Enabled = Enable;
			trackContrast.Enabled = Enable;
			trackHue.Enabled = Enable;
			trackSaturation.Enabled = Enable;
			trackSharpness.Enabled = Enable;
			numBrightnes.Enabled = Enable;
			numContrast.Enabled = Enable;
			numSaturation.Enabled = Enable;
			numHue.Enabled = Enable;
			numSharpness.Enabled = Enable;
			btOk.Enabled = Enable;
			btDefaultImageSet.Enabled = Enable;
		}

		private void ImageSettingsForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			closing = true;
			UpdateImageSettingsTimer.Stop();
			// The starting copy is sent only when it differs in at least one compared field, so an
			// untouched dialog causes no extra request.
			if (dr == DialogResult.Cancel)
			{
				try
				{
					if (initImageSettings != null && currentImageSettings != null && (initImageSettings.Brightness != currentImageSettings.Brightness || initImageSettings.ColorLevel != currentImageSettings.ColorLevel || initImageSettings.Contrast != currentImageSettings.Contrast || initImageSettings.Expcomp != currentImageSettings.Expcomp || initImageSettings.Hue != currentImageSettings.Hue || initImageSettings.MaxSharpness != currentImageSettings.MaxSharpness || initImageSettings.Saturation != currentImageSettings.Saturation || initImageSettings.Sharpness != currentImageSettings.Sharpness))
					{
						OnSaveSettingsNeeded(initImageSettings, SettingsCategory.ImageOptions, null, null);
					}
				}
				catch (Exception e2)
				{
					ExceptionManager.Publish(new CameraParamsSetException(camera.conString, "ImageSettings", e2));
				}
			}
		}

		private void btOk_Click(object sender, EventArgs e)
		{
			// If the save throws, the wrapped exception leaves before dr and Close, so the form
			// stays open.
			UpdateImageSettingsTimer.Stop();
			try
			{
				if (ValuesChanged)
				{
					OnSaveSettingsNeeded(currentImageSettings, SettingsCategory.ImageOptions, null, null);
				}
			}
			catch (Exception inner)
			{
				throw new CameraParamsSetException(camera.conString, "ImageSettings", inner);
			}
			dr = DialogResult.OK;
			base.Close();
		}

		private void btCancel_Click(object sender, EventArgs e)
		{
			dr = DialogResult.Cancel;
			base.Close();
		}

		private void btDefaultImageSet_Click(object sender, EventArgs e)
		{
			try
			{
				// The camera returns its default options. These replace the edited copy, and
				// ValuesChanged is set so the timer sends them.
				currentImageSettings = (BSImageOptions)camera.SetDefaultImageSet();
				if (currentImageSettings != null)
				{
					InitMode = true;
					numBrightnes.Value = currentImageSettings.Brightness;
					numContrast.Value = currentImageSettings.Contrast;
					numHue.Value = currentImageSettings.Hue;
					numSaturation.Value = currentImageSettings.Saturation;
					numSharpness.Value = currentImageSettings.Sharpness;
					InitMode = false;
					DisableInput(true);
					ValuesChanged = true;
				}
				else
				{
					DisableInput(false);
					throw new Exception();
				}
			}
			catch (Exception inner)
			{
				throw new CameraParamsSetException(camera.conString, "ImageSettings", inner);
			}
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
		/// The five track bars share trackBrightness_ValueChanged and the five numeric boxes share
		/// numBrightnes_ValueChanged; all of them range from 1 to 255.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ImageSettingsForm_BS));
			trackContrast = new TrackBar();
			trackBrightness = new TrackBar();
			btDefaultImageSet = new Button();
			trackSaturation = new TrackBar();
			trackHue = new TrackBar();
			label14 = new Label();
			label11 = new Label();
			label12 = new Label();
			label13 = new Label();
			btOk = new Button();
			btCancel = new Button();
			numBrightnes = new NumericUpDown();
			numContrast = new NumericUpDown();
			numSaturation = new NumericUpDown();
			numHue = new NumericUpDown();
			numSharpness = new NumericUpDown();
			trackSharpness = new TrackBar();
			label1 = new Label();
			((ISupportInitialize)trackContrast).BeginInit();
			((ISupportInitialize)trackBrightness).BeginInit();
			((ISupportInitialize)trackSaturation).BeginInit();
			((ISupportInitialize)trackHue).BeginInit();
			((ISupportInitialize)numBrightnes).BeginInit();
			((ISupportInitialize)numContrast).BeginInit();
			((ISupportInitialize)numSaturation).BeginInit();
			((ISupportInitialize)numHue).BeginInit();
			((ISupportInitialize)numSharpness).BeginInit();
			((ISupportInitialize)trackSharpness).BeginInit();
			base.SuspendLayout();
			trackContrast.BackColor = SystemColors.Control;
			resources.ApplyResources(trackContrast, "trackContrast");
			trackContrast.Maximum = 255;
			trackContrast.Minimum = 1;
			trackContrast.Name = "trackContrast";
			trackContrast.TabStop = false;
			trackContrast.TickFrequency = 4;
			trackContrast.TickStyle = TickStyle.TopLeft;
			trackContrast.Value = 1;
			trackContrast.ValueChanged += trackBrightness_ValueChanged;
			trackBrightness.BackColor = SystemColors.Control;
			resources.ApplyResources(trackBrightness, "trackBrightness");
			trackBrightness.Maximum = 255;
			trackBrightness.Minimum = 1;
			trackBrightness.Name = "trackBrightness";
			trackBrightness.TabStop = false;
			trackBrightness.TickFrequency = 4;
			trackBrightness.TickStyle = TickStyle.TopLeft;
			trackBrightness.Value = 1;
			trackBrightness.ValueChanged += trackBrightness_ValueChanged;
			resources.ApplyResources(btDefaultImageSet, "btDefaultImageSet");
			btDefaultImageSet.Name = "btDefaultImageSet";
			btDefaultImageSet.UseVisualStyleBackColor = true;
			btDefaultImageSet.Click += btDefaultImageSet_Click;
			trackSaturation.BackColor = SystemColors.Control;
			resources.ApplyResources(trackSaturation, "trackSaturation");
			trackSaturation.Maximum = 255;
			trackSaturation.Minimum = 1;
			trackSaturation.Name = "trackSaturation";
			trackSaturation.TabStop = false;
			trackSaturation.TickFrequency = 4;
			trackSaturation.TickStyle = TickStyle.TopLeft;
			trackSaturation.Value = 1;
			trackSaturation.ValueChanged += trackBrightness_ValueChanged;
			trackHue.BackColor = SystemColors.Control;
			resources.ApplyResources(trackHue, "trackHue");
			trackHue.Maximum = 255;
			trackHue.Minimum = 1;
			trackHue.Name = "trackHue";
			trackHue.TabStop = false;
			trackHue.TickFrequency = 4;
			trackHue.TickStyle = TickStyle.TopLeft;
			trackHue.Value = 1;
			trackHue.ValueChanged += trackBrightness_ValueChanged;
			resources.ApplyResources(label14, "label14");
			label14.Name = "label14";
			resources.ApplyResources(label11, "label11");
			label11.Name = "label11";
			resources.ApplyResources(label12, "label12");
			label12.Name = "label12";
			resources.ApplyResources(label13, "label13");
			label13.Name = "label13";
			resources.ApplyResources(btOk, "btOk");
			btOk.Name = "btOk";
			btOk.UseVisualStyleBackColor = true;
			btOk.Click += btOk_Click;
			resources.ApplyResources(btCancel, "btCancel");
			btCancel.DialogResult = DialogResult.Cancel;
			btCancel.Name = "btCancel";
			btCancel.UseVisualStyleBackColor = true;
			btCancel.Click += btCancel_Click;
			resources.ApplyResources(numBrightnes, "numBrightnes");
			numBrightnes.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
			numBrightnes.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			numBrightnes.Name = "numBrightnes";
			numBrightnes.Value = new decimal(new int[] { 1, 0, 0, 0 });
			numBrightnes.ValueChanged += numBrightnes_ValueChanged;
			resources.ApplyResources(numContrast, "numContrast");
			numContrast.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
			numContrast.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			numContrast.Name = "numContrast";
			numContrast.Value = new decimal(new int[] { 1, 0, 0, 0 });
			numContrast.ValueChanged += numBrightnes_ValueChanged;
			resources.ApplyResources(numSaturation, "numSaturation");
			numSaturation.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
			numSaturation.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			numSaturation.Name = "numSaturation";
			numSaturation.Value = new decimal(new int[] { 1, 0, 0, 0 });
			numSaturation.ValueChanged += numBrightnes_ValueChanged;
			resources.ApplyResources(numHue, "numHue");
			numHue.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
			numHue.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			numHue.Name = "numHue";
			numHue.Value = new decimal(new int[] { 1, 0, 0, 0 });
			numHue.ValueChanged += numBrightnes_ValueChanged;
			resources.ApplyResources(numSharpness, "numSharpness");
			numSharpness.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
			numSharpness.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			numSharpness.Name = "numSharpness";
			numSharpness.Value = new decimal(new int[] { 1, 0, 0, 0 });
			numSharpness.ValueChanged += numBrightnes_ValueChanged;
			trackSharpness.BackColor = SystemColors.Control;
			resources.ApplyResources(trackSharpness, "trackSharpness");
			trackSharpness.Maximum = 255;
			trackSharpness.Minimum = 1;
			trackSharpness.Name = "trackSharpness";
			trackSharpness.TabStop = false;
			trackSharpness.TickFrequency = 4;
			trackSharpness.TickStyle = TickStyle.TopLeft;
			trackSharpness.Value = 1;
			trackSharpness.ValueChanged += trackBrightness_ValueChanged;
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			base.AcceptButton = btOk;
			resources.ApplyResources(this, "$this");
			base.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = btCancel;
			base.Controls.Add(numSharpness);
			base.Controls.Add(trackSharpness);
			base.Controls.Add(label1);
			base.Controls.Add(numHue);
			base.Controls.Add(numSaturation);
			base.Controls.Add(numContrast);
			base.Controls.Add(numBrightnes);
			base.Controls.Add(btCancel);
			base.Controls.Add(btOk);
			base.Controls.Add(btDefaultImageSet);
			base.Controls.Add(trackContrast);
			base.Controls.Add(trackSaturation);
			base.Controls.Add(trackHue);
			base.Controls.Add(label13);
			base.Controls.Add(trackBrightness);
			base.Controls.Add(label12);
			base.Controls.Add(label11);
			base.Controls.Add(label14);
			base.FormBorderStyle = FormBorderStyle.FixedSingle;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "ImageSettingsForm_BS";
			base.TopMost = true;
			base.FormClosing += ImageSettingsForm_FormClosing;
			base.Load += ImageSettingsForm_Load;
			((ISupportInitialize)trackContrast).EndInit();
			((ISupportInitialize)trackBrightness).EndInit();
			((ISupportInitialize)trackSaturation).EndInit();
			((ISupportInitialize)trackHue).EndInit();
			((ISupportInitialize)numBrightnes).EndInit();
			((ISupportInitialize)numContrast).EndInit();
			((ISupportInitialize)numSaturation).EndInit();
			((ISupportInitialize)numHue).EndInit();
			((ISupportInitialize)numSharpness).EndInit();
			((ISupportInitialize)trackSharpness).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
