/*
 * Builds the search query sent to SV series devices over multicast and hands their replies to
 * DeviceInfoParser. The query is a small XML document carrying an id derived from the session,
 * followed by a two-byte checksum that GetChecksum computes over the text bytes.
 */
using System;
using System.Net;
using System.Text;
using Peldatro.NetworkDeviceInfo;
using VideoSource;
using static Peldatro.SVSeries.DeviceSearch.DeviceInfoParser;

namespace Peldatro.SVSeries.DeviceSearch
{
    class MulticastSearchRequest : Peldatro.Camera.DeviceSearch.MulticastSearchRequest
    {
        private const string searchRequestIdTemplate = "60a44cad9004-{0}";
        private const string searchRequestTemplate =
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n<Query>\r\n<Id>{0}</Id>\r\n<Types>search</Types>\r\n</Query>";

        string sessionId;

        public MulticastSearchRequest(string sessionId) 
            : base(CamType.Peldatro_SV_SERIES, new Peldatro.Camera.DeviceSearch.SearchRequestParameters(IPAddress.Parse("239.255.255.250"), 26360))
        {
            this.sessionId = sessionId;
        }

        protected override byte[] GetRequestContent()
        {
            // A missing session id is replaced by a new GUID and stored, so later requests from
            // this instance reuse it.
            if (String.IsNullOrEmpty(sessionId))
                sessionId = Guid.NewGuid().ToString();

            var requestId = String.Format(searchRequestIdTemplate, sessionId);
            var request = String.Format(searchRequestTemplate, requestId);

            // ASCII gives one byte per character, so request.Length bytes of text leave exactly
            // two spare bytes at the end for the checksum.
            var data = new byte[request.Length + 2];
            Encoding.ASCII.GetBytes(request, 0, request.Length, data, 0);

            //checksum
            var checksum = GetChecksum(data, 0, data.Length - 2);
            // The checksum is stored low byte first.
            data[data.Length - 2] = (byte)(checksum & 0xFF);
            data[data.Length - 1] = (byte)(checksum >> 8);

            return data;
        }

        protected override DeviceInfo ParseSearchBuffer(byte[] buffer, int bufferOffset, int bufferLength, IPEndPoint deviceEndPoint)
        {
            return DeviceInfoParser.ParseSearchBuffer(buffer, bufferOffset, bufferLength, deviceEndPoint);
        }


        /// <summary>
        /// догадался – это «чексумма» (вычтены два последних байт). Вычисляется 16ти битным сложением: 
        /// - все значения складывается как 16ти битные слова; 
        /// - если есть перенос – переносится в младшие разряды; 
        /// - полученное значение инвертируется. 
        /// </summary>
        /// <returns></returns>
        private static UInt16 GetChecksum(byte[] buffer, int index, int count)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");
            if (index < 0 || index >= buffer.Length) throw new ArgumentOutOfRangeException("index");
            if (count < 0) throw new ArgumentOutOfRangeException("count");
            if (index + count > buffer.Length) count = buffer.Length - index;
            uint sum = 0;
            // Bytes are paired little-endian, with the second byte as the high half. When count is
            // odd, the last byte is not added.
            for (int i = index; i < index + count - 1; i += 2)
            {
                sum += (uint)(((buffer[i + 1]) << 8) | buffer[i]);
            }
            // The carry is folded once, so 0x1FFFE becomes 0xFFFE + 1 = 0xFFFF. For example, bytes
            // 01 02 03 04 sum to 0x0201 + 0x0403 = 0x0604, which inverts to 0xF9FB.
            sum = (sum & 0xffff) + (sum >> 16);
            return (UInt16)~sum;
        }

    }
}
