using System;
using System.Runtime.InteropServices;
using VideoSource;

namespace Peldatro.BSeries.SDK.Definitions
{
    /// <summary>
    /// Заголовок каждого сообщения SDK (порт SDK устройства, TCP, и поиск по UDP), 28 байт, little-endian:
    /// <code>
    /// смещение 0  uint32 nFlag       0x4567 (устройство может ответить и 0)
    /// смещение 4  int32  nCommand    HHNET_CMD_TYPE; команда настройки HHCMD_NET идёт как
    ///                                SDKUtils.ConfigCommandBase (0x10000) + значение HHCMD_NET
    /// смещение 8  int32  nLogonID    номер пакета (0), 65535 для завершения обновления прошивки
    /// смещение 12 int32  nPriority   3 для команд настройки
    /// смещение 16 int32  nMisc       канал, смещение; в ответе на вход - число каналов устройства
    /// смещение 20 int32  nErrorCode  HHERR_CODE, 0 - успех
    /// смещение 24 uint32 nBufSize    длина данных, следующих сразу за заголовком
    /// </code>
    /// Ответ устройства на команду повторяет её nCommand.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct COMM_HEAD
    {
        /// <summary>
        /// Значение <see cref="nFlag"/> в заголовках, которые отправляет клиент.
        /// </summary>
        public const uint Flag = 0x4567;

        public uint nFlag;
        public HHNET_CMD_TYPE nCommand;
        public int nLogonID;
        public int nPriority;
        public int nMisc;
        public HHERR_CODE nErrorCode;
        public uint nBufSize;

        public COMM_HEAD(HHNET_CMD_TYPE command, int logonID, int priority, int misc, uint bufSize)
        {
            nFlag = Flag;
            nCommand = command;
            nLogonID = logonID;
            nPriority = priority;
            nMisc = misc;
            nErrorCode = HHERR_CODE.HHERR_NOERROR;
            nBufSize = bufSize;
        }

        public COMM_HEAD(HHCMD_NET command, int logonID, int priority, int misc, uint bufSize)
            : this(SDKUtils.To_HHNET_CMD_TYPE(command), logonID, priority, misc, bufSize)
        {
        }

        public override string ToString()
            => $"{nameof(COMM_HEAD)}({nameof(nFlag)}=0x{nFlag:X}, {nameof(nCommand)}={SDKUtils.CommandToString(nCommand)}, {nameof(nLogonID)}={nLogonID}, " +
               $"{nameof(nPriority)}={nPriority}, {nameof(nMisc)}={nMisc}, {nameof(nErrorCode)}={nErrorCode}, {nameof(nBufSize)}={nBufSize})";
    }
}
