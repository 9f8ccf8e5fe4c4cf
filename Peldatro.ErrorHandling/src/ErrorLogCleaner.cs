/*
 * Lets the user choose between clearing the whole error log and clearing a range of days, and
 * hands the choice back through static fields; below it, event classes build log messages about
 * archiving and cleaning the error log. ShowDialog(first, last) seeds both date pickers. The radio
 * buttons switch the pickers and bAllLog through ShowExtendedProperties. OK turns the range into
 * whole days, checks it and asks for confirmation, and only then writes dtBegin and dtEnd and
 * closes with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.ApplicationLog;
using Peldatro.ApplicationEnviroment;

namespace Peldatro.ErrorHandling
{
    public partial class ErrorLogCleaner : Form
    {
        public ErrorLogCleaner()
        {
            InitializeComponent();
            Icon = OEMResources.Items.FormIcon;
        }

        #region Члены

        /// <summary>
        /// These are static, so all instances share them. Read them only after ShowDialog returns
        /// OK, because Cancel leaves the values from earlier dialogs.
        /// </summary>
        public static bool bAllLog = false;
        public static DateTime dtBegin;
        public static DateTime dtEnd;

        #endregion

        #region Члены - События

        /// <summary>
        /// Hides Form.ShowDialog so the pickers are filled before the form opens. MinValue and
        /// MaxValue mean an open end and fall back to the current time.
        /// </summary>
        public new DialogResult ShowDialog(DateTime dtFirstDate, DateTime dtLastDate)
        {
            //Устанавливаем правый край DateTimePicker'ов
            if (dtFirstDate == DateTime.MinValue)
            {
                dtpBegin.Value = DateTime.Now;
            }
            else
            {
                dtpBegin.Value = dtFirstDate;
            }
            if (dtLastDate == DateTime.MaxValue)
            {
                dtpEnd.Value = DateTime.Now;
            }
            else
            {
                // When the span starts before today and reaches into today, the end moves back to
                // one millisecond before midnight of dtLastDate's day. Example: today is 10 May,
                // first is 3 May and last is 10 May 14:00, so the end becomes 9 May 23:59:59.999.
                DateTime dtToday = DateTime.Now;
                DateTime dtStartToday = dtToday.Subtract(dtToday.TimeOfDay);
                if ((dtFirstDate < dtStartToday) && (dtLastDate >= dtStartToday))
                {
                    dtpEnd.Value = dtLastDate.Subtract(dtLastDate.TimeOfDay).AddMilliseconds(-1);
                }
                else
                    dtpEnd.Value = dtLastDate;
            }
            return base.ShowDialog();
        }

        /// <summary>
        /// True means period mode: the pickers and labels are enabled and bAllLog is cleared. False
        /// disables them and sets bAllLog.
        /// </summary>
        private void ShowExtendedProperties(bool bShow)
        {
            dtpBegin.Enabled = bShow;
            dtpEnd.Enabled = bShow;
            label1.Enabled = bShow;
            label2.Enabled = bShow;
            bAllLog = !bShow;
        }
        
        private void rbDeleteAll_CheckedChanged(object sender, EventArgs e)
        {
            ShowExtendedProperties(false);
        }

        private void rbDeletePeriod_CheckedChanged(object sender, EventArgs e)
        {
            ShowExtendedProperties(true);
        }

        /// <summary>
        /// Runs in both modes. Begin becomes midnight of its day and end becomes the last
        /// millisecond of its day, so 3 May 15:20 to 5 May 08:00 becomes 3 May 00:00:00 to 5 May
        /// 23:59:59.999.
        /// </summary>
        private void btOK_Click(object sender, EventArgs e)
        {
            //Задаем необходимые границы дат
            dtpBegin.Value = dtpBegin.Value.Subtract(dtpBegin.Value.TimeOfDay);
            dtpEnd.Value = dtpEnd.Value.Subtract(dtpEnd.Value.TimeOfDay).AddDays(1).AddMilliseconds(-1);

            //Неверный интервал - отменяем
            if (dtpBegin.Value > dtpEnd.Value)
            {
                // A begin day later than the end day is refused, and the dialog stays open for
                // correction.
                MessageBox.Show(Messages.InvalidInterval,
                    Messages.HeaderError, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            //Проверяем действия
            if (bAllLog)
            {
                // Answering No returns without setting DialogResult, so the dialog stays open.
                if (MessageBox.Show(Messages.CleanupConfirmationAll,
                    Messages.CleanupConfirmationHeader, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
                    return;
            }
            else
            {
                if (MessageBox.Show(Messages.CleanupConfirmationPeriod,
                    Messages.CleanupConfirmationHeader, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
                    return;
            }
            // The range is stored in all-log mode too. Setting DialogResult closes the modal
            // dialog and returns OK to the caller.
            dtBegin = dtpBegin.Value;
            dtEnd = dtpEnd.Value;
            this.DialogResult = DialogResult.OK;
        }

        private void ErrorLogCleaner_Load(object sender, EventArgs e)
        {
            // Checking the period button fires the radio handlers, so the form opens in period
            // mode with bAllLog false, although the designer marks rbDeleteAll as checked.
            rbDeletePeriod.Checked = true;
        }
        #endregion
    }

    /// <summary>
    /// События журнала протокола ошибок.
    /// </summary>
    internal class LogEvents
    {
        /// <summary>
        /// Данное событие означает о результате архивации журнала протокола ошибок.
        /// </summary>
        public class ErrorLogArchivationEvent : Peldatro.ApplicationLog.Event
        {
            /// <summary>
            /// Конструктор.
            /// </summary>            
            /// <param name="fileName">Имя файла журнала</param>      
            public ErrorLogArchivationEvent(string fileName, bool isErrorFound)
                : base((isErrorFound ? string.Format(Messages.SuccessfulArchivation, fileName) : string.Format(Messages.ArchivationError, fileName)),
                EventType.ErrorLogArchivationEvent, "")
            {
            }
        }                

        /// <summary>
        /// Uses the SuccessfulArchiveClean text when isErrorFound is true and ArchiveCleanError
        /// otherwise, puts fileName into either, and files the event under
        /// ErrorLogArchivationEvent.
        /// </summary>
        public class ErrorLogArchiveCleanEvent : Peldatro.ApplicationLog.Event
        {
            /// <summary>
            /// Конструктор.
            /// </summary>            
            /// <param name="fileName">Имя файла журнала</param>      
            public ErrorLogArchiveCleanEvent(string fileName, bool isErrorFound)
                : base((isErrorFound ? string.Format(Messages.SuccessfulArchiveClean, fileName) : string.Format(Messages.ArchiveCleanError, fileName)),
                EventType.ErrorLogArchivationEvent, "")
            {
            }
        }

        /// <summary>
        /// Данное событие означает неопределённую ошибку при чистке архива ошибок.
        /// </summary>
        public class ErrorLogArchiveCleanErrorEvent : Peldatro.ApplicationLog.Event
        {
            /// <summary>
            /// Конструктор.
            /// </summary>                          
            public ErrorLogArchiveCleanErrorEvent(bool isErrorFound)
                : base(Messages.ArchiveCleanErrUnkn, EventType.ErrorLogArchivationEvent, "")
            {
            }
        }
        
        /// <summary>
        /// Данное событие означает ошибку архивации журнала протокола ошибок. 
        /// </summary>
        public class ErrorLogArchivationError : Peldatro.ApplicationLog.Event
        {
            /// <summary>
            /// Конструктор.
            /// </summary>            
            /// <param name="errorText">Описание ошибки.</param>            
            public ErrorLogArchivationError(string errorText)
                : base(string.Format(Messages.ErrorLogArchivationErrorMessage, errorText), EventType.ErrorLogArchivationEvent, "")
            {
            }
        }
    }
}
