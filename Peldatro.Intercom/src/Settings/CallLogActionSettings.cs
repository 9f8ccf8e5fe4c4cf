/*
 * Abstract base for the settings of the action taken for a call-log entry. It exposes two string
 * parameters for storage, a type tag, a hook for defaults, and a Clone that throws
 * NotSupportedException unless a subclass overrides it.
 */
using System;

namespace Peldatro.Intercom.Settings
{
    public abstract class CallLogActionSettings
    {
        public virtual string Param1 {get; set;}

        public virtual string Param2 { get; set; }

        #region Конструкторы класса
        public CallLogActionSettings()
        {
        }
        #endregion

        /// <summary>
        /// Установка значений по умолчанию
        /// </summary>
        public virtual void SetDefault()
        {
        }

        public virtual string GetTypeString()
        {
            return "calllogaction";
        }

        public virtual CallLogActionSettings Clone()
        {
            // Subclasses without their own Clone cannot be copied.
            throw new NotSupportedException();
        }
    }
}
