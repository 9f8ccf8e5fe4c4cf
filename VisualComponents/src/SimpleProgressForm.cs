using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace VisualComponents
{
	/// <summary>
	/// Represents a simple progress form with progress bar and settable text.
	/// Progress value is taken from form progress callback -- <see cref="SimpleProgressForm.GetProgressValue"/>.
	/// Always construct this form by using try-using-finally 
	/// with finally-block for closing form: 
	/// this.Close()
	/// Window is centered over parent control. Use DisplayCenterParent() for it.
	/// </summary>
	public class SimpleProgressForm : Form
		{
		/// <summary>
		/// Delegate is used to tell the form that value of progress is needed.
		/// </summary>
		/// <param name="args">Used to send closing form notification.</param>
		/// <returns>Progress value in form of number of percents.</returns>
		public delegate int GetProgressValue(FormClosingEventArgs args);

		/// <summary>
		/// One instance is passed to the callback on every poll. Cancel starts true; the callback
		/// sets it to false to ask the form to tear itself down, and the change carries over to
		/// later polls.
		/// </summary>
		FormClosingEventArgs args = new FormClosingEventArgs(CloseReason.None, true);

		/// <summary>
		/// Forces reading of current value of progress by periodically calling your delegate.
		/// </summary>
		/// <param name="callback">Function that provides current progress value.</param>
		public void RegInputValueCallBack(GetProgressValue callback)
			{
			_ProgressCallback = callback;
			}

		string _ProgressText = "";

		/// <summary>
		/// Sets text shown under progress bar.
		/// </summary>
		public string ProgressText
			{
			get { return _ProgressText; }
			set { _ProgressText = value; ProgressLabel.Text = value; }
			}

		System.Threading.Timer showFormTimer;
		System.Threading.Timer progressTimer;
		GetProgressValue _ProgressCallback;
		readonly object teardownLock = new object();
		bool tornDown;

		/// <summary>
		/// When this many ms pass after Shown, ShowFormTimer_Elapsed stops both timers and disposes
		/// the form. A value of 0 or less creates no such timer.
		/// </summary>
		int _ShowFormTimeout = 5000;

		/// <summary>
		/// Sets timeout for form to appear after creating. If set to 0 form will be raised manually.
		/// </summary>
		public int ShowFormTimeout
			{
			get { return _ShowFormTimeout; }
			set { _ShowFormTimeout = value; }
			}

		int _GetProgressValueInterval = 200;

		/// <summary>
		/// Inverval beetween calls of progress callback -- <see cref="SimpleProgressForm.GetProgressValue"/>.
		/// </summary>
		public int GetProgressValueInterval
			{
			get { return _GetProgressValueInterval; }
			set
				{
				// The check uses the current ShowFormTimeout, so set ShowFormTimeout before this
				// property.
				if (_ShowFormTimeout <= 0 || value < _ShowFormTimeout)
					_GetProgressValueInterval = value; else
					throw new System.ArgumentException("GetProgressValueInterval must be less then ShowFormTimeout value");
				}
			}  

		int _ProgressValue = 0;

		/// <summary>
		/// Sets value of progress bar.
		/// </summary>
		public int ProgressValue
			{
			get { return _ProgressValue; }
			set
				{
				// Values outside 0..100 are ignored, so the bar keeps its last value. For example,
				// a callback returning 101 leaves it unchanged.
				if (value < 0 || value > 100) return;
				StatusProgressBar.Value = value;
				_ProgressValue = value;
				}
			}  

		SynchronizationContext syncContext;
		/// <summary>
		/// Creates and initializes a new instance of form.
		/// </summary>
		/// <param name="FormTimeOut">After which interval will form be raised.</param>
		/// <param name="CallGetProgressValueInterval">After which interval will progress callback be called.</param>
		/// <param name="FillProgressValueCallBack">Callback delegate.</param>
		public SimpleProgressForm(int FormTimeOut, int CallGetProgressValueInterval, GetProgressValue FillProgressValueCallBack)
			{
			InitializeComponent();
			// Captured so timer threads can marshal Dispose back to this thread. Construct the
			// form on the UI thread, because elsewhere Current can be null.
			syncContext = SynchronizationContext.Current;
			Icon = OEMResources.Items.FormIcon;

			// Not validated. Zero or a negative value means the form is never closed by timeout.
			_ShowFormTimeout = FormTimeOut;

			// Unlike the property setter, this is not checked against FormTimeOut.
			if (CallGetProgressValueInterval > 0)
				_GetProgressValueInterval = CallGetProgressValueInterval; else
				throw new System.ArgumentException("CallGetProgressValueInterval must be more than 0");

			if (FillProgressValueCallBack == null)
				throw new System.ArgumentNullException("FillProgressValueCallBack can't be null"); else
				_ProgressCallback = FillProgressValueCallBack;
			}

		/// <summary>
		/// Displays form in the center of parent control.
		/// </summary>
		/// <param name="parent">Parent control.</param>
		public void DisplayCenterParent(Control parent)
			{
			if (parent == null)
				return;

			StartPosition = FormStartPosition.Manual;

			// If the parent is smaller in either dimension, the top-left corners are aligned
			// instead. For a parent of 800x600, the offset is ((800-315)/2, (600-47)/2) = (242,
			// 276).
			if (parent.Width < this.Width || parent.Height < this.Height)
				{
				Location = new Point(parent.Location.X, parent.Location.Y);
				}
			else
				{
				int x = parent.Location.X + (parent.Width - this.Width) / 2;
				int y = parent.Location.Y + (parent.Height - this.Height) / 2;
				Location = new Point(x, y);
				}

			// Shown non-modally. The Shown handler then starts the timers.
			this.Show();
			}

		private void SimpleProgressForm_Shown(object sender, System.EventArgs e) // callback
			{
			// RegInputValueCallBack can set the callback to null after construction. In that case
			// the form closes at once.
			if (_ProgressCallback == null)
				{
				Close();
				return;
				}

			if (ShowFormTimeout > 0)
				showFormTimer = new System.Threading.Timer(ShowFormTimer_Elapsed, null, ShowFormTimeout, ShowFormTimeout);

			// System.Threading.Timer callbacks run on thread-pool threads, not the UI thread.
			progressTimer = new System.Threading.Timer(ProgressTimer_Elapsed, null, GetProgressValueInterval, GetProgressValueInterval);
			Application.DoEvents();
			this.DialogResult = DialogResult.OK;
			}
		private void ProgressTimer_Elapsed(object sender)
			{
			int value = _ProgressCallback(args);
			syncContext.Post(x => { if (!IsDisposed) ProgressValue = value; }, null);
			// A close request from the callback takes the same teardown path as the timeout.
			if (!args.Cancel) ShowFormTimer_Elapsed(null);
			Application.DoEvents();
			}

		/// <summary>
		/// Reached from either timer thread. The empty catch lets a failing Dispose not stop
		/// teardown, and finally clears the field either way.
		/// </summary>
		private void ShowFormTimer_Elapsed(object sender)
			{
			lock (teardownLock)
				{
				if (tornDown) return;
				tornDown = true;
				}
			if (progressTimer != null)
				try
					{
					progressTimer.Dispose();
					}
				catch
					{
					}
				finally
					{
					progressTimer = null;
					}

			if (showFormTimer != null)
				try
					{
					showFormTimer.Dispose();
					}
				catch
					{
					}
				finally
					{
					showFormTimer = null;
					}
			// Send blocks until Dispose has run on the captured context.
			if (this.InvokeRequired)
				this.syncContext.Send(x => this.Dispose(), null);
			else 
				this.Dispose();
			}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
			{
			if (disposing)
				{
				if (components != null)
					components.Dispose();
				}
			base.Dispose(disposing);
			}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
			{
			this.StatusProgressBar = new System.Windows.Forms.ProgressBar();
			this.ProgressLabel = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// StatusProgressBar
			// 
			this.StatusProgressBar.Location = new System.Drawing.Point(-1, 20);
			this.StatusProgressBar.Name = "StatusProgressBar";
			this.StatusProgressBar.Size = new System.Drawing.Size(312, 23);
			this.StatusProgressBar.TabIndex = 0;
			// 
			// ProgressLabel
			// 
			this.ProgressLabel.AutoSize = true;
			this.ProgressLabel.Location = new System.Drawing.Point(2, 3);
			this.ProgressLabel.Name = "ProgressLabel";
			this.ProgressLabel.Size = new System.Drawing.Size(0, 13);
			this.ProgressLabel.TabIndex = 1;
			// 
			// panel1
			// 
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Controls.Add(this.ProgressLabel);
			this.panel1.Controls.Add(this.StatusProgressBar);
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(315, 47);
			this.panel1.TabIndex = 2;
			// 
			// SimpleProgressForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(315, 47);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "SimpleProgressForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "simpleProgress";
			this.Shown += new System.EventHandler(this.SimpleProgressForm_Shown);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);

			}
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ProgressBar StatusProgressBar;
		private System.Windows.Forms.Label ProgressLabel;
		private System.Windows.Forms.Panel panel1;
		}
	}
