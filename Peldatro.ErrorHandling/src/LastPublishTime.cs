using System;

namespace Peldatro.ErrorHandling
{
    /// <summary>
    /// LastPublishTime: Класс с информацией о времени последней печати Messages.
    /// Существует исключительно для синхронизации.
    /// </summary>
    class LastPublishTime
    {
        public DateTime lastPublishTime = DateTime.MinValue;
    }
}
