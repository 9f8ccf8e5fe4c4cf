using System;
using System.Text;



namespace Peldatro.Net.DeviceRequests
{
    /// <summary>
    /// Контейнер параметров запроса к устройству.
    /// </summary>
    public class DeviceRequestParams
    {
        private Func<InnerRequestErrorInfo, TimeSpan?> getRestartMinInterval;

        /// <summary>
        /// Флаг того, нужно ли перезапускать запрос при ошибке.
        /// </summary>
        public bool RestartOnError { get; private set; }
        /// <summary>
        /// Флаг того, нужно ли перезапускать запрос после того, как он завершился без ошибки.
        /// </summary>
        public bool RestartOnSuccess { get; private set; }
        /// <summary>
        /// Минимальный интервал времени между перезапусками при ошибке.
        /// </summary>
        public TimeSpan RestartMinInterval { get; private set; }
        /// <summary>
        /// Время задержки до запуска запроса.
        /// </summary>
        public TimeSpan RunDelay { get; private set; }
        /// <summary>
        /// Флаг того, действует ли запрос долгое время.
        /// </summary>
        public bool LongRunning { get; private set; }
        /// <summary>
        /// Флаг того, нужно ли публиковать ошибки запроса.
        /// </summary>
        public bool PublishExceptions { get; private set; }
        /// <summary>
        /// Описание запроса.
        /// </summary>
        public string Description { get; }



        /// <summary>
        /// Возвращает минимальное значение паузы перед повторным запуском запроса после ошибки. Если обработчик не задан или вернул null, возвращается <see cref="RestartMinInterval"/>.
        /// </summary>
        /// <param name="error">Исключение, возникшее в результате ошибки.</param>
        /// <param name="errorCount">Количество ошибок данного запроса.</param>
        /// <returns>Минимальное значение паузы перед повторным запуском запроса.</returns>
        public TimeSpan GetRestartMinInterval(Exception error, int errorCount)
        {
            return getRestartMinInterval?.Invoke(new InnerRequestErrorInfo(error, errorCount)) ?? RestartMinInterval;
        }



        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append(GetType().Name).Append('(');
            stringBuilder.AppendFormat("{0}={1}", nameof(RestartOnError), RestartOnError);
            stringBuilder.AppendFormat(", {0}={1}", nameof(RestartOnSuccess), RestartOnSuccess);
            stringBuilder.AppendFormat(", {0}={1}", nameof(RestartMinInterval), RestartMinInterval);
            stringBuilder.AppendFormat(", {0}={1}", nameof(getRestartMinInterval), getRestartMinInterval?.Method);
            stringBuilder.AppendFormat(", {0}={1}", nameof(RunDelay), RunDelay);
            stringBuilder.AppendFormat(", {0}={1}", nameof(LongRunning), LongRunning);
            stringBuilder.AppendFormat(", {0}={1}", nameof(PublishExceptions), PublishExceptions);
            stringBuilder.AppendFormat(", {0}=\"{1}\"", nameof(Description), Description);
            stringBuilder.Append(')');
            return stringBuilder.ToString();
        }



        public DeviceRequestParams(bool restartOnError = false, bool restartOnSuccess = false, TimeSpan? restartMinInterval = null, TimeSpan? runDelay = null, bool longRunning = false, bool publishExceptions = true, Func<InnerRequestErrorInfo, TimeSpan?> getRestartMinInterval = null, string description = null)
        {
            if (restartMinInterval == null) restartMinInterval = TimeSpan.FromSeconds(2);
            else if (restartMinInterval < TimeSpan.Zero) throw new ArgumentInvalidException(nameof(restartMinInterval));
            if (runDelay == null) runDelay = TimeSpan.Zero;
            else if (runDelay < TimeSpan.Zero) throw new ArgumentInvalidException(nameof(runDelay));

            RestartOnError = restartOnError;
            RestartOnSuccess = restartOnSuccess;
            RestartMinInterval = restartMinInterval.Value;
            RunDelay = runDelay.Value;
            LongRunning = longRunning;
            PublishExceptions = publishExceptions;
            this.getRestartMinInterval = getRestartMinInterval;
            Description = description;
        }
    }
}
