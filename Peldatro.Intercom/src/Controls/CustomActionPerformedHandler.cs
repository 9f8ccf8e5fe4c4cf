/*
 * Defines the custom actions (None, SaveInArchive) and a callback reporting one from a
 * RecordPanel.
 */
using System.Windows.Forms;

namespace Peldatro.Intercom.Controls
{
    public enum CustomAction
    {
        None,
        SaveInArchive
    }

    public delegate void CustomActionPerformedHandler(RecordPanel sender, CustomAction action);
}
