/*
 * Names the default monitor resolution and the standard and wide template defaults.
 */
namespace Peldatro.ViewManager {
	internal abstract class ViewManagerConst {
		public const string MonitorDefaultResolution = "1280x1024";
		public const string DefaultTemplateName = "VT2x2";
		public const string DefaultWideTemplateName = "VT3x2Wide";
	}
}
