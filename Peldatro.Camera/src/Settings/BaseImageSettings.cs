/*
 * Base for a camera's image adjustments, held as mapped integer options. ApplyChanges asks
 * listeners to save and, when the request is refused, starts one background loop that retries
 * every 1.5 seconds until a save is accepted or Reset clears the pending flag. Reset and
 * RejectChanges block such saves while they change the options, then issue at most one save
 * themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Peldatro.Camera.Settings {
	[Serializable]
	public abstract class BaseImageSettings : BaseSettingsChangeNotifier, ICloneable {
		protected bool canApplySettings = true;
		protected volatile bool hasUnsavedChanges;

		[NonSerialized]
		private int retryRunning;

		protected SaveSettingsFinishCallBack supressedDelegate;

		/// <summary>
		/// Reset and RejectChanges act only on the options listed here, so derived types must add
		/// each option they create.
		/// </summary>
		protected List<MappedIntOption> options = new List<MappedIntOption>();

		protected MappedIntOption brightness;
		protected MappedIntOption contrast;
		protected MappedIntOption sharpness;
		protected MappedIntOption colorLevel;
		protected MappedIntOption hue;
		protected MappedIntOption exposureCompensation;

		public virtual MappedIntOption Brightness => brightness;
		public virtual MappedIntOption Contrast => contrast;
		public virtual MappedIntOption Sharpness => sharpness;
		public virtual MappedIntOption ColorLevel => colorLevel;
		public virtual MappedIntOption Hue => hue;
		public virtual MappedIntOption ExposureCompensation => exposureCompensation;

		public abstract void AcceptChanges();

		public virtual void ApplyChanges(SaveSettingsFinishCallBack callBack = null) {
			// While Reset or RejectChanges runs, this flag is false, so the callback is only
			// stored and later handed to the single save that Reset makes.
			if (canApplySettings) {
				var saved = OnSaveSettingsNeeded(this, SettingsCategory.ImageOptions, null, callBack);
				if (!saved) {
					this.hasUnsavedChanges = true;

					// Only the caller that moves the flag from 0 to 1 starts the loop. Later
					// failures just set hasUnsavedChanges for the running loop to pick up.
					if (Interlocked.CompareExchange(ref retryRunning, 1, 0) == 0)
						Task.Run(() => {
							do {
								while (hasUnsavedChanges) {
									Thread.Sleep(1500);
									if (hasUnsavedChanges)
										hasUnsavedChanges = !OnSaveSettingsNeeded(this, SettingsCategory.ImageOptions, null, callBack);
								}

								// Releases the flag before the while condition rechecks, so a
								// failure recorded just as the inner loop ended is still retried
								// rather than lost.
								Interlocked.Exchange(ref retryRunning, 0);
							} while (hasUnsavedChanges && Interlocked.CompareExchange(ref retryRunning, 1, 0) == 0);

							supressedDelegate = null;
						});
				}
			}
			else
				supressedDelegate = callBack;
		}

		public virtual void Reset() {
			this.canApplySettings = false;
			hasUnsavedChanges = false;
			options.ForEach(op => op.Reset());

			if (options.Any(op => op.IsValueChanged))
				OnSaveSettingsNeeded(this, SettingsCategory.ImageOptions, null, this.supressedDelegate);

			this.supressedDelegate = null;
			this.canApplySettings = true;
		}

		public virtual void RejectChanges() {
			this.canApplySettings = false;

			options.ForEach(op => op.RejectChanges(true));

			if (options.Any(op => op.IsValueChanged))
				OnSaveSettingsNeeded(this, SettingsCategory.ImageOptions);

			this.canApplySettings = true;
		}

		public virtual void ParseDeviceResponse(Hashtable response) { }

		public abstract object Clone();

		public virtual StringBuilder GetRequestString() { return null; }
	}
}
