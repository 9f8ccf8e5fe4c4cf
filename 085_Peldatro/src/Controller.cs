using System.ComponentModel;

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
            backgroundWorker.RunWorkerAsync();
        }
    }
}
