using System;
using System.Threading;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Peldatro
{
    /// <summary>
    /// Представляет безопасную ликвидацию ресурсов объекта и его наследников.
    /// Если ресурсы объектов ликвидируются в другом порядке (не обратном), возможно возникновение исключения.
    /// При наследовании переопределяйте только protected методы.
    /// </summary>
    public class SafeDisposable : ISafeDisposable
    {
        public bool IsDisposed
        {
            get 
            { 
                return Interlocked.CompareExchange(ref isDisposed, 0, 0) != 0; 
            }
    
            private set 
            { 
                Interlocked.Exchange(ref isDisposed, Convert.ToInt32(value)); 
            }
        }
        private int isDisposed;
        public object DisposeLockObject { get; } = new object();
        protected object InternalDisposeLockObject { get; } = new object();
        protected readonly ILogger logger;
    
        protected SafeDisposable(ILogger logger)
        {
            this.logger = logger ?? NullLogger.Instance;
        }
        public void Dispose()
        {
            lock (DisposeLockObject)
            lock (InternalDisposeLockObject)
                {
                    if (IsDisposed)
                        return;
                    IsDisposed = true;
                }

            try
            {
                Dispose(true);
            }
            catch(Exception e)
            {
                logger.LogError(e, "Ошибка ликвидации объекта {ObjectType}", GetType().FullName);
            }
            GC.SuppressFinalize(this);
        }
    
        protected virtual void Dispose(bool disposing) 
        {
            //Утилизация объекта,
            //Эту функцию должны переопределить объекты наследники
        }
    
        ~SafeDisposable()
        {
            //Освобождение не управляемых ресурсов
            //Не должен использоваться, если все управляемые и не управляемые ресурсы используют SafeHandle

            try
            {
                Dispose(false);
            }
            catch(Exception e)
            {
                logger.LogError(e, "Ошибка ликвидации объекта {ObjectType}", GetType().FullName);
            }
        }
    }
}
