using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;

using Microsoft.ApplicationBlocks.ExceptionManagement;

using Peldatro.Intercom.Components;
using Peldatro.Intercom.EventManagement;

namespace Peldatro.Intercom.Controls
{
    /// <summary>
    /// Layout, left to right: pictogram at x 6, snapshot frame, then text from
    /// _textHorizontalIndent. SetCurLocation only ever grows the height.
    /// </summary>
    public class NotificationPanel : UserControl
    {
        // Параметры отображения текста
        private int _textHorizontalIndent = 4;      // Горизонтальный отступ
        /// <summary>
        /// Y of the first text line, also kept as a margin below the last line when the panel
        /// grows.
        /// </summary>
        private int _textVerticalIndent = 10;       // Вертикальный отступ

        // Параметры мигания панели (для прекрепления конференции)
        private int _blinkNum = 2;                  // Количество цветов мигания
        /// <summary>
        /// Milliseconds that each highlighted phase and each normal phase lasts in Blink.
        /// </summary>
        private int _blinkPeriod = 500;             // Время задержки между миганиями

        // Список объектов NotificationString для отображения текста
        private List<NotificationString> _strings = new List<NotificationString>();

        // Заливка панели в нормальном состоянии
        private Color _normalColor = Color.FromArgb(81, 81, 81);

        // Заливка панели при выделении
        private Color _highlightedColor = Color.FromArgb(153, 153, 153);

        // Текущий вертикальный размер строки
        private int _curLineHeight;

        // Текущее положение строки для вставки
        private Point _curLocation;

        // Оборачивание для доступа к параметру на запись и на чтение из разных потоков
        private Object _pictogramLock = new Object();

        // Права на отображение пиктограммы
        private Boolean _showPictogram;


        /// <summary>
        /// Shared by all panels. Indents are computed from these when a panel is created or
        /// ShowPictogram is set, so later changes do not move existing text.
        /// </summary>
        public static Size SnapshotSize = new Size(98, 70);

        public static Size PictogramSize = new Size(20, 20);

        // Пиктограмма для отображения
        private Bitmap _pictogram;

        // Масштабный коэффициент высоты строки относительно размера шрифта
        public double LineSpacingFactor { get; set; }

        // Разрешение на отображение пиктограммы
        public Boolean ShowPictogram
        { 
            get
            {
                return _showPictogram;
            }
            set
            {
                _showPictogram = value;

                // With the pictogram: 4 + 98 + 20 + 10 = 132. Without it: 4 + 98 + 2 = 104.
                // Written strings keep their X until the next Size assignment, and then only
                // centered ones move.
                _textHorizontalIndent = 4 + SnapshotSize.Width + (_showPictogram ? PictogramSize.Width + 10 : 2);
            }
        }

        // Пиктограмма
        public Bitmap Pictogram 
        { 
            get
            {
                lock (_pictogramLock)
                {
                    return _pictogram;
                }
            } 
            set
            {
                // Same lock as Paint, which may read the bitmap while another thread replaces it.
                lock (_pictogramLock)
                {
                    _pictogram = value;
                }
            }
        }

        // Родительское событие
        public INotificationEvent ParentEvent { get; private set; }

        // Размер
        public new Size Size {
            get
            {
                return base.Size;
            }
            set
            {
                // The base size is set first because the string widths below read the new Width.
                base.Size = value;
                foreach (NotificationString ns in _strings)
                {
                    // Only WriteLine strings carry a Format. They are stretched over the text
                    // area, e.g. 262 - 132 = 130 px. Write pieces keep their measured size and
                    // place.
                    if (ns.Format != null)
                    {
                        ns.Size = new Size(Width - _textHorizontalIndent, ns.Size.Height);
                        ns.Location = new Point(_textHorizontalIndent, ns.Location.Y);
                    }
                }
            }
        }

        // Положение и размер рамки со снимком
        public Rectangle SnapshotRect { get; private set; }

        /// <summary>
        /// These are static and created by the first panel, so the "no data" text uses that panel's
        /// BackColor in every panel.
        /// </summary>
        static SolidBrush infoBrush = null;
        static StringFormat infoFmt = null;

