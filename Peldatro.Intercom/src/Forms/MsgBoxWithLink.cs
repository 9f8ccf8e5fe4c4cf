/*
 * Shows a borderless, non-modal message box with a text label, a clickable link and an OK button,
 * and reports how it was closed through the MsgBoxClosingHandler event. Show builds and displays
 * the form either on the current thread or on the main window's thread, depending on whether a
 * Form method is on the current call stack. Every close path (OK button, header close button,
 * Enter, Escape) sets DialogResult, closes the form and then invokes the stored handler with that
 * result. The header, label and table panel share one set of mouse handlers that let the user drag
 * the window.
 */
namespace Peldatro.Intercom.Forms
{
    using System;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;
    using Peldatro.ApplicationEnviroment;
    using Components;
    using Microsoft.ApplicationBlocks.ExceptionManagement;

    /*! \brief Form всплывающего окна сообщения со ссылкой
     */
    public partial class MsgBoxWithLink : Form
    {
        /// <summary>
        /// Backing delegate for MsgBoxClosingHandler; null until a handler is added. The close
        /// paths read it directly to call subscribers.
        /// </summary>
        private MsgBoxClosingHandler _msgBoxClosingHandler;
        /// <summary>
        /// Cursor position relative to the form's top-left corner, set on left-button press and
        /// cleared on release; null means no drag is in progress.
        /// </summary>
        private Size? _mouseGrabOffset;
        /// <summary>
        /// Most recently created box; each Show call overwrites it.
        /// </summary>
        private static MsgBoxWithLink msgBox;
        /*!	\brief Событие возникающее при закрытии всплывающего окна
        *   \return MsgBoxClosingHandler
        */
        public event MsgBoxClosingHandler MsgBoxClosingHandler
        {
            // Lock-free add: combines the handler with the current value and swaps it in only if
            // the field still holds that value, retrying when another thread changed it in
            // between.
            add
            {
                MsgBoxClosingHandler tmpMsgBoxHandler = _msgBoxClosingHandler;
                MsgBoxClosingHandler previousHandler;
                do
                {
                    previousHandler = tmpMsgBoxHandler;
                    MsgBoxClosingHandler combinedHandler = (MsgBoxClosingHandler)Delegate.Combine((MulticastDelegate)previousHandler, (value));
                    tmpMsgBoxHandler = System.Threading.Interlocked.CompareExchange(ref _msgBoxClosingHandler, combinedHandler, previousHandler);
                } while ((tmpMsgBoxHandler != previousHandler));
            }
            // Same compare-and-swap retry as add, using Delegate.Remove; removing a handler that
            // is not subscribed leaves the field unchanged.
            remove
            {
                MsgBoxClosingHandler tmpMsgBoxHandler = _msgBoxClosingHandler;
                MsgBoxClosingHandler previousHandler;
                do
                {
                    previousHandler = tmpMsgBoxHandler;
                    MsgBoxClosingHandler reducedHandler = (MsgBoxClosingHandler)Delegate.Remove((MulticastDelegate)previousHandler, (value));
                    tmpMsgBoxHandler = System.Threading.Interlocked.CompareExchange(ref _msgBoxClosingHandler, reducedHandler, previousHandler);
                } while ((tmpMsgBoxHandler != previousHandler));
            }
        }

        /*! \brief Конструктор формы уведомления пользователя о текущей задачи
         */
        public MsgBoxWithLink()
        {
            // The culture is set before InitializeComponent so that ApplyResources loads text and
            // layout for the application culture rather than the thread's default.
            Thread.CurrentThread.CurrentUICulture = ApplicationEnviroment.AppCulture;
            Thread.CurrentThread.CurrentCulture = ApplicationEnviroment.AppCulture;
            this.Invalidate();
            InitializeComponent();
            // Keeps the designer font size but forces the Segoe UI family.
            content_lbl.Font = new Font(new FontFamily("Segoe UI"), content_lbl.Font.Size);
            content_lbl.MouseMove += MouseMove;
            content_lbl.MouseUp += MouseUp;
            content_lbl.MouseDown += MouseDown;
            msgbox_header.MouseMove += MouseMove;
            msgbox_header.MouseUp += MouseUp;
            msgbox_header.MouseDown += MouseDown;
            // Header close counts as a cancel; the result is set before Close so the handler
            // receives Cancel.
            msgbox_header.Close += (o, e) =>
            {
                this.DialogResult = DialogResult.Cancel;
                this.Close();
                if (_msgBoxClosingHandler != null) _msgBoxClosingHandler(this.DialogResult);
            };
            // Registering the same three handlers on the panel lets a drag start on any empty part
            // of the body.
            tlp.MouseMove += MouseMove;
            tlp.MouseUp += MouseUp;
            tlp.MouseDown += MouseDown;
        }

