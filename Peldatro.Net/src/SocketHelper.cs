using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Net.Sockets;
using System.Threading;

using Peldatro.Log4net.Extensions;

namespace Peldatro.Net {

    using log4net;

    /// <summary>
    /// Вспомогательный класс для работы с сокетами
    /// </summary>
    public static class SocketHelper {

        /// <summary>
        /// Временный потокобезопасный пулл для при
        /// необходимости созание большого количества
        /// сокетов SocketAsyncEventArgs
        /// </summary>
        private static ConcurrentQueue<SocketAsyncEventArgs> argsPool;
        private static int argsTotal;
        private static int acquiredSocketArgCounter;
        public static int releasedSocketArgCounter;

        /// <summary>
        /// Максимально допустимое количество
        /// объектов <see cref="SocketAsyncEventArgs"/>
        /// в пулле <see cref="SocketHelper.argsPool"/>
        /// (по умолчанию - 100)
        /// </summary>
        public static int ArgsPoolCapacity { get; set; }

        /// <summary>
        /// Счётчик выдачи <see cref="SocketAsyncEventArgs"/> из пулла
        /// </summary>
        public static int AcquiredSocketArgCounter { get { return acquiredSocketArgCounter; } }

        /// <summary>
        /// Счётчик приёмов <see cref="SocketAsyncEventArgs"/> в пулл
        /// </summary>
        public static int ReleasedSocketArgCounter { get { return releasedSocketArgCounter; } }


        private static readonly ILog log;

        static SocketHelper() {
            log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

            // выделение пустой памяти для пулла
            argsPool = new ConcurrentQueue<SocketAsyncEventArgs>();
            argsTotal = 0;

            // инициализация переменных отладочных счётчиков
            acquiredSocketArgCounter = 0;
            releasedSocketArgCounter = 0;

            ArgsPoolCapacity = 100;
        }

        public static SocketAsyncEventArgs AcquireSocketArg() {
            SocketAsyncEventArgs argument;
            if (!argsPool.TryDequeue(out argument)) {

                if (Interlocked.Increment(ref argsTotal) <= Math.Max(ArgsPoolCapacity, 2)) {
                    argument = new SocketAsyncEventArgs();
                } else {
                    Interlocked.Decrement(ref argsTotal);
                    throw new ObjectNumberLimitException($"{nameof(SocketAsyncEventArgs)}", Math.Max(ArgsPoolCapacity, 2));
                }
            }

            Interlocked.Increment(ref acquiredSocketArgCounter);

            if (log.IsDebugEnabled) {
                try {
                    log.DebugFormat("Выдан очередной экземпляр класса {0}, в очереди готовых: {1}.", MethodBase.GetCurrentMethod().DeclaringType.Name, argsPool.Count);
                } catch { /* just protection */ }
            }

            return argument;
        }

        public static void ReleaseSocketArg(SocketAsyncEventArgs arg) {

            // сбрасывание буфера - для проверки уничтожения клиентом объекта
            arg.SetBuffer(null, 0, 0);
            argsPool.Enqueue(arg);

            Interlocked.Increment(ref releasedSocketArgCounter);

            if (log.IsDebugEnabled) {
                try {
                    log.DebugFormat("Возвращён очередной экземпляр класса {0}, в очереди готовых: {1}.", MethodBase.GetCurrentMethod().DeclaringType.Name, argsPool.Count);
                } catch { /* just protection */ }
            }
        }
    }
}
