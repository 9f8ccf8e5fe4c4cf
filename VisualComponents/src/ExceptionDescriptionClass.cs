using System;
using System.Runtime.Serialization;

using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.DifferentPublishExceptions;
namespace VisualComponents
{
	/// <summary>
	/// Описывает исключение, возникшее при попытке выполнения 
	/// операции Drag-And-Drop для элемента, который его не поддерживает 
	/// (например, является группой страниц)
	/// </summary>
	[Serializable()] 
	public class DragAndDropProcessingException : BaseApplicationException
		{
		/// <summary>
		/// The element name replaces {0} in the localized message.
		/// </summary>
		public DragAndDropProcessingException(string elementName)
			: base(String.Format(ErrorMessages.DragAndDropProcessingException, elementName))
			{
			}

		public DragAndDropProcessingException(string elementName, Exception inner)
			: base(String.Format(ErrorMessages.DragAndDropProcessingException, elementName), inner)
			{
			}

		/// <summary>
		/// Needed so the [Serializable] exception can be deserialized.
		/// </summary>
		protected DragAndDropProcessingException(
			SerializationInfo info,
			StreamingContext context) : base(info,context) {}
		}

	/// <summary>
	/// Описывает исключение, возникшее при попытке применить настройки обработки кадра
	/// </summary>
	[Serializable()]
	public class ScaleSettingsUpdateException : DifferentPublishException
		{
		public ScaleSettingsUpdateException()
			: base(ErrorMessages.ScaleSettingsUpdateException)
			{
			// These scale errors always request PublishVariants.ShowMessageBox, with or without an
			// inner exception.
			publishVariant = PublishVariants.ShowMessageBox;
			}
	
		public ScaleSettingsUpdateException(Exception inner)
			: base(ErrorMessages.ScaleSettingsUpdateException, inner)
			{
			// Set after the base constructor, so it overrides any variant chosen there.
			publishVariant = PublishVariants.ShowMessageBox;
			}

		protected ScaleSettingsUpdateException(
			SerializationInfo info,
			StreamingContext context) : base(info, context)
		{
		}
		}

	/// <summary>
	/// Описывает исключение, возникшее при попытке вычисления масштаба для кадра.
	/// </summary>
	[Serializable()]
	public class ScaleValueCalculateException : DifferentPublishException
		{
		public ScaleValueCalculateException()
			: base(ErrorMessages.ScaleValueCalculateException)
			{
			publishVariant = PublishVariants.ShowMessageBox;
			}
	
		public ScaleValueCalculateException(Exception inner)
			: base(ErrorMessages.ScaleValueCalculateException, inner)
			{
			publishVariant = PublishVariants.ShowMessageBox;
			}

		protected ScaleValueCalculateException(
			SerializationInfo info,
			StreamingContext context) : base(info, context)
		{
		}
		}

	/// <summary>
	/// Описывает исключение, возникшее при попытке задать значение масштаба для кадра.
	/// </summary>
	[Serializable()]
	public class ScaleValueSetException : DifferentPublishException
		{
		public ScaleValueSetException()
			: base(ErrorMessages.ScaleValueSetException)
			{
			publishVariant = PublishVariants.ShowMessageBox;
			}
	
		public ScaleValueSetException(Exception inner)
			: base(ErrorMessages.ScaleValueSetException, inner)
			{
			publishVariant = PublishVariants.ShowMessageBox;
			}

		protected ScaleValueSetException(
			SerializationInfo info,
			StreamingContext context) : base(info, context)
		{
		}
		}

	/// <summary>
	/// Класс-исключение, описывающий ошибку
	/// преобразования строки для задания IP адреса.
	/// </summary>
	[Serializable()]
	public class IPFormatException : BaseApplicationException
		{
		/// <summary>
		/// The rejected text replaces {0} in the localized message.
		/// </summary>
		public IPFormatException(string text)
			: base(String.Format(ErrorMessages.IPFormatException, text))
			{
			}

		public IPFormatException(string text, Exception inner)
			: base(String.Format(ErrorMessages.IPFormatException, text), inner)
			{
			}

		protected IPFormatException(
			SerializationInfo info,
			StreamingContext context) : base(info,context) {}
	}

	/// <summary>
	/// Класс-исключение, описывающий ошибку запуска сервиса.
	/// </summary>
	[Serializable()]
	public class LaunchServiceException : DifferentPublishException
		{
		/// <param name="serviceName">Название сервиса.</param>
		public LaunchServiceException(string serviceName, PublishVariants publish = PublishVariants.Default)
			: base(string.Format(ErrorMessages.LaunchServiceException))
			{
			// The caller chooses how the error is published. The default is
			// PublishVariants.Default.
			this.publishVariant = publish;
			}

		/// <param name="serviceName">Название сервиса.</param>
		/// <param name="innerException">Внутреннее исключение.</param>
		public LaunchServiceException(string serviceName, Exception innerException, PublishVariants publish = PublishVariants.Default)
			: base(string.Format(ErrorMessages.LaunchServiceException, serviceName), innerException)
			{
			// Same rule as the constructor without an inner exception. Here serviceName is passed
			// to the message format.
			this.publishVariant = publish;
			}

		/// <summary>
		/// Needed so the [Serializable] exception can be deserialized.
		/// </summary>
		protected LaunchServiceException(
			SerializationInfo info,
			StreamingContext context) : base(info,context) {}
	}

	/// <summary>
	/// Класс-исключение, описывающий ошибку
	/// как не может запустится мейл клиент.
	/// </summary>
	[Serializable()]
	public class StartMailClientException : BaseApplicationException
		{
		/// <summary>
		/// The only public constructor, so an inner exception must be supplied.
		/// </summary>
		public StartMailClientException(Exception inner) : base	(ErrorMessages.StartMailClientException, inner) {}

		protected StartMailClientException(
			SerializationInfo info,
			StreamingContext context) : base(info,context) {}
		}
}
