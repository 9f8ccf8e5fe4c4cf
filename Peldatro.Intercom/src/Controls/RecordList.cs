#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Peldatro.ApplicationEnviroment;
using Peldatro.Intercom.EventManagement;
using Peldatro.Intercom.Recording;
using Microsoft.ApplicationBlocks.ExceptionManagement;

#endregion

namespace Peldatro.Intercom.Controls
{
    /// <summary>
    ///     Контрол, представляющий собой список записей журнала Intercom
    /// </summary>
    public partial class RecordList : UserControl
    {
        #region События
        #region Открытие новой записи

        // Событие SelectedRecordChanged.
        public event SelectedRecordChangedHandler SelectedRecordChanged;

        /// <summary>
        ///     Выбор другой записи журнала Intercom
        /// </summary>
        /// <param name="selectedRec">Выбранная запись</param>
        /// <param name="deleteEvent">Удалить ли пометку о событии в журнале Событий</param>
        /// <param name="startPlaying">Запустить ли проигрывание записи</param>
        private void OnSelectedRecordChanged(BaseRecord selectedRec, bool deleteEvent, bool startPlaying)
        {
            // Subscriber exceptions are swallowed so that a failing handler cannot break resizing,
            // scrolling or the worker loops. The same applies to the other raisers.
            try
            {
                if (SelectedRecordChanged != null)
                {
                    SelectedRecordChanged(selectedRec, deleteEvent, startPlaying);
                }
            }
            catch
            {
                // ignored
            }
        }

        #endregion Открытие новой записи

        #region Прокрутка списка записей

        /// <summary>
        ///     Событие вызывается, когда список записей отображает новый набор записей
        /// </summary>
        public event RecordListDisplayedRecordsChangedHandler Scrolled;

        /// <summary>
        ///     Вызывает событие Scrolled
        /// </summary>
        private void OnScrolled()
        {
            try
            {
                if (Scrolled != null)
                {
                    Scrolled(GetDisplayedRecords());
                }
            }
            catch
            {
                // ignored
            }
        }

        #endregion Прокрутка списка записей

        #region Изменение размеров контрола
        /// <summary>
        ///     Возникает, когда меняется список записей, длина панели записи или количество панелей записей
        /// </summary>
        public event RecordListDisplayedRecordsChangedHandler ViewChanged;

        /// <summary>
        ///     Вызывает событие ViewChanged. Вызывается в случае выполнения любого действия, которое меняет длину списка записей
        /// </summary>
        private void OnViewChanged()
        {
            try
            {
                if (ViewChanged != null)
                {
                    ViewChanged(GetDisplayedRecords());
                }
            }
            catch
            {
                // ignored
            }
        }
        #endregion Изменение размеров контрола

        #region Обзор записей

        public event Action OverviewFinished;

        /// <summary>
        ///     Вызывает событие OverviewFinished. Вызывается при окончании обзора журнала Intercom
        /// </summary>
        private void OnOverviewFinished()
        {
            try
            {
                if (OverviewFinished != null)
                {
                    OverviewFinished();
                }
            }
            catch
            {
                // ignored
            }
        }

        public event Action OverviewStarted;

        /// <summary>
        ///     Вызывает событие OverviewStarted. Вызывается при старте обзора журнала Intercom
        /// </summary>
        private void OnOverviewStarted()
        {
            try
            {
                if (OverviewStarted != null)
                {
                    OverviewStarted();
                }
            }
            catch
            {
                // ignored
            }
        }
        #endregion Обзор записей
        #endregion События

        #region Поля
        /// <summary>
        ///     Контекст, в котором создан контрол
        /// </summary>
        private readonly SynchronizationContext _syncContext;
        /// <summary>
        ///     Список записей, ассоциированных с контролом
        /// </summary>
        private List<BaseRecord> _records;
        /// <summary>
        ///     Список панелей записей журнала, из которых состоит контрол
        /// </summary>
        private readonly List<RecordPanel> _panels;

