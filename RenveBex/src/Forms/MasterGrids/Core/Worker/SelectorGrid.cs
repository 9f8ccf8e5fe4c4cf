using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RenveBex.Forms.MasterGrids.Core.Class;

namespace RenveBex.Forms.MasterGrids.Core.Worker
{
    /// <summary>
    /// Класс для выделения ячеек на мастер-сетке
    /// </summary>
    public class SelectorGrid
    {
        /// <summary>
        /// Параметры сетки
        /// </summary>
        private Parameters _parameter;

        /// <summary>
        /// События сетки
        /// </summary>
        private FormEvents _events;

        /// <summary>
        /// Состояние кнопки "Ctrl"
        /// </summary>
        private bool _isCtrlDown;

        /// <summary>
        /// Левая кнопка мыши нажата?
        /// </summary>
        private bool _isLeftMouseButtonDown;

        /// <summary>
        /// Тип выделения: выделить (TRUE) или снять выделение (FALSE)
        /// </summary>
        private bool _startSelectionType;

        /// <summary>
        /// Координаты первого выделенного элемента
        /// </summary>
        private Point _startSelected;

        /// <summary>
        /// Список выделенных элементов
        /// </summary>
        private List<Point> _select;

        /// <summary>
        /// Курсор выделения в данный момент находится над этими элементами
        /// </summary>
        private List<Point> _currentSelect;

        /// <summary>
        /// Список выделенных элементов ранее
        /// </summary>
        private List<Point> _previousSelect;

