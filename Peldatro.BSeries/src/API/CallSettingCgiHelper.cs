/*
 * Sends one-shot commands to the camera's callsetting_cgi endpoint: PickUp, ShortCirquit, opening
 * the lock, adding to the concierge, calling an apartment and sending an SOS call. Every method
 * builds a fixed GET path, and only UserCall adds a parameter. Each sends the path with the base
 * class's connection string and timeout aggregator. ThrowExceptionIfErrorRespose turns an error
 * response into an exception, and no response data is read back. All failures other than
 * ThreadAbortException are rewrapped as CameraParamsSetException carrying the method name.
 */
using System;
using System.Threading;
using Peldatro.Camera;
using Peldatro.WebSourceView;
using VideoSource;

namespace Peldatro.BSeries.API
{
    /// <summary>
    /// Клиент callsetting_cgi (Разговоры)
    /// </summary>
    class CallSettingCgiHelper : BaseCgiHelper
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="conString"Строка подключения к камере></param>
        /// <param name="networkTimeouts">Аггрегатор сетевых таймаутов</param>
        public CallSettingCgiHelper(ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(conString, networkTimeouts) { }

        /// <summary>
        /// Взять трубку с помощью БВП
        /// </summary>
        public void PickUp()
        {
            try
            {
                var requestStr = "/cgi-bin/callsetting_cgi?action=pickup";
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                // Success here means only that no error was detected; the body content is not
                // inspected.
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsSetException(conString, "PickUp", e);
            }
        }

        /// <summary>
        /// Положить трубку с помощью БВП
        /// </summary>
        public void ShortCirquit()
        {
            try
            {
                var requestStr = "/cgi-bin/callsetting_cgi?action=shortcirquit";
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                // Same pattern as PickUp, differing only in the action value shortcirquit.
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsSetException(conString, "ShortCirquit", e);
            }
        }

        /// <summary>
        /// Открыть замок
        /// </summary>
        public void OpenLock()
        {
            try
            {
                // The action sent is opendoor, even though the method is named OpenLock.
                var requestStr = "/cgi-bin/callsetting_cgi?action=opendoor";
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsSetException(conString, "OpenLock", e);
            }
        }

        /// <summary>
        /// Добавить в консьерж
        /// </summary>
        public void AddToConcierge()
        {
            try
            {
                var requestStr = "/cgi-bin/callsetting_cgi?action=addtoconcierge";
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsSetException(conString, "AddToConcierge", e);
            }
        }

        /// <summary>
        /// Отправить звонок на квартиру
        /// </summary>
        public void UserCall(int aparmentNum)
        {
            try
            {
                // The number is formatted as-is, so any int is sent, including negatives. Example:
                // 25 gives action=usercall&ApartmentNumber=25.
                var requestStr = string.Format("/cgi-bin/callsetting_cgi?action=usercall&ApartmentNumber={0}", aparmentNum);
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsSetException(conString, "UserCall", e);
            }
        }

        /// <summary>
        /// Отправить тревожный вызов
        /// </summary>
        public void DoSosCall()
        {
            try
            {
                // Carries no apartment or other parameter; only the action value sosapartment is
                // sent.
                var requestStr = "/cgi-bin/callsetting_cgi?action=sosapartment";
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsSetException(conString, "DoSosCall", e);
            }
        }
    }
}