        /// <summary>
        ///     Минимальное число одновременно отображаемых панелей записей
        /// </summary>
        private readonly int _minDisplayCount = 4;
        /// <summary>
        ///     Число одновременно отображаемых панелей записей журнала
        /// </summary>
        private int _displayCount = 5;
        /// <summary>
        ///     Индекс первой отображаемой записи журнала в общем списке записей
        /// </summary>
        private int _displayStartIdx;
        /// <summary>
        ///     Отмечает, была ли последний раз выполнена прокрутка списка записей направо
        /// </summary>
        private bool _scrollRight;
        /// <summary>
        ///     Отношение высоты панели записи к ее ширине
        /// </summary>
        private readonly double _recordPanelRatio = 1.5;
        /// <summary>
        ///     По ширине - отступ от края контрола до полосы прокрутки, по высоте - отступ от панели записи до полосы прокрутки
        /// </summary>
        private readonly int _scrollbarIndentPix = 3;
        /// <summary>
        ///     Отступы между панелями записей
        /// </summary>
        private readonly int _recordPanelIndentPixMin = 3;
        /// <summary>
        ///     Созает prewview в фоновом потоке
        /// </summary>
        private BackgroundWorker _bwThumbPreparer;
        /// <summary>
        ///     Инструмент для остановки потока изготовления preview
        /// </summary>
        private ManualResetEvent _mreThumbPreparer;
        /// <summary>
        ///     Выбранная запись архива событий
        /// </summary>
        private BaseRecord _selectedRecord;
        /// <summary>
        ///     Выбранная панель записи архива событий
        /// </summary>
        private RecordPanel _selectedPanel;
        /// <summary>
        ///     Экземпляр класса, который выполняет обзор записей журнала в фоновом потоке
        /// </summary>
        private BackgroundWorker _bwOverview;
        /// <summary>
        ///     Инструмент для старта и остановки обзора журнала записей
        /// </summary>
        private ManualResetEventSlim _mreOverview;
        /// <summary>
        ///     Интервал между переключениями во время обзора
        /// </summary>
        private readonly int _overviewIntervalMs = 1000;

        /// <summary>
        ///     Индекс записи, превью которой отображает контрол в текущий момент в процессе обзора
        /// </summary>
        private int _overviewCurRecordIndex = -1;
        /// <summary>
        ///     Индекс панели записи, выделенной в текущий момент в процессе обзора (-1, если обзор еще не запускался)
        /// </summary>
        private int _overviewCurPanelIndex = -1;
        /// <summary>
        ///     Разрешает вызвать событие SelectedRecordChanged
        /// </summary>
        private bool _selectEnabled;
        #endregion Поля

        #region Свойства
        /// <summary>
        ///     Выбранная (а также показываемая в окне проигрывателя) запись журнала
        /// </summary>
        public BaseRecord SelectedRecord
        {
            get { return _selectedRecord; }
        }

        /// <summary>
        ///     Количество записей журнала Intercom
        /// </summary>
        public int RecordCount
        {
            // Valid only after SetRecords has been called.
            get { return _records.Count; }
        }

        /// <summary>
        ///     True - если в данный момент идет обзор записей.
        /// </summary>
        public bool IsOverviewOn
        {
            // A paused overview still counts as running, so StartOverview ignores it and
            // SetRecords stops it.
            get { return _mreOverview.IsSet || IsOverviewPaused; }
        }
        /// <summary>
        ///     True - если обзор просто приостановлен
        /// </summary>
        public bool IsOverviewPaused { get; set; }

        /// <summary>
        ///     Визуально крайняя левая панель
        /// </summary>
        public BaseRecord LeftmostVisibleRecord
        {
            // Null when the leftmost panel has no record.
            get { return _panels[0].ParentRecord; }
        }
        #endregion Свойства

