/*
 * Exception for a failed search of remote storage over a time range. It reports the camera ip and
 * the time bounds as minute-precision text and is tagged LogError. Two forms report both a span
 * and an interval; the third reports only the interval and always carries a cause.
 */
using System;
using VideoSource;
using Peldatro.DifferentPublishExceptions;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение, возникающее в случае ошибки при поиске файлов на удаленном хранилище
	/// </summary>
	[Serializable()]
	public class RemoteFileSearchException : DifferentPublishException
	{
		/// <summary>
		/// Each bound is rendered with the custom pattern dd.MM.yyyy HH:mm: two-digit day and
		/// month, four-digit year, 24-hour clock, with seconds dropped, so bounds that differ only
		/// in seconds print alike. The slots are ip, span low, span high, interval low and interval
		/// high.
		/// </summary>
		public RemoteFileSearchException(ConString conParams, TimeSpanBound span, TimeSpanBound interval) : base(
			string.Format(ErrorMessages.RemoteFileSearchException, conParams.ip, span.lowBound.ToString("dd.MM.yyyy HH:mm"),
          span.highBound.ToString("dd.MM.yyyy HH:mm"), interval.lowBound.ToString("dd.MM.yyyy HH:mm"), interval.highBound.ToString("dd.MM.yyyy HH:mm")))
        {
            this.publishVariant = PublishVariants.LogError;
        }

		/// <summary>
		/// Produces the same five-argument message as the overload above, with the cause attached.
		/// </summary>
		public RemoteFileSearchException(ConString conParams, TimeSpanBound span, TimeSpanBound interval, Exception inner) : base(
			string.Format(ErrorMessages.RemoteFileSearchException, conParams.ip, span.lowBound.ToString("dd.MM.yyyy HH:mm"),
			  span.highBound.ToString("dd.MM.yyyy HH:mm"), interval.lowBound.ToString("dd.MM.yyyy HH:mm"), interval.highBound.ToString("dd.MM.yyyy HH:mm")), inner)
        {
            this.publishVariant = PublishVariants.LogError;
        }

        /// <summary>
        /// Without a span, the NoSpan template gets three arguments: the ip, the interval low bound
        /// and the interval high bound, each in the same minute-precision pattern.
        /// </summary>
        public RemoteFileSearchException(ConString conParams, TimeSpanBound interval, Exception inner) : base(
			string.Format(ErrorMessages.RemoteFileSearchExceptionNoSpan, conParams.ip, interval.lowBound.ToString("dd.MM.yyyy HH:mm"), interval.highBound.ToString("dd.MM.yyyy HH:mm")), inner)
        {
            this.publishVariant = PublishVariants.LogError;
        }

		protected RemoteFileSearchException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
