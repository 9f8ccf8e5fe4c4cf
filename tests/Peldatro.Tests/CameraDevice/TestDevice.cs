/*
 * Provides a camera object for the device tests. It fills BaseCamera's connection data, MAC and
 * name directly, and acts as its own PTZ head by recording each GoToPreset id in VisitedPresets.
 * It hands out a recorder that declares one H.264 video stream and one PCMU audio stream, opens
 * the Dravinia file when a WrittenFile is set up, passes each frame's bytes to the base Recorder's
 * Dravinia writer and closes the file through it. Every other PTZ move does nothing, and the
 * configuration members return null or zero.
 */
using System;
using System.Collections.Generic;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.Dravinia;
using VideoSource;

namespace Peldatro.Tests.CameraDevice
{
    /// <summary>
    /// Test-only device built on Peldatro.Camera's BaseCamera the way the series plug-ins are: it has no
    /// protocol, its PTZ head only notes the presets it is sent to, and its recorder writes
    /// frames through the Dravinia helpers of Peldatro.Camera's Recorder.
    /// </summary>
    public class TestDevice : BaseCamera, IAMPTZ
    {
        /// <summary>
        /// Tests read and clear this list. Ids are appended in call order, and only the tests ever
        /// remove them.
        /// </summary>
        public readonly List<int> VisitedPresets = new List<int>();

        public TestDevice(string ip, uint channel, byte[] mac, string name)
        {
            // Port 80 shows up in recorded folder names as "(80)".
            conString = new ConString { ip = ip, port = 80, channel = channel };
            _macAddress = mac;
            DeviceName = name;
            // The device is its own PTZ head, so preset commands sent to it end up in
            // VisitedPresets.
            _ptzCtrl = this;
        }

        /// <summary>
        /// Each call returns a new recorder, and the caller disposes it.
        /// </summary>
        public override IAMRecorder GetRecorder() => new DraviniaRecorder(this);

        /// <summary>H.264 320x240 at 25 fps and 8 kHz mu-law, stored as BaseFrames arrive.</summary>
        public class DraviniaRecorder : Recorder
        {
            public DraviniaRecorder(IAMCamera camera) : base(camera, false) { }

            protected override DRAVINIA_STREAM_HEAD_STORE[] Dravinia_Stream_Heads
            {
                get
                {
                    // Video is declared first and audio second. The header fields that
                    // CreateDraviniaStreamHeader does not set are filled here.
                    DRAVINIA_STREAM_HEAD_STORE video = CreateDraviniaStreamHeader(StreamFormat.H264, 25, true);
                    video.video_width = 320;
                    video.video_height = 240;
                    DRAVINIA_STREAM_HEAD_STORE audio = CreateDraviniaStreamHeader(StreamFormat.PCMU, 0, false);
                    audio.audio_samples_per_sec = 8000;
                    audio.audio_bits_per_sample = 8;
                    audio.audio_channels = 1;
                    return new[] { video, audio };
                }
            }

            protected override void SpecificInitWrittenFile(WrittenFile writtenFile) => OpenDraviniaFile(writtenFile);

            public override void WriteFrame(WrittenFile writtenFile, object frameData, object[] titleData)
            {
                // frameData must be a BaseFrame, otherwise the cast throws InvalidCastException.
                // Only the first Length bytes of Content are written.
                var frame = (BaseFrame)frameData;
                WriteDraviniaFrame(writtenFile, frame.Type, frame.FrameTime, frame.Content, frame.Length, titleData);
            }

            public override void CloseFile(WrittenFile writtenFile) => CloseDraviniaFile(writtenFile);
        }

        /// <summary>
        /// The only PTZ call with an effect: it appends the preset id.
        /// </summary>
        public void GoToPreset(int id) => VisitedPresets.Add(id);
        public void Up(int speed) { } public void Down(int speed) { } public void Left(int speed) { } public void Right(int speed) { }
        public void StopUp() { } public void StopDown() { } public void StopLeft() { } public void StopRight() { }
        public void ZoomPlus() { } public void ZoomMinus() { } public void StopZoomPlus() { } public void StopZoomMinus() { }
        public void FocusPlus() { } public void FocusMinus() { } public void StopFocusPlus() { } public void StopFocusMinus() { }
        public void AutoFocus() { } public void FixedPreset(int id) { } public void RemovePreset(int id) { }
        public void BrushOn() { } public void BrushOff() { } public void LampOn() { } public void LampOff() { }
        void IDisposable.Dispose() { }

        /// <summary>
        /// Only pan and tilt are reported as supported. Audio is reported as enabled, which matches
        /// the audio stream the recorder declares.
        /// </summary>
        public override bool isPanSupported => true;
        public override bool isTiltSupported => true;
        public override bool isZoomSupported => false;
        public override bool isFocusSupported => false;
        public override bool isAutoFocusSupported => false;
        public override bool isBrushSupported => false;
        public override bool isLampSupported => false;
        public override bool isEPTZSupported => false;
        public override bool IsSensorSupport => false;
        public override bool IsMotionDetectorSupport => false;
        public override bool IsAudioEnabled => true;
        public override bool IsTalkEnabled => false;
        public override void RefreshAvailableProfiles() { }
        /// <summary>
        /// The configuration getters return null and the setters return a zero HHERR_CODE without
        /// contacting any device.
        /// </summary>
        public override IAMImageOptions GetImageOptions() => null;
        public override void SetImageOptions(IAMImageOptions opt) { }
        public override IAMNetworkOptions GetNetworkConfig() => null;
        public override void SetNetworkConfig(IAMNetworkOptions opt) { }
        public override List<UserOptions> GetUserConfig() => null;
        public override HHERR_CODE SetUserConfig(List<UserOptions> opt) => 0;
        public override IAMSysOptions GetSysConfig() => null;
        public override void SetSysConfig(IAMSysOptions opt) { }
        public override IAMVideoOptions GetVideoConfig() => null;
        public override HHERR_CODE SetVideoConfig(IAMVideoOptions opt) => 0;
        public override HHERR_CODE SetOSDConfig(IAMTextOverlay opt) => 0;
        public override IAMTextOverlay GetOSDConfig() => null;
        public override HHERR_CODE SetDateTime(DateTime dt) => 0;
        public override HHERR_CODE GetVideoStream() => 0;
        public override IAMImageOptions SetDefaultImageSet() => null;
    }
}