        /// <summary>
        /// The handler is invoked after Close, so subscribers run once the form is already closing.
        /// </summary>
        private void btOk_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
            if (_msgBoxClosingHandler != null) _msgBoxClosingHandler(this.DialogResult);
        }

        /*! \brief Метод вызывается при необходимости показывает всплывающее окно с переданными параметрами url, text, buttons, caption, owner
         *  \param url - адрес
         *  \param text - текст
         *  \param caption - опциональный параметр определнный заглавие окна
         *  \param handler - обработчик, вызываемый при закрытии окна
         *  \param owner - объект для всплывающего окна
         *  \param buttons - варианты нажатие на кнопку для всплывающего окна
         *  \return DialogResult
         */
        public static DialogResult Show(Form owner,
            string text,
            string url, 
            string caption = "", 
            MsgBoxClosingHandler handler = null,
            MessageBoxButtons buttons = MessageBoxButtons.OK)
        {
            // Returns OK as soon as the box is shown, not when the user closes it; the user's
            // choice arrives only through the handler. Cancel is returned only when building or
            // showing the box throws, after the error is published.
            try
            {
                bool parentformExist = false;
                // Scans every frame; parentformExist becomes true only when some frame's method is
                // declared on System.Windows.Forms.Form itself, not a subclass. Then the box is
                // built on the current thread; otherwise on the main window's thread.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace(true);
                foreach (System.Diagnostics.StackFrame sf in st.GetFrames())
                {
                    Type type = sf.GetMethod().ReflectedType;
                    if (type == typeof(System.Windows.Forms.Form))
                    {
                        parentformExist = true;
                    }
                }
                if (parentformExist)
                {
                    msgBox = new MsgBoxWithLink();

                    if (handler != null) msgBox.MsgBoxClosingHandler += handler;
                    // Only an exact empty string selects the default Messages.Message caption;
                    // null is assigned as it is.
                    msgBox.msgbox_header.Caption = caption == string.Empty ? Messages.Message : caption;
                    msgBox.link_lbl.Text = url;
                    msgBox.content_lbl.Text = text;
                    // Measures the wrapped text at the label's current width with unlimited height
                    // to get the height the text needs.
                    Size stringSize = new Size(msgBox.content_lbl.Width, Int32.MaxValue);
                    stringSize = TextRenderer.MeasureText(text, msgBox.content_lbl.Font, stringSize, TextFormatFlags.WordBreak);
                    // stringSize is not recomputed, so the loop ends only when content_lbl.Height,
                    // as the form grows by 20 pixels per pass, reaches the measured height.
                    while (stringSize.Height > msgBox.content_lbl.Height)
                    {
                        msgBox.Height += 20;
                    }
                    // Centres on the owner: with owner Left 100, Width 800 and box Width 400, x =
                    // 100 + 400 - 200 = 300; without an owner the system centres the box on
                    // screen.
                    if (owner!= null)
                        msgBox.Location = new Point(owner.Left + owner.Width / 2 - msgBox.Width / 2, owner.Top + owner.Height / 2 - msgBox.Height / 2);
                    else
                        msgBox.StartPosition = FormStartPosition.CenterScreen;

                    msgBox.Show(owner);
                    return DialogResult.OK;
                }
                else
                {
                    // Invoke blocks until the delegate has run on the main window's thread, so
                    // that thread creates and shows the box and owns it.
                    MainForm mainFormInstance = Program.MainWindow;
                    mainFormInstance.Invoke((MethodInvoker)delegate
                    {
                        msgBox = new MsgBoxWithLink();
                        if (handler != null) msgBox.MsgBoxClosingHandler += handler;
                        msgBox.msgbox_header.Caption = caption == string.Empty ? Messages.Message : caption;
                        msgBox.link_lbl.Text = url;
                        msgBox.content_lbl.Text = text;
                        Size stringSize = new Size(msgBox.content_lbl.Width, Int32.MaxValue);
                        stringSize = TextRenderer.MeasureText(text, msgBox.content_lbl.Font, stringSize, TextFormatFlags.WordBreak);
                        while (stringSize.Height > msgBox.content_lbl.Height)
                        {
                            msgBox.Height += 20;
                        }
                        if (owner!= null)
                            msgBox.Location = new Point(owner.Left + owner.Width / 2 - msgBox.Width / 2, owner.Top + owner.Height / 2 - msgBox.Height / 2);
                        else
                            msgBox.StartPosition = FormStartPosition.CenterScreen;

                        msgBox.Show(owner); 
                    });
                    return DialogResult.OK;
                }
            }
            catch (Exception e)
            {
                // The message template is formatted with the box text so the published error
                // identifies which message failed.
                ExceptionManager.Publish(new Exception(string.Format(ErrorMessages.MsgBoxCloseError, text), e));
            }
            return DialogResult.Cancel;
        }
        /// <summary>
        /// e.Location is relative to the sender; adding the sender's position converted to form
        /// coordinates gives the offset from the form origin. For a label at (10, 40) clicked at
        /// (5, 3) the offset is (15, 43). Dragging is disabled while maximized.
        /// </summary>
        private void MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || WindowState == FormWindowState.Maximized)
                return;

            _mouseGrabOffset = new Size(
                (e.Location.X + this.PointToClient(((Control)sender).Parent.PointToScreen(((Control)sender).Location)).X),
                (e.Location.Y + this.PointToClient(((Control)sender).Parent.PointToScreen(((Control)sender).Location)).Y));
        }

        private void MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;

            _mouseGrabOffset = null;
        }

        /// <summary>
        /// With no border the form origin and client origin coincide, so subtracting the grab
        /// offset from the screen cursor gives the new Location; cursor at (300, 200) with offset
        /// (15, 43) puts the form at (285, 157).
        /// </summary>
        private void MouseMove(object sender, MouseEventArgs e)
        {
            if (_mouseGrabOffset == null)
                return;

            Location = new Point((Cursor.Position.X - _mouseGrabOffset.Value.Width), (Cursor.Position.Y - _mouseGrabOffset.Value.Height));
        }

        /// <summary>
        /// The 4-pixel pen is centred on the rectangle edges: the left edge at x = 2 covers pixels
        /// 0 to 4, while the top edge at y = -2 lies above the panel, so only the left, right and
        /// bottom sides appear.
        /// </summary>
        private void tlp_Paint(object sender, PaintEventArgs e)
        {
            Rectangle rectangle = new Rectangle(2, -2, ((Control)sender).Width - 4, ((Control)sender).Height);
            Graphics graphics = e.Graphics;
            using (Pen pen = new Pen(Color.FromArgb(81, 81, 81), 4.0f))
                graphics.DrawRectangle(pen, rectangle);
        }

        /// <summary>
        /// Enter and Escape close with OK and Cancel and notify the handler; F1 passes the form to
        /// FileAssoc.OpenPdfDoc. base.ProcessCmdKey is called in every case, so the key is not
        /// reported as handled here.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                this.DialogResult = DialogResult.OK;
                this.Visible = false;
                this.Close();
                if (_msgBoxClosingHandler != null) _msgBoxClosingHandler(this.DialogResult);
            }
            else if (keyData == Keys.Escape)
            {
                this.DialogResult = DialogResult.Cancel;
                this.Visible = false;
                this.Close();
                if (_msgBoxClosingHandler != null) _msgBoxClosingHandler(this.DialogResult);
            }
            else if ((keyData == Keys.F1))
            {
                FileAssoc.OpenPdfDoc(this);
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Text containing "@" is treated as an e-mail address and opened with a mailto: prefix;
        /// anything else is handed to the shell as is. Start failures are published rather than
        /// thrown.
        /// </summary>
        private void link_lbl_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                if (link_lbl.Text.Contains("@"))
                {
                    System.Diagnostics.Process.Start("mailto:" + link_lbl.Text);
                }
                else
                {
                    System.Diagnostics.Process.Start(link_lbl.Text);
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(String.Format(ErrorMessages.OpenLinkError, link_lbl.Text), ex));
            }
        }
    }

}
