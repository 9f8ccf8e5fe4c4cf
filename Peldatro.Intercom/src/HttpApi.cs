/*
 * Sends HTTP CGI requests to an intercom device to change its login, network and RTSP settings,
 * read those settings back, fetch a snapshot image and upload a file to it. Every request URL
 * carries the user and password as query parameters, and HttpSource.GetWebRequest builds the
 * request from that URL and a ConString. The update and read methods take IntercomSettings by ref:
 * they address the device through its current values and write back only what the device confirmed
 * or reported. BeginGetImage and EndGetImage form an async pair, because EndGetImage expects the
 * HttpWebRequest that BeginGetImage passes as the async state. Failures are rethrown wrapped in
 * operation-specific exception types, with the original error as the inner exception.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using Peldatro.WebSourceView;
using System.Drawing;
using System.Drawing.Imaging;
using Peldatro.ApplicationEnviroment;
using Peldatro.Camera;
using JetBrains.Annotations;
using VideoSource;
using Peldatro.Intercom.Settings;
using System.Threading;

namespace Peldatro.Intercom
{
    /// <summary>
    /// Helping class for working with RTSP server placed in intercom
    /// </summary>
    class HttpApi
    {
        /// <summary>
        /// Fixed timeout in milliseconds for the snapshot fetch and the file upload; the other
        /// calls take a per-IP timeout from NetworkTimeoutAggregator instead.
        /// </summary>
        private static int _largeDelay = 8000;

        #region ClassLibrary methods

        /// <summary>
        /// Change current username on camera/encoder
        /// </summary>
		public static void UpdateUser(ref IntercomSettings curSet, IntercomSettings newSet)
		{
			try
			{
				// The request is authenticated with the current credentials and carries the new
				// ones, so it must go out before curSet is changed.
				string url = string.Format("http://{0}:{1}/cgi-bin/pwdgrp_cgi?action=update&user={2}&pwd={3}&username={4}&password={5}",
					curSet.IPorURL, curSet.WebPort, curSet.Login, curSet.Pass, newSet.Login, newSet.Pass);

				var request = HttpSource.GetWebRequest(url, curSet.GetConString(), true);
				// The timeout comes from NetworkTimeoutAggregator, keyed by the device IP.
				request.Timeout = NetworkTimeoutAggregator.Default.GetRequestTimeoutByIP(curSet.GetIp());
				string answer;
				using (var response = request.GetResponse())
				{
					var stream = response.GetResponseStream();
					var reader = new StreamReader(stream);
					answer = reader.ReadToEnd();
					response.Close();
				}
				// Success is detected only by the substring "OK" in the body; curSet is then
				// updated so that later calls use the new credentials.
				if (answer.Contains("OK"))
				{
					curSet.Login = newSet.Login;
					curSet.Pass = newSet.Pass;
				}
				else
				{
					throw new Exception("Server responce: " + answer);
				}
			}
			catch (Exception ex)
			{
				// Any failure, including a network error or a reply without "OK", reaches the
				// caller as HttpApiUpdateUserException with the cause inside.
				throw new HttpApiUpdateUserException("", ex);
			}
		}

		/// <summary>
		/// Change current parameters Ip.Net.Port on camera/encoder
		/// </summary>
		public static void UpdateNetworkParameters(ref IntercomSettings curSet, IntercomSettings newSet, out bool serverRebooting)
		{
			// Parallel lists: each changed field adds one entry to both, so they always have the
			// same count, which the catch block depends on.
			var newParms = new List<string>();
			var oldParms = new List<string>();
			try
			{
				serverRebooting = false;
				#region
				// Only fields that differ are sent, and the new IP goes out as newSet.GetIp()
				// while the old value is the raw IPorURL. Example: if only Mask and WebPort
				// differ, the URL ends with "&SubnetMask=<new>&Port=<new>".
				if (curSet.IPorURL != newSet.IPorURL)
				{
					newParms.Add("IPAddress=" + newSet.GetIp());
					oldParms.Add("IPAddress=" + curSet.IPorURL);
				}
				if (curSet.Mask != newSet.Mask)
				{
					newParms.Add("SubnetMask=" + newSet.Mask);
					oldParms.Add("SubnetMask=" + curSet.Mask);
				}
				if (curSet.Gate != newSet.Gate)
				{
					newParms.Add("DefaultRouter=" + newSet.Gate);
					oldParms.Add("DefaultRouter=" + curSet.Gate);
				}
				if (curSet.PreferredDns != newSet.PreferredDns)
				{
					newParms.Add("DNSServer1=" + newSet.PreferredDns);
					oldParms.Add("DNSServer1=" + curSet.PreferredDns);
				}
				if (curSet.AlternativeDns != newSet.AlternativeDns)
				{
					newParms.Add("DNSServer2=" + newSet.AlternativeDns);
					oldParms.Add("DNSServer2=" + curSet.AlternativeDns);
				}
				if (curSet.WebPort != newSet.WebPort)
				{
					newParms.Add("Port=" + newSet.WebPort);
					oldParms.Add("Port=" + curSet.WebPort);
				}
				if (curSet.DataPort != newSet.DataPort)
				{
					newParms.Add("DataPort=" + newSet.DataPort);
					oldParms.Add("DataPort=" + curSet.DataPort);
				}
				#endregion
				// Nothing differs, so no request is sent and serverRebooting stays false.
				if (newParms.Count == 0)
					return;
				// The request goes to the current address and port, because the device has not
				// applied the new ones yet.
				string url = string.Format("http://{0}:{1}/cgi-bin/network_cgi?action=set&user={2}&pwd={3}",
					curSet.IPorURL, curSet.WebPort, curSet.Login, curSet.Pass);
				foreach (string p in newParms)
					url += "&" + p;

				var request = HttpSource.GetWebRequest(url, curSet.GetConString(), true);
				request.Timeout = NetworkTimeoutAggregator.Default.GetRequestTimeoutByIP(curSet.GetIp());
				string answer;
				using (var response = request.GetResponse())
				{
					var stream = response.GetResponseStream();
					var reader = new StreamReader(stream);
					answer = reader.ReadToEnd();
					response.Close();
				}
				// Only a reply with both "OK" and "rebooting" copies all seven fields into curSet
				// and sets serverRebooting. A reply with "OK" but no "rebooting" returns with
				// curSet unchanged, and a reply without "OK" throws.
				if (answer.Contains("OK") && answer.Contains("rebooting"))
				{
					curSet.IPorURL = newSet.IPorURL;
					curSet.Mask = newSet.Mask;
					curSet.Gate = newSet.Gate;
					curSet.PreferredDns = newSet.PreferredDns;
					curSet.AlternativeDns = newSet.AlternativeDns;
					curSet.WebPort = newSet.WebPort;
					curSet.DataPort = newSet.DataPort;
					serverRebooting = true;
				}
				else if (!answer.Contains("OK"))
				{
					throw new Exception("Server response: " + answer);
				}
			}
			catch (Exception ex)
			{
				string oldp = "", newp = "";
				// Joins the old and new values into space-separated strings for the exception, so
				// the caller sees exactly which changes were attempted.
				for (int i = 0; i < oldParms.Count; i++)
				{
					oldp += oldParms[i] + " ";
					newp += newParms[i] + " ";
				}
				throw new HttpApiUpdateNetworkParametersException("", oldp, newp, ex);
			}
		}

		/// <summary>
		/// Change current RtspPort on camera/encoder
		/// </summary>
		public static void UpdateRtspParameters(ref IntercomSettings curSet, IntercomSettings newSet, out bool serverRebooting)
		{
			var newParms = new List<string>();
			var oldParms = new List<string>();
			try
			{
				serverRebooting = false;
				#region
				// Same flow as UpdateNetworkParameters, but only RtspPort is compared, and it is
				// sent to rtsp_cgi.
				if (curSet.RtspPort != newSet.RtspPort)
				{
					newParms.Add("RtspPort=" + newSet.RtspPort);
					oldParms.Add("RtspPort=" + curSet.RtspPort);
				}
				#endregion
				// Ports are equal, so no request is made and serverRebooting stays false.
				if (newParms.Count == 0)
					return;
				string url = string.Format("http://{0}:{1}/cgi-bin/rtsp_cgi?action=set&user={2}&pwd={3}",
					curSet.IPorURL, curSet.WebPort, curSet.Login, curSet.Pass);
				foreach (string p in newParms)
					url += "&" + p;

				var request = HttpSource.GetWebRequest(url, curSet.GetConString(), true);
				request.Timeout = NetworkTimeoutAggregator.Default.GetRequestTimeoutByIP(curSet.GetIp());
				string answer;
				using (var response = request.GetResponse())
				{
					var stream = response.GetResponseStream();
					var reader = new StreamReader(stream);
					answer = reader.ReadToEnd();
					response.Close();
				}
				// curSet.RtspPort changes only when the device answers with both "OK" and
				// "rebooting".
				if (answer.Contains("OK") && answer.Contains("rebooting"))
				{
					curSet.RtspPort = newSet.RtspPort;
					serverRebooting = true;
				}
				else if (!answer.Contains("OK"))
				{
					throw new Exception("Server response: " + answer);
				}
			}
			catch (Exception ex)
			{
				string oldp = "", newp = "";
				for (int i = 0; i < oldParms.Count; i++)
				{
					oldp += oldParms[i] + " ";
					newp += newParms[i] + " ";
				}
				// serverRebooting must be assigned before leaving the method, even when an
				// exception is thrown.
				serverRebooting = false;
				throw new HttpApiUpdateNetworkParametersException("", oldp, newp, ex);
			}
		}

        /// <summary>
        /// Get current network and rtsp settings of intercom device
        /// </summary>
        /// <returns>true - settings are readed</returns>
        public static bool GetNetworkAndRtspParameters(ref IntercomSettings curSet)
        {
            // RTSP parameters are read only if the network read returned true; exceptions from
            // either read reach the caller.
            bool result = GetNetworkParameters(ref curSet);

            //RTSP-parameters
            if (result)
                result = GetRTSPParameters(ref curSet);
            return result;
        }

        /// <summary>
        /// Get network parameters for device
        /// </summary>
        public static bool GetNetworkParameters(ref IntercomSettings curSet)
        {
            try
            {
                // Address, web port and credentials are not read back, only the fields listed
                // below, so curSet keeps the values that were used to connect.
                string url = string.Format("http://{0}:{1}/cgi-bin/network_cgi?action=get&user={2}&pwd={3}",
                    curSet.IPorURL, curSet.WebPort, curSet.Login, curSet.Pass);

				var request = HttpSource.GetWebRequest(url, curSet.GetConString(), true);
				request.Timeout = NetworkTimeoutAggregator.Default.GetRequestTimeoutByIP(curSet.GetIp());
                string answer;
                using (var response = request.GetResponse())
                {
                    var stream = response.GetResponseStream();
                    var reader = new StreamReader(stream);
                    answer = reader.ReadToEnd();
                    response.Close();
                }

                // The reply is taken as "key=value" lines split on '\n'; a reply with fewer than
                // two non-empty lines counts as unreadable and returns false.
                var parms = answer.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                if (parms.Length > 1)
                {
                    var dic = new Dictionary<string, string>();
                    foreach (var p in parms)
                    {
                        var pp = p.Split(new char[] { '=' });
                        // Lines that do not split into exactly two parts are skipped, so a value
                        // containing '=' is ignored.
                        if (pp.Length == 2)
                        {
                            // A repeated key makes Add throw, and the catch below turns that into
                            // HttpApiGetNetworkParametersException.
                            dic.Add(pp[0], pp[1]);
                        }
                    }

                    if (dic.ContainsKey("SubnetMask"))
                        curSet.Mask = dic["SubnetMask"];
                    if (dic.ContainsKey("DefaultRouter"))
                        curSet.Gate = dic["DefaultRouter"];
                    if (dic.ContainsKey("DNSServer1"))
                        curSet.PreferredDns = dic["DNSServer1"];
                    if (dic.ContainsKey("DNSServer2"))
                        curSet.AlternativeDns = dic["DNSServer2"];
                    // A DataPort value that is not a valid ushort throws FormatException or
                    // OverflowException, which is wrapped the same way.
                    if (dic.ContainsKey("DataPort"))
                        curSet.DataPort = ushort.Parse(dic["DataPort"]);
                    if (dic.ContainsKey("MACAddress"))
                        curSet.MacAddress = dic["MACAddress"];
                }
                else
                {
                    return false;
                }
            }
            catch (WebException ex)
            {
				// An authorization failure is recognized by "401" in the exception message and
				// reported with a CameraAuthException as the inner exception.
				if (ex.Message.Contains("401"))
					throw new HttpApiGetNetworkParametersException(curSet.IPorURL, curSet.WebPort,
						new CameraAuthException(new ConString { ip = curSet.IPorURL }, ex));
				else
					throw new HttpApiGetNetworkParametersException(curSet.IPorURL, curSet.WebPort, ex);
            }
            catch (Exception ex)
            {
                throw new HttpApiGetNetworkParametersException(curSet.IPorURL, curSet.WebPort, ex);
            }

            return true;
        }

        /// <summary>
        /// Get RTSP parameters of device
        /// </summary>
        public static bool GetRTSPParameters(ref IntercomSettings curSet)
        {
            try
            {
                string url = string.Format("http://{0}:{1}/cgi-bin/rtsp_cgi?action=get&user={2}&pwd={3}",
                curSet.IPorURL, curSet.WebPort, curSet.Login, curSet.Pass);

				var request = HttpSource.GetWebRequest(url, curSet.GetConString(), true);
				request.Timeout = NetworkTimeoutAggregator.Default.GetRequestTimeoutByIP(curSet.GetIp());
                string answer;
                using (var response = request.GetResponse())
                {
                    var stream = response.GetResponseStream();
                    var reader = new StreamReader(stream);
                    answer = reader.ReadToEnd();
                    response.Close();
                }

                // Same parsing as GetNetworkParameters, so the reply still needs at least two
                // lines even though only RtspPort is used.
                var parms = answer.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                if (parms.Length > 1)
                {
                    var dic = new Dictionary<string, string>();
                    foreach (var p in parms)
                    {
                        var pp = p.Split(new char[] { '=' });
                        if (pp.Length == 2)
                        {
                            dic.Add(pp[0], pp[1]);
                        }
                    }

                    if (dic.ContainsKey("RtspPort"))
                        curSet.RtspPort = ushort.Parse(dic["RtspPort"]);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Unlike the network read there is no 401 case here: every failure, including
                // ushort.Parse errors, is wrapped in HttpApiGetNetworkParametersException.
                throw new HttpApiGetNetworkParametersException(curSet.IPorURL, curSet.WebPort, ex);
            }

            return true;
        }

        /// <summary>
        /// ! Async. The result will be placed to callback
        /// </summary>       
        public static void BeginGetImage([NotNull] AsyncCallback responseCallback, [CanBeNull]WaitOrTimerCallback timeoutCallback,
            string ip, ushort webPort, string login = null, string pass = null)
        {
            // responseCallback is required because the result is delivered only through it.
            if (responseCallback == null)
                throw new ArgumentException("BeginGetImage: Async callback can not be null.", "callback");
            try
            {
                // A null login or password falls back to "admin", both in the URL and in the
                // ConString.
                string url = string.Format("http://{0}:{1}/cgi-bin/images_cgi?channel=0&user={2}&pwd={3}",
                    ip, webPort.ToString(), login ?? "admin", pass ?? "admin");

                var constr = new ConString { ip = ip, HttpPort = webPort,
                    login = login ?? "admin", password = pass ?? "admin" };

				var request = HttpSource.GetWebRequest(url, constr, true);
				// Both the connect timeout and the stream read/write timeout are set to
				// _largeDelay, 8000 ms.
				request.Timeout = request.ReadWriteTimeout = _largeDelay;
                // The request itself is the async state, and EndGetImage casts AsyncState back to
                // HttpWebRequest to complete the call.
                var result = request.BeginGetResponse(responseCallback, request);
                // Thread-pool wait that runs once: if the response has not arrived within
                // _largeDelay, the timeout callback runs, and by default it aborts the request.
                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle,
                    timeoutCallback ?? new WaitOrTimerCallback(AbortOnTimeout), request, _largeDelay, true);
            }
            catch (Exception ex)
            {
                throw new Exception(ErrorMessages.HttpApiBeginGetImageException, ex);
            }
        }

        /// <summary>
        /// Called by the thread-pool wait; it aborts the request only when the wait timed out, not
        /// when it was signalled by a completed response.
        /// </summary>
        private static void AbortOnTimeout(object state, bool timedOut)
        {
            var request = state as WebRequest;
            if (timedOut && request != null)
                request.Abort();
        }

        /// <summary>
        /// Try to take Bitmap from asynchronous query
        /// Callback from BeginGetImage
        /// </summary>
        public static Bitmap EndGetImage([NotNull]IAsyncResult asynchronousResult, string source)
        {
            Bitmap result = null;
            try
            {
                // Runs on a thread-pool callback thread, so the application culture is set here
                // for localized error messages.
                Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
                var resp = (asynchronousResult.AsyncState as HttpWebRequest).EndGetResponse(asynchronousResult);
                Stream s = resp.GetResponseStream();
                // The buffer starts at 1024 × 1024 = 1,048,576 bytes and takes reads of at most
                // 1024 bytes at offset totalReaded.
                int read = 0, totalReaded = 0, bufferSize = 1024;
                byte[] data = new byte[bufferSize * bufferSize];
                while ((read = s.Read(data, totalReaded, bufferSize)) != 0)
                {
                    totalReaded += read;
                    // Doubles the buffer before the next read could overrun it. Example: after
                    // 1,047,552 bytes, 1,047,552 + 1024 reaches 1,048,576, so the buffer grows to
                    // 2,097,152.
                    if (totalReaded + bufferSize >= data.Length)
                    {
                        Array.Resize(ref data, data.Length * 2);
                    }
                }

                // A body under 100 bytes is treated as an error text from the device, copied
                // byte-for-char into a string and thrown, then wrapped by the catch below.
                if (totalReaded < 100)
                {
                    char[] charBuff = new char[totalReaded];
                    Array.Copy(data, charBuff, totalReaded);
                    string mess = new string(charBuff);

                    throw new WebException(mess);
                }

                // Only the bytes that were read are decoded; a body that is not an image makes
                // FromStream throw, which is wrapped with the source name.
                result = (Bitmap)Image.FromStream(new MemoryStream(data, 0, totalReaded));                

                // Callers must handle a null return, which happens when the decoded image has an
                // undefined pixel format.
                if (result != null && result.PixelFormat == PixelFormat.Undefined)
                {    // format of the image could not be defined (return on b500/900 from SONY KC7f in JPEG format) - replace it by bogus Bitmap
                    result.Dispose();
                    result = null;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format(ErrorMessages.GetScreenshotError, source), ex);
            }
            finally
            {
                (asynchronousResult.AsyncState as HttpWebRequest).Abort();
            }

            return result;
        }

        /// <summary>
        /// Upload file to intercom intercom. 
        /// Exceptions: UploadRingFileException
        /// </summary>
        /// <param name="file">file want to send</param>
        /// <param name="targetFileName">file name at the target device. If null - it will be like the original</param>
        /// <param name="conString">ConString for url, port, login and pass</param>
        public static void UploadToIntercom([NotNull]string file, string targetFileName, ConString conString)
        {
            WebResponse httpResponse = null;
            try
            {
                // A null target name falls back to the file-name part of the local path.
                if (targetFileName == null)
                    targetFileName = Path.GetFileName(file);
				string url = string.Format("http://{0}:{1}/cgi-bin/upgrade_cgi?user={2}&pwd={3}", 
					conString.ip, conString.HttpPort, conString.login, conString.password);

                // The boundary comes from the current clock ticks in hex, giving a token per
                // upload that is unlikely to appear in the file data.
                var boundaryKey = "---------------------------" + DateTime.Now.Ticks.ToString("x");
                // The opening delimiter starts with CRLF and ends with CRLF so the part headers
                // follow on their own line.
                byte[] boundaryBytes = Encoding.ASCII.GetBytes("\r\n--" + boundaryKey + "\r\n");

                var httpRequest = HttpSource.GetWebRequest(url, conString, true);
                httpRequest.ContentType = "multipart/form-data; boundary=" + boundaryKey;

                // set to POST, and allow writing to the request stream
                httpRequest.Method = "POST";
                httpRequest.KeepAlive = true;
                httpRequest.Timeout = _largeDelay;

                using (Stream memStream = httpRequest.GetRequestStream())
                {
                    // Body layout: opening delimiter, part headers for the field "userfile" with
                    // type audio/wav, a blank line, the raw file bytes, then the closing delimiter
                    // with the trailing "--".
                    memStream.Write(boundaryBytes, 0, boundaryBytes.Length);
                    string formdataTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"" +
                                              "\r\nContent-Type: {2}\r\n\r\n";

                    string formItem = string.Format(formdataTemplate, "userfile", targetFileName, "audio/wav");
                    var formItemBytes = Encoding.UTF8.GetBytes(formItem);
                    memStream.Write(formItemBytes, 0, formItemBytes.Length);

                    using (var readableStream = new FileStream(file, FileMode.Open, FileAccess.Read))
                    {
                        var bytesBuffer = new byte[1024];

                        int read = 0;
                        int totalBytes = 0;
                        // The file is copied in 1024-byte chunks straight into the request stream,
                        // so it is never held whole in memory.
                        while ((read = readableStream.Read(bytesBuffer, 0, bytesBuffer.Length)) != 0)
                        {
                            memStream.Write(bytesBuffer, 0, read);
                            totalBytes += read;
                        }
                        readableStream.Close();
                    }

                    var endBoundaryBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundaryKey + "--\r\n");
                    memStream.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);
                    memStream.Close();
                }

                // The response is requested only after the request stream is closed, which
                // completes the body.
                httpResponse = httpRequest.GetResponse();

                var responseStream = httpResponse.GetResponseStream();
                var reader = new System.IO.StreamReader(responseStream);
                var respAnalizer = reader.ReadToEnd();
                // Success is judged only by the text "Upload was successful" in the reply; any
                // other body is thrown as an error.
                if (!respAnalizer.Contains("Upload was successful"))
                {
                    throw new Exception("Server responce: " + respAnalizer);
                }
            }
            catch (Exception ex)
            {
                // Every failure, including a missing local file or a timeout, is reported as
                // UploadRingFileException with the file path and device IP.
                throw new UploadRingFileException(file, conString.ip, ex);
            }
            finally
            {
                // The response is closed even when reading or checking it failed.
                if (httpResponse != null)
                {
                    httpResponse.Close();
                    httpResponse = null;
                }
            }
        }
        #endregion

    }
}
