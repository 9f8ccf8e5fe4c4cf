/*
 * Shows prepared audio in a wave view and lets the user play, save or accept the selected
 * fragment. Play writes the selection to a temporary fragment file and starts the shared player on
 * it. Save writes it to a path chosen in a dialog, and accept sets OutFilePath and closes with OK.
 * Each of the three actions calls waveView.CheckSlideWindowPosition before it writes anything.
 * Closing disposes the preparer, interrupts playback tagged with this form's Name and schedules
 * deletion of the fragment files, while header mouse events drag the borderless window.
 */
using System;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using Peldatro.Intercom.Components;
using Peldatro.Intercom.Forms;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Intercom.Forms
{
	/// <summary>
	/// Dialog that previews, saves or accepts a fragment of the prepared audio; OutFilePath is set
	/// only when the user accepts.
	/// </summary>
	public class IntercomAudioForm : Form
	{
		/// <summary>
		/// The trailing backslash lets file names be appended straight onto this path.
		/// </summary>
		public static string TmpDirectory = Path.Combine(Peldatro.ApplicationEnviroment.ApplicationEnviroment.SettingsPath, "audio") + Path.DirectorySeparatorChar;

		/// <summary>
		/// Null while no drag is in progress; set on a left-button press over the header and
		/// cleared on its release.
		/// </summary>
		private Size? _mouseGrabOffset;

		/// <summary>
		/// Frees the native handle made by Bitmap.GetHicon in the constructor; it is called only on
		/// Win32NT platforms.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		private static extern bool DestroyIcon(IntPtr hIcon);

		/// <summary>
		/// Load replaces any of these three values that are still zero with a default.
		/// </summary>
		public int DesiredChannels { get; set; }
		public int DesiredBitsPerSample { get; set; }
		public int DesiredSamplesPerSecond { get; set; }

		/// <summary>
		/// Set only by btReady_Click, just before DialogResult becomes OK; after a cancel, Escape
		/// or header close it stays null.
		/// </summary>
		public string OutFilePath { get; private set; }

		/// <summary>
		/// btSave_Click offers this name in its dialog when it is not null, and btReady_Click
		/// appends ".wav" to it.
		/// </summary>
		public string DefaultOutFileName
		{
			get
			{
				return this._defaultOutFileName;
			}
		}

		private string _defaultOutFileName;
		private string _inFilePath;
		/// <summary>
		/// Feeds the wave view, the conversion label and every fragment save; FormClosing disposes
		/// it.
		/// </summary>
		private IntercomAudioPrepair _audioPrepair;
		/// <summary>
		/// Playback is started with this form's Name as a tag, and closing interrupts by the same
		/// tag.
		/// </summary>
		private FileAudioPlayer _player;

		private System.ComponentModel.IContainer components;
		private FormHeader header;
		private Label label1;
		private Label conversionLbl;
		private Label statusLbl;
		private WaveView waveView;
		private XCtrls_i.BitmapButton btPlay;
		private XCtrls_i.BitmapButton btReady;
		private XCtrls_i.BitmapButton btSave;
		
		public IntercomAudioForm(string inFilePath, string defaultOutFileName,
			IntercomAudioPrepair audioPrepair, FileAudioPlayer audioPlayer)
		{
			// Set before InitializeComponent so the resources it applies load in the application
			// culture.
			System.Threading.Thread.CurrentThread.CurrentUICulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
			System.Threading.Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;

			this._inFilePath = inFilePath;
			this._defaultOutFileName = defaultOutFileName;
			this._audioPrepair = audioPrepair;
			this._player = audioPlayer;
			InitializeComponent();
			// Icon.FromHandle does not own the handle, so the clone makes a separate copy before
			// DestroyIcon releases the original.
			IntPtr hIcon = Peldatro.Intercom.Properties.Resources.SettingsNormal.GetHicon();
			using (Icon tmpIcon = Icon.FromHandle(hIcon))
				this.Icon = (Icon)tmpIcon.Clone();
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				DestroyIcon(hIcon);
			this.header.Caption = Messages.IntercomAudioConfigHeader;
			this.Text = Messages.IntercomAudioConfigHeader;
		}

		private void IntercomAudioForm_Load(object sender, EventArgs e)
		{
			// Zero means unset; defaults are 1 channel, 16 bits and 8000 Hz.
			if (DesiredChannels == 0)
				DesiredChannels = 1;
			if (DesiredBitsPerSample == 0)
				DesiredBitsPerSample = 16;
			if (DesiredSamplesPerSecond == 0)
				DesiredSamplesPerSecond = 8000;

			waveView.AudioData = this._audioPrepair;
			// A wave view error disables play, save and accept; OnPaint checks again.
			if (waveView.HasError)
				DisableButtons();

			// With no preparer the conversion label keeps its designer text.
			if (this._audioPrepair != null)
			{
				// FormatConversionInfo is read by position 0..4: container, channels, sample rate,
				// bit rate, file size.
				this.conversionLbl.Text = Messages.ContainerFormat + this._audioPrepair.FormatConversionInfo[0] + "\n";
				this.conversionLbl.Text += Messages.ChannelNum + this._audioPrepair.FormatConversionInfo[1] + "\n";
				this.conversionLbl.Text += Messages.SampleRate + this._audioPrepair.FormatConversionInfo[2] + "\n";
				this.conversionLbl.Text += Messages.BitRate + this._audioPrepair.FormatConversionInfo[3] + "\n";
				this.conversionLbl.Text += Messages.FileSize + this._audioPrepair.FormatConversionInfo[4];
			}
		}

		/// <summary>
		/// HasError is tested again so calls from OnPaint change nothing while there is no error;
		/// the buttons are never re-enabled here.
		/// </summary>
		private void DisableButtons()
		{
			if (waveView.HasError)
			{
				this.btPlay.Enabled = false;
				this.btSave.Enabled = false;
				this.btReady.Enabled = false;
			}
		}

		/// <summary>
		/// The header's close button cancels the dialog, just like Escape.
		/// </summary>
		private void header_Close(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void IntercomAudioForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Runs on every close path, including accept, which has already copied or written its
			// output file by then.
			this._audioPrepair.Dispose();
			this._player.TryInterrupt(this.Name, false);
			// Deletion runs on a pool thread after a one-second wait, so closing is not held up.
			System.Threading.ThreadPool.QueueUserWorkItem(
				new System.Threading.WaitCallback((param) => 
				{ 
					System.Threading.Thread.Sleep(1000);
					CleanUp(TmpDirectory);
				}),
				null);
		}

		/// <summary>
		/// Any failure is published, not thrown, and the form stays open.
		/// </summary>
		private void btPlay_Click(object sender, EventArgs e)
		{
			try
			{
				waveView.CheckSlideWindowPosition();
				// Millisecond is 0..999, so names repeat, for example fragment_347.wav; any old
				// file of that name is deleted first.
				string fileName = "fragment_" + DateTime.Now.Millisecond + ".wav";
				if (!Directory.Exists(TmpDirectory))
					Directory.CreateDirectory(TmpDirectory);
				if (File.Exists(TmpDirectory + fileName))
					File.Delete(TmpDirectory + fileName);
				this._audioPrepair.SaveFragment(TmpDirectory + fileName);
				this._player.StartPlaying(TmpDirectory + fileName, 0, this.Name);
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(new Exception(ErrorMessages.PlayAudioFragmentError, ex));
			}
		}

		/// <summary>
		/// Cancelling the dialog writes nothing; the chosen path can be anywhere on disk.
		/// </summary>
		private void btSave_Click(object sender, EventArgs e)
		{
			try
			{
				waveView.CheckSlideWindowPosition();
				SaveFileDialog saveFileDialog = new SaveFileDialog();
				saveFileDialog.SupportMultiDottedExtensions = false;
				saveFileDialog.Filter = Messages.SoundFileFilterWav;
				saveFileDialog.AddExtension = true;
				saveFileDialog.DefaultExt = ".wav";
				if (_defaultOutFileName != null)
				{
					saveFileDialog.FileName = _defaultOutFileName;
				}
				if (saveFileDialog.ShowDialog() == DialogResult.OK)
				{
					this._audioPrepair.SaveFragment(saveFileDialog.FileName);
				}
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(new Exception(ErrorMessages.SaveAudioFragmentError, ex));
			}
		}

		/// <summary>
		/// With default name "door", the output is TmpDirectory plus "door.wav": an empty
		/// LastSavedFragment writes the selection there, a path such as ".../fragment_347.wav" is
		/// copied there, and any other saved path, for example one chosen in the save dialog,
		/// becomes OutFilePath unchanged.
		/// </summary>
		private void btReady_Click(object sender, EventArgs e)
		{
			try
			{
				waveView.CheckSlideWindowPosition();
				// The output name is the default name plus ".wav" in TmpDirectory; an existing
				// file is deleted because File.Copy would throw on it.
				string fileName = this._defaultOutFileName + ".wav";
				if (!Directory.Exists(TmpDirectory))
					Directory.CreateDirectory(TmpDirectory);
				if (File.Exists(TmpDirectory + fileName))
					File.Delete(TmpDirectory + fileName);

				// Nothing saved yet, so the current selection is written straight to the output
				// file.
				if (String.IsNullOrEmpty(this._audioPrepair.LastSavedFragment))
				{
					this._audioPrepair.SaveFragment(TmpDirectory + fileName);
					OutFilePath = TmpDirectory + fileName;
				}
				else if (this._audioPrepair.LastSavedFragment.Contains("fragment"))
				{
					File.Copy(this._audioPrepair.LastSavedFragment, TmpDirectory + fileName);
					OutFilePath = TmpDirectory + fileName;
				}
				else
					OutFilePath = this._audioPrepair.LastSavedFragment;

				// Reached only after OutFilePath is set; if any step throws, the dialog stays open
				// with no result.
				DialogResult = DialogResult.OK;
				Close();
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(new Exception(ErrorMessages.UseAudioFragmentError, ex));
			}
		}

		/// <summary>
		/// Remove all preview files
		/// </summary>
		private void CleanUp(string directory)
		{
			try
			{
				// The pattern limits deletion to preview files, so an accepted "door.wav" survives
				// unless the default name itself starts with "fragment".
				string[] files = Directory.GetFiles(directory, "fragment*.wav");
				foreach (string f in files)
				{
					File.Delete(f);
				}
			}
			catch (Exception ex)
			{
				// Errors are published rather than thrown, since this runs on a pool thread.
				ExceptionManager.Publish(new Exception(String.Format(ErrorMessages.CleanUpException, TmpDirectory), ex));
			}
		}

		/// <summary>
		/// The form has no system border (FormBorderStyle.None), so each paint draws its own two
		/// frames.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			int pSize = 4;
			Pen p = new Pen(Color.FromArgb(81, 81, 81), pSize);
			// The 4-pixel pen is centred on the path, so a rectangle at (3,3) draws from pixel 1
			// to 5 inside the 1-pixel outer frame.
			e.Graphics.DrawRectangle(p, new Rectangle(pSize / 2 + 1, pSize / 2 + 1, this.Width - pSize - 2, this.Height - pSize - 2));
			p.Dispose();

			// Width - 1 and Height - 1 keep the 1-pixel outer edge inside the client area, because
			// DrawRectangle also paints the right and bottom edge pixels.
			p = new Pen(Color.FromArgb(32, 32, 32), 1);
			e.Graphics.DrawRectangle(p, new Rectangle(0, 0, this.Width - 1, this.Height - 1));
			p.Dispose();

			// Checking on every paint catches a wave view error that appears after Load.
			if (this.waveView.HasError)
				DisableButtons();
		}

		#region Form moving

		/// <summary>
		/// The Name check ignores events that come from any control other than the header.
		/// </summary>
		private void header_MouseDown(object sender, MouseEventArgs e)
		{
			// Stores the cursor offset from the form corner; MouseMove keeps that offset while the
			// left button is held.
			if (e.Button == MouseButtons.Left && (sender as Control).Name == "header")
				_mouseGrabOffset = new Size(Cursor.Position.X - Location.X, Cursor.Position.Y - Location.Y);
		}

		private void header_MouseMove(object sender, MouseEventArgs e)
		{
			// Subtracting the stored Size from the cursor point keeps the grab offset: a cursor at
			// (500,300) with offset (40,10) moves the form to (460,290).
			if (_mouseGrabOffset.HasValue && (sender as Control).Name == "header")
				Location = Cursor.Position - _mouseGrabOffset.Value;
		}

		private void header_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && (sender as Control).Name == "header")
			{
				_mouseGrabOffset = null;
			}
		}
		#endregion

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (keyData == Keys.Escape)
			{
				this.DialogResult = DialogResult.Cancel;
				Close();
			}
			else if (keyData == Keys.F1)
			{
				Intercom.Components.FileAssoc.OpenPdfDoc(this);
			}
			// Escape and F1 are still passed on to the base handler after being handled here.
			return base.ProcessCmdKey(ref msg, keyData);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Text, layout and positions come from the form's resources. The three buttons share the
		/// same frame images, and the wave view starts at 8000 samples per second and 30 seconds in
		/// view.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IntercomAudioForm));
			this.label1 = new Label();
			this.conversionLbl = new Label();
			this.statusLbl = new Label();
			this.btPlay = new XCtrls_i.BitmapButton();
			this.btReady = new XCtrls_i.BitmapButton();
			this.btSave = new XCtrls_i.BitmapButton();
			this.waveView = new WaveView();
			this.header = new FormHeader();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.ForeColor = SystemColors.Control;
			this.label1.Name = "label1";
			// 
			// conversionLbl
			// 
			resources.ApplyResources(this.conversionLbl, "conversionLbl");
			this.conversionLbl.ForeColor = SystemColors.Control;
			this.conversionLbl.Name = "conversionLbl";
			// 
			// statusLbl
			// 
			resources.ApplyResources(this.statusLbl, "statusLbl");
			this.statusLbl.ForeColor = SystemColors.Control;
			this.statusLbl.Name = "statusLbl";
			// 
			// btPlay
			// 
			resources.ApplyResources(this.btPlay, "btPlay");
			this.btPlay.AutoUnclampOnTimeout = true;
			this.btPlay.BackColor = Color.FromArgb(45, 45, 45);
			this.btPlay.BackgroundDisplayed = true;
			this.btPlay.BorderColor = Color.Transparent;
			this.btPlay.BorderDisplayed = false;
			this.btPlay.ClampDelay = 0;
			this.btPlay.FlatAppearance.BorderSize = 0;
			this.btPlay.FocusRectangleEnabled = false;
			this.btPlay.ForeColor = SystemColors.ControlLightLight;
			this.btPlay.ImageBorderColor = Color.Transparent;
			this.btPlay.ImageBorderEnabled = false;
			this.btPlay.ImageClampedMouseOver = null;
			this.btPlay.ImageDropShadow = false;
			this.btPlay.ImageFocused = null;
			this.btPlay.ImageInactive = null;
			this.btPlay.ImageMouseOver = Peldatro.Intercom.Properties.Resources.FrameHorisontalOver;
			this.btPlay.ImageNormal = Peldatro.Intercom.Properties.Resources.FrameHorisontalNormal;
			this.btPlay.ImagePressed = Peldatro.Intercom.Properties.Resources.FrameHorisontalPressed;
			this.btPlay.InnerBorderColor = Color.Transparent;
			this.btPlay.InnerBorderColor_Focus = Color.Transparent;
			this.btPlay.InnerBorderColor_MouseOver = Color.Transparent;
			this.btPlay.InnerBorderEnabled = false;
			this.btPlay.Name = "btPlay";
			this.btPlay.OffsetPressedContent = false;
			this.btPlay.StretchImage = true;
			this.btPlay.TextDropShadow = true;
			this.btPlay.UseVisualStyleBackColor = false;
			this.btPlay.Click += new EventHandler(this.btPlay_Click);
			// 
			// btReady
			// 
			resources.ApplyResources(this.btReady, "btReady");
			this.btReady.AutoUnclampOnTimeout = true;
			this.btReady.BackColor = Color.FromArgb(45, 45, 45);
			this.btReady.BackgroundDisplayed = true;
			this.btReady.BorderColor = Color.Transparent;
			this.btReady.BorderDisplayed = false;
			this.btReady.ClampDelay = 0;
			this.btReady.FlatAppearance.BorderSize = 0;
			this.btReady.FocusRectangleEnabled = false;
			this.btReady.ForeColor = SystemColors.ControlLightLight;
			this.btReady.ImageBorderColor = Color.Transparent;
			this.btReady.ImageBorderEnabled = false;
			this.btReady.ImageClampedMouseOver = null;
			this.btReady.ImageDropShadow = false;
			this.btReady.ImageFocused = null;
			this.btReady.ImageInactive = null;
			this.btReady.ImageMouseOver = Peldatro.Intercom.Properties.Resources.FrameHorisontalOver;
			this.btReady.ImageNormal = Peldatro.Intercom.Properties.Resources.FrameHorisontalNormal;
			this.btReady.ImagePressed = Peldatro.Intercom.Properties.Resources.FrameHorisontalPressed;
			this.btReady.InnerBorderColor = Color.Transparent;
			this.btReady.InnerBorderColor_Focus = Color.Transparent;
			this.btReady.InnerBorderColor_MouseOver = Color.Transparent;
			this.btReady.InnerBorderEnabled = false;
			this.btReady.Name = "btReady";
			this.btReady.OffsetPressedContent = false;
			this.btReady.StretchImage = true;
			this.btReady.TextDropShadow = true;
			this.btReady.UseVisualStyleBackColor = false;
			this.btReady.Click += new EventHandler(this.btReady_Click);
			// 
			// btSave
			// 
			resources.ApplyResources(this.btSave, "btSave");
			this.btSave.AutoUnclampOnTimeout = true;
			this.btSave.BackColor = Color.FromArgb(45, 45, 45);
			this.btSave.BackgroundDisplayed = true;
			this.btSave.BorderColor = Color.Transparent;
			this.btSave.BorderDisplayed = false;
			this.btSave.ClampDelay = 0;
			this.btSave.FlatAppearance.BorderSize = 0;
			this.btSave.FocusRectangleEnabled = false;
			this.btSave.ForeColor = SystemColors.ControlLightLight;
			this.btSave.ImageBorderColor = Color.Transparent;
			this.btSave.ImageBorderEnabled = false;
			this.btSave.ImageClampedMouseOver = null;
			this.btSave.ImageDropShadow = false;
			this.btSave.ImageFocused = null;
			this.btSave.ImageInactive = null;
			this.btSave.ImageMouseOver = Peldatro.Intercom.Properties.Resources.FrameHorisontalOver;
			this.btSave.ImageNormal = Peldatro.Intercom.Properties.Resources.FrameHorisontalNormal;
			this.btSave.ImagePressed = Peldatro.Intercom.Properties.Resources.FrameHorisontalPressed;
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
			// waveView
			// 
			resources.ApplyResources(this.waveView, "waveView");
			this.waveView.BytesPerSample = 1;
			this.waveView.MaxAudioSize = 102400;
			this.waveView.Name = "waveView";
			this.waveView.SamplesPerSecond = 8000;
			this.waveView.SecondsInView = 30;
			// 
			// header
			// 
			resources.ApplyResources(this.header, "header");
			this.header.BackColor = Color.FromArgb(81, 81, 81);
			this.header.BtCloseVisible = true;
			this.header.BtMaximizeVisible = false;
			this.header.BtMinimizeVisible = false;
			this.header.DisableMove = false;
			this.header.IconMouseOver = null;
			this.header.IconMousePressed = null;
			this.header.IconNormal = Peldatro.Intercom.Properties.Resources.SettingsNormal;
			this.header.Name = "header";
			this.header.Parent = null;
			this.header.Close += new EventHandler(this.header_Close);
			this.header.MouseDown += new MouseEventHandler(this.header_MouseDown);
			this.header.MouseUp += new MouseEventHandler(this.header_MouseUp);
			this.header.MouseMove += new MouseEventHandler(this.header_MouseMove);
			// 
			// IntercomAudioForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.FromArgb(45, 45, 45);
			this.Controls.Add(this.btSave);
			this.Controls.Add(this.btReady);
			this.Controls.Add(this.btPlay);
			this.Controls.Add(this.waveView);
			this.Controls.Add(this.statusLbl);
			this.Controls.Add(this.conversionLbl);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.header);
			this.DoubleBuffered = true;
			this.ForeColor = Color.FromArgb(45, 45, 45);
			this.FormBorderStyle = FormBorderStyle.None;
			this.Name = "IntercomAudioForm";
			this.FormClosing += new FormClosingEventHandler(this.IntercomAudioForm_FormClosing);
			this.Load += new EventHandler(this.IntercomAudioForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
