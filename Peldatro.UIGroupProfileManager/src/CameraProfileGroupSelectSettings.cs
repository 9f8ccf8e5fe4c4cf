/*
 * Holds the name, model, group label and device profiles picked for one camera; fields are set by
 * object initializer or all at once through the four-argument constructor.
 */
namespace Peldatro.UIGroupProfileManager
{
    using Peldatro.Camera;

    public class CameraProfileGroupSelectSettings
    {
        public string Name { get; set; }
        public string Model { get; set; }
        /// <summary>
        /// Starts as an empty string so a default-built instance never has a null Group.
        /// </summary>
        public string Group { get; set; } = "";
        public DeviceProfiles Profiles { get; set; }

        public CameraProfileGroupSelectSettings()
        {

        }

        public CameraProfileGroupSelectSettings(string name, string model, string group, DeviceProfiles profiles) : this()
        {
            Name = name;
            Model = model;
            Group = group;
            Profiles = profiles;
        }
    }
}
