using System.ComponentModel;
using System.Windows.Forms;

namespace Peldatro.Intercom.Components
{
    /// <summary>
    /// A double-buffered table layout panel, so it does not flicker while it is resized.
    /// </summary>
    public class DBTableLayoutPanel : TableLayoutPanel
    {
        public DBTableLayoutPanel(IContainer container)
        {
            container.Add(this);
            DoubleBuffered = true;
        }
    }
}
