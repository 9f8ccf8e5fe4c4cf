/*
 * Implements a sortable column header. A left click cycles the sort direction, and a right click
 * opens a menu for choosing which parameter the column sorts by. Both paths go through Sort, which
 * updates the direction, redraws the arrow icon through the CurrentSortDirection setter, and
 * raises SortCommandReceived with the header, direction and parameter. Menu items are built from
 * the localized names in _allSortingParameters, and a click maps the item's header text back to
 * its parameter. A column with one parameter gets no context menu and can only change direction.
 */
using Peldatro.UIGroupProfileManager.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Peldatro.Camera;

namespace Peldatro.UIGroupProfileManager
{
    /// <summary>
    /// Логика взаимодействия для HeaderCell.xaml
    /// </summary>
    public partial class HeaderCell : UserControl
    {
        /// <summary>
        /// These are the parameters this column can sort by; a count above one enables the context
        /// menu.
        /// </summary>
        List<SortingParameter> _availableSortParameters;
        SortingParameter _currentSortParameter;
        public int ColumnNumber
        {
            get { return _columnNumber; }
        }
        /// <summary>
        /// Read-only, so the column number is fixed once the constructor assigns it.
        /// </summary>
        int _columnNumber { get; }
        private SortDirection _currentSortDirection = SortDirection.None;
        public HeaderCell(string name, List<SortingParameter> parameters, int columnNumber)
        {
            InitializeComponent();
            Text = name;
            _availableSortParameters = parameters;
            // Address is the preferred default when it is offered, matching the item that
            // UpdateContextMenu checks initially.
            _currentSortParameter = (parameters.Contains(SortingParameter.Address)) ? SortingParameter.Address : parameters.FirstOrDefault();
            _columnNumber = columnNumber;
            UpdateContextMenu(parameters);
            // Starts with the neutral arrow, and calls the icon update directly rather than the
            // setter, so no sort event fires on construction.
            UpdateSortButtonState(SortDirection.None);
        }
        public string Text {
            get
            {
                return (string)lbHeaderName.Content;
            }
            private set
            {
                lbHeaderName.Content = value;
            }
            }
        public SortDirection CurrentSortDirection {
            get
            {
                return _currentSortDirection;
            }
            set
            {
                // Callers may set any direction, including None, and the icon follows; no event is
                // raised from here.
                _currentSortDirection = value;
                UpdateSortButtonState(_currentSortDirection);
            }
        }
        public event SortCommandHandler SortCommandReceived;
        private void OnSortCommand()
        {                        
            SortCommandReceived?.Invoke(this, this.CurrentSortDirection, _currentSortParameter);
        }      

        private void ContextMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Works like a radio group: only the clicked item stays checked, and the non-checkable
            // title item is simply left unchecked.
            foreach (MenuItem m in cmHeaderContextMenu.Items)
            {
                m.IsChecked = (m == (sender as MenuItem));
            }
            // The parameter is recovered from the localized header text, so headers in
            // _allSortingParameters must be distinct. The lookup returns the first match.
            SortingParameter newParameter = GetParameterByString(((sender as MenuItem).Header).ToString());
            // Reselecting the current parameter does nothing, so the direction is kept and no
            // event fires.
            if (newParameter == _currentSortParameter)
            { 
                return;
            }
            _currentSortParameter = newParameter;
            // Switching to another parameter always restarts the direction at Increase.
            Sort(true);
        }

