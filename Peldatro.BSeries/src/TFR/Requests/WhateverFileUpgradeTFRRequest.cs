/*
 * Uploads a local file to webs/whateverfileupgrade as multipart/form-data, in a single part named
 * "vfileselector". The file is streamed in 4096-byte chunks with write buffering turned off, so
 * ContentLength is worked out in advance. Cancellation is checked before the request, between
 * chunks and around the response read. Start and finish, with the elapsed time, are logged at
 * debug level. Cancellation and thread abort end the method silently, and other failures become
 * CameraUploadFileException.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using log4net;
using Peldatro.Camera;
using Peldatro.WebSourceView;
using VideoSource;

namespace Peldatro.BSeries.TFR.Requests
{
	internal class WhateverFileUpgradeTFRRequest : BaseTFRRequest
	{
		public WhateverFileUpgradeTFRRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts)
			: base(conString, networkTimeouts)
		{ }

		/// <summary>
		/// mac is used only in the log messages. The path checks run before the try, so
		/// ArgumentNullException and FileNotFoundException reach the caller unwrapped.
		/// </summary>
		public void UpdateFirmware(string fullPath, string mac, CancellationTokenSource cancelSource = null)
		{
			// A null source means the upload cannot be cancelled.
			CancellationToken token = cancelSource?.Token ?? CancellationToken.None;
			HttpWebRequest webRequest = null;
			if (string.IsNullOrEmpty(fullPath))
			{
				throw new ArgumentNullException(nameof(fullPath));
			}
			FileInfo fileInfo = new FileInfo(fullPath);
			if (!fileInfo.Exists)
			{
				throw new FileNotFoundException(string.Format(Messages.MSG_FileNotFound, fullPath));
			}

			try
			{
				token.ThrowIfCancellationRequested();

				webRequest = HttpSource.GetWebRequest(GetRequestString("webs/whateverfileupgrade"), conString, networkTimeouts, true, true);

				// A fresh GUID serves as the multipart boundary, so it is unlikely to appear
				// inside the file bytes.
				string boundary = Guid.NewGuid().ToString();

				webRequest.ContentType = "multipart/form-data; boundary="+boundary;

				string paramPart = "--" + boundary + "\r\n";
				paramPart += "Content-Disposition: form-data; name=\"vfileselector\"; filename=\""+fileInfo.Name+"\"\r\n";
				paramPart += "Content-Type: application/octet-stream\r\n\r\n";
				byte[] paramPartBytes = Encoding.UTF8.GetBytes(paramPart);
				string closing = "\r\n--" + boundary + "--\r\n";
				byte[] closingBytes = Encoding.UTF8.GetBytes(closing);				

				// The header part, the file bytes and the closing part must add up exactly,
				// because buffering is off. For example, the closing part is 4 + 36 + 4 = 44 bytes
				// for a 36-character GUID.
				webRequest.ContentLength = paramPartBytes.Length + fileInfo.Length + closingBytes.Length;
				// Without 100-continue the body is sent at once instead of waiting for the
				// server's go-ahead.
				webRequest.ServicePoint.Expect100Continue = false;
				webRequest.AllowWriteStreamBuffering = false;
				webRequest.KeepAlive = true;
				// Both timeouts are 420000 ms (7 minutes), which allows for slow transfers of
				// large files.
				webRequest.Timeout = 420000;
				webRequest.ReadWriteTimeout = 420000;

				DateTime start = DateTime.UtcNow;
				if (log.IsDebugEnabled)
				{
					log.DebugFormat(LogMessages.Log_FirmwareFileUploadStart, conString.ip, mac, fileInfo.Name);
				}
				try
				{
					using (var stream = webRequest.GetRequestStream())
					{
						stream.Write(paramPartBytes, 0, paramPartBytes.Length);

						using (var localFileStream = fileInfo.OpenRead())
						{
							byte[] localFileBytes = new byte[4096];
							int bytesRead = localFileStream.Read(localFileBytes, 0, localFileBytes.Length);
							while (bytesRead > 0)
							{
								// If cancellation throws here, the body is left incomplete, and
								// the outer finally aborts the request.
								token.ThrowIfCancellationRequested();
								stream.Write(localFileBytes, 0, bytesRead);
								bytesRead = localFileStream.Read(localFileBytes, 0, localFileBytes.Length);
							}
						}

						stream.Write(closingBytes, 0, closingBytes.Length);
					}

					token.ThrowIfCancellationRequested();

					// HttpWebRequest throws WebException for error statuses, and that exception
					// ends up as CameraUploadFileException.
					using (var response = webRequest.GetResponse())
					{
						token.ThrowIfCancellationRequested();
						using (var streamReader = new StreamReader(response.GetResponseStream()))
						{
							// The response body is read to the end and thrown away. Only success
							// of the exchange matters.
							streamReader.ReadToEnd();
							token.ThrowIfCancellationRequested();
						}
					}
				}
				finally
				{
					// Runs even on failure or cancellation, so the finish entry shows how long the
					// attempt took.
					if (log.IsDebugEnabled)
					{
						log.DebugFormat(
							LogMessages.Log_FirmwareFileUploadFinish,
							conString.ip,
							mac,
							fileInfo.Name,
							DateTime.UtcNow - start);
					}
				}
			}
			catch (ThreadAbortException)
			{ }
			catch (OperationCanceledException)
			{ }
			catch (Exception e)
			{
				throw new CameraUploadFileException(fileInfo?.Name ?? fullPath, conString, e);
			}
			finally
			{
				// The request is aborted after success too, which releases the kept-alive
				// connection.
				webRequest?.Abort();
			}
		}

		/// <summary>
		/// One static logger is shared by all instances, named after the declaring type.
		/// </summary>
		protected static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

	}
}
