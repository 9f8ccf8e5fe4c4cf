using System;

using log4net;

using Peldatro.Log4net.Extensions;


namespace Peldatro.Net.DeviceRequests
{
    /// <summary>
    /// Запрос, выполняемый к устройству по протоколу HTTP.
    /// Накапливает строки ответа и передаёт их единым блоком при успешном завершении внутреннего запроса.
    /// </summary>
    public class FullHttpDeviceRequest : HttpDeviceRequest
    {
        /// <summary>
        /// Обработчик изменения состояния внутреннего запроса и ответа на внутренний запрос.
        /// </summary>
        /// <param name="state">Состояние внутреннего запроса.</param>
        /// <param name="e">Данные события.</param>
        protected override void OnInnerRequestStatusChangedOrDataReceived(DeviceRequestState state, RequestEventArgs e)
        {
            if (e is InnerRequestStatusChangedEventArgs) InnerRequestStatusChangedEventHandler((FullHttpDeviceRequestState)state, (InnerRequestStatusChangedEventArgs)e);
            else DataReceivedEventHandler((FullHttpDeviceRequestState)state, (DataReceivedEventArgs)e);
        }

        private void InnerRequestStatusChangedEventHandler(FullHttpDeviceRequestState state, InnerRequestStatusChangedEventArgs e)
        {
            try
            {
                // Уведомление о начале завершения откладывается до передачи накопленного блока данных.
                if (e.Status == InnerRequestStatus.Completing)
                {
                    state.CompletingStatusEventWasDelayed = true;
                    return;
                }

                // Если внутренний запрос завершается - обработать оставшийся блок и очистить буфер.
                if (e.Status == InnerRequestStatus.Completed)
                {
                    if (e.CompletionStatus == RequestCompletionStatus.Success && state.Lines.Count > 0)
                    {
                        if (log.IsTraceEnabled) log.TraceFormat(LogMessages.DReq_ReceivedDataBlock, GetLogPrefix(e.RequestID), string.Join("\n", state.Lines));
                        base.OnInnerRequestStatusChangedOrDataReceived(state, new DataReceivedEventArgs(e.RequestID, state.Lines));
                    }
                    state.Lines.Clear(); // Буфер очищается при любом статусе завершения.
                }
            }
            finally
            {
                // При завершении внутреннего запроса - передаём отложенное уведомление о начале завершения.
                if (e.Status == InnerRequestStatus.Completed)
                {
                    // Если уведомление о начале завершения было отложено - делаем это.
                    if (state.CompletingStatusEventWasDelayed)
                    {
                        base.OnInnerRequestStatusChangedOrDataReceived(state, new InnerRequestStatusChangedEventArgs(e.RequestID, InnerRequestStatus.Completing));
                        state.CompletingStatusEventWasDelayed = false;
                    }
                }

                // Все статусы, кроме отложенного Completing, пересылаем дальше.
                if (e.Status != InnerRequestStatus.Completing) base.OnInnerRequestStatusChangedOrDataReceived(state, e);
            }
        }
        private void DataReceivedEventHandler(FullHttpDeviceRequestState state, DataReceivedEventArgs e)
        {
            state.Lines.Add((string)e.Data);
        }


        protected override DeviceRequestState CreateRequestState(int requestID)
        {
            return new FullHttpDeviceRequestState(requestID);
        }



        /// <summary>
        /// Создаёт экземпляр <see cref="FullHttpDeviceRequest"/>.
        /// </summary>
        /// <param name="uri">URI.</param>
        /// <param name="requestParams">Настройки создания запроса.</param>
        public FullHttpDeviceRequest(Uri uri, HttpDeviceRequestParams requestParams) : base(uri, requestParams) { }

        /// <summary>
        /// Возвращает разделяемый объект запроса, выполняемого к устройству по протоколу HTTP для указанного URI.
        /// </summary>
        /// <param name="uri">URI.</param>
        /// <param name="requestParams">Настройки создания запроса.</param>
        /// <returns>Либо новый объект <see cref="FullHttpDeviceRequest"/>, либо ранее созданный с такими же параметрами.</returns>
        public static FullHttpDeviceRequest GetShared(Uri uri, HttpDeviceRequestParams requestParams)
        {
            if (uri == null) throw new ArgumentNullException(nameof(uri));
            if (requestParams == null) throw new ArgumentNullException(nameof(requestParams));

            string sharedKey = string.Format("{0}, {1}, {2}", typeof(FullHttpDeviceRequest).Name, requestParams, uri);
            return (FullHttpDeviceRequest)GetShared(sharedKey, () => new FullHttpDeviceRequest(uri, requestParams));
        }
    }
}
