using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace VisualComponents
{
    public partial class PasswordBox : UserControl
    {
        // Хранит в себе границы прямоугольника, в котором отображаем кнопку отображения скрытого пароля
        private Rectangle _revealPassGlyphRect;

        // Хранит в себе картинку для кнопки отображения скрытого пароля
        private Bitmap _revealPassGlyph;

        // Позволяет избежать повторного создания BitMap'а
        private bool isPreparingPassGlyph = false;

        // Показывает, нарисована ли иконка отображения пароля
        private bool bitmapIsPainted = false;

        // Хранит в себе цвет фона для текстбокса
        // (нужно при переключении состояния контрола с "отключеного" на активное) 
        private Color activeStateColor;

        // Хранит в себе символ маскировки пароля
        private char _passwordChar;

        #region Events

        /// <summary>
        /// This hides the inherited TextChanged. OnTextChanged raises this one, so subscribers
        /// receive changes made in the inner text box.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public event System.EventHandler TextChanged;

        /// <summary>
        /// Вызываем событие TextChanged, чтобы оно сработало и у внешних подписчиков.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnTextChanged(System.EventArgs e)
        {
            var handler = TextChanged;
            if (handler != null) handler(this, e);
        }

        #endregion

        #region Overriden properties

        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                // The inner text box fills the control, so its colour is kept equal to the
                // control's.
                tb.BackColor = base.BackColor = value;
            }
        }

        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                tb.ForeColor = base.ForeColor = value;
                //Т.к. мы хотим изменить цвет текста, то нужно пересоздать битмап, 
                //содержащий иконку отображения пароля в соответствии с новым цветом
                PrepareRevealPassGlyph();
            }
        }

        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                tb.Font = base.Font = value;
            }
        }

        [System.ComponentModel.Browsable(true)]
        public char PasswordChar
        {
            get
            {
                return tb.PasswordChar;
            }
            set
            {
                // The mask is also kept in _passwordChar so it can be restored after the reveal
                // icon is released.
                tb.PasswordChar = _passwordChar = value;
            }
        }

        [System.ComponentModel.Browsable(true)]
        public override string Text
        {
            get
            {
                return tb.Text;
            }

            set
            {
                tb.Text = value;
            }
        }

        [System.ComponentModel.Browsable(true)]
        public int MaxLength
        {
            get
            {
                return tb.MaxLength;
            }
            set
            {
                tb.MaxLength = value;
            }
        }

        int _verticalMargin = 2;
        int _horizontalMargin = 4;

        #endregion

        #region Contructor

        public PasswordBox()
        {
            InitializeComponent();
            _passwordChar = tb.PasswordChar;
            //Известить компонент об отключении автоматического рисования фона в событии Paint
            this.SetStyle(ControlStyles.UserPaint, true);
            //Создаем битмап с иконкой отображения пароля
            PrepareRevealPassGlyph();
        }

        #endregion

        #region Graphics

        /// <summary>
        /// Создание битмапа с иконкой отображения пароля,
        /// инициализации координат отрисовки
        /// </summary>
        private void PrepareRevealPassGlyph()
        {
            // While a glyph is being built, a second call returns at once instead of building
            // another bitmap.
            if (isPreparingPassGlyph) return;
            isPreparingPassGlyph = true;
            try
            {
                //Размер иконки не больше высоты компонента
                Bitmap sourceGlyph = Properties.Resources.revealPass_16x16;
                // Each side is clamped to the control height. At 113x19 the 16x16 icon stays
                // 16x16, at x = 113 - 16 - 4 = 93 and y = (19 - 16) / 2 = 1. At height 12 it
                // shrinks to 12x12.
                Size glyphSize = new Size(System.Math.Min(Height, sourceGlyph.Height), System.Math.Min(Height, sourceGlyph.Width));
                //Получаем координаты для счертывания битмапа
                //Горизонталь - right - отступ справа - ширина битмапа (иконки)
                //Вертикаль -  вписывание битмапа (иконки) в высоту компонента по центру
                _revealPassGlyphRect = new Rectangle(Width - glyphSize.Width - _horizontalMargin,
                    (Height - glyphSize.Height) / 2, glyphSize.Width, glyphSize.Height);

                //Создаем битмап
                Bitmap oldGlyph = _revealPassGlyph;
                _revealPassGlyph = new Bitmap(sourceGlyph, glyphSize);
                if (oldGlyph != null) oldGlyph.Dispose();

                // Only the scaled copy is kept; the source bitmap is no longer needed.
                sourceGlyph.Dispose();

                //Перекрашиваем иконку в цвет текста
                if (_revealPassGlyph.PixelFormat == PixelFormat.Format32bppArgb)
                {
                    // Only 32bpp ARGB images are recoloured; other formats keep their own colours.
                    BitmapData bD = _revealPassGlyph.LockBits(new Rectangle(new Point(), glyphSize), ImageLockMode.ReadWrite, _revealPassGlyph.PixelFormat);
                    int byteCount = bD.Stride * bD.Height;
                    byte[] bArr = new byte[byteCount];
                    Marshal.Copy(bD.Scan0, bArr, 0, byteCount);
                    // In memory each pixel is B, G, R, A. Starting at 2 and stepping by 4 lands on
                    // each red byte, with green and blue just before it. Alpha is left as is, and
                    // pure black pixels are not recoloured.
                    for (int i = 2; i < bArr.Length; i += 4)
                    {
                        if (bArr[i] != 0 || bArr[i - 1] != 0 || bArr[i - 2] != 0)
                        {
                            bArr[i] = this.ForeColor.R;//R
                            bArr[i - 1] = this.ForeColor.G;//G
                            bArr[i - 2] = this.ForeColor.B;//B
                        }
                    }
                    Marshal.Copy(bArr, 0, bD.Scan0, byteCount);
                    _revealPassGlyph.UnlockBits(bD);
                }
            }
            catch
            { }
            finally
            {
                // The flag is cleared even when building fails, so later calls can try again.
                isPreparingPassGlyph = false;
            }
        }

        /// <summary>
        /// Обработка события изменения размера
        /// </summary>
        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);
            // Centres the text box vertically: height 19 with a 13-pixel box gives 3 pixels above
            // and below.
            _verticalMargin = (Height - tb.Height) / 2;
            // The right padding reserves the icon width plus a margin on each side, 16 + 2 * 4 =
            // 24. It uses the width from the last build, and the call below rebuilds the icon for
            // the new size.
            Padding = new Padding(Padding.Left, _verticalMargin, _revealPassGlyphRect.Width + _horizontalMargin * 2, _verticalMargin);
            PrepareRevealPassGlyph();
        }

        /// <summary>
        /// Обработка события перерисовки
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_revealPassGlyph == null) return;
            // The icon shows only while the box has focus and holds text. tb_Enter and tb_Leave
            // follow the same rule.
            if (tb.Text.Length > 0 && tb.Focused)
                e.Graphics.DrawImage(_revealPassGlyph, _revealPassGlyphRect);
        }

        /// <summary>
        /// Обработка события, выбрасываемого при уничтожении компонента - освобождаем память
        /// </summary>
        protected override void DestroyHandle()
        {
            // OnPaint checks for null, so after this no icon is painted.
            base.DestroyHandle();
            if (_revealPassGlyph != null)
            {
                _revealPassGlyph.Dispose(); _revealPassGlyph = null;
            }
        }

        #endregion

        #region Mouse events

        private void PasswordBox_MouseDown(object sender, MouseEventArgs e)
        {
            // Only a left press inside the icon reveals the text; '\0' makes the text box show
            // plain characters.
            if (_revealPassGlyphRect.Contains(e.Location) && e.Button == MouseButtons.Left)
                tb.PasswordChar = '\x00';
        }

        private void PasswordBox_MouseUp(object sender, MouseEventArgs e)
        {
            // Any release restores the mask, wherever the pointer is.
            tb.PasswordChar = _passwordChar;
        }

        private void PasswordBox_MouseLeave(object sender, System.EventArgs e)
        {
            // Moving the pointer off the control also restores the mask.
            tb.PasswordChar = _passwordChar;
        }

        #endregion

        #region Key press handling

        /// <summary>
        /// Стреляет при изменении текста внутри компнента TextBox, происходит его перерисовка
        /// </summary>
        private void tb_TextChanged(object sender, System.EventArgs e)
        {
            //Пусто - очищаем иконку
            if (tb.Text.Length == 0)
            {
                // Drawing through CreateGraphics is immediate and not kept. A later repaint goes
                // through OnPaint, which applies the same text and focus rule.
                this.CreateGraphics().Clear(tb.BackColor);
                bitmapIsPainted = false;
            }
            //Пароль введен
            // - если не был нарисован битмап и установлен фокус - рисуем битмап 
            // (нужно в том случае, если в код был введен пароль, но не введен в компонент)
            else if (!bitmapIsPainted && tb.Focused)
            {
                // bitmapIsPainted keeps the icon from being redrawn on every keystroke. It is
                // reset only when the text becomes empty.
                this.CreateGraphics().DrawImage(_revealPassGlyph, _revealPassGlyphRect);
                bitmapIsPainted = true;
            }
            //Вызываем событие TextChanged, чтобы оно сработало и у внешних подписчиков.
            OnTextChanged(e);
        }

        /// <summary>
        /// Перенаправление события KeyDown
        /// </summary>
        private void tb_KeyDown(object sender, KeyEventArgs e)
        {
            // Forwarded so handlers attached to PasswordBox receive keys typed into the inner box.
            OnKeyDown(e);
        }

        /// <summary>
        /// Перенаправление события KeyUp
        /// </summary>
        private void tb_KeyUp(object sender, KeyEventArgs e)
        {
            OnKeyUp(e);
        }

        /// <summary>
        /// Перенаправление события KeyPress
        /// </summary>
        private void tb_KeyPress(object sender, KeyPressEventArgs e)
        {
            OnKeyPress(e);
        }

        ///Выделить все
        public void SelectAll()
        {
            tb.SelectAll();
        }

        #endregion

        #region Focus processing

        /// <summary>
        /// При получении фокуса ввода отображаем иконку, если в компонент что-то введено
        /// </summary>
        private void tb_Enter(object sender, System.EventArgs e)
        {
            if (tb.Text.Length > 0)
                using (Graphics g = this.CreateGraphics()) g.DrawImage(_revealPassGlyph, _revealPassGlyphRect);
        }

        /// <summary>
        /// При потере фокуса ввода очищаем иконку
        /// </summary>
        private void tb_Leave(object sender, System.EventArgs e)
        {
            // Clears the control's own surface. The text box is a child control and keeps its
            // content.
            using (Graphics g = this.CreateGraphics()) g.Clear(tb.BackColor);
        }

        #endregion

        #region Enabled state processing

        private void PasswordBox_EnabledChanged(object sender, System.EventArgs e)
        {
            if (Enabled)
            {
                // Restores the colour saved on disabling. The BackColor setter also updates the
                // text box.
                this.BackColor = activeStateColor;
            }
            else
            {
                // The colour is saved before it is replaced, so re-enabling brings it back.
                activeStateColor = this.BackColor;
                this.BackColor = System.Drawing.SystemColors.Control;
            }
        }

        #endregion
    }
}
