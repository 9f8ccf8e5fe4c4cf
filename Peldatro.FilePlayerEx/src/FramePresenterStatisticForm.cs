/*
 * A small always-on-top window polls a FramePresenter from a timer and shows incoming, decoded and
 * displayed frame totals, their change over each cycle, dropped-frame counts and two playback
 * clocks. Show(FramePresenter, Rectangle) must run first, because each tick does nothing until a
 * presenter is stored. Totals and differences refresh once per cycle of ticks, while both clocks
 * update on every tick. The previous totals are kept between refreshes so that each difference
 * covers exactly one cycle.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Peldatro.FilePlayerEx
{
	/// <summary>
	/// Форма статистики по декодированным видео-кадрам.
	/// </summary>
	public class FramePresenterStatisticForm : Form
	{
		//------------------------------------------------------------------------------------------------

		#region Private Variables

		private FramePresenter framePresenter;
		private System.ComponentModel.IContainer components;
		private GroupBox groupBox;
		private Button btnClose;
		private Timer timer;

		/// <summary>
		/// Totals read at the last refresh; the next refresh subtracts them from the current totals
		/// to get the per-cycle figures.
		/// </summary>
		private int incomingVideoFrameTotalPrev;
		private int decodedVideoFrameTotalPrev;
		private int displayedFrameTotalPrev;
		/// <summary>
		/// Ticks since the last refresh; the totals are only read and shown when this is zero.
		/// </summary>
		private int tickCount;
		private Label lblIncomingFrameAvg;
		private Label label3;
		private Label lblIncomingFrameTotal;
		private Label label1;
		private Label lblAbsolutePresentationTime;
		private Label label13;
		private Label lblRelativePresentationTime;
		private Label label11;
		private Label lblRemoveIncomingFrameTotal;
		private Label label9;
		private Label lblDisplayedFrameAvg;
		private Label label5;
		private Label lblDisplayedFrameTotal;
		private Label label7;
		private Label lblDecodedFrameAvg;
		private Label label4;
		private Label lblDecodedFrameTotal;
		private Label label8;
		private Label lblRemoveDecodedFrameTotal;
		private Label label6;

		#endregion

		//------------------------------------------------------------------------------------------------

		#region Constructors

		/// <summary>
		/// Конструктор класса.
		/// </summary>
		public FramePresenterStatisticForm()
		{
			InitializeComponent();
			Icon = OEMResources.Items.FormIcon;
		}
		#endregion

		//------------------------------------------------------------------------------------------------

		#region Public Methods

		/// <summary>
		/// Отображить диалоговое окно.
		/// </summary>
		/// <param name="framePresenter">Ссылка на объект <see cref="FramePresenter">FramePresenter</see>.</param>
		/// <param name="parentBounds">Прямоугольник родительского окна.</param>
		public void Show(FramePresenter framePresenter, Rectangle parentBounds)
		{
			// Stored for timer_Tick, which skips all work while this is null.
			this.framePresenter = framePresenter;

			// Centres the form on parentBounds, e.g. a parent at X=100 that is 800 wide and a form
			// 300 wide give X = 100 + (800 - 300) / 2 = 350.
			Location = new Point(
				parentBounds.X + (parentBounds.Width - Width) / 2,
				parentBounds.Y + (parentBounds.Height - Height) / 2);

			Show();
		}

		#endregion

		//------------------------------------------------------------------------------------------------

		#region Private Methods

		private void btnClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			if (framePresenter != null)
			{
				if (tickCount == 0)
				{
					int inFrameTotal = framePresenter.IncomingVideoFrameTotal;
					int decFrameTotal = framePresenter.VideoDecodingControl.count;
					int disFrameTotal = framePresenter.DisplayedFrameTotal;

					lblIncomingFrameTotal.Text = inFrameTotal.ToString();
					// Math.Max keeps the figure from going negative when a total drops below the
					// stored one, e.g. previous 500 and current 20 show 0 rather than -480.
					lblIncomingFrameAvg.Text = Math.Max(inFrameTotal - incomingVideoFrameTotalPrev, 0).ToString();
					lblRemoveIncomingFrameTotal.Text = framePresenter.IncomingVideoFrameRemoveTotal.ToString();

					lblDecodedFrameTotal.Text = decFrameTotal.ToString();
					lblDecodedFrameAvg.Text = Math.Max(decFrameTotal - decodedVideoFrameTotalPrev, 0).ToString();
					lblRemoveDecodedFrameTotal.Text = framePresenter.VideoDecodingControl.decodedVideoFrameRemoveTotal.ToString();

					lblDisplayedFrameTotal.Text = disFrameTotal.ToString();
					lblDisplayedFrameAvg.Text = Math.Max(disFrameTotal - displayedFrameTotalPrev, 0).ToString();

					incomingVideoFrameTotalPrev = inFrameTotal;
					decodedVideoFrameTotalPrev = decFrameTotal;
					displayedFrameTotalPrev = disFrameTotal;
				}

				//------------------------------------------------------------------------------------------------
				//
				// Текущее абсолютной время воспроизведения:
				//
				TimeSpan elapsed = DateTime.Now - framePresenter.AbsoluteInitTime;
				// A negative span, meaning AbsoluteInitTime is later than now, leaves the label
				// unchanged. Adding the span to a default DateTime and formatting it as HH:mm:ss
				// wraps after 24 hours.
				if (elapsed.TotalMilliseconds >= 0)
					lblAbsolutePresentationTime.Text = new DateTime().AddMilliseconds(elapsed.TotalMilliseconds).ToString("HH:mm:ss");

				//------------------------------------------------------------------------------------------------
				//
				// Текущее относительное время воспроизведения:
				//
				double ms = framePresenter.CurrentTimeMilliseconds;
				// Zero or negative values leave the last shown time in place.
				if (ms > 0)
					lblRelativePresentationTime.Text = new DateTime().AddMilliseconds(ms).ToString("HH:mm:ss");

				//------------------------------------------------------------------------------------------------
				//
				// Подсчет тиковых интервалов:
				//
				tickCount++;

				// InitializeComponent sets no Interval, so the Windows Forms default of 100 ms
				// applies; 1000 / 100 = 10, so the totals refresh on every tenth tick, about once
				// per second.
				if (tickCount == 1000 / ((Timer) sender).Interval)
					tickCount = 0;
			}
		}

		#endregion

		//------------------------------------------------------------------------------------------------

		#region Windows Form Designer generated code

		/// <summary>
		/// Освобождение ресурсов, испольнованных элементом управления.
		/// </summary>
		/// <param name="disposing">Истина - если управляемые ресурсы должны быть освобождены; иначе - ложь.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Метод установки параметров класса <see cref="FramePresenterStatisticForm">FramePresenterStatisticForm</see>.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FramePresenterStatisticForm));
			this.groupBox = new System.Windows.Forms.GroupBox();
			this.lblRemoveDecodedFrameTotal = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.lblDecodedFrameAvg = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.lblDecodedFrameTotal = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.lblAbsolutePresentationTime = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.lblRelativePresentationTime = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.lblRemoveIncomingFrameTotal = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.lblDisplayedFrameAvg = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.lblDisplayedFrameTotal = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.lblIncomingFrameAvg = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.lblIncomingFrameTotal = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.btnClose = new System.Windows.Forms.Button();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.groupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox
			// 
			resources.ApplyResources(this.groupBox, "groupBox");
			this.groupBox.Controls.Add(this.lblRemoveDecodedFrameTotal);
			this.groupBox.Controls.Add(this.label6);
			this.groupBox.Controls.Add(this.lblDecodedFrameAvg);
			this.groupBox.Controls.Add(this.label4);
			this.groupBox.Controls.Add(this.lblDecodedFrameTotal);
			this.groupBox.Controls.Add(this.label8);
			this.groupBox.Controls.Add(this.lblAbsolutePresentationTime);
			this.groupBox.Controls.Add(this.label13);
			this.groupBox.Controls.Add(this.lblRelativePresentationTime);
			this.groupBox.Controls.Add(this.label11);
			this.groupBox.Controls.Add(this.lblRemoveIncomingFrameTotal);
			this.groupBox.Controls.Add(this.label9);
			this.groupBox.Controls.Add(this.lblDisplayedFrameAvg);
			this.groupBox.Controls.Add(this.label5);
			this.groupBox.Controls.Add(this.lblDisplayedFrameTotal);
			this.groupBox.Controls.Add(this.label7);
			this.groupBox.Controls.Add(this.lblIncomingFrameAvg);
			this.groupBox.Controls.Add(this.label3);
			this.groupBox.Controls.Add(this.lblIncomingFrameTotal);
			this.groupBox.Controls.Add(this.label1);
			this.groupBox.Name = "groupBox";
			this.groupBox.TabStop = false;
			// 
			// lblRemoveDecodedFrameTotal
			// 
			resources.ApplyResources(this.lblRemoveDecodedFrameTotal, "lblRemoveDecodedFrameTotal");
			this.lblRemoveDecodedFrameTotal.ForeColor = System.Drawing.Color.Blue;
			this.lblRemoveDecodedFrameTotal.Name = "lblRemoveDecodedFrameTotal";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// lblDecodedFrameAvg
			// 
			resources.ApplyResources(this.lblDecodedFrameAvg, "lblDecodedFrameAvg");
			this.lblDecodedFrameAvg.ForeColor = System.Drawing.Color.Blue;
			this.lblDecodedFrameAvg.Name = "lblDecodedFrameAvg";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// lblDecodedFrameTotal
			// 
			resources.ApplyResources(this.lblDecodedFrameTotal, "lblDecodedFrameTotal");
			this.lblDecodedFrameTotal.ForeColor = System.Drawing.Color.Blue;
			this.lblDecodedFrameTotal.Name = "lblDecodedFrameTotal";
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// lblAbsolutePresentationTime
			// 
			resources.ApplyResources(this.lblAbsolutePresentationTime, "lblAbsolutePresentationTime");
			this.lblAbsolutePresentationTime.ForeColor = System.Drawing.Color.Blue;
			this.lblAbsolutePresentationTime.Name = "lblAbsolutePresentationTime";
			// 
			// label13
			// 
			resources.ApplyResources(this.label13, "label13");
			this.label13.Name = "label13";
			// 
			// lblRelativePresentationTime
			// 
			resources.ApplyResources(this.lblRelativePresentationTime, "lblRelativePresentationTime");
			this.lblRelativePresentationTime.ForeColor = System.Drawing.Color.Blue;
			this.lblRelativePresentationTime.Name = "lblRelativePresentationTime";
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.Name = "label11";
			// 
			// lblRemoveIncomingFrameTotal
			// 
			resources.ApplyResources(this.lblRemoveIncomingFrameTotal, "lblRemoveIncomingFrameTotal");
			this.lblRemoveIncomingFrameTotal.ForeColor = System.Drawing.Color.Blue;
			this.lblRemoveIncomingFrameTotal.Name = "lblRemoveIncomingFrameTotal";
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// lblDisplayedFrameAvg
			// 
			resources.ApplyResources(this.lblDisplayedFrameAvg, "lblDisplayedFrameAvg");
			this.lblDisplayedFrameAvg.ForeColor = System.Drawing.Color.Blue;
			this.lblDisplayedFrameAvg.Name = "lblDisplayedFrameAvg";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// lblDisplayedFrameTotal
			// 
			resources.ApplyResources(this.lblDisplayedFrameTotal, "lblDisplayedFrameTotal");
			this.lblDisplayedFrameTotal.ForeColor = System.Drawing.Color.Blue;
			this.lblDisplayedFrameTotal.Name = "lblDisplayedFrameTotal";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// lblIncomingFrameAvg
			// 
			resources.ApplyResources(this.lblIncomingFrameAvg, "lblIncomingFrameAvg");
			this.lblIncomingFrameAvg.ForeColor = System.Drawing.Color.Blue;
			this.lblIncomingFrameAvg.Name = "lblIncomingFrameAvg";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// lblIncomingFrameTotal
			// 
			resources.ApplyResources(this.lblIncomingFrameTotal, "lblIncomingFrameTotal");
			this.lblIncomingFrameTotal.ForeColor = System.Drawing.Color.Blue;
			this.lblIncomingFrameTotal.Name = "lblIncomingFrameTotal";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// btnClose
			// 
			resources.ApplyResources(this.btnClose, "btnClose");
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Name = "btnClose";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// timer
			// 
			this.timer.Enabled = true;
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// FramePresenterStatisticForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnClose;
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.groupBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FramePresenterStatisticForm";
			this.TopMost = true;
			this.groupBox.ResumeLayout(false);
			this.groupBox.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
