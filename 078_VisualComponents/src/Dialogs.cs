using System.Diagnostics;

namespace VisualComponents
{
	/// <summary>
	/// Helpers that hand a job to a program of the system.
	/// </summary>
	public static class Dialogs
	{
		/// <summary>
		/// Opens the default mail client with a new message to address.
		/// </summary>
		public static void StartDefaultMailClient(string address)
		{
			Process.Start("mailto:" + address);
		}
	}
}
