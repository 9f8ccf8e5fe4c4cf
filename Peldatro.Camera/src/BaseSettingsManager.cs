/*
 * Shared base for camera settings managers. It holds the required non-null camera and prints it as
 * "TypeName(conString=..., CamModel=...)".
 */
using System;
using System.Text;

namespace Peldatro.Camera
{
    public abstract class BaseSettingsManager
    {
        protected IAMCamera camera;

        protected BaseSettingsManager(IAMCamera camera)
        {
            this.camera = camera ?? throw new ArgumentNullException(nameof(camera));
        }

        public override string ToString()
        {
            var result = new StringBuilder();

            // Uses the runtime type, so each derived manager prints its own class name.
            result.AppendFormat("{0}(", GetType().Name);

            result.AppendFormat("{0}={1}", nameof(camera.conString), camera.conString.ToString());
            result.AppendFormat(", {0}={1}", nameof(camera.CamModel), camera.CamModel);

            result.Append(")");

            return result.ToString();
        }
    }
}
