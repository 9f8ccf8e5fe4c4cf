using System.Drawing;
using System.Security.Authentication;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace VisualComponents
{
    /// <summary>
    /// Layout of the numeric up-down control; Standart is kept as spelled.
    /// </summary>
    public enum NumericUpDownFixedType
    {
        /// <summary>
        /// Default layout of the up-down control.
        /// </summary>
        Standart,
        /// <summary>
        /// Larger layout of the control.
        /// </summary>
        WideAndTall,
        /// <summary>
        /// Layout with the up button held in a fixed place.
        /// </summary>
        FixedUpButton
    }

    #region CanvasPropertyGrid
    // Обработчики для TreeNode [CONTROLS]
    // -----------------------------------
    public delegate void TreeNodePositionChangedHandler(TreeNode node, int step);

    #endregion

    #region OutlookBar
    // Обработчики TabControlBorder  [CONTROLS]
    // ---------------------------------
    public delegate void MovedHandler(object sender, Rectangle assumedRectangle, DragEventArgs e);
    #endregion

    #region Файловый браузер [CONTROLS]

    /// <summary>
    /// Обработчик события выбора файла
    /// </summary>
    public delegate void DataGridViewFileEventHandler(VisualComponents.DataGridViewFileControlCell sender,
        DataGridViewFileEventArgs e);


    #endregion

    #region MyBtn [CONTROLS]
    /// <summary>
    /// Состояния кнопки
    /// </summary>
    public enum BtnState
    {
        /// <summary>
        /// неактивен
        /// </summary>
        Inactive,
        /// <summary>
        /// Обычное состояние
        /// </summary>
        Normal,
        /// <summary>
        /// Передвижение мыши по кнопке
        /// </summary>
        MouseOver,
        /// <summary>
        /// Нажатие левой кнопки мыши на кнопку
        /// </summary>
        Pushed
    }
    #endregion

    #region CanvasPropertyGrid

    /// <summary>
    /// Рамки и цвета элементов[CONTROLS]
    /// </summary>
    public enum ColorDefinitions
    {
        /// <summary>
        /// Цвет фона
        /// </summary>
        BackGround,
        /// <summary>
        /// Цвет границ
        /// </summary>
        Border,
        /// <summary>
        /// Цвет выделения
        /// </summary>
        Selection,
        /// <summary>
        /// Цвет по умолчанию
        /// </summary>
        Default
    }

    #endregion

    #region MouseFlags
    /// <summary>
    /// Кнопки мышки [CONTROLS]
    /// </summary>
    enum MouseButtonsConst
    {
        /// <summary>
        /// Values are single bit flags, so several keys and buttons can be combined with bitwise OR
        /// and tested with AND.
        /// </summary>
        MK_CONTROL = 0x8,
        MK_LBUTTON = 0x1,
        MK_MBUTTON = 0x10,
        MK_RBUTTON = 0x2,
        MK_SHIFT = 0x4,
        MK_XBUTTON1 = 0x20,
        MK_XBUTTON2 = 0x40,
    }
    #endregion
}
