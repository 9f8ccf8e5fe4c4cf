/*
 * Base for a camera's audio settings, built from change-tracking option objects that derived types
 * create per model. Typed properties such as SampleRateValue convert between those options' string
 * values and numbers or enums through overridable hooks. AccepChanges, Reset and RejectChanges
 * pass the same call to every option and skip any that are null, while HasChanges reports whether
 * any option changed. Reading device responses, building the request string and cloning are left
 * to derived types.
 */
using Peldatro.AudioVideoFormats;
using System;
using System.Collections;
using System.Collections.Generic;
using VideoSource;

namespace Peldatro.Camera.Settings {
	[Serializable]
	public abstract class BaseAudioSettings : ICloneable {
		protected readonly string model;
		protected bool sampleRateBitrateSync = false;

		/// <summary>
		/// Ready-made predicates for option constructors. The unsupported one always yields false
		/// and is the starting choice for the talk gains and the audio source.
		/// </summary>
		protected static readonly Func<bool> supported = () => true;
		protected static readonly Func<bool> unsupported = () => false;
		/// <summary>
		/// The returned predicate reads range.Count on each call, so it follows later changes to
		/// the captured collection. With two sample rates it yields true, with one it yields false.
		/// </summary>
		protected static Func<bool> VisibleWhenRangeGreaterThanOne(ICollection range) => () => range.Count > 1;

		protected BooleanOption audioOn;
		protected EnumOption<AudioModes> audioMode;
		protected StringOption audioCodec;

		protected UpdatedRangeStringOption sampleRate;
		protected UpdatedRangeStringOption bitrate;

		protected IntOption audioInputGain;
		protected IntOption audioOutputGain;

		/// <summary>
		/// Preset so that models without talk gain or a selectable source still have non-null
		/// options when HasChanges and ToString read them.
		/// </summary>
		protected IntOption talkInputGain = new IntOption(0, 0, unsupported);
		protected IntOption talkOutputGain = new IntOption(0, 0, unsupported);

		protected StringOption audioSource = new StringOption(unsupported, null);

		public BaseAudioSettings(string model) {
			this.model = model;
		}

		protected BaseAudioSettings(BaseAudioSettings original) {
			this.model = original.model;
		}

		/// <summary>
		/// Stops at the first changed option. Unlike the bulk methods below, it reads every option
		/// without a null check, so each one must be set by the time this is read.
		/// </summary>
		public virtual bool HasChanges => AudioOn.IsValueChanged
			|| AudioMode.IsValueChanged
			|| AudioCodec.IsValueChanged
			|| SampleRate.IsValueChanged
			|| Bitrate.IsValueChanged
			|| AudioInputGain.IsValueChanged
			|| AudioOutputGain.IsValueChanged
			|| TalkInputGain.IsValueChanged
			|| TalkOutputGain.IsValueChanged
			|| AudioSource.IsValueChanged;

		public virtual BooleanOption AudioOn => audioOn;

		public virtual EnumOption<AudioModes> AudioMode => audioMode;

		public virtual StringOption AudioCodec => audioCodec;
		public StreamFormat AudioFormat {
			// Codec text that does not parse as a StreamFormat reads as the enum's default value.
			get => ValueToStreamFormat(AudioCodec.Value);
			set => AudioCodec.Value = StreamFormatToValue(value);
		}

		public virtual UpdatedRangeStringOption SampleRate => sampleRate;
		public int SampleRateValue {
			get => ValueToSampleRate(SampleRate.Value);
			set => SampleRate.Value = SampleRateToValue(value);
		}

		public virtual UpdatedRangeStringOption Bitrate => bitrate;
		public int BitrateValue {
			get => ValueToBitrate(Bitrate.Value);
			set => Bitrate.Value = BitrateToValue(value);
		}

		public virtual IntOption AudioInputGain => audioInputGain;
		public virtual IntOption AudioOutputGain => audioOutputGain;

		public virtual IntOption TalkInputGain => talkInputGain;
		public virtual IntOption TalkOutputGain => talkOutputGain;

		public StringOption AudioSource => audioSource;
		public VideoSource.AudioSource AudioSourceValue {
			// A source string that does not parse yields the default AudioSource, and the setter
			// stores the enum member's name.
			get => Enum.TryParse(AudioSource.Value, out VideoSource.AudioSource audioSource) ? audioSource : default;
			set => AudioSource.Value = value.ToString();
		}

