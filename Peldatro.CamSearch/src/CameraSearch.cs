/*
 * Declares the delegate signatures used to report cameras added to a camera group and to announce
 * that a search has started.
 */
using System.Collections.Generic;
using Peldatro.Camera;
using Peldatro.CamManager;
using Peldatro.ApplicationEnviroment;
using VisualComponents;
using VideoSource;
using System.Windows.Forms;

namespace Peldatro.CamSearch
{
    public delegate void CameraAddToGroupHandler(CameraGroup group, List<IAMCamera> addedCameras);
    public delegate void SearchStarted(List<IAMCamera> FindedCameras, List<IAMCamera> UsedCameras, uint TimeOut);
}
