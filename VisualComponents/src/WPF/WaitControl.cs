using System.Windows.Controls;

namespace VisualComponents.WPF
{
    /// <summary>
    /// Этот элемент управления отображает в своем центре "колесико" ожидания.
    /// </summary>
    public partial class WaitControl : UserControl
    {
        /// <summary>
        /// Создает новый экземпляр класса
        /// </summary>
        public WaitControl()
        {
            // Loads the content defined in WaitControl.xaml.
            this.InitializeComponent();
        }
    }
}
