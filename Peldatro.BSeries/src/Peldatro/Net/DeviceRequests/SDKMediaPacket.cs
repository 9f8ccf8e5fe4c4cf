using System;
using Peldatro.BSeries.SDK.Definitions;

namespace Peldatro.Net.DeviceRequests
{
	/// <summary>
	/// Представляет SDK-пакет потока мультимедиа.
	/// </summary>
	public class SDKMediaPacket
	{
		/// <summary>
		/// Получает заголовок SDK-пакета.
		/// </summary>
		public NET_PACKET_HEAD Header { get; private set; }

		/// <summary>
		/// Получает данные SDK-пакета.
		/// </summary>
		public byte[] Data { get; private set; }


		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="SDKMediaPacket"/>.
		/// </summary>
		/// <param name="header">Заголовок SDK-пакета.</param>
		/// <param name="data">Данные SDK-пакета.</param>
		/// <exception cref="ArgumentNullException"><paramref name="header"/> и/или <paramref name="data"/> - null.</exception>
		/// <exception cref="ArgumentInvalidException"><paramref name="data"/> - пустой и/или его размер меньше размера данных в заголовке.</exception>
		public SDKMediaPacket(NET_PACKET_HEAD header, byte[] data)
		{
			if (header == null)
				throw new ArgumentNullException(nameof(header));
			if (data == null)
				throw new ArgumentNullException(nameof(data));

			if (data.Length == 0 || data.Length < header.nBufferSize)
				throw new ArgumentInvalidException(nameof(data));

			Header = header;
			Data = data;
		}
	}
}
