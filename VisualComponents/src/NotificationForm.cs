using System;
using System.Drawing;
using System.Windows.Forms;

namespace VisualComponents
{
    /// <summary>
    /// Всплывающее окно.
    /// </summary>
    public partial class NotificationForm : Form
    {
        /// <summary>
        /// Событие,возникающее при нажатии окна.
        /// </summary>
        public event EventHandler Clicked;

        /// <summary>
        /// Default display time in milliseconds: 15000 ms keeps the window up for 15 seconds before
        /// the timer closes it.
        /// </summary>
        public const int defaultTimeout = 15000;

        int Timeout;
        Timer closeTimer = new Timer();
        Form mainForm;
        Font caption_font, text_font;
        bool hasBorder;
        int borderWidth = 4;
        Color borderColor = Color.FromArgb(81, 81, 81);

        /// <summary>
        /// Срабатывает при нажатии нотификации.
        /// </summary>
        void OnClicked()
        {
            if (Clicked != null)
                Clicked(this, EventArgs.Empty);
        }

        /// <summary>
        /// График показа всплывающего окна.
        /// </summary>
        /// <param name="mainform">Главное окно.</param>
        /// <param name="caption">Заголовок всплывающего окна.</param>
        /// <param name="text">Текст всплывающего окна.</param>
        /// <param name="timeout">Время показа, мс</param>
        public NotificationForm(Form mainform, string caption = "", string text = "", int timeout = defaultTimeout)
        {
            InitializeComponent();
            Location = new Point((Screen.PrimaryScreen.WorkingArea.Right - this.Width), (Screen.PrimaryScreen.WorkingArea.Bottom - this.Height));
            mainForm = mainform;
            // Hiding or showing the main window closes the notification. The close method
            // unsubscribes, so the main form stops referencing this window once it is gone.
            mainForm.VisibleChanged += close;
            caption_lbl.Text = caption;
            text_lbl.Text = text;
            Timeout = timeout;
            Paint += new PaintEventHandler(NotificationForm_Paint);
        }

        /// <summary>
        /// Метод показа всплывающего окна.
        /// </summary>
        /// <param name="mainform">Главное окно.</param>
        /// <param name="img">Изображение всплывающего окна.</param>
        /// <param name="caption">Заголовок всплывающего окна.</param>
        /// <param name="text">Текст всплывающего окна.</param>
        /// <param name="timeout">Время показа, мс</param>
        public NotificationForm(Form mainform, Image img = null, string caption = "", string text = "", int timeout = defaultTimeout)
        {
            InitializeComponent();
            // Puts the window flush against the bottom-right corner of the primary screen's
            // working area, above the taskbar. With a 1920x1040 working area and a 230x72 window,
            // the corner is at (1690, 968).
            Location = new Point((Screen.PrimaryScreen.WorkingArea.Right - this.Width), (Screen.PrimaryScreen.WorkingArea.Bottom - this.Height));
            mainForm = mainform;
            mainForm.VisibleChanged += close;
            Picture = img;
            caption_lbl.Text = caption;
            text_lbl.Text = text;
            Timeout = timeout;
        }

        /// <summary>
        /// Метод показа всплывающего окна.
        /// </summary>
        /// <param name="img">Изображение всплывающего окна.</param>
        /// <param name="caption">Заголовок всплывающего окна.</param>
        /// <param name="text">Текст всплывающего окна.</param>
        /// <param name="timeout">Время показа, мс</param>
        public NotificationForm(Image img = null, string caption = "", string text = "", int timeout = defaultTimeout)
        {
            InitializeComponent();
            Location = new Point((Screen.PrimaryScreen.WorkingArea.Right - this.Width), (Screen.PrimaryScreen.WorkingArea.Bottom - this.Height));
            Picture = img;
            caption_lbl.Text = caption;
            text_lbl.Text = text;
            Timeout = timeout;
        }

