/*
 * Adds a device index to the IO controller settings; the second constructor takes the base values
 * from other and sets only the index itself.
 */
using Peldatro.Camera;

namespace Peldatro.BSeries
{
    class IOControllerSettingsRs485 : IOControllerSettings
    {
        public int DeviceIndex { get; set; }

        public IOControllerSettingsRs485()
        {

        }

        public IOControllerSettingsRs485(IOControllerSettings other, int deviceIndex) : base(other)
        {
            DeviceIndex = deviceIndex;
        }
    }
}
