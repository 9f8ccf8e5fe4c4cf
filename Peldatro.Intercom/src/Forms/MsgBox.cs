/*
 * Shows a custom borderless message window in place of the standard message box. The window has a
 * caption chosen by level, OK/Cancel or Yes/No buttons, and a bug-report button for errors only.
 * Show checks the call stack to decide whether to build the window directly or marshal the call to
 * the main window's thread. CreateAndShow then builds, sizes, positions and shows the window
 * without blocking. The chosen result reaches the caller only through MsgBoxClosing, raised after
 * closing by the button handlers and by Enter and Esc. The header, label and table panel share one
 * set of drag handlers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using XCtrls_i;
using Peldatro.Intercom.Components;
using Peldatro.Intercom.Properties;

namespace Peldatro.Intercom.Forms
{
    /// <summary>
    /// Окно сообщения для замены стандартного MessageBox'а
    /// </summary>
    public class MsgBox : Form
    {
        //----------------------------------//
        // Data
        //----------------------------------//

        public event MsgBoxClosingHandler MsgBoxClosing;
        
        // Current mouse down position if mouse down is active.
        private Size? _mouseGrabOffset = null;
        /// <summary>
        /// Text of the exception chain built by GetExceptionStack. It is empty when no exception
        /// was given, and it goes to the bug reporter together with the visible text.
        /// </summary>
        private string _detailedMessage = "";
        /// <summary>
        /// Holds only the most recently created box; CreateAndShow replaces it on every call.
        /// </summary>
        private static MsgBox msgBox;

        private IContainer components = null;
        /// <summary>
        /// Custom title bar that stands in for the window frame. Its Close event is routed to the
        /// Cancel path in the constructor.
        /// </summary>
        private FormHeader header;
        private TableLayoutPanel tlp;
        /// <summary>
        /// Holds the message text. Its width drives the text measurement in CreateAndShow.
        /// </summary>
        private Label lblContent;
        /// <summary>
        /// The texts of btOk and btCancel are later compared with Messages.Yes and Messages.No to
        /// decide which DialogResult to report.
        /// </summary>
        private BitmapButton btOk;
        private BitmapButton btCancel;
        /// <summary>
        /// Kept in the layout only for the Error level; the constructor removes it otherwise.
        /// </summary>
        private BitmapButton btReport;

        //----------------------------------//
        // Constructors
        //----------------------------------//

        public MsgBox(MessageBoxButtons buttons, MsgBoxLevel level)
        {
            // Must run first, since every following line touches controls it creates.
            InitializeComponent();

            // Keeps the font size loaded from resources and swaps only the font family.
            lblContent.Font = new Font(new FontFamily("Segoe UI"), lblContent.Font.Size);

            // Setup MouseMove eventHandler
            lblContent.MouseMove += MouseMove;
            lblContent.MouseUp += MouseUp;
            lblContent.MouseDown += MouseDown;

            // Apply MouseUp, MouseMove and MouseDown eventhandlers to header
            header.MouseMove += MouseMove;
            header.MouseUp += MouseUp;
            header.MouseDown += MouseDown;
            
            // Closing from the header goes through the Cancel path. It reports Cancel, or No for a
            // Yes/No set, and raises MsgBoxClosing.
            header.Close += btCancel_Click;
            
            // Apply MouseUp, MouseMove and MouseDown eventhandlers to TableLayoutPanel
            tlp.MouseMove += MouseMove;
            tlp.MouseUp += MouseUp;
            tlp.MouseDown += MouseDown;

            // Если кнопки отправки репорта нет, убираем ее
            if (level != MsgBoxLevel.Error)
            {
                // The designer layout puts report in column 0, OK in column 1 and Cancel in column
                // 2. Removing the report button here frees column 0 for the cases below.
                tlp.Controls.Remove(btReport);
            }

            // Установка видимости кнопок в зависимости от набора
            switch (buttons)
            {
                case MessageBoxButtons.OK:
                    // A lone OK has no Cancel button, but Esc still reports Cancel through
                    // ProcessCmdKey because the Cancel text is left unchanged.
                    tlp.Controls.Remove(btCancel);

                    // Button "Send report", only for Error buttonset
                    if (level == MsgBoxLevel.Error)
                    {
                        // For an Error with only OK, OK moves to the last column, anchored left,
                        // while the report button stays in column 0, anchored right.
                        tlp.SetColumn(btOk, 2);
                        btOk.Anchor = AnchorStyles.Left;
                        btReport.Anchor = AnchorStyles.Right;
                    }

                    break;
                case MessageBoxButtons.OKCancel:
                    // Button "Send report", only for Error buttonset
                    if (level != MsgBoxLevel.Error)
                    {
                        // With no report button, OK moves into the freed column 0 anchored right,
                        // and Cancel is anchored left in column 2.
                        btCancel.Anchor = AnchorStyles.Left;
                        btOk.Anchor = AnchorStyles.Right;
                        tlp.SetColumn(btOk, 0);
                    }

                    break;
                case MessageBoxButtons.YesNo:
                    // Button "Send report", only for Error buttonset
                    if (level != MsgBoxLevel.Error)
                    {
                        btCancel.Anchor = AnchorStyles.Left;
                        btOk.Anchor = AnchorStyles.Right;
                        tlp.SetColumn(btOk, 0);
                    }

                    // These texts are the only marker of a Yes/No set. btOk_Click, btCancel_Click
                    // and ProcessCmdKey compare against them to report Yes or No.
                    btCancel.Text = Messages.No;
                    btOk.Text = Messages.Yes;
                    break;
                default:
                    // Any other button set keeps OK and hides Cancel. The unsupported set is
                    // published, not thrown.
                    btCancel.Visible = false;
                    ExceptionManager.Publish(new Exception(
                        string.Format("MsgBox: Unsupported button set: {0}. Using OK.", buttons.ToString())));
                    break;
            }
        }

        //----------------------------------//
        // Private Methods
        //----------------------------------//
        private void btReport_Click(object sender, EventArgs e)
        {
            // Runs up to three modal dialogs in turn: the report form, then the process dialog
            // loaded with the shown text and the exception chain, then a confirmation only if
            // sending returns OK. Each dialog is disposed after it closes.
            BugReporter.BugReporterGUI Gui = new BugReporter.BugReporterGUI();
            if (Gui.ShowDialog() == DialogResult.OK )
            {

                    BugReporter.ReporterProcess Rp = new BugReporter.ReporterProcess();
                Rp.LoadErrors(lblContent.Text, _detailedMessage);

                    if (Rp.ShowDialog() == DialogResult.OK)
                    {
                        BugReporter.SendConfirmation conf = new BugReporter.SendConfirmation();
                        conf.ShowDialog();
                        conf.Dispose();
                    }
                    Rp.Dispose();
                }
            Gui.Dispose();
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            // OK's text equals Messages.Yes only for a Yes/No set, so this check chooses Yes over
            // OK.
            if (btOk.Text == Messages.Yes)
            {
                this.DialogResult = DialogResult.Yes;
            }
            else
            {
                this.DialogResult = DialogResult.OK;
            }

            // The form closes before the handler runs, so the handler receives the final
            // DialogResult.
            Close();
            if (MsgBoxClosing != null)
            {
                MsgBoxClosing(this.DialogResult);
            }
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            // Mirrors btOk_Click, reporting No for a Yes/No set and Cancel otherwise. It is also
            // reached through the header's Close event.
            if (btCancel.Text == Messages.No)
            {
                this.DialogResult = DialogResult.No;
            }
            else
            {
                this.DialogResult = DialogResult.Cancel;
            }

            Close();
            if (MsgBoxClosing != null)
            {
                MsgBoxClosing(this.DialogResult);
            }
        }

        /// <summary>
        /// Отображение окна
        /// </summary>
        /// <param name="msgText">Текст в сообщении</param>
        /// <param name="level">Уровень сообщения</param>
        /// <param name="buttons">Какие кнопки показать</param>
        public static void Show(Form owner, string msgText, MsgBoxLevel level = MsgBoxLevel.Message, MsgBoxClosingHandler handler = null,
                                MessageBoxButtons buttons = MessageBoxButtons.OK, Exception error = null)
        {
            try
            {
                bool isWinForm = false, isProgram = false;
                var st = new System.Diagnostics.StackTrace(true);
                // Определяем, "Является ли поток GUI основным потоком" таким вот костыльным образом.
                foreach (var frame in st.GetFrames())
                {
                    // ReflectedType is compared for equality, so only frames reported on Form
                    // itself or on Program match. The first match ends the walk.
                    var type = frame.GetMethod().ReflectedType;
                    if (type == typeof(Form))
                    {
                        isWinForm = true;
                        break;
                    }
                    if (type == typeof(Program))
                    {
                        isProgram = true;
                        break;
                    }
                }

                // When neither type is found, the call is treated as coming from a worker thread.
                if (isWinForm || isProgram)
                {
                    CreateAndShow(owner, msgText, level, handler, buttons, error);
                }
                else
                {
                    // Invoke blocks until CreateAndShow has run on the main window's thread, so
                    // Program.MainWindow must already be set.
                    Program.MainWindow.Invoke((Action)(() => { CreateAndShow(owner, msgText, level, handler, buttons, error); }));
                }
            }
            catch (Exception ex)
            {
                // Any failure here, including one inside CreateAndShow, is published with the
                // message text and is not rethrown.
                ExceptionManager.Publish(new Exception(string.Format(ErrorMessages.MsgBoxCloseError, msgText), ex));
            }
        }

        private static void CreateAndShow(Form owner, string msgText, MsgBoxLevel level = MsgBoxLevel.Message,
            MsgBoxClosingHandler handler = null, MessageBoxButtons buttons = MessageBoxButtons.OK, Exception error = null)
        {
            // A level outside the four cases below leaves the caption empty.
            var headerStr = "";

            switch (level)
            {
                case MsgBoxLevel.Message:
                    headerStr = Messages.Message;
                    break;
                case MsgBoxLevel.Confirmation:
                    headerStr = Messages.Confirmation;
                    break;
                case MsgBoxLevel.Warning:
                    headerStr = Messages.Warning;
                    break;
                case MsgBoxLevel.Error:
                    headerStr = Messages.Error;
                    break;
            }

            // Replaces the reference held in msgBox; any earlier box stays open.
            msgBox = new MsgBox(buttons, level);
            if (handler != null)
            {
                msgBox.MsgBoxClosing += handler;
            }

            msgBox.header.Caption = headerStr;
            msgBox.lblContent.Text = msgText;
            msgBox._detailedMessage = GetExceptionStack(error);

            // The width is fixed to the label and the height is unbounded, so MeasureText returns
            // the height the wrapped text needs.
            var size = new Size(msgBox.lblContent.Width, int.MaxValue);
            size = TextRenderer.MeasureText(msgText, msgBox.lblContent.Font, size, TextFormatFlags.WordBreak);

            // Each pass adds 20 pixels to the form. The loop ends only when the label's own height
            // reaches the measured height, so it relies on the label growing with the form.
            while (size.Height > msgBox.lblContent.Height)
            {
                msgBox.Height += 20;
            }

            if (owner != null)
            {
                // Centres the box over the owner. For example, an owner at Left 100 and Width 800
                // with a 400-wide box gives X = 100 + 400 - 200 = 300; Y is worked out the same
                // way.
                msgBox.Location = new Point(owner.Left + (owner.Width / 2) - (msgBox.Width / 2),
                                            owner.Top + (owner.Height / 2) - (msgBox.Height / 2));
            }
            else
            {
                msgBox.StartPosition = FormStartPosition.CenterScreen;
                msgBox.TopMost = true; //По идее это не нужно если используется CenterScreen
            }

            // Non-modal: Show returns at once, so the result is only available through
            // MsgBoxClosing.
            msgBox.Show(owner);
        }

        /// <summary>
        /// Метод возращает иерархический список ошибок, начиная от первой ошибки, вызвавшей исключение (если таковое имелось), 
        /// и заканчивая ошибкой, указанной в аргументе метода
        /// </summary>
        private static string GetExceptionStack(Exception exception)
        {
            if (exception == null)
            {
                return "";
            }

            // Each level of the chain gets one more dash. An exception "A" wrapping "B" gives " -
            // A\r\n -- B\r\n", with the outermost exception first.
            int counter = 1;
            string exceptionStack = "";

            for (var ex = exception; ex != null; ex = ex.InnerException)
            {
                string crt = new string('-', counter++);
                exceptionStack += string.Format(" {0} {1}\r\n", crt, ex.Message);
            }

            return exceptionStack;
        }

        private void MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && (this.WindowState != FormWindowState.Maximized))
            {
                // Stores the offset between the cursor and the form's corner, both in screen
                // coordinates. A form at (100,100) with the cursor at (130,110) stores (30,10). A
                // maximized window is not dragged.
                _mouseGrabOffset = new Size(Cursor.Position.X - this.Location.X, Cursor.Position.Y - this.Location.Y);
            }
        }

        private void MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) { return; }
            _mouseGrabOffset = null;
        }

        private void MouseMove(object sender, MouseEventArgs e)
        {
            if (_mouseGrabOffset.HasValue)
            {
                // Keeps the stored offset: with (30,10) stored and the cursor at (200,150), the
                // form moves to (170,140).
                this.Location = new Point(Cursor.Position.X - _mouseGrabOffset.Value.Width,
                                          Cursor.Position.Y - _mouseGrabOffset.Value.Height);
            }
        }

        private void tlp_Paint(object sender, PaintEventArgs e)
        {
            // The rectangle starts 2 pixels in from the left and 2 above the panel. A 4-pixel pen
            // is centred on its line, so the top edge falls outside the panel and only the sides
            // and bottom show as a frame.
            Rectangle rect = new Rectangle(2, -2, (sender as Control).Width - 4, (sender as Control).Height);
            Graphics g = e.Graphics;
            Pen p = new Pen(System.Drawing.Color.FromArgb(81, 81, 81), 4.0f);
            g.DrawRectangle(p, rect);
            p.Dispose();
        }

        /// <summary>
        /// Enter reports OK, or Yes for a Yes/No set, and Esc reports Cancel, or No. Every key is
        /// still passed on to the base class.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Return) // подтвержденяем сообщение по клавише "Enter"
            {
                // Uses the same mapping as btOk_Click, but hides the form before closing it.
                this.DialogResult = btOk.Text == Messages.Yes ? DialogResult.Yes : DialogResult.OK;
                Visible = false;
                Close();
                if (MsgBoxClosing != null)
                {
                    MsgBoxClosing(this.DialogResult);
                }

            }
            else if (keyData == Keys.Escape) // отменяем сообщение по клавише "Esc"
            {
                this.DialogResult = btCancel.Text == Messages.No ? DialogResult.No : DialogResult.Cancel;
                Visible = false;
                Close();
                if (MsgBoxClosing != null)
                {
                    MsgBoxClosing(this.DialogResult);
                }

            }
            else if (keyData == Keys.F1) // если нажата кнопка F1 - запускаем файл help.pdf
            {
                FileAssoc.OpenPdfDoc(this);
            }
            return base.ProcessCmdKey(ref msg, keyData);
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
        /// Builds a table with a flexible text row over a 36-pixel button row, with the label
        /// spanning all three columns. The remaining control properties are applied from the form's
        /// resources. The form has no border, so the header and drag handlers provide the frame and
        /// moving.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MsgBox));
            this.tlp = new TableLayoutPanel();
            this.btReport = new BitmapButton();
            this.lblContent = new Label();
            this.btOk = new BitmapButton();
            this.btCancel = new BitmapButton();
            this.header = new FormHeader();
            this.tlp.SuspendLayout();
            this.SuspendLayout();
            // 
            // tlp
            // 
            resources.ApplyResources(this.tlp, "tlp");
            this.tlp.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tlp.RowStyles.Add(new RowStyle(SizeType.Absolute, 36F));
            this.tlp.BackColor = Color.FromArgb(45, 45, 45);
            this.tlp.Controls.Add(this.btReport, 0, 1);
            this.tlp.Controls.Add(this.lblContent, 0, 0);
            this.tlp.Controls.Add(this.btOk, 1, 1);
            this.tlp.Controls.Add(this.btCancel, 2, 1);
            this.tlp.Name = "tlp";
            this.tlp.Paint += new PaintEventHandler(this.tlp_Paint);
            // 
            // btReport
            // 
            resources.ApplyResources(this.btReport, "btReport");
            this.btReport.AutoUnclampOnTimeout = true;
            this.btReport.BackColor = Color.FromArgb(45, 45, 45);
            this.btReport.BackgroundDisplayed = true;
            this.btReport.BorderColor = Color.Transparent;
            this.btReport.BorderDisplayed = false;
            this.btReport.ClampDelay = 0;
            this.btReport.FlatAppearance.BorderSize = 0;
            this.btReport.FocusRectangleEnabled = false;
            this.btReport.ForeColor = SystemColors.ControlLightLight;
            this.btReport.ImageBorderColor = Color.Transparent;
            this.btReport.ImageBorderEnabled = false;
            this.btReport.ImageClampedMouseOver = null;
            this.btReport.ImageDropShadow = false;
            this.btReport.ImageFocused = null;
            this.btReport.ImageInactive = null;
            this.btReport.ImageMouseOver = Resources.FrameHorisontalOver;
            this.btReport.ImageNormal = Resources.FrameHorisontalNormal;
            this.btReport.ImagePressed = Resources.FrameHorisontalPressed;
            this.btReport.InnerBorderColor = Color.Transparent;
            this.btReport.InnerBorderColor_Focus = Color.Transparent;
            this.btReport.InnerBorderColor_MouseOver = Color.Transparent;
            this.btReport.InnerBorderEnabled = false;
            this.btReport.Name = "btReport";
            this.btReport.OffsetPressedContent = false;
            this.btReport.StretchImage = true;
            this.btReport.TextDropShadow = true;
            this.btReport.UseVisualStyleBackColor = false;
            this.btReport.Click += new EventHandler(this.btReport_Click);
            // 
            // lblContent
            // 
            resources.ApplyResources(this.lblContent, "lblContent");
            this.lblContent.BackColor = Color.FromArgb(45, 45, 45);
            this.tlp.SetColumnSpan(this.lblContent, 3);
            this.lblContent.ForeColor = SystemColors.Control;
            this.lblContent.Name = "lblContent";
            // 
            // btOk
            // 
            resources.ApplyResources(this.btOk, "btOk");
            this.btOk.AutoUnclampOnTimeout = true;
            this.btOk.BackColor = Color.FromArgb(45, 45, 45);
            this.btOk.BackgroundDisplayed = true;
            this.btOk.BorderColor = Color.Transparent;
            this.btOk.BorderDisplayed = false;
            this.btOk.ClampDelay = 0;
            this.btOk.FlatAppearance.BorderSize = 0;
            this.btOk.FocusRectangleEnabled = false;
            this.btOk.ForeColor = SystemColors.ControlLightLight;
            this.btOk.ImageBorderColor = Color.Transparent;
            this.btOk.ImageBorderEnabled = false;
            this.btOk.ImageClampedMouseOver = null;
            this.btOk.ImageDropShadow = false;
            this.btOk.ImageFocused = null;
            this.btOk.ImageInactive = null;
            this.btOk.ImageMouseOver = Resources.FrameHorisontalOver;
            this.btOk.ImageNormal = Resources.FrameHorisontalNormal;
            this.btOk.ImagePressed = Resources.FrameHorisontalPressed;
            this.btOk.InnerBorderColor = Color.Transparent;
            this.btOk.InnerBorderColor_Focus = Color.Transparent;
            this.btOk.InnerBorderColor_MouseOver = Color.Transparent;
            this.btOk.InnerBorderEnabled = false;
            this.btOk.Name = "btOk";
            this.btOk.OffsetPressedContent = false;
            this.btOk.StretchImage = true;
            this.btOk.TextDropShadow = true;
            this.btOk.UseVisualStyleBackColor = false;
            this.btOk.Click += new EventHandler(this.btOk_Click);
            // 
            // btCancel
            // 
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.AutoUnclampOnTimeout = true;
            this.btCancel.BackColor = Color.FromArgb(45, 45, 45);
            this.btCancel.BackgroundDisplayed = true;
            this.btCancel.BorderColor = Color.Transparent;
            this.btCancel.BorderDisplayed = false;
            this.btCancel.ClampDelay = 0;
            this.btCancel.FlatAppearance.BorderSize = 0;
            this.btCancel.FocusRectangleEnabled = false;
            this.btCancel.ForeColor = SystemColors.ControlLightLight;
            this.btCancel.ImageBorderColor = Color.Transparent;
            this.btCancel.ImageBorderEnabled = false;
            this.btCancel.ImageClampedMouseOver = null;
            this.btCancel.ImageDropShadow = false;
            this.btCancel.ImageFocused = null;
            this.btCancel.ImageInactive = null;
            this.btCancel.ImageMouseOver = Resources.FrameHorisontalOver;
            this.btCancel.ImageNormal = Resources.FrameHorisontalNormal;
            this.btCancel.ImagePressed = Resources.FrameHorisontalPressed;
            this.btCancel.InnerBorderColor = Color.Transparent;
            this.btCancel.InnerBorderColor_Focus = Color.Transparent;
            this.btCancel.InnerBorderColor_MouseOver = Color.Transparent;
            this.btCancel.InnerBorderEnabled = false;
            this.btCancel.Name = "btCancel";
            this.btCancel.OffsetPressedContent = false;
            this.btCancel.StretchImage = true;
            this.btCancel.TextDropShadow = true;
            this.btCancel.UseVisualStyleBackColor = false;
            this.btCancel.Click += new EventHandler(this.btCancel_Click);
            // 
            // header
            // 
            this.header.BackColor = Color.FromArgb(81, 81, 81);
            this.header.BtCloseVisible = true;
            this.header.BtMaximizeVisible = false;
            this.header.BtMinimizeVisible = false;
            resources.ApplyResources(this.header, "header");
            this.header.DisableMove = false;
            this.header.IconMouseOver = null;
            this.header.IconMousePressed = null;
            this.header.IconNormal = null;
            this.header.Name = "header";
            this.header.Parent = null;
            // 
            // MsgBox
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(32, 32, 32);
            this.Controls.Add(this.tlp);
            this.Controls.Add(this.header);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "MsgBox";
            this.ShowInTaskbar = false;
            this.tlp.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
