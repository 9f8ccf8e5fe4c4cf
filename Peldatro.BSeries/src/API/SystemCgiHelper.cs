/*
 * Reads and writes general device settings through the camera's system_cgi endpoint.
 * GetCameraInformation sends action=get and reads the uac and devnamebyte entries of the parsed
 * table into a CameraInformation. Then, only if the raw body contains "gwstatus=", it sets
 * GatewayEnable from the single character after that text. SetDiscription sends action=set with
 * UAC and devnamebyte built from the same kind of object. The raw body is captured before the
 * error check, so a failed read carries it in the CameraParamsReceptionException.
 */
using System;
using System.Collections;
using System.Threading;
using Peldatro.Camera;
using Peldatro.DifferentPublishExceptions;
using VideoSource;
using Peldatro.BSeries;
using Peldatro.WebSourceView;

namespace Peldatro.BSeries.API
{
    /// <summary>
    /// Клиент system_cgi
    /// </summary>
    class SystemCgiHelper : BaseCgiHelper
    {
        public SystemCgiHelper(ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(conString, networkTimeouts) { }

        public CameraInformation GetCameraInformation()
        {
            CameraInformation res = new CameraInformation();
            string responcestring = string.Empty;
            try
            {
                string requestStr = "/cgi-bin/system_cgi?action=get";
                CameraResponse response = HttpSource.GetCameraResponse(requestStr, conString, networkTimeouts);

                // Saved before the error check so the catch can attach the raw reply even when
                // ThrowExceptionIfErrorRespose throws.
                responcestring= response.BodyLinesStr;

                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
                // Replaces the initial object, so GatewayEnable is set on the parsed instance.
                res = ParseGetCameraInformationResponse(response.BodyLines);
                if (response.BodyLinesStr.Contains("gwstatus="))
                   res.GatewayEnable = ParseGatewayEnable(response.BodyLinesStr);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(conString, "CameraInformation", e, responcestring);
            }
            return res;
        }

		public void SetDiscription(CameraInformation cameraInformation)
		{
			try
			{
				String requestStr = "/cgi-bin/system_cgi?action=set";
				FillSetRequest(cameraInformation, ref requestStr);
				CameraResponse response = HttpSource.GetCameraResponse(requestStr, conString, networkTimeouts);
				ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
			}
			catch (ThreadAbortException) { }
			catch (Exception e)
			{
				// The operation name passed here is "Trimmer", so set failures are tagged with
				// that name.
				throw new CameraParamsSetException(conString, "Trimmer", e);
			}
		}

        private CameraInformation ParseGetCameraInformationResponse(Hashtable respBodyLines)
        {
            CameraInformation res = new CameraInformation();
            string key;
            key = "uac";
            if (respBodyLines.Contains(key))
                res.UAC = Convert.ToBoolean(respBodyLines[key]);

            key = "devnamebyte";
            if (respBodyLines.Contains(key))
                res.DevnameByte = Convert.ToBoolean(respBodyLines[key]);

            return res;
        }

        private bool ParseGatewayEnable(string bodyString)
        {
            int index = bodyString.IndexOf("gwstatus=");
            bool gatewayEnable = false;
            // 9 is the length of "gwstatus=". If it starts at index 10, the character at index 19
            // is tested: '1' gives true and any other character gives false. If "gwstatus=" ends
            // the body, index + 9 equals Length and the result stays false. Only the first
            // occurrence is read.
            if (index >= 0 && index + 9 < bodyString.Length)
            {
                string substr = bodyString.Substring(index + 9, 1);
                if (substr[0] == '1')
                    gatewayEnable = true;
                else
                    gatewayEnable = false;
            }
            return gatewayEnable;
        }

    	/// <summary>
    	/// SetDevnameEnable
    	/// </summary>
    	private void FillSetRequest(CameraInformation cameraInformation, ref string requestStr)
    	{
            // A null UAC still sends the parameter, empty as "&UAC=". True sends 1 and false sends
            // 0.
            if (cameraInformation.UAC == null)
                requestStr = requestStr + string.Format("&UAC=");
            else if ((bool)cameraInformation.UAC)
                requestStr = requestStr + string.Format("&UAC=1");
            else
                requestStr = requestStr + string.Format("&UAC=0");
            // A null DevnameByte omits the parameter entirely. Otherwise it is sent as on or off.
            if(cameraInformation.DevnameByte!=null)
                requestStr = requestStr + string.Format("&devnamebyte={0}", (bool)cameraInformation.DevnameByte ? "on" : "off");
    	}
    }
}
