using Peldatro.Camera;

namespace Peldatro.BSeries.SDK
{
	/// <summary>
	/// Запись потока камеры: кадры пишутся в файл в порядке поступления, в контейнер, заданный у записываемого файла.
	/// </summary>
	public class RecorderNotSync : WebSourceView.Recorder
	{
		public RecorderNotSync(IAMCamera camera, bool isNewAlignmentMethodFrameRate = false) : base(camera, isNewAlignmentMethodFrameRate)
		{
			streamInfo = camera.StreamInfo;
		}

		protected override void SpecificInitWrittenFile(WrittenFile writtenFile)
		{
			base.SpecificInitWrittenFile(writtenFile, writtenFile.containerFormat);
		}
	}
}
