namespace Peldatro.BSeries.CamSettings
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Структура для описания параметров аудиопотока.
	/// </summary>
	public struct EXT_FRAME_AUDIO

	{
		//-----------------audio
		/// <summary>
		/// Тип кодека,
		/// 0 - LPCM; 1 – G.726; 2 – GSM-AMR
		/// </summary>
		public ushort nAudioEncodeType;
		
		/// <summary>
		/// Количество каналов.
		/// </summary>
		public ushort nAudioChannels;

		/// <summary>
		/// Битность LPCM 8, 16, 32
		/// </summary>
		public ushort nAudioBits;

		/// <summary>
		/// These two bytes bring the three ushorts up to 8 bytes. nAudioSamples therefore sits at
		/// offset 8, and the struct totals 16 bytes.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=2)] 
		public byte[] szReserve;

		/// <summary>
		/// Частота дискретизации
		/// </summary>
		public int nAudioSamples;
		
		/// <summary>
		/// Битрейт звуковой дорожки
		/// </summary>
		public int nAudioBitrate;
	}
}
