using System;

namespace ElbeTo
{   
    /// <summary>
    /// Тип выполняемой операции.
    /// </summary>
    [FlagsAttribute]
    enum DeviceOperation
    {
        Reboot = 0x01,
        SetDefaultSettings = 0x02,
        FirmwareUpgrade = 0x04
    }
}
