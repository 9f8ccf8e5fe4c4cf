/*
 * Gives settings classes a save-request event. OnSaveSettingsNeeded raises it and returns whether
 * a handler accepted the request, and HasEvent tracks whether any handler is attached.
 */
using System;
using System.Collections.Generic;

namespace Peldatro.Camera.Settings {
	[Serializable]
	public abstract class BaseSettingsChangeNotifier : ISettingsChangedNotifier {
		public bool ReadOnly { get; set; }

		public bool HasEvent { get; private set; }
		private event EventHandler<SaveSettingsNeededArgs> saveSettingsNeeded;
		public event EventHandler<SaveSettingsNeededArgs> SaveSettingsNeeded {
			add { this.saveSettingsNeeded += value; this.HasEvent = true; }
			remove { this.saveSettingsNeeded -= value; this.HasEvent = this.saveSettingsNeeded != null; }
		}

		public List<IAMCamera> DeviceChannels { get; set; }

		protected bool OnSaveSettingsNeeded(object settings, SettingsCategory category, List<IAMCamera> cams = null, SaveSettingsFinishCallBack saveFinishCallback = null) {
			var handler = this.saveSettingsNeeded;
			if (handler != null) {
				try {
					var args = new SaveSettingsNeededArgs(settings, category, cams, saveFinishCallback);
					handler(this, args);
					// Several handlers share one args object, so the final value of
					// IsRequestAccepted decides the result. No handler, or any exception, counts
					// as refused.
					return args.IsRequestAccepted;
				} catch {
					return false;
				}
			}

			return false;
		}
	}
}
