/*
 * Event data that carries the exception thrown while an RTP packet was being sent to a client. The
 * exception is read-only once the object is constructed.
 */
using System;

namespace Peldatro.RTP
{
  /// <summary>
  /// Ошибка отправки в клиенту пакета.
  /// </summary>
  public class SendPacketToClientErrorEventArgs : EventArgs
  {
    /// <summary>
    /// Исключение, сгенерированное при попытке отправить RTP пакет клиенту.
    /// </summary>
    public Exception Exception { get; }

    public SendPacketToClientErrorEventArgs(Exception exception)
    {
      Exception = exception;
    }
  }
}
