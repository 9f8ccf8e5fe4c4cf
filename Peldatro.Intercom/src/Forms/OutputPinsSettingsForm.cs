/*
 * Sets up the intercom's extra output pins and keeps two records of them in step: the intercom's
 * ExtraButtons list and the array of output contact programs. The constructor fills the two
 * editable pickers (pins 1 and 2) from the intercom's enabled buttons. Each picker edit is then
 * written into both records. btSave stays enabled only while ExtraButtons reports a pending write.
 * Save sends the contact array to the intercom and, on success, refreshes its function buttons
 * through DisplayManager. Closing with pending changes rolls ExtraButtons back, but the contact
 * objects in the caller's array stay edited.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Peldatro.Intercom.Components;
using Peldatro.Intercom.Settings;
using XCtrls_i;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Intercom.Controls;
using System.Threading;
using Peldatro.Camera;
using Peldatro.ApplicationEnviroment;
using System.Runtime.InteropServices;

namespace Peldatro.Intercom.Forms
{
	public class OutputPinsSettingsForm : Form
	{
		#region Var
		/// <summary>
		/// Its ExtraButtons list receives every picker edit, and its IsWriteNeeded flag decides
		/// whether btSave is enabled.
		/// </summary>
		Peldatro.Intercom.Components.Intercom _intercom;
		/// <summary>
		/// Indexed by pin number and edited in place, so the caller's array sees each change before
		/// any save.
		/// </summary>
		IOutputContactProgram[] _outSensorContacts;
		private System.ComponentModel.IContainer components;
		private FormHeader header;
		private BitmapButton btSave;
		private ExtraButtonPicker ebp1;
		private ExtraButtonPicker ebp3;
		private ExtraButtonPicker ebp2;
		#endregion
		#region ctor
		public OutputPinsSettingsForm(Peldatro.Intercom.Components.Intercom inter, IOutputContactProgram[] outContacts)
		{
			// The culture is set before InitializeComponent so the resources it loads and the
			// Messages strings come out in the application culture.
			Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
			InitializeComponent();
			try
			{
				this.header.Caption = Messages.OutputPinsSettingsFormHeader;

				this._intercom = inter;
				this._outSensorContacts = outContacts;
				string[] captions;
				Image[] images = Peldatro.Intercom.Components.ButtonImageSet.GetExtraButtonPreviews(out captions);
				// ebp1 keeps its designer captions and image because pin 0 is fixed and cannot be
				// edited.
				this.ebp2.Captions = this.ebp3.Captions = captions;
				this.ebp3.Images = this.ebp2.Images = images;
				int[] pins = this._intercom.ExtraButtons.GetEnabledPins();
				string[] tooltips;
				ButtonsImageSets[] imgSets = this._intercom.ExtraButtons.GetEnabledButtons(out tooltips);
				// pins, tooltips and imgSets are read at the same index, so GetEnabledPins and
				// GetEnabledButtons must list buttons in the same order. Pins other than 1 and 2
				// are skipped because only ebp2 and ebp3 are editable.
				for (int i = 0; i < pins.Length; i++)
				{
					if (pins[i] == 1)
					{
						ebp2.SelectedCaption = tooltips[i];
						ebp2.SelectedImageSet = imgSets[i];
						ebp2.ButtonEnabled = true;
					}
					if (pins[i] == 2)
					{
						ebp3.SelectedCaption = tooltips[i];
						ebp3.SelectedImageSet = imgSets[i];
						ebp3.ButtonEnabled = true;
					}
				}
				// Handlers are attached only after the pickers are filled from the device state,
				// so loading the current setup does not count as a user change.
				ebp2.ExtraButtonCaptionChanged += ebp_ExtraButtonCaptionChanged;
				ebp2.ExtraButtonEnabledChanged += ebp_ExtraButtonEnabledChanged;
				ebp2.ExtraButtonImageSetChanged += ebp_ExtraButtonImageSetChanged;
				ebp3.ExtraButtonCaptionChanged += ebp_ExtraButtonCaptionChanged;
				ebp3.ExtraButtonEnabledChanged += ebp_ExtraButtonEnabledChanged;
				ebp3.ExtraButtonImageSetChanged += ebp_ExtraButtonImageSetChanged;

				// GetHicon makes an unmanaged handle that Icon.FromHandle does not own, so the
				// icon is cloned and the handle is then freed with DestroyIcon.
				IntPtr hIcon = Properties.Resources.SettingsNormal.GetHicon();
				using (Icon tmpIcon = System.Drawing.Icon.FromHandle(hIcon))
					this.Icon = (Icon)tmpIcon.Clone();
				if (Environment.OSVersion.Platform == PlatformID.Win32NT)
					DestroyIcon(hIcon);
			}
			catch (Exception ex)
			{
				// If setup fails, the error is only written to the console and the form still
				// opens with whatever was set before it.
				Console.WriteLine(ex.ToString());
			}
		}
		#endregion

		/// <summary>
		/// Frees the icon handle made by Bitmap.GetHicon in the constructor.
		/// </summary>
		[DllImport("user32.dll")]
		private static extern bool DestroyIcon(IntPtr hIcon);

		#region Extra buttons event handlers
		/// <summary>
		/// ExtraButtons returns null for a pin with no button, so renaming a disabled pin only
		/// changes its contact title.
		/// </summary>
		private void ebp_ExtraButtonCaptionChanged(object sender, int pinNumber, string caption)
		{
			ExtraButtonInfo info = this._intercom.ExtraButtons[pinNumber];
			if(info != null)
				info.Caption = caption;
			// pinNumber indexes _outSensorContacts directly, so the array needs an entry for every
			// picker pin, 0 to 2.
			this._outSensorContacts[pinNumber].Title = caption;
			this.btSave.Enabled = this._intercom.ExtraButtons.IsWriteNeeded;
		}
		private void ebp_ExtraButtonEnabledChanged(object sender, int pinNumber, bool enabled)
		{
			// info decides between adding and removing; a new button takes the picker's current
			// image set and caption, so edits made while disabled carry over.
			ExtraButtonInfo info = this._intercom.ExtraButtons[pinNumber];
			ExtraButtonPicker ebp = sender as ExtraButtonPicker;
			// A button is added only if the pin has none and removed only if it has one, so a
			// repeated event never duplicates or double-removes it.
			if (enabled && info == null)
				this._intercom.ExtraButtons.AddButton(ebp.SelectedImageSet, ebp.PinNumber, ebp.SelectedCaption);
			else if (!enabled && info != null)
				this._intercom.ExtraButtons.RemoveButton(pinNumber);
			(this._outSensorContacts[pinNumber] as OutputContactProgram).Enabled = enabled;
			this.btSave.Enabled = this._intercom.ExtraButtons.IsWriteNeeded;
		}
		private void ebp_ExtraButtonImageSetChanged(object sender, int pinNumber, ButtonsImageSets imageSet)
		{
			// A disabled pin has no button, so only its contact type follows the chosen image set.
			ExtraButtonInfo info = this._intercom.ExtraButtons[pinNumber];
			if(info != null)
				info.ImageSet = imageSet;
			// Image sets outside these five leave the contact type unchanged.
			switch (imageSet)
			{
				case ButtonsImageSets.Open:
					this._outSensorContacts[pinNumber].Type = TypeContact.Key;					
					break;

				case ButtonsImageSets.Light:
					this._outSensorContacts[pinNumber].Type = TypeContact.Lamp;
					break;

				case ButtonsImageSets.Gate:
					this._outSensorContacts[pinNumber].Type = TypeContact.Gate;					
					break;

				case ButtonsImageSets.Barrier:
					this._outSensorContacts[pinNumber].Type = TypeContact.Barrier;		
					break;

				case ButtonsImageSets.Alarm:
					this._outSensorContacts[pinNumber].Type = TypeContact.Alarm;					
					break;
			}
			this.btSave.Enabled = this._intercom.ExtraButtons.IsWriteNeeded;
		}
		#endregion

		#region Event handlers
		private void OutputPinsSettingsForm_Paint(object sender, PaintEventArgs e)
		{
			// This handler is also attached to btSave.Paint, and the check stops the form border
			// from being drawn over the button.
			if (sender != this)
				return;
			try
			{
				// A 4-pixel pen centred on a 2-pixel inset fills the outer 4 pixels, standing in
				// for the border the form does not have.
				Rectangle r = new Rectangle(2, 2, this.Width - 4, this.Height - 4);
				Graphics g = e.Graphics;
				using (Pen pen = new Pen(Color.FromArgb(81, 81, 81), 4))
				{
					g.DrawRectangle(pen, r);
				}
				// The 1-pixel dark outline sits on the outermost edge; Width - 1 is used because
				// DrawRectangle covers width + 1 pixels.
				Rectangle r1 = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
				using (Pen pen = new Pen(Color.FromArgb(32, 32, 32), 1))
				{
					g.DrawRectangle(pen, r1);
				}
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(new Exception(ErrorMessages.NetworkSettingsFormPaintError, ex));
			}
		}
		/// <summary>
		/// The wait cursor is shown while the contact list is sent to the intercom.
		/// </summary>
		private void btSave_Click(object sender, EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			if (this._intercom.SetOutputContactProgramList(this._outSensorContacts))
				DisplayManager.Instance.UpdateFuncButtonsForIntercom(this._intercom);
			else
				MsgBox.Show(this, Messages.SetOutpuPinsFailure, MsgBoxLevel.Warning);
			// btSave is disabled after success or failure; the next picker edit enables it again
			// from IsWriteNeeded.
			this.btSave.Enabled = false;
			this.Cursor = Cursors.Default;
		}
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Escape goes through Close, so FormClosing still rolls back unsaved button changes.
			// Both keys are still passed on to the base handler.
			if (keyData == Keys.Escape)
				this.Close();
			if (keyData == Keys.F1)
				FileAssoc.OpenPdfDoc(this);
			return base.ProcessCmdKey(ref msg, keyData);
		}
		/// <summary>
		/// A pending write at close time means btSave was never used after the last edit, or was
		/// used and failed while IsWriteNeeded stayed set.
		/// </summary>
		private void OutputPinsSettingsForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Closing without saving undoes any extra-button changes that are still pending.
			if (this._intercom.ExtraButtons.IsWriteNeeded)
				this._intercom.ExtraButtons.Rollback();
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if ((disposing) && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Gives ebp1, ebp2 and ebp3 pin numbers 0, 1 and 2. Only ebp1 starts enabled, and it is
		/// the only picker not editable. FormBorderStyle None is the reason the Paint handler draws
		/// a border.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OutputPinsSettingsForm));
			this.btSave = new XCtrls_i.BitmapButton();
			this.ebp3 = new Peldatro.Intercom.Controls.ExtraButtonPicker();
			this.ebp2 = new Peldatro.Intercom.Controls.ExtraButtonPicker();
			this.ebp1 = new Peldatro.Intercom.Controls.ExtraButtonPicker();
			this.header = new Peldatro.Intercom.Components.FormHeader();
			this.SuspendLayout();
			// 
			// btSave
			// 
			resources.ApplyResources(this.btSave, "btSave");
			this.btSave.AutoUnclampOnTimeout = true;
			this.btSave.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
			this.btSave.BackgroundDisplayed = true;
			this.btSave.BorderColor = System.Drawing.Color.Transparent;
			this.btSave.BorderDisplayed = false;
			this.btSave.ClampDelay = 0;
			this.btSave.FlatAppearance.BorderSize = 0;
			this.btSave.FocusRectangleEnabled = false;
			this.btSave.ForeColor = System.Drawing.SystemColors.ControlLightLight;
			this.btSave.ImageBorderColor = System.Drawing.Color.Transparent;
			this.btSave.ImageBorderEnabled = false;
			this.btSave.ImageClampedMouseOver = null;
			this.btSave.ImageDropShadow = false;
			this.btSave.ImageFocused = null;
			this.btSave.ImageInactive = null;
			this.btSave.ImageMouseOver = Properties.Resources.FrameHorisontalOver;
			this.btSave.ImageNormal = Properties.Resources.FrameHorisontalNormal;
			this.btSave.ImagePressed = Properties.Resources.FrameHorisontalPressed;
			this.btSave.InnerBorderColor = System.Drawing.Color.Transparent;
			this.btSave.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
			this.btSave.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
			this.btSave.InnerBorderEnabled = false;
			this.btSave.Name = "btSave";
			this.btSave.OffsetPressedContent = false;
			this.btSave.StretchImage = true;
			this.btSave.TextDropShadow = true;
			this.btSave.UseVisualStyleBackColor = false;
			this.btSave.Click += new System.EventHandler(this.btSave_Click);
			this.btSave.Paint += new System.Windows.Forms.PaintEventHandler(this.OutputPinsSettingsForm_Paint);
			// 
			// ebp3
			// 
			resources.ApplyResources(this.ebp3, "ebp3");
			this.ebp3.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
			this.ebp3.ButtonEnabled = false;
			this.ebp3.Captions = new string[] { "Открыть" };
			this.ebp3.EditEnabled = true;
			this.ebp3.ForeColor = System.Drawing.SystemColors.ControlLightLight;
			this.ebp3.Images = new System.Drawing.Image[] { (System.Drawing.Image)resources.GetObject("ebp3.Images") };
			this.ebp3.Name = "ebp3";
			this.ebp3.PinNumber = 2;
			this.ebp3.SelectedImageSet = Peldatro.Intercom.Components.ButtonsImageSets.Open;
			// 
			// ebp2
			// 
			resources.ApplyResources(this.ebp2, "ebp2");
			this.ebp2.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
			this.ebp2.ButtonEnabled = false;
			this.ebp2.Captions = new string[] { "Открыть" };
			this.ebp2.EditEnabled = true;
			this.ebp2.ForeColor = System.Drawing.SystemColors.ControlLightLight;
			this.ebp2.Images = new System.Drawing.Image[] { (System.Drawing.Image)resources.GetObject("ebp2.Images") };
			this.ebp2.Name = "ebp2";
			this.ebp2.PinNumber = 1;
			this.ebp2.SelectedImageSet = Peldatro.Intercom.Components.ButtonsImageSets.Open;
			// 
			// ebp1
			// 
			resources.ApplyResources(this.ebp1, "ebp1");
			this.ebp1.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
			this.ebp1.ButtonEnabled = true;
			this.ebp1.Captions = new string[] { "Открыть" };
			this.ebp1.EditEnabled = false;
			this.ebp1.ForeColor = System.Drawing.SystemColors.ControlLightLight;
			this.ebp1.Images = new System.Drawing.Image[] { (System.Drawing.Image)resources.GetObject("ebp1.Images") };
			this.ebp1.Name = "ebp1";
			this.ebp1.PinNumber = 0;
			this.ebp1.SelectedImageSet = Peldatro.Intercom.Components.ButtonsImageSets.Open;
			// 
			// header
			// 
			resources.ApplyResources(this.header, "header");
			this.header.BackColor = System.Drawing.Color.FromArgb(81, 81, 81);
			this.header.BtCloseVisible = true;
			this.header.BtMaximizeVisible = false;
			this.header.BtMinimizeVisible = false;
			this.header.DisableMove = false;
			this.header.IconMouseOver = null;
			this.header.IconMousePressed = null;
			this.header.IconNormal = Properties.Resources.SettingsNormal;
			this.header.Name = "header";
			this.header.Parent = this;
			// 
			// OutputPinsSettingsForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
			this.Controls.Add(this.ebp3);
			this.Controls.Add(this.ebp2);
			this.Controls.Add(this.ebp1);
			this.Controls.Add(this.btSave);
			this.Controls.Add(this.header);
			this.ForeColor = System.Drawing.SystemColors.ControlLightLight;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "OutputPinsSettingsForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OutputPinsSettingsForm_FormClosing);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.OutputPinsSettingsForm_Paint);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
