namespace Peldatro.NVR
{
	/// <summary>
	/// Константы NVR
	/// </summary>
	public abstract class NVRConstants
	{
		/// <summary>
		/// A name of the main channel profile
		/// </summary>
		public const string CHANNEL_PROFILE_MAIN_NAME = "Profile_Main";

		/// <summary>
		/// A name of the sub channel profile
		/// </summary>
		public const string CHANNEL_PROFILE_SUB_NAME = "Profile_Sub";
	}
}
