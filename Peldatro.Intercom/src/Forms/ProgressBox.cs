/*
 * Shows a borderless progress window with a busy stripe, a message and an OK button while some
 * task runs, and lets other threads update or finish it. The constructor sets caption and text;
 * Load starts the stripe, shows the close button only if IsCancellationSupported and centres the
 * window. While _isBusy is true, OK, Enter and Escape do nothing; StopReportProgress clears it,
 * shows the close button and enables OK, marshalling to the UI thread when needed. OK or Enter
 * then raises TaskFinishedHandler, while the header close button raises
 * PogressCancelRequestHandler at any time.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Peldatro.ApplicationEnviroment;
using Peldatro.Intercom.Components;
using System.Threading;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Intercom.Forms
{
    /*!	\brief	Помощник класс при отображении сообщений на форме
     */
    public partial class ProgressBox : Form
    {
        /// <summary>
        /// Read only in Load, so it must be set before the form is first shown.
        /// </summary>
        public bool IsCancellationSupported { get; set; }
        /// <summary>
        /// Starts true and is cleared only by StopReportProgress; nothing sets it back.
        /// </summary>
        private bool _isBusy = true;
        /// <summary>
        /// Cursor offset from the form's top-left corner during a header drag; null when not
        /// dragging.
        /// </summary>
        private Size? _mouseGrabOffset;

        /*! \brief Событие возникающее при запросе отмены
         *   \return PogressCancelRequestDelegate
         */
        public event PogressCancelRequestDelegate PogressCancelRequestHandler;
        /*! \brief Событие возникающее при завершении задачи
         *   \return TaskFinishedDelegate
         */
        public event TaskFinishedDelegate TaskFinishedHandler;

        /*! \brief Конструктор окна уведомления о текущей задачи
          */
        public ProgressBox(string text, string caption)
        {
            // Set before InitializeComponent so resources load for the application culture.
            Thread.CurrentThread.CurrentUICulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;

            InitializeComponent();
            // An empty caption keeps the designer caption.
            header.Caption = caption == "" ? header.Caption : caption;
            SetContentText(text);
        }

        /// <summary>
        /// Relies on content resizing itself when its text changes; the height difference is added
        /// to the form and the stripe and button move by the same amount. A label growing from 40
        /// to 72 pixels makes the form 32 pixels taller and moves both controls 32 down; a negative
        /// difference shrinks the form.
        /// </summary>
        private void SetContentText(string text)
        {
            int prevHeight = content.Height;
            content.Text = text;
            int deltaHeight = content.Height - prevHeight;
            if (deltaHeight != 0)
            {
                Height += deltaHeight;
                busyStripe.Location = new Point(busyStripe.Location.X, busyStripe.Location.Y + deltaHeight);
                btOk.Location = new Point(btOk.Location.X, btOk.Location.Y + deltaHeight);
                this.Invalidate();
            }
            else
            {
                content.Invalidate();
            }
        }

        /// <summary>
        /// Positioned in Load because Owner is only known once the form has been shown with it.
        /// </summary>
        private void ProgressBox_Load(object sender, EventArgs e)
        {
            busyStripe.StartReportProgress();
            header.BtCloseVisible = IsCancellationSupported;
            if (Owner != null)
                Location = new Point(
                    Owner.Left + Owner.Width / 2 - Width / 2,
                    Owner.Top + Owner.Height / 2 - Height / 2);
                else 
                    StartPosition = FormStartPosition.CenterScreen;
        }

        /*! \brief Метод останавливает индикатор выполнения, разрешает закрытие окна и выводит итоговое сообщение
         *   \param text текст. По умолчанию String.Empty
         *   \param caption заглавие. По умолчанию String.Empty
         */
        public void StopReportProgress(string text = "", string caption = "")
        {
            // Set before marshalling, so the flag changes on the calling thread even while the UI
            // update is still pending. An empty text clears the message, while an empty caption
            // keeps the current one.
            _isBusy = false;
            if (busyStripe.InvokeRequired)
            {
                busyStripe.Invoke(new MethodInvoker(delegate
                {
                    busyStripe.StopReportProgress();
                    header.BtCloseVisible = true;
                    btOk.Enabled = true;
                    header.Caption = caption == "" ? header.Caption : caption;
                    SetContentText(text);
                }));
            }
            else
            {
                busyStripe.StopReportProgress();
                header.BtCloseVisible = true;
                btOk.Enabled = true;
                header.Caption = caption == "" ? header.Caption : caption;
                SetContentText(text);
            }
        }

        /*! \brief Метод испульзуется при необходимости замены сообщения на окне при выполнении в другом потоке
         *   \param text текст. По умолчанию String.Empty
         *   \param caption заглавие. По умолчанию String.Empty
         */
        public void ChangeText(string text, string caption = "")
        {
            // Invoke is used even on the UI thread; it needs the form's window handle to have been
            // created.
            content.Invoke(new MethodInvoker(delegate
            {
                header.Caption = caption == "" ? header.Caption : caption;
                SetContentText(text);
            }));
        }

        /// <summary>
        /// Passes _isBusy so subscribers know whether the task was still running when the user
        /// closed the window.
        /// </summary>
        private void OnPogressCancelRequest()
        {
            if (PogressCancelRequestHandler != null)
                PogressCancelRequestHandler(_isBusy);
        }

        private void OnTaskFinished()
        {
            if (TaskFinishedHandler != null)
                TaskFinishedHandler();
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            // Ignored until StopReportProgress has cleared _isBusy.
            if (!_isBusy)
            {
                this.DialogResult = DialogResult.OK;
                this.Visible = false;
                this.Close();
                OnTaskFinished();
            }
        }

        /// <summary>
        /// Allowed even while busy; the stripe is disposed before the form closes, and subscribers
        /// are told afterwards.
        /// </summary>
        private void header_Close(object sender, EventArgs e)
        {
                this.DialogResult = DialogResult.Cancel;
                busyStripe.Dispose();
                this.Visible = false;
                this.Close();
                OnPogressCancelRequest();
           
        }

        private void header_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || WindowState == FormWindowState.Maximized)
                return;

            _mouseGrabOffset = new Size(
                (e.Location.X + this.PointToClient(((Control)sender).Parent.PointToScreen(((Control)sender).Location)).X),
                (e.Location.Y + this.PointToClient(((Control)sender).Parent.PointToScreen(((Control)sender).Location)).Y));
        }

        private void header_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;

            _mouseGrabOffset = null;
        }

        private void header_MouseMove(object sender, MouseEventArgs e)
        {
            if (_mouseGrabOffset == null)
                return;

            Location = new Point((Cursor.Position.X - _mouseGrabOffset.Value.Width), (Cursor.Position.Y - _mouseGrabOffset.Value.Height));
            
        }

        /// <summary>
        /// Draws a 4-pixel grey frame whose rectangle starts at (3, 3) and is 6 pixels smaller than
        /// the form in each direction, then a 1-pixel dark line around the outermost pixels.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int borderWidth = 4;
            Pen pen = new Pen(Color.FromArgb(81, 81, 81), borderWidth);
            e.Graphics.DrawRectangle(pen, new Rectangle(borderWidth / 2 + 1, borderWidth / 2 + 1, Width - borderWidth - 2, Height - borderWidth - 2));
            pen.Dispose();
            pen = new Pen(Color.FromArgb(32, 32, 32), 1);
            e.Graphics.DrawRectangle(pen, new Rectangle(0, 0, Width - 1, Height - 1));
            pen.Dispose();
            
        }


        /// <summary>
        /// Escape only closes, raising neither event; F1 passes the form to FileAssoc.OpenPdfDoc
        /// even while busy.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                if (!_isBusy)
                {
                    this.DialogResult = DialogResult.OK;
                    this.Visible = false;
                    this.Close();
                    OnTaskFinished();
                }
            }
            else if (keyData == Keys.Escape)
            {
                if (!_isBusy)
                {
                    this.DialogResult = DialogResult.Cancel;
                    this.Visible = false;
                    this.Close();
                }
            }
            else if ((keyData == (Keys.F1)))
            {
                FileAssoc.OpenPdfDoc(this);
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Restarts the stripe every time the form becomes visible again, in addition to the start
        /// in Load.
        /// </summary>
        private void ProgressBox_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
                busyStripe.StartReportProgress();
        }

    }
}
