/*
 * A Windows Forms base for device settings dialogs that asks outside code to save settings through
 * the SaveSettingsNeeded event and returns whether that request was accepted.
 */
using System;
using System.Collections.Generic;

namespace Peldatro.Camera
{
public class BaseDeviceSettingsForm : System.Windows.Forms.Form, ISettingsChangedNotifier
{
    public event EventHandler<SaveSettingsNeededArgs> SaveSettingsNeeded;

    public bool ReadOnly { get; set; }
    public List<IAMCamera> DeviceChannels { get; set; }

    protected bool OnSaveSettingsNeeded(object settings, SettingsCategory category, 
        List<IAMCamera> cams = null, SaveSettingsFinishCallBack saveFinishCallback = null)
    {
        // Copying the event to a local first keeps a handler removed between the null check and
        // the call from causing a null invocation; with no subscriber, or if a handler throws, the
        // result is false.
        var settingsNeeded = SaveSettingsNeeded;
        if(settingsNeeded == null)
            return false;
        try
        {
            var args = new SaveSettingsNeededArgs(settings, category, cams, saveFinishCallback);
            settingsNeeded(this, args);
            return args.IsRequestAccepted;
        }
        catch
        {
            return false;
        }
    }

}
}
