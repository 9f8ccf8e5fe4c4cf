/*
 * Opens the log viewer form, either modal or modeless, and re-raises its closing events through
 * static events on this class. On closing, if the form reports a changed retention day count, the
 * new count goes to KillIntervalChanged subscribers, and FormClosed is forwarded unchanged. An
 * exception thrown while showing the form is wrapped in LogViewerShowException and published, not
 * rethrown.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace LogViewer
{
    /// <summary>
    /// Главный контроллер вывода сообщений журнала
    /// </summary>
    public class MainLogViewer
    {
        /// <summary>
        /// Backing delegate for the custom event accessors; it is static, so subscribers receive
        /// changes from every viewer.
        /// </summary>
        private static KillIntervalChangedHandler killIntervalChanged;

        /// <summary>
        /// Событие закрытия формы
        /// </summary>
        public static event EventHandler FormClosed;
        /// <summary>
        /// Событие изменения интервала накопления хранения архива
        /// </summary>
        public static event KillIntervalChangedHandler KillIntervalChanged
        {
            // A synchronized static accessor locks on the type, so concurrent add and remove calls
            // do not race on the field.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // Removing first means the same handler subscribed twice still runs only once per
                // change.
                killIntervalChanged -= value;
                killIntervalChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                killIntervalChanged -= value;
            }
        }


        /// <summary>
        /// Показать окно полного отображения лога
        /// </summary>
        public static void ShowViewer(string dbName)
        {
            LogViewer viewer = new LogViewer(dbName);
            viewer.FormClosing += new FormClosingEventHandler(lv_FormClosing);
            viewer.FormClosed += new FormClosedEventHandler(lv_FormClosed);
            try
            {
                
                // ShowDialog blocks until the form closes, so the closing handlers run before
                // Dispose in the finally block.
                viewer.ShowDialog();
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new LogViewerShowException(ex));
            }
            finally
            {
                viewer.Dispose();
            }
        }

        /// <summary>
        /// Показать окно полного отображения лога
        /// </summary>
        public static LogViewer ShowViewerNotDialog(string dbName)
        {
            LogViewer viewer = new LogViewer(dbName);
            viewer.FormClosing += new FormClosingEventHandler(lv_FormClosing);
            viewer.FormClosed += new FormClosedEventHandler(lv_FormClosed);
            try
            {
                viewer.Show();
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new LogViewerShowException(ex));
            }
            // The viewer is returned even when Show threw, after the error was published.
            return viewer;
        }

        private static void lv_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The null check skips raising the event when nobody has subscribed.
            if (FormClosed != null)
            {
                FormClosed(sender, e);
            }
        }
        
        private static void lv_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The as-cast gives null for any other sender, so only LogViewer instances are
            // checked.
            LogViewer viewer = sender as LogViewer;
            if ((viewer != null) && (viewer.KillDayCountChanged))
            {
                OnKillIntervalChanged(viewer.KillDayCount);
            }
        }

        private static void lv_Disposed(object sender, EventArgs e)
        {
            if (FormClosed != null)
            {
                FormClosed(sender, e);
            }
        }

        static void OnKillIntervalChanged(int inteval)
        {
            // The int passed here is the form's new KillDayCount value.
            if (killIntervalChanged != null)
            {
                killIntervalChanged(inteval);
            }
        }
    }

    /// <summary>
    /// Обработчик события изменения интервала хранения архива логов
    /// </summary>
    /// <param name="interval">Интервал хранения логов в днях</param>
    public delegate void KillIntervalChangedHandler(int interval);
}
