/*
 * Chooses an SD card file searcher for a camera, using SDK v2 search when the camera supports it
 * and v1 otherwise. It returns null when the camera's model or firmware is unknown, or when the
 * SDK reports that no memory card was found. Other errors are rethrown.
 */
using System;

using Microsoft.ApplicationBlocks.ExceptionManagement;

using Peldatro.BSeries.SDK;
using Peldatro.BSeries.SDK.Definitions;

namespace Peldatro.BSeries.SDCard
{
	public static class SDFileSearcherFactory
	{
		/// <summary>
		/// Search timeout in milliseconds passed to both searcher types.
		/// </summary>
		public const int SearchTimeoutMs = 40000;

		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		public static ISDFileSearcher CreatePreferred(BSeriesBaseCamera cam)
		{
			if (cam.IsCamModelEmpty || cam.FirmwareVersion == null)
			{
				return null;
			}

			try
			{
				if (DirectSDK.IsSearchSDKv2Supported(cam.conString))
				{
					return new SDFileSearcherSDKv2(cam.conString, SearchTimeoutMs);
				}
				else
				{
					return new SDFileSearcherSDKv1(cam.conString, cam.DeviceName, SearchTimeoutMs);
				}
			}
			catch (Exception e)
			{
				// Looks through the exception chain for the SDK's memory-not-found code; only that
				// case is logged and turned into null.
				if (e.CheckInnerException(x => x is SDKResponseCodeException ex && ex.ErrorCode == VideoSource.HHERR_CODE.HHSDK_ERR_MEMORY_CAN_NOT_FOUND))
				{
					log.InfoFormat(LogMessages.Log_SDFS_MemoryCardNotFound, cam.conString);

					return null;
				}
				else
				{
					throw e;
				}
			}
		}
	}
}
