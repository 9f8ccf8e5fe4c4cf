/*
 * Panel that paints itself: it fills the client area with BackColor, then draws a rectangular
 * border in BorderColor and BorderWidth, inset by the border width, on every repaint.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace RenveBex.Forms.MasterGrids.Components
{
    /// <summary>
    /// Переопределенная Panel с возможностью установки цвета границы
    /// </summary>
    [DesignerCategory("Code")]
    public class ColorPanel : Panel
    {
        /// <summary>
        /// Цвет границы
        /// </summary>
        public Color BorderColor { get; set; }

        /// <summary>
        /// Ширина границы
        /// </summary>
        public int BorderWidth { get; set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        public ColorPanel()
        {
            // UserPaint, AllPaintingInWmPaint and DoubleBuffer route all drawing through OnPaint
            // in one buffered pass, and ResizeRedraw repaints the whole panel on resize so the
            // border follows the new size.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            BorderColor = Color.Black;
            BorderWidth = 1;
        }

        /// <summary>
        /// Событие отрисовки ячейки
        /// </summary>
        /// <param name="e">Аргументы события</param>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            // The background is filled first so that the border drawn after it is not covered.
            using (SolidBrush brush = new SolidBrush(this.BackColor))
            {
                e.Graphics.FillRectangle(brush, this.ClientRectangle);
            }
            using (Pen pen = new Pen(BorderColor, BorderWidth))
            {
                // Offset and size both shrink by the border width: a 100x50 client with width 1
                // gives a rectangle at (1,1) of 98x48.
                e.Graphics.DrawRectangle(
                    pen,
                    BorderWidth, 
                    BorderWidth,
                    this.ClientSize.Width - BorderWidth * 2,
                    this.ClientSize.Height - BorderWidth * 2);
            }
        }
    }
}
