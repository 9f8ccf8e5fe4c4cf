using System;
using System.Threading;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro
{
    /// <summary>
    /// Base for disposable objects; derived classes override Dispose(bool) and may lock on
    /// DisposeLockObject to wait for disposal to finish.
    /// </summary>
    public class CheckDisposable : ICheckDisposable
    {
        #region Common
        readonly object disposeLockObject = new object();
        readonly object internalDisposeLockObject = new object();

        #endregion

        #region ICheckDisposable Members

        private int isDisposed;

        /// <summary>
        /// Объект был освобожден(соблюдены все условия гарантирующие отсутствие утечек).
        /// </summary>
        /// <value>
        /// Обновление с помощью потокобезопасных операций.
        /// Устанавливается в методе <see cref="Dispose()"/>.
        /// </value>
        public bool IsDisposed
        {
            get
            {
                // CompareExchange with equal values is an atomic read.
                return Interlocked.CompareExchange(ref isDisposed, 0, 0) != 0;
            }
            private set
            {
                Interlocked.Exchange(ref isDisposed, Convert.ToInt32(value));
            }
        }

        /// <summary>
        /// Объект с помощью которого можно дожидаться окончания освобождения ресурсов.
        /// </summary>
        public object DisposeLockObject
        {
            get
            {
                return disposeLockObject;
            }
        }
              /// <summary>
        /// Объект с помощью которого можно дожидаться окончания освобождения ресурсов.
        /// </summary>
        protected object InternalDisposeLockObject
        {
            get
            {
                return internalDisposeLockObject;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Освободить все ресурсы, используемые этим экземпляром класса <see cref="CheckDisposable"/>.
        /// </summary>
        /// <remarks>
        /// На экземпляре метода <see cref="Dispose"/>, выполняется синхронизация для хранения валидности IsDispodsed сквозь весь процесс освобождения.
        /// </remarks>
        public void Dispose()
        {
            // The flag is set under both locks so only the first caller proceeds; Dispose(true)
            // itself runs outside the locks.
            lock (DisposeLockObject)
            {
                lock (InternalDisposeLockObject)
                {
                    if (IsDisposed == true)
                    {
                        return;
                    }

                    IsDisposed = true;
                }
            }
            
            // не ставить finally, т.к. задача Dispose это освободить, а не гарантировать освобождение
            try
            {
                Dispose(true);
            }
            catch (Exception exc)
            {
                // Exceptions from derived cleanup are published rather than thrown, so Dispose
                // never propagates them.
                ExceptionManager.Publish(new DisposeException(GetType().FullName, exc));      
            }
            
            // Skipped only if publishing itself throws; then the finalizer later runs
            // Dispose(false).
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Virtual method which does the actual work of resource disposal
        /// in the appropriate order.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> if Dispose is called directly; <c>false</c> if called
        /// from a finalizer.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Release unmanaged resources if Dispose was not called
        /// before garbage collection.
        /// </summary>
        ~CheckDisposable()
        {
            // Exceptions thrown in a finalizer end the process, so they are published and
            // swallowed here.
            try
            {
                Dispose(false);
            }
            catch (Exception exc)
            {
                ExceptionManager.Publish(new DisposeException(GetType().FullName, exc));
            }
        }

        #endregion
    }
}
