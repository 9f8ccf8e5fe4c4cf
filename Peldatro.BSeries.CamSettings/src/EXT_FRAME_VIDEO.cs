/*
 * Describes a video stream's frame parameters. Three ushorts, three bytes and a 7-byte reserve add
 * up to 16 bytes, with no padding needed.
 */
namespace Peldatro.BSeries.CamSettings
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Структура для описания параметров видепотока.
	/// </summary>
	public struct EXT_FRAME_VIDEO

	{
		//-----------------video
		public ushort nVideoEncodeType;	

		public ushort nVideoWidth;

		 public ushort nVideoHeight;

		public byte cPal;

		public byte cTwoFeild;

		public byte nFrameRate;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst=7)] 
		public byte[] szReserve;
	}
}
