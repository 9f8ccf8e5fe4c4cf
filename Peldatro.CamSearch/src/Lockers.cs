using System;
using System.Threading;

namespace Peldatro.CamSearch
{
    /// <summary>
    /// Захватывает блокировку на чтение на время блока using
    /// </summary>
    public sealed class ReadLocker : IDisposable
    {
        private ReaderWriterLockSlim locker;

        public ReadLocker(ReaderWriterLockSlim locker)
        {
            this.locker = locker ?? throw new ArgumentNullException(nameof(locker));
            this.locker.EnterReadLock();
        }

        public void Dispose()
        {
            // A second Dispose does nothing, so the lock is released once.
            Interlocked.Exchange(ref locker, null)?.ExitReadLock();
        }
    }

    /// <summary>
    /// Захватывает блокировку на запись на время блока using
    /// </summary>
    public sealed class WriteLocker : IDisposable
    {
        private ReaderWriterLockSlim locker;

        public WriteLocker(ReaderWriterLockSlim locker)
        {
            this.locker = locker ?? throw new ArgumentNullException(nameof(locker));
            this.locker.EnterWriteLock();
        }

        public void Dispose()
        {
            Interlocked.Exchange(ref locker, null)?.ExitWriteLock();
        }
    }

    /// <summary>
    /// Захватывает обновляемую блокировку на чтение на время блока using; внутри нее можно взять WriteLocker
    /// </summary>
    public sealed class UpgradeableReadLocker : IDisposable
    {
        private ReaderWriterLockSlim locker;

        public UpgradeableReadLocker(ReaderWriterLockSlim locker)
        {
            this.locker = locker ?? throw new ArgumentNullException(nameof(locker));
            this.locker.EnterUpgradeableReadLock();
        }

        public void Dispose()
        {
            Interlocked.Exchange(ref locker, null)?.ExitUpgradeableReadLock();
        }
    }
}
