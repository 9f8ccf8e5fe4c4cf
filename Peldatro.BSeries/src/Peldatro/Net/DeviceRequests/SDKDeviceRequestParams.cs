/*
 * Holds the options for one SDK command: whether to wait for a response, the expected response
 * size and a total timeout, on top of the base restart settings. ToString adds these values inside
 * the base text.
 */
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.BSeries.SDK.HelpersAndExtensions;
using System.Text;
using System;


namespace Peldatro.Net.DeviceRequests
{
	public class SDKDeviceRequestParams : DeviceRequestParams
	{
		#region Properties

		public Boolean WaitForResponse { get; private set; }

		public uint ResponseExpectedSize { get; private set; }

		public TimeSpan TotalTimeout { get; private set; }

		#endregion

		#region Methods

		public override string ToString()
		{
			StringBuilder mods = new StringBuilder();
			mods.AppendFormat(", {0}={1}", nameof(WaitForResponse), WaitForResponse);
			mods.AppendFormat(", {0}={1}", nameof(ResponseExpectedSize), ResponseExpectedSize);
			mods.AppendFormat(", {0}={1}", nameof(TotalTimeout), TotalTimeout);

			string ToStringBase = base.ToString();
			// Inserts the extra values before the last ')' of the base text, so "X(a=1)" becomes
			// "X(a=1, WaitForResponse=True, ResponseExpectedSize=0, TotalTimeout=00:00:10)".
			return ToStringBase.Insert(ToStringBase.LastIndexOf(')'), mods.ToString());
		}

		#endregion

		#region Constructors

		/// <summary>
		/// When null, restartMinInterval defaults to 2 s, runDelay to zero and totalTimeout to 10
		/// s.
		/// </summary>
		public SDKDeviceRequestParams(Boolean restartOnError = false, Boolean restartOnSuccess = false, TimeSpan? restartMinInterval = null, TimeSpan? runDelay = null,
										Boolean longRunning = false, Boolean publishExceptions = false,
										Boolean waitForResponse = true, uint responseExpectedSize = 0, TimeSpan? totalTimeout = null)
			: base(restartOnError: restartOnError, restartOnSuccess: restartOnSuccess,
						restartMinInterval: restartMinInterval ?? TimeSpan.FromSeconds(2), runDelay: runDelay ?? TimeSpan.Zero,
						longRunning: longRunning, publishExceptions: publishExceptions)
		{
			// A zero timeout is accepted and a negative one throws.
			if (totalTimeout == null)
				totalTimeout = TimeSpan.FromSeconds(10);
			else if (totalTimeout < TimeSpan.Zero)
				throw new ArgumentInvalidException(nameof(totalTimeout));

			this.WaitForResponse = waitForResponse;
			this.ResponseExpectedSize = responseExpectedSize;
			this.TotalTimeout = totalTimeout.Value;
		}

		#endregion
	}
}
