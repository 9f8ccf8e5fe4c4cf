namespace Peldatro.Camera
{
    /// <summary>
    /// Тип события детектора людей
    /// </summary>
    public enum PeopleCountType
    {
        /// <summary>
        /// Вход
        /// </summary>
        In,
        /// <summary>
        /// Выход
        /// </summary>
        Out,
        /// <summary>
        /// Посетители
        /// </summary>
        Sum,
        /// <summary>
        /// Вместимость
        /// </summary>
        Capacity,
    }
}
