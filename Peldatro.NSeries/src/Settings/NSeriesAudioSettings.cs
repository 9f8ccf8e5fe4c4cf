/*
 * Audio settings for this series in which only the on/off switch is supported. Mode, codec,
 * bitrate and sample rate are created as unsupported, and the gains get default IntOptions.
 * Building requests and parsing responses throw NotSupportedException, because AudioCgiRequest
 * does that work. Clone copies the model and only the AudioOn value.
 */
using System;

namespace Peldatro.NSeries.Settings {
    public class NSeriesAudioSettings : Peldatro.Camera.Settings.BaseAudioSettings {
        public NSeriesAudioSettings(string model = null) : base(model) {
            audioMode = new Peldatro.Camera.Settings.EnumOption<Peldatro.Camera.AudioModes>(null, unsupported);
            audioCodec = new Peldatro.Camera.Settings.StringOption(unsupported, null);
            bitrate = new Peldatro.Camera.Settings.UpdatedRangeStringOption(null, null, null, unsupported);
            sampleRate = new Peldatro.Camera.Settings.UpdatedRangeStringOption(null, null, null, unsupported);
            audioInputGain = new Peldatro.Camera.Settings.IntOption();
            audioOutputGain = new Peldatro.Camera.Settings.IntOption();
            // The only supported option, and it starts off until AudioCgiRequest sets it from the
            // device.
            audioOn = new Peldatro.Camera.Settings.BooleanOption(supported, false);
        }

        public override string GetRequestString() {
            throw new NotSupportedException();
        }

        public override void ParseDeviceResponse(System.Collections.Hashtable response) {
            throw new NotSupportedException();
        }

        public override object Clone() {
            // Carries over only AudioOn's current value; every other option is rebuilt by the
            // constructor.
            return new NSeriesAudioSettings(model) {audioOn = {Value = audioOn.Value}};
        }
    }
}
