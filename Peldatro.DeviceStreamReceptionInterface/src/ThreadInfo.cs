namespace Peldatro.DeviceStreamReceptionInterface
{
    /// <summary>
    /// Информация для представленного потока.
    /// </summary>
    public enum ThreadInfo : int
    {
        /// <summary>
        /// Запрос получения содержимого с потока TCP.
        /// </summary>
        TCPContentRequest = 1,

        /// <summary>
        /// Запрос получения управления с потока TCP.
        /// </summary>
        TCPControlRequest,

        /// <summary>
        /// Запрос получения настроек с потока UDP.
        /// </summary>
        UDPSettingsRequest,

        /// <summary>
        /// Запрос получения управления с потока UDP.
        /// </summary>
        UDPControlRequest
    }
}
