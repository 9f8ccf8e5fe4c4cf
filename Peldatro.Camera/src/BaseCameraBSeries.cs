/*
 * Abstract camera base that reports no pan, tilt, zoom, focus, brush or lamp support, and whose
 * audio, clock and lens methods throw NotImplementedException until a subclass overrides them. It
 * adds device-type properties, a logon handle that only subclasses set, and talk and volume
 * helpers kept out of serialization.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;

using VideoSource;
using DBManager;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Player;
using VisualComponents;
using OEMResources;
using Peldatro.AudioFilter;
using System.Runtime.ExceptionServices;
using Peldatro.BSeries.SDK.Definitions;


namespace Peldatro.Camera
{
    [Serializable]
    public abstract class BaseCameraBSeries : BaseCamera, IDisposable
    {
        public override bool isPanSupported { get { return false; } }
        public override bool isTiltSupported { get { return false; } }
        public override bool isZoomSupported { get { return false; } }
        public override bool isFocusSupported { get { return false; } }
        public override bool isBrushSupported { get { return false; } }
        public override bool isLampSupported { get { return false; } }

        public virtual B900DeviceType DeviceType
        {
            get;
            set;
        }
        public virtual DVS_MACHINE_TYPE ChineseDeviceType
        {
            get;
            set;
        }

        /// <summary>
        /// Both fields are excluded from serialization, so they are null after the object is
        /// deserialized.
        /// </summary>
        [NonSerialized]
        public TalkGate Gate;
        [NonSerialized]
        public VolumeMeter VMeter;

        /// <summary>
        /// This forwards to ProgramInputDetectionDelay, so reading or writing either one gives the same
        /// value.
        /// </summary>
        public virtual int SensorDelay
        {
            get
            {
                return ProgramInputDetectionDelay;
            }
            set
            {
                // The cast wraps values outside 0 to 65535: 70000 is stored as 4464, and -1 as
                // 65535.
                ProgramInputDetectionDelay = (ushort)value;
            }
        }

        /// <summary>
        /// The base never assigns this handle, so it stays IntPtr.Zero unless a subclass sets it.
        /// </summary>
        public virtual IntPtr hLogon { get; protected set; }

        /// <summary>
        /// Both model flags are false unless a subclass overrides them.
        /// </summary>
        public virtual bool IsNewModel { get { return false; } }

        public virtual bool IsNew2Model { get { return false; } }

        public virtual IAMAudioOptions GetAudioConfig()
        {
            throw new NotImplementedException();
        }

        public virtual HHERR_CODE SetAudioOptions(IAMAudioOptions aOpt)
        {
            throw new NotImplementedException();
        }

        public virtual DateTime GetDateTime()
        {
            throw new NotImplementedException();
        }

        public virtual void LensPlusMinus(bool plus)
        {
            throw new NotImplementedException();
        }
    }
}
