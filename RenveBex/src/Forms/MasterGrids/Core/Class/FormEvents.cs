using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace RenveBex.Forms.MasterGrids.Core.Class
{
    /// <summary>
    /// События сетки
    /// </summary>
    public class FormEvents
    {
        #region Events

        /// <summary>
        /// Событие изменения валидности выделенных ячеек
        /// </summary>
        public event System.Action<bool, List<Point>> OnValidationChange;

        /// <summary>
        /// Событие создания новой сетки, сброс всех зависимостей сетки
        /// </summary>
        public event System.Action OnCreateGrid;

        /// <summary>
        /// Событие загрузки сетки
        /// </summary>
        public event System.Action<List<int>> OnLoadGrid;

        /// <summary>
        /// Событие удаление устройства устройств в сетки
        /// </summary>
        public event System.Action<List<int>> OnRemoveDevice;

        /// <summary>
        /// Событие добавления устройства устройств в сетки
        /// </summary>
        public event System.Action<List<int>> OnAddDevice;

        /// <summary>
        /// Событие drag & drop на сетку устройств
        /// </summary>
        public event System.Action<Point, DataGridViewRow> OnDragDropRowByDevice;

        #endregion

        #region Public methods

        /// <summary>
        /// Событие изменения валидности выделенных ячеек
        /// </summary>
        /// <param name="value">Значение валидности</param>
        /// <param name="listSelectedMainCells">Список выделенных ячеек</param>
        public void OnValidationChangeHandler(bool value, List<Point> listSelectedMainCells)
        {
            // Every raise method checks for null, so raising an event with no subscribers does
            // nothing.
            if (OnValidationChange != null)
            {
                OnValidationChange(value, listSelectedMainCells);
            }
        }

        /// <summary>
        /// Событие создания новой сетки, сброс всех зависимостей сетки
        /// </summary>
        public void OnCreateHandler()
        {
            if (OnCreateGrid != null)
            {
                OnCreateGrid();
            }
        }

        /// <summary>
        /// Событие удаление устройства устройств в сетке
        /// </summary>
        /// <param name="value">Список идентификаторов устройств</param>
        public void OnRemoveDeviceHandler(List<int> value)
        {
            if (OnRemoveDevice != null)
            {
                OnRemoveDevice(value);
            }
        }

        /// <summary>
        /// Событие добавления устройства устройств в сетки
        /// </summary>
        /// <param name="value">Список идентификаторов устройств</param>
        public void OnAddDeviceHandler(List<int> value)
        {
            if (OnAddDevice != null)
            {
                OnAddDevice(value);
            }
        }

        /// <summary>
        /// Событие загрузки сетки
        /// </summary>
        /// <param name="value">Список идентификаторов устройств</param>
        public void OnLoadGridHandler(List<int> value)
        {
            if (OnLoadGrid != null)
            {
                OnLoadGrid(value);
            }
        }

        /// <summary>
        /// Событие drag & drop на сетку устройств
        /// </summary>
        /// <param name="point">Координаты ячейки</param>
        /// <param name="row">Перетаскиваемая строка устройства</param>
        public void OnDragDropRowByDeviceHandler(Point point, DataGridViewRow row)
        {
            if (OnDragDropRowByDevice != null)
            {
                OnDragDropRowByDevice(point, row);
            }
        }

        #endregion
    }
}