        #region Конструктор
        /// <summary>
        ///     Конструктор
        /// </summary>
        public RecordList()
        {
            //Инициализация контекста
            _syncContext = SynchronizationContext.Current;

            //Инициализация панелей записей 
            _panels = new List<RecordPanel>();
            // The minimum set of panels exists before any resize. Tag holds each panel's position
            // in _panels.
            for (int i = 0; i < _minDisplayCount; i++)
            {
                var pan = new RecordPanel
                {
                    Tag = _panels.Count,
                    MaximumSize = new Size(150, 200),
                    Size = new Size(150, 200),
                    Margin = new Padding(0)
                };
                pan.MouseEnter += RecordList_MouseEnter;
                pan.MouseLeave += RecordList_MouseLeave;
                pan.ParentRecord = null;
                pan.MouseWheel += RecordList_MouseWheel;
                pan.Click += RecordPanel_Click;
                pan.CustomActionPerformed += RecordPanel_CustomActionPerformed;

                _panels.Add(pan);
                Controls.Add(pan);
            }
            _displayCount = _minDisplayCount;
            InitializeComponent();

            //Создание вспомогательного процесса для обзора журнала
            _bwOverview = new BackgroundWorker();
            _bwOverview.DoWork += bwOverview_DoWork;
            _bwOverview.WorkerSupportsCancellation = true;
            // The overview worker runs for the control's whole lifetime and only waits on
            // _mreOverview while idle.
            _mreOverview = new ManualResetEventSlim();
            _bwOverview.RunWorkerAsync();

            // One large change scrolls a whole screen of panels.
            scrollBar.LargeChange = _panels.Count;
            scrollBar.ValueChanged += ScrollBar_ValueChanged;
            MouseWheel += RecordList_MouseWheel;
        }
        #endregion Конструктор

        #region Изменение размеров
        /// <summary>
        ///     Подписка на окончание изменения размеров родительской формы
        /// </summary>
        private void RecordList_Load(object sender, EventArgs e)
        {
            // The designer has no host form to subscribe to.
            if (DesignMode)
                return;

            Control parent = Parent;
            // Walks up the parents to the host form. Re-laying out on ResizeEnd fits the panels
            // once the user finishes dragging.
            while (!(parent is Form))
            {
                parent = parent.Parent;
            }

            var form = parent as Form;
            form.ResizeEnd += (s, ea) => OnResize(ea);
        }

