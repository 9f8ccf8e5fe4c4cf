/*
 * Identifies a TFR device by logging in and reading its system configuration to obtain the model
 * name. CheckDeviceType runs the login check, then the system-parameter request, and returns
 * SysModel when it is present, letting any failure propagate. TryGetDeviceType wraps it and
 * returns false on any exception or an empty model.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.DifferentPublishExceptions;

using VideoSource;
using Peldatro.Camera;
using Peldatro.BSeries.TFR.Requests;

namespace Peldatro.BSeries.TFR
{
    public static class TFRQualifier
    {
        /// <summary>
        /// One default timeout set is shared by all checks.
        /// </summary>
        static INetworkTimeoutAggregator networkTimeouts = NetworkTimeoutAggregator.Default;

        /// <summary>
        /// Проверка типа устройства
        /// </summary>
        /// <param name="conStr">Подключение к камере</param>
        public static void CheckDeviceType(ConString conStr, out string model)
        {
            model = string.Empty;

            var loginTFRRequest = new LoginTFRRequest(conStr, TFRQualifier.networkTimeouts);
            loginTFRRequest.CheckLogin();

            var sysParamTFRRequest = new SysParamTFRRequest(conStr, networkTimeouts);
            var sysParamCamera = sysParamTFRRequest.GetSysConfig();

            // The cast throws InvalidCastException if the configuration is of another type. A null
            // configuration passes and leaves model empty.
            BSeriesSystemOptions tfrSysParam = (BSeriesSystemOptions)sysParamCamera;
 
            if (tfrSysParam != null && tfrSysParam.SysModel != string.Empty)
            {
                model = tfrSysParam.SysModel;                
            }
        }

        /// <summary>
        /// Проверка типа устройства. Возвращает статус проверки
        /// </summary>
        /// <param name="conStr">Подключение к камере</param>
        /// <param name="model">Модель получаемая со стройства</param>
        /// <returns>Статус проверки типа устройства</returns>
        public static bool TryGetDeviceType(ConString conStr, out string model)
        {
            model = string.Empty;
            try
            {
                TFRQualifier.CheckDeviceType(conStr, out model);
                // An empty model counts as failure even when no exception was thrown.
                if (string.IsNullOrEmpty(model))
                {
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
