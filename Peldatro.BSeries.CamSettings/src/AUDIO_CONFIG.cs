namespace Peldatro.BSeries.CamSettings
{
	/// <summary>
	/// Структура для описания параметров аудиоподсистемы устройства.
	/// </summary>
	public struct AUDIO_CONFIG

	{
		/// <summary>
		/// Определяет использования линейного входа или микрофона,
		/// 0 - линейный вход; 1 - микрофон
		/// </summary>
		public byte OpenMicOrLineResver;
		
		/// <summary>
		/// Тип кодека,
		/// 0 - PCM; 1 – G.726; 2 – GSM-AMR
		/// </summary>
		public byte Type;
		
		/// <summary>
		/// Битрейт звуковой дорожки.
		/// </summary>
		public int Bitrate;
		
		/// <summary>
		/// Частота дискретизации.
		/// </summary>
		public int SampleBitrate;
	}
}