        #region Constructor

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="parameter">Параметры сетки</param>
        /// <param name="events">События сетки</param>
        public SelectorGrid(Parameters parameter, FormEvents events)
        {
            // Parameters and events are shared with other workers on the same form, so this class
            // subscribes to them but never owns or replaces them.
            _parameter = parameter;
            _events = events;
            _select = new List<Point>();
            _currentSelect = new List<Point>();
            _previousSelect = new List<Point>();

            // KeyPreview lets the form see Ctrl presses even when a grid cell or other child
            // control has focus; without it _isCtrlDown would miss most key events.
            _parameter.View.FormMain.KeyPreview = true;

            _parameter.View.FormMain.FormClosing += FormMainClosing;
            _parameter.View.FormMain.MouseLeave += MouseLeaveHandler;

            _parameter.View.RepresentVideoPanelDevices.MouseMove += MouseMoveInDevice;
            _parameter.View.RepresentVideoPanelDevices.MouseDown += MouseDownInDevice;
            _parameter.View.RepresentVideoPanelDevices.MouseUp += MouseUpInDevice;
            _parameter.View.FormMain.KeyDown += FormMainKeyDown;
            _parameter.View.FormMain.KeyUp += FormMainKeyUp;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Приводит список точек к стандатному виду,
        /// т.е. с элементов сетки, будут преобразованы в главные элементы
        /// </summary>
        private List<Point> GetMainCells(List<Point> list)
        {
            // Keeps only cells whose Enable flag is set, so cells absorbed into a merged block are
            // dropped and the event receives one point per visible panel.
            List<Point> result = new List<Point>();
            for (int i = 0; i < list.Count; i++)
            {
                if (_parameter.DeviceInGrid[list[i].X, list[i].Y].Enable)
                {
                    result.Add(list[i]);
                }
            }
                
            return result;
        }

        /// <summary>
        /// Снимает выделение элементов, которые попадают в выбранный прямоугольник
        /// </summary>
        public void ClearSelection()
        {
            _isLeftMouseButtonDown = false;
            ClearSelectionInternal();
        }

        /// <summary>
        /// Снимает выделение элементов, которые попадают в выбранный прямоугольник
        /// </summary>
        private void ClearSelectionInternal()
        {
            // Panels are reset to Default before the list is cleared, because SetStatusList needs
            // the old points to know which panels to repaint.
            SetStatusList(_select, Enums.ETypeSelection.Default);
            _select.Clear();
            // After clearing, the handler always receives false and an empty list, so buttons that
            // depend on the selection are turned off.
            _events.OnValidationChangeHandler(false, GetMainCells(_select));
        }

        /// <summary>
        /// Возвращает размер выделенной сетки
        /// </summary>
        /// <param name="listIndexes">Список точек выбранных элементов</param>
        /// <returns>Размер выделенной сетки</returns>
        public Point GetSizeSelectedGrid(List<Point> listIndexes)
        {
            // Starts from the first point, so the list must not be empty.
            int largestX = listIndexes[0].X;
            int largestY = listIndexes[0].Y;
            int smallestX = listIndexes[0].X;
            int smallestY = listIndexes[0].Y;

            for (int i = 1; i < listIndexes.Count; i++)
            {
                if (listIndexes[i].X > largestX)
                {
                    largestX = listIndexes[i].X;
                }
                if (listIndexes[i].X < smallestX)
                {
                    smallestX = listIndexes[i].X;
                }
                if (listIndexes[i].Y > largestY)
                {
                    largestY = listIndexes[i].Y;
                }
                if (listIndexes[i].Y < smallestY)
                {
                    smallestY = listIndexes[i].Y;
                }
            }

            // Returns width and height in cells. For example, points from (2,1) to (4,3) give
            // (3,3).
            return new Point(largestX - smallestX + 1, largestY - smallestY + 1);
        }

        /// <summary>
        /// Возвращает список выделенных элементов
        /// </summary>
        /// <param name="selectRectangle">Выделенный прямоугольник</param>
        /// <returns>Список выделенных элементов</returns>
        private List<Point> GetSelectedPointInRectangle(Rectangle selectRectangle)
        {
            List<Point> result = new List<Point>();
            for (int i = 0; i < _parameter.DeviceInGrid.GetLength(0); i++)
            {
                for (int j = 0; j < _parameter.DeviceInGrid.GetLength(1); j++)
                {
                    // Only enabled cells have a visible panel. A merged block is hit through its
                    // main cell, which then supplies all of its IncludeCells.
                    if (_parameter.DeviceInGrid[i, j].Enable)
                    {
                        Rectangle cell = new Rectangle(
                            _parameter.DeviceInGrid[i, j].DevicePanel.Location.X,
                            _parameter.DeviceInGrid[i, j].DevicePanel.Location.Y,
                            _parameter.DeviceInGrid[i, j].DevicePanel.Width, 
                            _parameter.DeviceInGrid[i, j].DevicePanel.Height);

                        // Uses panel coordinates, so the drag rectangle must be in the same client
                        // space as the panels, that is, the mouse location on
                        // RepresentVideoPanelDevices.
                        if (selectRectangle.IntersectsWith(cell))
                        {
                            if (_parameter.DeviceInGrid[i, j].IncludeCells.Count > 0)
						    {
							    // Adding every member of a merged block lets the counts and
							    // rectangle checks work on unit cells and not on panels.
							    result.AddRange(_parameter.DeviceInGrid[i, j].IncludeCells);
						    }
						    else
						    {
							    result.Add(new Point(i, j));
						    }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Возвращает выделенный прямоугольник
        /// </summary>
        /// <param name="x">X Координата точки</param>
        /// <param name="y">Y Координата точки</param>
        /// <returns>Выделенный прямоугольник</returns>
        private Rectangle GetSelectedRectangle(int x, int y)
        {
            // Normalises the drag so it works in any direction. A zero-size rectangle still
            // intersects the cell under it.
            return new Rectangle(Math.Min(x, _startSelected.X),
                                 Math.Min(y, _startSelected.Y),
                                 Math.Abs(x - _startSelected.X),
                                 Math.Abs(y - _startSelected.Y));
        }

        /// <summary>
        /// Возвращает индекс точки в списке
        /// </summary>
        /// <param name="list">Список точек</param>
        /// <param name="point">Точка для поиска</param>
        /// <returns>Индекс точки</returns>
        public int GetIndexPointInList(List<Point> list, Point point)
        {
            for (int i = 0; i < list.Count; i++)
            {
                // This is a linear search, so AddPointInList and RemovePointInList cost O(n) per
                // point and merging lists costs O(n·m).
                if (list[i].X == point.X)
                {
                    if (list[i].Y == point.Y)
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Исключает точки "except" из "list"
        /// </summary>
        /// <param name="except">Исключения</param>
        /// <param name="list">Список в котором производить исключение</param>
        private void ExceptList(List<Point> except, List<Point> list)
        {
            for (int i = 0; i < except.Count; i++)
            {
                RemovePointInList(list, except[i]);
            }
        }

        /// <summary>
        /// Объединяет две секции в одну
        /// </summary>
        /// <param name="from">Секция из которой</param>
        /// <param name="to">Секция в которую</param>
        private void MergeList(List<Point> from, List<Point> to)
        {
            for (int i = 0; i < from.Count; i++)
            {
                AddPointInList(to, from[i]);
            }
        }

        /// <summary>
        /// Добавляет точки, если их нет в списке
        /// </summary>
        /// <param name="list">Список куда производить добавление</param>
        /// <param name="point">Текущая координата элемента</param>
        private void AddPointInList(List<Point> list, Point point)
        {
            // A merged cell stands for its whole block, so adding it adds every member cell.
            // Duplicates are skipped.
            if (_parameter.DeviceInGrid[point.X, point.Y].IncludeCells.Count == 0)
            {
                if (GetIndexPointInList(list, point) == -1)
                {
                    list.Add(point);
                }
            }
            else
            {
                for (int i = 0; i < _parameter.DeviceInGrid[point.X, point.Y].IncludeCells.Count; i++)
                {
                    if (GetIndexPointInList(list, _parameter.DeviceInGrid[point.X, point.Y].IncludeCells[i]) == -1)
                    {
                        list.Add(_parameter.DeviceInGrid[point.X, point.Y].IncludeCells[i]);
                    }
                }
            }

            // Sorting by row and then column is required. IsSquare splits the list into
            // consecutive rows of width X and depends on this order.
            List<Point> tempList = list.OrderBy(p => p.Y).ThenBy(p => p.X).ToList();
            list.Clear();
            list.AddRange(tempList);
        }

        /// <summary>
        /// Удаляет точки, если они были в списке
        /// </summary>
        /// <param name="list">Список из которого производить удаление</param>
        /// <param name="point">Текущая координата элемента</param>
        private void RemovePointInList(List<Point> list, Point point)
        {
            int index = GetIndexPointInList(list, point);
            // Mirrors AddPointInList. Removing one point of a merged block removes every member,
            // so a block is never left partly selected.
            if (_parameter.DeviceInGrid[point.X, point.Y].IncludeCells.Count == 0)
            {
                if (index != -1)
                {
                    list.RemoveAt(index);
                }
            }
            else
            {
                for (int i = 0; i < _parameter.DeviceInGrid[point.X, point.Y].IncludeCells.Count; i++)
                {
                    index = GetIndexPointInList(list, _parameter.DeviceInGrid[point.X, point.Y].IncludeCells[i]);
                    if (index != -1)
                    {
                        list.RemoveAt(index);
                    }
                }
            }
        }

        /// <summary>
        /// Делает валидацию передавая предварительно список исключений в список выделенных ячеек
        /// </summary>
        /// <param name="list">Список куда производиться исключение</param>
        /// <param name="except">Список исключений</param>
        private void SetValidateStatusExcept(List<Point> except, List<Point> list)
        {
            // Works on a copy, so the preview of a deselect drag does not change _select until the
            // mouse is released.
            List<Point> temp = new List<Point>(list);
            ExceptList(except, temp);

            SetValidateStatus(temp);
        }

        /// <summary>
        /// Делает валидацию передавая предварительно объединяет два списка ячеек
        /// </summary>
        /// <param name="from">Список откуда</param>
        /// <param name="to">Список куда</param>
        private void SetValidateStatusMerge(List<Point> from, List<Point> to)
        {
            // Works on a copy that merges the committed selection with the cells currently under
            // the drag, so a Ctrl-drag shows the combined result.
            List<Point> temp = new List<Point>(to);
            MergeList(from, temp);

            SetValidateStatus(temp);
        }

        /// <summary>
        /// Делает валидацию и выделяет список точек
        /// </summary>
        /// <param name="list">Список выделенных элементов</param>
        public void SetValidateStatus(List<Point> list)
        {
            bool validate = ValidateSelected(list);
            // The handler receives only the main cells of the list, while panel colours are set
            // for every cell in it.
            _events.OnValidationChangeHandler(validate, GetMainCells(list));
            SetStatusList(list, validate ? Enums.ETypeSelection.Selected : Enums.ETypeSelection.Error);
        }

        /// <summary>
        /// Выделяет список точек
        /// </summary>
        /// <param name="list">Список выделенных элементов</param>
        /// <param name="type">Тип выделения</param>
        private void SetStatusList(List<Point> list, Enums.ETypeSelection type)
        {
            for (int i = 0; i < list.Count; i++)
            {
                SetStatusPoint(list[i], type);
            }
        }

        /// <summary>
        /// Выделяет точку
        /// </summary>
        /// <param name="point">Выделяемый элемент</param>
        /// <param name="type">Тип выделения</param>
        private void SetStatusPoint(Point point, Enums.ETypeSelection type)
        {
            // The null check covers a call made before a grid exists. Disabled cells have no
            // visible panel and are skipped.
            if (_parameter.DeviceInGrid != null &&
                _parameter.DeviceInGrid[point.X, point.Y].Enable)
            {
                _parameter.DeviceInGrid[point.X, point.Y].DevicePanel.SetSelection(type);
            }   
        }

        /// <summary>
        /// Возвращает результат вализации
        /// </summary>
        /// <param name="list">Список выделенных элементов</param>
        /// <returns>Результат вализации</returns>
        private bool ValidateSelected(List<Point> list)
        {
            // An empty selection is always invalid. Otherwise the selection needs at most one
            // device and must form a full rectangle.
            if (list.Count > 0)
            {
                if (!CheckDevice(list))
                {
                    return false;
                }

                if (!IsSquare(list))
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Проверяет наличие устройств в списке выделенныйх элементах
        /// </summary>
        /// <param name="list">Список выделенных элементов</param>
        /// <returns>Результат вализации</returns>
        private bool CheckDevice(List<Point> list)
        {
            int countDevicesInSelection = 0;
            for (int i = 0; i < list.Count; i++)
            {
                // A DeviceId of -1 marks a cell with no camera, so two or more cameras make the
                // selection invalid.
                if (_parameter.DeviceInGrid[list[i].X, list[i].Y].DeviceId != -1)
                {
                    countDevicesInSelection++;
                }

                if (countDevicesInSelection >= 2)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Проверяет выбраны ли ячейки в прямоугольнике или нет
        /// </summary>
        /// <param name="list">Список выделенных элементов</param>
        /// <returns>Результат вализации</returns>
        private bool IsSquare(List<Point> list)
        {
            Point sizeSelectionGrid = GetSizeSelectedGrid(list);

            // The area must equal the point count. For example, a 3x2 bounding box needs exactly 6
            // distinct cells, which catches gaps as long as there are no duplicates.
            if (sizeSelectionGrid.X * sizeSelectionGrid.Y != list.Count)
            {
                return false;
            }

            for (int i = 0; i < sizeSelectionGrid.Y; i++)
            {
                // Relies on the row-major sort. Each block of X consecutive points must lie in one
                // row with X values increasing by one.
                if (!IsVertical(list.GetRange(i * sizeSelectionGrid.X, sizeSelectionGrid.X)))
                {
                    return false;
                }
            }

            for (int i = 0; i < sizeSelectionGrid.X; i++)
            {
                for (int j = 0; j < sizeSelectionGrid.Y - 1; j++)
                {
                    // Checks that the rows are consecutive by comparing the first point of each
                    // row. The outer loop over i repeats the same check.
                    if (list[j * sizeSelectionGrid.X].Y + 1 != list[(j + 1) * sizeSelectionGrid.X].Y)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Проверяет лежит ли массив строкой относительно координаты Y
        /// </summary>
        /// <param name="list">Список выделенных элементов</param>
        /// <returns>Результат вализации</returns>
        private bool IsVertical(List<Point> list)
        {
            // Despite the name, this checks a horizontal run: all points share Y and X increases
            // by exactly 1.
            int row = list[0].Y;

            for (int i = 1; i < list.Count; i++)
            {
                if (row == list[i].Y)
                {
                    if (list[i].X != list[i - 1].X + 1)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Текущий список выделенных элементов является валидным или нет
        /// (учитываются все выделенные элементы)
        /// </summary>
        public bool CheckValidation
        {
            get
            {
                // Combines the committed selection with the cells under any drag in progress, so
                // the result matches what is drawn.
                List<Point> temp = new List<Point>(_select);
                MergeList(_currentSelect, temp);

                return ValidateSelected(temp);
            }
        }

        /// <summary>
        /// Главный узел выделенной ячейки устройства
        /// </summary>
        public Cell GetMainNode
        {
            get
            {
                // Prefers the first selected cell that holds a device and falls back to the first
                // cell. This throws if _select is empty.
                Cell main = _parameter.DeviceInGrid[_select[0].X, _select[0].Y];

                for (int i = 0; i < _select.Count; i++)
                {
                    if (_parameter.DeviceInGrid[_select[i].X, _select[i].Y].DeviceId != -1)
                    {
                        main = _parameter.DeviceInGrid[_select[i].X, _select[i].Y];
                        break;
                    }
                }

                return main;
            }
        }

        /// <summary>
        /// Список выделенных элементов
        /// </summary>
        public List<Point> GetSelectionList
        {
            get { return _select; }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Событие при нажатии мыши на элементе сетки
        /// </summary>
        /// <param name="point">Координаты элемента</param>
        /// <param name="sender">отправитель</param>
        /// <param name="mouseEventArgs">Состояние мыши</param>
        private void MouseDownInDevice(Point point, object sender, MouseEventArgs mouseEventArgs)
        {
            // The _isLeftMouseButtonDown guard stops a repeated down event from restarting a drag
            // that is already in progress.
            if (mouseEventArgs.Button == MouseButtons.Left && !_isLeftMouseButtonDown)
            {
                _isLeftMouseButtonDown = true;
                _startSelected = mouseEventArgs.Location;
                if (!_isCtrlDown)
                {
                    // Without Ctrl, a click replaces the selection. With Ctrl, it toggles the
                    // clicked cell and the drag direction follows that toggle.
                    ClearSelectionInternal();
                }
                
                if (GetIndexPointInList(_select, point) == -1)
                {
                    _startSelectionType = true;
                    AddPointInList(_select, point);
                }
                else
                {
                    _startSelectionType = false;
                    SetStatusPoint(point, Enums.ETypeSelection.Default);
                    RemovePointInList(_select, point); 
                }

                SetValidateStatus(_select);
            }

            if (mouseEventArgs.Button == MouseButtons.Right)
            {
                // A right click on a cell that is already selected keeps the selection, so the
                // context menu acts on it. Otherwise it selects only that cell.
                if (GetIndexPointInList(_select, point) == -1)
                {
                    ClearSelectionInternal();

                    _startSelectionType = true;
                    AddPointInList(_select, point);

                    SetValidateStatus(_select);
                }
            }
        }

        /// <summary>
        /// Событие при перемещений мыши в секцию устройства
        /// </summary>
        /// <param name="sender">отправитель</param>
        /// <param name="mouseEventArgs">Состояние мыши</param>
        private void MouseMoveInDevice(object sender, MouseEventArgs mouseEventArgs)
        {
            if (_isLeftMouseButtonDown)
            {
                Rectangle rectangleSelection = GetSelectedRectangle(mouseEventArgs.X, mouseEventArgs.Y);
                List<Point> select = GetSelectedPointInRectangle(rectangleSelection);

                if (_startSelectionType)
                {
                    // Compares the cells under the rectangle with the previous ones. Cells that
                    // leave the rectangle are repainted to Default.
                    if (select.Count != _previousSelect.Count || select.Except(_previousSelect).Any())
                    {
                        List<Point> removed = _previousSelect.Except(select).ToList();
                        SetStatusList(removed, Enums.ETypeSelection.Default);
                        ExceptList(removed, _currentSelect);
                        MergeList(select.Except(_previousSelect).ToList(), _currentSelect);
                    }

                    SetValidateStatusMerge(_select, _currentSelect);

                    // After this line, _previousSelect and _currentSelect are the same list
                    // object, so later diffs compare against the shared list.
                    _previousSelect = _currentSelect;
                }
                else
                {
                    // During a deselect drag the cells under the rectangle are shown as Default
                    // and the rest are validated without them.
                    if (select.Count != _currentSelect.Count || select.Except(_currentSelect).Any())
                    {
                        SetStatusList(select, Enums.ETypeSelection.Default);
                        SetValidateStatusExcept(select, _select);

                        _currentSelect = select;
                    }
                }
            }
        }

        /// <summary>
        /// Событие при запуска кнопки мыши в отпущенном положении в секции устройства
        /// </summary>
        /// <param name="point">Координаты элемента</param>
        /// <param name="sender">отправитель</param>
        /// <param name="mouseEventArgs">Состояние мыши</param>
        private void MouseUpInDevice(Point point, object sender, MouseEventArgs mouseEventArgs)
        {
            if (mouseEventArgs.Button == MouseButtons.Left)
            {
                _isLeftMouseButtonDown = false;

                // Commits the drag preview into _select, either adding or removing cells, then
                // resets the drag state for the next press.
                if (_startSelectionType)
                {
                    MergeList(_currentSelect, _select);
                }
                else
                {
                    ExceptList(_currentSelect, _select);
                }

                _currentSelect.Clear();
                _previousSelect.Clear();
            }
        }

        /// <summary>
        /// Событие при запуска кнопки клавиатуры в отпущенном положении в форме
        /// </summary>
        /// <param name="sender">отправитель</param>
        /// <param name="e">Состояние клавиатуры</param>
        private void FormMainKeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.ControlKey)
            {
                _isCtrlDown = false;
            }
        }

        /// <summary>
        /// Событие при запуска кнопки клавиатуры в нажатом положении в форме
        /// </summary>
        /// <param name="sender">отправитель</param>
        /// <param name="e">Состояние клавиатуры</param>
        private void FormMainKeyDown(object sender, KeyEventArgs e)
        {
            // Modifiers equals Control only when no other modifier is held, so Ctrl+Shift does not
            // set the flag.
            if (e.Modifiers == Keys.Control)
            {
                _isCtrlDown = true;
            }
        }

        /// <summary>
        /// Событие при выходе курсора из формы
        /// </summary>
        /// <param name="sender">отправитель</param>
        /// <param name="eventArgs">Аргументы события</param>
        private void MouseLeaveHandler(object sender, EventArgs eventArgs)
        {
            // Leaving the form ends the drag, so a button released outside the form does not leave
            // selection stuck on.
            _isLeftMouseButtonDown = false;
        }

        /// <summary>
        /// Событие при закрытии окна редактирования сетки устройства
        /// </summary>
        /// <param name="sender">отправитель</param>
        /// <param name="e">Аргументы события</param>
        private void FormMainClosing(object sender, FormClosingEventArgs e)
        {
            // Detaches every handler added in the constructor so the closed form no longer holds
            // references to this object.
            _parameter.View.FormMain.FormClosing -= FormMainClosing;
            _parameter.View.FormMain.MouseLeave -= MouseLeaveHandler;

            _parameter.View.RepresentVideoPanelDevices.MouseMove -= MouseMoveInDevice;
            _parameter.View.RepresentVideoPanelDevices.MouseDown -= MouseDownInDevice;
            _parameter.View.RepresentVideoPanelDevices.MouseUp -= MouseUpInDevice;
            _parameter.View.FormMain.KeyDown -= FormMainKeyDown;
            _parameter.View.FormMain.KeyUp -= FormMainKeyUp;
        }

        #endregion
    }
}
