using System;

namespace Peldatro
{
    /// <summary>
    /// Обработчик ошибок одного типа.
    /// </summary>
    public interface ISameTypeExceptionHandler
    {
        void HandleException(Exception exception);
        void Reset();
    }

    [Flags]
    public enum SameTypeExceptionHandlerFlags
    {
        NONE = 0,
        /// <summary>
        /// Reset только сбрасывает накопленное состояние, не записывая в лог число повторов.
        /// </summary>
        BriefReset = 1,
    }
}
