using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Peldatro.Camera;
using Peldatro.WebSourceView;
using VideoSource;

namespace Peldatro.BSeries.API
{
    /// <summary>
    /// Помощник cgi "/cgi-bin/apartments_cgi".
    /// </summary>
    internal class ApartmentsCgiHelper : BaseCgiHelper
    {
        private const int phonesCount = 5;

        private ApartmentOptions _emptyOptions;
        private ApartmentOptions EmptyOptions
        {
            get
            {
                if (_emptyOptions == null)
                {
                    _emptyOptions = new ApartmentOptions();
                    for (int i = 0; i < phonesCount; i++)
                    {
                        _emptyOptions.Phones.Add(string.Empty);
                    }
                }
                return _emptyOptions;
            }
        }

        public ApartmentsCgiHelper(ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(conString, networkTimeouts)
        {
        }

        /// <summary>
        /// Возвращает параметры квартиры, определённые по её номеру.
        /// </summary>
        /// <param name="apartmentNumber">Номер квартиры.</param>
        public ApartmentOptions GetApartmentOptions(int apartmentNumber)
        {
            ApartmentOptions options = null;
            try
            {
                string request = string.Format("/cgi-bin/apartments_cgi?action=get&Apartment={0}", apartmentNumber);
                CameraResponse response = WebSourceView.HttpSource.GetCameraResponse(request, conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, request, response.BodyLinesStr, response.ResponseCode);
                options = ParseGetResponse(response.BodyLines);
                options.Number = apartmentNumber;
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(conString, "ApartmentOptions", exc);
            }
            return options;
        }

        /// <summary>
        /// Определяет диапазон существующих квартир, перебирая номер в указанном диапазоне.
        /// </summary>
        /// <remarks>
        /// Используется для увеличения скорости выполнения ListApartmentOptions на enc-2513, который сильно медленно среагировал на запрос 
        /// несуществующей квартиры - более 5 сек. Предыдущие версии сразу давали ответ. В этом случае при чтении настроек, мы выполняем чтение 
        /// сначала на одно устройство, определяя диапазон, затем для остальных используем новый подход.
        /// </remarks>
        internal void GetExistingApartmentNumbersRange(int min, int max, out int first, out int last)
        {
            first = last = 0;
            for (int i = min; i <= max; i++)
            {
                ApartmentOptions options = GetApartmentOptions(i);
                if (!options.Equals(EmptyOptions, false))
                {
                    first = options.Number;
                    break;
                }
            }
            if (first > 0)
            {
                for (int i = max; i >= first; i--)
                {
                    ApartmentOptions options = GetApartmentOptions(i);
                    if (!options.Equals(EmptyOptions, false))
                    {
                        last = options.Number;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Возвращает параметры существующих квартир, опрашивая их в заданном диапазоне.
        /// </summary>
        /// <param name="firstNumber">Начальный номер квартиры, от которого начинает перебор.</param>
        /// <param name="lastNumber">Номер квартиры, на которой перестанет осуществляться перебор.</param>
        public List<ApartmentOptions> ListApartmentOptions(int firstNumber = -1, int lastNumber = -1)
        {
            List<ApartmentOptions> options = new List<ApartmentOptions>();
            try
            {
                for (int number = firstNumber; number <= lastNumber; number++)
                {
                    ApartmentOptions apartment = GetApartmentOptions(number);
                    if (!apartment.Equals(EmptyOptions, false))
                    {
                        options.Add(apartment);
                    }
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(conString, "ListApartmentOptions", exc);
            }
            return options;
        }
        
        /// <summary>
        /// Устанавливает параметры квартиры, определённые по её номеру.
        /// </summary>
        public void SetApartmentOptions(ApartmentOptions options)
        {
            try
            {
                string request = "/cgi-bin/apartments_cgi?action=set";
                FillSetRequest(options, ref request);
                var response = WebSourceView.HttpSource.GetCameraResponse(request, conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, request, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(conString, "ApartmentOptions", exc);
            }
        }

        /// <summary>
        /// Очищает параметры существующих квартир, опрашивая их в заданном диапазоне.
        /// </summary>
        /// <param name="firstNumber">Начальный номер квартиры, от которого начинает перебор.</param>
        /// <param name="lastNumber">Номер квартиры, на которой перестанет осуществляться перебор. Если -1, то перебор осуществляется только для номера, заданного в firstNumber.</param>
        public void ClearApartmentOptions(int firstNumber, int lastNumber = -1)
        {
            lastNumber = lastNumber >= 0 ? lastNumber : firstNumber;
            try
            {
                for (int number = firstNumber; number <= lastNumber; number++)
                {
                    EmptyOptions.Number = number;
                    SetApartmentOptions(EmptyOptions);
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(conString, "ClearApartmentOptions", exc);
            }
        }

        #region Helpers

        /// <summary>
        /// Парсит заголовки ответа на запрос GetApartmentOptions в ApartmentOptions.
        /// </summary>
        private ApartmentOptions ParseGetResponse(Hashtable respBodyLines)
        {
            var apartmentOptions = new ApartmentOptions();
            string key = "blockkmnhandset";
            if (respBodyLines.Contains(key))
            {
                apartmentOptions.IsCMSCallBlocked = (respBodyLines[key].ToString() == "open");
            }
            key = "phonesactive";
            if (respBodyLines.Contains(key))
            {
                apartmentOptions.IsPhonesEnabled = (respBodyLines[key].ToString() == "open");
            }
            for (int i = 1; i <= phonesCount; i++)
            {
                key = string.Format("phone{0}", i);
                if (respBodyLines.Contains(key))
                {
                    apartmentOptions.Phones.Add(respBodyLines[key].ToString());
                }
            }
            return apartmentOptions;
        }

        /// <summary>
        /// Заполняет запрос на установку настроек квартиры.
        /// </summary>
        private void FillSetRequest(ApartmentOptions options, ref string requestStr)
        {
            requestStr += string.Format("&Apartment={0}", options.Number);
            requestStr += "&BlockKMNHandset=" + (options.IsCMSCallBlocked ? "open" : "close");
            int count = Math.Min(phonesCount, options.Phones.Count);
            bool isAllPhonesEmpty = true;
            for (int i = 0; i < count; i++)
            {
                requestStr += string.Format("&Phone{0}={1}", i + 1, Uri.EscapeDataString(options.Phones[i] ?? string.Empty));
                if (!string.IsNullOrEmpty(options.Phones[i]) && !string.IsNullOrWhiteSpace(options.Phones[i]))
                {
                    isAllPhonesEmpty = false;
                }
            }
            requestStr += "&PhonesActive=" + ((options.IsPhonesEnabled && !isAllPhonesEmpty) ? "open" : "close");
        }

        #endregion
    }
}
