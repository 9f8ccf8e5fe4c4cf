using System.Threading;
using System.Threading.Tasks;

namespace Peldatro.Net
{
    public interface IClientSender : ICheckDisposable
    {
        /// <summary>
        /// Отправляет получателю данные длины <paramref name="contentLength"/> из буфера <paramref name="buffer"/>. Если <paramref name="contentLength"/> равен -1, отправляется буфер целиком.
        /// </summary>
        /// <param name="buffer">Буфер с данными.</param>
        /// <param name="contentLength">Длина отправляемых данных.</param>
        void SendFromBuffer(byte[] buffer, int contentLength = -1);

        /// <summary>
        /// Отправляет объект получателю.
        /// </summary>
        void Send<T>(T value) where T : IBufferObject;

        /// <summary>
        /// Асинхронно отправляет получателю данные длины <paramref name="contentLength"/> из буфера <paramref name="buffer"/>. Если <paramref name="contentLength"/> равен -1, отправляется буфер целиком.
        /// </summary>
        /// <param name="buffer">Буфер с данными.</param>
        /// <param name="contentLength">Длина отправляемых данных.</param>
        /// <param name="cancelToken">Токен отмены.</param>
        Task SendFromBufferAsync(byte[] buffer, int contentLength = -1, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Асинхронно отправляет объект получателю.
        /// </summary>
        Task SendAsync<T>(T value, CancellationToken cancelToken = default(CancellationToken)) where T : IBufferObject;



        /// <summary>
        /// Указывает, было ли потеряно соединение.
        /// </summary>
        bool IsConnectionLost { get; set; }
    }
}
