using System.Windows.Forms;
using Peldatro.HotKeysManagement.Properties;
using Peldatro.HotKeysManagement.Exceptions;

namespace Peldatro.HotKeysManagement
{
    // From https://msdn.microsoft.com/en-us/library/windows/desktop/ms646306(v=vs.85).aspx
    // The uCode parameter is a virtual-key code and is translated into a scan code. 
    // If it is a virtual-key code that does not distinguish between left- and right-hand keys, 
    // the left-hand scan code is returned. If there is no translation, the function returns 0.
    public enum MapType : uint
    {
        /// <summary>
        /// Values for the uMapType argument of the Win32 MapVirtualKey function, as named.
        /// </summary>
        MAPVK_VK_TO_VSC = 0x00,
        /// <summary>
        /// Scan code to virtual key; left- and right-hand keys are not distinguished.
        /// </summary>
        MAPVK_VSC_TO_VK = 0x01,
        MAPVK_VK_TO_CHAR = 0x02,
        /// <summary>
        /// Scan code to virtual key, distinguishing left- and right-hand keys.
        /// </summary>
        MAPVK_VSC_TO_VK_EX = 0x03,
    }
}
