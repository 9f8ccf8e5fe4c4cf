using System;
using System.Collections.Generic;
using System.Threading;

using VideoSource;
using Peldatro.Camera;
using Peldatro.DifferentPublishExceptions;
using Peldatro.WebSourceView;

namespace Peldatro.BSeries.API
{
    /// <summary>
    /// Requests via CGI cgi-bin/kmnapt_cgi
    /// </summary>
    internal class CmnaptCgiRequest : BSeriesCgiRequest
    {
        #region Construction and initializing

        public CmnaptCgiRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(conString, networkTimeouts)
        { }

        #endregion // Construction and initializing

        #region Requests info

        /// <summary>
        /// Gets commutator (switch) matrices.
        /// </summary>
        /// <returns></returns>
        public List<int[,]> ListCommutationMatrices()
        {
            List<int[,]> commutationMatricies = null;

            const string requestURI = "/cgi-bin/kmnapt_cgi?action=list";

            try
            {
                // if authorization is required it will be performed at GetCameraResponse call
                var resp = HttpSource.GetCameraResponse(requestURI, conString, networkTimeouts);

                // Throws DeviceProtocolParameterErrorException if error
                ThrowExceptionIfErrorRespose(conString, requestURI, resp.BodyLinesStr, resp.ResponseCode); 

                commutationMatricies = ParseListResponse(resp.BodyLinesStr);
            }
            catch (ThreadAbortException) { } // pass

            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(
                    conString,
                    "ListCommutationMatrices",
                    exc);
            }

            return commutationMatricies;
        }

        /// <summary>
        /// Parse the response of a device like 
        /// <para>" 0 0 1 1 1\r\n" +</para>
        /// <para>" 1 0 0 1 0\r\n" +</para>
        /// <para>" 0 1 0 0 1\r\n" +</para>
        /// <para>"\r\n" +</para>
        /// <para>" 0 1 1 1 0\r\n" +</para>
        /// <para>" 1 0 1 0 1\r\n" +</para>
        /// <para>" 1 1 0 0 0\r\n" +</para>
        /// <para>" 1 0 0 0 1\r\n" +</para>
        /// <para>" 0 1 0 1 0\r\n" +</para>
        /// <para>"\r\n" +</para>
        /// <para>" 1 0 0 1 1\r\n" +</para>
        /// <para>" 0 1 0 1 0\r\n" +</para>
        /// <para>" 0 0 1 0 1\r\n" +</para>
        /// <para>" 1 1 1 0 0\r\n" +</para>
        /// <para>" 1 0 0 0 1\r\n" +</para>
        /// </summary>
        /// <param name="respStr"></param>
        /// <returns>Collection of commutator (switch) matrices.</returns>
        private List<int[,]> ParseListResponse(string respStr)
        {
            List<int[,]> commutationMatricies = new List<int[,]>();
            string[] stringSeparators = new string[] { "\r\n\r\n" };
            var matricies = respStr.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
            foreach (var matrix in matricies)
            {
                int[,] cm = null;
                string[] lineSeparators = new string[] { "\r\n" };
                var lines = matrix.Split(lineSeparators, StringSplitOptions.RemoveEmptyEntries);               

                for (int i = 0; i < lines.Length; i++)
                {
                    string[] cellSeparators = new string[] { " " };
                    var cells = lines[i].Split(cellSeparators, StringSplitOptions.RemoveEmptyEntries);

                    if (cm == null)
                    {
                        cm = new int[lines.Length, cells.Length];
                    }

                    for (int j = 0; j < cells.Length; j++)
                    {
                        if (int.TryParse(cells[j], out int res))
                        {
                            cm[i, j] = res;
                        }
                    }
                }
                commutationMatricies.Add(cm);
            }
            return commutationMatricies;
        }
        #endregion Requests info
    }
}
