using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Collections.Concurrent;
using System.Drawing.Imaging;
using System.Security.Cryptography;

namespace Peldatro
{
    /// <summary>
    /// Поставщик текущего значения времени.
    /// </summary>
    public class DateTimeProvider : Singleton<DateTimeProvider>
    {
        #region Методы

        /// <summary>
        /// Возвращает текущее время.
        /// </summary>
        public virtual DateTime Now
        {
            // Virtual so a derived provider can replace the clock; callers that read Now through
            // Instance get whatever the installed subclass returns.
            get { return DateTime.Now; }
        }

        /// <summary>
        /// Возвращает минимальное значение времени.
        /// </summary>
        public virtual DateTime MinValue
        {
            // Returns the local wall-clock time, not UTC, so values can jump at daylight-saving
            // changes.
            get { return DateTime.MinValue; }
        }

        /// <summary>
        /// Возвращает максимальное значение времени. 
        /// </summary>
        public virtual DateTime MaxValue
        {
            get { return DateTime.MaxValue; }
        }

        #endregion
    }
}
