/*
 * Shows a borderless, topmost, maximized overlay that paints coloured concentric rings and a
 * dotted crosshair around the centre of its client area, with a red close button. Areas left in
 * the system Control colour show through, because that colour is the transparency key. A static
 * counter shared by all instances lets only one form stay open, because a second form closes
 * itself as soon as it loads.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace RenveBex
{
	public class PeriscopeForm : Form
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button buttonClose;

		public PeriscopeForm()
		{
			InitializeComponent();
		}

		static int Counter = 0;

		//Цвета окружностей
		//
		public readonly static Color[] Colors = new Color[]{Color.Black, Color.Tomato, Color.Wheat, Color.SpringGreen, Color.Thistle,
															   Color.PapayaWhip, Color.Pink, Color.OrangeRed, Color.Navy,
															Color.Yellow, Color.Moccasin, Color.LightGreen, Color.LightCoral,
															   Color.LightCyan, Color.LightGreen, Color.MediumBlue, Color.LightGray, 
															Color.Olive, Color.BurlyWood, Color.LightSeaGreen};

		//Однократная инициализация уже после загрузки формы происходит
		//
		protected override void OnLoad(EventArgs e)
		{
			// Counting before the check makes the new form count itself: the first form goes from
			// 0 to 1 and stays, while a second goes from 1 to 2 and closes, and its OnClosed
			// brings the count back to 1.
			Counter++;
			base.OnLoad(e);

			//Запрет множественных экземпляров
			//
			if (Counter > 1)
			{
				Close();
			}
		}

		//Реализация однократного экземпляра
		//
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);

			Counter--;
		}

		//Закрытие формы
		//
		private void buttonClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			try
			{
				int width = ClientSize.Width;
				int height = ClientSize.Height;
				int centerX = width / 2;
				int centerY = height / 2;
				int ringStep = 80;

				//Центральная вырезанная окружность основных размеров
				//
				int innerDiameter = 50;

                System.Drawing.Pen p = new Pen(Brushes.Black, 2);
                p.DashStyle = DashStyle.Dot;

                //Система внешних окружностей
                //
                for (int i = innerDiameter; i < 2000; i += ringStep)
				{
					// Diameters run 50, 130, 210 and so on up to 1970, which gives 25 rings; i /
					// 80 yields 0, 1, 2 and upward, and % 15 wraps that to the first 15 colours,
					// so the 1250 ring (index 15) is black again.
					DrawCircle(e, centerX, centerY, i, Colors[(i / ringStep) % 15]);
				}

				//Рисуем крестик
				//
				e.Graphics.DrawLine(p, 0, centerY, centerX-innerDiameter/2, centerY);
				// Each arm stops 25 pixels from the centre, half the inner diameter, which leaves
				// the smallest ring empty.
				e.Graphics.DrawLine(p, centerX+innerDiameter / 2, centerY, width, centerY);

				e.Graphics.DrawLine(p, centerX, 0, centerX, centerY-innerDiameter / 2);
				e.Graphics.DrawLine(p, centerX, centerY + innerDiameter / 2, centerX, height);
				p.Dispose();
			}
			catch (Exception ex)
			{
				//Поезд сошел с рельсов
				//
				ExceptionManager.Publish(ex);
			}
		}

		//Рисует окружность с текущим диаметром
		//
		private void DrawCircle(PaintEventArgs e, int xc, int yc, int d, Color color)
		{
			int r = d / 2;

			Pen p = new Pen(color);
			p.Width = 2;
			e.Graphics.DrawEllipse(p, xc - r, yc - r, d, d);
			p.Dispose();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The close button is anchored top and right, so it keeps its corner when the form
		/// maximizes from its 284 x 262 design size.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// buttonClose
			// 
			this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonClose.BackColor = System.Drawing.Color.Red;
			this.buttonClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonClose.Font = new System.Drawing.Font("DejaVu Sans Condensed", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.buttonClose.ForeColor = System.Drawing.Color.White;
			this.buttonClose.Location = new System.Drawing.Point(247, 12);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(25, 25);
			this.buttonClose.TabIndex = 0;
			this.buttonClose.Text = "Х";
			this.buttonClose.UseVisualStyleBackColor = false;
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// PeriscopeForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(284, 262);
			this.Controls.Add(this.buttonClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "PeriscopeForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "PeriscopeForm";
			this.TopMost = true;
			this.TransparencyKey = System.Drawing.SystemColors.Control;
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.ResumeLayout(false);
		}
	}
}
