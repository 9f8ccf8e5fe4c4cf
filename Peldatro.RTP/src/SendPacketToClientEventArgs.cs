/*
 * Event data raised before an RTP packet goes to a client, carrying the bytes the packet is built
 * from; the array is stored as given, not copied.
 */
using System;

namespace Peldatro.RTP
{
  /// <summary>
  /// Событие, инициируемое перед отправкой RTP пакета клинту.
  /// </summary>
  public class SendPacketToClientEventArgs : EventArgs
  {
    /// <summary>
    /// Данные, из которых сформирован RTP пакет.
    /// </summary>
    public byte[] PacketContent { get; }

    public SendPacketToClientEventArgs(byte[] packetContent)
    {
      PacketContent = packetContent;
    }
  }
}
