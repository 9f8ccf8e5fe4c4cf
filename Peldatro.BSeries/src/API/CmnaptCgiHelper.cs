/*
 * Fetches the commutation matrices of all communication adapters with one kmnapt_cgi list request.
 * It parses the raw body text, not the key table, into a list of integer grids. The reply holds
 * one matrix per block: blocks are separated by blank lines, rows by CRLF and columns by spaces.
 * Errors other than a thread abort are wrapped in CameraParamsReceptionException.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Peldatro.Camera;
using VideoSource;

namespace Peldatro.BSeries.API
{
    /// <summary>
    /// Помощник cgi "/cgi-bin/kmnapt_cgi".
    /// </summary>
    internal class CmnaptCgiHelper : BaseCgiHelper
    {
        public CmnaptCgiHelper(ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(conString, networkTimeouts)
        {
        }

        /// <summary>
        /// Возвращает матрицы коммутации всех адаптеров связи.
        /// </summary>
        public List<int[,]> ListCommutationMatrices()
        {
            List<int[,]> matrices = null;
            try
            {
                string request = "/cgi-bin/kmnapt_cgi?action=list";
                var response = WebSourceView.HttpSource.GetCameraResponse(request, conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, request, response.BodyLinesStr, response.ResponseCode);
                matrices = ParseListResponse(response.BodyLinesStr);
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(conString, "ListCommutationMatrices", exc);
            }
            return matrices;
        }
        
        /// <summary>
        /// Парсит ответ на запрос ListCommutationMatrices в список матриц коммутации.
        /// </summary>
        /// <param name="respStr">Строка тела ответа устройства.</param>
        private List<int[,]> ParseListResponse(string respStr)
        {
            var matrices = new List<int[,]>();
            // For a body "1 0\r\n0 1\r\n\r\n2 3 4" the split gives two blocks, a 2 by 2 matrix and
            // a 1 by 3 matrix. An empty body yields an empty list.
            foreach (var responsePart in respStr.Split(new string[] { "\r\n\r\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                int[,] matrix = null;
                string[] resultLines = responsePart.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < resultLines.Length; i++)
                {
                    string[] values = resultLines[i].Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                    if (matrix == null) 
                    {
                        // The size is fixed by the block's row count and the first row's value
                        // count. A later row with more values than the first indexes past the end,
                        // and ListCommutationMatrices wraps the resulting exception.
                        matrix = new int[resultLines.Length, values.Length];
                    }
                    for (int j = 0; j < values.Length; j++)
                    {
                        bool res = false;
                        int num;
                        // A token that is not an integer leaves its cell at 0.
                        res = Int32.TryParse(values[j], out num);
                        if (res)
                        {
                            matrix[i, j] = num;
                        }
                    }
                }
                matrices.Add(matrix);
            }
            return matrices;
        }
    }
}
