/*
 * Shows a progress bar that paints itself with visual-style renderers and writes the current Value
 * as a percentage over it. OnParentChanged takes the parent's font and fixes a 30x14 text
 * rectangle at the centre. OnPaint then draws the bar background, the text, the filled chunk and
 * the text again, in that order.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Forms.VisualStyles;

namespace VisualComponents
{
    /// <summary>
    /// Прогрессбар с отображением цифр
    /// </summary>
    public class ProgressBarNumeric : ProgressBar
    {
        private Font font;
        private Rectangle fontRect;

        /// <summary>
        /// The parameterless form passes a null container, so the bar is not added to any
        /// container.
        /// </summary>
        public ProgressBarNumeric() : this(null) { }

        internal VisualStyleRenderer Bar = new VisualStyleRenderer(VisualStyleElement.ProgressBar.Bar.Normal);
        internal VisualStyleRenderer Chunk = new VisualStyleRenderer(VisualStyleElement.ProgressBar.Chunk.Normal);

        public ProgressBarNumeric(IContainer container)
        {
            if (container != null)
            {
                container.Add(this);
            }
            // Устанавилваем стиль прорисовки окна полностью под контроль пользователя
            SetStyle(ControlStyles.UserPaint, true);
            // Together with the BackColor set in OnParentChanged, this lets the parent show
            // through around the bar.
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            InitializeComponent();
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            if (Parent != null)
            {
                font = Parent.Font;
            }
            // The text box is centred once, when the parent changes. For a 200x20 bar it is (87,
            // 3, 30, 14).
            fontRect = new Rectangle(Width / 2 - 13, Height / 2 - 7, 30, 14);
            BackColor = Color.Transparent;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // The background is drawn only when the whole client area is being repainted.
            if (e.ClipRectangle.Equals(ClientRectangle))
                Bar.DrawBackground(e.Graphics, e.ClipRectangle); //Bar.DrawBackground рисует бэкграунд полосы прогресса

            Bar.DrawText(e.Graphics, fontRect, Value.ToString() + " %"); // Bar.DrawText используется для вывода текста на полосу прогресса

            Chunk.DrawBackground(e.Graphics, GetRect()); //Chunk.DrawBackground используется для вывода заполнения полосы
            Chunk.DrawText(e.Graphics, fontRect, Value.ToString() + " %");
        }

        private Rectangle GetRect()
        {
            // Value is treated as a percent of the inner width, less a 2-pixel border on each
            // side. With Width 204 and Value 50, chunkW is 200/100*50 = 100.
            int chunkW = (int)((Width - 4) / 100.0 * Value); // вычисление ширины заполнения

            int chunkH = Height - 4; // полоса

            return new Rectangle(2, 2, chunkW, chunkH);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
