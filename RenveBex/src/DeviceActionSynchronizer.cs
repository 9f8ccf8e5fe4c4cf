/*
 * Runs actions for each camera on the thread pool, so that actions for the same camera run one
 * after another. It remembers the latest task for each camera.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenveBex
{

	public class DeviceActionSynchronizer
	{
		// Fields
		private Dictionary<Peldatro.Camera.IAMCamera, Task> actions = new Dictionary<Peldatro.Camera.IAMCamera, Task>();

		// Methods
		public DeviceActionSynchronizer() {
		}

		public bool IsTaskExecutingForDevice(Peldatro.Camera.IAMCamera dev) {
			bool isExecuting = this.actions.ContainsKey(dev);
			if (isExecuting) {
				isExecuting = this.actions[dev] != null && !this.actions[dev].IsCompleted;
			}
			return isExecuting;
		}

		public void AddActionForDevice(Peldatro.Camera.IAMCamera device, System.Action action) {
			if (this.actions.ContainsKey(device)) {
				Task previousTask = this.actions[device];
				if (previousTask.IsCompleted) {
					this.actions[device] = Task.Run(action);
				}
				else {
					// Chains onto the unfinished task. If that task faulted or was canceled,
					// WaitAll throws, so this action is skipped and the new task faults too.
					this.actions[device] = Task.Run(() => {
						Task.WaitAll(new Task[]{previousTask});
						action.Invoke();
						return;
					});
				}
			} else {
				this.actions.Add(device, Task.Run(action));
			}
		}

		public void Clear() {
			if (this.actions.Count > 0) {
				this.actions.Clear();
			}
		}
	}
}
