/*
 * A DataGridView that turns on double buffering in its constructor.
 */
using System.Windows.Forms;

namespace Peldatro.ErrorHandling
{
    public class DataGridViewDrawFast : DataGridView
    {
        public DataGridViewDrawFast()
            : base()
        {
            DoubleBuffered = true;
        }
    }

}
