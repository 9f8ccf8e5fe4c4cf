/*
 * Base for a camera's video settings: options for rotation, exposure, white balance, IR, noise
 * reduction and similar, plus the device's profiles. Most members are virtual with neutral
 * defaults (null options, false flags and empty methods) that derived types override per model.
 * Init takes the model and profiles from a camera, and the copy constructor clones the profiles.
 */
using System;

namespace Peldatro.Camera.Settings {
	[Serializable]
	public abstract class BaseVideoSettings : ICloneable {
		protected string model;
		protected UpdatedRangeStringOption rotation;
		protected BooleanOption portraitMode;
		protected UpdatedRangeStringOption exposure;
		protected StringOption whiteBalance;
		protected IntOption wbRedGain;
		protected IntOption wbBlueGain;
		protected UpdatedRangeStringOption functionIR;
		protected EnumOption<ICR> functionICR;
		protected StringOption functionWDR;
		protected StringOption twoDNR;
		protected StringOption threeDNR;
		protected BooleanOption ePtz;
		protected EnumOption<FisheyeCorrection> flCorrection;
		protected BooleanOption backLight;

		public DeviceProfiles Profiles { get; protected set; }

		public BaseVideoSettings() { }

		public BaseVideoSettings(BaseVideoSettings original) {
			this.model = original.model;
			// Profiles may be null before Init, so they are cloned only when present.
			if (original.Profiles != null)
				this.Profiles = (DeviceProfiles)original.Profiles.Clone();
		}

		public virtual bool IsVideoAdvancedSettingsAvailable => true;

		public abstract bool IsDefaultParamsExist { get; }

		/// <summary>
		/// Always false here, so derived types that track changes must override it.
		/// </summary>
		public virtual bool HasChanges => false;

		public virtual UpdatedRangeStringOption Rotation => this.rotation;
		public virtual BooleanOption PortraitMode => portraitMode;
		public virtual UpdatedRangeStringOption Exposure => exposure;
		public virtual MappedStringOption ShutterGain => null;
		public virtual MappedIntOption Shutter => null;
		public virtual MappedIntOption ManualPresetIris => null;
		public virtual StringOption WhiteBalance => whiteBalance;
		public virtual IntOption WBRedGain => wbRedGain;
		public virtual IntOption WBBlueGain => wbBlueGain;
		public virtual bool IsEptzSupported => false;
		public virtual BooleanOption EPTZ => ePtz;
		public virtual EnumOption<FisheyeCorrection> FLCorrection => flCorrection;
		public virtual UpdatedRangeStringOption FunctionIR => functionIR;
		public virtual EnumOption<ICR> FunctionICR => functionICR;
		public virtual StringOption FunctionWDR => functionWDR;
		public virtual StringOption TwoDNR => twoDNR;
		public virtual StringOption ThreeDNR => threeDNR;
		public virtual BooleanOption BLC => backLight;

		public virtual void Init(IAMCamera cam) {
			this.model = cam.CamModel;
			this.Profiles = cam.Profiles;
		}

		public virtual void AcceptChanges() { }

		public virtual void RejectChanges() {
			// The base only rejects profile edits; derived types handle their own options.
			this.Profiles?.RejectChanges();
		}

		public abstract object Clone();

		public virtual void ResetToDefault() { }
	}
}
