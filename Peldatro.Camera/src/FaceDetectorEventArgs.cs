using System.Text;


namespace Peldatro.Camera
{
    /// <summary>
    /// Параметры события <see cref="IDeviceAlarm{TEventArgs}.StatusChanged"/> для детекции лица.
    /// </summary>
    /// <seealso cref="Peldatro.Camera.AlarmStatusChangedArgs" />
    public class FaceDetectorEventArgs : AlarmStatusChangedArgs
    {
        /// <summary>
        /// Имя.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Температура.
        /// </summary>
        public double? Temperature { get; }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="alarmType">Тип тревоги.</param>
        /// <param name="isAlarmOn">Признак того, что тревога активна.</param>
        /// <param name="alarmIndex">Индекс тревоги.</param>
        /// <param name="name">Имя.</param>
        /// <param name="temperature">Температура.</param>
        public FaceDetectorEventArgs(AlarmType alarmType, bool isAlarmOn, ushort alarmIndex = 0, string name = default, double? temperature = default) : base(alarmType, isAlarmOn, alarmIndex)
        {
            Name = name;
            Temperature = temperature;
        }

        /// <summary>
        /// Возвращает текстовое представление текущего объекта.
        /// </summary>
        /// <returns>Текстовое представление текущего объекта.</returns>
        public override string ToString()
        {
            var sb = new StringBuilder(base.ToString());
            sb.AppendFormat(", {0}=\"{1}\"", nameof(Name), Name);
            sb.AppendFormat(", {0}={1}", nameof(Temperature), Temperature);

            return sb.ToString();
        }
    }
}
