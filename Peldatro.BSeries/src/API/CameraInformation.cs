namespace Peldatro.BSeries.API
{
    /// <summary>
    /// Сведения system_cgi об устройстве (SystemCgiHelper)
    /// </summary>
    class CameraInformation
    {
        /// <summary>
        /// UAC (uac=); null - не задано
        /// </summary>
        public bool? UAC { get; set; }

        /// <summary>
        /// Вывод имени устройства (devnamebyte=on|off); null - не задано
        /// </summary>
        public bool? DevnameByte { get; set; }

        /// <summary>
        /// Шлюз включён (gwstatus=1)
        /// </summary>
        public bool GatewayEnable { get; set; }
    }
}
