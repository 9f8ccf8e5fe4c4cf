/*
 * Per-camera display and output-pin options with copy helpers, plus a holder that carries an alarm
 * event's sender and arguments together with a detector index.
 */
using System;
using System.Windows.Forms;
using VideoSource;

namespace Peldatro.Camera
{
    [Serializable]
    public class CameraSpecialParams : ICloneable
    {
        /// <summary>
        /// A new instance starts with an empty hotkey, a timeout of 10, stretched display and crop
        /// state Unknown.
        /// </summary>
        public string OutPinsCloseHotKey { get; set; } = String.Empty;
        public int OutPinsCloseTimeout { get; set; } = 10;
        public VideoStreamDisplayState StreamDisplayState { get; set; } = VideoStreamDisplayState.Stretch;
        public ImageCrop IsImageCropEnabled { get; set; } = ImageCrop.Unknown;

        /// <summary>
        /// Copies in the opposite direction from Clone: values flow from param into this existing
        /// object, so any code already holding this instance sees the change. All four members are
        /// strings, ints or enums, so no deeper copy is needed.
        /// </summary>
        public void CopyValues(CameraSpecialParams param)
        {
            this.OutPinsCloseHotKey = param.OutPinsCloseHotKey;
            this.OutPinsCloseTimeout = param.OutPinsCloseTimeout;
            this.StreamDisplayState = param.StreamDisplayState;
            this.IsImageCropEnabled = param.IsImageCropEnabled;
        }

        public Object Clone()
        {
            var clone = new CameraSpecialParams();
            clone.OutPinsCloseHotKey = OutPinsCloseHotKey;
            clone.OutPinsCloseTimeout = OutPinsCloseTimeout;
            clone.StreamDisplayState = StreamDisplayState;
            clone.IsImageCropEnabled = IsImageCropEnabled;

            return clone;
        }
    }

    public class ProgramDelayParam
    {
        /// <summary>
        /// Полученный sender события
        /// </summary>
        public object Sender { get; set; }

        /// <summary>
        /// Данные события
        /// </summary>
        public AlarmStatusChangedArgs Args { get; set; }

        /// <summary>
        /// 0based id детектора в камере
        /// </summary>
        public int numMotionDetector = 0;
    }
}
