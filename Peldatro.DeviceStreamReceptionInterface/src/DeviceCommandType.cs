/*
 * Flags with one bit per device command, so several commands combine by OR, e.g. AddRfidKey |
 * DeleteRfidKey = 8 + 16 = 24; None is 0.
 */
using System;

namespace Peldatro.DeviceStreamReceptionInterface
{
    [Flags]
    public enum DeviceCommandType : int
    {
        None = 0,
        ClearApartmentOptions = 0b1,
        AddTempRfidRegistrationCode = 0b10,
        DeleteTempRfidRegistrationCode = 0b100,
        AddRfidKey = 0b1000,
        DeleteRfidKey = 0b10000,
        SetCiphers = 0b_10_0000,
        DeleteCiphers = 0b100_0000,
        AddLicensePlates = 0b1000_0000,
        DeleteLicensePlates = 0b1_0000_0000,
        UpdateLicensePlates = 0b10_0000_0000,
    }
}
