/*
 * Reads, writes, clears and generates per-apartment settings on the device through the
 * apartment_cgi HTTP endpoint, and turns its key/value replies into ApartmentOptions objects. Each
 * public method first checks apartment numbers against the 1..9999 range, then builds a query
 * string and sends it with HttpSource.GetCameraResponse. It passes the reply to
 * ThrowExceptionIfErrorRespose before any parsing, and wraps every other failure in
 * CameraParamsReceptionException for reads or CameraParamsSetException for writes. One parser
 * handles both a single-apartment reply (unsuffixed keys) and one entry of a list reply (keys
 * suffixed with the entry index). The device code "0" means "no code" in both directions: parsing
 * drops it, and FillSetRequest sends it for a null or empty code.
 */
namespace Peldatro.BSeries.API
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Peldatro.BSeries;
    using VideoSource;
    using Peldatro.Net;
    using Peldatro.WebSourceView;
    using Peldatro.Camera;

    /// <summary>
    /// Обработка запросов от клиентов SDK к камере.
    /// </summary>
    class ApartmentCgiRequest : BSeriesCgiRequest
    {
        /// <summary>
        /// Минимальный номер квартиры.
        /// </summary>
        public const int ApartmentNumberMin = 1;

        /// <summary>
        /// Максимальный номер квартиры.
        /// </summary>
        public const int ApartmentNumberMax = 9999;

        /// <summary>
        /// Количество сохраняемых в устройстве номеров телефонов.
        /// </summary>
        const int phonesCount = 5;

        /// <summary>
        /// Код вызывной панели, применяется по умолчанию.
        /// </summary>
        const string deviceCodeDefault = "0";

        /// <summary>
        /// Создаёт экземпляр.
        /// </summary>
        /// <param name="conString">Адрес камеры.</param>
        /// <param name="networkTimeouts">Таймауты неблокирующих операций по сети.</param>
        public ApartmentCgiRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(conString, networkTimeouts)
        { }

        /// <summary>
        /// Возвращает параметры квартиры.
        /// </summary>
        /// <returns>Параметры квартиры.</returns>
        public ApartmentOptions GetApartmentOptions(int apartmentNumber)
        {
            // The range check runs outside the try block, so a bad number surfaces as
            // ArgumentOutOfRangeExceptionWithRange rather than being wrapped in
            // CameraParamsReceptionException.
            if (apartmentNumber > ApartmentNumberMax || apartmentNumber < ApartmentNumberMin)
            {
                throw new ArgumentOutOfRangeExceptionWithRange("apartmentNumber", apartmentNumber, ApartmentNumberMin, ApartmentNumberMax);
            }
            ApartmentOptions response = null;

            try
            {
                // The apartment number goes into the query as Number, e.g. apartment 12 gives
                // "/cgi-bin/apartment_cgi?action=get&Number=12".
                var httpRequest = string.Format("/cgi-bin/apartment_cgi?action=get&Number={0}", apartmentNumber);
                var webResponse = HttpSource.GetCameraResponse(httpRequest, conString, networkTimeouts, 0, null, new System.Threading.CancellationToken(), null, true);
                // The reply is checked before parsing, so an error reply never reaches
                // ParseGetOrPartialListResponse.
                ThrowExceptionIfErrorRespose(conString, httpRequest, webResponse.BodyLinesStr, webResponse.ResponseCode);
                // An empty suffix is passed, so keys are read unsuffixed ("number", "doorcode",
                // "phone1" and so on).
                response = ParseGetOrPartialListResponse(webResponse.BodyLines);
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception e)
            {
                // Any failure from the request, the check or parsing (for example Convert.ToInt32
                // on a non-numeric "number") is wrapped here with the conString and the name
                // "ApartmentOptions".
                throw new CameraParamsReceptionException(conString, "ApartmentOptions", e);
            }
            return response;
        }

        /// <summary>
        /// Возвращает параметры квартир в диапазоне номеров.
        /// </summary>
        /// <param name="firstNumber">Номер первой квартиры.</param>
        /// <param name="lastNumber">Номер последней квартиры.</param>
        /// <returns>Параметры квартир</returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Ошибка возникает в случаях:
        /// - номер первой камеры выходит за пределы допустимого диапазона;
        /// - номер последней камеры выходит за пределы допустимого диапазона;
        /// - номер последней камеры меньше номера первой камеры.
        /// </exception>
		public List<ApartmentOptions> ListApartmentOptions(int firstNumber = -1, int lastNumber = -1)
		{
			// Any negative value counts as "not given", not just the -1 default. Zero counts as
			// given, so 0 then fails the range check below.
			bool firstNumberSet = firstNumber >= 0;
			bool lastNumberSet = lastNumber >= 0;
			if ((firstNumber > ApartmentNumberMax || firstNumber < ApartmentNumberMin) && firstNumberSet)
			{
				throw new ArgumentOutOfRangeExceptionWithRange("firstNumber", firstNumber, ApartmentNumberMin, ApartmentNumberMax);
			}
			if ((lastNumber > ApartmentNumberMax || lastNumber < ApartmentNumberMin) && lastNumberSet)
			{
				throw new ArgumentOutOfRangeExceptionWithRange("lastNumber", lastNumber, ApartmentNumberMin, ApartmentNumberMax);
			}
			// This order check applies only when lastNumber is given. For example, first=10 and
			// last=5 throws, but first unset and last=5 passes because -1 < 5.
			if (lastNumber < firstNumber && lastNumberSet)
			{
				throw new ArgumentInvalidException("lastNumber");
			}
			List<ApartmentOptions> response = null;
			try
			{
				// Only the bounds that were given are appended. For example, first=3 with last
				// unset gives "...action=list&FirstNumber=3", and both unset sends a bare list
				// request.
				var httpRequest = string.Format("/cgi-bin/apartment_cgi?action=list");
				if (firstNumberSet)
				{
					httpRequest += string.Format("&FirstNumber={0}", firstNumber);
				}
				if (lastNumberSet)
				{
					httpRequest += string.Format("&LastNumber={0}", lastNumber);
				}
				var webResponse = HttpSource.GetCameraResponse(httpRequest, conString, networkTimeouts, 0, null, new System.Threading.CancellationToken(), null, true);
				ThrowExceptionIfErrorRespose(conString, httpRequest, webResponse.BodyLinesStr, webResponse.ResponseCode);
				// The whole list reply is one flat key table, and each apartment's keys carry an
				// index suffix that ParseListResponse splits apart.
				response = ParseListResponse(webResponse.BodyLines);
			}
			catch (System.Threading.ThreadAbortException)
			{
			}
			catch (Exception e)
			{
				throw new CameraParamsReceptionException(conString, "ListApartmentOptions", e);
			}
			return response;
		}

        /// <summary>
        /// Устанавливает параметры квартиры.
        /// </summary>
        /// <param name="options">Параметры квартиры</param>
        public void SetApartmentOptions(ApartmentOptions options)
        {
            // options must not be null, because its Number is read here before the try block.
            if (options.Number > ApartmentNumberMax || options.Number < ApartmentNumberMin)
            {
                throw new ArgumentOutOfRangeExceptionWithRange("Number", options.Number, ApartmentNumberMin, ApartmentNumberMax);
            }
            try
            {
                var httpRequest = string.Format("/cgi-bin/apartment_cgi?action=set");
                // FillSetRequest appends every field of options, so this set overwrites all of the
                // apartment's settings, not only the changed ones.
                FillSetRequest(options, ref httpRequest);
                var webResponse = HttpSource.GetCameraResponse(httpRequest, conString, networkTimeouts, 0, null, new System.Threading.CancellationToken(), null, true);
                ThrowExceptionIfErrorRespose(conString, httpRequest, webResponse.BodyLinesStr, webResponse.ResponseCode);
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception e)
            {
                throw new CameraParamsSetException(conString, "ApartmentOptions", e);
            }
        }

		/// <summary>
		/// Генерирует код доступа пользователя к камере.
		/// </summary>
		/// <param name="apartmentNumber">Номер квартиры.</param>
		/// <returns>Код доступа.</returns>
		public string GenerateDoorCode(int apartmentNumber)
		{
			if (apartmentNumber > ApartmentNumberMax || apartmentNumber < ApartmentNumberMin)
			{
				throw new ArgumentOutOfRangeExceptionWithRange("apartmentNumber", apartmentNumber, ApartmentNumberMin, ApartmentNumberMax);
			}
			string response = null;
			try
			{
				// The device is asked to generate the code itself; no code value is sent from
				// here.
				var httpRequest = string.Format("/cgi-bin/apartment_cgi?action=set&Number={0}&DoorCode=generate", apartmentNumber);
				var webResponse = HttpSource.GetCameraResponse(httpRequest, conString, networkTimeouts, 0, null, new System.Threading.CancellationToken(), null, true);
				ThrowExceptionIfErrorRespose(conString, httpRequest, webResponse.BodyLinesStr, webResponse.ResponseCode);
				// A second request reads the options back to obtain the generated code. If the
				// device reports "0", the parser leaves DoorCode unassigned, so the default of
				// ApartmentOptions is returned. A failure of this read arrives here already
				// wrapped as CameraParamsReceptionException and is wrapped again as
				// CameraParamsSetException.
				response = GetApartmentOptions(apartmentNumber).DoorCode;
			}
			catch (System.Threading.ThreadAbortException)
			{
			}
			catch (Exception e)
			{
				throw new CameraParamsSetException(conString, "GenerateDoorCode", e);
			}
			return response;
		}

		/// <summary>
		/// Генерирует регистрационный код RFID-карт.
		/// </summary>
		/// <param name="apartmentNumber">Номер квартиры.</param>
		/// <returns>Регистрационный код.</returns>
		public string GenerateRfidRegistrationCode(int apartmentNumber)
		{
			if (apartmentNumber > ApartmentNumberMax || apartmentNumber < ApartmentNumberMin)
			{
				throw new ArgumentOutOfRangeExceptionWithRange("apartmentNumber", apartmentNumber, ApartmentNumberMin, ApartmentNumberMax);
			}
			string response = null;
			try
			{
				// Same two-step flow as GenerateDoorCode, but it uses RegCode=generate and reads
				// back RfidRegistrationCode.
				var httpRequest = string.Format("/cgi-bin/apartment_cgi?action=set&Number={0}&RegCode=generate", apartmentNumber);
				var webResponse = HttpSource.GetCameraResponse(httpRequest, conString, networkTimeouts, 0, null, new System.Threading.CancellationToken(), null, true);
				ThrowExceptionIfErrorRespose(conString, httpRequest, webResponse.BodyLinesStr, webResponse.ResponseCode);
				response = GetApartmentOptions(apartmentNumber).RfidRegistrationCode;
			}
			catch (System.Threading.ThreadAbortException)
			{
			}
			catch (Exception e)
			{
				throw new CameraParamsSetException(conString, "GenerateRfidRegistrationCode", e);
			}
			return response;
		}

		/// <summary>
		/// Очищает опции квартир в указанном диапазоне.
		/// </summary>
		/// <param name="firstNumber">Номер первой квартиры.</param>
		/// <param name="lastNumber">Номер последней квартиры.</param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// Ошибка возникает в случаях:
		/// - номер первой квартиры выходит за пределы допустимого диапазона;
		/// - номер последней квартиры выходит за пределы допустимого диапазона;
		/// - номер последней камеры меньше номера первой камеры.
		/// </exception>
		public void ClearApartmentOptions(int firstNumber, int lastNumber = -1)
		{
			// Only lastNumber is optional here; firstNumber is always sent.
			bool lastNumberSet = lastNumber >= 0;
			// The range check on firstNumber is skipped for negative values, so a negative
			// firstNumber goes into the query unchanged, e.g. -1 gives "FirstNumber=-1".
			if ((firstNumber > ApartmentNumberMax
				|| firstNumber < ApartmentNumberMin) && firstNumber >= 0)
			{
				throw new ArgumentOutOfRangeExceptionWithRange("firstNumber", firstNumber, ApartmentNumberMin, ApartmentNumberMax);
			}
			if ((lastNumber > ApartmentNumberMax || lastNumber < ApartmentNumberMin) && lastNumberSet)
			{
				throw new ArgumentOutOfRangeExceptionWithRange("lastNumber", lastNumber, ApartmentNumberMin, ApartmentNumberMax);
			}
			// Applies only when lastNumber is given. For example, first=20 and last=7 throws
			// ArgumentInvalidException before any request is sent.
			if (lastNumber < firstNumber && lastNumberSet)
			{
				throw new ArgumentInvalidException("lastNumber");
			}
			try
			{
				var httpRequest = string.Format("/cgi-bin/apartment_cgi?action=clear&FirstNumber={0}", firstNumber);
				if (lastNumberSet)
				{
					httpRequest += string.Format("&LastNumber={0}", lastNumber);
				}
				var webResponse = HttpSource.GetCameraResponse(httpRequest, conString, networkTimeouts, 0, null, new System.Threading.CancellationToken(), null, true);
				ThrowExceptionIfErrorRespose(conString, httpRequest, webResponse.BodyLinesStr, webResponse.ResponseCode);
			}
			catch (System.Threading.ThreadAbortException)
			{
			}
			catch (Exception e)
			{
				throw new CameraParamsSetException(conString, "ClearApartmentOptions", e);
			}
		}

        #region Parsers

		/// <summary>
		/// Разбирает ответ на запрос Get или PartialList.
		/// </summary>
		/// <param name="respBodyLines">Хэш-таблица, собранная из ответа камеры</param>
		private ApartmentOptions ParseGetOrPartialListResponse(Hashtable respBodyLines, string requestedNumberStr = "")
		{
			// Keys missing from the reply leave the matching ApartmentOptions members at their
			// defaults.
			var options = new ApartmentOptions();
			// requestedNumberStr is the entry index within a list reply. For example, "2" turns
			// the keys into "number2", "doorcode2", "regcodeactive2".
			string key = "number" + requestedNumberStr;
			if (respBodyLines.Contains(key))
			{
				options.Number = Convert.ToInt32(respBodyLines[key]);
			}
			key = "doorcode" + requestedNumberStr;
			if (respBodyLines.Contains(key))
			{
				var doorCode = respBodyLines[key].ToString();
				// "0" is the device's value for "no code", so it is not copied into DoorCode.
				if (doorCode != deviceCodeDefault)
				{
					options.DoorCode = doorCode;
				}
			}
			key = "doorcodeactive" + requestedNumberStr;
			if (respBodyLines.Contains(key))
			{
				// Only the exact value "on" gives true; any other value, including "On", gives
				// false.
				options.IsDoorCodeEnabled = respBodyLines[key].ToString() == "on";
			}
			key = "regcode" + requestedNumberStr;
			if (respBodyLines.Contains(key))
			{
				var regCode = respBodyLines[key].ToString();
				if (regCode != deviceCodeDefault)
				{
					options.RfidRegistrationCode = regCode;
				}
			}
			key = "regcodeactive" + requestedNumberStr;
			if (respBodyLines.Contains(key))
			{
				options.IsRfidRegistrationCodeEnabled = respBodyLines[key].ToString() == "on";
			}
			key = "blockcms" + requestedNumberStr;
			if (respBodyLines.Contains(key))
			{
				options.IsCMSCallBlocked = respBodyLines[key].ToString() == "on";
			}
			key = "phonesactive" + requestedNumberStr;
			if (respBodyLines.Contains(key))
			{
				options.IsPhonesEnabled = respBodyLines[key].ToString() == "on";
			}
			for (int i = 1; i <= phonesCount; i++)
			{
				// Phone keys put the suffix and an underscore before the slot number. For example,
				// slot 3 is "phone3" in a single reply and "phone2_3" for list entry 2.
				key = "phone" + (!string.IsNullOrEmpty(requestedNumberStr) ? requestedNumberStr + "_" : "") + i;
				if (respBodyLines.Contains(key))
				{
					// Phones are appended only for keys that are present, so the list has no gaps
					// and its indexes need not match the device slot numbers.
					options.Phones.Add(respBodyLines[key].ToString());
				}
			}
			return options;
		}

		/// <summary>
		/// Разбирает ответ на запрос List.
		/// </summary>
		/// <param name="respBodyLines">Хэш-таблица, собранная из ответа камеры</param>
		private List<ApartmentOptions> ParseListResponse(Hashtable respBodyLines)
		{
			// Delegates to the generic base overload with the "number" key prefix, plus a lambda
			// that parses one list entry by turning its index into the key suffix.
			return ParseListResponse<ApartmentOptions>(
				respBodyLines,
				"number",
				index => ParseGetOrPartialListResponse(respBodyLines, index.ToString()));
		}
		#endregion

        #region set

		/// <summary>
		/// Заполняет запрос на установку опций.
		/// </summary>
		/// <param name="options">Опции.</param>
		/// <param name="requestStr">Тело запроса.</param>
        private void FillSetRequest(ApartmentOptions options, ref string requestStr)
        {
            // Appends to the caller's string through ref, after "action=set".
            requestStr += string.Format("&Number={0}", options.Number);

            // A null, empty or "0" code is treated as "no code".
            bool doorCodeIsDefault = options.DoorCode == deviceCodeDefault || string.IsNullOrEmpty(options.DoorCode);
            requestStr += "&DoorCode=" + (doorCodeIsDefault ? deviceCodeDefault : options.DoorCode);
            // DoorCodeActive is forced to "off" when there is no code. For example, DoorCode null
            // with IsDoorCodeEnabled true sends "&DoorCode=0&DoorCodeActive=off".
            requestStr += "&DoorCodeActive=" + (options.IsDoorCodeEnabled && !doorCodeIsDefault ? "on" : "off");

            bool regCodeIsDefault = options.RfidRegistrationCode == deviceCodeDefault || string.IsNullOrEmpty(options.RfidRegistrationCode);
            requestStr += "&RegCode=" + (regCodeIsDefault ? deviceCodeDefault : options.RfidRegistrationCode);
            // Same rule as the door code: RegCodeActive is "on" only when the flag is set and a
            // real code is present.
            requestStr += "&RegCodeActive=" + (options.IsRfidRegistrationCodeEnabled && !regCodeIsDefault ? "on" : "off");
            requestStr += "&BlockCMS=" + (options.IsCMSCallBlocked ? "on" : "off");

            // At most five phones are sent; extra entries are dropped. When fewer are given, the
            // higher Phone parameters are simply left out of the request.
            int phonesToSet = Math.Min(phonesCount, options.Phones.Count);

            bool allPhonesEmpty = true;
            for (int phoneIndex = 0; phoneIndex < phonesToSet; phoneIndex++)
            {
                // Slots are numbered from 1. A null phone is sent as an empty value, and each
                // number is URI-escaped, e.g. "+7 1" becomes "%2B7%201".
                requestStr += string.Format("&Phone{0}={1}", phoneIndex + 1, Uri.EscapeDataString(options.Phones[phoneIndex] ?? string.Empty));
                // Whitespace-only numbers count as empty for the PhonesActive decision below.
                if (!string.IsNullOrEmpty(options.Phones[phoneIndex]) && !string.IsNullOrWhiteSpace(options.Phones[phoneIndex]))
                {
                    allPhonesEmpty = false;
                }
            }

            // PhonesActive is sent as "on" only if the flag is set and at least one sent phone is
            // non-blank. With no phones at all it is "off".
            requestStr += "&PhonesActive=" + (options.IsPhonesEnabled && !allPhonesEmpty ? "on" : "off");
        }
        #endregion
    }
}
