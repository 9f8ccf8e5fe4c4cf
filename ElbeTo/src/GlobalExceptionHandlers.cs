using System;
using System.Threading;

using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro
{
    /// <summary>
    /// Обработчики необработанных исключений программы: исключение публикуется (журнал ошибок).
    /// </summary>
    internal static class GlobalExceptionHandlers
    {
        /// <summary>Исключение в потоке окон.</summary>
        public static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            ExceptionManager.Publish(e.Exception);
        }

        /// <summary>Исключение в любом другом потоке.</summary>
        public static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception exception = e.ExceptionObject as Exception;
            if (exception != null)
                ExceptionManager.Publish(exception);
        }
    }
}
