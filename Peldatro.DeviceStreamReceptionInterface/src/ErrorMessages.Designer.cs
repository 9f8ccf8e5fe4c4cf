namespace Peldatro.DeviceStreamReceptionInterface {
    using System.Resources;

    /// <summary>
    ///   Класс ресурса со строгой типизацией для текстов исключений.
    /// </summary>
    internal class ErrorMessages {

        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager {
            get {
                if (resourceMan == null) {
                    resourceMan = new ResourceManager("Peldatro.DeviceStreamReceptionInterface.ErrorMessages", typeof(ErrorMessages).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string DeserializationException => ResourceManager.GetString("DeserializationException");
        internal static string DeviceEventMessagePackException => ResourceManager.GetString("DeviceEventMessagePackException");
        internal static string DeviceEventMessageParseException => ResourceManager.GetString("DeviceEventMessageParseException");
        internal static string DeviceStreamConfigurationLoadException => ResourceManager.GetString("DeviceStreamConfigurationLoadException");
        internal static string GetScreenshotException => ResourceManager.GetString("GetScreenshotException");
        internal static string ObjectToByteArrayFormatException => ResourceManager.GetString("ObjectToByteArrayFormatException");
        internal static string UpdateFirmwareException => ResourceManager.GetString("UpdateFirmwareException");
    }
}