        public NotificationPanel(INotificationEvent evt)
        {
            InitializeComponent();

            LineSpacingFactor = 2;
            // Sets the backing field directly, so the next line repeats the indent formula from
            // ShowPictogram.
            _showPictogram = true;

            _textHorizontalIndent = 4 + SnapshotSize.Width + (_showPictogram ? PictogramSize.Width + 10 : 2);
			_curLocation = new Point(_textHorizontalIndent, _textVerticalIndent);

            ParentEvent = evt;

            if (infoBrush == null)
            {
                infoBrush = new SolidBrush(BackColor);
            }
            if (infoFmt == null)
            {
                infoFmt = new StringFormat()
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center
                };
            }
        }

        // Вывести строку на панель, переход на новую строку
        public void WriteLine(string text, Font font, Color color, String elementName = "")
        {
            try
            {
                SetCurLocation(font);

                // EndLine true makes the next Write or WriteLine start one row lower.
                NotificationString str = new NotificationString(this, elementName, text, font, color, _curLocation, true);
                str.Size = new Size(Width - _textHorizontalIndent, str.Size.Height);
                // A non-null Format marks this string for re-layout in the Size setter and draws
                // it centered in its box.
                str.Format = new StringFormat();
                str.Format.Alignment = StringAlignment.Center;
                _strings.Add(str);
            }
            catch (Exception e)
            {
                // Any failure, including one from SetCurLocation, is rethrown wrapped, and nothing
                // is added to _strings.
                throw new Exception(EventManagement.ErrorMessages.NotificationPanelWirteError, e);
            }
        }

        // Вывести строку на панель, продолжить вывод на той же строке
        public void Write(string text, Font font, Color color, String elementName = "")
        {
            try
            {
                SetCurLocation(font);

                // EndLine false lets the next call continue on this row, to the right of this
                // piece.
                _strings.Add(new NotificationString(this, elementName, text, font, color, _curLocation, false));
            }
            catch (Exception e)
            {
                throw new Exception(EventManagement.ErrorMessages.NotificationPanelWirteError, e);
            }
        }

        // Редактирвание параметров элемента
        public void EditElementText(string elementName, string newText)
        {
            // Only the first string with a matching name changes, and unnamed strings all share ""
            // as their name. Size is not remeasured and nothing is invalidated.
            foreach (NotificationString ns in _strings)
            {
                // Поиск искомого элемента
                if (ns.Name == elementName)
                {
                    ns.Text = newText;

                    break;
                }
            }
        }

        // Подсчет координаты для следующей строки и увеличение высоты панели при необходимости
        private void SetCurLocation(Font font)
        {
            try
            {
                // Расчет размера строки
                _curLineHeight = (int)Math.Ceiling(font.Size * LineSpacingFactor);

                // Проверить параметры последней записанной строки
                bool isNewLine = false;
                bool isConnectLine = false;
                // With no strings yet neither flag is set, and the first line stays at Y =
                // _textVerticalIndent.
                if (_strings.Count > 0)
                {
                    // Если последняя строка завершена переходом, нужна новая строка, иначе вывод продолжается на той же
                    if (_strings[_strings.Count - 1].EndLine == true)
                    {
                        isNewLine = true;
                    }
                    else
                    {
                        isConnectLine = true;
                    }
                }

                // Перед выводом новой строки расчитать координаты для вывода
                if (isNewLine == true)
                {
                    // Y advances before the height check so that the growth covers the new row.
                    _curLocation = new Point(_curLocation.X, _curLocation.Y + _curLineHeight);
                }

                // Если координаты выходят за границы панели, увеличить её размер
				int neededHeight = _curLocation.Y + _curLineHeight + _textVerticalIndent;
				// For a first 9 pt line: 10 + 18 + 10 = 38, so the default 24 px panel grows to
				// 38.
				if (Height < neededHeight)
                {
					// This goes through the new Size setter, so centered strings are re-laid out
					// too.
					Size = new Size(Width, neededHeight);
				}

                // Перед выводом строки для продолжения вывода текста установить следюющую
                if (isConnectLine == true)
                {
                    // The continuation X follows the previous piece's location and
                    // measured width. Y stays on the current row.
                    _curLocation = new Point(_strings[_strings.Count - 1].Location.X + _strings[_strings.Count - 1].Size.Width, _curLocation.Y);
                }
                else
                {
                    _curLocation = new Point(_textHorizontalIndent, _curLocation.Y);
                }
            }
            catch (Exception e)
            {
                throw new Exception(EventManagement.ErrorMessages.NotificationPanelSetStringLocation, e);
            }
        }

