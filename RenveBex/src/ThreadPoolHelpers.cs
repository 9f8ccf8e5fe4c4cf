/*
 * Sets the thread pool limits for one kind of thread at a time, reading current values first so
 * the other kind keeps its limits.
 */
using System.Threading;

namespace Peldatro
{
	/// <summary>
	/// Границы числа потоков пула: рабочих и портов завершения
	/// </summary>
	public static class ThreadPoolHelpers
	{
		public static void SetWorkerThreads(int min, int max)
		{
			int worker, port;
			ThreadPool.GetMaxThreads(out worker, out port);
			// The maximum is set before the minimum; SetMinThreads refuses a minimum above the
			// current maximum.
			ThreadPool.SetMaxThreads(max, port);
			ThreadPool.GetMinThreads(out worker, out port);
			ThreadPool.SetMinThreads(min, port);
		}

		public static void SetCompletionPortThreads(int min, int max)
		{
			int worker, port;
			ThreadPool.GetMaxThreads(out worker, out port);
			ThreadPool.SetMaxThreads(worker, max);
			ThreadPool.GetMinThreads(out worker, out port);
			ThreadPool.SetMinThreads(worker, min);
		}
	}
}
