/*
 * Implements one cell of the profile grid. Given a dictionary of display strings, the constructor
 * lays them out as lines of text with a tooltip; given null, it marks the cell empty and paints it
 * in the unused color. Three visual states sit on top of this: IsSelected recolors the background,
 * IsProfileSelected draws a highlighted border, and IsProfileEnabled grays the text and sets the
 * checkbox. Selection changes leave the border alone while a profile highlight is shown. Checking
 * the checkbox raises EnabledProfileChecked with the profile key and row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Peldatro.Camera;

namespace Peldatro.UIGroupProfileManager
{
    /// <summary>
    /// Логика взаимодействия для ContentCell.xaml
    /// </summary>
    public partial class ContentCell : UserControl
    {
        public ContentCell()
        {
            InitializeComponent();
        }
        private int _rowNumber;
        /// <summary>
        /// Measures the text block with unlimited space and returns its desired height, so the
        /// result reflects the full text regardless of the cell's current layout size.
        /// </summary>
        public double ActualHeight
        {
            get 
            {
                tbTextList.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                return tbTextList.DesiredSize.Height;
            }
        }       
        public int RowNumber {
            get
            {
                return _rowNumber;
            }
            set
            {
                // Row numbers start at zero; a negative value throws and leaves the stored row
                // unchanged.
                if (value < 0)
                {
                    throw new ArgumentException(value.ToString(), "RowNumber");
                }
                    _rowNumber = value;
            }
        }
        public ColumnType ColumnType { get; private set; }
        public string ProfileKey { get; private set; }
        /// <summary>
        /// The checkbox holds the enabled state, and the setter also swaps the text style between
        /// the NormalText and GrayText resources. Setting it on an empty cell or on one without a
        /// profile key throws InvalidOperationException.
        /// </summary>
        public bool IsProfileEnabled
        {
            get
            {
                return (bool)cbEnabledControl.IsChecked;
            }
            set
            {
                if ((ProfileKey == "") || (IsEmpty))
                {
                    throw new  InvalidOperationException();
                }
                if (value)
                {
                    tbTextList.Style = (Style)FindResource("NormalText");
                }
                else
                {
                    tbTextList.Style = (Style)FindResource("GrayText");
                }
                cbEnabledControl.IsChecked = value;
            }
        }
        private bool _isProfileSelected;
        /// <summary>
        /// On, the border gets the selected-profile brush; off, the border takes its own background
        /// brush so it blends in. The same key and non-empty preconditions as IsProfileEnabled
        /// apply.
        /// </summary>
        public bool IsProfileSelected {
            get
            {
                return _isProfileSelected;
            }
            set
            {
                if ((ProfileKey == "") || (IsEmpty))
                {
                    throw new InvalidOperationException();
                }
                if (value)
                {
                    bCellBorder.BorderBrush = (Brush)FindResource("SelectedProfileBorderCollor");
                }
                else
                {
                    bCellBorder.BorderBrush = bCellBorder.Background;
                }
                _isProfileSelected = value;
            }
        }
        private bool _isSelected;
        public bool IsSelected {
            get
            {
                return _isSelected;
            }
            set
            {
                // Empty cells only record the flag and keep their unused coloring.
                if (IsEmpty)
                {
                    _isSelected = value;
                    return;
                }
                if (value)
                {
                    Brush selColor = (Brush)FindResource("SelectedColor");
                    Background = selColor;
                    tbTextList.Background = selColor;
                    // The border follows the selection color only while no profile highlight is
                    // shown, so the profile border is never overwritten by selection.
                    if (!IsProfileSelected)
                    {
                        bCellBorder.BorderBrush = selColor;
                    }
                }
                else
                {
                    Brush noSelColor = (Brush)FindResource("BackgroundColor");
                    Background = noSelColor;
                    tbTextList.Background = noSelColor;
                    if (!IsProfileSelected)
                    {
                        bCellBorder.BorderBrush = noSelColor;
                    }
                }
                _isSelected = value;
            }
        }
        public bool IsEmpty { get; private set; }
        public Dictionary<SortingParameter, String> ContentStrings { get; private set; }
        public EnabledProfileCheckedHandle EnabledProfileChecked;
        /// <summary>
        /// Fires only for Profile-column cells that have a key, so other cells never notify
        /// subscribers.
        /// </summary>
        private void OnEnabledProfileChecked()
        {
            if ((ColumnType == ColumnType.Profile) && (ProfileKey!=""))
            {
                EnabledProfileChecked?.Invoke(ProfileKey, this.RowNumber);
            }
        }
        private VideoProfileInfo _profileInfo;
        public ContentCell(Dictionary<SortingParameter, String> contentStrings, ColumnType column, String profileKey = "", VideoProfileInfo profileInfo = null)
        {
            InitializeComponent();
            Init(contentStrings, column, profileKey, profileInfo);
        }

        /// <summary>
        /// ColumnType and ProfileKey are assigned first because the IsProfileEnabled setter below
        /// checks ProfileKey; passing profileInfo with an empty profileKey makes that setter throw.
        /// </summary>
        private void Init(Dictionary<SortingParameter, String> contentStrings, ColumnType column, String profileKey, VideoProfileInfo profileInfo)
        {
            ColumnType = column;
            ProfileKey = profileKey;
            if (profileInfo != null)
            {
                _profileInfo = profileInfo;
            }
            if (_profileInfo!=null)
            {//Если в конструктор даны параметры профиля, то устанавливам активность - согласно значению IsEnable
                IsProfileEnabled = _profileInfo.IsEnable ;
            }
            // A null dictionary is what makes a cell empty; in that case the checkbox is hidden
            // and every surface uses the UnusedColor brush.
            if (contentStrings != null)
            {                
                IsEmpty = false;
                UpdateContentStrings(contentStrings);
                UpdateCheckbox(column);
                Background = (Brush)FindResource("BackgroundColor");
                return;
            }
            IsEmpty = true;
            ShowCheckBox(false);
            Brush unUsed = (Brush)FindResource("UnusedColor");
            this.Background = unUsed;
            tbTextList.Background = unUsed;
            bCellBorder.Background = unUsed;
            bCellBorder.BorderBrush = unUsed;          
        }

        /// <summary>
        /// Keeps the caller's dictionary itself, so the " FPS" suffix appended below also shows up
        /// for the caller and in ContentStrings. An empty dictionary makes First() throw.
        /// </summary>
        private void UpdateContentStrings(Dictionary<SortingParameter, String> contentStrings)
        {
            ContentStrings = contentStrings;
            if (contentStrings.ContainsKey(SortingParameter.FPS))
            {
                contentStrings[SortingParameter.FPS] += " FPS";
            }
            // For example, a first value "Cam-12" (6 chars) with a ProfileName entry present gives
            // padWidth 13, so 7 trailing spaces follow it.
            int padWidth = contentStrings.First().Value.Length + (contentStrings.ContainsKey(SortingParameter.ProfileName) ? 7 : 0);
            foreach (KeyValuePair<SortingParameter, String> x in contentStrings)
            {
                // KeyValuePair equality compares both key and value, and keys are unique, so only
                // the first entry matches.
                if (x.Equals(contentStrings.First()))
                {
                    tbTextList.Text += x.Value.PadRight(padWidth);
                }
                else
                {
                    tbTextList.Text += x.Value;
                }
                // Each value ends its line except Resolution, which is followed by ", " so that
                // the next value in enumeration order continues on the same line.
                tbTextList.Text += x.Key != SortingParameter.Resolution ? Environment.NewLine : ", ";
            }
            ToolTip toolTip = new ToolTip();
            toolTip.Content = new TextBlock { Text = contentStrings.First().Value };
            tbTextList.ToolTip = toolTip;         
        }
        /// <summary>
        /// Only Profile-column cells show the enabled checkbox.
        /// </summary>
        private void UpdateCheckbox(ColumnType ParentColumn)
        {
            if (ParentColumn == ColumnType.Profile)
            {
                ShowCheckBox(true);
                return;
            }
            ShowCheckBox(false);
        }
        private void ShowCheckBox(bool isShow)
        {
        }

        private void cbEnabledControl_Checked(object sender, RoutedEventArgs e)
        {
            OnEnabledProfileChecked();
        }
    }
}
