namespace Peldatro.ErrorHandling
{
   /// <summary>
   /// Log size and retention limits; maxLogSize is in bytes, 200 * 1024 = 204800.
   /// </summary>
   public class Constants
    {
       /// <summary>
        /// максимальный размерсамого файла лога - 200 кБ
        /// </summary>
        public const int maxLogSize = 200 * 1024;
        /// <summary>
        /// максимально количество сохраняемых старых логов
        /// </summary>
        public const int maxOldLogs = 10;
    }
}
