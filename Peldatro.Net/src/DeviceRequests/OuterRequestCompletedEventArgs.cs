using System;

namespace Peldatro.Net.DeviceRequests
{
	/// <summary>
	/// Event data carrying only the ID of the outer request that completed.
	/// </summary>
	public class OuterRequestCompletedEventArgs : EventArgs
	{
		/// <summary>
		/// ID внешнего HTTP запроса
		/// </summary>
		public int RequestID { get; private set; }

		/// <summary>
		/// Инициализирует экземпляр класса
		/// </summary>
		/// <param name="requestID">ID внешнего HTTP запроса</param>
		public OuterRequestCompletedEventArgs( int requestID )
		{
			RequestID = requestID;
		}
	}
}
