using System;
using System.Drawing;
using System.Windows.Forms;
using Peldatro.AudioVideoFormats;

namespace Peldatro.FilePlayerEx
{
	/// <summary>
	/// Форма презентации видео.
	/// </summary>
	public class FramePresentForm : Form
	{
		//------------------------------------------------------------------------------------------------

		#region Private Variables

		private delegate void UpdateDelegate(object set);

		/// <summary>
		/// Разрешение изображения.
		/// </summary>
		private VideoResolution resolution;
		/// <summary>
		/// Панель отображения видео.
		/// </summary>
		private System.Windows.Forms.Panel videoPanel;

		/// <summary>
		/// Признак, что координаты устанавливаются программно.
		/// Координаты устанавливается программно - Да=true, Нет=false.
		/// </summary>
		private bool isCoordProgrammCalculate;

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Нижняя координата таймлайна.
		/// </summary>
		private int timeLineTop = 0;
		#endregion

		//------------------------------------------------------------------------------------------------

		#region Public Members

		/// <summary>
		/// Чтение/запись разрешения видеоданных.
		/// </summary>
		public VideoResolution Resolution
		{
			get { return resolution; }
			// value must not be null, because the check below reads its Width outside the try. The
			// form is resized unless it already has MaximumSize and the video has its aspect ratio.
			set
			{
				//Обновляём значение, если разрешение не определено или оно изменилось.
				if (resolution == null || resolution != value)
				{
					//Обновляем значение.
					resolution = value;

					//Оптимизация под задачу. Изменение размера формы подгоняется под размер контрола, указанного при загрузке дайлоги.
					if (Size != MaximumSize || (float)MaximumSize.Width / resolution.Width != (float)MaximumSize.Height / resolution.Height)
					{
						try
						{
							//Расчёт коэффициента масштабирования.
							double coeff = 0.0f;

							// Takes the smaller ratio so the scaled video fits MaximumSize with
							// its aspect ratio kept. For example, with MaximumSize 800x600 and
							// 1920x1080 video, 600/1080 ≈ 0.556 exceeds 800/1920 ≈ 0.417, so the
							// panel area becomes 800x450.
							if ((double)MaximumSize.Height / (double)resolution.Height > (double)MaximumSize.Width / (double)resolution.Width)
								coeff = (double)MaximumSize.Width / (double)resolution.Width;
							else
								coeff = (double)MaximumSize.Height / (double)resolution.Height;

							//Получение разницы.
							int dx = Width - videoPanel.Width;
							// dx and dy are the form area around the panel. They are added back so
							// the panel, not the whole form, gets the scaled size.
							int dy = Height - videoPanel.Height;

							//Новый размер формы.
							Size frmsize = new Size((int)(coeff * resolution.Width) + dx, (int)(coeff * resolution.Height) + dy);

							//Изменение размера выполняется через инвок, если форма создавалась в другом потоке.
							if (InvokeRequired)
								Invoke(new UpdateDelegate(ForcedResize), new object[] { frmsize });
							else
								ForcedResize(frmsize);
						}
						catch (Exception e)
						{
							// Any failure, including one raised inside the marshalled resize, is
							// wrapped in PresentFormResolutionSetException.
							throw new PresentFormResolutionSetException(e);
						}
					}
				}
			}
		}

		/// <summary>
		/// Презентация.
		/// </summary>
		public Panel VideoPanel { get { return videoPanel; } }

		/// <summary>
		/// Нижняя координата таймлайна.
		/// </summary>
		public int TimeLineTop
		{
			// Uses the same coordinates as Top. It is read only when the form overflows the
			// owner's bottom edge.
			get{ return timeLineTop;}
			set{ timeLineTop=value;}
		}
		#endregion

		//------------------------------------------------------------------------------------------------

		#region Constructors

		/// <summary>
		/// Конструктор класса.
		/// </summary>
		public FramePresentForm()
		{
			InitializeComponent();
			Icon = OEMResources.Items.FormIcon;
			// Reading Handle creates the window handle on the constructing thread. Without a
			// handle, InvokeRequired returns false and Resolution would resize the form from the
			// calling thread.
			if (Handle == IntPtr.Zero)
				Handle.ToString();//Это попытка получения дескриптора формы, в расчёте, что при первом обращении будет создан дескриптор, чтобы создать дескриптор в потоке сознания класса.
		}
		#endregion

		//------------------------------------------------------------------------------------------------

		#region Private Methods

		/// <summary>
		/// Метод установки размера формы.
		/// Из-за проблем обновления контролов из потока, созданного другим классом переопределен.
		/// </summary>
		/// <param name="size">Размер.</param>
		private void ForcedResize(object size)
		{
			//Изменение размера формы.
			Size = (Size)size;
		}

		/// <summary>
		/// Переопределение обработчика свойства установки размера.
		/// </summary>
		/// <param name="e">Параметры события</param>
		protected override void OnResize(EventArgs e)
		{
			// The position is corrected before base raises Resize to subscribers.
			CoordProgrammCalculate();
			base.OnResize(e);
		}

		/// <summary>
		/// Переопределение обработчика свойства установки положения формы.
		/// </summary>
		/// <param name="e">Параметры события</param>
		protected override void OnLocationChanged(EventArgs e)
		{
			// The position is corrected before base raises LocationChanged to subscribers.
			CoordProgrammCalculate();
			base.OnLocationChanged(e);
		}

		/// <summary>
		/// Метод для программного расчета координат формы от родительской.
		/// </summary>
		private void CoordProgrammCalculate()
		{
			// A 2-pixel margin is kept inside the owner's right and bottom edges.
			int margin = 2;

			// Without an owner there is nothing to keep the form inside.
			if (Owner == null || isCoordProgrammCalculate)
				return;

			// For example, with Owner.Right 1000 and Right 1010, Left moves 12 pixels left so
			// Right becomes 998.
			if (Right > Owner.Right - margin || Bottom > Owner.Bottom - margin)
			{
				//устанавливает признак перерасчета координат программно,
				//т.к. при установке свойств <see cref="Control.Height">Height</see>
				//и <see cref="Control.Width">Width</see> вызывается
				//свойство <see cref="OnResize">OnResize</see>, в котором
				//устанавливаются координаты.
				isCoordProgrammCalculate = true;
				//Проверка выхода изображения за правую крайнюю
				//границу контрола, в котором она выводится и расчитывание
				//новых координат.
				Left = Right > Owner.Right - margin ? Left - (Right - (Owner.Right - margin)) : Left;
				if (Bottom > Owner.Bottom - margin)
				{
					// A bottom overflow places the form 10 pixels above TimeLineTop instead of
					// shifting it by the overflow. If TimeLineTop is left at 0, Top becomes
					// negative.
					Top = timeLineTop - Height - 10;
				}
				isCoordProgrammCalculate = false;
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
		/// Метод установки параметров класса <see cref="FramePresentForm">FramePresentForm</see>.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FramePresentForm));
			this.videoPanel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// videoPanel
			// 
			resources.ApplyResources(this.videoPanel, "videoPanel");
			this.videoPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.videoPanel.Name = "videoPanel";
			// 
			// FramePresentForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.videoPanel);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FramePresentForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.TopMost = true;
			this.ResumeLayout(false);

		}

		#endregion
	}
}
