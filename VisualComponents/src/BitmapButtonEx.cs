/*
 * A Windows Forms bitmap button that can stay pushed ("clamped") after a click, either for a set
 * time or until it is clicked again, and that paints its own gradient background, borders, text
 * and image. OnClick and the public SwitchClamped choose between MakeClamped and MakeUnclamped
 * from ClampDelay, and a one-shot timer calls MakeUnclamped when a timed clamp expires. Each
 * normal clamp change first raises ClampChanging, whose handlers may cancel it, while
 * ForciblyUnclamped, used on disabling, skips the event. The _isClamped flag and the inherited
 * btnState field together decide what is painted and which image is picked. Most input hooks do
 * nothing while the control is disabled or ClampEnabled is false.
 */
using System;
using XCtrls;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;

namespace VisualComponents
{
	/// <summary>
	/// Summary description for BitmapButtonEx.
	/// </summary>
	public class BitmapButtonEx : BitmapButton
	{
		#region Обработчики событий

		#region ClampChanging

		/// <summary>
		/// Raised before the clamped state changes: Unclamp in the args gives the direction, and
		/// setting Cancel to true keeps the current state.
		/// </summary>
		public event EventHandler<ClampChangingEventArgs> ClampChanging;

		protected void OnClampChanging(ClampChangingEventArgs e)
		{
			// Copying the delegate to a local keeps the null test and the calls on the same
			// invocation list even if a handler is removed meanwhile.
			var handlers = ClampChanging;
			if (handlers != null)
			{
				// Handlers run one by one so that an exception in one is swallowed and the rest
				// still run; all of them share the same args, so a Cancel set early stays visible
				// to later handlers.
				foreach (EventHandler<ClampChangingEventArgs> d in handlers.GetInvocationList())
				{
					try
					{
						d(this, e);
					}
					catch
					{
						//do nothing
					}
				}
			}
		}

		#endregion ClampChanging

		#endregion Обработчики событий

		/// <summary>
		/// When false, clicks, mouse hooks and timer expiry are all ignored, so a timed clamp whose
		/// timer fires in this state stays clamped: the one-shot timer is not restarted.
		/// </summary>
		private bool clampEnabled = true;

		#region Свойства

		/// <summary>
		/// These appearance setters only store the flag and do not call Invalidate, so a change
		/// shows on the next paint.
		/// </summary>
		[Category("Appearance")]
		[Description("Включает градиентную заливку фона")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Browsable(true)]
		public Boolean BackgroundDisplayed
		{
			get { return _BackgroundDisplayed; }
			set { _BackgroundDisplayed = value; }
		}

		[Category("Appearance")]
		[Description("Определяет, требуется ли рисовать рамку вокруг кнопки")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Browsable(true)]
		public Boolean BorderDisplayed
		{
			get { return _BorderDisplayed; }
			set { _BorderDisplayed = value; }
		}

		[Category("Appearance")]
		[Description("Включает рисование внутренней границы кнопки")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Browsable(true)]
		public Boolean InnerBorderEnabled
		{
			get { return _InnerBorderEnabled; }
			set { _InnerBorderEnabled = value; }
		}

