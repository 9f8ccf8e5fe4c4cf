/*
 * Holds the same leading device fields as DVS_Parameter, laid out sequentially with default
 * packing.
 */
namespace Peldatro.BSeries.CamSettings
{
	using System.Runtime.InteropServices;
	
	/// <summary>
	/// Структура для описания параметров устройства.
	/// </summary>
	public struct DVS_CONFIG

	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=33)] 
		public byte[] sysName;	 
		
		public byte sysInputNum;
		
		public byte sysType;
	
		public byte sysVideoFormat;

		public byte sysLanguage;

		public byte sysStandard;

		/// <summary>
		/// Without Pack=1 this uint aligns to offset 40. sysName and the five bytes end at 38,
		/// which leaves two padding bytes.
		/// </summary>
		public uint sysID;	

		public uint sysVer;		
	}
}