        // Выделение элемента
        private void NotificationPanel_MouseEnter(object sender, EventArgs e)
        {
            BackColor = _highlightedColor;
            Invalidate();
        }

        // Убрать выделение элемента
        private void NotificationPanel_MouseLeave(object sender, EventArgs e)
        {
            BackColor = _normalColor;
            Invalidate();
        }

        // Мигание панели
        public void Blink()
        {
            // Captured on the calling thread. The pool thread below only posts color changes to
            // it, because controls must be touched on their UI thread.
            SynchronizationContext syncContext = DisplayManager.Instance.UIContext;

            // Запустить задачу в отдельном потоке
            ThreadPool.QueueUserWorkItem(new WaitCallback(obj =>
                {
                    try
                    {
                        // Each cycle highlights and then restores for _blinkPeriod each: 2 x (500
                        // + 500) ms = 2 s. Only the pool thread sleeps.
                        for (int i = 0; i < _blinkNum; i++)
                        {
                            // Выделить
                            syncContext.Post(obj1 =>
                            {
                                BackColor = _highlightedColor;
                                Invalidate();
                            }, null);

                            Thread.Sleep(_blinkPeriod);

                            // Отменить выделение
                            syncContext.Post(obj2 =>
                            {
                                BackColor = _normalColor;
                                Invalidate();
                            }, null);

                            Thread.Sleep(_blinkPeriod);
                        }
                    }
                    catch (Exception ex)
					{
						// Published instead of thrown, because an unhandled exception on a pool
						// thread ends the process.
						ExceptionManager.Publish(new Exception(EventManagement.ErrorMessages.NotificationPanelBlinkError, ex));
					}
                }), null);
        }

        /// <summary>
        /// This hides Dispose() rather than overriding it. A call through a Control or IDisposable
        /// reference runs only the base disposal and leaves _strings filled.
        /// </summary>
        public new void Dispose()
        {
            _strings.Clear();
            base.Dispose();
        }

        private void NotificationPanel_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                // Cleared with BackColor so that hover and Blink colors cover the whole panel.
                e.Graphics.Clear(BackColor);

                // Пиктограмма
                if (_showPictogram == true)
                {
                    lock (_pictogramLock)
                    {
                        // Monitor locks are reentrant, so the getter's own lock on the same object
                        // does not block here.
                        if (Pictogram != null)
                            e.Graphics.DrawImage(Pictogram, new Rectangle(6, (Height - PictogramSize.Height) / 2,
                                                                                PictogramSize.Width, PictogramSize.Height));
                    }
                }

                // Изображение
                SnapshotRect = new Rectangle(new Point(_showPictogram == true ? PictogramSize.Width + 12 : 4, (Height - SnapshotSize.Height) / 2 + 1), SnapshotSize);

                // ParentEvent must be a BaseEvent. Otherwise the cast throws and the rest of the
                // paint is skipped through the catch below.
                Bitmap image = ((BaseEvent)ParentEvent).NotificationPreview;

                if (image != null)
                {
                    // SnapshotRect starts at x 32 with the pictogram or x 4 without it, and is
                    // vertically centered. A height of 90 gives y = (90 - 70) / 2 + 1 = 11.
                    e.Graphics.DrawImage(image, SnapshotRect);
                }
                else
                {
                    e.Graphics.FillRectangle(Brushes.Black, SnapshotRect);

                    // The placeholder text uses the first string's font, or the control font when
                    // nothing has been written.
                    Font f = _strings != null && _strings.Count > 0 ? _strings[0].Font : Font;

                    e.Graphics.DrawString(Messages.NoData, f, infoBrush, SnapshotRect, infoFmt);
                }

                // Текст строки
                foreach (NotificationString ns in _strings)
                {
                    ns.Draw(e.Graphics);
                }
            }
            catch (Exception ex)
			{
				// Publishing keeps a paint failure from escaping the Paint event. Strings after
				// the failing step are not drawn.
				ExceptionManager.Publish(new Exception(ErrorMessages.NotificationPanelPaintError, ex));
			}
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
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
            this.SuspendLayout();
            // 
            // NotificationPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.DoubleBuffered = true;
            this.Name = "NotificationPanel";
            this.Size = new System.Drawing.Size(262, 24);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.NotificationPanel_Paint);
            this.MouseEnter += new System.EventHandler(this.NotificationPanel_MouseEnter);
            this.MouseLeave += new System.EventHandler(this.NotificationPanel_MouseLeave);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