        /// <summary>
        ///     Подгонка размеров и количества панелей записей под размеры контрола
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            try
            {
                base.OnResize(e);
                // A zero size, such as when the form is minimised, would produce zero or negative
                // panel sizes.
                if (Width == 0 || Height == 0)
                {
                    return;
                }

                //Подгонка размеров панелей под высоту контрола
                int panelsWidth = SetPanelSizes(new Size((int)((Height - (scrollBar.Height + _scrollbarIndentPix)) / _recordPanelRatio), Height));
                int width = Width;
                // If the panels leave spare width and the control can still grow in height, the
                // panels are widened to share the full width, and the height is derived back from
                // them. For example, width 600 with 5 panels gives 120-pixel panels and height 120
                // * 1.5 + 17 = 197.
                if (width - panelsWidth > 0 && Height < MaximumSize.Height)
                {
                    int panelWidth = width / _displayCount;
                    int newHeight = (int)(panelWidth * _recordPanelRatio + scrollBar.Height + _scrollbarIndentPix);
                    panelsWidth = SetPanelSizes(new Size(panelWidth, newHeight));
                    Height = newHeight;
                }

                //Добавление панелей записей, пока они помещаются в контрол
                bool panelsAdded = false;
                bool scrolled = false;
                // Adds one panel at a time while the free width still holds another panel plus its
                // gap. The new panel shows the record just after the last visible one, or nothing
                // if that record doesn't exist.
                while (width - panelsWidth > _panels[0].Width + _recordPanelIndentPixMin)
                {
                    panelsAdded = true;
                    var pan = new RecordPanel
                    {
                        Tag = _panels.Count,
                        MaximumSize = _panels[0].MaximumSize,
                        Size = _panels[0].Size,
                        Margin = new Padding(0)
                    };
                    pan.MouseEnter += RecordList_MouseEnter;
                    pan.MouseLeave += RecordList_MouseLeave;
                    int recordIdx = _displayStartIdx + _displayCount;
                    if (_records != null && _records.Count > recordIdx)
                    {
                        pan.ParentRecord = _records[recordIdx];
                    }
                    else
                    {
                        pan.ParentRecord = null;
                    }
                    pan.MouseWheel += RecordList_MouseWheel;
                    pan.Click += RecordPanel_Click;
                    pan.CustomActionPerformed += RecordPanel_CustomActionPerformed;

                    _panels.Add(pan);
                    Controls.Add(pan);
                    _displayCount = _panels.Count;
                    // Total strip width is n panels plus n - 1 gaps. For example, 5 * 120 + 4 * 3
                    // = 612.
                    panelsWidth = _panels[0].Width * _displayCount + _recordPanelIndentPixMin * (_displayCount - 1);

                    //Если новая панель оказалась за концом списка записей, список сдвигается влево
                    if (_records != null && _displayStartIdx + _displayCount > _records.Count && _records.Count > _displayCount)
                    {
                        scrolled = true;
                        _scrollRight = false;
                        ScrollRecords();
                    }
                }

                if (panelsAdded)
                {
                    // More panels widen the range of records that need thumbnails, so the preparer
                    // is woken.
                    if (_mreThumbPreparer != null)
                    {
                        _mreThumbPreparer.Set();
                    }
                    if (!scrolled)
                    {
                        OnViewChanged();
                    }
                }

                //Удаление панелей записей, которые не помещаются в контрол
                if (width < panelsWidth)
                {
                    // Panels are removed from the right, but never below the minimum of four.
                    while (width < panelsWidth && _displayCount > _minDisplayCount)
                    {
                        Controls.Remove(_panels[_panels.Count - 1]);
                        _panels.RemoveAt(_panels.Count - 1);
                        _displayCount = _panels.Count;
                        panelsWidth = _panels[0].Width * _displayCount + _recordPanelIndentPixMin * (_displayCount - 1);
                    }

                    if (!scrolled)
                    {
                        OnViewChanged();
                    }

                    // At the minimum count the panels cannot be removed, so they are narrowed to
                    // width / 4 and the height is recomputed from that.
                    if (_displayCount == _minDisplayCount)
                    {
                        int panelWidth = width / _displayCount;
                        int newHeight = (int)(panelWidth * _recordPanelRatio + scrollBar.Height + _scrollbarIndentPix);
                        SetPanelSizes(new Size(panelWidth, newHeight));
                        Height = newHeight;
                    }
                }

                //Равномерное распределение панелей по ширине контрола
                int position = 0;
                // Spreads the leftover width evenly over the gaps between panels. For example,
                // width 640 with five 120-pixel panels (panelsWidth 612) gives step (640 - 612 -
                // 3) / 4 + 3 = 9.25, so the second panel starts at 3 + 129.25 = 132. There are
                // always at least four panels, so the divisor is never zero.
                double step = (double)(width - panelsWidth - _recordPanelIndentPixMin) / (_displayCount - 1) + _recordPanelIndentPixMin;
                foreach (RecordPanel panel in _panels)
                {
                    panel.Location = new Point((int)(_recordPanelIndentPixMin + (panel.Width + step) * position), panel.Top);
                    position++;
                }

                if (_records == null)
                {
                    return;
                }

                // The scroll bar value equals _displayStartIdx, so its maximum is the last valid
                // start index. For example, 20 records and 5 panels give a maximum of 15.
                if (_records.Count > _panels.Count)
                {
                    scrollBar.Visible = true;
                    scrollBar.Maximum = _records.Count - _panels.Count;
                }
                else if (_records.Count == _panels.Count)
                {
                    scrollBar.Visible = false;
                    // When the records exactly fill the panels, the start index is reset to 0.
                    scrollBar.Value = 0;
                }
                else
                {
                    scrollBar.Visible = false;
                }
                scrollBar.LargeChange = _panels.Count;
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        ///     Устанавливает размер всех панелей записей
        /// </summary>
        /// <param name="sz">Новый размер панели</param>
        /// <returns>Суммарная ширина панелей с отступами между ними</returns>
        private int SetPanelSizes(Size sz)
        {
            int totalWidth = 0;
            foreach (RecordPanel panel in _panels)
            {
                panel.Size = sz;
                totalWidth += panel.Width;
            }
            // Adds the gaps between panels, so n panels have n - 1 gaps.
            totalWidth += _recordPanelIndentPixMin * (_panels.Count - 1);
            return totalWidth;
        }
        #endregion Изменение размеров

        #region Установка списка записей
        /// <summary>
        ///     Установить список записей для отображения
        /// </summary>
        /// <param name="records">Новый список записей</param>
        public void SetRecords(List<BaseRecord> records)
        {
            // A running or paused overview would keep stepping through the old list, so it is
            // stopped before the list is replaced.
            if (IsOverviewOn)
            {
                StopOverview();
            }

            _records = records;
            _displayStartIdx = 0;
            UpdateScrollBar();
            for (int i = 0; i < _panels.Count; i++)
            {
                if (_displayStartIdx + i < _records.Count)
                {
                    _panels[i].ParentRecord = _records[_displayStartIdx + i];
                }
                else
                {
                    _panels[i].ParentRecord = null;
                }
            }

            //Создание вспомогательного процесса для подготовки превью выводимых записей журнала
            if (_bwThumbPreparer == null)
            {
                // The preparer is created on the first call, with its event already signalled so
                // the first pass starts immediately. Later calls only wake it.
                _mreThumbPreparer = new ManualResetEvent(true);
                _bwThumbPreparer = new BackgroundWorker();
                _bwThumbPreparer.DoWork += bwThumbPreparer_DoWork;
                _bwThumbPreparer.WorkerSupportsCancellation = true;
                _bwThumbPreparer.RunWorkerAsync();
            }
            else
            {
                _mreThumbPreparer.Set();
            }

            OnViewChanged();

            //Поскольку контест мог быть создан в ином потоке, необходимо выполнять его тогда в нем
            _syncContext.Post(obj =>
            {
                if (records.Count == 0)
                {
                    _selectedRecord = null;
                    SelectPanel(null);
                    return;
                }
                SelectPanel(_panels[0]);
            },
                              null);
        }
        #endregion Установка списка записей

        #region Подготовка превью записей
        private void bwThumbPreparer_DoWork(object sender, DoWorkEventArgs e)
        {
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name =
                    "Подготовка превью списка записей журнала";

            while (!_bwThumbPreparer.CancellationPending)
            {
                // Blocks until a scroll, resize or new list sets the event. Cancellation is
                // checked again after waking because CancelThumbnailPreparationAndOverview sets
                // the event only to release this wait.
                _mreThumbPreparer.WaitOne();
                if (_bwThumbPreparer.CancellationPending)
                    return;

                // Puts the worker back to sleep until the next Set. A Set made during the pass
                // wakes it again.
                _mreThumbPreparer.Reset();

                // Prepares thumbnails from one screen before to one screen after the visible
                // records. For example, with start 10 and 5 panels, indices 5 to 19 are prepared,
                // clamped to the list bounds.
                int startIdx = Math.Max(_displayStartIdx - _displayCount, 0);

                for (int i = startIdx;
                     i < Math.Min(_displayStartIdx + (_displayCount * 2), _records.Count);
                     i++)
                {
                    // Remote records are skipped. A thumbnail with an undefined pixel format
                    // counts as missing.
                    if (!(_records[i] is RemoteRecord) &&
                        (_records[i].Thumbnail == null ||
                         _records[i].Thumbnail.PixelFormat == PixelFormat.Undefined))
                        _records[i].GetThumbnail();
                }

            }
        }

        /// <summary>
        ///     Возвращает список записей, которые отображает контрол в данный момент
        /// </summary>
        /// <returns></returns>
        public List<BaseRecord> GetDisplayedRecords()
        {
            // Empty panels are left out, so the result can be shorter than the panel count.
            return (from panel in _panels where panel.ParentRecord != null select panel.ParentRecord).ToList();
        }

        /// <summary>
        /// CancelAsync only raises a flag, so each event is also set to release a worker blocked on
        /// it. The overview worker still finishes its one-second sleep before it sees the flag.
        /// </summary>
        public void CancelThumbnailPreparationAndOverview()
        {
            //Прерывание процессов подготовки превью и обзора журнала
            if (_bwThumbPreparer != null)
            {
                _bwThumbPreparer.CancelAsync();
                _mreThumbPreparer.Set();
            }
            if (_bwOverview != null)
            {
                _bwOverview.CancelAsync();
                _mreOverview.Set();
            }
        }

        #endregion Подготовка превью записей

        #region Добавление новых записей в начало списка

        public void PrependRecords(List<BaseRecord> newRecs)
        {
            // Requires SetRecords to have been called first.
            int oldRecCount = _records.Count;
            // Walking newRecs backwards while inserting at index 0 keeps their order at the head
            // of the list. Records already present are skipped.
            for (int i = newRecs.Count - 1; i >= 0; i--)
            {
                if (!_records.Contains(newRecs[i]))
                {
                    _records.Insert(0, newRecs[i]);
                }
            }

            if (_records.Count > oldRecCount && !IsOverviewOn)
            {
                _scrollRight = false;
                // Setting the start to 1 and scrolling left by one brings the view back to index
                // 0, refreshes every panel and raises Scrolled. This is skipped during an overview
                // so it does not jump.
                _displayStartIdx = 1;
                ScrollRecords();
                SelectPanel(_panels[0]);
            }

            UpdateScrollBar();
        }

        #endregion Добавление новых записей в начало списка


        #region Прокрутка записей
        private void UpdateScrollBar()
        {
            //Если записей больше, чем панелей, используется горизонтальная прокрутка
            if (_records.Count > _panels.Count)
            {
                scrollBar.Visible = true;
                scrollBar.Maximum = _records.Count - _panels.Count;
                scrollBar.LargeChange = _panels.Count;
                // A new list or prepended records always return the scroll position to the start.
                scrollBar.Value = 0;
            }
            else
            {
                scrollBar.Visible = false;
            }
        }

        /// <summary>
        ///     Обработчик события прокрутки списка записей журнала
        ///     Обеспечивает изменения содержимого панелей записей журнала
        /// </summary>
        /// <param name="sender">Объект - источник события</param>
        /// <param name="eventArgs">Аргументы события</param>
        private void ScrollBar_ValueChanged(object sender, ScrollEventArgs eventArgs)
        {
            if (_records == null)
            {
                return;
            }

            int newValue = eventArgs.NewValue;
            if (newValue <= _records.Count || newValue >= 0)
            {
                int offset;
                // Converts the absolute scroll bar value into a direction and a distance. An
                // unchanged value returns early, so a value equal to _displayStartIdx causes no
                // further scroll.
                if (newValue > _displayStartIdx)
                {
                    _scrollRight = true;
                    offset = newValue - _displayStartIdx;
                }
                else if (newValue < _displayStartIdx)
                {
                    _scrollRight = false;
                    offset = _displayStartIdx - newValue;
                }
                else
                {
                    return;
                }

                ScrollRecords(offset);
            }
        }

        /// <summary>
        ///     Осуществление прокрутки списка записей журнала
        /// </summary>
        /// <param name="offset">Число записей, на которое нужно прокрутить список влево или вправо</param>
        private void ScrollRecords(int offset = 1)
        {
            // The signed delta keeps the direction in _scrollRight and the distance in offset. A
            // scroll that would start before index 0 or end past the last record is ignored. For
            // example, with 20 records, 5 panels and start 15, a right scroll gives stop index 21
            // and does nothing.
            int scrollDelta = _scrollRight ? offset : -offset;
            int displayStopIdx = (_displayStartIdx + _displayCount) + scrollDelta;
            int numberOfAllRecords = _records == null ? 0 : _records.Count;
            if ((_displayStartIdx + scrollDelta) < 0 && !_scrollRight)
            {
                return;
            }

            if (displayStopIdx > numberOfAllRecords && _scrollRight)
            {
                return;
            }

            // Send runs the panel update synchronously on the control's context, so the overview
            // thread waits until the panels show the new records before it selects one.
            _syncContext.Send(
                obj =>
                {
                    //Перемещение панелей записи вперед или назад на заданное число позиций
                    bool selectedPanelUpdated = false;
                    _displayStartIdx = _displayStartIdx + scrollDelta;
                    displayStopIdx = displayStopIdx + scrollDelta;
                    for (int i = 0; i < _panels.Count && _displayStartIdx + i < _records.Count; i++)
                    {
                        _panels[i].ParentRecord = _records[_displayStartIdx + i];

                        //Если панель содержит выбранную запись журнала, ее нужно выделить
                        if (_selectedRecord == _records[_displayStartIdx + i])
                        {
                            SelectPanel(_panels[i]);
                            selectedPanelUpdated = true;
                        }
                    }

                    //Снять выделение с панели, если выбранная запись, расположенная на ней, больше не отображается
                    if (!selectedPanelUpdated)
                    {
                        SelectPanel(null);
                    }

                    scrollBar.Value = _displayStartIdx;
                    // Requires SetRecords to have been called first, because it creates the
                    // preparer event.
                    _mreThumbPreparer.Set();
                    OnScrolled();
                },
                null);
        }

        /// <summary>
        ///     Прокрутка ленты записей журнала колесом мыши
        /// </summary>
        private void RecordList_MouseWheel(object sender, MouseEventArgs e)
        {
            // Panels forward their wheel events here too. Events are ignored while the cursor is
            // outside the control. Wheel toward the user (negative delta) scrolls right.
            if (!ClientRectangle.Contains(PointToClient(Cursor.Position)))
                return;

            _scrollRight = e.Delta < 0;
            if (_scrollRight)
            {
                if (scrollBar.Value < scrollBar.Maximum)
                    scrollBar.Value++;
            }
            else if (scrollBar.Value > scrollBar.Minimum)
            {
                scrollBar.Value--;
            }
        }
        #endregion Прокрутка записей

        #region Взаимодействие с панелями записей

        /// <summary>
        ///     Обработка случая с наведением курсора мыши на список записей журнала
        /// </summary>
        private void RecordList_MouseEnter(object sender, EventArgs e)
        {
            // Focus is taken so that wheel events reach the control.
            if (ClientRectangle.Contains(PointToClient(Cursor.Position)))
            {
                Focus();
            }
        }

        /// <summary>
        ///     Обработка случая с уводом курсора мыши из списка записей журнала
        /// </summary>
        private void RecordList_MouseLeave(object sender, EventArgs e)
        {
            // Leave also fires when moving between panels. Focus goes back to the parent only when
            // the cursor has left the whole control.
            if (!ClientRectangle.Contains(PointToClient(Cursor.Position)))
            {
                Parent.Focus();
            }
        }

        /// <summary>
        ///     Выделяет панель записи журнала из списка. Метод должен вызываться, когда нужно выделить какую-либо запись журнала
        /// </summary>
        /// <param name="panel">Панель записи, которую нужно выделить</param>
        /// <param name="deleteEvent">Удалить ли пометку о событии в журнале Событий</param>
        /// <param name="startPlaying">Запустить ли проигрывание записи</param>
        private void SelectPanel(RecordPanel panel, bool deleteEvent = false, bool startPlaying = false)
        {
            // Nothing is selected or raised until a click or an overview sets _selectEnabled.
            if (!_selectEnabled)
                return;

            //Снятие выделения с предыдущей панели записи (если таковая была)
            if (_selectedPanel != null)
            {
                _selectedPanel.IsSelected = false;
            }

            //Установка новой выделенной панели
            _selectedPanel = panel;

            //Выделение новой панели
            if (_selectedPanel != null)
            {
                _selectedPanel.IsSelected = true;

                //Установка новой выбранной записи архива событий и вызов соответствующего события
                //Не выполняется, если запись не изменилась и не требуется запуск проигрывания
                if (_selectedRecord != panel.ParentRecord || startPlaying)
                {
                    _selectedRecord = panel.ParentRecord;
                    OnSelectedRecordChanged(_selectedRecord, deleteEvent, startPlaying);
                }
            }
            else if (_records.Count == 0)
            {
                OnSelectedRecordChanged(null, false, false);
            }
        }

        /// <summary>
        ///     Запуск обзора записей журнала
        /// </summary>
        public void StartOverview()
        {
            // BeginInvoke returns before the overview has actually started.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(StartOverview_ThreadSafe));
                return;
            }
            StartOverview_ThreadSafe();
        }

