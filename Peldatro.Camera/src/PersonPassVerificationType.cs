using System;

namespace Peldatro.Camera
{
	/// <summary>
	/// Тип авторизации
	/// </summary>
	[Flags]
	public enum PersonPassVerificationType
	{
        /// <summary>
        /// Тип не определён
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// Лицо
        /// </summary>
        Face = 0x01,
        /// <summary>
        /// Карта
        /// </summary>
        Card = 0x02,
        /// <summary>
        /// QR
        /// </summary>
        QR = 0x04,
        /// <summary>
        /// Мобильное приложение
        /// </summary>
        MobileApp = 0x08,
        /// <summary>
        /// Удостоверение личности считано
        /// </summary>
        IdCaptured = 0x10,
        /// <summary>
        /// Удостоверение личности проверено
        /// </summary>
        IdVerified = 0x20,
        /// <summary>
        /// Маска
        /// </summary>	
        Mask = 0x100,
        /// <summary>
        /// Температура
        /// </summary>
        Temperature = 0x200,
    }
}