        private void UpdateContextMenu(List<SortingParameter> parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("sort parameters");
            }
            if (parameters.Count < 1)
            {
                throw new ArgumentException("sort parameters");
            }
            // With one parameter the menu is removed entirely and that parameter is forced as the
            // current one.
            if (parameters.Count == 1)
            {
                ContextMenu = null;
                _currentSortParameter = parameters[0];
                return;
            }
            // A non-checkable title occupies index 0, so the parameter items start at index 1.
            MenuItem mTitle = new MenuItem()
            {
                Header = Messages.SortBy,
                IsCheckable = false,
                StaysOpenOnClick = true
            };
            cmHeaderContextMenu.Items.Add(mTitle);
            // Defaults to the first parameter item unless Address is present. For [Title, Address,
            // Model] the items are title, Title, Address, Model, so index 2 is checked.
            int itemIndex = 1;
            foreach (SortingParameter p in parameters)
            {
                MenuItem item = new MenuItem { Header = GetSortingParameterString(p), IsCheckable = true };
                item.Click += ContextMenuItem_Click;
                cmHeaderContextMenu.Items.Add(item);
                if (p == SortingParameter.Address)
                {
                    itemIndex = cmHeaderContextMenu.Items.Count - 1;
                }
            }
            (cmHeaderContextMenu.Items[itemIndex] as MenuItem).IsChecked = true;
        }

        private static readonly Dictionary<SortingParameter, string> _allSortingParameters = new Dictionary<SortingParameter, string>
        {
            [SortingParameter.Title] = Messages.DeviceTitle,
            [SortingParameter.Address] = Messages.DeviceAddress,
            [SortingParameter.Model] = Messages.DeviceModel,
            [SortingParameter.ProfileName] = Messages.DeviceProfile,
            [SortingParameter.CodecName] = Messages.DeviceCodec,
            [SortingParameter.Resolution] = Messages.DeviceResolution,
            [SortingParameter.FPS] = Messages.DeviceFPS
        };
        /// <summary>
        /// Throws KeyNotFoundException for a parameter without a localized name, which also aborts
        /// building the menu.
        /// </summary>
        private static string GetSortingParameterString(SortingParameter parameter)
        {
            if (_allSortingParameters.ContainsKey(parameter))
            {
                return _allSortingParameters[parameter];
            }
            throw new KeyNotFoundException("(" + parameter.ToString() + ") not found in SortingParameters");
        }
        private static SortingParameter GetParameterByString(String str)
        {
            if (_allSortingParameters.ContainsValue(str))
            {               
                return _allSortingParameters.First(keyVal => keyVal.Value == str).Key;
            }
            throw new KeyNotFoundException("(" + str + ") not found in SortingParameters");
        }
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
        /// <summary>
        /// GetHbitmap returns a GDI handle that the caller owns. CreateBitmapSourceFromHBitmap
        /// copies the pixels, so the handle is released with DeleteObject afterwards to avoid
        /// leaking GDI objects on every icon change.
        /// </summary>
        private void UpdateSortButtonState(SortDirection value)
        {
            IntPtr hBitmap = IntPtr.Zero;
            switch (value)
            {
                case SortDirection.Decrease:           
                    hBitmap = Properties.Resources.downSort.GetHbitmap();
                    imgUpDownSort.Source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap,
                                    IntPtr.Zero,
                                    System.Windows.Int32Rect.Empty,
                                    BitmapSizeOptions.FromEmptyOptions());
                    break;
                case SortDirection.Increase:  
                    hBitmap = Properties.Resources.upSort.GetHbitmap();
                    imgUpDownSort.Source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap,
                                   IntPtr.Zero,
                                   System.Windows.Int32Rect.Empty,
                                   BitmapSizeOptions.FromEmptyOptions());
                    break;
                case SortDirection.None:               
                    hBitmap = Properties.Resources.noneSort.GetHbitmap();
                    imgUpDownSort.Source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap,
                                    IntPtr.Zero,
                                    System.Windows.Int32Rect.Empty,
                                    BitmapSizeOptions.FromEmptyOptions());
                    break;
            }
            if (hBitmap != IntPtr.Zero)
            {
                DeleteObject(hBitmap);
            }
        }
        private void ShowContextMenu()
        {
            // Single-parameter headers ignore right clicks; otherwise each click toggles the menu
            // open or closed.
            if (_availableSortParameters.Count > 1)
            {
                cmHeaderContextMenu.IsOpen = !cmHeaderContextMenu.IsOpen;
            }            
        }
        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            Sort(false);
        }
        private void Sort(bool isNewSortField)
        {
            // A click moves None to Increase, Increase to Decrease, and Decrease back to Increase,
            // so clicks never return the column to None.
            if (!isNewSortField)
            {
                if (this.CurrentSortDirection == SortDirection.None)
                {
                    this.CurrentSortDirection = SortDirection.Increase;
                }
                else if (this.CurrentSortDirection == SortDirection.Decrease)
                {
                    this.CurrentSortDirection = SortDirection.Increase;
                }
                else if (this.CurrentSortDirection == SortDirection.Increase)
                {
                    this.CurrentSortDirection = SortDirection.Decrease;
                }
            }
            else
            {
                this.CurrentSortDirection = SortDirection.Increase;
            }            
            // Raised after the direction is updated, so subscribers receive the new direction and
            // the current parameter.
            OnSortCommand();
        }

        
        private void UserControl_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ShowContextMenu();
        }
    }
}
