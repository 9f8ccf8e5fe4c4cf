/*
 * Uploads a firmware file to the camera as a multipart POST to /upgrade.htm. The request is
 * authorized only by an auth cookie carrying a nonce, in the same format that AuthRequest sends.
 * The call blocks the calling thread until the whole response has been read. Cancellation through
 * the token is rethrown as-is, and every other failure is wrapped with the file name.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using Peldatro.Camera;
using Peldatro.DifferentPublishExceptions;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.SMSeries.Requests
{
    public class UpgradeRequest : SMSeriesRequest
    {
        #region Constructors
        public UpgradeRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts) : base(conString, networkTimeouts)
        {
        }
        #endregion Constructors

        #region Methods
        public void UpdateFirmware(HttpClient client, FileInfo file, string nonce, CancellationToken token)
        {
            try
            {
                // The file stream must stay open until the send finishes, because the
                // StreamContent reads from it during SendAsync. It is disposed only after the
                // response has been handled.
                using (var fs = file.OpenRead())
                {
                    // The boundary is a fixed run of hyphens followed by the first 13 of the
                    // GUID's 32 hex digits, so each upload gets a new boundary that is unlikely to
                    // occur inside the file bytes.
                    var boundary = $"---------------------------{Guid.NewGuid().ToString().Replace("-", "").Substring(0, 13)}";
                    using (
                        var request = new HttpRequestMessage
                                      {
                                         Method = HttpMethod.Post,
                                         RequestUri = new Uri($"http://{conString.Host}/upgrade.htm"),
                                         Headers =
                                         {
                                            { "Connection", "Keep-Alive" },
                                            { "Cache-Control", "no-cache" },
                                            { "Cookie", $"auth={nonce}" }
                                         },
                                         Content = new MultipartFormDataContent(boundary)
                                         { 
                                            new StreamContent(fs)
                                            {
                                                Headers = {
                                                            ContentDisposition = new ContentDispositionHeaderValue( "form-data" )
                                                            {
                                                                Name = "\"System\"",
                                                                FileName = $"\"{file.Name}\""
                                                            },
                                                            ContentType = new MediaTypeHeaderValue( "application/x-compress" )
                                                          }
                                            }
                                         }
                                      }
                    )
                    {
                        // GetAwaiter().GetResult() rethrows the original exception rather than an
                        // AggregateException, so the catch below sees an HttpRequestException or
                        // OperationCanceledException directly.
                        using (
                            var response = client.SendAsync(request, HttpCompletionOption.ResponseContentRead, token).GetAwaiter().GetResult()
                        )
                        {
                            // A non-success status throws here and becomes
                            // CameraUploadFileException. If file is null, OpenRead fails first,
                            // and the wrapped exception carries a null name.
                            response.EnsureSuccessStatusCode();
                        }
                    }
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested) { throw; }
            catch (Exception e) { throw new CameraUploadFileException(file?.Name, conString, e); }
        }
        #endregion Methods
    }
}