        private void StartOverview_ThreadSafe()
        {
            if (IsOverviewOn)
                return;

            // Starts again from the first record if the selection is already the last record, or
            // if nothing has been selected yet.
            if (_records.IndexOf(_selectedRecord) == _records.Count - 1 || !_selectEnabled)
            {
                _selectEnabled = true;
                scrollBar.Value = scrollBar.Minimum;
                SelectPanel(_panels[0]);
            }

            // If the selected record is not on a visible panel, the panel index is -1. The first
            // step then moves it to panel 0.
            _overviewCurRecordIndex = _records.IndexOf(_selectedRecord);
            _overviewCurPanelIndex = _panels.IndexOf(_selectedPanel);

            //Снятие публикации события для выбранной записи
            EventManager.Unpublish(_selectedRecord);

            _mreOverview.Set();
            IsOverviewPaused = false;
            OnOverviewStarted();
        }

        public void StopOverview()
        {
            // Also clears a pause and always raises OverviewFinished, even if no overview was
            // running.
            _mreOverview.Reset();
            IsOverviewPaused = false;
            OnOverviewFinished();
        }

        public void PauseOverview()
        {
            _mreOverview.Reset();
            // Unlike StopOverview, the paused flag keeps IsOverviewOn true and OverviewFinished is
            // not raised.
            IsOverviewPaused = true;
        }

