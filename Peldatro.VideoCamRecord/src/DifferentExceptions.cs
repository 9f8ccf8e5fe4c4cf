using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.VideoCamRecord {
	#region Disk Recorder's specific
	/// <summary>
	/// Предел минимального свободного места на диске, после которого перестает производиться запись.
	/// </summary>
	[Serializable]
	public class DiskFreeSpaceCrashLimitIsReachedException : DifferentPublishException {
		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="DiskFreeSpaceCrashLimitIsReachedException"/> указанным путем к архиву.
		/// </summary>
		/// <param name="archivePath">Путь к архиву.</param>
		public DiskFreeSpaceCrashLimitIsReachedException(string archivePath)
			: base(String.Format(ErrorMessages.DiskFreeSpaceCrashLimitIsReached, archivePath)) {
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="DiskFreeSpaceCrashLimitIsReachedException"/> указанным контекстом сериализации и потоком, содержащим сериализованные данные.
		/// </summary>
		/// <param name="info">Объект, содержащий сериализованные данные объекта, выдающего исключение.</param>
		/// <param name="context">Контекст сериализации.</param>
		protected DiskFreeSpaceCrashLimitIsReachedException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}
	}
	#endregion

	#region Frame Buffer's Specific
	/// <summary>
	/// Исключение, бросаемое если не удается добавить данные в буфер.
	/// </summary>
	[Serializable]
	public class RecorderNotRegisteredInFrameBufferException : DifferentPublishException {
		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="RecorderNotRegisteredInFrameBufferException"/>.
		/// </summary>
		/// <param name="recorderId">Id записывающего устройства.</param>
		/// <param name="sourceId">Id источника.</param>
		public RecorderNotRegisteredInFrameBufferException(object recorderId, object sourceId)
			: base(String.Format(ErrorMessages.RecorderNotRegisteredInFrameBufferException, recorderId, sourceId)) {
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="RecorderNotRegisteredInFrameBufferException"/> указанным контекстом сериализации и потоком, содержащим сериализованные данные.
		/// </summary>
		/// <param name="info">Объект, содержащий сериализованные данные объекта, выдающего исключение.</param>
		/// <param name="context">Контекст сериализации.</param>
		protected RecorderNotRegisteredInFrameBufferException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}
	}

	/// <summary>
	/// Исключение, бросаемое если буфер достиг критического размера.
	/// </summary>
	[Serializable]
	public class OutOfFrameBufferException : DifferentPublishException {
		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="OutOfFrameBufferException"/>.
		/// </summary>
		/// <param name="sourceId">Id источника.</param>
		public OutOfFrameBufferException(object sourceId)
			: base(String.Format(ErrorMessages.OutOfFrameBufferException, sourceId)) {
			// Only this exception in the file sets its own publish variant; the other two keep
			// whatever the base class gives them. It is set after the base constructor has run, so
			// it replaces any value set there. The deserialization constructor below does not set
			// it itself.
			publishVariant = PublishVariants.Max;
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="OutOfFrameBufferException"/> указанным контекстом сериализации и потоком, содержащим сериализованные данные.
		/// </summary>
		/// <param name="info">Объект, содержащий сериализованные данные объекта, выдающего исключение.</param>
		/// <param name="context">Контекст сериализации.</param>
		protected OutOfFrameBufferException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}
	}
	#endregion
}
