/*
 * Holds which features a device supports as serializable boolean flags, grouped by area. The plain
 * classes store their flags and can be built as copies of any implementation. The Combined classes
 * instead compute each flag on every read from a list of sources, and report true only when every
 * source reports it. Capabilities gathers the areas in one object: it exposes concrete types
 * publicly and interface types through explicit interface members, and Audio and Ptz can be
 * replaced so that a combined source can be assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace Peldatro.Camera
{
    /// <summary>
    /// Settable audio flags, all false on a new instance.
    /// </summary>
    [Serializable]
    public class AudioCapabilities : IAudioCapabilities
    {
        /// <summary>
        /// Поддерживает ли камера загрузкy файлов аудио
        /// </summary>
        public bool AudioInSupported { get; set; }

        /// <summary>
        /// Поддерживает ли камера проигрывание загруженных аудио файлов
        /// </summary>
        public bool AudioOutSupported { get; set; }

        /// <summary>
        /// Поддерживает ли камера настройки аудио
        /// </summary>
        public bool AudioSettingsSupported { get; set; }

        /// <summary>
        /// Leaves every flag false.
        /// </summary>
        public AudioCapabilities()
        {

        }

        /// <summary>
        /// Snapshot copy: it reads the three flags once, so later changes to caps are not seen; a
        /// null caps throws when its first flag is read.
        /// </summary>
        public AudioCapabilities(IAudioCapabilities caps)
        {
            AudioInSupported = caps.AudioInSupported;
            AudioOutSupported = caps.AudioOutSupported;
            AudioSettingsSupported = caps.AudioSettingsSupported;
        }

    }

    /// <summary>
    /// Audio flags derived from several sources and evaluated on every read rather than stored.
    /// </summary>
    [Serializable]
    public class CombinedAudioCapabilities : IAudioCapabilities
    {
        public bool AudioInSupported
        {
            get
            {
                // All over an empty list is true, so an instance built with no sources reports
                // every audio feature as supported; sources {In=true} and {In=false} give false.
                lock (capsItems)
                {
                    return capsItems.All(c => c.AudioInSupported);
                }
            }
        }

        public bool AudioOutSupported
        {
            get
            {
                lock (capsItems)
                {
                    return capsItems.All(c => c.AudioOutSupported);
                }
            }
        }

        public bool AudioSettingsSupported
        {
            get
            {
                lock (capsItems)
                {
                    return capsItems.All(c => c.AudioSettingsSupported);
                }
            }
        }

        /// <summary>
        /// Filled only by the constructor; the getters lock this list while enumerating it.
        /// </summary>
        private List<IAudioCapabilities> capsItems = new List<IAudioCapabilities>();

        /// <summary>
        /// Takes the sources as given; passing a null array makes AddRange throw
        /// ArgumentNullException.
        /// </summary>
        public CombinedAudioCapabilities(params IAudioCapabilities[] caps)
        {
            capsItems.AddRange(caps);
        }

    }

    /// <summary>
    /// Aggregate of all capability areas; every section starts with a default instance, so no area
    /// is null on a new object unless Audio or Ptz is later set to null.
    /// </summary>
    [Serializable]
    public sealed class Capabilities : ICapabilities
    {
        /// <summary>
        /// Get-only areas: the object itself cannot be replaced, but its flags are set through the
        /// concrete type returned here.
        /// </summary>
        public AlarmsCapabilities Alarms { get; } = new AlarmsCapabilities();
        /// <summary>
        /// The explicit member returns the same instance, typed as the interface, for ICapabilities
        /// callers.
        /// </summary>
        IAlarmsCapabilities ICapabilities.Alarms => Alarms;

        /// <summary>
        /// Audio and Ptz are settable and typed as interfaces, so a CombinedAudioCapabilities or
        /// CombinedPtzCapabilities can replace the default plain instance.
        /// </summary>
        public IAudioCapabilities Audio { get; set; } = new AudioCapabilities();

        public IntercomCapabilities Intercom { get; } = new IntercomCapabilities();
        IIntercomCapabilities ICapabilities.Intercom => Intercom;

        public MaintenanceCapabilities Maintenance { get; } = new MaintenanceCapabilities();
        IMaintenanceCapabilities ICapabilities.Maintenance => Maintenance;

        public MediaReceivingProtocolsCapabilities MediaReceivingProtocols { get; } = new MediaReceivingProtocolsCapabilities();
        IMediaReceivingProtocolsCapabilities ICapabilities.MediaReceivingProtocols => MediaReceivingProtocols;

        public NetworkCapabilities Network { get; } = new NetworkCapabilities();
        INetworkCapabilities ICapabilities.Network => Network;

        public IPtzCapabilities Ptz { get; set; } = new PtzCapabilities();
        /// <summary>
        /// These manager support flags stay false until set.
        /// </summary>
        public bool SipOptionsManagerSupported { get; set; }
        public bool CloudSettingsManagerSupported { get; set; }
        public bool AccessControlSettingsManagerSupported { get; set; }
        public bool DateTimeSettingsManagerSupported { get; set; }
        public bool AccessEventManagerSupported { get; set; }
        public bool IOControllerManagerSupported { get; set; }
        public bool LicensePlatesManagerSupported { get; set; }
    }

    /// <summary>
    /// Intercom feature flags, each false until set.
    /// </summary>
    [Serializable]
    public sealed class IntercomCapabilities : IIntercomCapabilities
    {
        public bool ApartmentCodeGeneratorSupported { get; set; }
        public bool ApartmentManagerSupported { get; set; }
        public bool CipherManagerSupported { get; set; }
        public bool CmnOptionsManagerSupported { get; set; }
        public bool DoorCodesSupported { get; set; }
        public bool MultiuserIntercomOptionsManagerSupported { get; set; }
        public bool RfidManagerSupported { get; set; }
        public bool SosOptionsManagerSupported { get; set; }
    }

    /// <summary>
    /// PTZ flags derived from several sources on every read, under the same rules as
    /// CombinedAudioCapabilities, including true for every flag when the list is empty.
    /// </summary>
    [Serializable]
    public class CombinedPtzCapabilities : IPtzCapabilities
    {
        public bool EPtzSupported
        {
            get
            {
                lock (capsItems)
                {
                    return capsItems.All(c => c.EPtzSupported);
                }
            }
        }

        public bool PanSupported
        {
            get
            {
                lock (capsItems)
                {
                    return capsItems.All(c => c.PanSupported);
                }
            }
        }

        public bool TiltSupported
        {
            get
            {
                lock (capsItems)
                {
                    return capsItems.All(c => c.TiltSupported);
                }
            }
        }

        public bool ZoomSupported
        {
            get
            {
                lock (capsItems)
                {
                    return capsItems.All(c => c.ZoomSupported);
                }
            }
        }

        public bool AutoFocusSupported
        {
            get
            {
                lock (capsItems)
                {
                    return capsItems.All(c => c.AutoFocusSupported);
                }
            }
        }

        public bool ManualFocusSupported
        {
            get
            {
                lock (capsItems)
                {
                    return capsItems.All(c => c.ManualFocusSupported);
                }
            }
        }

        public bool BrushSupported
        {
            get
            {
                lock (capsItems)
                {
                    return capsItems.All(c => c.BrushSupported);
                }
            }
        }

        public bool AutoStopBrushSupported
        {
            get
            {
                lock (capsItems)
                {
                    return capsItems.All(c => c.AutoStopBrushSupported);
                }
            }
        }

        public bool ManualLightSupported
        {
            get
            {
                lock (capsItems)
                {
                    return capsItems.All(c => c.ManualLightSupported);
                }
            }
        }
		/// <summary>
		/// Example: sources with UpdatePTZProtocolSupported true and false give false; a single
		/// source gives its own value.
		/// </summary>
		public bool UpdatePTZProtocolSupported
		{
			get
			{
				lock (capsItems)
				{
					return capsItems.All(c => c.UpdatePTZProtocolSupported);
				}
			}
		}

		/// <summary>
		/// Written only in the constructor and locked by each getter during enumeration.
		/// </summary>
		private List<IPtzCapabilities> capsItems = new List<IPtzCapabilities>();

        /// <summary>
        /// A null array throws ArgumentNullException from AddRange; a null element throws only once
        /// a getter's All reaches it.
        /// </summary>
        public CombinedPtzCapabilities(params IPtzCapabilities[] caps)
        {
            capsItems.AddRange(caps);
        }

    }

    /// <summary>
    /// Settable PTZ flags, all false on a new instance.
    /// </summary>
    [Serializable]
    public class PtzCapabilities : IPtzCapabilities
    {
        /// <summary>
        /// Поддерживает ли камера eptz
        /// </summary>
        public bool EPtzSupported { get; set; }

        /// <summary>
        /// Поддерживает ли камера панорамирование
        /// </summary>
        public bool PanSupported { get; set; }

        /// <summary>
        /// Поддерживает ли камера наклон
        /// </summary>
        public bool TiltSupported { get; set; }

        /// <summary>
        /// Поддерживает ли камера зум
        /// </summary>
        public bool ZoomSupported { get; set; }

        /// <summary>
        /// Поддерживает ли камера автофокус
        /// </summary>
        public bool AutoFocusSupported { get; set; }

        /// <summary>
        /// Поддерживает ли камера ручной фокус
        /// </summary>
        public bool ManualFocusSupported { get; set; }

        /// <summary>
        /// Поддерживает ли камера работу встроенного стеклоочистителя
        /// </summary>
        public bool BrushSupported { get; set; }

        /// <summary>
        /// Поддерживает ли камера автоостановку встроенного стеклоочистителя
        /// </summary>
        public bool AutoStopBrushSupported { get; set; }

        /// <summary>
        /// Поддерживает ли камера расширенные возможности управления встроенной подсветкой
        /// </summary>
        public bool ManualLightSupported { get; set; }
        /// <summary>
        /// Поддерживает ли камера обновление адреса по протоколу PTZ
        /// </summary>
        public bool UpdatePTZProtocolSupported { get; set; }

		/// <summary>
		/// Leaves every flag false.
		/// </summary>
		public PtzCapabilities()
        {

        }

        /// <summary>
        /// Copies all ten flags once from caps; a flag added to IPtzCapabilities must also be
        /// copied here and given a getter in CombinedPtzCapabilities.
        /// </summary>
        public PtzCapabilities(IPtzCapabilities caps)
        {
            EPtzSupported = caps.EPtzSupported;
            PanSupported = caps.PanSupported;
            TiltSupported = caps.TiltSupported;
            ZoomSupported = caps.ZoomSupported;
            AutoFocusSupported = caps.AutoFocusSupported;
            ManualFocusSupported = caps.ManualFocusSupported;
            BrushSupported = caps.BrushSupported;
            AutoStopBrushSupported = caps.AutoStopBrushSupported;
            ManualLightSupported = caps.ManualLightSupported;
            UpdatePTZProtocolSupported = caps.UpdatePTZProtocolSupported;
        }
    }
}
