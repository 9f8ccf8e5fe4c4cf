/*
 * Event payload carrying one ExceptionWrapper; the property is assigned only in the constructor.
 */
using System;

namespace Peldatro.Net
{
   public class ExceptionReceivedEventArgs : EventArgs
    {
        #region Свойства

        public ExceptionWrapper ExceptionWrapper { get; private set; }

        #endregion

        #region Конструкторы

        public ExceptionReceivedEventArgs(ExceptionWrapper exceptionWrapper)
        {
            ExceptionWrapper = exceptionWrapper;
        }

        #endregion
    }
}
