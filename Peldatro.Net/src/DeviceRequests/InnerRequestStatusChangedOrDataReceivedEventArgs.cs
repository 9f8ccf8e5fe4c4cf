using System;
using System.Text;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.Net.DeviceRequests
{
	/// <summary>
	/// Event data for one inner request; which members are meaningful depends on Status, fixed by
	/// the constructor used.
	/// </summary>
	public class InnerRequestStatusChangedOrDataReceivedEventArgs : EventArgs
	{
		/// <summary>
		/// ID внутреннего HTTP запроса
		/// </summary>
		public int RequestID { get; private set; }
		/// <summary>
		/// новый статус
		/// </summary>
		public InnerRequestStatus Status { get; private set; }
		/// <summary>
		/// причина завершения работы - только для статуса <see cref="InnerRequestStatus.Completed"/>
		/// </summary>
		public RequestCompletionStatus CompletionStatus { get; private set; }
		/// <summary>
		/// ошибка, вызвавшая аварийное завершение - только для статуса <see cref="InnerRequestStatus.Completed"/> и причины <see cref="RequestCompletionStatus.Error"/>
		/// </summary>
		public Exception Error { get; private set; }
		/// <summary>
		/// данные, ответ устройства на HTTP запрос - часть данных - только для статуса <see cref="InnerRequestStatus.DataReceived"/>
		/// </summary>
		public Object Data { get; private set; }
		/// <summary>
		/// помечает поток для возобновления обмена данными с потоком, инициировавшим создание запроса при <see cref="Status"/> = <see cref="InnerRequestStatus.DataReceived"/> и при разблокировании следующей части данных;
		/// если Cancel = true, то операция обмена с устройством будет прервана
		/// </summary>
		public bool Cancel
		{
			get
			{
				return cancel;
			}
			set
			{
				// Only DataReceived events can be cancelled; setting Cancel for Started or
				// Completed throws, even when setting false.
				if ( Status != InnerRequestStatus.DataReceived )
					throw new EventCannotBeCancelledException();

				cancel = value;
			}
		}
		private bool cancel;

		public override string ToString()
		{
			var result = new StringBuilder();
			// Yields e.g. "Status=Completed, CompletionStatus=Error, Error=System.IO.IOException";
			// only the error type is written, not its message.
			result.AppendFormat( "{0}={1}", ExtensionMethods.NameOf( () => Status ), Status );
			if ( Status == InnerRequestStatus.Completed )
			{
				result.AppendFormat( ", {0}={1}", ExtensionMethods.NameOf( () => CompletionStatus ), CompletionStatus );
				// Error may be null even with CompletionStatus Error, since the constructor does
				// not require it.
				if ( CompletionStatus == RequestCompletionStatus.Error && Error != null )
					result.AppendFormat( ", {0}={1}", ExtensionMethods.NameOf( () => Error ), Error.GetType() );
			}
			return result.ToString();
		}

		/// <summary>
		/// Инициализирует экземпляр класса для статуса <see cref="InnerRequestStatus.Started"/>
		/// </summary>
		/// <param name="requestID">ID внутреннего HTTP запроса</param>
		public InnerRequestStatusChangedOrDataReceivedEventArgs( int requestID )
		{
			RequestID = requestID;
			Status = InnerRequestStatus.Started;
		}
		/// <summary>
		/// Инициализирует экземпляр класса для статуса <see cref="InnerRequestStatus.Completed"/>
		/// </summary>
		/// <param name="requestID">ID внутреннего HTTP запроса</param>
		/// <param name="completionStatus">причина окончания обмена с устройством</param>
		/// <param name="error">ошибка, вызвавшая аварийное завершение</param>
		public InnerRequestStatusChangedOrDataReceivedEventArgs( int requestID, RequestCompletionStatus completionStatus, Exception error = null )
		{
			// An error is accepted only together with the Error completion status; any other
			// status paired with an error throws.
			if ( error != null && completionStatus != RequestCompletionStatus.Error )
				throw new ArgumentInvalidException( ExtensionMethods.NameOf( () => error ) );

			RequestID = requestID;
			Status = InnerRequestStatus.Completed;
			CompletionStatus = completionStatus;
			Error = error;
		}
		/// <summary>
		/// Инициализирует экземпляр класса для статуса <see cref="InnerRequestStatus.DataReceived"/>
		/// </summary>
		/// <param name="requestID">ID внутреннего HTTP запроса</param>
		/// <param name="data">данные, ответ устройства на HTTP запрос - часть данных</param>
		public InnerRequestStatusChangedOrDataReceivedEventArgs( int requestID, Object data )
		{
			RequestID = requestID;
			Status = InnerRequestStatus.DataReceived;
			Data = data;
		}
	}
}
