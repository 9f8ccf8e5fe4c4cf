using VideoSource;

namespace Peldatro.Camera
{
    /// <summary>
    /// Управляет свойствами многоквартирного домофона
    /// </summary>
    public interface IMultiuserIntercomOptionsManager
    {
        /// <summary>
        /// Получить значения свойств многоквартирного домофона
        /// </summary>
        MultiuserIntercomOptions GetMultiuserIntercomOptions();
        /// <summary>
        /// Установить значения свойствам многоквартирного домофона
        /// </summary>
        /// <param name="options">значения свойств многоквартирного домофона</param>
        void SetMultiuserIntercomOptions(MultiuserIntercomOptions options);
    }
}