		/// <summary>
		/// Used by GetImageMouseOver only while IsClamped; otherwise hover falls back to
		/// ImageMouseOver and then to the normal image.
		/// </summary>
		[Category("Appearance")]
		[Description("Задает изображение для кнопки в Зажатом состоянии, когда над ней находится указатель мыши.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Browsable(true)]
		public Image ImageClampedMouseOver
		{
			get { return _ImageClampedMouseOver; }
			set { _ImageClampedMouseOver = value; }
		}

		/// <summary>
		/// Позволяет оставить кнопку в Зажатом состоянии на заданное время (в мс).
		/// При значении = 0 кнопка ведется себя как обычно.
		/// При значении &lt; 0 кнопка остается зажатой до отжатия.
		/// </summary>
		[Category("Behavior")]
		[Description("Позволяет оставить кнопку в Зажатом состоянии на заданное время (в мс). При значении = 0 кнопка ведется себя как обычно. При значении < 0 кнопка остается зажатой до отжатия.")]
		[RefreshProperties(RefreshProperties.None)]
		[Browsable(true)]
		public int ClampDelay
		{
			get { return _clampDelay; }
			// A zero or positive value also updates a running timer's interval, with the same +1
			// as MakeClamped, while a negative value stops it. MakeClamped sets the interval
			// again on each clamp.
			set
			{
				_clampDelay = value;
				if (_clampTimer != null)
				{
					if (_clampDelay >= 0)
					{
						// The +1 keeps the interval above zero, which System.Timers.Timer
						// requires; ClampDelay 0 gives a 1 ms interval.
						_clampTimer.Interval = _clampDelay + 1;
					}
					else
					{
						_clampTimer.Stop();
					}
				}
			}
		}

		[Browsable(false)]
		public bool IsClamped
		{
			// Changes only through clicks or SwitchClamped, the timer, or disabling the control.
			get { return _isClamped; }
		}

		public bool ClampEnabled
		{
			get
			{
				return this.clampEnabled;
			}
			set
			{
				this.clampEnabled = value;
			}
		}


		#endregion Свойства

		#region Поля

		private Boolean _BackgroundDisplayed = true;

		private Image _ImageClampedMouseOver;

		/// <summary>
		/// Created on the first MakeClamped with a non-negative delay, reused afterwards, and
		/// released in Dispose.
		/// </summary>
		private System.Timers.Timer _clampTimer;
		private int _clampDelay = 0;
		private bool _isClamped = false;
		private bool _InnerBorderEnabled = false;
		private bool _BorderDisplayed = false;

		#endregion Поля

		#region Конструкторы

		public BitmapButtonEx() : base()
		{
		}

		#endregion Конструкторы

		#region Методы

		#region PaintControls

		protected override void Dispose(bool disposing)
		{
			// Only the disposing path stops, unhooks and releases the timer; the finalizer path
			// leaves it alone.
			if (disposing && _clampTimer != null)
			{
				_clampTimer.Stop();
				_clampTimer.Elapsed -= new System.Timers.ElapsedEventHandler(_clampTimer_Elapsed);
				_clampTimer.Dispose();
				_clampTimer = null;
			}
			base.Dispose(disposing);
		}

		protected override void paint_Background(System.Windows.Forms.PaintEventArgs e)
		{
			if (e == null) return;
			if (e.Graphics == null) return;

			// The background is always cleared to BackColor; the gradient is added only on hover
			// or while pushed, and only when BackgroundDisplayed is set.
			e.Graphics.Clear(this.BackColor);
			if ((btnState == BtnState.MouseOver) || (btnState == BtnState.Pushed))
			{
				if (this._BackgroundDisplayed)
				{
					#region mix background 
					System.Drawing.Drawing2D.LinearGradientBrush backgroundBrush = null;
					Color[] backgroundColor_Gradient = null;
					float[] backgroundColor_Area = null;

					Graphics g = e.Graphics;
					Rectangle rect = new Rectangle(0, 0, Size.Width, Size.Height);

					Color BackColor_Current = this.BackColor;
					if (btnState == BtnState.Inactive)
					{
						BackColor_Current = Color.LightGray;
					}
					// Six stops mixed toward white at the top and bottom edges and left at amount
					// 0 through the middle band 0.4–0.6; Blend's third argument is passed as a
					// 0–100 amount, as in ConvertToGrayscale.
					backgroundColor_Gradient = new Color[]{
						Blend(BackColor_Current, Color.White, 30), 
						Blend(BackColor_Current, Color.White, 15),
						Blend(BackColor_Current, Color.Black, 0),

						Blend(BackColor_Current, Color.Black, 0),
						Blend(BackColor_Current, Color.White, 20), 
						Blend(BackColor_Current, Color.White, 15)
					};
					backgroundColor_Area = new float[]{0.0f, 
						0.05f, 
						0.4f,
						0.6f,
						0.95f,
						1.0f
					};

					ColorBlend colorBlend_back = new ColorBlend();
					colorBlend_back.Colors = backgroundColor_Gradient;
					colorBlend_back.Positions = backgroundColor_Area;

					Color BackColor_Gradient = Blend(BackColor_Current, BackColor_Current, 10);

					// The brush's start and end colors are replaced by InterpolationColors below;
					// GDI+ requires Positions to start at 0, end at 1 and match Colors in length,
					// which both six-item arrays do.
					backgroundBrush = new System.Drawing.Drawing2D.LinearGradientBrush(rect,
						BackColor_Current,
						BackColor_Gradient,
						LinearGradientMode.Vertical);

					backgroundBrush.InterpolationColors = colorBlend_back;

					g.FillRectangle(backgroundBrush, rect);

					backgroundBrush.Dispose();


					#endregion mix background 

				}
			}
		}

		protected override void paint_Border(System.Windows.Forms.PaintEventArgs e)
		{
			if (e == null) return;
			if (e.Graphics == null) return;
			if (!_BorderDisplayed) return;
			//1. Рисуем границу
			Pen borderPen = new Pen(BorderColor, 1);
			// The outline runs to Width - 1 and Height - 1 so the one-pixel pen stays inside the
			// control.
			Point[] borderCords = border_Get(0, 0, this.Width - 1, this.Height - 1);
			e.Graphics.DrawLines(borderPen, borderCords);
			borderPen.Dispose();
		}

		protected override void paint_InnerBorder(System.Windows.Forms.PaintEventArgs e)
		{
			if (e == null) return;
			if (e.Graphics == null) return;
			if (!_InnerBorderEnabled) return;
			Graphics g = e.Graphics;
			Rectangle rect = new Rectangle(0, 0, Size.Width, Size.Height);
			Color BackColor_Gradient = this.BackColor;

			// The inner border color follows the state: gray when inactive, focus or plain color
			// when normal, the focus color darkened by 10 when pushed, and the hover color on
			// mouse over.
			switch (btnState)
			{
				case BtnState.Inactive:
					BackColor_Gradient = Color.Gray;
					break;
				case BtnState.Normal:
					if (Focused)
					{
						BackColor_Gradient = InnerBorderColor_Focus;
					}
					else
					{
						BackColor_Gradient = InnerBorderColor;
					}
					break;
				case BtnState.Pushed:
					BackColor_Gradient = Blend(InnerBorderColor_Focus, Color.Black, 10);
					break;
				case BtnState.MouseOver:
					BackColor_Gradient = InnerBorderColor_MouseOver;
					break;
			}

			Color[] backgroundColor_Gradient = null;
			float[] backgroundColor_Area = null;
			// The pushed gradient goes from dark at the top to light at the bottom, the reverse of
			// the other states, which gives a sunken look.
			if (btnState == BtnState.Pushed)
			{
				backgroundColor_Gradient = new Color[]{ Blend(BackColor_Gradient, Color.Black, 20), 
																										Blend(BackColor_Gradient, Color.Black, 10),
																										Blend(BackColor_Gradient, Color.White, 0), 

																										Blend(BackColor_Gradient, Color.White, 50), 
																										Blend(BackColor_Gradient, Color.White, 85),
																										Blend(BackColor_Gradient, Color.White, 90) 
																									};
				backgroundColor_Area = new float[]{ 0.0f, 
																					0.2f, 
																					0.5f,

																					0.6f,
																					0.9f,
																					1.0f
																				};
			}
			else
			{
				backgroundColor_Gradient = new Color[]{ Blend(BackColor_Gradient, Color.White, 80),
																										Blend(BackColor_Gradient, Color.White, 60),
																										Blend(BackColor_Gradient, Color.White, 10),
																										Blend(BackColor_Gradient, Color.White, 0), 

																										Blend(BackColor_Gradient, Color.Black, 20), 
																										Blend(BackColor_Gradient, Color.Black, 50)
																									};
				backgroundColor_Area = new float[]{ 0.0f,
																										0.2f,
																										0.5f,

																										0.6f, 0.9f,
																										1.0f
																				  };
			}

			ColorBlend colorBlend_back = new ColorBlend();
			colorBlend_back.Colors = backgroundColor_Gradient;
			colorBlend_back.Positions = backgroundColor_Area;

			Brush BorderBrush = new System.Drawing.Drawing2D.LinearGradientBrush(rect,
																																						BackColor,
																																						Blend(BackColor, BackColor, 10),
																																						LinearGradientMode.Vertical)
			{
				InterpolationColors = colorBlend_back
			};
			Pen borderPen = new Pen(BorderBrush, 1);

			// Each border_Contract(1, ref ...) call updates the points in place before the next
			// DrawLines, so the two lines are drawn at successive positions inside the border_Get
			// outline.
			Point[] borderCords = border_Get(0, 0, Width - 1, Height - 1);
			border_Contract(1, ref borderCords);
			e.Graphics.DrawLines(borderPen, borderCords);
			border_Contract(1, ref borderCords);
			e.Graphics.DrawLines(borderPen, borderCords);

			borderPen.Dispose();
			BorderBrush.Dispose();

		}

		protected override void paint_Text(System.Windows.Forms.PaintEventArgs e)
		{
			if (e == null) return;
			if (e.Graphics == null) return;
			//1. Определяем прямоугольник для вывода текста
			Rectangle rectText = GetTextDestinationRect();
			// Pushed text moves down one pixel when OffsetPressedContent is set; the image in
			// paint_Image moves two.
			if (btnState == BtnState.Pushed && OffsetPressedContent)
				rectText.Offset(0, 1);
			//2. Рисуем текст
			SizeF textSize = txt_Size(e.Graphics, Text, Font);	//размер текста

			Point ptTxt = Calculate_LeftEdgeTopEdge(TextAlign, rectText, (int)textSize.Width, (int)textSize.Height);
			// Disabled text looks embossed: a white copy offset by (1,1) is drawn first and a dark
			// gray copy on top of it.
			if (btnState == BtnState.Inactive)
			{
				Brush TextLightBrush = new SolidBrush(Color.White);
				Brush TextDarkBrush = new SolidBrush(Color.FromArgb(50, 50, 50));
				e.Graphics.DrawString(Text, Font, TextLightBrush, ptTxt.X + 1, ptTxt.Y + 1);
				e.Graphics.DrawString(Text, Font, TextDarkBrush, ptTxt.X, ptTxt.Y);
				TextLightBrush.Dispose();
				TextDarkBrush.Dispose();
			}
			else
			{
				if (TextDropShadow)
				{
					#region TextDropShadow

					// The shadow is five black copies, two at alpha 50 and three at alpha 20,
					// offset up to two pixels right or down, drawn before the ForeColor text so
					// the text stays on top.
					Brush TextShadowBrush = new SolidBrush(Color.FromArgb(50, Color.Black));
					Brush TextShadowLightBrush = new SolidBrush(Color.FromArgb(20, Color.Black));

					e.Graphics.DrawString(Text, Font, TextShadowBrush, ptTxt.X, ptTxt.Y + 1);
					e.Graphics.DrawString(Text, Font, TextShadowBrush, ptTxt.X + 1, ptTxt.Y);
					e.Graphics.DrawString(Text, Font, TextShadowLightBrush, ptTxt.X + 1, ptTxt.Y + 1);
					e.Graphics.DrawString(Text, Font, TextShadowLightBrush, ptTxt.X, ptTxt.Y + 2);
					e.Graphics.DrawString(Text, Font, TextShadowLightBrush, ptTxt.X + 2, ptTxt.Y);

					TextShadowBrush.Dispose();
					TextShadowLightBrush.Dispose();
					#endregion TextDropShadow
				}
				Brush TextBrush = new SolidBrush(ForeColor);
				e.Graphics.DrawString(Text, Font, TextBrush, ptTxt.X, ptTxt.Y);
				TextBrush.Dispose();
			}
		}

		protected override void paint_Image(System.Windows.Forms.PaintEventArgs e)
		{
			if (e == null) return;
			if (e.Graphics == null) return;

			// 2. Рисуем картинки
			Image img = GetCurrentImage(btnState);
			if (img != null)
			{
				Graphics g = e.Graphics;
				Rectangle imgDestRect = GetImageDestinationRect();
				if (btnState == BtnState.Pushed && _OffsetPressedContent)
					imgDestRect.Offset(0, 2);
				if (StretchImage)
				{
					g.DrawImage(img, imgDestRect, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel);
				}
				else
				{
					g.DrawImage(img, imgDestRect, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel);
				}//else
				// The image border gets the same rectangle the image was drawn into, including the
				// pushed offset.
				paint_ImageBorder(g, imgDestRect);
			}
		}

		protected override Image GetImageMouseOver()
		{
			Image img = GetImageNormal();
			if (IsClamped && ImageClampedMouseOver != null)
			{
				img = ImageClampedMouseOver;
			}
			else if (ImageMouseOver != null)
			{
				img = ImageMouseOver;
			}
			return img;
		}

		/// <summary>
		/// Luminance uses weights .3, .59 and .11; pure red (255,0,0) gives 76.5, cut to 76. Opaque
		/// pixels take that gray directly; others are blended with BackColor by alpha as a percent,
		/// so alpha 128 gives 128/255*100 = 50.2, cut to 50. The caller owns the new bitmap.
		/// </summary>
		public override Bitmap ConvertToGrayscale(Bitmap source)
		{
			Color blurColor = BackColor;

			Bitmap grayscale = new Bitmap(source.Width, source.Height);
			for (int y = 0; y < grayscale.Height; y++)
			{
				for (int x = 0; x < grayscale.Width; x++)
				{
					Color pixel = source.GetPixel(x, y);
					int level = (int)(pixel.R * .3 + pixel.G * .59 + pixel.B * .11);
					Color gray = Color.FromArgb(level, level, level);
					grayscale.SetPixel(x, y, pixel.A == 255 ? gray : Blend(blurColor, gray, (int)((((double)pixel.A) / 255.0) * 100.0)));
				}
			}
			return grayscale;
		}

		#region MakeClamped

		private void MakeClamped()
		{
			// Already clamped means no event and no timer restart, so repeat clicks during a timed
			// clamp do not extend it.
			if (_isClamped) return;

			// Argument false marks a clamp request; a cancelled request changes nothing and starts
			// no timer.
			ClampChangingEventArgs e = new ClampChangingEventArgs(false);
			OnClampChanging(e);
			if (e.Cancel) return;

			// With a negative delay no timer runs and the button stays clamped until toggled again
			// or disabled.
			if (_clampDelay >= 0)
			{
				if (_clampTimer == null)
				{
					// The control is the SynchronizingObject, so Elapsed is marshalled to the UI
					// thread.
					_clampTimer = new System.Timers.Timer();
					_clampTimer.SynchronizingObject = this;
					_clampTimer.Elapsed += new System.Timers.ElapsedEventHandler(_clampTimer_Elapsed);
					// One-shot: it fires once per Start, so each expiry is handled once.
					_clampTimer.AutoReset = false;
				}
				_clampTimer.Interval = _clampDelay + 1;
				_clampTimer.Start();
			}
			_isClamped = true;

			// Setting btnState to Pushed after the flag makes the clamp visible at once through
			// Invalidate.
			btnState = BtnState.Pushed;
			Invalidate();
		}

		#endregion MakeClamped

		#region MakeUnclamped

		private void MakeUnclamped()
		{
			if (!_isClamped) return;

			ClampChangingEventArgs e = new ClampChangingEventArgs(true);
			OnClampChanging(e);
			if (!e.Cancel)
			{
				_isClamped = false;

				btnState = BtnState.Normal;
				Invalidate();
			}
			else
			{
				// A cancelled unclamp restarts the existing timer, so the release is tried again
				// after another interval and keeps repeating until a handler lets it through.
				if (_clampTimer != null)
				{
					_clampTimer.Start();
				}
			}
		}

		#endregion MakeUnclamped

		#region ForciblyUnclamped

		/// <summary>
		/// Unlike MakeUnclamped this raises no ClampChanging, so handlers cannot block it, and it
		/// stops the timer first so no pending expiry follows.
		/// </summary>
		private void ForciblyUnclamped()
		{
			if (!_isClamped) return;

			if (_clampTimer != null)
			{
				_clampTimer.Stop();
			}
			_isClamped = false;

			btnState = BtnState.Normal;
			Invalidate();
		}

		#endregion ForciblyUnclamped

		#region _clampTimer_Elapsed

		private void _clampTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// An expiry while disabled or with clamping off is dropped; with AutoReset off the
			// timer stays stopped.
			if (!Enabled || !clampEnabled) return;

			MakeUnclamped();
		}

		#endregion _clampTimer_Elapsed

		#endregion PaintControls

		#region OnMouseEvents

		/// <summary>
		/// The mouse hooks pass to the base only while the control is enabled and clamping is on.
		/// </summary>
		protected override void BeforeMouseDown(MouseEventArgs e)
		{
			if (!Enabled || !clampEnabled) return;
			base.BeforeMouseDown(e);
		}

		protected override void BeforeMouseUp(MouseEventArgs e)
		{
			if (!Enabled || !clampEnabled) return;
			base.BeforeMouseUp(e);
		}

		protected override void BeforeMouseLeave(EventArgs e)
		{
			if (!Enabled || !clampEnabled) return;

			// When the mouse leaves without capture, a clamped button returns to Pushed instead of
			// Normal, keeping its pressed look after hover; the base hook is not called here.
			if (!CapturingMouse)
			{
				btnState = _isClamped ? BtnState.Pushed : BtnState.Normal;
				Invalidate();
			}//if
		}

		protected override void BeforeMouseMove(MouseEventArgs e)
		{

			if (!Enabled || !clampEnabled) return;
			base.BeforeMouseMove(e);
		}

		/// <summary>
		/// Runs whatever ClampEnabled is; disabling releases any clamp before showing Inactive, so
		/// enabling again always starts from Normal and unclamped.
		/// </summary>
		protected override void BeforeEnabledChanged(EventArgs e)
		{
			if (!Enabled)
			{
				ForciblyUnclamped();
				btnState = BtnState.Inactive;
			}
			else
			{
				btnState = BtnState.Normal;
			}
			Invalidate();
		}

		protected override void BeforeLostFocus(EventArgs e)
		{
			if (!Enabled || !clampEnabled) return;

			// Losing focus keeps the Pushed look while clamped.
			if (!_isClamped)
			{
				btnState = BtnState.Normal;
			}
			Invalidate();
		}

		protected override void OnClick(EventArgs e)
		{
			if (!Enabled || !clampEnabled) return;

			// The clamp change, with its ClampChanging event, happens before base.OnClick; when
			// disabled or clamping is off, base.OnClick is not called at all.
			SwitchClamped();
			base.OnClick(e);
		}

		#endregion OnMouseEvents

		/// <summary>
		/// With ClampDelay -1 the first call clamps and the second unclamps; with ClampDelay 500 a
		/// call clamps and starts a 501 ms timer, later calls are no-ops until the timer unclamps.
		/// </summary>
		public virtual void SwitchClamped()
		{
			if (!Enabled || !clampEnabled) return;

			if (_clampDelay < 0)
			{
				if (!_isClamped)
				{
					MakeClamped();
				}
				else
				{
					MakeUnclamped();
				}
			}
			else
			{
				MakeClamped();
			}
		}

		#endregion Методы
	}

	/// <summary>
	/// Unclamp is true for a release request and false for a clamp request; Cancel, from
	/// CancelEventArgs, starts false.
	/// </summary>
	public class ClampChangingEventArgs : CancelEventArgs
	{
		public bool Unclamp { get; private set; }

		public ClampChangingEventArgs(bool isUnclamp)
		{
			Unclamp = isUnclamp;
		}
	}
}
