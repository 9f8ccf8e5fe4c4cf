/*
 * Builds readers for access events and capture events on a camera. The constructor settles the
 * firmware version first. If the camera has none cached, it parses SysVer from the camera's system
 * config. A TFRFirmwareVersion is used as it is, and any other version type throws. From the
 * camera model and that version it derives psRequirements, which only the access event reader
 * receives. Both reader factories default a missing end to the current local time and reject empty
 * or reversed ranges.
 */
using Peldatro.BSeries.Components.AccessControl;
using Peldatro.BSeries.Support;
using Peldatro.BSeries.TFR;
using Peldatro.Camera;
using System;

namespace Peldatro.BSeries.Components
{
    /// <summary>
    /// Добавлен функционал для всех камер, но в коде на WinForms не вызывается для камер,
    /// не поддерживающих интерфейса биометрии и карт доступа
    /// </summary>
    public class AccessEventManager : BaseSettingsManager, IAccessEventManager
    {
        /// <summary>
        /// A fixed cap of 100 events per request, exposed through MaxEventsByRequest; this class
        /// itself never applies it.
        /// </summary>
        const int maxEventsByRequest = 100;
        public int MaxEventsByRequest
        {
            get
            {
                return maxEventsByRequest;
            }
        }

        private PersonSettingsRequirements psRequirements { get; }

        public AccessEventManager(IAMCamera camera) : base(camera)
        {
            Peldatro.BSeries.TFR.TFRFirmwareVersion v;
            if (camera.FirmwareVersion == null)
            {
                // With no cached version, the camera's system config is queried over the network
                // and its SysVer string is parsed.
                v = new TFRFirmwareVersion(camera.GetSysConfig().SysVer);
            }
            else
            {
                if (camera.FirmwareVersion is TFRFirmwareVersion vcurw)
                {
                    v = vcurw;
                }
                else
                {
                    // The exception carries the type name of the unsupported version, so the
                    // manager cannot be built for non-TFR firmware.
                    throw new NotSupportedException(camera.FirmwareVersion.GetType().Name);
                }

            }

            psRequirements = PersonSettingsRequirements.Distribute(camera.CamModel, v);
        }

        public IAccessEventReader GetAccessEventReader(DateTime begin = default(DateTime), DateTime end = default(DateTime),
            bool getActualPicture = false, bool getRegistrationPicture = false)
        {
            // The default begin is DateTime.MinValue, so a call with no arguments covers
            // everything up to now.
            if (end == default(DateTime))
                end = DateTime.Now;

            // Equal bounds throw as well, and the exception names begin even when end is the bad
            // value.
            if (end <= begin)
                throw new ArgumentInvalidException(nameof(begin));

            return new AccessEventReader(camera.conString, camera.NetworkTimeouts, psRequirements,
                begin, end, getActualPicture, getRegistrationPicture);
        }

        public IAccessEventReader GetCaptureEventReader(DateTime begin = default(DateTime), DateTime end = default(DateTime))
        {
            if (end == default(DateTime))
                end = DateTime.Now;

            if (end <= begin)
                throw new ArgumentInvalidException(nameof(begin));

            // Capture events take no picture flags and no person-settings requirements.
            return new CaptureEventReader(camera.conString, camera.NetworkTimeouts, begin, end);
        }
    }
}
