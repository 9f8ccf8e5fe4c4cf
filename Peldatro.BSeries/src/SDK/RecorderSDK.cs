using Peldatro.WebSourceView;
using Peldatro.Camera;

namespace Peldatro.BSeries.SDK
{
	/// <summary>
	/// Управление видеозаписью с записью в кольцевом формате
	/// </summary>
	public class RecorderSDK : RecorderNotSync
	{
		public RecorderSDK(IAMCamera camera, bool isNewAlignmentMethodFrameRate = false) : base(camera, isNewAlignmentMethodFrameRate) { }
		
		protected override void SpecificInitWrittenFile(WrittenFile writtenFile)
		{
			audioVideoParameters = this.camera.StreamInfo.GetStreamParameters();
			
			base.SpecificInitWrittenFile(writtenFile); // оставь эту строку последней - после неё уже не изменяем значения в writtenFile
		}
	}
}
