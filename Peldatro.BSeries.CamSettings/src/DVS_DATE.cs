namespace Peldatro.BSeries.CamSettings
{
	/// <summary>
	/// Структура, описывающая время и дату устройства.
	/// </summary>
	public struct DVS_DATE

	{
		 /// <summary>
		 /// Seven one-byte fields with no padding, so the struct is 7 bytes.
		 /// </summary>
		 public byte year ;
		
		public byte month ;
		
		public byte day ;
		
		public byte week ;
		
		public byte hour ;
		
		public byte minute ;
		
		public byte second ;
	}
}
