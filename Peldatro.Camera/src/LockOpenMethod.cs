namespace Peldatro.Camera
{
	/// <summary>
	/// Способ открытия замка
	/// </summary>
	public enum LockOpenMethod
	{
		/// <summary>
		/// Способ не определён
		/// </summary>
		Unknown,
		/// <summary>
		/// RFID-ключ
		/// </summary>
		Rfid,
		/// <summary>
		/// Код
		/// </summary>
		Code,
		/// <summary>
		/// Запрос API
		/// </summary>
		Api,
		/// <summary>
		/// Кнопка
		/// </summary>
		Button,
		/// <summary>
		/// SIP
		/// </summary>
		Sip,
		/// <summary>
		/// Код по Bluetooth
		/// </summary>
		BluetoothCode,
		/// <summary>
		/// QR-код
		/// </summary>
		QRCode
	}
}