        public void ResumeOverview()
        {
            _mreOverview.Set();
            IsOverviewPaused = false;
        }

        /// <summary>
        ///     Автоматическое выделение записей журнала Intercom для "предпросмотра"
        /// </summary>
        private void bwOverview_DoWork(object sender, DoWorkEventArgs e)
        {
            // Worker threads otherwise use the system culture rather than the application culture.
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name =
                    "Обзор записей журнала Intercom";
            
            while (!_bwOverview.CancellationPending)
            {
                // Blocks while the overview is stopped or paused. The state is checked again after
                // the sleep because stop, pause or cancel may happen during the interval.
                _mreOverview.Wait();
                Thread.Sleep(_overviewIntervalMs);
                if (!IsOverviewPaused && !_bwOverview.CancellationPending && _mreOverview.IsSet)
                {
                    _syncContext.Send(obj => OverviewNextRecord(), null);
                }
            }
        }

        /// <summary>
        ///     Осуществляет замену той записи, которая превью которой отображается в текущий момент на следующую в списке записей записью
        /// </summary>
        private void OverviewNextRecord()
        {
            try
            {
                //Если не достигнут конец визуального списка записей текущей коллекции, осуществляем переход к следующей панели и отображаем записи, хранящиеся там
                if (_overviewCurPanelIndex < _panels.Count - 1)
                {
                    _overviewCurPanelIndex++;
                }
                //Иначе нужно сначала прокрутить список записей на одну запись вправо, а затем продолжить обзор
                else
                {
                    _scrollRight = true;
                    ScrollRecords();
                }

                // If a resize removed panels, the panel index may exceed the new count. Each step
                // scrolls right and moves the index back until it fits.
                while (_overviewCurPanelIndex > _panels.Count - 1)
                {
                    _scrollRight = true;
                    ScrollRecords();
                    _overviewCurPanelIndex--;
                }

                //Переход к следующей записи; по достижении конца списка обзор останавливается
                if (_overviewCurRecordIndex < _records.Count - 1)
                {
                    _overviewCurRecordIndex++;
                }
                else
                {
                    StopOverview();
                    return;
                }

                _selectEnabled = true;
                // Overview selections ask for the event mark to be removed, but not for playback
                // to start.
                SelectPanel(_panels[_overviewCurPanelIndex], true);
            }
            catch (Exception ex)
            {
                // Catching here keeps the overview loop alive. An exception escaping DoWork would
                // end the worker.
                ExceptionManager.Publish(new Exception(ErrorMessages.OverviewNextRecordError, ex));
            }
        }

        /// <summary>
        ///     Обработка случая с щелчком по записи журнала
        /// </summary>
        private void RecordPanel_Click(object sender, EventArgs e)
        {
            if (IsOverviewOn)
            {
                StopOverview();
            }

            // Empty panels ignore clicks. A click on a record always starts playback and removes
            // the event mark.
            if ((sender as RecordPanel).ParentRecord != null)
            {
                _selectEnabled = true;
                SelectPanel(sender as RecordPanel, true, true);
            }
        }

        /// <summary>
        ///     Обработка случая с выполнением кастомного действия
        /// </summary>
        private void RecordPanel_CustomActionPerformed(RecordPanel sender, CustomAction action)
        {
            // Any custom action on a panel stops the overview, even when none is running.
            StopOverview();
        }
        #endregion Взаимодействие с панелями записей
    }
}
