/*
 * Extends IDisposable with a readable disposed flag and a shared disposal lock.
 */
using System;

namespace Peldatro
{
    public interface ISafeDisposable : IDisposable
    {
        bool IsDisposed { get; }
        /// <summary>
        /// Holding this lock blocks SafeDisposable.Dispose until the lock is released.
        /// </summary>
        object DisposeLockObject { get; }
    }
}
