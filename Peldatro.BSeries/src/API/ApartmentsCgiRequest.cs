/*
 * Reads, lists, writes and clears per-apartment options through apartments_cgi, making one HTTP
 * request per apartment number. An apartment counts as present when its parsed options differ,
 * ignoring Number, from EmptyOptions, a lazily built template with five blank phones. The range
 * scan and the list method both rely on that test, and clearing writes the same template to each
 * number. Failures are rethrown as CameraParamsReceptionException for reads and
 * CameraParamsSetException for writes, with ThreadAbortException excluded from that wrapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;


using Peldatro.WebSourceView;
using VideoSource;
using Peldatro.DifferentPublishExceptions;
using Peldatro.Camera;

namespace Peldatro.BSeries.API
{
    class ApartmentsCgiRequest : BSeriesCgiRequest
    {
        /// <summary>
        /// Upper bound on phone slots, used both when parsing a reply and when building a set
        /// request.
        /// </summary>
        private const int phonesCount = 5;

        private ApartmentOptions _emptyOptions;
        /// <summary>
        /// Built once and shared. ClearApartmentOptions overwrites its Number before each write, so
        /// Number on this instance is not fixed, and comparisons against it pass compareNumber:
        /// false.
        /// </summary>
        ApartmentOptions EmptyOptions
        {
            get
            {
                if (_emptyOptions == null)
                {
                    _emptyOptions = new ApartmentOptions();
                    for (int i = 0; i < phonesCount; i++)
                    {
                        _emptyOptions.Phones.Add("");
                    }
                }
                return _emptyOptions;
            }
        }

        public ApartmentsCgiRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(conString, networkTimeouts) { }
        public ApartmentOptions GetApartmentOptions(int apartmentNumber)
        {
            ApartmentOptions options = null;
            try
            {
                string requestStr = string.Format("/cgi-bin/apartments_cgi?action=get&Apartment={0}", apartmentNumber);
                CameraResponse response = HttpSource.GetCameraResponse(requestStr, conString, networkTimeouts);

                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);

                options = ParseGetResponse(response.BodyLines);
                // Number is not read from the reply; it is copied from the argument.
                options.Number = apartmentNumber;
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(conString, "ApartmentOptions", exc, "");
            }

            return options;
        }
        /// <summary>
        /// Finds the lowest and highest numbers in [min, max] that have non-empty options, or
        /// leaves both at 0 when none is found. Example: with min 1, max 10 and only 3 and 7 set,
        /// the forward scan stops at 3 after three requests, then the backward scan from 10 stops
        /// at 7 after four more.
        /// </summary>
        internal void GetExistingApartmentNumbersRange(int min, int max, out int first, out int last)
        {
            first = last = 0;
            for (int j = min; j <= max; j++)
            {
                ApartmentOptions opts = GetApartmentOptions(j);
                if (!opts.Equals(EmptyOptions, compareNumber: false))
                {
                    first = opts.Number;
                    break;
                }
            }
            // The backward scan stops at first, so whenever first is found, last ends at least
            // equal to it.
            if (first > 0)
            {
                for (int j = max; j >= first; j--)
                {
                    ApartmentOptions opts = GetApartmentOptions(j);
                    if (!opts.Equals(EmptyOptions, compareNumber: false))
                    {
                        last = opts.Number;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Both bounds are inclusive and every number costs one request; empty apartments are left
        /// out of the result. With both defaults left at -1, the loop runs once, for number -1.
        /// </summary>
        public List<ApartmentOptions> ListApartmentOptions(int firstNumber = -1, int lastNumber = -1)
        {
            List<ApartmentOptions> options = new List<ApartmentOptions>();
            try
            {
                for (int i = firstNumber; i <= lastNumber; i++)
                {
                    ApartmentOptions opts = GetApartmentOptions(i);
                    if (!opts.Equals(EmptyOptions, compareNumber: false))
                    {
                        options.Add(opts);
                    }
                }
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(conString, "ListApartmentOptions", exc, "");
            }
            return options;
        }

        public void SetApartmentOptions(ApartmentOptions options)
        {
            try
            {
                string requestStr = "/cgi-bin/apartments_cgi?action=set";
                this.FillSetRequest(options, ref requestStr);

                CameraResponse response = HttpSource.GetCameraResponse(requestStr, conString, networkTimeouts);

                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(conString, "ApartmentOptions", exc);
            }
        }
        public void ClearApartmentOptions(int firstNumber, int lastNumber = -1)
        {
            // A negative lastNumber means only firstNumber is cleared.
            lastNumber = lastNumber >= 0 ? lastNumber : firstNumber;
            try
            {
                for (int i = firstNumber; i <= lastNumber; i++)
                {
                    EmptyOptions.Number = i;
                    SetApartmentOptions(EmptyOptions);
                }
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(conString, "ClearApartmentOptions", exc);
            }
        }
        /// <summary>
        /// Keys are looked up in lowercase, unlike the mixed-case names FillSetRequest sends, and
        /// only "open" sets a flag to true. Phones are appended in slot order and missing slots are
        /// skipped, so a reply without phone2 puts phone3 at index 1.
        /// </summary>
        private ApartmentOptions ParseGetResponse(Hashtable respBodyLines)
        {
            ApartmentOptions options = new ApartmentOptions();

            string fieldName = "blockkmnhandset";
            if (respBodyLines.Contains(fieldName))
            {
                options.IsCMSCallBlocked = respBodyLines[fieldName].ToString() == "open";
            }
            fieldName = "phonesactive";
            if (respBodyLines.Contains(fieldName))
            {
                options.IsPhonesEnabled = respBodyLines[fieldName].ToString() == "open";
            }
            for (var i = 1; i <= phonesCount; i++)
            {
                fieldName = $"phone{i}";
                if (respBodyLines.Contains(fieldName))
                {
                    options.Phones.Add(respBodyLines[fieldName].ToString());
                }
            }

            return options;
        }
        /// <summary>
        /// Sends at most five phones, fewer if the list is shorter, each URL-escaped with null sent
        /// as empty. PhonesActive is forced to close when every sent phone is empty or whitespace,
        /// even if IsPhonesEnabled is true. Example: phones "", " ", "123" with phones enabled give
        /// &amp;Phone1=&amp;Phone2=%20&amp;Phone3=123&amp;PhonesActive=open.
        /// </summary>
        void FillSetRequest(ApartmentOptions options, ref string requestStr)
        {
            requestStr += $"&Apartment={options.Number}";
            requestStr += "&BlockKMNHandset=" + (options.IsCMSCallBlocked ? "open" : "close");

            // The local name hides the constant, so the constant is reached through the class
            // name.
            int phonesCount = Math.Min(ApartmentsCgiRequest.phonesCount, options.Phones.Count);
            bool allEmptyNumbers = true;
            for (var i = 0; i < phonesCount; i++)
            {
                requestStr += $"&Phone{i + 1}={Uri.EscapeDataString(options.Phones[i] ?? "")}";
                if (!string.IsNullOrEmpty(options.Phones[i])
                    && !string.IsNullOrWhiteSpace(options.Phones[i]))
                {
                    allEmptyNumbers = false;
                }
            }
            requestStr += "&PhonesActive=" + (options.IsPhonesEnabled && !allEmptyNumbers ? "open" : "close");
        }
    }
}
