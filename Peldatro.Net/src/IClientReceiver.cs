namespace Peldatro.Net
{
    public interface IClientReceiver : ICheckDisposable
    {
        /// <summary>
        /// Читает данные указанной длины в буфер.
        /// </summary>
        /// <param name="contentLength">Длина содержимого.</param>
        QueryBufferState ReadInBuffer(int contentLength);

        /// <summary>
        /// Читает объект от отправителя.
        /// </summary>
        T Read<T>() where T : IBufferObject, new();

        /// <summary>
        /// Указывает, было ли потеряно соединение.
        /// </summary>
        bool IsConnectionLost { get; set; }



        /// <summary>
        /// Запустить асинхронное прослушивание.
        /// </summary>
        void StartAsyncRead<T>(bool withError = false) where T : IBufferObject, new();

        /// <summary>
        /// Вызывается при каждом получении данных от отправителя, если запущено асинхронное прослушивание сообщений.
        /// </summary>
        event RequestReceivedEventHandler<IBufferObject> AsyncRequestReceived;

        /// <summary>
        /// Возникает при ошибках приёма.
        /// </summary>
        event ExceptionReceivedEventHandler ReceiverErrorReceived;
    }
}
