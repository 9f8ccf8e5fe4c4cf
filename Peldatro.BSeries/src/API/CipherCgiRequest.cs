#define EnableCipher
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;
using System.Collections;
using System.Threading;
using Peldatro.Camera;
using Peldatro.WebSourceView;
using VideoSource;
using Peldatro.Camera.Settings;

namespace Peldatro.BSeries.API
{
    internal class CipherCgiRequest : BSeriesCgiRequest
    {
        public readonly int MaxIndex = UInt16.MaxValue;
        public CipherCgiRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts) : base(conString, networkTimeouts)
        { }

        public async Task SetCipherAsync(CipherSettings set, int index, CancellationToken cancelToken = default(CancellationToken))
        {
            if(set == null)
            {
                throw new ArgumentNullException(nameof(set));
            }

            if(String.IsNullOrEmpty(set.CipherValue))
            {
                throw new ArgumentNullException(nameof(set.CipherValue));
            }

            if(index > MaxIndex || index <= 0)
            {
                throw new ArgumentOutOfRangeExceptionWithRange(nameof(index), index, 0, MaxIndex);
            }

#if EnableCipher
            int type = GetValueForRfidKeyType(set.CipherType);
            try
            {
                string requestStr = $"http://{conString.HttpHost}/cgi-bin/cipher_cgi?action=add";

                requestStr += $"&Value={Uri.EscapeDataString(set.CipherValue)}";
                requestStr += $"&Type={ type }";
                requestStr += $"&Index={ index }";

                var res = await HttpSource.GetResponseAsync(new Uri(requestStr), conString, networkTimeouts, null, null, cancelToken).ConfigureAwait(false);
                ThrowExceptionIfErrorRespose(conString, requestStr, res.BodyLinesStr, res.ResponseCode);
            }
            catch(System.Threading.ThreadAbortException)
            {}
            catch(Exception ex)
            {
                throw new CameraParamsSetException(conString, nameof(SetCipherAsync), ex);
            }
#endif
        }

        public async Task<Dictionary<int, CipherSettings>> ListCipherAsync(
            CancellationToken cancelToken = default(CancellationToken))
        {
            Dictionary<int, CipherSettings> result = new Dictionary<int, CipherSettings>();
#if EnableCipher
            try
            {
                string requestStr = $"http://{conString.HttpHost}/cgi-bin/cipher_cgi?action=list";

                var res = await HttpSource.GetResponseAsync(new Uri(requestStr), conString, networkTimeouts, 
                    null, null, cancelToken).ConfigureAwait(false);
                ThrowExceptionIfErrorRespose(conString, requestStr, res.BodyLinesStr, res.ResponseCode);

                result = ParseListResponse(res.BodyLines);
            }
            catch(System.Threading.ThreadAbortException)
            {}
            catch(Exception ex)
            {
                throw new CameraParamsReceptionException(conString, nameof(SetCipherAsync), ex);
            }
#endif          
            return result;
        }

        public async Task DeleteCipherAsync(int index, CancellationToken cancelToken = default(CancellationToken))
        {
            if(index > MaxIndex || index <= 0)
            {
                throw new ArgumentOutOfRangeExceptionWithRange(nameof(index), index, 0, MaxIndex);
            }
#if EnableCipher
            try
            {
                string requestStr = $"http://{conString.HttpHost}/cgi-bin/cipher_cgi?action=delete&Index={ index }";

                var res = await HttpSource.GetResponseAsync(new Uri(requestStr), conString, networkTimeouts, 
                    null, null, cancelToken).ConfigureAwait(false);
                ThrowExceptionIfErrorRespose(conString, requestStr, res.BodyLinesStr, res.ResponseCode);
            }
            catch(System.Threading.ThreadAbortException)
            {}
            catch(Exception ex)
            {
                throw new CameraParamsSetException(conString, nameof(SetCipherAsync), ex);
            }
#endif
        }

        private int GetValueForRfidKeyType(CipherType type)
        {
            switch(type)
            {
                case CipherType.RfidEM:
                    return 0;
                case CipherType.RFIDMifareEM:
                    return 1;
                case CipherType.RFIDMifareHID:
                    return 2;
                case CipherType.PIN:
                    return 3;
                default:
                    throw new EnumValueIsUnexpectedException<CipherType>(type);
            }
        }

        private CipherType GetValueForRfidKeyType(int type)
        {
            switch(type)
            {
                case 0:
                    return CipherType.RfidEM;
                case 1:
                    return CipherType.RFIDMifareEM;
                case 2:
                    return CipherType.RFIDMifareHID;
                case 3:
                    return CipherType.PIN;
                default:
                    throw new DontSupportParamValueException("Type", type.ToString());
            }
        }

        private Dictionary<int, CipherSettings> ParseListResponse(Hashtable respBodyLines)
        {
            return ParseListResponse(respBodyLines, "index", index =>
            {
                CipherSettings settings = new CipherSettings();
                int i = 0;
                string Name = $"value{index}";
                if(respBodyLines.Contains(Name)) { settings.CipherValue = respBodyLines[Name].ToString(); }
                Name = $"type{index}";
                if(respBodyLines.Contains(Name)) { settings.CipherType =
                    GetValueForRfidKeyType(Convert.ToInt32(respBodyLines[Name])); }
                Name = $"index{index}";
                if(respBodyLines.Contains(Name)) { i = Convert.ToInt32(respBodyLines[Name]); }
                return new KeyValuePair<int, CipherSettings>(i, settings);
            }).ToDictionary(x => x.Key, x => x.Value);
        }
    }
}
