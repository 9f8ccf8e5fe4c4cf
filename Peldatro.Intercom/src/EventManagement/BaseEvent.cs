/*
 * Base for events shown to the user as notification cards. It records the creation time and group
 * id, keeps one font pair that all instances share, and formats timestamps under the application
 * culture. Subclasses fill Source and NotificationPreview through protected setters. Dispose frees
 * the preview and, for events that also implement INotificationEvent, their panel.
 */
using System;
using System.Drawing;
using System.Threading;
using Peldatro.ApplicationEnviroment;

namespace Peldatro.Intercom.EventManagement
{
    public class BaseEvent : IDisposable
    {
        #region Статические переменные

        /// <summary>
        /// Static, so one pair of fonts is built by the first constructor and reused by every later
        /// event.
        /// </summary>
        protected static Font regularFont;
        protected static Font boldFont;
        protected static Color defaultFontColor;

        #endregion Статические переменные

        #region Публичные поля

        /// <summary>
        /// Дата создания события
        /// </summary>
        public DateTime CreationTime { get; private set; }

        /// <summary>
        /// Идентификатор группы. События одной группы отображаются пользователю в одной уведомлении-карточке. 
        /// </summary>
        public string GroupId { get; set; }

        #endregion Публичные поля

        #region Публичные свойства

        /// <summary>
        /// Объект-источник который сгенерировал данное событие
        /// </summary>
        public object Source { get; protected set; }

        public virtual Bitmap NotificationPreview { get; protected set; }

        #endregion Публичные свойства

        #region Конструкторы

        protected BaseEvent(string groupId)
        {
            GroupId = groupId;
            CreationTime = DateTime.Now;
            // Rebuilds both fonts and the colour if either font is null.
            if (regularFont == null || boldFont == null)
            {
                regularFont = new Font("Segoe UI", 9.5f, FontStyle.Regular);
                boldFont = new Font("Segoe UI", 9.5f, FontStyle.Bold);
                defaultFontColor = Color.Black;
            }
        }

        #endregion Конструкторы

        #region Защищенные методы

        protected string FormatDateTimeString(DateTime dt)
        {
            // Sets both cultures on the calling thread, not only for this call, so the
            // Messages._at lookup and the date format follow AppCulture. For example, 5 March at
            // 14:07 gives "05.03", the _at text, then "14:07".
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            return dt.ToString("dd.MM") + " " + Messages._at + " " + dt.ToString("HH:mm");
        }

        #endregion Защищенные методы

        #region Публичные методы

        public override string ToString()
        {
            return this.GetType().Name + " " + CreationTime;
        }

        #endregion Публичные методы

        public virtual void Dispose()
        {
            if (NotificationPreview != null)
            {
                NotificationPreview.Dispose();
                // Nulling the preview makes a second Dispose skip it.
                NotificationPreview = null;
            }

            // The panel is disposed but not nulled.
            INotificationEvent iNotificationEvent = this as INotificationEvent;
            if (iNotificationEvent != null
                && iNotificationEvent.NotificationPanel != null)
            {
                iNotificationEvent.NotificationPanel.Dispose();
            }
        }
    }
}
