namespace Peldatro.FilePlayerEx
{
	/// <summary>
	/// Класс контроля декодирования и отображения видео-кадров.
	/// </summary>
	public class DecodingControl : OperationStatistic
	{
		/// <summary>
		/// Общее количество видео-кадров, отмененных при обработке списка декодированных видео-кадров.
		/// </summary>
		public int decodedVideoFrameRemoveTotal;

		/// <summary>
		/// Очистка данных по используемым ранее параметрам обработки видео-кадров.
		/// </summary>
		public override void Reset()
		{
			base.Reset();

			// Zeroed together with the base statistics. lastDecodedVideoFrame is kept as it was.
			decodedVideoFrameRemoveTotal = 0;
		}

		/// <summary>
		/// Описание последнего декодированного видео-кадра.
		/// </summary>
		public DecodedFrameDescription lastDecodedVideoFrame = new DecodedFrameDescription();
	}
}
