namespace Peldatro.NVR
{
	/// <summary>
	/// Информация о канале устройства.
	/// </summary>
	public class ChannelInfo
	{
		public int SequenceNumber { get; set; }
		public string ChannelName { get; set; }
	}
}
