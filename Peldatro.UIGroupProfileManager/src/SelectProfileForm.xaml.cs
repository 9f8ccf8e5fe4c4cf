/*
 * A WPF dialog for changing the current video profile of many cameras at once. It copies the
 * caller's settings and wraps each copy in a GridPresentationDevice row with as many profile
 * columns as the largest profile count. It then shows the rows of one group, narrowed by an
 * optional text filter and ordered by the last header sort. Rows flow from _allDeviceCollection to
 * _selectedGroupDeviceCollection (the group), then to _displayedFilteredDeviceCollection (the
 * filter), and from there into a fresh view model bound as DataContext. Selection lives both in
 * the grid's SelectedItems and in each row's IsSelected, and the checkbox, header checkbox, Ctrl+A
 * and Space handlers keep the two in step. Save returns the edited copies, while Cancel returns
 * the caller's list unchanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Input;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using VideoSource;
using DataGrid = System.Windows.Controls.DataGrid;
using MessageBox = System.Windows.MessageBox;
using Binding = System.Windows.Data.Binding;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Peldatro.HotKeysManagement;


namespace Peldatro.UIGroupProfileManager
{
    
    public partial class SelectProfileForm : Window
    {
        /// <summary>
        /// Largest profile count over all devices; it sets how many profile columns are created and
        /// how many columns each row is built with.
        /// </summary>
        private int _maxCountProfiles;
        /// <summary>
        /// The caller's list, kept by reference; it is never edited here and is what Cancel hands
        /// back.
        /// </summary>
        private readonly List<CameraProfileGroupSelectSettings> _currentInputDeviceSettings;
        /// <summary>
        /// Copies built by CloneProfileSetting in Init; profile changes made in the grid go to
        /// these, and Save hands this list back.
        /// </summary>
        private List<CameraProfileGroupSelectSettings> _editingInputDeviceSettings;
        /// <summary>
        /// One row per copied setting across every group; group filtering always starts again from
        /// this list.
        /// </summary>
        private List<GridPresentationDevice> _allDeviceCollection;
        private ObservableCollection<HeaderCell> _headerCollection;
        private ObservableCollection<GridPresentationDevice> _selectedGroupDeviceCollection;
        /// <summary>
        /// Same instance as _selectedGroupDeviceCollection when the filter box is empty, so sorting
        /// one sorts both; with filter text it is a separate collection of matching rows.
        /// </summary>
        private ObservableCollection<GridPresentationDevice> _displayedFilteredDeviceCollection;
        private ProfileSelecterViewModel _viewModel;
        /// <summary>
        /// Stays null until a header asks for a sort or SortDeviceCollection first runs and picks
        /// the first header.
        /// </summary>
        private HeaderCell _sortHeader;
        private SortDirection _sortDirection;
        private SortingParameter _sortParameter = SortingParameter.Address;
        /// <summary>
        /// True only between mouse down and mouse up on a row checkbox, so the grid's selection
        /// handler can tell a checkbox click from a plain row click.
        /// </summary>
        private bool _isCheckBoxSelectedLogic;

        /// <summary>
        /// Static, so all instances share one command object; the Ctrl+A gesture is attached in
        /// AddHotKeysCommandsToDataGrid.
        /// </summary>
        public static RoutedCommand SelectAllCommand = new RoutedCommand();

        /// <summary>
        /// Null until Save or Cancel sets it.
        /// </summary>
        public List<CameraProfileGroupSelectSettings> ChangedDeviceProfileSettings { get; private set; }

        /// <summary>
        /// Maps the selected filter field back to a SortingParameter by comparing its text with the
        /// same Messages strings that FillFilterControl puts in the list; text matching none of the
        /// first six, including DeviceFPS, yields FPS.
        /// </summary>
        private SortingParameter _filterParameter
        {
            get
            {
                var filterItem = cbFilterItem.SelectedItem.ToString();
                if (filterItem == Messages.DeviceTitle) return SortingParameter.Title;
                if (filterItem == Messages.DeviceAddress) return SortingParameter.Address;
                if (filterItem == Messages.DeviceModel) return SortingParameter.Model;
                if (filterItem == Messages.DeviceProfile) return SortingParameter.ProfileName;
                if (filterItem == Messages.DeviceCodec) return SortingParameter.CodecName;
                if (filterItem == Messages.DeviceResolution) return SortingParameter.Resolution;
                return SortingParameter.FPS;
            }
        }

        /// <summary>
        /// The index order must match the item order of cbFilterPredicate: 0 include, 1 not
        /// include, 2 equal, 3 not equal; any other index, including -1 for no selection, falls
        /// back to Include.
        /// </summary>
        private ComparisonSign _filterComparisonSign
        {
            get
            {
                switch (cbFilterPredicate.SelectedIndex)
                {
                    case 0: return ComparisonSign.Include;
                    case 1: return ComparisonSign.NotInclude;
                    case 2: return ComparisonSign.Equal;
                    case 3: return ComparisonSign.NotEqual;
                    default: return ComparisonSign.Include;
                }
            }
        }

        private readonly Random _random = new Random();


        public SelectProfileForm()
        {
            InitializeComponent();

            var defaultDeviceList = new List<CameraProfileGroupSelectSettings>();
            // Builds 21 demo devices, each with a random IPv4 address whose octets are drawn from
            // 0 to 253.
            for (var i = 0; i < 21; i++)
            {
                var profiles = new DeviceProfiles();
                {
                    profiles.ConString = new ConString()
                    {
                        ip = IPAddress.Parse($"{_random.Next(254)}.{_random.Next(254)}.{_random.Next(254)}.{_random.Next(254)}")
                            .ToString()
                    };
                }
                // Random.Next(2, 6) has an exclusive upper bound, so each device gets 2 to 5
                // profiles.
                var profileAmount = _random.Next(2, 6);
                for (var j = 1; j <= profileAmount; j++)
                {
                    profiles.Add(
                        new VideoProfileInfo($"{j}")
                        {
                            Name = $"Cam{i}Profile {j}",
                            VideoFormat = _random.Next(2) == 0
                                ? StreamFormat.H265
                                : StreamFormat.H264,
                            Resolution = new VideoResolution(_random.Next(100, 1500), _random.Next(100, 1500)),
                            FrameRate = _random.Next(10, 60),
                            IsEnable = profileAmount > 2 ? _random.Next(5) != 0 : true
                        });
                    // Devices with more than two profiles disable each one with a chance of one in
                    // five; the disabled count can reach profileAmount only after the last Add,
                    // and then every profile is re-enabled so Current below always has an enabled
                    // profile to pick.
                    if (profiles.Where(pr => pr.IsEnable == false).ToList().Count == profileAmount)
                        profiles.ToList().ForEach(pr => pr.IsEnable = true);
                }
                // Picks Current uniformly among the enabled profiles.
                profiles.Current = profiles.Where(pr => pr.IsEnable == true).ToList()[
                    _random.Next(profiles.Where(pr => pr.IsEnable == true).ToList().Count)];
                // About one name in four gets a "-chN" suffix, and each device is placed at random
                // into "Group 0", "Group 1" or "Group 2".
                defaultDeviceList.Add(new CameraProfileGroupSelectSettings()
                {
                    Name = _random.Next(4) >= 1
                        ? $"Camera {i}"
                        : $"Camera {i}-ch{_random.Next(4)}",
                    Model = $"Model {i}",
                    Group = $"Group {_random.Next(3)}",
                    Profiles = profiles
                });
            }
            _currentInputDeviceSettings = defaultDeviceList;

            AddHotKeysCommandsToDataGrid();
            // The initial group is also random, so the demo can open on any of the three groups.
            FillGroupControl($"Group {_random.Next(3)}");
            FillFilterControl();
            Init();
        }

        public SelectProfileForm(List<CameraProfileGroupSelectSettings> cameraCustomSettings, string selectGroupName, string Mode)
        {
            InitializeComponent();
            // An empty Mode leaves the plain title; otherwise Mode is appended in brackets, e.g.
            // "Title [Edit]".
            Title = Mode == "" ? Messages.DefaultTitle : Messages.DefaultTitle + " [" + Mode + "]";
            _currentInputDeviceSettings = cameraCustomSettings;
            AddHotKeysCommandsToDataGrid();
            // Group and filter combos are filled before Init because Init reads cbGroup.Text to
            // choose the group to show. A selection event raised while filling finds
            // _allDeviceCollection still null, and the null checks along the update chain make it
            // do nothing.
            FillGroupControl(selectGroupName);
            FillFilterControl();
            Init();
        }

        /// <summary>
        /// Requires a non-empty input list: Max throws on an empty sequence, and FillGroupControl
        /// already reads listGroup[0]. _maxCountProfiles must be set before the rows and headers
        /// are built, since both size themselves by it.
        /// </summary>
        private void Init()
        {
            _editingInputDeviceSettings = CloneProfileSetting(_currentInputDeviceSettings);
            _maxCountProfiles = _editingInputDeviceSettings.Max(pr => pr.Profiles.Count);
            _allDeviceCollection = CreateGridPresentationsDevices(_editingInputDeviceSettings, _maxCountProfiles);
            // Besides building the header cells, this adds the matching grid columns, which
            // SetDefaultDataGridColumnWidth later indexes.
            _headerCollection = CreateDataGridHeaders();

            UpdateDisplayedItemByGroup(cbGroup.Text);
            SetDataGridColumnRowHeight();
            SetDefaultDataGridColumnWidth();
        }

        /// <summary>
        /// Resets the view to a whole group: clears the filter text and all selection, sorts with
        /// the current sort state, and rebinds. Sorting happens after the two collection fields are
        /// made the same instance, so the displayed collection is sorted too.
        /// </summary>
        private void UpdateDisplayedItemByGroup(string group)
        {
            _selectedGroupDeviceCollection = FilterDeviceCollectionByGroup(group);
            _displayedFilteredDeviceCollection = _selectedGroupDeviceCollection;
            // If the box held text, clearing it raises its text-changed event, which re-enters
            // here once through UpdateDisplayedItemByUserFilter. The second pass sets an already
            // empty text, so it stops there.
            tbFilterContent.Text = "";
            UpdateUIAfterSelectedChange();
            UpdateFilterResultStatusText();
            UnselectAllDevice();
            SortDeviceCollection(ref _selectedGroupDeviceCollection);
            FillDataGrid(_selectedGroupDeviceCollection);
        }

        /// <summary>
        /// Clears IsSelected on rows of every group, not only the shown one, then clears the grid's
        /// selection and refreshes the header checkbox and the counters.
        /// </summary>
        private void UnselectAllDevice()
        {
            if (_allDeviceCollection != null)
                if (_allDeviceCollection.Count > 0)
                {
                    if (_allDeviceCollection.Any(device => device.IsSelected))
                        _allDeviceCollection.ForEach(device => { device.IsSelected = false; });
                }

            dgProfileGrid.SelectedItems.Clear();
            UpdateHeaderCheckBoxState();
            UpdateUIAfterSelectedChange();
        }

        /// <summary>
        /// Rebuilds the group collection from _allDeviceCollection on every call, so each filter
        /// starts from the whole group rather than from the previous result. Rows selected before
        /// the change are unselected at the end.
        /// </summary>
        private void UpdateDisplayedItemByUserFilter()
        {
            _selectedGroupDeviceCollection = FilterDeviceCollectionByGroup(cbGroup.SelectedItem?.ToString());
            if (_selectedGroupDeviceCollection == null) return;
            if (tbFilterContent.Text == "")
            {
                UpdateDisplayedItemByGroup(cbGroup.SelectedItem?.ToString());
                return;
            }
            _displayedFilteredDeviceCollection = FilterDeviceCollectionByUserSettings();

            // A filter with no matches clears the currently bound collection instead of binding an
            // empty one, because FillDataGrid ignores empty input.
            if (_displayedFilteredDeviceCollection.Count == 0)
                ClearDataGrid();
            else
            {
                SortDeviceCollection(ref _displayedFilteredDeviceCollection);
                FillDataGrid(_displayedFilteredDeviceCollection);
            }
            UpdateFilterResultStatusText();
            UpdateUIAfterSelectedChange();
            UnselectAllDevice();
        }

        private void UpdateFilterResultStatusText()
        {
            // Skipped before Init has built the collections; otherwise it shows the displayed
            // count followed by the group count.
            if (_displayedFilteredDeviceCollection is null || _selectedGroupDeviceCollection is null)
                return;
            else lbFilteNumResultFilter.Content = string.Format(Messages.FiltrResultString,
                $"{_displayedFilteredDeviceCollection.Count}", $"{_selectedGroupDeviceCollection.Count}");
        }

        private void UpdateUIAfterSelectedChange()
        {
            if (_selectedGroupDeviceCollection == null) return;
            // Counts selected rows in the whole group, not only the filtered ones; the four
            // profile buttons are enabled only when this count is at least one.
            var selected = _selectedGroupDeviceCollection.Where(device => device.IsSelected).Count();
            lbSelected.Content = string.Format(Messages.Selected, $"{selected}");
            var btEnable = selected > 0;
            btSelectPrevProfile.IsEnabled = btEnable;
            btSelectNextProfile.IsEnabled = btEnable;
            btSelectFirstProfile.IsEnabled = btEnable;
            btSelectLastProfile.IsEnabled = btEnable;
        }

        /// <summary>
        /// Returns null before Init; otherwise a new collection holding, in _allDeviceCollection
        /// order, the rows whose Group equals the given name exactly.
        /// </summary>
        private ObservableCollection<GridPresentationDevice> FilterDeviceCollectionByGroup(string group)
        {
            if (_allDeviceCollection == null) return null;
            var collection = new ObservableCollection<GridPresentationDevice>();
            foreach (var device in from item in _allDeviceCollection where item.CameraProfileSettings.Group == @group select item)
            {
                collection.Add(device);
            }
            return collection;
        }

        /// <summary>
        /// Returns null when no displayed row is selected; otherwise it returns every selected row
        /// of the current group.
        /// </summary>
        private List<GridPresentationDevice> GetSelectedDevices()
        {
            if (_displayedFilteredDeviceCollection == null)
                throw new ArgumentNullException(nameof(_displayedFilteredDeviceCollection));
            if (_displayedFilteredDeviceCollection.Any(device => device.IsSelected))
                return _selectedGroupDeviceCollection.Where(device => device.IsSelected).ToList();
            else return null;
        }

        #region События изменения данных внутри dataGrid

        #region События изменения предиката фильтрации данных

        private void tbFilterContent_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every text change re-runs the full group filter, sort and rebind.
            UpdateDisplayedItemByUserFilter();
        }

        private void cbFilterPredicate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When tbFilterContent does not exist yet, null passes this test, but
            // UpdateDisplayedItemByUserFilter then returns early because no rows have been built.
            // With an empty box, changing the predicate would not change the result, so nothing is
            // done.
            if (tbFilterContent?.Text != "")
                UpdateDisplayedItemByUserFilter();
        }

        private void cbFilterItem_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (tbFilterContent?.Text != "")
                UpdateDisplayedItemByUserFilter();
        }

        #endregion

        #region Фильтрация данных по пользовательским установкам

        /// <summary>
        /// Keeps each group row that passes the chosen sign for the chosen field, in group order.
        /// The comparison ignores case, e.g. Include "cam" on the title field keeps "Camera 3", and
        /// NotInclude drops it.
        /// </summary>
        private ObservableCollection<GridPresentationDevice> FilterDeviceCollectionByUserSettings()
        {
            var collection = new ObservableCollection<GridPresentationDevice>();
            foreach (var device in _selectedGroupDeviceCollection)
            {
                if (_filterComparisonSign == ComparisonSign.Equal
                    && CheckEqualValueinDevice(device, _filterParameter, tbFilterContent.Text))
                {
                    collection.Add(device);
                    continue;
                }
                if (_filterComparisonSign == ComparisonSign.NotEqual
                    && !CheckEqualValueinDevice(device, _filterParameter, tbFilterContent.Text))
                {
                    collection.Add(device);
                    continue;
                }
                if (_filterComparisonSign == ComparisonSign.Include
                    && CheckIncludeValueinDevice(device, _filterParameter, tbFilterContent.Text))
                {
                    collection.Add(device);
                    continue;
                }
                if (_filterComparisonSign == ComparisonSign.NotInclude
                    && !CheckIncludeValueinDevice(device, _filterParameter, tbFilterContent.Text))
                {
                    collection.Add(device);
                    continue;
                }
            }
            return collection;
        }

        /// <summary>
        /// Looks only at cells whose ContentStrings has the field and returns true at the first
        /// whose text equals the value ignoring case. A field found in several cells therefore
        /// matches when any one does, so NotEqual keeps only rows where no cell equals it.
        /// </summary>
        private bool CheckEqualValueinDevice(GridPresentationDevice device, SortingParameter parameter, string value)
        {
            var result = false;
            foreach (var cell in device.CellCollection?.Where(cell =>
                cell.ContentStrings != null && cell.ContentStrings.ContainsKey(parameter)))
            {
                result = cell.ContentStrings.SingleOrDefault(pair => pair.Key == parameter).Value.ToLower().Equals(value.ToLower());
                if (result) return result;
            }
            return result;
        }

        /// <summary>
        /// Same scan as CheckEqualValueinDevice, but tests for a substring, so NotInclude keeps a
        /// row only when no cell contains the text.
        /// </summary>
        private bool CheckIncludeValueinDevice(GridPresentationDevice device, SortingParameter parameter, string value)
        {
            var result = false;
            foreach (var cell in device.CellCollection.Where(cell => cell.ContentStrings != null && cell.ContentStrings.ContainsKey(parameter)))
            {
                result = cell.ContentStrings.SingleOrDefault(pair => pair.Key == parameter).Value.ToLower().Contains(value.ToLower());
                if (result) return result;
            }
            return result;
        }

        #endregion

        #region Реакция на событие сортировки данных, запроспенное сортировщиком

        private void HeaderCell_SortCommandReceived(HeaderCell sender, SortDirection direction, SortingParameter parameter)
        {
            // Keeps the sender, direction and field so later group or filter changes reuse the
            // same ordering.
            _sortHeader = sender;
            _sortDirection = direction;
            _sortParameter = parameter;
            SortAndDisplayDeviceCollection();
        }

        private void SortAndDisplayDeviceCollection()
        {
            if (_sortHeader == null) return;
            // Resets the arrow of every other header, so at most one header shows a direction.
            _viewModel?.Headers?.Where(header => header != _sortHeader)?.ToList()
                .ForEach(header => { header.CurrentSortDirection = SortDirection.None; });
            // A real direction sorts the displayed rows in place and keeps the selection.
            // Direction None goes through the full filter path instead, which rebuilds the rows
            // and clears the selection.
            if (_sortDirection != SortDirection.None)
            {
                SortDeviceCollection(ref _displayedFilteredDeviceCollection);
                UpdateUIAfterSelectedChange();
                FillDataGrid(_displayedFilteredDeviceCollection);
            }
            else UpdateDisplayedItemByUserFilter();
        }

        /// <summary>
        /// Sorts in place: the items are copied out, sorted and added back, so the same
        /// ObservableCollection instance, possibly bound to the grid, is kept. On the first call
        /// the first header (the device column) becomes the sort header, and with the default
        /// parameter rows are ordered by address.
        /// </summary>
        private void SortDeviceCollection(ref ObservableCollection<GridPresentationDevice> unsortCollection)
        {
            if (unsortCollection is null || _headerCollection is null)
                return;
            if (_sortHeader == null)
            {
                _sortHeader = _headerCollection.First();
                _sortHeader.CurrentSortDirection = _sortDirection;
            }
            var sortableArray = unsortCollection.ToArray();
            // The header's column number tells the comparer which cell of each row to read the
            // field from.
            Array.Sort(sortableArray, new GridPresentationDeviceComparer(_sortDirection, _sortParameter, _sortHeader.ColumnNumber));
            unsortCollection.Clear();
            foreach (var item in sortableArray)
                unsortCollection.Add(item);
        }
        #endregion
        #endregion

        #region Создание элементов управления (Чекбокс выбора группы, чекбокс фильтра, Грид калонок таблицы, WiewModel)-----------------------------------------------------------------------

        /// <summary>
        /// Collects distinct group names in input order. Several groups are sorted and offered in
        /// the combo. A single group is shown but with the combo and its label hidden, since there
        /// is nothing to choose.
        /// </summary>
        private void FillGroupControl(string defaultGroup)
        {
            cbGroup.Items.Clear();
            var collection = new System.Collections.ObjectModel.ObservableCollection<string>();
            var listGroup = new List<string>();
            foreach (var item in _currentInputDeviceSettings)
                if (!listGroup.Contains(item.Group))
                    listGroup.Add(item.Group);
            if (listGroup.Count > 1)
            {
                // List.Sort uses culture-aware string order, so "Group 10" sorts before "Group 2".
                listGroup.Sort();
                foreach (var @group in listGroup)
                    collection.Add(@group);
                cbGroup.ItemsSource = collection;
            }
            else
            {
                collection.Add(listGroup[0]);
                cbGroup.ItemsSource = collection;
                cbGroup.Visibility = Visibility.Hidden;
                lbGroup.Visibility = Visibility.Hidden;
            }
            // A default group not found in the list falls back to the first entry.
            var index = cbGroup.Items.IndexOf(defaultGroup);
            cbGroup.SelectedIndex = index != -1 ? index : 0;
        }

        private void FillFilterControl()
        {
            // This item order and text must match the comparisons in _filterParameter.
            var filterItems = new ObservableCollection<string>()
            {
                Messages.DeviceTitle,
                Messages.DeviceAddress,
                Messages.DeviceModel,
                Messages.DeviceProfile,
                Messages.DeviceCodec,
                Messages.DeviceResolution,
                Messages.DeviceFPS,
            };
            cbFilterItem.ItemsSource = filterItems;
            cbFilterItem.SelectedIndex = 0;
        }
        
        /// <summary>
        /// Builds new settings objects around cloned profile collections. Save returns this copy,
        /// while Cancel returns the list that was passed in.
        /// </summary>
        private List<CameraProfileGroupSelectSettings> CloneProfileSetting(
            List<CameraProfileGroupSelectSettings> original)
        {
            var result = new List<CameraProfileGroupSelectSettings>();
            foreach (var deviceSetting in original)
            {
                result.Add(new CameraProfileGroupSelectSettings(deviceSetting.Name, deviceSetting.Model,deviceSetting.Group,
                    (DeviceProfiles)deviceSetting.Profiles.Clone()));

            }
            return result;
        }

        /// <summary>
        /// Every row is built with maxProfilesCount profile columns, so devices with fewer profiles
        /// still line up under every header.
        /// </summary>
        private List<GridPresentationDevice> CreateGridPresentationsDevices(List<CameraProfileGroupSelectSettings> cameraSettings, int maxProfilesCount)
        {
            var result = new List<GridPresentationDevice>();
            foreach (var setting in cameraSettings)
            {
                result.Add(new GridPresentationDevice(setting, maxProfilesCount));
            }
            return result;
        }

        /// <summary>
        /// Header column numbers are 0 for the device, 1 for the model and i + 1 for profile i,
        /// e.g. three profiles give numbers 0 to 4. The grid's display index is one higher, because
        /// column 0 holds the row checkbox. Each header's binding path names the row property its
        /// cells are read from.
        /// </summary>
        private ObservableCollection<HeaderCell> CreateDataGridHeaders()
        {
            var headerCollection = new ObservableCollection<HeaderCell>();

            var headerName = new HeaderCell(
            Messages.ColumnDevice,
                new List<SortingParameter> {SortingParameter.Title, SortingParameter.Address}, 0);
            headerCollection.Add(headerName);
            headerName.SortCommandReceived += HeaderCell_SortCommandReceived;
            AddColumnToMainGrid(headerName, "NameCell");
  
            var headerModel = new HeaderCell(
                Messages.ColumnModel, new List<SortingParameter> {SortingParameter.Model}, 1);
            headerCollection.Add(headerModel);
            headerModel.SortCommandReceived += HeaderCell_SortCommandReceived;
            AddColumnToMainGrid(headerModel, "ModelCell");

            for (var i = 1; i <= _maxCountProfiles; i++)
            {
                var columnName = Messages.ColumnProfile + " " + i;
                var headerProfile = new HeaderCell(
                    columnName,
                    new List<SortingParameter>
                        {SortingParameter.ProfileName, SortingParameter.CodecName, SortingParameter.Resolution, SortingParameter.FPS},
                    i + 1);
                headerCollection.Add(headerProfile);
                headerProfile.SortCommandReceived += HeaderCell_SortCommandReceived;
                AddColumnToMainGrid(headerProfile, $"Profile{i}Cell");
            }
            return headerCollection;
        }

        /// <summary>
        /// Null or empty input leaves the current binding as it is; otherwise a new view model
        /// replaces DataContext, so the grid rebinds to the given collection and the shared
        /// headers.
        /// </summary>
        private void FillDataGrid(ObservableCollection<GridPresentationDevice> content)
        {
            if (content is null || content.Count == 0)
                return;
            _viewModel = new ProfileSelecterViewModel()
            {
                Headers = _headerCollection,
                Devices = content
            };
            DataContext = _viewModel;
        }
        #endregion

        #region Динамическое создание колонок

        /// <summary>
        /// A column whose header text already exists is not added again. Each cell is an
        /// ItemsControl bound to the row property named by dependencyColumnName, and star width
        /// shares the space left over after the minimum widths.
        /// </summary>
        private void AddColumnToMainGrid(HeaderCell header, string dependencyColumnName)
        {
            if (dgProfileGrid != null)
                if (dgProfileGrid.Columns.Any(cl => cl.Header is HeaderCell && (cl.Header as HeaderCell).Text == header.Text))
                    return;
            var templateColumn = (DataGridTemplateColumn)dgProfileGrid.Resources["TemplateColumn"];
            templateColumn.Header = header;
            var cellTemplate = new DataTemplate();
            var cellFactory = new FrameworkElementFactory(typeof(ItemsControl));
            // The inner ItemsControl takes no focus, so keyboard focus stays on the grid cell,
            // where DgProfileGrid_KeyDown reads the current column.
            cellFactory.SetValue(System.Windows.Controls.Control.FocusableProperty, false);
            cellFactory.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(dependencyColumnName) { Mode = BindingMode.TwoWay });
            cellTemplate.VisualTree = cellFactory;
            templateColumn.CellTemplate = cellTemplate;
            templateColumn.MinWidth = header.MinWidth;
            templateColumn.Width = new DataGridLength(1.0, DataGridLengthUnitType.Star);
            dgProfileGrid.Columns.Add(templateColumn);
        }
        #endregion

        #region Основные операции с таблицей

        ///<summary>
        /// Очищает таблицу и ViewModel
        ///</summary>
        private void ClearDataGrid()
        {
            // Empties whatever collection is bound as Devices; the rows themselves remain in
            // _allDeviceCollection.
            _viewModel?.Devices?.Clear();
        }

        ///<summary>
        /// Уравнивает высоту ячеек в каждой строке
        ///</summary>
        private void SetDataGridColumnRowHeight()
        {
            // Sets every cell in a row to the height of the row's tallest cell, e.g. heights 20,
            // 60 and 40 all become 60.
            foreach (var device in _allDeviceCollection)
                device.CellCollection.ToList().ForEach(cell => { cell.Height = device.CellCollection.Max(otherCell => otherCell.Height); });
        }

        ///<summary>
        /// Задает ширину системных колонок
        ///</summary>
        private void SetDefaultDataGridColumnWidth()
        {
            // Display indexes 1 and 2 are the device and model columns, since index 0 is the
            // checkbox column.
            dgProfileGrid.Columns[1].Width = 240;
            dgProfileGrid.Columns[2].Width = 80;
        }
        #endregion


        #region Чекбоксы

        #region Checkbox выбора устройства

        private void DgProfileGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // During a checkbox click the grid drops its other selected rows, so rows still
            // flagged IsSelected are put back and unflagged ones removed, leaving multi-selection
            // intact. A plain row click instead clears the flag on every row the grid deselected.
            if (_isCheckBoxSelectedLogic)
            {
                foreach (var removedItem in e.RemovedItems)
                {
                    if (((GridPresentationDevice)removedItem).IsSelected)
                        dgProfileGrid.SelectedItems.Add((GridPresentationDevice)removedItem);
                    else dgProfileGrid.SelectedItems.Remove((GridPresentationDevice)removedItem);
                }
            }
            else foreach (var removedItem in e.RemovedItems)
                    ((GridPresentationDevice)removedItem).IsSelected = false;
            // Any row the grid newly selects is flagged as selected, whichever way it was
            // selected.
            foreach (var item in e.AddedItems)
                ((GridPresentationDevice)item).IsSelected = true;
            UpdateUIAfterSelectedChange();
        }

        private void cbSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            // The handler is detached so that adding each row to SelectedItems does not run the
            // row selection logic. The removal before the final add stops it from being attached
            // twice.
            dgProfileGrid.SelectionChanged -= DgProfileGrid_SelectionChanged;
            dgProfileGrid.SelectedItems.Clear();
            foreach (var device in _displayedFilteredDeviceCollection)
            {
                dgProfileGrid.SelectedItems.Add(device);
                device.IsSelected = true;
            }
            dgProfileGrid.SelectionChanged -= DgProfileGrid_SelectionChanged;
            dgProfileGrid.SelectionChanged += DgProfileGrid_SelectionChanged;
        }

        private void cbSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            // Same detach and reattach as in cbSelectAll_Checked, while every displayed row is
            // unflagged.
            dgProfileGrid.SelectionChanged -= DgProfileGrid_SelectionChanged;
            dgProfileGrid.SelectedItems.Clear();
            foreach (var device in _displayedFilteredDeviceCollection)
            {
                device.IsSelected = false;
            }
            dgProfileGrid.SelectionChanged -= DgProfileGrid_SelectionChanged;
            dgProfileGrid.SelectionChanged += DgProfileGrid_SelectionChanged;
        }

        private void cbSelectItem_CheckedChanged(object sender, RoutedEventArgs e)
        {
            UpdateHeaderCheckBoxState();
            UpdateUIAfterSelectedChange();
        }

        private void UpdateHeaderCheckBoxState()
        {
            // Handlers are detached so that setting IsChecked below does not run the select-all or
            // unselect-all logic.
            cbSelectAll.Checked -= cbSelectAll_Checked;
            cbSelectAll.Unchecked -= cbSelectAll_Unchecked;

            if (_displayedFilteredDeviceCollection is null || _displayedFilteredDeviceCollection.Count == 0)
            {
                cbSelectAll.IsChecked = false;
                return;
            }
            // Three states: every displayed row selected gives checked, some gives null
            // (indeterminate), and none gives unchecked.
            if (_displayedFilteredDeviceCollection.All(dev => dev.IsSelected))
                cbSelectAll.IsChecked = true;
            else if (_displayedFilteredDeviceCollection.Any(dev => dev.IsSelected))
                cbSelectAll.IsChecked = null;
            else cbSelectAll.IsChecked = false;

            cbSelectAll.Checked -= cbSelectAll_Checked;
            cbSelectAll.Checked += cbSelectAll_Checked;
            cbSelectAll.Unchecked -= cbSelectAll_Unchecked;
            cbSelectAll.Unchecked += cbSelectAll_Unchecked;
        }

        private void CbSelectItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Set before the grid reacts to the click, so DgProfileGrid_SelectionChanged treats it
            // as a checkbox change.
            _isCheckBoxSelectedLogic = true;
        }

        private void CbSelectItem_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _isCheckBoxSelectedLogic = false;
        }

        #endregion

        #region Кнопки диалогового окна

        private void btSave_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and becomes that call's
            // result.
            ChangedDeviceProfileSettings = _editingInputDeviceSettings;
            DialogResult = true;
        }

        private void btCancel_Click(object sender, RoutedEventArgs e)
        {
            // Hands back the caller's own list, so no edits made in the dialog are returned.
            ChangedDeviceProfileSettings = _currentInputDeviceSettings;
            DialogResult = false;
        }
        #endregion

        #region Кнопки выбора нового профиля
        private void btSelectFirstProfile_Click(object sender, RoutedEventArgs e)
        {
            SelectNewProfileForDevices(GetSelectedDevices(), SelectProfileCommand.First);
        }

        private void btSelectPrevProfile_Click(object sender, RoutedEventArgs e)
        {
            SelectNewProfileForDevices(GetSelectedDevices(), SelectProfileCommand.Prev);
        }

        private void btSelectNextProfile_Click(object sender, RoutedEventArgs e)
        {
            SelectNewProfileForDevices(GetSelectedDevices(), SelectProfileCommand.Next);
        }

        private void btSelectLastProfile_Click(object sender, RoutedEventArgs e)
        {
            SelectNewProfileForDevices(GetSelectedDevices(), SelectProfileCommand.Last);
        }

        private void SelectNewProfileForDevices(List<GridPresentationDevice> devices, SelectProfileCommand command)
        {
            // GetSelectedDevices returns null when nothing shown is selected, which makes the
            // profile buttons do nothing.
            if (devices == null || devices.Count == 0) return;
            // Each row moves its own current profile, so rows with different profile counts step
            // independently.
            devices.ForEach(device => device.SelectNewProfileByOrder(command));
        }
        #endregion

        #region События комбобокса выбора групп

        private void cbGroup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The old bound collection is emptied first; AddedItems[0] is the newly chosen group
            // name.
            ClearDataGrid();
            UpdateDisplayedItemByGroup(e.AddedItems[0].ToString());
        }
        #endregion
        #endregion

        #region Горячие клавиши

        #region Выбор/снятие выбора устройства или выбор профиля при нажатии Space над ячейкой

        private void DgProfileGrid_KeyDown(object sender, KeyEventArgs e)
        {
            if (!(dgProfileGrid.CurrentItem is GridPresentationDevice))
                return;
            // The row index is taken from the grid's items and used to index
            // _displayedFilteredDeviceCollection, so this relies on the grid being bound to that
            // same collection in the same order; after a sort or filter both are rebuilt together.
            var device = _displayedFilteredDeviceCollection[dgProfileGrid.Items.IndexOf(dgProfileGrid.CurrentItem)];
            // Space on display index 0 toggles the row's selection. On index 3 or higher it
            // chooses the profile at index minus 3, e.g. column 5 chooses profile index 2. The
            // device and model columns ignore Space.
            var selectedColumn = dgProfileGrid.CurrentCell.Column.DisplayIndex;
            if (e.Key == Key.Space)
                if (selectedColumn == 0)
                    device.IsSelected = !device.IsSelected;
                else if (selectedColumn >= 3)
                    device.SelectNewProfileByNumber(selectedColumn - 3);
        }
        #endregion

        #region Выбор/снятие выбора всех устройств при нажатии CTRL+A

        private void AddHotKeysCommandsToDataGrid()
        {
            // The binding is added to the grid's CommandBindings, so Ctrl+A acts only while focus
            // is inside the grid.
            SelectAllCommand.InputGestures.Add(new KeyGesture(Key.A, ModifierKeys.Control));
            CommandBinding selectAllBinding = new CommandBinding(SelectAllCommand);
            selectAllBinding.Executed += SelectAllCommand_Executed;
            dgProfileGrid.CommandBindings.Add(selectAllBinding);
        }

        /// <summary>
        /// Toggles the displayed rows: if every one is selected, all are unselected; otherwise all
        /// are selected. Both the row flags and the grid's SelectedItems are updated.
        /// </summary>
        private void SelectAllCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (_displayedFilteredDeviceCollection.All(d => d.IsSelected))
            {
                _displayedFilteredDeviceCollection.ToList().ForEach(d => d.IsSelected = false);
                dgProfileGrid.SelectedItems.Clear();
            }
            else
            {
                _displayedFilteredDeviceCollection.ToList().ForEach(d => d.IsSelected = true);
                _displayedFilteredDeviceCollection.ToList().ForEach(d => dgProfileGrid.SelectedItems.Add(d));
            }
        }
        #endregion
        #endregion

        public void SetOwner(Form ownerForm)
        {
            // Setting Owner through WindowInteropHelper makes the WinForms form the native owner
            // of this WPF window, so the window stays above that form.
            var helperOwner = new System.Windows.Interop.WindowInteropHelper(this) {Owner = ownerForm.Handle};
        }

        private void ProcessKeyDown(object sender, KeyEventArgs e)
        {
            // Keys are forwarded to the shared shortcut manager only after it has been
            // initialized.
            if (WinFormsShortcutManager.Instance.IsInitialized)
                WinFormsShortcutManager.Instance.ProcessWinFormsShortcut(Keyboard.Modifiers, e.Key);
        }
    }
}
