/*
 * Blocks the caller while status is Rebooting until awaitReconnectEvent is signalled, for at most
 * 120 seconds; on timeout it optionally sets the event, then throws CameraTemplateLoadingException
 * carrying nameParam.
 */
using System;
using Peldatro.Camera;
using VideoSource;

namespace Peldatro.BSeries.API
{
    public partial class CameraAPI : BSeriesBaseCamera, IAPITransmittedParameters
    {
		private void rebootDelay(bool isAwaitReconnectSet, string nameParam)
		{
			if (status != ConStatus.Rebooting)
				return;

			awaitReconnectEvent.Reset();
			if (!awaitReconnectEvent.Wait(120000))
			{
				if (isAwaitReconnectSet)
					awaitReconnectEvent.Set();
				throw new CameraTemplateLoadingException(_conString, new Exception(nameParam));
			}
		}    
    }
}
