using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Linq;

namespace VisualComponents
{
	/// <summary>
	/// Represents a user control that can be placed on it's parent with transparency and outline.
	/// </summary>
	public class StatusTextPanel : UserControl
	{
		#region vars
		/// <summary>
		/// Not referenced in this class.
		/// </summary>
		private const uint SWP_FRAMECHANGED = 0x20;
		private Size _currentSize;
		/// <summary>
		/// Together with _paintingText, this is a cache key. The size is recomputed only when the
		/// text or the parent size changes.
		/// </summary>
		private Size _lastParentSize;
		private int _opacity = 50;
		private StringAlignment _textHorizontalAligment = StringAlignment.Center;
		private string _statusText = "";
		private string _paintingText = ""; // переменная, в которой будет храниться неизмененный входной текст при рисовании
		#endregion

		#region Settings
		/// <summary>
		/// Opacity of background of control
		/// </summary>
		[DefaultValue(50)]
		public int Opacity
			{
			get { return _opacity; }
			set
				{
				// Clamped to 0..100.
				if (value < 0) _opacity = 0; else
					if (value > 100) _opacity = 100; else _opacity = value;
				}
			}

		/// <summary>
		/// FontSize
		/// </summary>
		public int FontSize { get; set; } = 12;

		/// <summary>
		/// Can be Center, Left or Right
		/// </summary>
		public StringAlignment TextHorizontalAlignment
			{
			get { return _textHorizontalAligment; }
			set { _textHorizontalAligment = value; }
			}

		/// <summary>
		/// Max lines of text
		/// </summary>
		public int MaxLinesNum { get; set; } = 3;


		/// <summary>
		/// Longer words are cut to 28 characters plus "...", giving 31.
		/// </summary>
		private int _maxCharInWords = 31;
		/// <summary>
		/// Added once to each dimension, not per side.
		/// </summary>
		private int _minBorderWidth = 15;

		/// <summary>
		/// Status Text
		/// </summary>
		public string StatusText
			{
			get
				{
				return _statusText;
				}
			set
				{
				_statusText = value;
				this.Invalidate();
				}
			}

		/// <summary>
		/// To make it transparent
		/// </summary>
		protected override CreateParams CreateParams
			{
			get
				{
				// Lets controls beneath paint first. Together with the Opaque style, the
				// background shows through the translucent fill.
				const int WS_EX_TRANSPARENT = 0x20;
				CreateParams baseParams = base.CreateParams;
				baseParams.ExStyle |= WS_EX_TRANSPARENT;
				return baseParams;
				}
			}
		#endregion

		private void DrawString(string text, Graphics g)
			{

			string maxWord = "";
			string[] words = text.Split(' ');
			foreach (string word in words)
				if (word.Length > maxWord.Length)
					maxWord = word;

			SizeF maxWordSize = new SizeF(0, 0);
			SizeF textSize = new SizeF(0, 0);
			SizeF neededSize = new SizeF(this.DisplayRectangle.Width, this.DisplayRectangle.Height);

			using (StringFormat sf = new StringFormat())
			{
				sf.Alignment = _textHorizontalAligment;
				sf.LineAlignment = StringAlignment.Center;
				sf.Trimming = StringTrimming.None;
				using (System.Drawing.SolidBrush b = new System.Drawing.SolidBrush(this.ForeColor))
				{
					using (Font textFont = new Font(FontFamily.GenericSansSerif, FontSize))
					{
						textSize = g.MeasureString(text, textFont);
						// Needs a Parent. Painting before the control is placed on one throws.
						if (text != _paintingText || _lastParentSize != Parent.Size)
						  {
							_lastParentSize = Parent.Size;
							// Single-line case. For text measured at 120.4x18.2, the size is
							// 121x19 plus 15, giving 136x34.
							if (textSize.Width <= Parent.Width)
							  {
								_currentSize = Size.Ceiling(textSize);
								_currentSize.Height += _minBorderWidth;
								_currentSize.Width += _minBorderWidth;
								
							  }
							else
							{
								// проверяем нет ли в словах лишних букв в словах для рисования,
								// чтобы покрасивее выводило
								string[] shortenedWords = text.Split(' ');
								for (int i = 0; i < shortenedWords.Length; i++)
								  {
									if (shortenedWords[i].Length > _maxCharInWords)
									  {
										shortenedWords[i] = shortenedWords[i].Substring(0, _maxCharInWords - 3); // первые n букв
										shortenedWords[i] += "...";
									  }
								  }
								List<string> lines = new List<string>(MaxLinesNum);
								// Target line width. For example, 900 px of text and 3 lines gives
								// 300. A line breaks after the word that passes it, so the line
								// count is not capped at MaxLinesNum.
								int targetLineWidth = (int)Math.Round(textSize.Width / MaxLinesNum);
								string currentLine = "";
								for (int w = 0; w < shortenedWords.Length; w++)
								  {
									string word = shortenedWords[w];
									// Every built line begins with a space.
									currentLine += " " + word;
									// The last word, found by its position, always ends a line.
									if (g.MeasureString(currentLine, textFont).Width > targetLineWidth || w == shortenedWords.Length - 1)
									  {
										lines.Add(currentLine);
										currentLine = "";
									  }
								  }

								// The longest line is chosen by character count, not measured
								// width. Height is that line's height times the line count.
								string longestLine = lines.First();
								foreach (string line in lines)
								  {
									if (line.Length > longestLine.Length)
									  {
										longestLine = line;
									  }
								  }
								SizeF lineSize = g.MeasureString(longestLine, textFont);
								SizeF needSize = new SizeF(lineSize.Width, lineSize.Height * lines.Count);
								_currentSize = Size.Ceiling(needSize);
								_currentSize.Height += _minBorderWidth;
								_currentSize.Width += _minBorderWidth;
							}



							}
						// Draws the original text, not the shortened words. It draws into the
						// current bounds, which OnPaint resizes afterwards.
						g.DrawString(text, textFont, b, new Rectangle(0, 0, this.Width, this.Height), sf);
						_paintingText = text; //text input variable save
						}
					}
				}

			}


		/// <summary>
		/// Overrides base OnPaint method.
		/// To draw it's rectangle and the text.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
			{

			// Empty or null text paints nothing, not even the background, and keeps the size.
			if (_statusText == "" || _statusText == null)
				{
				return;
				}
			else
				{
				// Alpha = opacity * 255 / 100. For example, 50 gives 127.
				using (System.Drawing.SolidBrush b = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(((int)_opacity * 255) / 100, this.BackColor)))
				  {
					e.Graphics.FillRectangle(b, ClientRectangle);
				  }

				DrawString(_statusText, e.Graphics);

				// Resizing triggers another paint. The cached size stops it from repeating.
				if (this.Size != _currentSize)
				  {
					this.Size = _currentSize;
				  }
				}
			}

		/// <summary>
		/// Initializes a new instance of StatusTextPanel class in designer.
		/// To draw it's rectangle and the text.
		/// </summary>
		public StatusTextPanel()
			{
			InitializeComponent();
			// No background erase. OnPaint fills the rectangle itself.
			SetStyle(ControlStyles.Opaque, true);
			_currentSize = this.Size;
			}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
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
			this.SuspendLayout();
			// 
			// StatusTextPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Black;
			this.Font = new System.Drawing.Font("Segoe UI Semibold", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.ForeColor = System.Drawing.SystemColors.Control;
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "StatusTextPanel";
			this.Size = new System.Drawing.Size(180, 60);
			this.ResumeLayout(false);

			}
		private System.ComponentModel.IContainer components;
		}
	}
