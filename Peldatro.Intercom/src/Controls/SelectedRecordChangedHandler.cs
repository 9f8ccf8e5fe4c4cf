/*
 * Defines a callback receiving the selected record plus delete and start-playing flags.
 */
using Peldatro.Intercom.Recording;

namespace Peldatro.Intercom.Controls
{
    public delegate void SelectedRecordChangedHandler(BaseRecord selectedRec, bool deleteEvent, bool startPlaying);
}
