/*
 * Holds one editable set of B-series device options, with a flag per section telling a caller
 * which sections to apply. The image crop and video stream display state are snapshotted in the
 * constructor. Their setters recompute their flags against that snapshot, so each flag means
 * "differs from the starting value" rather than "was assigned". The flags for the washer, system
 * options, profiles and output contact programs are plain auto-properties that only callers set or
 * clear. The constructor writes the backing fields directly, so both computed flags start false.
 */
using VideoSource;
using Peldatro.Camera;
using Peldatro.Camera.Settings;

namespace Peldatro.BSeries {
	public class BSeriesOptions {
		private ImageCrop imageCrop;
		/// <summary>
		/// Baseline captured once in the constructor and never reassigned; each ImageCrop
		/// assignment is compared with it and not with the previous value.
		/// </summary>
		private readonly ImageCrop imageCropWas;
		private bool imageCropChanged;
		private VideoStreamDisplayState videoStreamDisplayState;
		private readonly VideoStreamDisplayState vsdStateWas;
		private bool videoStreamDisplayStateChanged;
		private WasherConfiguration washerConfiguration;
		private SysOptions systemOptions;
		private DeviceProfiles profiles;
		private OutputContactProgram[] outputContactProgramList;

		public ImageCrop ImageCrop {
			get {
				return imageCrop;
			}
			set {
				// The comparison uses != against the baseline, so setting a new crop sets the flag
				// to true, and setting the baseline value back clears it to false.
				if( imageCropWas != value ) {
					imageCrop = value;
					imageCropChanged = true;
				} else {
					imageCrop = value;
					imageCropChanged = false;
				}
			}
		}
		public bool ImageCropChanged {
			get {
				return imageCropChanged;
			}
		}

		public BaseAudioSettings AudioSettings { get; }

		public VideoStreamDisplayState VideoStreamDisplayState {
			get {
				return videoStreamDisplayState;
			}
			set {
				// Same baseline rule as ImageCrop, compared against vsdStateWas.
				if( vsdStateWas != value ) {
					videoStreamDisplayState = value;
					videoStreamDisplayStateChanged = true;
				} else {
					videoStreamDisplayState = value;
					videoStreamDisplayStateChanged = false;
				}
			}
		}
		public bool VideoStreamDisplayStateChanged {
			get {
				return videoStreamDisplayStateChanged;
			}
		}

		public WasherConfiguration WasherConfiguration {
			get {
				return washerConfiguration;
			}
			set {
				washerConfiguration = value;
			}
		}
		/// <summary>
		/// Unlike the crop and display-state flags, these three are never computed here.
		/// </summary>
		public bool WasherOptionsChanged { get; set; }
		public bool WasherIsActive { get; set; }
		public bool WasherIsCreate { get; set; }

		public SysOptions SystemOptions {
			get {
				return systemOptions;
			}
			set {
				systemOptions = value;
			}
		}
		public bool SystemOptionsChanged { get; set; }

		public DeviceProfiles Profiles {
			get {
				return profiles;
			}
			set {
				profiles = value;
			}
		}
		public bool ProfilesChanged { get; set; }

		public OutputContactProgram[] OutputContactProgramList {
			get {
				return outputContactProgramList;
			}
			set {
				outputContactProgramList = value;
			}
		}
		public bool OutputContactProgramListChanged { get; set; }

		public BSeriesOptions( SysOptions sysOpt, BaseAudioSettings audioSettings, DeviceProfiles profiles, VideoStreamDisplayState vsDisplayState, ImageCrop icrop, OutputContactProgram[] outputContactProgList = null ) {
			SystemOptions = sysOpt;
			AudioSettings = audioSettings;
			Profiles = profiles;
			// Both the current value and the baseline come from the same argument, so
			// VideoStreamDisplayStateChanged stays false until a differing value is set.
			videoStreamDisplayState = vsdStateWas = vsDisplayState;
			imageCrop = imageCropWas = icrop;
			OutputContactProgramList = outputContactProgList;
		}
	}
}
