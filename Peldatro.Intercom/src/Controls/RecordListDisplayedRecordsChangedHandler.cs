/*
 * Defines a callback that receives the list of records currently displayed.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using Peldatro.Intercom.Recording;

namespace Peldatro.Intercom.Controls
{
    public delegate void RecordListDisplayedRecordsChangedHandler(List<BaseRecord> displayedRecords);
}
