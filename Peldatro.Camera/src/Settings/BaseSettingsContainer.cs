/*
 * Groups a camera's video, audio, image and date-time sections, each null unless a derived type
 * overrides its property, plus an optional washer configuration. Init fills model, firmware and a
 * title from the device. The bulk methods forward to whichever sections exist.
 */
using System;

namespace Peldatro.Camera.Settings {
	[Serializable]
	public abstract class BaseSettingsContainer : BaseSettingsChangeNotifier, ICloneable {
		protected string model;

		protected FirmwareVersion firmWare;

		public BaseSettingsContainer() { }

		/// <summary>
		/// The washer configuration is cloned only when present, since it may be null.
		/// </summary>
		public BaseSettingsContainer(BaseSettingsContainer original) {
			this.model = original.model;
			this.firmWare = original.firmWare;

			if (original.WasherConfiguration != null)
				this.WasherConfiguration = (WasherConfiguration)original.WasherConfiguration.Clone();
		}

		public string Model => model;
		public string CameraTitle { get; private set; }
		public SettingsCategory? InitiallySelectedSettingsCategory { get; set; }

		public virtual BaseVideoSettings VideoSettings => null;
		public virtual BaseAudioSettings AudioSettings => null;
		public virtual BaseImageSettings ImageSettings => null;
		public virtual BaseDateTimeSettings DateTimeSettings => null;
		public WasherConfiguration WasherConfiguration { get; set; }

		public abstract object Clone();

		public virtual void Init(IAMCamera device) {
			this.model = device.CamModel;
			this.firmWare = device.FirmwareVersion;
			// The title reads as the marketing model, then the IP in brackets, then the device
			// name in parentheses.
			this.CameraTitle = device.MarketingModel + " [" + device.conString.ip + "] (" + device.DeviceName + ")";
		}

		public virtual void ApplySettings() {
			// Always raises the save request under VideoOptions, passing the selected channels.
			OnSaveSettingsNeeded(this, SettingsCategory.VideoOptions, DeviceChannels);
		}

		public virtual void AcceptChanges() {
			VideoSettings?.AcceptChanges();
			ImageSettings?.AcceptChanges();
			AudioSettings?.AccepChanges();
			DateTimeSettings?.AcceptChanges();
		}

		public virtual void RejectChanges() {
			VideoSettings?.RejectChanges();
			AudioSettings?.RejectChanges();
			ImageSettings?.RejectChanges();
			DateTimeSettings?.RejectChanges();
		}

		public virtual void ResetToDefault(SettingsCategory type) {
			// Video uses ResetToDefault while the other sections use Reset. Categories not listed
			// do nothing.
			switch (type) {
				case SettingsCategory.VideoOptions:
					VideoSettings?.ResetToDefault();
					break;
				case SettingsCategory.AudioOptions:
					AudioSettings?.Reset();
					break;
				case SettingsCategory.ImageOptions:
					ImageSettings?.Reset();
					break;
				case SettingsCategory.DateTimeOptions:
					DateTimeSettings?.Reset();
					break;
			}
		}
	}
}
