using System.Runtime.InteropServices;

namespace Peldatro.BSeries.SDK.Definitions
{
    /// <summary>
    /// Команда поворотному устройству (HHCMD_SET_PAN_CTRL), 6 байт: канал, порт, тип (0xFF - по протоколу устройства),
    /// команда YT, два параметра (для YT_CALL/YT_SET - номер предустановки и скорость).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PAN_CTRL
    {
        public byte ChannelNo;
        public byte COMMNo;
        public byte PanType;
        public YT PanCmd;
        public byte Data1;
        public byte Data2;
    }
}
