/*
 * Builds one grid row for a camera as a list of cells: index 0 holds the name and address, index 1
 * the model, and each later index one video profile, padded with empty filler cells up to a fixed
 * slot count. The row tracks its own selection, since a mouse-down on any cell selects the whole
 * row, and it tracks one selected profile. Double-clicks and order commands write the chosen
 * profile back into the camera's profile settings, while selection by slot number only flags the
 * cell. The view-facing properties wrap single cells, or the profile slice of CellCollection, in
 * freshly built ObservableCollections. A companion comparer orders rows by one column and sort
 * key, parsing addresses, frame rates and resolutions as numbers.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using Peldatro.Camera;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace Peldatro.UIGroupProfileManager
{
    public class GridPresentationDevice : DependencyObject, IDisposable, INotifyPropertyChanged
    {
        #region property events
        public event PropertyChangedEventHandler PropertyChanged;
        void OnChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
        #endregion

        /// <summary>
        /// Number of profile slots in the row, set once in the constructor; with 7 slots and 3
        /// profiles the row gets 4 filler cells.
        /// </summary>
        int MaxCountProfiles;
        bool _IsSelected = false;

        public CameraProfileGroupSelectSettings CameraProfileSettings { get; private set; }

        #region Отображаемые ячейки
        /// <summary>
        /// The setter raises the change notification on every assignment, even if the value is
        /// unchanged, and then copies the value onto every cell so the whole row shows the same
        /// state.
        /// </summary>
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                _IsSelected = value;
                OnChanged("IsSelected");
                CellCollection.ToList().ForEach(item => item.IsSelected = value);
            }
        }

        /// <summary>
        /// The getter builds a new collection on each call, so adding to or removing from it does
        /// not change the row, but the cell objects are shared.
        /// </summary>
        public ObservableCollection<ContentCell> ProfilesCellCollection
        {
            get { return new ObservableCollection<ContentCell>(CellCollection.Skip(2)); }
            // Overwrites existing slots in order from index 2 and never adds any; a value longer
            // than the existing profile slots makes the indexer throw.
            set
            {
                int index = 2;
                foreach( var item in value)
                {
                    CellCollection[index] = item;
                    index++;
                }
            }
        }
        /// <summary>
        /// The setter stores the first item, or null when the given collection is empty.
        /// </summary>
        public ObservableCollection<ContentCell> NameCell
        {
            get { return new ObservableCollection<ContentCell> { CellCollection[0] }; }
            set { CellCollection[0] = value.FirstOrDefault(); }
        }
        public ObservableCollection<ContentCell> ModelCell
        {
            get { return new ObservableCollection<ContentCell> { CellCollection[1] }; }
            set { CellCollection[1] = value.FirstOrDefault(); }
        }

        /// <summary>
        /// Profile1Cell to Profile7Cell map slots 0 to 6 onto CellCollection indexes 2 to 8; a row
        /// with fewer slots throws on the missing ones.
        /// </summary>
        public ObservableCollection<ContentCell> Profile1Cell {

            get {  return GetProfileCell(0); }
            set {  SetProfileCell(value, 0); }
        }
        public ObservableCollection<ContentCell> Profile2Cell
        {
            get { return GetProfileCell(1); }
            set { SetProfileCell(value, 1); }
        }
        public ObservableCollection<ContentCell> Profile3Cell
        {
            get { return GetProfileCell(2); }
            set { SetProfileCell(value, 2); }
        }
        public ObservableCollection<ContentCell> Profile4Cell
        {
            get { return GetProfileCell(3); }
            set { SetProfileCell(value, 3); }
        }
        public ObservableCollection<ContentCell> Profile5Cell
        {
            get { return GetProfileCell(4); }
            set { SetProfileCell(value, 4); }
        }
        public ObservableCollection<ContentCell> Profile6Cell
        {
            get { return GetProfileCell(5); }
            set { SetProfileCell(value, 5); }
        }
        public ObservableCollection<ContentCell> Profile7Cell
        {
            get { return GetProfileCell(6); }
            set { SetProfileCell(value, 6); }
        }

        /// <summary>
        /// Returns null rather than an empty collection when the slot holds null, for example after
        /// a setter was given an empty collection.
        /// </summary>
        ObservableCollection<ContentCell> GetProfileCell(int profileNumber)
        {
            if (ProfilesCellCollection[profileNumber] == null)
                return null;
            return new ObservableCollection<ContentCell> { ProfilesCellCollection[profileNumber] };
        }
        /// <summary>
        /// Writes into the matching profile slot of CellCollection, after the name and model
        /// cells.
        /// </summary>
        void SetProfileCell(ObservableCollection<ContentCell> value, int profileNumber) => CellCollection[profileNumber + 2] = value.FirstOrDefault();

        /// <summary>
        /// Every index-based member and the comparer depend on the fixed order name, model, then
        /// profiles.
        /// </summary>
        public ObservableCollection<ContentCell> CellCollection { get; set; } = new ObservableCollection<ContentCell>();
        #endregion
        /// <summary>
        /// A null settings object throws; otherwise the cells are built at once, so the row is
        /// complete after construction.
        /// </summary>
        public GridPresentationDevice(CameraProfileGroupSelectSettings cameraCustomSettings, int maxCountProfiles)
        {
            if (cameraCustomSettings == null)
                throw new ArgumentNullException(nameof(cameraCustomSettings));
            CameraProfileSettings = cameraCustomSettings;
            MaxCountProfiles = maxCountProfiles;
            FillCellCollection(CameraProfileSettings);
        }

        void FillCellCollection(CameraProfileGroupSelectSettings cameraSettings)
        {
            // The collection is rebuilt from scratch, so each call resets all selection flags from
            // the settings.
            CellCollection?.Clear();
            CellCollection.Add(CreateNameCell(cameraSettings));
            CellCollection.Add(CreateModelCell(cameraSettings));

            var cells = CreateProfileCells(cameraSettings, MaxCountProfiles);
            foreach (var cell in cells)
            {
                CellCollection.Add(cell);
            }
            // Every cell, including the empty fillers, gets the mouse-down handler, so clicking
            // anywhere in the row selects it.
            CellCollection.ToList().ForEach(c => 
            {
                c.MouseDown += Content_MouseDown;
            });
        }

        private void Content_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsSelected = true;
        }

        /// <summary>
        /// The name cell carries both Title and Address sort keys, so the same column can be sorted
        /// by either. It has an empty key and no profile object.
        /// </summary>
        ContentCell CreateNameCell(CameraProfileGroupSelectSettings cameraSettings)
        {
            return new ContentCell(new Dictionary<SortingParameter, string>
            {
                {SortingParameter.Title, cameraSettings.Name },
                {SortingParameter.Address, cameraSettings.Profiles.ConString.ip }
            }, ColumnType.Name, "", null);
        }
        ContentCell CreateModelCell(CameraProfileGroupSelectSettings cameraSettings)
        {
            return new ContentCell(new Dictionary<SortingParameter, string>
            {
                { SortingParameter.Model, cameraSettings.Model },
            }, ColumnType.Model, "", null);
        }
        /// <summary>
        /// Creates one cell per profile with four sort keys, then appends fillers. If there are
        /// more profiles than slots, countEmptyCell is negative, no fillers are added and the row
        /// is longer than the slot count.
        /// </summary>
        List<ContentCell> CreateProfileCells(CameraProfileGroupSelectSettings cameraSettings, int count)
        {
            List<ContentCell> cells = new List<ContentCell>(count);
            int countEmptyCell = count - CameraProfileSettings.Profiles.Count;

            double maxHeight = 0;

            foreach (VideoProfileInfo profile in CameraProfileSettings.Profiles)
            {

                var contentCell = new ContentCell(new Dictionary<SortingParameter, string>
                {
                    {SortingParameter.ProfileName, profile.Name },
                    {SortingParameter.CodecName, profile.VideoFormat.ToString() },
                    {SortingParameter.Resolution, profile.Resolution.Representation },
                    {SortingParameter.FPS, profile.FrameRate.ToString() },
                }, ColumnType.Profile, profile.ProfileKey, profile);

                // The cell is flagged only when a current profile exists and its key matches, so
                // at most one cell per key starts selected.
                if ((CameraProfileSettings.Profiles.Current != null) && (CameraProfileSettings.Profiles.Current.ProfileKey == profile.ProfileKey))
                {
                    contentCell.IsProfileSelected = true;
                }
                else
                {
                    contentCell.IsProfileSelected = false;
                }

                // Height is only raised when a cell exceeds the current maximum; each cell is
                // later set to the height of the tallest cell plus its border above and below.
                if (contentCell.ActualHeight > maxHeight)
                    maxHeight = contentCell.ActualHeight;

                cells.Add(contentCell);

                // Only enabled profile cells react to double-clicks; disabled cells and fillers
                // never get the handler.
                if(contentCell.IsProfileEnabled)
                {
                    contentCell.MouseDoubleClick += ProfileCell_MouseDoubleClick;
                }
            }
            // All profile cells share one height. With a tallest cell of 40 and borders of 1 at
            // the top and 1 at the bottom, each cell gets 42. The fillers are added afterwards and
            // keep their own height.
            cells.ForEach(p => p.Height = maxHeight + p.bCellBorder.BorderThickness.Top + p.bCellBorder.BorderThickness.Bottom);

            // Filler keys continue the numbering after the real profiles; with 3 profiles and 7
            // slots they are "4" to "7".
            for (int i = 1; i <= countEmptyCell; i++)
            {
                var contentCell = new ContentCell(null, ColumnType.Profile, (CameraProfileSettings.Profiles.Count + i).ToString(), null);
                cells.Add(contentCell);
            }
            return cells;
        }
        /// <summary>
        /// Clears whichever cell in the whole row is selected, then selects the sender and updates
        /// the camera's current profile.
        /// </summary>
        private void ProfileCell_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!(sender as ContentCell).IsProfileEnabled)
                return;

            var currentCell = GetSelectedProfileCell(CellCollection.ToList());
            if (currentCell != null)
                currentCell.IsProfileSelected = false;
            SetSelectProfileForCell(sender as ContentCell);
        }

        /// <summary>
        /// Moves the selection among enabled, non-empty profile cells kept in row order. If the
        /// selected cell is among them, the move is relative to it. Otherwise the selected cell is
        /// looked up in the whole row, for example a disabled current profile, and the target is
        /// chosen by position or numeric key.
        /// </summary>
        public void SelectNewProfileByOrder(SelectProfileCommand command)
        {
            // A null collection is reported as an ArgumentNullException.
            if (CellCollection == null)
                throw new ArgumentNullException(nameof(CellCollection));

            var activeCells = GetEnableProfileCells();

            var index = activeCells.IndexOf(GetSelectedProfileCell(activeCells));

            ContentCell selectedCell = GetSelectedProfileCell(activeCells);

            switch (command)
            {
                case SelectProfileCommand.First:
                    // When there are no enabled cells, both sides are null, so nothing happens;
                    // the other three commands guard the same way.
                    if (GetSelectedProfileCell(activeCells) != activeCells.FirstOrDefault())
                    {
                        if (selectedCell != null)
                        {
                            selectedCell.IsProfileSelected = false;
                            SetSelectProfileForCell(activeCells.FirstOrDefault());
                        }
                        else
                        {
                            selectedCell = GetSelectedProfileCell(CellCollection.ToList());
                            // With no selected cell at all, IndexOf returns -1, so this test fails
                            // and nothing changes.
                            if (CellCollection.IndexOf(activeCells.FirstOrDefault()) < CellCollection.IndexOf(selectedCell))
                            {
                                selectedCell.IsProfileSelected = false;
                                SetSelectProfileForCell(activeCells.FirstOrDefault());
                            }
                        }
                    }
                    break;
                case SelectProfileCommand.Last:
                    if (GetSelectedProfileCell(activeCells) != activeCells.LastOrDefault())
                    {
                        if (selectedCell != null)
                        {
                            selectedCell.IsProfileSelected = false;
                            SetSelectProfileForCell(activeCells.LastOrDefault());
                        }
                        else
                        {
                            selectedCell = GetSelectedProfileCell(CellCollection.ToList());
                            // With no selected cell, IndexOf gives -1, so the last enabled cell is
                            // selected; this is why the null check below is needed.
                            if (CellCollection.IndexOf(activeCells.LastOrDefault()) > CellCollection.IndexOf(selectedCell))
                            {
                                if (selectedCell != null)
                                    selectedCell.IsProfileSelected = false;
                                SetSelectProfileForCell(activeCells.LastOrDefault());
                            }
                        }
                    }
                    break;
                case SelectProfileCommand.Next:
                    if (GetSelectedProfileCell(activeCells) != activeCells.LastOrDefault())
                    {
                        if (selectedCell != null)
                        {
                            // Index + 1 stays in range because the outer test rules out the last
                            // cell. The new cell is flagged before the old one is cleared.
                            SetSelectProfileForCell(activeCells[activeCells.FindIndex(item => item == selectedCell) + 1]);
                            selectedCell.IsProfileSelected = false;
                        }
                        else
                        {
                            selectedCell = GetSelectedProfileCell(CellCollection.ToList());
                            if (selectedCell == null)
                                break;
                            // Takes the first enabled cell whose key is numerically larger; the
                            // keys must parse as integers or int.Parse throws.
                            var cell = activeCells.FirstOrDefault(c => int.Parse(c.ProfileKey) > int.Parse(selectedCell.ProfileKey));
                            if (cell != null)
                            {
                                SetSelectProfileForCell(cell);
                                selectedCell.IsProfileSelected = false;
                            }
                        }
                    }
                    break;
                case SelectProfileCommand.Prev:
                    if (GetSelectedProfileCell(activeCells) != activeCells.FirstOrDefault())
                    {
                        if (selectedCell != null)
                        {
                            // Index - 1 stays in range because the outer test rules out the first
                            // cell.
                            SetSelectProfileForCell(activeCells[activeCells.FindIndex(item => item == selectedCell) - 1]);
                            selectedCell.IsProfileSelected = false;
                        }
                        else
                        {
                            selectedCell = GetSelectedProfileCell(CellCollection.ToList());
                            if (selectedCell == null)
                                break;
                            // Takes the nearest enabled cell with a smaller key.
                            var cell = activeCells.LastOrDefault(c => int.Parse(c.ProfileKey) < int.Parse(selectedCell.ProfileKey));
                            if (cell != null)
                            {
                                SetSelectProfileForCell(cell);
                                selectedCell.IsProfileSelected = false;
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Takes a zero-based slot. It returns early for disabled, empty or already selected cells,
        /// clears other profile cells only, and does not change the camera's current profile.
        /// </summary>
        public void SelectNewProfileByNumber(int numOfProfile)
        {
            if (!ProfilesCellCollection[numOfProfile].IsProfileEnabled || ProfilesCellCollection[numOfProfile].IsEmpty || ProfilesCellCollection[numOfProfile].IsProfileSelected)
                return;

            var currentCell = GetSelectedProfileCell(ProfilesCellCollection.ToList());
            if (currentCell != null)
                currentCell.IsProfileSelected = false;
            // Each getter call builds a new collection but holds the row's own cell objects, so
            // the flag lands on the row's cell.
            ProfilesCellCollection[numOfProfile].IsProfileSelected = true;
        }

        List<ContentCell> GetEnableProfileCells()
        {
            return CellCollection.Where(cell => (cell.ColumnType == ColumnType.Profile) && (cell.IsEmpty == false) && cell.IsProfileEnabled).ToList();
        }

        /// <summary>
        /// Returns the first flagged cell in the given list, or null when none is flagged.
        /// </summary>
        ContentCell GetSelectedProfileCell(List<ContentCell> activecells)
        {
            return activecells.Where(cell => cell.IsProfileSelected).FirstOrDefault();
        }
        /// <summary>
        /// Reads Current.ProfileKey first, so a current profile must exist. Current is then
        /// replaced by the profile found by the cell's key, and ConString.ProfileKey receives the
        /// key that was current before the switch.
        /// </summary>
        void SetSelectProfileForCell(ContentCell cell)
        {
            cell.IsProfileSelected = true;
            var oldProfileKey = CameraProfileSettings.Profiles.Current.ProfileKey;
            CameraProfileSettings.Profiles.Current = CameraProfileSettings.Profiles.GetProfileByKey(cell.ProfileKey);
            CameraProfileSettings.Profiles.ConString.ProfileKey = oldProfileKey;
        }

        /// <summary>
        /// Removing the double-click handler from cells that never had it, such as fillers and
        /// disabled cells, has no effect.
        /// </summary>
        public void Dispose()
        {
            foreach (var item in CellCollection)
            {
                item.MouseDoubleClick -= ProfileCell_MouseDoubleClick;
            }
        }
    }

    /// <summary>
    /// Orders rows by the cell at one column index and one sort key, in the given direction.
    /// </summary>
    public class GridPresentationDeviceComparer : IComparer<GridPresentationDevice>
    {
        int _columnNumber { get; }
        SortingParameter _parameter { get; }
        SortDirection _direction { get; }
        public GridPresentationDeviceComparer(SortDirection direction, SortingParameter parameter, int columnNumber)
        {
            _direction = direction;
            _parameter = parameter;
            _columnNumber = columnNumber;
        }
        /// <summary>
        /// Rows with a null cell collection come first, and those early returns skip the direction.
        /// Empty cells sort before filled ones under Increase and after them under Decrease,
        /// because their result is negated too. For example, with Decrease, x FPS 25 against y FPS
        /// 30 gives -1, which becomes 1.
        /// </summary>
        public int Compare(GridPresentationDevice x, GridPresentationDevice y)
        {
            if ((x.CellCollection == null) && (y.CellCollection == null))
                return 0;
            if (y.CellCollection == null)
                return 1;
            if (x.CellCollection == null)
                return -1;

            int result;
            if (x.CellCollection[_columnNumber].IsEmpty && y.CellCollection[_columnNumber].IsEmpty)
                result = 0;
            else
            if (y.CellCollection[_columnNumber].IsEmpty)
                result = 1;
            else
            if (x.CellCollection[_columnNumber].IsEmpty)
                result = -1;
            else
            switch (_parameter)
            {
                case SortingParameter.Address:
                    result = GetAddressValue(x).CompareTo(GetAddressValue(y));
                    break;
                case SortingParameter.FPS:
                    result = GetFPSValue(x).CompareTo(GetFPSValue(y));
                    break;
                case SortingParameter.Resolution:
                    result = GetResolutionValue(x).CompareTo(GetResolutionValue(y));
                    break;
                default:
                    result = GetStringValue(x).CompareTo(GetStringValue(y));
                    break;
            }

            if (_direction == SortDirection.Increase)
                return result;
            if (_direction == SortDirection.Decrease)
                return result * (-1);
            return 0;
        }

        /// <summary>
        /// Any failure, such as a missing key or missing strings, yields an empty string, which
        /// sorts before all other text.
        /// </summary>
        string GetStringValue(GridPresentationDevice device)
        {
            try
            {
                var value = device.CellCollection[_columnNumber].ContentStrings.Single(item => item.Key == _parameter);
                return value.Value;
            }
            catch { return string.Empty; }
        }
        uint GetAddressValue(GridPresentationDevice device)
        {
            try
            {
                var strings = GetStringValue(device).Split('.');
                return (uint)((uint.Parse(strings[0]) * Math.Pow(256, 3)) + (uint.Parse(strings[1]) * Math.Pow(256, 2)) + (uint.Parse(strings[2]) * 256) + uint.Parse(strings[3]));
            }
            catch { return default; }
        }
        /// <summary>
        /// Text that is not a whole number gives 0.
        /// </summary>
        int GetFPSValue(GridPresentationDevice device)
        {
            try
            {
                return int.Parse(GetStringValue(device));
            }
            catch { return default; }
        }
        /// <summary>
        /// Multiplies the first two parts, so 1920x1080 gives 2073600. If an empty part falls
        /// between the numbers, for example from a space next to the x, parsing fails and the value
        /// is 0.
        /// </summary>
        int GetResolutionValue(GridPresentationDevice device)
        {
            try
            {
                var strings = GetStringValue(device).Split('x',' ');
                return int.Parse(strings[0]) * int.Parse(strings[1]);
            }
            catch { return default; }
        }
    }
}
