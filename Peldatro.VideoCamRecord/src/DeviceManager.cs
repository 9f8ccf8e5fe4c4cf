/*
 * Merges frames from a camera and from an optional extra source into one FrameRecived event,
 * tagging each camera frame with its stream. Camera video goes to the video stream and camera
 * audio to the first audio stream. Frames from the optional source are passed on with the
 * assignment they already carry. The constructor subscribes to both sources, and Dispose
 * unsubscribes from them.
 */
using System;
using Peldatro.Camera;
using VideoSource;

namespace Peldatro.VideoCamRecord
{
    /// <summary>
    /// Сводит кадры камеры (видео и первый аудиопоток) и дополнительного источника (второй
    /// аудиопоток) в одно событие FrameRecived с принадлежностью каждого кадра.
    /// </summary>
    public class DeviceManager : IDeviceManager, IDisposable
    {
        private bool isDisposed;

        public IAMCamera Device { get; private set; }
        public string Group { get; private set; }
        public IOptionalFrameSource OptionalFrameSource { get; private set; }

        public event EventHandler<BaseFrameEventArgs> FrameRecived;

        public DeviceManager(IAMCamera device, string group, IOptionalFrameSource optionalFrameSource)
        {
            if (device == null)
                throw new ArgumentNullException("device");
            // Both sources are required because the constructor subscribes to them at once; group
            // is not checked and may be null.
            if (optionalFrameSource == null)
                throw new ArgumentNullException("optionalFrameSource");

            Device = device;
            Group = group;
            OptionalFrameSource = optionalFrameSource;
            Device.FrameRecived += Device_FrameRecived;
            OptionalFrameSource.FrameReceived += OptionalFrameSource_FrameReceived;
        }

        private void Device_FrameRecived(object sender, object frameData)
        {
            // Frame data arrives untyped; anything that is not a BaseFrame is dropped.
            BaseFrame frame = frameData as BaseFrame;
            if (frame == null)
                return;
            // Служебные кадры (не видео и не звук) не записываются.
            if (frame.IsVideo)
                OnFrameRecived(new BaseFrameEventArgs(frame, FrameAssignment.VideoStream));
            else if (frame.IsAudio)
                OnFrameRecived(new BaseFrameEventArgs(frame, FrameAssignment.FirstAudioStream));
        }

        private void OptionalFrameSource_FrameReceived(object sender, BaseFrameEventArgs e)
        {
            // The args are passed through unchanged, so the optional source decides the
            // assignment, while the sender becomes this manager.
            OnFrameRecived(e);
        }

        private void OnFrameRecived(BaseFrameEventArgs e)
        {
            // The delegate is copied first, so a subscriber detaching between the check and the
            // call cannot cause a null invocation.
            EventHandler<BaseFrameEventArgs> handler = FrameRecived;
            if (handler != null)
                handler(this, e);
        }

        public void Dispose()
        {
            // A second Dispose call does nothing.
            if (isDisposed)
                return;
            isDisposed = true;
            Device.FrameRecived -= Device_FrameRecived;
            OptionalFrameSource.FrameReceived -= OptionalFrameSource_FrameReceived;
        }
    }
}
