namespace Peldatro.BDRSeries
{
  /// <summary>
  /// Shared timing values and stream keys for the BDR series; the class holds only constants and is
  /// never instantiated.
  /// </summary>
  internal abstract class BDRConstants
  {
    /// <summary>
    /// Минимальный интервал, проходящий между запросами списка подключенных камер.
    /// </summary>
    public const int CONNECTED_CHANNELS_REFRESH_MIN_INTERVAL_SECONDS = 10;

    /// <summary>
    /// Ключ для элемента с информацией конфигурации Main-потока.
    /// </summary>
    public const string MAIN_PROFILE_KEY = "M";

    /// <summary>
    /// Ключ для элемента с информацией конфигурации Dual-потока.
    /// </summary>
    public const string DUAL_PROFILE_KEY = "D";

    /// <summary>
    /// Имя Main-потока по умолчанию.
    /// </summary>
    public const string MAIN_STREAM_DEFAULT_NAME = "Main_Stream";

    /// <summary>
    /// Имя Dual-потока по умолчанию.
    /// </summary>
    public const string DUAL_STREAM_DEFAULT_NAME = "Sub_Stream";

    /// <summary>
    /// Таймаут, за который регистратор должен перезагрузиться.
    /// </summary>
    public const int REBOOT_CHECK_TIMEOUT_SECONDS = 60;

    /// <summary>
    /// Таймаут, отведенный на одну итерацию ICMP-эхо-запроса.
    /// </summary>
    public const int DEVICE_PING_ITERATION_TIMEOUT_MILLISECONDS = 1000;
  }
}
