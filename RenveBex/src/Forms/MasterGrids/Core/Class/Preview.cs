/*
 * Ties the master-grid form's device list and controls to the shared grid events. Added, removed
 * or loaded device ids repaint the device rows, and validation results switch the combine and
 * split buttons and context menu items on or off. MouseDown on the device list stores the hit row
 * and a drag box that MouseMove reads to start dragging that row. All subscriptions made in the
 * constructor are removed when the main form closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace RenveBex.Forms.MasterGrids.Core.Class
{
    /// <summary>
    /// Предпросмотр (кнопки + список устройств)
    /// </summary>
    public class Preview
    {
        #region Fields

        /// <summary>
        /// Параметры сетки
        /// </summary>
        private Parameters _parameter;

        /// <summary>
        /// События сетки
        /// </summary>
        private FormEvents _events;

        /// <summary>
        /// Цвет для выбранного устройства
        /// </summary>
        private readonly Color ColorAddDevice = Color.FromArgb(206, 227, 255);

        /// <summary>
        /// Прямоугольник для выделения
        /// </summary>
        private Rectangle dragBoxDevice = new Rectangle();

        /// <summary>
        /// Выбранный элемент device
        /// </summary>
        private int selectedIndexDevice;

        #endregion

        #region Constructor

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="parameter">Параметры сетки</param>
        /// <param name="events">События сетки</param>
        public Preview(Parameters parameter, FormEvents events)
        {
            _parameter = parameter;
            _events = events;

            // Sets the form icon from the resources.
            _parameter.View.FormMain.Icon = OEMResources.Items.FormIcon;
            _parameter.View.FormMain.FormClosing += FormMainClosingHandler;
            _parameter.View.ButtonRemoveAllDeviceInGrid.Click += ButtonRemoveAllDeviceInGridHandler;
            _parameter.View.DataGridViewDevices.MouseDown += DataGridViewDevicesMouseDownHandler;
            _parameter.View.DataGridViewDevices.MouseMove += DataGridViewDevicesMouseMoveHandler;

            _parameter.View.RepresentVideoPanelDevices.MouseClick += VideoPanelMouseClickHandler;

            // Each handler subscribed here must have a matching unsubscription in
            // FormMainClosingHandler.
            _events.OnAddDevice += OnAddDeviceHandler;
            _events.OnRemoveDevice += OnRemoveDeviceHandler;
            _events.OnLoadGrid += OnLoadGridHandler;
            _events.OnCreateGrid += OnCreateGridHandler;
            _events.OnValidationChange += OnValidationChangeHandler;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Изменение цвета ячейки в DatagridView для device
        /// </summary>
        /// <param name="list">Список устройств</param>
        private void UpdateColorDevices(List<int> list)
        {
            // With no rows there is nothing to color, and the list is ignored.
            if (_parameter.View.DataGridViewDevices.Rows.Count > 0)
            {
                // Every row is reset to white first, so devices missing from the list lose their
                // highlight.
                foreach (DataGridViewRow row in _parameter.View.DataGridViewDevices.Rows)
                {
                    row.DefaultCellStyle.BackColor = Color.White;
                }

                // A null or empty list leaves all rows white; the create-grid and remove-all
                // handlers rely on this.
                if (list != null &&
                    list.Count > 0)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        foreach (DataGridViewRow row in _parameter.View.DataGridViewDevices.Rows)
                        {
                            // The first cell holds the device id as text. For list {3, 7}, the
                            // rows with ids 3 and 7 are highlighted, and break stops at the first
                            // matching row for each id.
                            if (int.Parse(row.Cells[0].Value.ToString()) == list[i])
                            {
                                row.DefaultCellStyle.BackColor = ColorAddDevice;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Обработчик события при вализации
        /// </summary>
        /// <param name="value">Результат валидации</param>
        /// <param name="list">Список выделенных ячеек сетки</param>
        private void OnValidationChangeHandler(bool value, List<Point> list)
        {
            // Combine and context item 0 are enabled only for a valid selection of more than one
            // main cell.
            _parameter.View.ButtonCombineGrid.Enabled =
                _parameter.View.ContextMenuStripVideoPanel.Items[0].Enabled = value && list.Count > 1;
            // Short-circuit keeps list[0] from being read unless exactly one cell is selected;
            // item 1 needs that cell to span several cells.
            _parameter.View.ContextMenuStripVideoPanel.Items[1].Enabled = list.Count == 1 && _parameter.DeviceInGrid[list[0].X, list[0].Y].IncludeCells.Count > 1;
            // Item 2 needs the single selected cell to hold a device (DeviceId other than -1).
            _parameter.View.ContextMenuStripVideoPanel.Items[2].Enabled = list.Count == 1 && _parameter.DeviceInGrid[list[0].X, list[0].Y].DeviceId != -1;
            // Split starts disabled and is enabled below if any selected cell spans more than one
            // cell; an empty list keeps it disabled.
            _parameter.View.ButtonSprinkleGrid.Enabled = false;

            for (int i = 0; i < list.Count; i++)
            {
                if (_parameter.DeviceInGrid[list[i].X, list[i].Y].IncludeCells.Count > 1)
                {
                    _parameter.View.ButtonSprinkleGrid.Enabled = true;
                    break;
                }
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Событие при нажатии на ячейку в сетке устройства
        /// </summary>
        /// <param name="point">Координаты ячейки</param>
        /// <param name="sender">отправитель</param>
        /// <param name="arg">Состояние мыши</param>
        private void VideoPanelMouseClickHandler(Point point, object sender, MouseEventArgs arg)
        {
            if (arg.Button == MouseButtons.Right)
            {
                // Shows the context menu at the click point, relative to the video panel.
                _parameter.View.ContextMenuStripVideoPanel.Show(_parameter.View.RepresentVideoPanelDevices, arg.X, arg.Y);
            }
        }

        /// <summary>
        /// Событие при изменении добавления устройства
        /// </summary>
        /// <param name="list">Список идентификаторов устройств</param>
        private void OnAddDeviceHandler(List<int> list)
        {
            // UpdateColorDevices resets every row, so the list is taken as the full set of ids to
            // highlight.
            UpdateColorDevices(list);
        }

        /// <summary>
        /// Событие при изменении удаления устройства
        /// </summary>
        /// <param name="list">Список идентификаторов устройств</param>
        private void OnRemoveDeviceHandler(List<int> list)
        {
            UpdateColorDevices(list);
        }

        /// <summary>
        /// Событие при загрузки сетки
        /// </summary>
        /// <param name="list">Список идентификаторов устройств</param>
        private void OnLoadGridHandler(List<int> list)
        {
            // After a load nothing is selected yet, so all selection-dependent commands are
            // disabled.
            UpdateColorDevices(list);

            _parameter.View.ButtonCombineGrid.Enabled = false;
            _parameter.View.ButtonSprinkleGrid.Enabled = false;
            _parameter.View.ContextMenuStripVideoPanel.Items[0].Enabled = false;
            _parameter.View.ContextMenuStripVideoPanel.Items[1].Enabled = false;
            _parameter.View.ContextMenuStripVideoPanel.Items[2].Enabled = false;
        }

        /// <summary>
        /// Событие при создании новой сетки
        /// </summary>
        private void OnCreateGridHandler()
        {
            // A new grid has no devices, so every row returns to white.
            UpdateColorDevices(null);

            _parameter.View.ButtonCombineGrid.Enabled = false;
            _parameter.View.ButtonSprinkleGrid.Enabled = false;
            _parameter.View.ContextMenuStripVideoPanel.Items[0].Enabled = false;
            _parameter.View.ContextMenuStripVideoPanel.Items[1].Enabled = false;
            _parameter.View.ContextMenuStripVideoPanel.Items[2].Enabled = false;
        }

        /// <summary>
        /// Событие при перемещений мыши в DatagridView
        /// </summary>
        /// <param name="sender">отправитель</param>
        /// <param name="e">Состояние мыши</param>
        private void DataGridViewDevicesMouseMoveHandler(object sender, MouseEventArgs e)
        {
            // A drag starts only while the left button is held, a row was hit on MouseDown
            // (non-empty box), the cursor has left the drag box, and the stored index is still
            // within the row count.
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left && dragBoxDevice != Rectangle.Empty
                && !dragBoxDevice.Contains(e.X, e.Y) && _parameter.View.DataGridViewDevices.Rows.Count > selectedIndexDevice)
            {
                // The device row itself is the drag data, offered as a copy.
                _parameter.View.DataGridViewDevices.DoDragDrop(_parameter.View.DataGridViewDevices.Rows[selectedIndexDevice],
                    DragDropEffects.Copy);
            }
        }

        /// <summary>
        /// Событие при нажатии мыши на DatagridView
        /// </summary>
        /// <param name="sender">отправитель</param>
        /// <param name="e">Состояние мыши</param>
        private void DataGridViewDevicesMouseDownHandler(object sender, MouseEventArgs e)
        {
            // HitTest gives -1 when the press is not on a row.
            selectedIndexDevice = _parameter.View.DataGridViewDevices.HitTest(e.X, e.Y).RowIndex;
            if (selectedIndexDevice != -1)
            {
                // The box is the system drag threshold centered on the press point: with DragSize
                // 4x4 and a press at (50,20) it is (48,18,4,4), so moving to (53,20) leaves it and
                // starts a drag.
                Size dragSize = SystemInformation.DragSize;
                dragBoxDevice = new Rectangle(new Point(
                    e.X - (dragSize.Width / 2),
                    e.Y - (dragSize.Height / 2)),
                    dragSize);
            }
            else
            {
                // An empty box blocks drag start in MouseMove until the next press on a row.
                dragBoxDevice = Rectangle.Empty;
            }
        }

        /// <summary>
        /// Событие при нажатии на кнопку удалить все инстансы
        /// </summary>
        /// <param name="sender">отправитель</param>
        /// <param name="e">Состояние мыши</param>
        private void ButtonRemoveAllDeviceInGridHandler(object sender, EventArgs e)
        {
            // Only the row highlighting is cleared here.
            UpdateColorDevices(null);
        }

        /// <summary>
        /// Событие при закрытии мастер сетки
        /// </summary>
        /// <param name="sender">отправитель</param>
        /// <param name="e">Состояние окна</param>
        private void FormMainClosingHandler(object sender, FormClosingEventArgs e)
        {
            // Removing every subscription, this one included, stops this instance from reacting
            // after close and drops the references that FormEvents and the controls held to it.
            _parameter.View.FormMain.FormClosing -= FormMainClosingHandler;
            _parameter.View.ButtonRemoveAllDeviceInGrid.Click -= ButtonRemoveAllDeviceInGridHandler;
            _parameter.View.DataGridViewDevices.MouseDown -= DataGridViewDevicesMouseDownHandler;
            _parameter.View.DataGridViewDevices.MouseMove -= DataGridViewDevicesMouseMoveHandler;

            _parameter.View.RepresentVideoPanelDevices.MouseClick -= VideoPanelMouseClickHandler;

            _events.OnAddDevice -= OnAddDeviceHandler;
            _events.OnRemoveDevice -= OnRemoveDeviceHandler;
            _events.OnLoadGrid -= OnLoadGridHandler;
            _events.OnCreateGrid -= OnCreateGridHandler;
            _events.OnValidationChange -= OnValidationChangeHandler;
        }

        #endregion
    }
}
