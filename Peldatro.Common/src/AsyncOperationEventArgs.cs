/*
 * Event arguments for an asynchronous operation whose completion is signalled by assigning Source.
 * Each non-null assignment stores the value and raises Completed with it as sender, so assigning
 * twice raises twice. The caller fills UserToken and Error, and Dispose clears only those two.
 */
using System;

namespace Peldatro
{
    public class AsyncOperationEventArgs : EventArgs, IDisposable
    {
        #region common
        private object source;
        #endregion
        #region properties
        public object UserToken { get; set; }
        #endregion
        #region event accessors
        public virtual object Source
        {
            get { return source; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Source");
                }

                source = value;
                OnCompleted(this);
            }
        }
        public Exception Error { get; set; }
        public event EventHandler<AsyncOperationEventArgs> Completed;
        #endregion
        #region Event Protector
        protected virtual void OnCompleted(AsyncOperationEventArgs e)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call can't leave a null to invoke.
            var handler = Completed;
            if (handler != null)
            {
                handler(source, e);
            }
        }
        #endregion

        #region IDisposable members
        public void Dispose()
        {
            UserToken = null;
            Error = null;
        }

        #endregion

    }
}
