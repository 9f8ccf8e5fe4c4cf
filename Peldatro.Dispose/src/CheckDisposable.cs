/*
 * Gives subclasses a dispose-once pattern. Dispose marks the object disposed under two locks, then
 * runs the overridable Dispose(bool) and publishes any exception through ExceptionManager instead
 * of rethrowing. The finalizer calls Dispose(false) when Dispose was never called.
 */
namespace Peldatro {
    #region Using

    using System;
    using System.Threading;
    using Microsoft.ApplicationBlocks.ExceptionManagement;

    #endregion

    public interface ICheckDisposable : IDisposable {
        #region Properties

        bool IsDisposed { get; }
        object DisposeLockObject { get; }

        #endregion
    }

    public class CheckDisposable : ICheckDisposable {
        #region Fields

        private readonly object disposeLockObject = new Object();
        private readonly object internalDisposeLockObject = new Object();
        private int isDisposed;

        #endregion

        #region Properties

        public bool IsDisposed {
            // Comparing with 0 and writing 0 leaves the flag unchanged, so this is an atomic read
            // of it.
            get { return Interlocked.CompareExchange(ref isDisposed, 0, 0) != 0; }
            // Convert.ToInt32 stores true as 1 and false as 0.
            private set { Interlocked.Exchange(ref isDisposed, Convert.ToInt32(value)); }
        }

        public object DisposeLockObject {
            get { return disposeLockObject; }
        }

        protected object InternalDisposeLockObject {
            get { return internalDisposeLockObject; }
        }

        #endregion

        #region Public methods

        public void Dispose() {
            lock (DisposeLockObject) {
                lock (InternalDisposeLockObject) {
                    // Later calls return here, so Dispose(true) runs at most once per instance.
                    if (IsDisposed)
                        return;

                    IsDisposed = true;
                }
            }

            // Dispose(true) runs after both locks are released.
            try {
                Dispose(true);
            }
            catch (Exception x) {
                ExceptionManager.Publish(new DisposeException(GetType().FullName, x));
            }

            GC.SuppressFinalize(this);
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Subclasses override this. disposing is true when called from Dispose and false when
        /// called from the finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }

        #endregion

        ~CheckDisposable() {
            try {
                Dispose(false);
            }
            catch (Exception x) {
                ExceptionManager.Publish(new DisposeException(GetType().FullName, x));
            }
        }
    }
}
