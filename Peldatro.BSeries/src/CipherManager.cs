/*
 * Exposes blocking cipher operations (set, list and delete) over the async CipherCgiRequest by
 * waiting on its tasks. Wait and Result wrap failures in AggregateException, so each method
 * unwraps a lone inner exception and throws it, keeping the aggregate only when it holds several.
 * SetCipher retries once after deleting an existing entry at the same index, but only when the
 * first attempt fails with CameraParamsSetException.
 */
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using Peldatro.BSeries.API;
using System.Collections.Generic;
using System.Threading;
using System;

namespace Peldatro.BSeries
{
    class CipherManager : BaseSettingsManager, ICipherManager
    {
        public CipherManager(IAMCamera camera) : base(camera)
        {
        }

        public void SetCipher(CipherSettings set, int index, CancellationToken cancelToken = default(CancellationToken))
        {
            var request = new CipherCgiRequest(camera.conString, camera.NetworkTimeouts);

            try
            {
                request.SetCipherAsync(set, index, cancelToken).Wait();
            }
            catch (AggregateException ex) when (ex.CheckInnerException(e => e is CameraParamsSetException))
            {
                // some devices reject posting a cipher when a cipher already exists at that index

                bool retried = false;
                bool deleted = false;
                try
                {
                    if (request.ListCipherAsync(cancelToken).Result.ContainsKey(index))
                    {
                        request.DeleteCipherAsync(index, cancelToken).Wait();
                        deleted = true;
                        request.SetCipherAsync(set, index, cancelToken).Wait();
                        retried = true;
                    }
                }
                catch (AggregateException retryEx) when (deleted)
                {
                    if (retryEx.InnerExceptions.Count > 1)
                    {
                        throw;
                    }
                    throw retryEx.InnerException;
                }
                catch
                {
                }

                // Reached when the index was absent or recovery failed before deleting. Here a
                // bare throw rethrows the original aggregate, not a recovery error.
                if (!retried)
                {
                    if (ex.InnerExceptions.Count > 1)
                    {
                        throw;
                    }
                    throw ex.InnerException;
                }
            }
            catch (AggregateException ex)
            {
                if (ex.InnerExceptions.Count > 1)
                {
                    throw;
                }
                throw ex.InnerException;
            }
        }

        public Dictionary<int, CipherSettings> ListCiphers(CancellationToken cancelToken = default(CancellationToken))
        {
            var request = new CipherCgiRequest(camera.conString, camera.NetworkTimeouts);

            try
            {
                return request.ListCipherAsync(cancelToken).Result;
            }
            catch (AggregateException ex)
            {
                if (ex.InnerExceptions.Count > 1)
                {
                    throw;
                }
                throw ex.InnerException;
            }
        }

        public void DeleteCipher(int index, CancellationToken cancelToken = default(CancellationToken))
        {
            var request = new CipherCgiRequest(camera.conString, camera.NetworkTimeouts);

            try
            {
                request.DeleteCipherAsync(index, cancelToken).Wait();
            }
            catch (AggregateException ex)
            {
                if (ex.InnerExceptions.Count > 1)
                {
                    throw;
                }
                throw ex.InnerException;
            }
        }

        /// <summary>
        /// Returns 12 for Crypto1KeyA, 32 for both TwoKey3DES and AES128, and 0 for None or any
        /// other value; no device request is made.
        /// </summary>
        public int GetKeyStringLength(CipherType type)
        {
            switch (type)
            {
                case CipherType.Crypto1KeyA:
                    return 12;
                case CipherType.TwoKey3DES:
                case CipherType.AES128:
                    return 32;
                case CipherType.None:
                default:
                    break;
            }

            return 0;
        }
    }
}
