/*
 * Draws a resizable digital clock control that shows the time as hh:mm:ss, the date as dd.MM.yy,
 * or both, with an optional day-name label. Each symbol is a Character paired by index with a
 * Rectangle in a parallel list. The Init methods fill the value lists, the Calculate methods fill
 * the rectangle lists from the control's size, and Clock_Paint draws each pair. A one-second
 * System.Timers.Timer replaces changed digits, re-reads the day name, toggles the colon state and
 * invalidates the control. Resizing keeps a 15:6.6 aspect ratio and rebuilds the layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Threading;

namespace DigitalClock
{
	public class Clock : UserControl
	{
        /// <summary>
        /// Also checks LicenseManager.UsageMode because DesignMode is still false while the
        /// designer is constructing the control.
        /// </summary>
        protected bool IsDesignMode
        {
            get
            {
                if (this.DesignMode)
                {
                    return true;
                }

                return (LicenseManager.UsageMode == LicenseUsageMode.Designtime);
            }
        }

		#region Задаваемые параметры
        private DisplayMode displayMode = DisplayMode.TimeWithDate;
        [Browsable(true)]
        [DefaultValue(DisplayMode.TimeWithDate)]
        [Description("Определяет режим отображения часов. Только время, только дата, время и дата.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public DisplayMode DisplayMode
        {
            get { return displayMode; }
            set
            {
                displayMode = value;
                // Modes that show the time rebuild the time digits; date only drops them. The date
                // digits are left as they are.
                if (value == DisplayMode.OnlyTime || value == DisplayMode.TimeWithDate)
                {
                    InitTime();
                }
                else
                {
                    lock (timeValues)
                    {
                        timeValues.Clear();
                        colonValues.Clear();
                    }
                }
                // Relayout for the new mode; this also refills the rectangle lists that InitTime
                // emptied, so the paint indices line up again.
                CalculateRectangles();
            }
        }

        /// <summary>
        /// Read only by CalculateRectangles in TimeWithDate mode, where true puts the date row
        /// above the time row; the setter does not relayout, so a change shows at the next resize
        /// or DisplayMode change.
        /// </summary>
        private bool inverseDateTimePosition = false;
        [Browsable(true)]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public bool InverseDateTimePosition
        {
            get { return inverseDateTimePosition; }
            set { inverseDateTimePosition = value; }
        }

        private bool displayDigitBackGround = true;
        [Browsable(true)]
        [DefaultValue(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public bool DisplayDigitBackGround
        {
            get { return displayDigitBackGround; }
            set { displayDigitBackGround = value; }
        }

        /// <summary>
        /// Also read by CalculateDateRectangles, which reserves three digit widths for the label;
        /// the setter does not relayout.
        /// </summary>
        private bool displayDayOfWeek = true;
        [Browsable(true)]
        [DefaultValue(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public bool DisplayDayOfWeek
        {
            get { return displayDayOfWeek; }
            set { displayDayOfWeek = value; }
        }

        private Color digitTimeColor = Color.White;
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Color DigitTimeColor
        {
            get { return digitTimeColor; }
            set { digitTimeColor = value; }
        }

        private Color digitTimeBackColor = Color.Silver;
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Color DigitTimeBackColor
        {
            get { return digitTimeBackColor; }
            set { digitTimeBackColor = value; }
        }

        private Color digitDateColor = Color.White;
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Color DigitDateColor
        {
            get { return digitDateColor; }
            set { digitDateColor = value; }
        }

        private Color digitDateBackColor = Color.Silver;
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Color DigitDateBackColor
        {
            get { return digitDateBackColor; }
            set { digitDateBackColor = value; }
        }

        private Color digitDayOfWeekColor = Color.White;
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Color DigitDayOfWeekColor
        {
            get { return digitDayOfWeekColor; }
            set { digitDayOfWeekColor = value; }
        }

        private Color digitDayOfWeekBackColor = Color.Silver;
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Color DigitDayOfWeekBackColor
        {
            get { return digitDayOfWeekBackColor; }
            set { digitDayOfWeekBackColor = value; }
        }
        #endregion

		/// <summary>
		/// Entry i of each rectangle list is where entry i of the matching value list is drawn, so
		/// each rectangle list must hold at least as many entries as its value list when
		/// Clock_Paint runs.
		/// </summary>
		private List<Rectangle> timeRectangles = new List<Rectangle>();
		private List<Rectangle> dateRectangles = new List<Rectangle>();
		private List<Rectangle> colonRectangles = new List<Rectangle>();
		private List<Rectangle> pointsRectangles = new List<Rectangle>();

		private List<Character> timeValues = new List<Character>();
        private List<Character> dateValues = new List<Character>();
        private List<Character> colonValues = new List<Character>();
        private List<Character> pointsValues = new List<Character>();

		Size lastSize;
        Rectangle dayOfWeekRectangle;
		string dayOfWeekValue = "";
		Font dayOfWeekFont = new Font("Consolas", 8.25f, GraphicsUnit.Point);
		/// <summary>
		/// Flipped on every timer tick; when false, Clock_Paint draws the colons with fore and back
		/// colours swapped, so they change look each second.
		/// </summary>
		bool colonActive = true;
		/// <summary>
		/// Set after a resize so that Clock_Paint repaints the background itself before drawing the
		/// digits; only the solid-colour fill clears it.
		/// </summary>
		bool invalidateBackGround = false;

		System.Timers.Timer invalidateTimer = new System.Timers.Timer();

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// displayMode starts as TimeWithDate, so this branch fills all value lists on every
		/// construction; the day name must exist before layout because CalculateDateOfWeekFont
		/// measures it.
		/// </summary>
		public Clock()
		{
            if (displayMode == DisplayMode.TimeWithDate)
			{
				InitTime();
				InitDate();
                InitDayOfWeek();
			}
			// InitializeComponent sets the designed size before attaching the SizeChanged handler,
			// so the explicit call below does the first aspect fit and layout.
			lastSize = this.Size;
			InitializeComponent();
			Clock_SizeChanged(this, EventArgs.Empty);
			StartTimer();
		}

		/// <summary>
		/// Keeps width:height at 15:6.6. If only one side changed, the other is derived from it,
		/// e.g. a new height of 66 with an unchanged width gives a width of 66 / 6.6 * 15 = 150. If
		/// both sides changed, whichever side is too large for the ratio is reduced. Heights below
		/// 33 reset the size to 75 x 33.
		/// </summary>
		private void Clock_SizeChanged(object sender, EventArgs e)
		{
			#region Перерасчет размера под пропорции
			double width1x = 15;
			double height1x = 6.6;

			if (lastSize.Width == this.Size.Width || lastSize.Height == this.Size.Height)
			{
				if (lastSize.Width == this.Size.Width)
				{
					this.Width = (int)Math.Round((float)this.Height / height1x * width1x, 0);
				}
				else
				{
					this.Height = (int)Math.Round((float)this.Width / width1x * height1x, 0);
				}
			}
            else if ((float)this.Height < Math.Round((float)this.Width / width1x * height1x, 0))
			{
				this.Width = (int)Math.Round((float)this.Height / height1x * width1x, 0);
			}
			else
			{
				this.Height = (int)Math.Round((float)this.Width / width1x * height1x, 0);
			}

			if (this.Height < height1x * 5)
			{
                this.Size = new Size((int)Math.Round(width1x * 5, 0), (int)Math.Round(height1x * 5, 0));
			}
			#endregion

			lastSize = this.Size;

			CalculateRectangles();

			invalidateBackGround = true;
			this.Invalidate();
		}
		/// <summary>
		/// Draws BackgroundImage stretched over the client area, or fills it with BackColor. The
		/// early return leaves invalidateBackGround set, so with an image Clock_Paint redraws it on
		/// every paint.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e);

			if (BackgroundImage != null)
			{
				e.Graphics.DrawImage(BackgroundImage, this.ClientRectangle);
				return;
			}
			else
			{
				using (SolidBrush backGround = new SolidBrush(BackColor))
				{
					e.Graphics.FillRectangle(backGround, this.ClientRectangle);
				}
			}
			invalidateBackGround = false;
		}

		/// <summary>
		/// Draws the optional background, the time digits, the colons, the date digits and the
		/// points, then the day name as text at the top-left of dayOfWeekRectangle. Antialiasing is
		/// on only for this drawing.
		/// </summary>
		private void Clock_Paint(object sender, PaintEventArgs e)
		{
            if (invalidateBackGround)
            {
                this.OnPaintBackground(e);
            }
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            
            for (int i = 0; i < timeValues.Count; i++)
            {
            	timeValues[i].Display(e.Graphics, timeRectangles[i], digitTimeColor, digitTimeBackColor);
            }
            for (int i = 0; i < colonValues.Count; i++)
            {
            	if (colonActive)
            	{
            		colonValues[i].Display(e.Graphics, colonRectangles[i], digitTimeColor, digitTimeBackColor);
            	}
            	else
            	{
            		colonValues[i].Display(e.Graphics, colonRectangles[i], digitTimeBackColor, digitTimeColor);
            	}
            }
            for (int i = 0; i < dateValues.Count; i++)
            {
            	dateValues[i].Display(e.Graphics, dateRectangles[i], digitDateColor, digitDateBackColor);
            }
            for (int i = 0; i < pointsValues.Count; i++)
            {
            	pointsValues[i].Display(e.Graphics, pointsRectangles[i], digitDateColor, digitDateColor);
            }

            if (displayDayOfWeek)
            {
                using (SolidBrush dayOfWeekBrush = new SolidBrush(this.digitDayOfWeekColor))
                {
                    e.Graphics.DrawString(dayOfWeekValue, dayOfWeekFont, dayOfWeekBrush, new PointF(dayOfWeekRectangle.X, dayOfWeekRectangle.Y));
                }
            }

            e.Graphics.SmoothingMode = SmoothingMode.Default;
		}
		/// <summary>
		/// With a Fixed3D border, the area is inset by 2 pixels plus Padding; otherwise the whole
		/// client area is used. In TimeWithDate mode a 2-pixel gap splits the rows 55/45; for a
		/// height of 88, the time row gets (88 - 2) * 0.55 = 47 pixels and the date row 38. The
		/// date row takes the X and width of the extent that CalculateTimeRectangles returns, so it
		/// lines up under the time digits.
		/// </summary>
		private void CalculateRectangles()
		{
			Rectangle timeRect, dateRect;
			Rectangle destRectangle = this.ClientRectangle;

            if (this.BorderStyle == BorderStyle.Fixed3D)
            {
                destRectangle = new Rectangle(this.ClientRectangle.X + 2 + this.Padding.Left, this.ClientRectangle.Y + 2 + this.Padding.Top, this.ClientRectangle.Width - 4 - this.Padding.Left - this.Padding.Right, this.ClientRectangle.Height - 4 - this.Padding.Top - this.Padding.Bottom);
            }

			#region Отображение часов в одном из трех режимов
            switch (this.displayMode)
            {
                case DisplayMode.OnlyTime:
                    timeRect = new Rectangle(destRectangle.X, destRectangle.Y, destRectangle.Width, destRectangle.Height);
                    CalculateTimeRectangles(timeRect);
                    break;
                case DisplayMode.OnlyDate:
					dateRect = new Rectangle(destRectangle.X, destRectangle.Y, destRectangle.Width, destRectangle.Height);
                    CalculateDateRectangles(dateRect);
                    break;
                case DisplayMode.TimeWithDate:
                    int split = 2;
                    double timeShare = 0.55;
                    double dateShare = 0.45;

                    if (!inverseDateTimePosition)
                    {
                        timeRect = new Rectangle(destRectangle.X, destRectangle.Y, destRectangle.Width, (int)((destRectangle.Height - split) * timeShare));
                    }
                    else
                    {
                        timeRect = new Rectangle(destRectangle.X, destRectangle.Y + (int)Math.Round(this.Height * dateShare, 0) + split, destRectangle.Width, (int)((destRectangle.Height - split) * timeShare));
                    }
                    timeRect = CalculateTimeRectangles(timeRect);
                    if (!inverseDateTimePosition)
                    {
                        dateRect = new Rectangle(timeRect.X, destRectangle.Y + (int)Math.Round(destRectangle.Height * timeShare, 0) + split, timeRect.Width, (int)((destRectangle.Height - split) * dateShare));
                    }
                    else
                    {
                        dateRect = new Rectangle(timeRect.X, destRectangle.Y, timeRect.Width, (int)((destRectangle.Height - split) * dateShare));
                    }
                    CalculateDateRectangles(dateRect);
                    break;
            }
			#endregion
		}

		/// <summary>
		/// Lays hh:mm:ss in a row 9.6 digit widths wide. Digits start at 0, 1.4, 3.4, 4.8, 6.8 and
		/// 8.2 widths, colons one fifth of a width wide sit at 2.9 and 6.3, and digits are 1.8
		/// times as tall as wide. A 192 x 60 area gives 20 x 36 digits, indented 4 pixels and
		/// centred vertically at Y + 12.
		/// </summary>
		private Rectangle CalculateTimeRectangles(Rectangle destRectangle)
		{
			timeRectangles.Clear();
			colonRectangles.Clear();

			double rowWidthInDigits = 9.6;
			double digitHeightRatio = 1.8;
			int pWidth = (int)Math.Round((double)destRectangle.Width / rowWidthInDigits, 0);

            int pHeight = (int)Math.Round(pWidth * digitHeightRatio, 0);

			int startX = destRectangle.Location.X;
			int startY = destRectangle.Location.Y;

			// If the digits are too tall to fit between margins of one fifth of a digit width, the
			// height becomes the limit and the row is centred horizontally. For 192 x 40, the
			// height is 32, the width round(17.8) = 18 and the row is shifted right by 10 and down
			// by 4.
			if (pHeight > destRectangle.Height - 2 * (int)Math.Round(pWidth / 5.0, 0))
			{
				pHeight = destRectangle.Height - 2 * (int)Math.Round(pWidth / 5.0, 0);
                pWidth = (int)Math.Round(pHeight / digitHeightRatio, 0);

                startX += (int)Math.Round((double)(destRectangle.Width - pWidth * rowWidthInDigits) / 2, 0);
				startY += (int)Math.Round(pWidth / 5.0, 0);
			}
			else
			{
				startX += (int)Math.Round(pWidth / 5.0, 0);
				startY += (int)Math.Round((double)(destRectangle.Height - pHeight) / 2, 0);
			}

			timeRectangles.Add(new Rectangle(startX, startY, pWidth, pHeight));
			timeRectangles.Add(new Rectangle((int)Math.Round(startX + pWidth * 1.4, 0), startY, pWidth, pHeight));
            timeRectangles.Add(new Rectangle((int)Math.Round(startX + pWidth * 3.4, 0), startY, pWidth, pHeight));
            timeRectangles.Add(new Rectangle((int)Math.Round(startX + pWidth * 4.8, 0), startY, pWidth, pHeight));
            timeRectangles.Add(new Rectangle((int)Math.Round(startX + pWidth * 6.8, 0), startY, pWidth, pHeight));
            timeRectangles.Add(new Rectangle((int)Math.Round(startX + pWidth * 8.2, 0), startY, pWidth, pHeight));

            colonRectangles.Add(new Rectangle((int)Math.Round(startX + pWidth * 2.9, 0), startY, (int)Math.Round(pWidth / 5.0, 0), pHeight));
            colonRectangles.Add(new Rectangle((int)Math.Round(startX + pWidth * 6.3, 0), startY, (int)Math.Round(pWidth / 5.0, 0), pHeight));
			// The returned extent starts two margins left of the first digit and is ten digit
			// widths wide; CalculateRectangles reads only its X and Width.
			return new Rectangle(startX - 2 * (int)Math.Round(pWidth / 5.0, 0), 0, (int)Math.Round(pWidth * 10.0, 0), pHeight);
		}
		/// <summary>
		/// Uses the same grid as the time row, with three extra widths reserved on the left for the
		/// day name (12.6 in all). The digit width is truncated, and horizontal centring applies in
		/// both branches.
		/// </summary>
		private void CalculateDateRectangles(Rectangle destRectangle)
		{
			dateRectangles.Clear();
			pointsRectangles.Clear();

            double rowWidthInDigits = 9.6;
			double digitHeightRatio = 1.8;
			if (displayDayOfWeek)
			{
				rowWidthInDigits += 3;
			}

			int pWidth = (int)(destRectangle.Width / rowWidthInDigits);
			int pHeight = (int)Math.Round(pWidth * digitHeightRatio, 0);

			int startX = destRectangle.Location.X;
			int startY = destRectangle.Location.Y;

			if (pHeight > destRectangle.Height - 2 * (int)Math.Round(pWidth / 5.0, 0))
			{
				pHeight = destRectangle.Height - 2 * (int)Math.Round(pWidth / 5.0, 0);
				pWidth = (int)Math.Round(pHeight / digitHeightRatio, 0);

				startY += (int)Math.Round(pWidth / 5.0, 0);
			}
			else
			{
				startX += (int)Math.Round(pWidth / 5.0, 0);
				startY += (int)Math.Round((double)(destRectangle.Height - pHeight) / 2, 0);
			}

			startX += (int)Math.Round((double)(destRectangle.Width - pWidth * rowWidthInDigits) / 2, 0);

			// The day name gets two digit widths at the area's left edge, lowered by two margins,
			// and the digits move three widths right past it.
			if (displayDayOfWeek)
			{
                dayOfWeekRectangle = new Rectangle(destRectangle.Location.X, destRectangle.Location.Y + 2 * (int)Math.Round(pWidth / 5.0, 0), (int)Math.Round(pWidth * 2.0, 0), pHeight);
                CalculateDateOfWeekFont();
				startX += pWidth * 3;
			}

			dateRectangles.Add(new Rectangle(startX, startY, pWidth, pHeight));
            dateRectangles.Add(new Rectangle((int)Math.Round(startX + pWidth * 1.4, 0), startY, pWidth, pHeight));
            dateRectangles.Add(new Rectangle((int)Math.Round(startX + pWidth * 3.4, 0), startY, pWidth, pHeight));
            dateRectangles.Add(new Rectangle((int)Math.Round(startX + pWidth * 4.8, 0), startY, pWidth, pHeight));
            dateRectangles.Add(new Rectangle((int)Math.Round(startX + pWidth * 6.8, 0), startY, pWidth, pHeight));
            dateRectangles.Add(new Rectangle((int)Math.Round(startX + pWidth * 8.2, 0), startY, pWidth, pHeight));

            pointsRectangles.Add(new Rectangle((int)Math.Round(startX + pWidth * 2.9, 0), startY, (int)Math.Round(pWidth / 5.0, 0), pHeight));
            pointsRectangles.Add(new Rectangle((int)Math.Round(startX + pWidth * 6.3, 0), startY, (int)Math.Round(pWidth / 5.0, 0), pHeight));
		}
        /// <summary>
        /// Tries sizes from 5 upward in steps of 0.5 and keeps the first size at which the measured
        /// day name exceeds 1.5 times the rectangle's width or height; if no size below 500 does,
        /// the font stays unchanged. Reading this.Handle creates the window handle if there is none
        /// yet.
        /// </summary>
        private void CalculateDateOfWeekFont()
        {
            using (Graphics gr = Graphics.FromHwnd(this.Handle))
            {
                for (float i = 5f; i < 500f; i += 0.5f)
                {
                    SizeF vSize;
                    using (Font testFont = new Font(dayOfWeekFont.Name, i, dayOfWeekFont.Unit))
                    {
                        vSize = gr.MeasureString(dayOfWeekValue, testFont);
                    }

                    if ((vSize.Width) > (dayOfWeekRectangle.Width * 1.5) || (vSize.Height) > (dayOfWeekRectangle.Height * 1.5))
                    {
                        Font oldFont = dayOfWeekFont;
                        dayOfWeekFont = new Font(dayOfWeekFont.Name, i, dayOfWeekFont.Unit);
                        oldFont.Dispose();
                        return;
                    }
                }
            }
        }

		#region Таймер
		private void StartTimer()
		{
			invalidateTimer.Interval = 1000;
			invalidateTimer.Elapsed += new System.Timers.ElapsedEventHandler(invalidateTimer_Elapsed);
			invalidateTimer.Start();
		}
		/// <summary>
		/// Runs on a thread-pool thread, since no SynchronizingObject is set. It takes one
		/// ParseTime snapshot, with the time at indices 0–5 and the date at 6–11, and replaces only
		/// the digits that changed. The Count &gt; i checks skip empty lists, such as the time
		/// digits in OnlyDate mode.
		/// </summary>
		private void invalidateTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			int[] timeArray = ParseTime(DateTime.Now);
            lock (timeValues)
            {
                for (int i = 0; i < 6; i++)
                {
                    if (timeValues.Count > i && timeValues[i].IntRepresentation != timeArray[i])
                    {
                        timeValues[i] = Character.CreateFromInt(timeArray[i]);
                    }
                }
            }
            lock (dateValues)
            {
                for (int i = 0; i < 6; i++)
                {
                    if (dateValues.Count > i && dateValues[i].IntRepresentation != timeArray[i + 6])
                    {
                        dateValues[i] = Character.CreateFromInt(timeArray[i + 6]);
                    }
                }
            }
            InitDayOfWeek();

			colonActive = !colonActive;
			this.Invalidate();
		}
		#endregion

        /// <summary>
        /// Also empties the time and colon rectangle lists, so CalculateRectangles must run before
        /// the next paint.
        /// </summary>
        private void InitTime()
        {
            lock (timeValues)
            {
                timeValues.Clear();
                colonValues.Clear();
                timeRectangles.Clear();
                colonRectangles.Clear();

                int[] timeArray = ParseTime(DateTime.Now);
                for (int i = 0; i < 6; i++)
                {
                    timeValues.Add(Character.CreateFromInt(timeArray[i]));
                }
                colonValues.Add(Character.Colon);
                colonValues.Add(Character.Colon);
            }
        }
        private void InitDate()
        {
            lock (dateValues)
            {
                dateValues.Clear();
                dateRectangles.Clear();
                pointsValues.Clear();
                pointsRectangles.Clear();

                int[] timeArray = ParseTime(DateTime.Now);
                for (int i = 6; i < 12; i++)
                {
                    dateValues.Add(Character.CreateFromInt(timeArray[i]));
                }
                pointsValues.Add(Character.Point);
                pointsValues.Add(Character.Point);
            }
        }
        /// <summary>
        /// When DefaultThreadCurrentCulture is unset it is null, and the thread's current culture
        /// formats the "ddd" name.
        /// </summary>
        private void InitDayOfWeek()
        {
        	dayOfWeekValue = DateTime.Now.ToString("ddd",
        	                                       System.Globalization.CultureInfo.DefaultThreadCurrentCulture);
        }

		/// <summary>
		/// Returns 13 ints: the tens and units of the hour, minute, second, day, month and year
		/// minus 2000, then DayOfWeek. For 14:05:09 the first six are 1, 4, 0, 5, 0, 9. Years
		/// outside 2000–2099 do not split into two single digits.
		/// </summary>
		private int[] ParseTime(DateTime inTime)
		{
			int[] result = {
				inTime.Hour  / 10, inTime.Hour   % 10,
				inTime.Minute/ 10, inTime.Minute % 10,
				inTime.Second/ 10, inTime.Second % 10,
				inTime.Day   / 10, inTime.Day    % 10,
				inTime.Month / 10, inTime.Month  % 10,
				0, 0, 0 };
			int years = inTime.Year - 2000;
			result[10] = years / 10;
			result[11] = years % 10;
            result[12] = (int)inTime.DayOfWeek;

			return result;
		}

        #region IDisposable
        /// <summary>
        /// The one-second timer is not held in components, so it is stopped and disposed
        /// separately.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                invalidateTimer.Stop();
                invalidateTimer.Dispose();
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Clock
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.DoubleBuffered = true;
            this.Name = "Clock";
            this.Size = new System.Drawing.Size(150, 86);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.Clock_Paint);
            this.SizeChanged += new System.EventHandler(this.Clock_SizeChanged);
            this.ResumeLayout(false);

        }
		#endregion
	}
}