        /// <summary>
        /// Срабатывает при инициализации окна.
        /// </summary>
        void NotificationForm_Load(object sender, EventArgs e)
        {
            ShowInTaskbar = false;
            ShowIcon = false;
            this.TopMost = true;
            this.TopLevel = true;

            // The timer starts at Load rather than in a constructor, so the timeout counts from
            // when the window is shown. A Timer interval below 1 throws, so timeout must be
            // positive.
            closeTimer.Tick += close;
            closeTimer.Interval = Timeout;
            closeTimer.Start();

            #region Handle clicks on child controls

            // Clicks on the labels and the picture are raised as a left click on the form itself,
            // so Clicked fires wherever the window is clicked. The fixed coordinates don't reflect
            // the real pointer position.
            text_lbl.MouseClick += (o, ev) => OnMouseClick(new MouseEventArgs(MouseButtons.Left,1,1,1,0));
            caption_lbl.MouseClick += (o, ev) => OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
            Icon_pbx.MouseClick += (o, ev) => OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));

            #endregion
        }

        /// <summary>
        /// Закрвает всплывающее окно.
        /// </summary>
        void close(object sender, EventArgs e)
        {
            // mainForm is null when the window was built without a main form, and then there is
            // nothing to unsubscribe.
            if (mainForm != null)
            {
                mainForm.VisibleChanged -= close;
            }
            // Both the timer tick and the main form's VisibleChanged lead here. Stopping the timer
            // first keeps it from firing again.
            closeTimer.Stop();
            closeTimer.Dispose();
            Close();
            Dispose();
        }

        /// <summary>
        /// Допустимый шрифт заголовка.
        /// </summary>
        public Font Caption_font
        {
            get { return caption_font; }
            set
            {
                if(value!=null)
                {
                    caption_font = value;
                    // Only the font family is taken from the given font. The label keeps its own
                    // size and style, and null is ignored.
                    this.caption_lbl.Font = new Font(value.FontFamily, caption_lbl.Font.Size, caption_lbl.Font.Style);
                }
            }
        }

        /// <summary>
        /// Допустимый шрифт контента.
        /// </summary>
        public Font Text_font
        {
            get { return text_font; }
            set
            {
                if(value!=null)
                {
                    text_font = value;
                    // Same rule as the caption: only the family changes, and null is ignored.
                    this.text_lbl.Font = new Font(value.FontFamily, text_lbl.Font.Size, text_lbl.Font.Style);
                }
            }
        }

        /// <summary>
        /// Есть ли граница у всплывающего окна?
        /// </summary>
        public bool HasBorder
        {
            get { return hasBorder; }
            set { hasBorder = value; }
        }

        /// <summary>
        /// Ширина границы.
        /// </summary>
        public int BorderWidth
        {
            get { return borderWidth; }
            set { borderWidth = value; }
        }

        /// <summary>
        /// Цвет границы.
        /// </summary>
        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; }
        }

        /// <summary>
        /// Цвет фона.
        /// </summary>
        public Color BackGroundColor
        {
            get { return this.BackColor; }
            set { this.BackColor = value; }
        }

        /// <summary>
        /// Цвет заголовка.
        /// </summary>
        public Color CaptionColor
        {
            get { return caption_lbl.ForeColor; }
            set { caption_lbl.ForeColor = value; }
        }

        /// <summary>
        /// Цвет текста.
        /// </summary>
        public Color TextColor
        {
            get { return text_lbl.ForeColor; }
            set { text_lbl.ForeColor = value; }
        }

        /// <summary>
        /// Изображение.
        /// </summary>
        public Image Picture
        {
            get { return Icon_pbx.Image; }
            set { Icon_pbx.Image = value; }
        }

        /// <summary>
        /// Срабатывает при отрисовке окна.
        /// </summary>
        void NotificationForm_Paint(object sender, PaintEventArgs e)
        {
            if (hasBorder)
            {
                // The pen stroke is centred on the rectangle's edge, so insetting by half the
                // width keeps the whole stroke inside the window. Width 4 on 230x72 gives (2, 2,
                // 226, 68).
                Rectangle borderRect = new Rectangle(borderWidth / 2, borderWidth / 2, this.Width - borderWidth, this.Height - borderWidth);
                Graphics g = e.Graphics;
                using (Pen pen = new Pen(BorderColor, borderWidth))
                {
                    g.DrawRectangle(pen, borderRect);
                }
            }
        }

        /// <summary>
        /// Срабатывает при щелчке на окне.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            // An exception from a Clicked subscriber or from the base handler does not propagate
            // out of the click.
            try
            {
                OnClicked();
                base.OnMouseClick(e);
            }
            catch { }
        }

    }
}
