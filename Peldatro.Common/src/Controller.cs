/*
 * Runs a caller's DoWork handler on a BackgroundWorker and publishes any exception that handler
 * throws through ExceptionManager, with change notification inherited from ChangableEntity.
 */
using System.ComponentModel;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro
{
    public abstract class Controller : ChangableEntity
    {
        protected Controller()
        {
        }

        protected void RunWorker(DoWorkEventHandler method)
        {
            // The worker is not kept; method runs on a thread-pool thread.
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += method;
            backgroundWorker.RunWorkerCompleted += (sender, e) =>
            {
                // An exception thrown by method arrives here as e.Error instead of escaping the
                // worker thread.
                if (e.Error != null)
                    ExceptionManager.Publish(e.Error);
            };
            backgroundWorker.RunWorkerAsync();
        }
    }
}
