/*
 * A DataGridView that, from construction on, draws through an off-screen buffer instead of
 * straight to the screen.
 */
namespace VisualComponents {
    using System.Windows.Forms;

    /// <summary>
    /// Таблица с буфером
    /// </summary>
    public class DataGridViewDoubleBuffered : DataGridView {
        /// <summary>
        /// Конструктор
        /// </summary>
        public DataGridViewDoubleBuffered() {
            DoubleBuffered = true;
            // AllPaintingInWmPaint skips the separate background-erase message, so erasing also
            // goes through the buffer.
            SetStyle( ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true );
        }
    }
}
