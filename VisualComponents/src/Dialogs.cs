using System;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceProcess;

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

		/// <summary>
		/// A worker that starts the Windows Audio service ("Audiosrv") when it is not running, so a
		/// sound renderer can be made before any video arrives. A failure stays in the worker's result.
		/// </summary>
		public static BackgroundWorker AsyncPrepareAudioService()
		{
			BackgroundWorker worker = new BackgroundWorker();
			worker.DoWork += (sender, e) =>
			{
				using (ServiceController audio = new ServiceController("Audiosrv"))
				{
					if (audio.Status != ServiceControllerStatus.Running)
					{
						audio.Start();
						audio.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(10));
					}
				}
			};
			return worker;
		}
	}
}