		public virtual void AccepChanges() {
			AudioOn?.AcceptChanges();
			AudioMode?.AcceptChanges();
			AudioCodec?.AcceptChanges();
			SampleRate?.AcceptChanges();
			Bitrate?.AcceptChanges();
			AudioInputGain?.AcceptChanges();
			AudioOutputGain?.AcceptChanges();
			TalkInputGain?.AcceptChanges();
			TalkOutputGain?.AcceptChanges();
			AudioSource?.AcceptChanges();
		}

		public virtual void Reset() {
			AudioOn?.Reset();
			AudioMode?.Reset();
			AudioCodec?.Reset();
			SampleRate?.Reset();
			Bitrate?.Reset();
			AudioInputGain?.Reset();
			AudioOutputGain?.Reset();
			TalkInputGain?.Reset();
			TalkOutputGain?.Reset();
			AudioSource?.Reset();
		}

		public virtual void RejectChanges() {
			AudioOn?.RejectChanges(false);
			AudioMode?.RejectChanges(false);
			AudioCodec?.RejectChanges(false);
			SampleRate?.RejectChanges(false);
			Bitrate?.RejectChanges(false);
			AudioInputGain?.RejectChanges(false);
			AudioOutputGain?.RejectChanges(false);
			TalkInputGain?.RejectChanges(false);
			TalkOutputGain?.RejectChanges(false);
			AudioSource?.RejectChanges(false);
		}

		public abstract void ParseDeviceResponse(Hashtable response);

		public abstract string GetRequestString();

		public abstract object Clone();

		public override string ToString() {
			var sb = new System.Text.StringBuilder();
			sb.AppendFormat("{0}(", GetType().Name);
			// Options that are not visible print with an empty value, giving for example
			// AudioOn=True, AudioMode= when only the switch is shown.
			sb.AppendFormat("{0}={1}", nameof(AudioOn), AudioOn.Visible ? AudioOn.Value.ToString() : string.Empty);
			sb.AppendFormat(", {0}={1}", nameof(AudioMode), AudioMode.Visible ? AudioMode.Value.ToString() : string.Empty);
			sb.AppendFormat(", {0}={1}", nameof(AudioCodec), AudioCodec.Visible ? AudioCodec.Value.ToString() : string.Empty);
			sb.AppendFormat(", {0}={1}", nameof(SampleRate), SampleRate.Visible ? SampleRate.Value.ToString() : string.Empty);
			sb.AppendFormat(", {0}={1}", nameof(Bitrate), Bitrate.Visible ? Bitrate.Value.ToString() : string.Empty);
			sb.AppendFormat(", {0}={1}", nameof(AudioInputGain), AudioInputGain.Visible ? AudioInputGain.Value.ToString() : string.Empty);
			sb.AppendFormat(", {0}={1}", nameof(AudioOutputGain), AudioOutputGain.Visible ? AudioOutputGain.Value.ToString() : string.Empty);
			sb.AppendFormat(", {0}={1}", nameof(TalkInputGain), TalkInputGain.Visible ? TalkInputGain.Value.ToString() : string.Empty);
			sb.AppendFormat(", {0}={1}", nameof(TalkOutputGain), TalkOutputGain.Visible ? TalkOutputGain.Value.ToString() : string.Empty);
			sb.AppendFormat(", {0}={1}", nameof(AudioSource), AudioSource.Visible ? AudioSource.Value.ToString() : string.Empty);
			sb.Append(")");

			return sb.ToString();
		}

		/// <summary>
		/// Conversion hooks behind AudioFormat, SampleRateValue and BitrateValue, which derived
		/// types may override to map device-specific strings. The defaults use plain ToString and
		/// TryParse, so "44100" reads as 44100 and text that is not a number reads as 0.
		/// </summary>
		protected virtual string StreamFormatToValue(StreamFormat streamFormat) => streamFormat.ToString();
		protected virtual StreamFormat ValueToStreamFormat(string value) => Enum.TryParse(value, out StreamFormat streamFormat) ? streamFormat : default;

		protected virtual string SampleRateToValue(int sampleRate) => sampleRate.ToString();
		protected virtual int ValueToSampleRate(string value) => int.TryParse(value, out int sampleRate) ? sampleRate : default;

		protected virtual string BitrateToValue(int bitrate) => bitrate.ToString();
		protected virtual int ValueToBitrate(string value) => int.TryParse(value, out int bitrate) ? bitrate : default;
	}
}
