/*
 * Extends BackgroundWorker so a running DoWork handler can be stopped by force: OnDoWork records
 * its own thread, Abort aborts that thread, and OnDoWork reports the abort as a cancellation.
 */
using System.ComponentModel;
using System.Threading;

namespace Peldatro.Intercom.Components
{
    public class AbortableBackgroundWorker : BackgroundWorker
    {
        private Thread workerThread;

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            workerThread = Thread.CurrentThread;
            try
            {
                base.OnDoWork(e);
            }
            catch (ThreadAbortException)
            {
                e.Cancel = true;
                // ResetAbort stops the abort from being raised again at the end of this catch
                // block, so the worker thread keeps running after the handler is cut short.
                Thread.ResetAbort();
            }
            finally
            {
                // Clearing the thread here makes a later Abort call do nothing once the handler
                // has finished.
                workerThread = null;
            }
        }

        public void Abort()
        {
            if (workerThread != null)
            {
                workerThread.Abort();
                workerThread = null;
            }
        }
    }
}
